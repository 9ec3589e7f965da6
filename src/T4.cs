/*
 * Runs a falling-block game in a four-dimensional grid whose fourth axis is the height pieces fall
 * along. A piece is an int array: its box edge length, then four offsets per cell. Rotate, Mirror
 * and Exchange edit copies, clamp them into the grid with ImprovePos and keep them only if TestFig
 * finds every cell free. Drop lowers the piece, stamps it into Field, removes full layers,
 * rebuilds TopView and spawns Next, returning false when that piece cannot be placed. Save and
 * Load share one fixed binary layout.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace t4
{
	/// <summary>
	/// T4: ゲーム進行とすべてのゲームデータを管理するクラス
	/// </summary>
	public class T4
	{
		/// <summary>
		/// Grid extents per axis; index 3 is the fall axis, set to 16 by the constructor.
		/// </summary>
		public int[] Size;
		private int MinSize;
		/// <summary>
		/// One byte per cell, zero meaning empty; placed pieces write 1.
		/// </summary>
		private byte[,,,] Field;
		/// <summary>
		/// Per column, one above the highest filled layer, or 0 when the column is empty.
		/// </summary>
		public int[,,] TopView;
		private int n_set;

		public int[] FigPos;
		public int[] Fig;
		public int[] Next;

		private byte[][] Set;
		public int NBlock;
		public int NRow;

		private uint seed;
		private uint seed0;
		/// <summary>
		/// seed0 keeps the starting seed while seed advances with each draw, so ID stays fixed
		/// through a game.
		/// </summary>
		public uint ID { get{ return seed0; } }

		/// <summary>
		/// ビット演算による，2^32での線形合同法
		/// </summary>
		/// <returns></returns>
		private int rand(int np)
		{
			seed = unchecked(seed * 16842757u + 1u);
			// Takes the high 32 bits of seed times np, giving 0..np-1; seed 2^31 with np 6 gives
			// 3.
			return unchecked((int)((long)seed * np >> 32));
		}

		/// <summary>
		/// 次に使うブロックをランダムに返す
		/// </summary>
		/// <returns></returns>
		private int[] getNewFig()
		{
			int i;
			// Redraws until the box edge fits the smallest horizontal axis; the copy below keeps
			// later edits of Fig or Next off the shared Set arrays.
			do i = rand(Set.Length); while (Set[i][0] > MinSize);
			int n = Set[i].Length;
			int[] c = new int[n];
			for (int t = 0; t < n; t++)
				c[t] = Set[i][t];
			return c;
		}

		/// <summary>
		/// 指定された設定でゲームを初期化する
		/// </summary>
		/// <param name="set">ミノの選択</param>
		/// <param name="field">配列サイズの選択</param>
		public T4(string set, string field)
		{
			Size = new int[] {3,3,3,16};
			switch (field)
			{
				case "4x3x3":
					Size[0] = 4;
					break;
				case "4x4x3":
					Size[0] = Size[1] = 4;
					break;
				case "5x5x5":
					Size[0] = Size[1] = Size[2] = 5;
					break;
				case "4x4x4":
					Size[0] = Size[1] = Size[2] = 4;
					break;
			}

			n_set = 4;
			switch (set)
			{
				case "5":
					n_set = 5;
					break;
				case "6":
					n_set = 6;
					break;
				case "7":
					n_set = 7;
					break;
				case "Mix":
					n_set = 0;
					break;
			}

			InitSet();

			// MinSize must be set before the first draw, and Field before NewFig, which tests
			// placement against it.
			MinSize = Math.Min(Math.Min(Size[0],Size[1]),Size[2]);
			Field = new byte[Size[0],Size[1],Size[2],Size[3]];
			TopView = new int[Size[0],Size[1],Size[2]];
			FigPos = new int[4];
			NBlock = NRow = 0;
			// Ticks are 100 ns units, so this seeds from whole seconds.
			seed = seed0 = (uint)(DateTime.Now.Ticks / 10000000);
			Next = getNewFig();
			NewFig();
		}

		/// <summary>
		/// Tetraで使用するミノのセットを初期化する
		/// </summary>
		private void InitSet()
		{
			switch (n_set)
			{
				case 4:
					Set = t4.Sets.Set4;
					break;
				case 5:
					Set = t4.Sets.Set5;
					break;
				case 6:
					Set = t4.Sets.Set6;
					break;
				case 7:
					Set = t4.Sets.Set7;
					break;
				case 0:
					Set = t4.Sets.SetMix;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 新しいミノを生成する．条件が揃っていればfalseになる．
		/// </summary>
		/// <returns></returns>
		private bool NewFig()
		{
			Fig = Next;
			Next = getNewFig();

			// Centres the box horizontally, e.g. axis 4 with box 2 gives 1, and starts at layer
			// Size[3], which ImprovePos then pulls inside the grid.
			for (int i = 0; i < 3; i++)
				FigPos[i] = (Size[i] - Fig[0]) / 2;
			FigPos[3] = Size[3];

			ImprovePos(Fig,FigPos);
			return TestFig(Fig,FigPos);
		}

		/// <summary>
		/// 位置を調整する．必要に応じて位置をずらす．
		/// </summary>
		/// <param name="fig">測定する現在のミノ</param>
		/// <param name="pos">4チャンネルそれぞれの位置</param>
		/// <returns>位置が調整されたか</returns>
		private bool ImprovePos(int[] fig, int[] pos)
		{
			bool retVal = false;
			// Shifts pos per cell so each lands in 0..Size[c]-1; offset 0 at position 16 with Size
			// 16 gives p = 16, so pos drops to 15.
			for (int t = 1; t < fig.Length; t += 4)
				for (int c = 0; c < 4; c++)
				{
					int p = fig[t + c] + pos[c];
					if (p < 0)
					{
						pos[c] -= p;
						retVal = true;
					}
					else if (p >= Size[c])
					{
						pos[c] -= p - Size[c] + 1;
						retVal = true;
					}

				}
			return retVal;
		}

		/// <summary>
		/// ミノがフィールドに置けるかどうかテストする．
		/// </summary>
		private bool TestFig(int[] fig, int[] pos)
		{
			// Assumes every cell is in range, as ImprovePos arranges.
			for (int t = 1; t < fig.Length; t += 4)
			{
				if (Field[fig[t] + pos[0], fig[t + 1] + pos[1], fig[t + 2] + pos[2], fig[t + 3] + pos[3]] != 0)
				{
					return false;
				}
			}

			return true;
		}

		// 回転
		public bool Rotate(int p1, int p2)
		{
			int[] b = (int[])Fig.Clone();
			int[] pos = (int[])FigPos.Clone();

			for (int i = 1; i < b.Length; i += 4)
			{
				// Maps each cell (a, b) on axes p1, p2 to (n-1-b, a), a quarter turn inside the
				// box; with n 3, (2, 0) becomes (2, 2).
				int t = b[0] - 1 - b[i + p2];
				b[i + p2] = b[i + p1];
				b[i + p1] = t;
			}

			ImprovePos(b, pos);
			
			if (!TestFig(b, pos))
			{
				return false;
			}
			
			Fig = b;
			FigPos = pos;
			return true;
		}

		// ミラー
		public bool Mirror()
		{
			int[] b = (int[])Fig.Clone();
			int[] pos = (int[])FigPos.Clone();

			for (int i = 1; i < b.Length; i += 4)
				b[i + 2] = b[0] - 1 - b[i + 2];

			ImprovePos(b, pos);

			if (!TestFig(b, pos))
			{
				return false;
			}

			Fig = b;
			FigPos = pos;
			return true;
		}

		// Holdと取替え
		public bool Exchange()
		{
			int[] b = (int[])Next.Clone();
			int[] pos = (int[])FigPos.Clone();
			// Shifts by half the size difference to keep the swap roughly centred; sizes 4 and 2
			// give +1, sizes 3 and 2 give 0.
			for (int i = 0; i < 4; i++)
				pos[i] += (Fig[0] - Next[0]) / 2;

			ImprovePos(b, pos);
			
			if (!TestFig(b, pos))
			{
				return false;
			}

			Next = Fig;
			Fig = b;
			FigPos = pos;
			return true;
		}

		// ミノの移動
		public bool Move(int c, int d)
		{
			int[] pos = (int[])FigPos.Clone();
			pos[c] += d;

			// A step leaving the grid is refused rather than clamped, which is what stops Drop at
			// the floor.
			if (ImprovePos(Fig, pos))
				return false;

			if (!TestFig(Fig, pos))
				return false;

			FigPos = pos;
			return true;
		}

		// ミノを落とす
		public bool Drop()
		{
			while(Move(3,-1)) ; // 可能な限り動かす

			// The loop above ends when a cell would go below layer 0 or into a filled cell; the
			// piece is stamped there.
			for (int i = 1; i < Fig.Length; i += 4)
				Field[Fig[i] + FigPos[0], Fig[i + 1] + FigPos[1], Fig[i + 2] + FigPos[2], Fig[i + 3] + FigPos[3]] = 1;

			NBlock++;
			CheckRows();
			UpdateMap();
			return NewFig();
		}

		// フルの行を削除する
		private void CheckRows()
		{
			int a = 0;
			// a counts kept layers: each non-full layer is copied down to a, each full one skipped
			// and counted; with layer 2 full, layers 3..15 move to 2..14.
			for (int i = 0; i < Size[3]; i++)
			{
				bool b = true;
				for (int x = 0; x < Size[0]; x++)
				{
					for (int y = 0; y < Size[1]; y++)
					{
						for (int z = 0; z < Size[2]; z++)
						{
							if (Field[x, y, z, i] == 0)
							{
								b = false; goto OutSideOfFor;
							}
						}
					}
				}
			OutSideOfFor:

				if (b == false)
				{
					if (i != a)
					{
						for (int x = 0; x < Size[0]; x++)
						{
							for (int y = 0; y < Size[1]; y++)
							{
								for (int z = 0; z < Size[2]; z++)
								{
									Field[x, y, z, a] = Field[x, y, z, i];
								}
							}
						}
					}
					a++;
				}
				else
				{
					NRow++;
				}
			}

			// The layers left above the compacted ones are emptied.
			for (; a < Size[3]; a++)
				for (int x = 0; x < Size[0]; x++)
					for (int y = 0; y < Size[1]; y++)
						for (int z = 0; z < Size[2]; z++)
							Field[x, y, z, a] = 0;
		}

		// TopViewの更新
		private void UpdateMap()
		{
			for (int i = 0; i < Size[0]; i++)
			{
				for (int j = 0; j < Size[1]; j++)
				{
					for (int k = 0; k < Size[2]; k++)
					{
						TopView[i, j, k] = 0;
						// Scans downward so the first filled cell found is the highest.
						for (int l = Size[3] - 1; l >= 0; l--)
						{
							if (Field[i, j, k, l] != 0)
							{

								TopView[i, j, k] = l + 1;
								break;
							}
						}
					}
				}
			}
		}

		public void Save(string fn)
		{
			FileStream fs = new FileStream(fn,FileMode.Create);
			BinaryWriter bw = new BinaryWriter(fs);

			bw.Write(0x00525353); // ヘッダ
			bw.Write(n_set);
			bw.Write(Size[0]);
			bw.Write(Size[1]);
			bw.Write(Size[2]);
			bw.Write(Size[3]);
			bw.Write(NBlock);
			bw.Write(NRow);
			bw.Write(seed);
			bw.Write(seed0);

			bw.Write(Fig.Length);
			for (int i = 0; i < Fig.Length; i++)
				bw.Write(Fig[i]);

			bw.Write(Next.Length);
			for (int i = 0; i < Next.Length; i++)
				bw.Write(Next[i]);

			for (int i = 0; i < 4; i++)
				bw.Write(FigPos[i]);

			// Field goes last, one byte per cell, x changing fastest and w slowest.
			for (int w = 0; w < Size[3]; w++)
				for (int z = 0; z < Size[2]; z++)
					for (int y = 0; y < Size[1]; y++)
						for (int x = 0; x < Size[0]; x++)
							bw.Write(Field[x, y, z, w]);

			bw.Close();
			fs.Close();
		}

		public void Load(string fn)
		{
			using (FileStream fs = new FileStream(fn, FileMode.Open))
			using (BinaryReader br = new BinaryReader(fs))
			{
				// A wrong header returns with the game unchanged; everything else is read in
				// Save's order.
				int i = br.ReadInt32();
				if (i != 0x00525353)
					return;

				n_set = br.ReadInt32();
				// Reselects Set from the stored n_set so later draws use the same pieces.
				InitSet();

				Size[0] = br.ReadInt32();
				Size[1] = br.ReadInt32();
				Size[2] = br.ReadInt32();
				Size[3] = br.ReadInt32();
				MinSize = Math.Min(Math.Min(Size[0], Size[1]), Size[2]);
				NBlock = br.ReadInt32();
				NRow = br.ReadInt32();
				seed = br.ReadUInt32();
				seed0 = br.ReadUInt32();

				int n = br.ReadInt32();
				Fig = new int[n];
				for (int z = 0; z < n; z++)
					Fig[z] = br.ReadInt32();

				n = br.ReadInt32();
				Next = new int[n];
				for (int z = 0; z < n; z++)
					Next[z] = br.ReadInt32();

				for (int z = 0; z < 4; z++)
					FigPos[z] = br.ReadInt32();

				Field = new byte[Size[0], Size[1], Size[2], Size[3]];
				TopView = new int[Size[0], Size[1], Size[2]];
				for (int w = 0; w < Size[3]; w++)
					for (int z = 0; z < Size[2]; z++)
						for (int y = 0; y < Size[1]; y++)
							for (int x = 0; x < Size[0]; x++)
							{
								byte b = br.ReadByte();
								Field[x, y, z, w] = b;

								// Layers arrive in rising order, so the last nonzero byte per
								// column gives the TopView UpdateMap would build.
								if (b != 0)
									TopView[x, y, z] = w + 1;
							}
			}
		}
	}
}
