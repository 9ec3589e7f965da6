/*
 * A Windows Forms front end for a four-dimensional falling-block game held in a T4 object. Buttons
 * and keys call the game's rotate, move, mirror, exchange and drop methods, then call Refresh,
 * which repaints three picture boxes whose Paint handlers read the game's state. pBox draws the
 * field as a flattened grid of z layers with the current piece laid over it. pCurr and pNext draw
 * the current and next piece as 2D projections of their 4D cells. A drop updates the score label
 * and starts a new game when Drop reports false, and the last file path used by Save or Load is
 * kept in a static field.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace t4
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// pBox shows the field, and pCurr and pNext the current and next piece; all three draw
		/// only in their Paint handlers, so Refresh is what updates them.
		/// </summary>
		private System.Windows.Forms.PictureBox pBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.PictureBox pNext;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pCurr;
		/// <summary>
		/// comboBox1 holds the piece set and comboBox2 the field size, going by the "Set:" and
		/// "Field:" labels beside them.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Button b_XY;
		private System.Windows.Forms.Button b_YX;
		private System.Windows.Forms.Button b_ZX;
		private System.Windows.Forms.Button b_XZ;
		private System.Windows.Forms.Button b_ZY;
		private System.Windows.Forms.Button b_YZ;
		private System.Windows.Forms.Button b_WZ;
		private System.Windows.Forms.Button b_ZW;
		private System.Windows.Forms.Button b_WY;
		private System.Windows.Forms.Button b_YW;
		private System.Windows.Forms.Button b_WX;
		private System.Windows.Forms.Button b_XW;
		private System.Windows.Forms.Button b_ZM;
		private System.Windows.Forms.Button b_ZP;
		private System.Windows.Forms.Button b_YM;
		private System.Windows.Forms.Button b_YP;
		private System.Windows.Forms.Button b_XM;
		private System.Windows.Forms.Button b_XP;
		private System.Windows.Forms.Button b_Down;
		private System.Windows.Forms.Button b_xchg;
		private System.Windows.Forms.Button b_Mirror;
		private System.Windows.Forms.Button b_Drop;
		private System.Windows.Forms.Button b_NewGame;
		private System.Windows.Forms.Label t_result;
		/// <summary>
        /// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Button b_Load;
		private System.Windows.Forms.Button b_Save;
		private System.Windows.Forms.Label t_GameID;

		/// <summary>
		/// The running game; NewGame replaces it with a new object, while Load changes the existing
		/// one.
		/// </summary>
		private T4 Game;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			AutoScale = false;
			InitializeComponent();

			// The combo boxes exist only after InitializeComponent, and NewGame reads their
			// selected items, so both lists are filled and given a selection first; index 3 picks
			// "7" and "4x4x4".
			comboBox1.Items.Add("4");
			comboBox1.Items.Add("5");
			comboBox1.Items.Add("6");
			comboBox1.Items.Add("7");
			comboBox1.Items.Add("Mix");
			comboBox1.SelectedIndex = 3;

			comboBox2.Items.Add("3x3x3");
			comboBox2.Items.Add("4x3x3");
			comboBox2.Items.Add("4x4x3");
			comboBox2.Items.Add("4x4x4");
			comboBox2.Items.Add("5x5x5");
			comboBox2.SelectedIndex = 3;

			NewGame();
		}

		private void NewGame()
		{
			// The selected items are passed on exactly as the strings shown in the lists, such as
			// "Mix" or "4x4x3".
			Game = new T4((string)comboBox1.SelectedItem, (string)comboBox2.SelectedItem);
			t_GameID.Text = String.Format("GameID={0}", Game.ID);
			t_result.Text = "Rows: 0,  Blocks: 0";
			b_XY.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			pBox = new System.Windows.Forms.PictureBox();
			b_XY = new System.Windows.Forms.Button();
			b_YX = new System.Windows.Forms.Button();
			b_ZX = new System.Windows.Forms.Button();
			b_XZ = new System.Windows.Forms.Button();
			b_ZY = new System.Windows.Forms.Button();
			b_YZ = new System.Windows.Forms.Button();
			b_WZ = new System.Windows.Forms.Button();
			b_ZW = new System.Windows.Forms.Button();
			b_WY = new System.Windows.Forms.Button();
			b_YW = new System.Windows.Forms.Button();
			b_WX = new System.Windows.Forms.Button();
			b_XW = new System.Windows.Forms.Button();
			b_ZM = new System.Windows.Forms.Button();
			b_ZP = new System.Windows.Forms.Button();
			b_YM = new System.Windows.Forms.Button();
			b_YP = new System.Windows.Forms.Button();
			b_XM = new System.Windows.Forms.Button();
			b_XP = new System.Windows.Forms.Button();
			b_Down = new System.Windows.Forms.Button();
			b_xchg = new System.Windows.Forms.Button();
			b_Mirror = new System.Windows.Forms.Button();
			b_Drop = new System.Windows.Forms.Button();
			b_NewGame = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			pNext = new System.Windows.Forms.PictureBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			pCurr = new System.Windows.Forms.PictureBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			t_result = new System.Windows.Forms.Label();
			this.b_Load = new System.Windows.Forms.Button();
			this.b_Save = new System.Windows.Forms.Button();
			this.t_GameID = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// pBox
			// 
			pBox.Location = new System.Drawing.Point(8, 8);
			pBox.Name = "pBox";
			pBox.Size = new System.Drawing.Size(704, 608);
			pBox.TabIndex = 0;
			pBox.TabStop = false;
			pBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pBox_Paint);
			// 
			// b_XY
			// 
			b_XY.Image = ((System.Drawing.Image)(resources.GetObject("b_XY.Image")));
			b_XY.Location = new System.Drawing.Point(728, 152);
			b_XY.Name = "b_XY";
			b_XY.Size = new System.Drawing.Size(80, 48);
			b_XY.TabIndex = 1;
			b_XY.TabStop = false;
			b_XY.Click += new System.EventHandler(this.b_XY_Click);
			// 
			// b_YX
			// 
			b_YX.Image = ((System.Drawing.Image)(resources.GetObject("b_YX.Image")));
			b_YX.Location = new System.Drawing.Point(728, 200);
			b_YX.Name = "b_YX";
			b_YX.Size = new System.Drawing.Size(80, 48);
			b_YX.TabIndex = 2;
			b_YX.TabStop = false;
			b_YX.Click += new System.EventHandler(this.b_YX_Click);
			// 
			// b_ZX
			// 
			b_ZX.Image = ((System.Drawing.Image)(resources.GetObject("b_ZX.Image")));
			b_ZX.Location = new System.Drawing.Point(816, 200);
			b_ZX.Name = "b_ZX";
			b_ZX.Size = new System.Drawing.Size(80, 48);
			b_ZX.TabIndex = 4;
			b_ZX.TabStop = false;
			b_ZX.Click += new System.EventHandler(this.b_ZX_Click);
			// 
			// b_XZ
			// 
			b_XZ.Image = ((System.Drawing.Image)(resources.GetObject("b_XZ.Image")));
			b_XZ.Location = new System.Drawing.Point(816, 152);
			b_XZ.Name = "b_XZ";
			b_XZ.Size = new System.Drawing.Size(80, 48);
			b_XZ.TabIndex = 3;
			b_XZ.TabStop = false;
			b_XZ.Click += new System.EventHandler(this.b_XZ_Click);
			// 
			// b_ZY
			// 
			b_ZY.Image = ((System.Drawing.Image)(resources.GetObject("b_ZY.Image")));
			b_ZY.Location = new System.Drawing.Point(904, 200);
			b_ZY.Name = "b_ZY";
			b_ZY.Size = new System.Drawing.Size(80, 48);
			b_ZY.TabIndex = 6;
			b_ZY.TabStop = false;
			b_ZY.Click += new System.EventHandler(this.b_ZY_Click);
			// 
			// b_YZ
			// 
			b_YZ.Image = ((System.Drawing.Image)(resources.GetObject("b_YZ.Image")));
			b_YZ.Location = new System.Drawing.Point(904, 152);
			b_YZ.Name = "b_YZ";
			b_YZ.Size = new System.Drawing.Size(80, 48);
			b_YZ.TabIndex = 5;
			b_YZ.TabStop = false;
			b_YZ.Click += new System.EventHandler(this.b_YZ_Click);
			// 
			// b_WZ
			// 
			b_WZ.Image = ((System.Drawing.Image)(resources.GetObject("b_WZ.Image")));
			b_WZ.Location = new System.Drawing.Point(904, 304);
			b_WZ.Name = "b_WZ";
			b_WZ.Size = new System.Drawing.Size(80, 48);
			b_WZ.TabIndex = 12;
			b_WZ.TabStop = false;
			b_WZ.Click += new System.EventHandler(this.b_WZ_Click);
			// 
			// b_ZW
			// 
			b_ZW.Image = ((System.Drawing.Image)(resources.GetObject("b_ZW.Image")));
			b_ZW.Location = new System.Drawing.Point(904, 256);
			b_ZW.Name = "b_ZW";
			b_ZW.Size = new System.Drawing.Size(80, 48);
			b_ZW.TabIndex = 11;
			b_ZW.TabStop = false;
			b_ZW.Click += new System.EventHandler(this.b_ZW_Click);
			// 
			// b_WY
			// 
			b_WY.Image = ((System.Drawing.Image)(resources.GetObject("b_WY.Image")));
			b_WY.Location = new System.Drawing.Point(816, 304);
			b_WY.Name = "b_WY";
			b_WY.Size = new System.Drawing.Size(80, 48);
			b_WY.TabIndex = 10;
			b_WY.TabStop = false;
			b_WY.Click += new System.EventHandler(this.b_WY_Click);
			// 
			// b_YW
			// 
			b_YW.Image = ((System.Drawing.Image)(resources.GetObject("b_YW.Image")));
			b_YW.Location = new System.Drawing.Point(816, 256);
			b_YW.Name = "b_YW";
			b_YW.Size = new System.Drawing.Size(80, 48);
			b_YW.TabIndex = 9;
			b_YW.TabStop = false;
			b_YW.Click += new System.EventHandler(this.b_YW_Click);
			// 
			// b_WX
			// 
			b_WX.Image = ((System.Drawing.Image)(resources.GetObject("b_WX.Image")));
			b_WX.Location = new System.Drawing.Point(728, 304);
			b_WX.Name = "b_WX";
			b_WX.Size = new System.Drawing.Size(80, 48);
			b_WX.TabIndex = 8;
			b_WX.TabStop = false;
			b_WX.Click += new System.EventHandler(this.b_WX_Click);
			// 
			// b_XW
			// 
			b_XW.Image = ((System.Drawing.Image)(resources.GetObject("b_XW.Image")));
			b_XW.Location = new System.Drawing.Point(728, 256);
			b_XW.Name = "b_XW";
			b_XW.Size = new System.Drawing.Size(80, 48);
			b_XW.TabIndex = 7;
			b_XW.TabStop = false;
			b_XW.Click += new System.EventHandler(this.b_XW_Click);
			// 
			// b_ZM
			// 
			b_ZM.Image = ((System.Drawing.Image)(resources.GetObject("b_ZM.Image")));
			b_ZM.Location = new System.Drawing.Point(904, 408);
			b_ZM.Name = "b_ZM";
			b_ZM.Size = new System.Drawing.Size(80, 48);
			b_ZM.TabIndex = 18;
			b_ZM.TabStop = false;
			b_ZM.Click += new System.EventHandler(this.b_ZM_Click);
			// 
			// b_ZP
			// 
			b_ZP.Image = ((System.Drawing.Image)(resources.GetObject("b_ZP.Image")));
			b_ZP.Location = new System.Drawing.Point(904, 360);
			b_ZP.Name = "b_ZP";
			b_ZP.Size = new System.Drawing.Size(80, 48);
			b_ZP.TabIndex = 17;
			b_ZP.TabStop = false;
			b_ZP.Click += new System.EventHandler(this.b_ZP_Click);
			// 
			// b_YM
			// 
			b_YM.Image = ((System.Drawing.Image)(resources.GetObject("b_YM.Image")));
			b_YM.Location = new System.Drawing.Point(816, 408);
			b_YM.Name = "b_YM";
			b_YM.Size = new System.Drawing.Size(80, 48);
			b_YM.TabIndex = 16;
			b_YM.TabStop = false;
			b_YM.Click += new System.EventHandler(this.b_YM_Click);
			// 
			// b_YP
			// 
			b_YP.Image = ((System.Drawing.Image)(resources.GetObject("b_YP.Image")));
			b_YP.Location = new System.Drawing.Point(816, 360);
			b_YP.Name = "b_YP";
			b_YP.Size = new System.Drawing.Size(80, 48);
			b_YP.TabIndex = 15;
			b_YP.TabStop = false;
			b_YP.Click += new System.EventHandler(this.b_YP_Click);
			// 
			// b_XM
			// 
			b_XM.Image = ((System.Drawing.Image)(resources.GetObject("b_XM.Image")));
			b_XM.Location = new System.Drawing.Point(728, 408);
			b_XM.Name = "b_XM";
			b_XM.Size = new System.Drawing.Size(80, 48);
			b_XM.TabIndex = 14;
			b_XM.TabStop = false;
			b_XM.Click += new System.EventHandler(this.b_XM_Click);
			// 
			// b_XP
			// 
			b_XP.Image = ((System.Drawing.Image)(resources.GetObject("b_XP.Image")));
			b_XP.Location = new System.Drawing.Point(728, 360);
			b_XP.Name = "b_XP";
			b_XP.Size = new System.Drawing.Size(80, 48);
			b_XP.TabIndex = 13;
			b_XP.TabStop = false;
			b_XP.Click += new System.EventHandler(this.b_XP_Click);
			// 
			// b_Down
			// 
			b_Down.Location = new System.Drawing.Point(904, 464);
			b_Down.Name = "b_Down";
			b_Down.Size = new System.Drawing.Size(80, 32);
			b_Down.TabIndex = 21;
			b_Down.TabStop = false;
			b_Down.Text = "Down";
			b_Down.Click += new System.EventHandler(this.b_Down_Click);
			// 
			// b_xchg
			// 
			b_xchg.Location = new System.Drawing.Point(816, 464);
			b_xchg.Name = "b_xchg";
			b_xchg.Size = new System.Drawing.Size(80, 32);
			b_xchg.TabIndex = 20;
			b_xchg.TabStop = false;
			b_xchg.Text = "Exchange";
			b_xchg.Click += new System.EventHandler(this.b_xchg_Click);
			// 
			// b_Mirror
			// 
			b_Mirror.Location = new System.Drawing.Point(728, 464);
			b_Mirror.Name = "b_Mirror";
			b_Mirror.Size = new System.Drawing.Size(80, 32);
			b_Mirror.TabIndex = 19;
			b_Mirror.TabStop = false;
			b_Mirror.Text = "Mirror";
			b_Mirror.Click += new System.EventHandler(this.b_Mirror_Click);
			// 
			// b_Drop
			// 
			b_Drop.Location = new System.Drawing.Point(728, 512);
			b_Drop.Name = "b_Drop";
			b_Drop.Size = new System.Drawing.Size(256, 32);
			b_Drop.TabIndex = 22;
			b_Drop.TabStop = false;
			b_Drop.Text = "Drop";
			b_Drop.Click += new System.EventHandler(this.b_Drop_Click);
			// 
			// b_NewGame
			// 
			b_NewGame.Location = new System.Drawing.Point(720, 624);
			b_NewGame.Name = "b_NewGame";
			b_NewGame.Size = new System.Drawing.Size(192, 32);
			b_NewGame.TabIndex = 23;
			b_NewGame.TabStop = false;
			b_NewGame.Text = "New Game";
			b_NewGame.Click += new System.EventHandler(this.b_NewGame_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(744, 560);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 24;
			this.label1.Text = "Set:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(744, 592);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 27;
			this.label2.Text = "Field:";
			// 
			// pNext
			// 
			pNext.Location = new System.Drawing.Point(864, 24);
			pNext.Name = "pNext";
			pNext.Size = new System.Drawing.Size(120, 112);
			pNext.TabIndex = 29;
			pNext.TabStop = false;
			pNext.Paint += new System.Windows.Forms.PaintEventHandler(this.pNext_Paint);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(880, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(48, 16);
			this.label3.TabIndex = 30;
			this.label3.Text = "Next:";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(760, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(48, 16);
			this.label4.TabIndex = 32;
			this.label4.Text = "Current:";
			// 
			// pCurr
			// 
			pCurr.Location = new System.Drawing.Point(736, 24);
			pCurr.Name = "pCurr";
			pCurr.Size = new System.Drawing.Size(120, 112);
			pCurr.TabIndex = 31;
			pCurr.TabStop = false;
			pCurr.Paint += new System.Windows.Forms.PaintEventHandler(this.pCurr_Paint);
			// 
			// comboBox1
			// 
			this.comboBox1.Location = new System.Drawing.Point(792, 560);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(121, 21);
			this.comboBox1.TabIndex = 33;
			this.comboBox1.TabStop = false;
			this.comboBox1.Text = "comboBox1";
			// 
			// comboBox2
			// 
			this.comboBox2.Location = new System.Drawing.Point(792, 592);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(121, 21);
			this.comboBox2.TabIndex = 34;
			this.comboBox2.TabStop = false;
			this.comboBox2.Text = "comboBox2";
			// 
			// t_result
			// 
			t_result.Location = new System.Drawing.Point(232, 632);
			t_result.Name = "t_result";
			t_result.Size = new System.Drawing.Size(208, 23);
			t_result.TabIndex = 35;
			t_result.Text = "Rows: 0  Blocks: 0";
			t_result.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// b_Load
			// 
			this.b_Load.Location = new System.Drawing.Point(928, 568);
			this.b_Load.Name = "b_Load";
			this.b_Load.Size = new System.Drawing.Size(56, 23);
			this.b_Load.TabIndex = 36;
			this.b_Load.Text = "Load";
			this.b_Load.Click += new System.EventHandler(this.b_Load_Click);
			// 
			// b_Save
			// 
			this.b_Save.Location = new System.Drawing.Point(928, 608);
			this.b_Save.Name = "b_Save";
			this.b_Save.Size = new System.Drawing.Size(56, 23);
			this.b_Save.TabIndex = 36;
			this.b_Save.Text = "Save";
			this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
			// 
			// t_GameID
			// 
			this.t_GameID.Location = new System.Drawing.Point(8, 632);
			this.t_GameID.Name = "t_GameID";
			this.t_GameID.Size = new System.Drawing.Size(176, 23);
			this.t_GameID.TabIndex = 37;
			this.t_GameID.Text = "GameID=100000000";
			this.t_GameID.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(992, 666);
			this.Controls.Add(this.t_GameID);
			this.Controls.Add(this.b_Load);
			this.Controls.Add(t_result);
			this.Controls.Add(this.comboBox2);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.label4);
			this.Controls.Add(pCurr);
			this.Controls.Add(this.label3);
			this.Controls.Add(pNext);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(b_NewGame);
			this.Controls.Add(b_Drop);
			this.Controls.Add(b_Down);
			this.Controls.Add(b_xchg);
			this.Controls.Add(b_Mirror);
			this.Controls.Add(b_ZM);
			this.Controls.Add(b_ZP);
			this.Controls.Add(b_YM);
			this.Controls.Add(b_YP);
			this.Controls.Add(b_XM);
			this.Controls.Add(b_XP);
			this.Controls.Add(b_WZ);
			this.Controls.Add(b_ZW);
			this.Controls.Add(b_WY);
			this.Controls.Add(b_YW);
			this.Controls.Add(b_WX);
			this.Controls.Add(b_XW);
			this.Controls.Add(b_ZY);
			this.Controls.Add(b_YZ);
			this.Controls.Add(b_ZX);
			this.Controls.Add(b_XZ);
			this.Controls.Add(b_YX);
			this.Controls.Add(b_XY);
			this.Controls.Add(pBox);
			this.Controls.Add(this.b_Save);
			this.KeyPreview = true;
			this.Name = "Form1";
			this.Text = "Tetris 4D";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Runs the message loop until the form is closed.
			Application.Run(new Form1());
		}

		private void pBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DrawPic(e.Graphics);
		}

		/// <summary>
		/// Each rotation button passes two axis indices from 0 to 3 (X, Y, Z, W going by the button
		/// names), and its partner button passes the same pair reversed.
		/// </summary>
		private void b_XY_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(0,1);
			Refresh();
		}

		private void b_YX_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(1,0);
			Refresh();
		}

		private void b_XZ_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(0,2);
			Refresh();
		}

		private void b_ZX_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(2,0);
			Refresh();
		}

		private void b_YZ_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(1,2);
			Refresh();
		}

		private void b_ZY_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(2,1);
			Refresh();
		}

		private void b_XW_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(0,3);
			Refresh();
		}

		private void b_WX_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(3,0);
			Refresh();
		}

		private void b_YW_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(1,3);
			Refresh();
		}

		private void b_WY_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(3,1);
			Refresh();
		}

		private void b_ZW_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(2,3);
			Refresh();
		}

		private void b_WZ_Click(object sender, System.EventArgs e)
		{
			Game.Rotate(3,2);
			Refresh();
		}

		/// <summary>
		/// Move takes an axis and a step of +1 or -1; Down is the only button that uses axis 3, and
		/// only with -1.
		/// </summary>
		private void b_XP_Click(object sender, System.EventArgs e)
		{
			Game.Move(0,1);
			Refresh();
		}

		private void b_XM_Click(object sender, System.EventArgs e)
		{
			Game.Move(0,-1);
			Refresh();
		}

		private void b_YP_Click(object sender, System.EventArgs e)
		{
			Game.Move(1,1);
			Refresh();
		}

		private void b_YM_Click(object sender, System.EventArgs e)
		{
			Game.Move(1,-1);
			Refresh();
		}

		private void b_ZP_Click(object sender, System.EventArgs e)
		{
			Game.Move(2,1);
			Refresh();
		}

		private void b_ZM_Click(object sender, System.EventArgs e)
		{
			Game.Move(2,-1);
			Refresh();
		}

		private void b_Down_Click(object sender, System.EventArgs e)
		{
			Game.Move(3,-1);
			Refresh();
		}

		private void b_Mirror_Click(object sender, System.EventArgs e)
		{
			Game.Mirror();
			Refresh();
		}

		private void b_xchg_Click(object sender, System.EventArgs e)
		{
			Game.Exchange();
			Refresh();
		}

		private void b_Drop_Click(object sender, System.EventArgs e)
		{
			MakeDrop();
		}

		/// <summary>
		/// The label is set before Drop's result is checked, so the final score can be shown in the
		/// message box before NewGame replaces the game. Format argument {1} is NRow and {0} is
		/// NBlock.
		/// </summary>
		private void MakeDrop()
		{
			bool ok = Game.Drop();
			t_result.Text = String.Format("Rows: {1},  Blocks: {0}", Game.NBlock, Game.NRow);
			
			if(!ok)
			{
				MessageBox.Show(t_result.Text);
				NewGame();
			}
						
			Refresh();
		}

		private void b_NewGame_Click(object sender, System.EventArgs e)
		{
			NewGame();
			Refresh();
		}

		private void pCurr_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Game.Fig and Game.Next are both read with the int[] layout that DrawFig expects.
			DrawFig(Game.Fig, e.Graphics);
		}

		private void pNext_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DrawFig(Game.Next, e.Graphics);
		}

		/// <summary>
		/// Draws a piece as white dots joined by lines, projected from 4D, then centred and scaled
		/// to the box. It uses pCurr's size for both boxes, which InitializeComponent makes the
		/// same 120x112.
		/// </summary>
		private void DrawFig(int[] fig, Graphics gr)
		{
			gr.Clear(Color.Black);

			int minx = System.Int32.MaxValue;
			int maxx = System.Int32.MinValue;
			int miny = System.Int32.MaxValue;
			int maxy = System.Int32.MinValue;

			for(int i=1; i<fig.Length; i+=4)
			{
				// Cells are groups of four coordinates x,y,z,w starting at index 1, and index 0 is
				// skipped. On screen x goes right 12 px, y up 7, z right 4 and up 4, and w left
				// and up 19 each (-3*4-7 = -19).
				int crdx1 = fig[i]*12 + fig[i+2]*4 + fig[i+3]*(-3*4-7);
				int crdy1 = fig[i+1]*(-7) + fig[i+2]*(-4) + fig[i+3]*(-3*4-7);

				minx = System.Math.Min(minx, crdx1);
				maxx = System.Math.Max(maxx, crdx1);
				miny = System.Math.Min(miny, crdy1);
				maxy = System.Math.Max(maxy, crdy1);
			}

			int width = pCurr.Width;
			int height = pCurr.Height;

			// Shifting by half of (size - (min+max)) puts the middle of the bounding box at the
			// box centre. For example, one cell at (1,0,0,0) projects to (12,0), so
			// dx=(120-24)/2=48 and dy=56, and the cell lands at (60,56), the centre.
			int dx = ((width) - (minx+maxx))/2;
			int dy = ((height) - (miny+maxy))/2;

			// scale is the larger extent divided by 80% of the box, so a large piece shrinks to
			// fit. The floor of 0.5 limits enlargement to twice, and it also avoids dividing by
			// zero when every cell projects to one point, as in that one-cell example.
			double scale=System.Math.Max((maxx-minx)/(1.0*width*0.8), (maxy-miny)/(1.0*height*0.8));
			if(scale<0.5) scale=0.5;

			for(int i=1; i<fig.Length; i+=4)
			{
				int crdx1 = dx + fig[i]*12 + fig[i+2]*4 + fig[i+3]*(-3*4-7);
				int crdy1 = dy + fig[i+1]*(-7) + fig[i+2]*(-4) + fig[i+3]*(-3*4-7);

				// Scaling is done about the box centre, so a piece that is already centred stays
				// centred.
				crdx1 = (int)((crdx1-pCurr.Width/2)/scale) + pCurr.Width/2;
				crdy1 = (int)((crdy1-pCurr.Height/2)/scale) + pCurr.Height/2;

				gr.FillRectangle(Brushes.White, crdx1-1, crdy1-1, 3, 3);
			}

			for(int ind=1; ind<fig.Length; ind+=4)
			{
				int crdx1 = dx + fig[ind]*12 + fig[ind+2]*4 + fig[ind+3]*(-3*4-7);
				int crdy1 = dy + fig[ind+1]*(-7) + fig[ind+2]*(-4) + fig[ind+3]*(-3*4-7);

				crdx1 = (int)((crdx1-pCurr.Width/2)/scale) + pCurr.Width/2;
				crdy1 = (int)((crdy1-pCurr.Height/2)/scale) + pCurr.Height/2;

				// Starting k after ind checks each pair once. Cells that differ by one unit in
				// exactly one coordinate (4D Manhattan distance 1) are joined.
				for(int k=ind+4; k<fig.Length; k+=4)
				{
					if( System.Math.Abs(fig[ind]-fig[k])
						+ System.Math.Abs(fig[ind+1]-fig[k+1])
						+ System.Math.Abs(fig[ind+2]-fig[k+2])
						+ System.Math.Abs(fig[ind+3]-fig[k+3]) == 1 )
					{
						int crdx2 = dx + fig[k]*12 + fig[k+2]*4 + fig[k+3]*(-3*4-7);
						int crdy2 = dy + fig[k+1]*(-7) + fig[k+2]*(-4) + fig[k+3]*(-3*4-7);
						crdx2 = (int)((crdx2-pCurr.Width/2)/scale) + pCurr.Width/2;
						crdy2 = (int)((crdy2-pCurr.Height/2)/scale) + pCurr.Height/2;

						gr.DrawLine(Pens.White, crdx1, crdy1, crdx2, crdy2);
					}
				}
			}
		}


		private void DrawPic(Graphics gr)
		{
			int cell = 20;

			gr.Clear(Color.White);
			// Legend: colours 0 to 15 are stacked upward from y=576 in 24 px steps. The slot for
			// 16 is only outlined, because colors[16] is white like the background.
			for(int i=0; i<16; i++)
				using(Brush b = new SolidBrush(colors[i])) gr.FillRectangle(b, 2, 576-24*i, 32, 20);
			gr.DrawRectangle(Pens.Black, 2, 576-24*16, 32, 20);

			int[] dims = Game.Size;

			// Each x block is dims[2]+1 cells wide: one cell per z layer plus a gap. For 4x4x4,
			// sizex=5*4*20=400, so leftx=48+(704-48-400)/2=176, and lefty=(608+400)/2=504 is the
			// bottom edge that y offsets are subtracted from.
			int sizex = (dims[2]+1)*dims[0]*cell;
			int sizey = (dims[2]+1)*dims[1]*cell;

			int leftx = 48 + (pBox.Width -48-sizex)/2;
			int lefty = (pBox.Height + sizey)/2;

			Point[] points = new Point[6];
			for(int x=0; x<dims[0]; x++)
				for(int y=0; y<dims[1]; y++)
					for(int z=0; z<dims[2]; z++)
					{
						int c = Game.TopView[x,y,z];
						// Layer z shifts the square one cell right and up inside its block. For
						// example, (x=1,y=0,z=2) on 4x4x4 gives xx=176+20*7=316 and
						// yy=504-20*2=464.
						int xx = leftx+cell*((dims[2]+1)*x+z);
						int yy = lefty-cell*((dims[2]+1)*y+z);
						// Squares are 2*cell-2 wide. For z above 0, point 0 cuts away the
						// lower-left quarter, so layer z-1, drawn just before in the z loop one
						// cell lower-left, stays visible there.
						points[0] = (z==0) ? new Point(xx,yy) : new Point(xx+cell,yy-cell);
						points[1] = new Point(xx+cell,yy);
						points[2] = new Point(xx+2*cell-2,yy);
						points[3] = new Point(xx+2*cell-2,yy-2*cell+2);
						points[4] = new Point(xx,yy-2*cell+2);
						points[5] = new Point(xx,yy-cell);

						// TopView values index colors, so they must lie from 0 to 16.
						using(Brush b = new SolidBrush(colors[c])) gr.FillPolygon(b, points);
						// From the second x or y block on, a line is drawn back across the gap
						// toward the previous block along that axis.
						if(x>0) gr.DrawLine(Pens.Black, xx,yy-3*cell/2, xx-(dims[2]-1)*cell,yy-3*cell/2);
						if(y>0) gr.DrawLine(Pens.Black, xx+3*cell/2,yy, xx+3*cell/2,yy+(dims[2]-1)*cell);
					}

			int[] fig = Game.Fig;
			int[] pos = Game.FigPos;
			for(int k=1; k<fig.Length; k+=4)
			{
				// A piece cell's field position is FigPos plus that cell's offsets.
				int xx = fig[k]+pos[0];
				int yy = fig[k+1]+pos[1];
				int zz = fig[k+2]+pos[2];
				int ww = fig[k+3]+pos[3];

				int xr = leftx+cell*((dims[2]+1)*xx+zz+1);
				int yr = lefty-cell*((dims[2]+1)*yy+zz+1);

				// A black dot beside the legend marks each w level the piece occupies. 554-24*ww
				// sits next to the swatch of colour ww+1, which is also the colour of the cell's
				// circle below.
				gr.FillEllipse(Brushes.Black, 38, 554-24*ww, 16, 16);

				// A cell is drawn only if no other piece cell shares its x, y and z with a larger
				// w, so each (x,y,z) shows only the piece's largest w there.
				bool f = true;
				for(int i=1; i<fig.Length; i+=4)
					if( (fig[i]==fig[k]) 
						&& (fig[i+1]==fig[k+1])
						&& (fig[i+2]==fig[k+2])
						&& (fig[i+3]>fig[k+3]) )
					{
						f = false;
						break;
					}
				if(f)
					using(Brush b = new SolidBrush(colors[ww+1])) gr.FillEllipse(b, xr+cell/2-10, yr-cell/2-6, 16, 16);
			}
		}

		private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Letter keys rotate the piece; each pair of keys uses the same two axes in opposite
			// order. The numeric keypad moves, exchanges, mirrors and drops.
			switch(e.KeyCode)
			{
				case Keys.A:
					Game.Rotate(1,2); this.Refresh(); break;
				case Keys.Q:
					Game.Rotate(2,1); this.Refresh(); break;
				case Keys.S:
					Game.Rotate(2,0); this.Refresh(); break;
				case Keys.W:
					Game.Rotate(0,2); this.Refresh(); break;
				case Keys.D:
					Game.Rotate(1,0); this.Refresh(); break;
				case Keys.E:
					Game.Rotate(0,1); this.Refresh(); break;
				case Keys.F:
					Game.Rotate(3,0); this.Refresh(); break;
				case Keys.R:
					Game.Rotate(0,3); this.Refresh(); break;
				case Keys.G:
					Game.Rotate(1,3); this.Refresh(); break;
				case Keys.T:
					Game.Rotate(3,1); this.Refresh(); break;
				case Keys.H:
					Game.Rotate(2,3); this.Refresh(); break;
				case Keys.Y:
					Game.Rotate(3,2); this.Refresh(); break;
				case Keys.NumPad4:
					Game.Move(0,-1); this.Refresh(); break;
				case Keys.NumPad6:
					Game.Move(0,1); this.Refresh(); break;
				// NumPad2 and NumPad5 both step y by -1, and NumPad7 and NumPad1 both step z by
				// -1.
				case Keys.NumPad2:
				case Keys.NumPad5:
					Game.Move(1,-1); this.Refresh(); break;
				case Keys.NumPad8:
					Game.Move(1,1); this.Refresh(); break;
				case Keys.NumPad7:
				case Keys.NumPad1:
					Game.Move(2,-1); this.Refresh(); break;
				case Keys.NumPad9:
					Game.Move(2,1); this.Refresh(); break;
				case Keys.NumPad3:
					// NumPad3 steps w by -1, the same as the Down button.
					Game.Move(3,-1); this.Refresh(); break;
				case Keys.NumPad0:
					Game.Exchange(); this.Refresh(); break;
				case Keys.Decimal:
					Game.Mirror(); this.Refresh(); break;

				case Keys.Add:
					MakeDrop();
					break;
			}
		}

		private void b_Load_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.Filter = "Tetris Save Files|*.ttr";
			// The dialog starts at the last path that was loaded or saved successfully, if there
			// is one.
			if(FileName != null) fd.FileName = FileName;
			DialogResult dr = fd.ShowDialog();
			if(dr == DialogResult.OK)
			{
				// A load that fails is reported and the game is put back as it was, from a copy
				// saved first. FileName changes only after a successful load. The ID label is
				// refreshed either way.
				string copy = System.IO.Path.GetTempFileName();
				Game.Save(copy);
				try
				{
					Game.Load(fd.FileName);
					FileName = fd.FileName;
				}
				catch(Exception ex)
				{
					Game.Load(copy);
					MessageBox.Show(ex.Message, "Load");
				}
				System.IO.File.Delete(copy);
			}
			fd.Dispose();
			t_GameID.Text = String.Format("GameID={0}", Game.ID);
			Refresh();
		}

		private void b_Save_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog fd = new SaveFileDialog();
			fd.Filter = "Tetris Save Files|*.ttr";
			if(FileName != null) fd.FileName = FileName;
			// With OverwritePrompt off, an existing file is replaced without asking.
			fd.OverwritePrompt = false;
			DialogResult dr = fd.ShowDialog();
			if(dr == DialogResult.OK)
			{
				// A save that fails is reported, so the player knows the game was not saved.
				try
				{
					Game.Save(fd.FileName);
					FileName = fd.FileName;
				}
				catch(Exception ex)
				{
					MessageBox.Show(ex.Message, "Save");
				}
			}			
			fd.Dispose();
		}

		/// <summary>
		/// Seventeen colours with black at index 0. Field TopView values, and each piece cell's w
		/// level plus one, are used as indexes into this table.
		/// </summary>
		private static Color[] colors = new Color[]
		{
			Color.FromArgb(0, 0, 0),
			Color.FromArgb(128, 0, 0),
			Color.FromArgb(0, 128, 0),
			Color.FromArgb(128, 128, 0),
			Color.FromArgb(0, 0, 128),
			Color.FromArgb(128, 0, 128),
			Color.FromArgb(0, 128, 128),
			Color.FromArgb(64, 64, 64),
			Color.FromArgb(128, 128, 128),
			Color.FromArgb(255, 0, 0),
			Color.FromArgb(0, 255, 0),
			Color.FromArgb(255, 255, 0),
			Color.FromArgb(0, 0, 255),
			Color.FromArgb(255, 0, 255),
			Color.FromArgb(0, 255, 255),
			Color.FromArgb(192, 192, 192),
			Color.FromArgb(255, 255, 255)
		};

		/// <summary>
		/// Being static, it keeps its value across new games; it is null until the first successful
		/// load or save.
		/// </summary>
		private static string FileName = null;
	}
}
