/*
 * Provides a window for editing a material model, one 64×64 slice at a time, over an EDIT
 * instance. Copying between EDIT and the controls goes through set_values and get_values:
 * open_file and the sample menu fill the controls from EDIT, and save_file and closing read them
 * back first. Dragging with the left button fills a rectangle in the current layer with the
 * selected material, and dragging with the right button erases it to 0. When "probe" is selected,
 * a click places the probe instead of starting a drag. Every change ends in redraw, which repaints
 * EDIT's image and invalidates the form.
 */
#pragma warning disable 1591

namespace denji
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// 材質定義の編集
    /// </summary>
    public class Form2 : System.Windows.Forms.Form
    {
        /// <summary>
        /// This is the model being edited. It is created once the controls exist.
        /// </summary>
        public EDIT edit;
        /// <summary>
        /// Holds the current slice, 0..63, kept equal to layerUpDown.
        /// </summary>
        public int layer;
        /// <summary>
        /// Is nonzero only between a mouse-down inside the grid and the following mouse-up.
        /// </summary>
        public int mdown;
        /// <summary>
        /// Holds the last hovered cell as x*64+y, or −1, so the tooltip is refreshed only when the
        /// cell changes.
        /// </summary>
        public int mcell;

// private
        private IContainer components;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sampleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem directionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem[] sampleToolStripMenuItems;
        private System.Windows.Forms.ToolStripMenuItem[] directionToolStripMenuItems;
        private System.Windows.Forms.NumericUpDown layerUpDown;
        private System.Windows.Forms.ComboBox materialComboBox;
        private System.Windows.Forms.ComboBox stypeComboBox;
        private System.Windows.Forms.ComboBox sdirComboBox;
        private System.Windows.Forms.ComboBox smatComboBox;
        private System.Windows.Forms.TextBox[] sigTextBox;
        private System.Windows.Forms.TextBox[] erTextBox;
        private System.Windows.Forms.TextBox[] urTextBox;
        private System.Windows.Forms.TextBox[] valueTextBox;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;

        // 左ボタンで描く材質, 最後は "probe"
        private static readonly int[] materials = { 0, 1, 2, 3, 4, 5, 253, 254, 255 };


        public Form2()
        {
            // If anything below throws, the finally disposes the partly built form before the
            // exception leaves the constructor.
            bool constructed = false;

            try
            {

            InitializeComponent();

            // EDIT takes the menu strip height, so this must follow InitializeComponent, which
            // creates menuStrip1.
            edit = new EDIT(menuStrip1.Height);
            layer = mdown = 0;
            // A value of −1 matches no cell, so the first hover always shows a tooltip.
            mcell = -1;
            set_values();
            redraw();
            constructed = true;
            }
            finally
            {
            if (!constructed)
            base.Dispose(true);
            }
        }


        // 材質定義の画像を描き直す
        public void redraw()
        {
              // Paint mode 0 draws the layer itself; the mouse drag uses mode 1. Invalidate then
              // makes Form2_Paint draw edit.view().
              edit.set_shade();
              edit.paint(layer, 0);
              Invalidate();
        }


        // EDIT の定数を入力欄へ
        public void set_values()
        {
              // Row i holds the constants of element i, 0..5.
              for (int i = 0; i < 6; i++)
              {
              // UNIT.f2x formats with a unit prefix; the tests expect 1e9 to appear as "1.00G".
              sigTextBox[i].Text = UNIT.f2x(edit.sig[i]);
              erTextBox[i].Text = UNIT.f2x(edit.er[i]);
              urTextBox[i].Text = UNIT.f2x(edit.ur[i]);
              }

              valueTextBox[0].Text = UNIT.f2x(edit.dxy);
              valueTextBox[1].Text = UNIT.f2x(edit.dz);
              valueTextBox[2].Text = UNIT.f2x(edit.sfreq);
              valueTextBox[3].Text = UNIT.f2x(edit.sp);
              valueTextBox[4].Text = UNIT.f2x(edit.sm);
              // These are static fields of EDIT, so they are shared by every editor.
              stypeComboBox.SelectedIndex = EDIT.stype;
              sdirComboBox.SelectedIndex = EDIT.sdir;
              smatComboBox.SelectedIndex = EDIT.smat;
        }


        // 入力欄から EDIT の定数へ
        public void get_values()
        {
              for (int i = 0; i < 6; i++)
              {
              // UNIT.x2f reads unit prefixes; the tests expect "2m" to become 0.002.
              edit.sig[i] = UNIT.x2f(sigTextBox[i].Text);
              edit.er[i] = UNIT.x2f(erTextBox[i].Text);
              edit.ur[i] = UNIT.x2f(urTextBox[i].Text);
              }

              edit.dxy = UNIT.x2f(valueTextBox[0].Text);
              edit.dz = UNIT.x2f(valueTextBox[1].Text);
              edit.sfreq = UNIT.x2f(valueTextBox[2].Text);
              edit.sp = UNIT.x2f(valueTextBox[3].Text);
              edit.sm = UNIT.x2f(valueTextBox[4].Text);
              EDIT.stype = stypeComboBox.SelectedIndex;
              EDIT.sdir = sdirComboBox.SelectedIndex;
              EDIT.smat = smatComboBox.SelectedIndex;
        }


        public void open_file(string file)
        {
              // This opens read-only, so a file that another reader holds open can still be
              // loaded.
              using (System.IO.Stream st = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
              {
              edit.read_file(st);
              }

              // Only the file name is kept; the save dialog uses it as the suggested name.
              edit.name = System.IO.Path.GetFileName(file);
              set_values();
              redraw();
        }


        public void save_file(string file)
        {
              // Reads the controls first, so values typed but not yet applied are also written.
              get_values();

              // FileMode.Create truncates an existing file.
              using (System.IO.Stream st = new System.IO.FileStream(file, System.IO.FileMode.Create))
              {
              edit.write_file(st);
              }
        }


        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

                base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Builds every control in code: five sample items tagged 0..4 (tag 4 is "Empty"), three
        /// plane items tagged 0..2 with X-Y checked, and a grid of labels, text boxes and combo
        /// boxes below the 640×449 image in 64-px columns and 22-px rows starting at y 479.
        /// </summary>
        private void InitializeComponent()
        {
          int i;
          string[] rows = { "σ[S/m]", "εr", "μr" };
          string[] names = { "dxy[m]", "dz[m]", "freq[Hz]", "+V[V]", "-V[V]" };

          components = new System.ComponentModel.Container();
          menuStrip1 = new System.Windows.Forms.MenuStrip();
          fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          sampleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          closeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          directionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
          layerUpDown = new System.Windows.Forms.NumericUpDown();
          materialComboBox = new System.Windows.Forms.ComboBox();
          stypeComboBox = new System.Windows.Forms.ComboBox();
          sdirComboBox = new System.Windows.Forms.ComboBox();
          smatComboBox = new System.Windows.Forms.ComboBox();
          toolTip1 = new System.Windows.Forms.ToolTip(components);
          openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
          saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
          menuStrip1.SuspendLayout();
          SuspendLayout();

          sampleToolStripMenuItems = new System.Windows.Forms.ToolStripMenuItem[5];
          for (i = 0; i < 5; i++)
          {
          sampleToolStripMenuItems[i] = menu_item(i < 4 ? "Sample " + i : "Empty", sampleToolStripMenuItem_Click);
          sampleToolStripMenuItems[i].Tag = i;
          }
          directionToolStripMenuItems = new System.Windows.Forms.ToolStripMenuItem[3];
          directionToolStripMenuItems[0] = menu_item("X-Y", directionToolStripMenuItem_Click);
          directionToolStripMenuItems[1] = menu_item("Y-Z", directionToolStripMenuItem_Click);
          directionToolStripMenuItems[2] = menu_item("Z-X", directionToolStripMenuItem_Click);
          for (i = 0; i < 3; i++)
          directionToolStripMenuItems[i].Tag = i;
          directionToolStripMenuItems[0].Checked = true;

          menuStrip1.BackColor = Color.Black;
          menuStrip1.ForeColor = Color.White;
          menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem, directionToolStripMenuItem });
          menuStrip1.Location = new Point(0, 0);
          menuStrip1.Name = "menuStrip1";
          menuStrip1.Size = new Size(640, 26);
          menuStrip1.TabIndex = 0;
          menuStrip1.Text = "menuStrip1";
          fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { openToolStripMenuItem, saveToolStripMenuItem, sampleToolStripMenuItem, closeToolStripMenuItem });
          fileToolStripMenuItem.Name = "fileToolStripMenuItem";
          fileToolStripMenuItem.Text = "File";
          set_item(openToolStripMenuItem, "Open", openToolStripMenuItem_Click);
          set_item(saveToolStripMenuItem, "Save", saveToolStripMenuItem_Click);
          set_item(sampleToolStripMenuItem, "Sample", null);
          sampleToolStripMenuItem.DropDownItems.AddRange(sampleToolStripMenuItems);
          set_item(closeToolStripMenuItem, "Close", closeToolStripMenuItem_Click);
          directionToolStripMenuItem.DropDownItems.AddRange(directionToolStripMenuItems);
          directionToolStripMenuItem.Name = "directionToolStripMenuItem";
          directionToolStripMenuItem.Text = "Direction";

          // 材質定義の画像 640x449 の下に入力欄
          add_label("layer", 0, 0);
          layerUpDown.Location = new Point(60, 479);
          layerUpDown.Size = new Size(60, 19);
          layerUpDown.Minimum = 0;
          layerUpDown.Maximum = 63;
          layerUpDown.ValueChanged += new EventHandler(layerUpDown_ValueChanged);
          Controls.Add(layerUpDown);
          add_label("material", 2, 0);
          set_combo(materialComboBox, 2, 0, new object[] { "0", "1", "2", "3", "4", "5", "253 fixed V", "254 +source", "255 -source", "probe" });
          materialComboBox.SelectedIndex = 1;
          add_label("source", 4, 0);
          set_combo(stypeComboBox, 4, 0, new object[] { "CW", "Gauss", "Pulse", "Switch" });
          set_combo(sdirComboBox, 5, 0, new object[] { "X", "Y", "Z" });
          add_label("element", 6, 0);
          set_combo(smatComboBox, 6, 0, new object[] { "0", "1", "2", "3", "4", "5", "6" });

          sigTextBox = new System.Windows.Forms.TextBox[6];
          erTextBox = new System.Windows.Forms.TextBox[6];
          urTextBox = new System.Windows.Forms.TextBox[6];
          for (i = 0; i < 6; i++)
          {
          add_label("" + i, i + 1, 1);
          sigTextBox[i] = add_text(i + 1, 2);
          erTextBox[i] = add_text(i + 1, 3);
          urTextBox[i] = add_text(i + 1, 4);
          }
          for (i = 0; i < 3; i++)
          add_label(rows[i], 0, i + 2);
          valueTextBox = new System.Windows.Forms.TextBox[5];
          for (i = 0; i < 5; i++)
          {
          add_label(names[i], 8, i);
          valueTextBox[i] = add_text(9, i);
          }

          toolTip1.BackColor = global::System.Drawing.SystemColors.Desktop;
          toolTip1.ForeColor = global::System.Drawing.SystemColors.HighlightText;
          openFileDialog1.Filter = "DENJI models (*.*)|*.*";
          openFileDialog1.FileOk += new CancelEventHandler(openFileDialog1_FileOk);
          saveFileDialog1.Filter = "DENJI models (*.*)|*.*";
          saveFileDialog1.FileOk += new CancelEventHandler(saveFileDialog1_FileOk);

          AutoScaleDimensions = new SizeF(6f, 12f);
          AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          BackColor = Color.Black;
          ClientSize = new Size(640, 600);
          Controls.Add(menuStrip1);
          DoubleBuffered = true;
          ForeColor = Color.White;
          MainMenuStrip = menuStrip1;
          MaximizeBox = false;
          MinimizeBox = false;
          Name = "Form2";
          ShowInTaskbar = false;
          StartPosition = System.Windows.Forms.FormStartPosition.Manual;
          Text = "DENJI Editor";
          Paint += new System.Windows.Forms.PaintEventHandler(Form2_Paint);
          MouseDown += new System.Windows.Forms.MouseEventHandler(Form2_MouseDown);
          MouseMove += new System.Windows.Forms.MouseEventHandler(Form2_MouseMove);
          MouseUp += new System.Windows.Forms.MouseEventHandler(Form2_MouseUp);
          FormClosing += new System.Windows.Forms.FormClosingEventHandler(Form2_FormClosing);
          menuStrip1.ResumeLayout(false);
          menuStrip1.PerformLayout();
          ResumeLayout(false);
          PerformLayout();
        }

        private System.Windows.Forms.ToolStripMenuItem menu_item(string text, EventHandler click)
        {
          System.Windows.Forms.ToolStripMenuItem item = new System.Windows.Forms.ToolStripMenuItem();
          set_item(item, text, click);
          return item;
        }

        private void set_item(System.Windows.Forms.ToolStripMenuItem item, string text, EventHandler click)
        {
          item.BackColor = Color.Black;
          item.ForeColor = Color.White;
          // The name comes from the text, for example "Open" → "openToolStripMenuItem". A parent
          // item such as Sample passes null and gets no Click handler.
          item.Name = text.ToLower() + "ToolStripMenuItem";
          item.Text = text;
          if (click != null)
          item.Click += click;
        }

        // 入力欄の位置: 列 x (64px), 行 y (22px)
        private void add_label(string text, int x, int y)
        {
          System.Windows.Forms.Label label = new System.Windows.Forms.Label();
          // For example, column 8, row 2 is placed at (512, 523).
          label.Location = new Point(x * 64, 479 + y * 22);
          label.Size = new Size(56, 18);
          label.Text = text;
          Controls.Add(label);
        }

        private System.Windows.Forms.TextBox add_text(int x, int y)
        {
          System.Windows.Forms.TextBox text = new System.Windows.Forms.TextBox();
          text.Location = new Point(x * 64, 479 + y * 22);
          text.Size = new Size(60, 19);
          Controls.Add(text);
          return text;
        }

        private void set_combo(System.Windows.Forms.ComboBox combo, int x, int y, object[] items)
        {
          combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
          combo.Items.AddRange(items);
          // The 60-px shift puts the box to the right of the label in the same column; column 2
          // starts at x 188.
          combo.Location = new Point(x * 64 + 60, 479 + y * 22);
          combo.Size = new Size(64, 19);
          Controls.Add(combo);
        }

        #endregion


    private void Form2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
          e.Graphics.DrawImage(edit.view(), 0, EDIT.yoff);
    }


    private int cell_x(int x)
    {
          // Each cell is 7 px wide and the result is clamped to 0..63; for example, x 500 → 71 →
          // 63.
          return Math.Max(0, Math.Min(63, x / 7));
    }


    private int cell_y(int y)
    {
          return Math.Max(0, Math.Min(63, (y - EDIT.yoff) / 7));
    }


    private void Form2_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
          // Only presses inside the 448×448-px grid take effect.
          if (e.X >= 64 * 7 || e.Y < EDIT.yoff || e.Y >= EDIT.yoff + 64 * 7)
          return;

          toolTip1.Hide(this);
          // The combo box has one more item than materials, so an index equal to its length means
          // "probe".
          if (materialComboBox.SelectedIndex == materials.Length)
          {
          edit.set_probe(cell_x(e.X), cell_y(e.Y), layer);
          redraw();
          return;
          }

          mdown = 1;
          EDIT.mx0 = cell_x(e.X);
          EDIT.my0 = cell_y(e.Y);
          // The end is one past the start, so a click without moving marks a single cell.
          EDIT.mx1 = EDIT.mx0 + 1;
          EDIT.my1 = EDIT.my0 + 1;
    }


    private void Form2_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
          if (mdown != 0)
          {
          // The end follows the pointer and may fall before the start. Dragging from (4,5) to
          // (2,3) gives mx0=4 and mx1=3, and the tests expect the 3×3 block from 2..4 × 3..5 to be
          // filled.
          EDIT.mx1 = cell_x(e.X) + 1;
          EDIT.my1 = cell_y(e.Y) + 1;
          edit.paint(layer, 1);
          Invalidate();
          }
          else
          if (e.X < 64 * 7 && e.Y >= EDIT.yoff && e.Y < EDIT.yoff + 64 * 7 && cell_x(e.X) * 64 + cell_y(e.Y) != mcell)
          {
          // Refreshing only on a new cell stops the tooltip from being redrawn on every pixel of
          // movement.
          mcell = cell_x(e.X) * 64 + cell_y(e.Y);
          toolTip1.Show(edit.get_value(cell_x(e.X), cell_y(e.Y), layer), this, e.X + 16, e.Y + 16);
          }
    }


    private void Form2_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
          if (mdown == 0)
          return;

          mdown = 0;
          // The right button writes material 0; the third argument is 0 here and 1 for the left
          // button.
          if (e.Button == System.Windows.Forms.MouseButtons.Right)
          edit.draw_mat(0, layer, 0);
          else
          edit.draw_mat(materials[materialComboBox.SelectedIndex], layer, 1);
          redraw();
    }


    private void layerUpDown_ValueChanged(object sender, System.EventArgs e)
    {
          layer = (int)layerUpDown.Value;
          redraw();
    }


    private void directionToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          // Tag 0..2 selects the plane; only that plane's item stays checked.
          EDIT.ddir = (int)((System.Windows.Forms.ToolStripMenuItem)sender).Tag;
          for (int i = 0; i < 3; i++)
          directionToolStripMenuItems[i].Checked = (i == EDIT.ddir);

          redraw();
    }


    private void sampleToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          // Tags 0..3 select samples and tag 4 selects Empty. set_values then shows the sample's
          // constants.
          edit.sample((int)((System.Windows.Forms.ToolStripMenuItem)sender).Tag);
          set_values();
          redraw();
    }


    private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          // Loading happens in the FileOk handler, so a cancelled dialog changes nothing.
          openFileDialog1.ShowDialog();
    }


    private void saveToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          // An empty name leaves the dialog's own default in place.
          if (edit.name != "")
          saveFileDialog1.FileName = edit.name;

          saveFileDialog1.ShowDialog();
    }


    private void openFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
          open_file(openFileDialog1.FileName);
    }


    private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
          save_file(saveFileDialog1.FileName);
    }


    private void closeToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          Close();
    }


    // 閉じるとき, 入力値を取り込み計算モジュールへ渡す
    private void Form2_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
          // The controls are read first so that set_material hands the values just typed to the
          // solver.
          get_values();
          edit.set_material();
    }
}
}

#pragma warning restore 1591
