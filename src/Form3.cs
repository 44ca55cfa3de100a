/*
 * Shows a fixed-size window that draws three images taken from a VIEW object (a waveform on top
 * and two peak plots below it) plus a time readout, and lets menus choose the displayed quantity
 * (VIEW.fem) and the axis (VIEW.fxyz). run() blocks the thread that calls it and refreshes the
 * images every two seconds while running is nonzero, and redraw() repaints on demand only when run
 * is not active. Dragging the mouse sets VIEW.mouse_offset through mdown, and run() pauses while a
 * drag is held. Clicking shows a tooltip and copies the clicked image to the clipboard; Report
 * writes a file through view.print.
 */
#pragma warning disable 1591

namespace denji
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class Form3 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Nonzero keeps run() looping, and redraw() skips its own painting while it is set; the
        /// Exit item and the nmax limit in run() clear it.
        /// </summary>
        public int running;
        /// <summary>
        /// Zero means no drag; otherwise it holds the mouse X at press minus the offset at that
        /// time, so MouseMove can rebuild the offset, e.g. offset 10 and press at 50 give 40, then
        /// a move to 70 gives offset 30.
        /// </summary>
        public int mdown;

        /// <summary>
        /// Built with the menu strip height, which is only known after InitializeComponent has run.
        /// </summary>
        public VIEW view;
        public Font font;

