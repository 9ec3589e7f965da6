/*
 * Drives the game window through its buttons, keys and file dialogs, and checks each effect
 * against a T4 game driven by direct calls. Each test gets a freshly shown Form1, which is
 * disposed afterwards. The form's private game is read by reflection on every use, so a game
 * started by New Game is seen at once. SaveFile writes a save by hand, and Load puts it into both
 * the reference game and the form's game. State reduces each game to a string of piece, position
 * and next piece for comparison, Answer clicks through modal dialogs with a timer, and Snap
 * renders a control to a bitmap.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace t4.Tests
{
	/// <summary>
	/// The jobs of the window, through Form1 and T4 as the program joins them. Needs a display.
	/// </summary>
	[TestFixture]
	public class GameTests
	{
		/// <summary>
		/// Pieces in saved form: the size first, then four coordinates a cell. Cell is one cell,
		/// and LineX and LineW are three cells along x and along w.
		/// </summary>
		static readonly int[] Cell = {1, 0, 0, 0, 0};
		static readonly int[] LineX = {3, 0, 0, 0, 0, 1, 0, 0, 0, 2, 0, 0, 0};
		static readonly int[] LineW = {3, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 2};
		// One step along each axis in turn: every turn, move and mirror of it changes it.
		static readonly int[] Stairs = {2, 0, 0, 0, 0, 1, 0, 0, 0, 1, 1, 0, 0, 1, 1, 1, 0, 1, 1, 1, 1};
		// On 3x3x3: column (0,0,0) filled in layers 0 to 12, layer 13 full but for (0,0,0).
		static readonly Func<int, int, int, int, bool> Column = (x, y, z, w) => w < 13 ? (x | y | z) == 0 : w == 13 && (x | y | z) != 0;

		Form1 form;

		[SetUp]
		public void Open()
		{
			form = new Form1();
			form.Show();
		}

		[TearDown]
		public void Close()
		{
			form.Dispose();
		}

		/// <summary>
		/// Each get calls GetValue again, so after New Game it returns the new game, not the one
		/// seen first.
		/// </summary>
		T4 Game
		{
			get { return (T4)typeof(Form1).GetField("Game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
		}

		/// <summary>
		/// Two games with equal strings hold the same piece at the same place with the same next
		/// piece; the field's blocks are not part of the string.
		/// </summary>
		static string State(T4 game)
		{
			return string.Join(",", game.Fig) + "|" + string.Join(",", game.FigPos) + "|" + string.Join(",", game.Next);
		}

		/// <summary>
		/// Writes a save of set 4 on an n x n x n field, with blocks where full(x, y, z, w).
		/// </summary>
		static string SaveFile(int n, int[] fig, int[] next, int[] pos, Func<int, int, int, int, bool> full)
		{
			string fn = Path.GetTempFileName();
			using (BinaryWriter bw = new BinaryWriter(File.Create(fn)))
			{
				// Eleven header ints: n, n, n and 16 come back as the game's Size, and the last is
				// the piece's length.
				foreach (int v in new int[] {0x00525353, 4, n, n, n, 16, 0, 0, 1, 1, fig.Length})
					bw.Write(v);
				foreach (int v in fig)
					bw.Write(v);
				bw.Write(next.Length);
				foreach (int v in next)
					bw.Write(v);
				foreach (int v in pos)
					bw.Write(v);
				// One bool a cell, x varying fastest and w slowest, over the 16 layers that Size's
				// last value gives.
				for (int w = 0; w < 16; w++)
					for (int z = 0; z < n; z++)
						for (int y = 0; y < n; y++)
							for (int x = 0; x < n; x++)
								bw.Write(full(x, y, z, w));
			}
			return fn;
		}

		/// <summary>
		/// Presses each button and key on the game saved in fn: each must do what its act does
		/// to that game, and the act must change it.
		/// </summary>
		void Press(string fn, string[] buttons, Keys[] keys, params Action<T4>[] acts)
		{
			// Each act runs on a fresh game loaded from fn. The not-equal check rejects an act
			// that leaves the game as it was, which would let the button and key checks pass
			// without showing anything.
			for (int i = 0; i < acts.Length; i++)
			{
				T4 expected = new T4("4", "3x3x3");
				expected.Load(fn);
				string before = State(expected);
				acts[i](expected);
				Assert.AreNotEqual(before, State(expected), buttons[i]);

				// The form's game is reloaded before the button and again before the key, so each
				// input starts from the saved state.
				Game.Load(fn);
				((Button)form.Controls[buttons[i]]).PerformClick();
				Assert.AreEqual(State(expected), State(Game), buttons[i]);

				Game.Load(fn);
				// OnKeyDown is protected, so it is invoked by reflection on the form, where a key
				// press would arrive.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(form, new object[] {new KeyEventArgs(keys[i])});
				Assert.AreEqual(State(expected), State(Game), "key " + keys[i]);
			}
		}

		/// <summary>
		/// Clicks a file button with fn as the dialog's name and accepts each dialog that opens;
		/// returns their captions.
		/// </summary>
		string Answer(string button, string fn)
		{
			// Form1 takes the dialog's file name from this static field.
			typeof(Form1).GetField("FileName", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, fn);
			string said = "";
			// A WinForms timer ticks only while messages are pumped, which a modal dialog's loop
			// does while PerformClick below waits. Each tick accepts every open dialog, so a
			// dialog that opens after another, such as an error after Save As, is answered and
			// recorded in turn.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// Copied first because accepting a dialog closes it, which would change OpenForms
				// during the loop.
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
					if (f != form && f.AcceptButton != null)
					{
						said += (said == "" ? "" : ",") + f.Text;
						f.AcceptButton.PerformClick();
					}
			};
			timer.Start();
			((Button)form.Controls[button]).PerformClick();
			timer.Dispose();
			return said;
		}

		Bitmap Snap(string name)
		{
			Control c = form.Controls[name];
			Bitmap bmp = new Bitmap(c.Width, c.Height);
			c.DrawToBitmap(bmp, new Rectangle(0, 0, c.Width, c.Height));
			return bmp;
		}

		[Test]
		public void StartOpensANewGameOfSet7On4x4x4()
		{
			Assert.AreEqual("7", ((ComboBox)form.Controls["comboBox1"]).SelectedItem);
			Assert.AreEqual("4x4x4", ((ComboBox)form.Controls["comboBox2"]).SelectedItem);
			CollectionAssert.AreEqual(new int[] {4, 4, 4, 16}, Game.Size);
			// A piece of 7 cells takes 1 + 4 × 7 = 29 values.
			Assert.AreEqual(29, Game.Fig.Length);
			Assert.AreEqual(29, Game.Next.Length);
			Assert.AreEqual("GameID=" + Game.ID, form.Controls["t_GameID"].Text);
			Assert.AreEqual("Rows: 0,  Blocks: 0", form.Controls["t_result"].Text);

			// The new piece reaches layer 15, whose mark in the legend is black.
			Assert.AreEqual(Color.Black.ToArgb(), Snap("pBox").GetPixel(46, 202).ToArgb());
			foreach (string preview in new string[] {"pCurr", "pNext"})
			{
				Bitmap bmp = Snap(preview);
				int white = 0;
				for (int x = 0; x < bmp.Width; x++)
					for (int y = 0; y < bmp.Height; y++)
						if (bmp.GetPixel(x, y).ToArgb() == Color.White.ToArgb())
							white++;
				Assert.Greater(white, 0, preview);
			}
		}

		[Test]
		public void NewGameTakesTheChosenSetAndField()
		{
			// The drop leaves a block, so NBlock of 0 below shows that the new game starts empty.
			T4 old = Game;
			((Button)form.Controls["b_Drop"]).PerformClick();
			((ComboBox)form.Controls["comboBox1"]).SelectedItem = "5";
			((ComboBox)form.Controls["comboBox2"]).SelectedItem = "4x3x3";
			((Button)form.Controls["b_NewGame"]).PerformClick();

			Assert.AreNotSame(old, Game);
			CollectionAssert.AreEqual(new int[] {4, 3, 3, 16}, Game.Size);
			// Set 5: 1 + 4 × 5 = 21 values.
			Assert.AreEqual(21, Game.Fig.Length);
			Assert.AreEqual(0, Game.NBlock);
			Assert.AreEqual("GameID=" + Game.ID, form.Controls["t_GameID"].Text);
			Assert.AreEqual("Rows: 0,  Blocks: 0", form.Controls["t_result"].Text);
		}

		[Test]
		public void TurnButtonsAndKeysTurnInTheirPlanes()
		{
			// An empty 5x5x5 field with Stairs at (1,1,1,8) leaves room for every turn; the twelve
			// buttons pair with Rotate on each ordered pair of the four axes.
			Press(SaveFile(5, Stairs, Cell, new int[] {1, 1, 1, 8}, (x, y, z, w) => false),
				new string[] {"b_XY", "b_YX", "b_XZ", "b_ZX", "b_YZ", "b_ZY", "b_XW", "b_WX", "b_YW", "b_WY", "b_ZW", "b_WZ"},
				new Keys[] {Keys.E, Keys.D, Keys.W, Keys.S, Keys.A, Keys.Q, Keys.R, Keys.F, Keys.G, Keys.T, Keys.H, Keys.Y},
				g => g.Rotate(0, 1), g => g.Rotate(1, 0), g => g.Rotate(0, 2), g => g.Rotate(2, 0),
				g => g.Rotate(1, 2), g => g.Rotate(2, 1), g => g.Rotate(0, 3), g => g.Rotate(3, 0),
				g => g.Rotate(1, 3), g => g.Rotate(3, 1), g => g.Rotate(2, 3), g => g.Rotate(3, 2));
		}

		[Test]
		public void MoveButtonsAndKeysMoveAlongTheirAxes()
		{
			// b_YM and b_ZM each appear twice, so two keys are checked for each of those moves.
			// b_Down moves down along w, axis 3.
			Press(SaveFile(5, Stairs, Cell, new int[] {1, 1, 1, 8}, (x, y, z, w) => false),
				new string[] {"b_XP", "b_XM", "b_YP", "b_YM", "b_YM", "b_ZP", "b_ZM", "b_ZM", "b_Down"},
				new Keys[] {Keys.NumPad6, Keys.NumPad4, Keys.NumPad8, Keys.NumPad2, Keys.NumPad5,
					Keys.NumPad9, Keys.NumPad1, Keys.NumPad7, Keys.NumPad3},
				g => g.Move(0, 1), g => g.Move(0, -1), g => g.Move(1, 1), g => g.Move(1, -1), g => g.Move(1, -1),
				g => g.Move(2, 1), g => g.Move(2, -1), g => g.Move(2, -1), g => g.Move(3, -1));
		}

		[Test]
		public void MirrorAndExchangeButtonsAndKeys()
		{
			Press(SaveFile(5, Stairs, Cell, new int[] {1, 1, 1, 8}, (x, y, z, w) => false),
				new string[] {"b_Mirror", "b_xchg"}, new Keys[] {Keys.Decimal, Keys.NumPad0}, g => g.Mirror(), g => g.Exchange());
			// Exchange was applied last, through its key, so the form's next piece is the Stairs
			// piece that was current.
			Assert.AreEqual(string.Join(",", Stairs), string.Join(",", Game.Next));
		}

		[Test]
		public void BlockedTurnsMovesMirrorAndExchangeAreRefused()
		{
			// LineW stands in column (0,0,0) in layers 13 to 15 on the Column field, with layer 12
			// of its column filled below it and the rest of layer 13 filled beside it. Each call
			// below is expected to return false and leave the state as it was.
			T4 game = new T4("4", "3x3x3");
			game.Load(SaveFile(3, LineW, LineX, new int[] {0, 0, 0, 13}, Column));
			string before = State(game);

			Assert.IsFalse(game.Rotate(0, 3));
			Assert.IsFalse(game.Rotate(1, 2));
			Assert.IsFalse(game.Move(0, -1));
			Assert.IsFalse(game.Move(0, 1));
			Assert.IsFalse(game.Move(3, -1));
			Assert.IsFalse(game.Mirror());
			Assert.IsFalse(game.Exchange());
			Assert.AreEqual(before, State(game));
		}

		[Test]
		public void DropLandsClearsFullLayersAndBringsTheNextPiece()
		{
			// Layer 0 full but for (0,0,0), one block above it at (2,2,2,1).
			string fn = SaveFile(3, new int[] {2, 0, 0, 0, 0, 0, 0, 0, 1}, Cell, new int[] {0, 0, 0, 10},
				(x, y, z, w) => w == 0 ? (x | y | z) != 0 : w == 1 && x + y + z == 6);
			// The two-cell piece at (0,0,0,10) falls to layers 0 and 1 of the empty (0,0,0) column
			// and completes layer 0. Clearing that layer drops the piece's upper cell and the
			// block at (2,2,2,1) to layer 0.
			Press(fn, new string[] {"b_Drop"}, new Keys[] {Keys.Add}, g => g.Drop());

			Assert.AreEqual("Rows: 1,  Blocks: 1", form.Controls["t_result"].Text);
			// TopView reads one above a column's highest block, or 0 when the column is empty;
			// both remaining blocks sit in layer 0.
			Assert.AreEqual(1, Game.TopView[0, 0, 0]);
			Assert.AreEqual(1, Game.TopView[2, 2, 2]);
			Assert.AreEqual(0, Game.TopView[1, 1, 1]);
			// Cell, the former next piece, is now current and enters at (1,1,1,15).
			StringAssert.StartsWith("1,0,0,0,0|1,1,1,15|", State(Game));
		}

		[Test]
		public void ClearingALayerEmptiesTheLayersLeftAbove()
		{
			T4 game = new T4("4", "3x3x3");
			game.Load(SaveFile(3, LineW, Cell, new int[] {0, 0, 0, 13}, Column));

			// LineW cannot fall, since layer 12 of its column is filled, so it lands in layers 13
			// to 15 and completes layer 13. That layer goes, and the cells at 14 and 15 drop to 13
			// and 14, so column (0,0,0) holds layers 0 to 14 and reads 15.
			Assert.IsTrue(game.Drop());
			Assert.AreEqual(1, game.NRow);
			for (int x = 0; x < 3; x++)
				for (int y = 0; y < 3; y++)
					for (int z = 0; z < 3; z++)
						Assert.AreEqual((x | y | z) == 0 ? 15 : 0, game.TopView[x, y, z]);
		}

		[Test]
		public void DropEndsTheGameWhenTheNewPieceCannotBePlaced()
		{
			T4 game = new T4("4", "3x3x3");
			// A block where the next piece comes in, at (1,1,1,15).
			game.Load(SaveFile(3, Cell, Cell, new int[] {0, 0, 0, 15}, (x, y, z, w) => x == 1 && y == 1 && z == 1 && w == 15));
			// The current Cell falls to the bottom, and the next Cell would enter at (1,1,1,15),
			// which is filled.
			Assert.IsFalse(game.Drop());
		}

		[Test]
		public void SaveWritesTheWholeGame()
		{
			((Button)form.Controls["b_Drop"]).PerformClick();
			string fn = Path.GetTempFileName();
			Assert.AreEqual("Save As", Answer("b_Save", fn));

			// Set 5 differs from the form's set, so matching pieces after the drops below show
			// that the set comes from the file.
			T4 game = new T4("5", "3x3x3");
			game.Load(fn);
			Assert.AreEqual(State(Game), State(game));
			CollectionAssert.AreEqual(Game.Size, game.Size);
			CollectionAssert.AreEqual(Game.TopView, game.TopView);
			Assert.AreEqual(Game.ID, game.ID);
			Assert.AreEqual(1, game.NBlock);
			// The set and the seed come back too: both games go on with the same pieces.
			Game.Drop();
			game.Drop();
			Assert.AreEqual(State(Game), State(game));

			// A file that cannot be written is reported.
			Assert.AreEqual("Save As,Save", Answer("b_Save", "/proc/t4.ttr"));
		}

		[Test]
		public void LoadRestoresASavedGameAndRefusesAFileWithoutTheHeader()
		{
			// For a good file only the Open dialog appears. TopView reads 13 for the column filled
			// up to layer 12 and 14 beside it, where layer 13 holds blocks; the piece above is not
			// counted.
			Assert.AreEqual("Open", Answer("b_Load", SaveFile(3, LineW, Cell, new int[] {0, 0, 0, 13}, Column)));
			CollectionAssert.AreEqual(new int[] {3, 3, 3, 16}, Game.Size);
			Assert.AreEqual(13, Game.TopView[0, 0, 0]);
			Assert.AreEqual(14, Game.TopView[1, 0, 0]);
			Assert.AreEqual(1u, Game.ID);
			Assert.AreEqual("3,0,0,0,0,0,0,0,1,0,0,0,2|0,0,0,13|1,0,0,0,0", State(Game));

			string fn = Path.GetTempFileName();
			// A thousand zero bytes lack the header value, so Load leaves the game as it was.
			File.WriteAllBytes(fn, new byte[1000]);
			Game.Load(fn);
			Assert.AreEqual("3,0,0,0,0,0,0,0,1,0,0,0,2|0,0,0,13|1,0,0,0,0", State(Game));

			// A save of a 5x5x5 game that ends early is reported, and the game stays as it was.
			byte[] five = File.ReadAllBytes(SaveFile(5, Stairs, Cell, new int[] {1, 1, 1, 8}, (x, y, z, w) => false));
			// 60 bytes hold the eleven header ints (44 bytes) and four of the piece's 21 values,
			// so the file ends inside the piece. The second caption is the error that reports it.
			Array.Resize(ref five, 60);
			File.WriteAllBytes(fn, five);
			Assert.AreEqual("Open,Load", Answer("b_Load", fn));
			CollectionAssert.AreEqual(new int[] {3, 3, 3, 16}, Game.Size);
			Assert.AreEqual(13, Game.TopView[0, 0, 0]);
			Assert.AreEqual("3,0,0,0,0,0,0,0,1,0,0,0,2|0,0,0,13|1,0,0,0,0", State(Game));
		}
	}
}