// private
        private IContainer components;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reportToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem voltageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem currentToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem impedanceToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem electricFieldToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem magneticFieldToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem filterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem xToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem yToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zToolStripMenuItem;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;


        /// <summary>
        /// If any step throws before constructed is set, the finally block disposes the base form
        /// so the partly built window is released; the exception still reaches the caller.
        /// </summary>
        public Form3()
        {
            bool constructed = false;

            try
            {

            InitializeComponent();

            Text = "" + "DENJI" + " Viewer " + "Copyright (c) 2009-2012 by Example Author";
            running = 0;
            view = new VIEW(menuStrip1.Height);
            font = new Font("MS UI Gothic", 9, FontStyle.Regular, GraphicsUnit.Point, (((byte)(128))));
            constructed = true;
            }
            finally
            {
            if (!constructed)
            base.Dispose(true);
            }
        }


        /// <summary>
        /// Takes the filter axis from the first source's dir when at least one source exists,
        /// otherwise keeps the current axis, then lets the view initialise.
        /// </summary>
        public void init()
        {
              if (FDTD.src != null && FDTD.src.Length > 0)
              {
              set_xyz(FDTD.src[0].dir);
              }

              view.init();
        }


        /// <summary>
        /// Recomputes ft and repaints all three images whatever running is, but does not
        /// invalidate, so the caller must trigger the paint.
        /// </summary>
        public void predraw()
        {
              view.ft();
              view.autoscale();
              view.paint_wave();
              view.paint_peakh();
              view.paint_peakv();
        }


        /// <summary>
        /// While run() is active it owns the repainting, so this call then only requests a paint of
        /// the images run last produced.
        /// </summary>
        public void redraw()
        {
              if (running == 0)
              {
              view.autoscale();
              view.paint_wave();
              view.paint_peakh();
              view.paint_peakv();
              }

              Invalidate();
        }


        /// <summary>
        /// Each pass sleeps 2 s, recomputes and rescales, waits in 100 ms steps while a drag is
        /// held, repaints, then invalidates; exceptions while painting are swallowed so the loop
        /// keeps going.
        /// </summary>
        public void run()
        {
              int npeak = 0;

              while (running != 0)
              {

              System.Threading.Thread.Sleep(2000);

              view.ft();
              view.autoscale();

              if (mdown != 0)
              {
                    do
                    System.Threading.Thread.Sleep(100);
                    while (mdown != 0);
              }

              try{
              view.paint_wave();

              // Alternates the peak plots: passes 0, 2, 4 repaint peakh and passes 1, 3, 5 repaint
              // peakv, so each is refreshed every other pass.
              switch (npeak++ % 2)
              {
              case (0):
                    view.paint_peakh();
                    break;

              default :
                    view.paint_peakv();
                    break;

              }
              }
              catch (Exception){}

              Invalidate();


              // Ends the loop on its own once VIEW.nmax reaches 25000, even without Exit.
              if (VIEW.nmax >= 25000)
              running = 0;

              }

              // One more transform after the loop, so the data matches the moment it stopped; the
              // images are not repainted here.
              view.ft();
         }



        /// <summary>
        /// Any value other than X or Y, including out-of-range ones, selects Z; exactly one axis
        /// item stays checked.
        /// </summary>
        public void set_xyz(int pdir)
        {
              if (pdir == X)
              {
              xToolStripMenuItem.Checked = true;
              yToolStripMenuItem.Checked = false;
              zToolStripMenuItem.Checked = false;
              VIEW.fxyz = X;
              }
              else
              if (pdir == Y)
              {
              xToolStripMenuItem.Checked = false;
              yToolStripMenuItem.Checked = true;
              zToolStripMenuItem.Checked = false;
              VIEW.fxyz = Y;
              }
              else
              {
              xToolStripMenuItem.Checked = false;
              yToolStripMenuItem.Checked = false;
              zToolStripMenuItem.Checked = true;
              VIEW.fxyz = Z;
              }
        }


        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when disposing is true; the base class is always
            // called.
            if (disposing)
                Form3_Dispose();

                base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// Disposes the component container, which owns the tooltip, and the font created in the
        /// constructor.
        /// </summary>
        private void Form3_Dispose()
        {
            if(components != null)
            {
            components.Dispose();
            }
            if(font != null)
            {
            font.Dispose();
            }
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
          components = new global::System.ComponentModel.Container();
          global::System.ComponentModel.ComponentResourceManager componentResourceManager = new global::System.ComponentModel.ComponentResourceManager(typeof(Form3));
          voltageToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          currentToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          impedanceToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          electricFieldToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          magneticFieldToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          xToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          yToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          zToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          saveFileDialog1 = new global::System.Windows.Forms.SaveFileDialog();
          toolTip1 = new global::System.Windows.Forms.ToolTip(components);
          menuStrip1 = new global::System.Windows.Forms.MenuStrip();
          fileToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          resetToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          reportToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          exitToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          viewToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          filterToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
          menuStrip1.SuspendLayout();
          SuspendLayout();
          voltageToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          voltageToolStripMenuItem.Checked = true;
          voltageToolStripMenuItem.CheckState = global::System.Windows.Forms.CheckState.Checked;
          voltageToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          voltageToolStripMenuItem.Name = "voltageToolStripMenuItem";
          voltageToolStripMenuItem.Size = new global::System.Drawing.Size(156, 22);
          voltageToolStripMenuItem.Text = "Voltage";
          voltageToolStripMenuItem.Click += new global::System.EventHandler(voltageToolStripMenuItem_Click);
          currentToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          currentToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          currentToolStripMenuItem.Name = "currentToolStripMenuItem";
          currentToolStripMenuItem.Size = new global::System.Drawing.Size(156, 22);
          currentToolStripMenuItem.Text = "Current";
          currentToolStripMenuItem.Click += new global::System.EventHandler(currentToolStripMenuItem_Click);
          impedanceToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          impedanceToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          impedanceToolStripMenuItem.Name = "impedanceToolStripMenuItem";
          impedanceToolStripMenuItem.Size = new global::System.Drawing.Size(156, 22);
          impedanceToolStripMenuItem.Text = "Impedance";
          impedanceToolStripMenuItem.Click += new global::System.EventHandler(impedanceToolStripMenuItem_Click);
          electricFieldToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          electricFieldToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          electricFieldToolStripMenuItem.Name = "electricFieldToolStripMenuItem";
          electricFieldToolStripMenuItem.Size = new global::System.Drawing.Size(156, 22);
          electricFieldToolStripMenuItem.Text = "Electric field";
          electricFieldToolStripMenuItem.Click += new global::System.EventHandler(electricFieldToolStripMenuItem_Click);
          magneticFieldToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          magneticFieldToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          magneticFieldToolStripMenuItem.Name = "magneticFieldToolStripMenuItem";
          magneticFieldToolStripMenuItem.Size = new global::System.Drawing.Size(156, 22);
          magneticFieldToolStripMenuItem.Text = "Magnetic field";
          magneticFieldToolStripMenuItem.Click += new global::System.EventHandler(magneticFieldToolStripMenuItem_Click);
          xToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          xToolStripMenuItem.Checked = true;
          xToolStripMenuItem.CheckState = global::System.Windows.Forms.CheckState.Checked;
          xToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          xToolStripMenuItem.Name = "xToolStripMenuItem";
          xToolStripMenuItem.Size = new global::System.Drawing.Size(84, 22);
          xToolStripMenuItem.Text = "X";
          xToolStripMenuItem.Click += new global::System.EventHandler(xToolStripMenuItem_Click);
          yToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          yToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          yToolStripMenuItem.Name = "yToolStripMenuItem";
          yToolStripMenuItem.Size = new global::System.Drawing.Size(84, 22);
          yToolStripMenuItem.Text = "Y";
          yToolStripMenuItem.Click += new global::System.EventHandler(yToolStripMenuItem_Click);
          zToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          zToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          zToolStripMenuItem.Name = "zToolStripMenuItem";
          zToolStripMenuItem.Size = new global::System.Drawing.Size(84, 22);
          zToolStripMenuItem.Text = "Z";
          zToolStripMenuItem.Click += new global::System.EventHandler(zToolStripMenuItem_Click);
          saveFileDialog1.DefaultExt = "log";
          saveFileDialog1.Filter = "VI reports (*.log)|*.log|All files (*.*)|*.*";
          saveFileDialog1.FileOk += new global::System.ComponentModel.CancelEventHandler(saveFileDialog1_FileOk);
          toolTip1.BackColor = global::System.Drawing.SystemColors.Desktop;
          toolTip1.ForeColor = global::System.Drawing.SystemColors.HighlightText;
          menuStrip1.BackColor = global::System.Drawing.Color.Black;
          menuStrip1.ForeColor = global::System.Drawing.Color.White;
          menuStrip1.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem, viewToolStripMenuItem, filterToolStripMenuItem });
          menuStrip1.Location = new global::System.Drawing.Point(0, 0);
          menuStrip1.Name = "menuStrip1";
          menuStrip1.Size = new global::System.Drawing.Size(320, 26);
          menuStrip1.TabIndex = 5;
          menuStrip1.Text = "menuStrip1";
          fileToolStripMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] { resetToolStripMenuItem, reportToolStripMenuItem, exitToolStripMenuItem });
          fileToolStripMenuItem.Name = "fileToolStripMenuItem";
          fileToolStripMenuItem.Size = new global::System.Drawing.Size(40, 22);
          fileToolStripMenuItem.Text = "File";
          resetToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          resetToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          resetToolStripMenuItem.Name = "resetToolStripMenuItem";
          resetToolStripMenuItem.Size = new global::System.Drawing.Size(152, 22);
          resetToolStripMenuItem.Text = "Reset";
          resetToolStripMenuItem.Click += new global::System.EventHandler(resetToolStripMenuItem_Click);
          reportToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          reportToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          reportToolStripMenuItem.Name = "reportToolStripMenuItem";
          reportToolStripMenuItem.Size = new global::System.Drawing.Size(152, 22);
          reportToolStripMenuItem.Text = "Report";
          reportToolStripMenuItem.Click += new global::System.EventHandler(reportToolStripMenuItem_Click);
          exitToolStripMenuItem.BackColor = global::System.Drawing.Color.Black;
          exitToolStripMenuItem.ForeColor = global::System.Drawing.Color.White;
          exitToolStripMenuItem.Name = "exitToolStripMenuItem";
          exitToolStripMenuItem.Size = new global::System.Drawing.Size(152, 22);
          exitToolStripMenuItem.Text = "Exit";
          exitToolStripMenuItem.Click += new global::System.EventHandler(exitToolStripMenuItem_Click);
          viewToolStripMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] { voltageToolStripMenuItem, currentToolStripMenuItem, impedanceToolStripMenuItem, electricFieldToolStripMenuItem, magneticFieldToolStripMenuItem });
          viewToolStripMenuItem.Name = "viewToolStripMenuItem";
          viewToolStripMenuItem.Size = new global::System.Drawing.Size(48, 22);
          viewToolStripMenuItem.Text = "View";
          filterToolStripMenuItem.DropDownItems.AddRange(new global::System.Windows.Forms.ToolStripItem[] { xToolStripMenuItem, yToolStripMenuItem, zToolStripMenuItem });
          filterToolStripMenuItem.Name = "filterToolStripMenuItem";
          filterToolStripMenuItem.Size = new global::System.Drawing.Size(50, 22);
          filterToolStripMenuItem.Text = "Filter";
          AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
          AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
          BackColor = global::System.Drawing.Color.Black;
          ClientSize = new global::System.Drawing.Size(320, 419);
          ControlBox = false;
          Controls.Add(menuStrip1);
          DoubleBuffered = true;
          ForeColor = global::System.Drawing.Color.White;
          Icon = (global::System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
          MainMenuStrip = menuStrip1;
          MaximizeBox = false;
          MaximumSize = new global::System.Drawing.Size(336, 457);
          MinimizeBox = false;
          MinimumSize = new global::System.Drawing.Size(336, 457);
          Name = "Form3";
          ShowIcon = false;
          ShowInTaskbar = false;
          SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Hide;
          StartPosition = global::System.Windows.Forms.FormStartPosition.Manual;
          Text = "DENJI Viewer";
          Paint += new global::System.Windows.Forms.PaintEventHandler(Form3_Paint);
          MouseClick += new global::System.Windows.Forms.MouseEventHandler(Form3_MouseClick);
          MouseDown += new global::System.Windows.Forms.MouseEventHandler(Form3_MouseDown);
          MouseMove += new global::System.Windows.Forms.MouseEventHandler(Form3_MouseMove);
          MouseUp += new global::System.Windows.Forms.MouseEventHandler(Form3_MouseUp);
          menuStrip1.ResumeLayout(false);
          menuStrip1.PerformLayout();
          ResumeLayout(false);
          PerformLayout();
        }

        #endregion


    /// <summary>
    /// Draws the images at y = 0, 240 and 304 plus VIEW.yoff and the time at (10, 400) as g6; any
    /// exception skips the rest of this paint without a message.
    /// </summary>
    private void Form3_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {


          Graphics graphics = e.Graphics;

        try{
          graphics.DrawImage(view.wave(), 0, 0+VIEW.yoff);
          graphics.DrawImage(view.peakh(), 0, 240+VIEW.yoff);
          graphics.DrawImage(view.peakv(), 0, 304+VIEW.yoff);

          double now = view.now();
          graphics.DrawString("" + now.ToString("g6") + " sec", font, Brushes.White, 10, 400);
          }

        catch (Exception){}
    }


    /// <summary>
    /// The bands match the paint offsets: with yoff 26, y = 100 copies the wave, y = 280 the peakh
    /// image and y = 350 the peakv image.
    /// </summary>
    private void Form3_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
          toolTip1.Hide(this);
          Point point = e.Location;

          toolTip1.Show(view.peak(e.X, e.Y), this, point);

          if (e.Y < 0+VIEW.yoff+240)
          {
              Clipboard.SetImage(view.wave());
          }
          else
          if (e.Y < 0+VIEW.yoff+304)
          {
              Clipboard.SetImage(view.peakh());
          }
          else
          {
              Clipboard.SetImage(view.peakv());
          }

    }


    private void Form3_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // A drag counts as active only while this stays nonzero.
        mdown = e.X - VIEW.mouse_offset;
    }


    private void Form3_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        mdown = 0;
    }



    /// <summary>
    /// Only moves with a drag held shift the offset; only the wave is repainted, since the peak
    /// plots are not redrawn here.
    /// </summary>
    private void Form3_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
          if (mdown != 0)
          {
                VIEW.mouse_offset = e.X - mdown;

                view.autoscale();
                view.paint_wave();

                Invalidate();
          }
    }


    /// <summary>
    /// Raised only when the user accepts a file name, so cancelling writes nothing.
    /// </summary>
    private void saveFileDialog1_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
    {
            view.print(saveFileDialog1.FileName);
    }


    private void resetToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          view.reset();
          redraw();
    }


    private void reportToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          // With a name set, the dialog starts on that name plus .log; otherwise it keeps the last
          // file name.
          if (VIEW.name != "")
          {
          saveFileDialog1.FileName = "" + VIEW.name +".log";
          }

          saveFileDialog1.ShowDialog();
    }


    /// <summary>
    /// Hides the window instead of closing it and clears running, so run() leaves its loop on its
    /// next check.
    /// </summary>
    private void exitToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          running = 0;
          Visible = false;
    }


    /// <summary>
    /// Each quantity item checks itself, unchecks the other four and sets VIEW.fem: Voltage 0,
    /// Current 1, Impedance 2, Electric field 3, Magnetic field 4.
    /// </summary>
    private void voltageToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          voltageToolStripMenuItem.Checked = true;
          currentToolStripMenuItem.Checked = false;
          impedanceToolStripMenuItem.Checked = false;
          electricFieldToolStripMenuItem.Checked = false;
          magneticFieldToolStripMenuItem.Checked = false;

          VIEW.fem = 0;

          toolTip1.Hide(this);

          redraw();
    }



    private void currentToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          voltageToolStripMenuItem.Checked = false;
          currentToolStripMenuItem.Checked = true;
          impedanceToolStripMenuItem.Checked = false;
          electricFieldToolStripMenuItem.Checked = false;
          magneticFieldToolStripMenuItem.Checked = false;

          VIEW.fem = 1;

          toolTip1.Hide(this);

          redraw();
    }


    private void impedanceToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          voltageToolStripMenuItem.Checked = false;
          currentToolStripMenuItem.Checked = false;
          impedanceToolStripMenuItem.Checked = true;
          electricFieldToolStripMenuItem.Checked = false;
          magneticFieldToolStripMenuItem.Checked = false;

          VIEW.fem = 2;

          toolTip1.Hide(this);

          redraw();
    }



    private void electricFieldToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          voltageToolStripMenuItem.Checked = false;
          currentToolStripMenuItem.Checked = false;
          impedanceToolStripMenuItem.Checked = false;
          electricFieldToolStripMenuItem.Checked = true;
          magneticFieldToolStripMenuItem.Checked = false;

          VIEW.fem = 3;

          toolTip1.Hide(this);

          redraw();
    }



    private void magneticFieldToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          voltageToolStripMenuItem.Checked = false;
          currentToolStripMenuItem.Checked = false;
          impedanceToolStripMenuItem.Checked = false;
          electricFieldToolStripMenuItem.Checked = false;
          magneticFieldToolStripMenuItem.Checked = true;

          VIEW.fem = 4;

          toolTip1.Hide(this);

          redraw();
    }


    /// <summary>
    /// The axis items route through set_xyz so the check marks and VIEW.fxyz stay in step, then
    /// hide the stale tooltip and repaint.
    /// </summary>
    private void xToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          set_xyz(X);

          toolTip1.Hide(this);

          redraw();
    }


    private void yToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          set_xyz(Y);

          toolTip1.Hide(this);

          redraw();
    }


    private void zToolStripMenuItem_Click(object sender, System.EventArgs e)
    {
          set_xyz(Z);


          toolTip1.Hide(this);

          redraw();
    }


    /// <summary>
    /// Axis codes passed to set_xyz and stored in VIEW.fxyz.
    /// </summary>
    private const int X = 0;
    private const int Y = 1;
    private const int Z = 2;
}
}

#pragma warning restore 1591
