/*
 * Runs a simulation in the main window and draws it in 3D. The constructor creates the FDTD and
 * M3D objects, binds D3D to the window handle, and at once starts a worker thread. That thread
 * repeatedly steps the simulation, redraws, and appends each measurement to VIEW.time for the
 * viewer window. The UI thread and the worker share the int flags running, moved and farrow.
 * Handlers that stop a run clear running and join both threads before they change simulation
 * state. Menu and mouse handlers change static display settings on M3D and D3D, then call
 * init_draw.
 */
namespace denji {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Text;
  using System.Threading;
  using System.Windows.Forms;

  public class Form1 : Form {
    private IContainer components;
    public D3D d3d;
    /// <summary>
    /// Set to 1 when graphics setup fails in the constructor; the constructor then returns before
    /// the threads and the two child forms are assigned.
    /// </summary>
    public int error;
    /// <summary>
    /// Nonzero selects M3D.set_color_fine instead of set_color for every draw; toggled by the
    /// Precision item.
    /// </summary>
    public int farrow;
    /// <summary>
    /// Drag mode: 0 none, 1 left-button rotation, 2 right-button zoom.
    /// </summary>
    public int fmouse;
    public FDTD fdtd;
    /// <summary>
    /// Tells the worker loop to call rot_xz before its next draw, so view changes made while
    /// running take effect.
    /// </summary>
    public int moved;
    public M3D m3d;
    /// <summary>
    /// Drag anchor captured on mouse down: rotation-based for the left button, the starting scale
    /// for the right.
    /// </summary>
    public float mx;
    public float my;
    /// <summary>
    /// Loop condition of run_cpu; clearing it ends the worker after its current step.
    /// </summary>
    public int running;
    public SOURCE[] src;
    public Thread th;
    public Thread vw;
    public Form2 edit_form;
    public Form3 view_form;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem runToolStripMenuItem;
    private ToolStripMenuItem startToolStripMenuItem;
    private ToolStripMenuItem continueToolStripMenuItem;
    private ToolStripMenuItem viewerToolStripMenuItem;
    private ToolStripMenuItem precisionToolStripMenuItem;
    private ToolStripMenuItem stopToolStripMenuItem;
    private ToolStripMenuItem editToolStripMenuItem;
    private ToolStripMenuItem viewToolStripMenuItem;
    private ToolStripMenuItem electricFieldToolStripMenuItem;
    private ToolStripMenuItem magneticFieldToolStripMenuItem;
    private ToolStripMenuItem physicalShapeToolStripMenuItem;
    private ToolStripMenuItem wipeToolStripMenuItem;
    private ToolStripMenuItem filterToolStripMenuItem;
    private ToolStripMenuItem aLLToolStripMenuItem;
    private ToolStripMenuItem xToolStripMenuItem;
    private ToolStripMenuItem yToolStripMenuItem;
    private ToolStripMenuItem zToolStripMenuItem;

    public Form1() : base() {
      this.InitializeComponent();
      this.farrow = 0;
      this.running = 0;
      this.fmouse = 0;
      this.moved = 0;
      this.error = 0;
      this.fdtd = new FDTD();
      this.m3d = new M3D();
      this.d3d = null;
      // Graphics must exist before run starts, because run_cpu calls d3d.draw on every step.
      if (!this.init_graphics()) {
        this.error = 1;
        return;
      }
      this.vw = null;
      this.th = null;
      this.Text = new StringBuilder().Append("").Append("DENJI").Append(" ").Append("version 1.46").Append(" ").Append("Copyright (c) 2009-2012 by Sample Author").ToString();
      this.edit_form = new Form2();
      this.view_form = new Form3();
      this.view_form.init();
      this.m3d.set_scale();
      this.Show();
      this.run();
    }

    /// <summary>
    /// While running, this only sets moved and leaves drawing to the worker. While stopped, it
    /// rotates, colours and draws directly on the UI thread.
    /// </summary>
    public void init_draw() {
      this.moved = 1;
      if (this.running == 0 && this.d3d != null) {
        this.d3d.rot_xz();
        if (this.farrow != 0) {
          this.m3d.set_color_fine();
        } else {
          this.m3d.set_color();
        }
        this.d3d.draw();
      }
    }

    /// <summary>
    /// Reuses an existing D3D and resizes it to the current client area. An init result of 0 or any
    /// exception clears d3d and returns false. A result of 2 also enables the Precision item, and
    /// any other nonzero value counts as success.
    /// </summary>
    public unsafe bool init_graphics() {
      int result;
      try {
        if (this.d3d == null) {
          this.d3d = new D3D((void*)this.Handle);
        }
        this.d3d.width = this.ClientSize.Width;
        this.d3d.height = this.ClientSize.Height;
        result = this.d3d.init();
        if (result == 2) {
          this.precisionToolStripMenuItem.Enabled = true;
        } else if (result == 0) {
          MessageBox.Show("Error: while DirectX initializing...");
          this.d3d = null;
          return false;
        }
        this.d3d.rot_xz();
        return true;
      }
      catch (Exception) {
        MessageBox.Show("Error: cannot initialize DirectX...");
        this.d3d = null;
        return false;
      }
    }

    public void run() {
      // Set before Start, since run_cpu checks the flag once on entry and returns at once if it is
      // 0.
      this.running = 1;
      this.th = new Thread(new ThreadStart(this.run_cpu));
      this.th.Start();
      // The viewer thread is started only when the viewer window is already shown; otherwise it
      // waits for the Viewer item.
      if (this.view_form.Visible) {
        this.view_form.running = 1;
        this.vw = new Thread(new ThreadStart(this.view_form.run));
        this.vw.Start();
      }
    }

    /// <summary>
    /// Each step does exec, then measure into field1, optional rotation, colouring and draw. It
    /// then stores field1 and updates the viewer's peak.
    /// </summary>
    public void run_cpu() {
      FIELD field1 = default(FIELD);
      if (this.running != 0) {
        do {
          this.fdtd.exec();
          this.fdtd.measure(ref field1);
          if (this.moved != 0) {
            this.d3d.rot_xz();
            this.moved = 0;
          }
          if (this.farrow != 0) {
            this.m3d.set_color_fine();
          } else {
            this.m3d.set_color();
          }
          this.d3d.draw();
          // Caps VIEW.nmax so that at most 0x61a8 samples are written into VIEW.time; later steps
          // still run and draw but are not recorded.
          if (VIEW.nmax < 0x61a8) {
            VIEW.time[VIEW.nmax] = field1;
            VIEW.nmax += 1;
          }
          this.view_form.view.set_peak();
        } while (this.running != 0);
      }
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        try {
          this.release();
        }
        finally {
          base.Dispose(true);
        }
      } else {
        base.Dispose(false);
      }
    }

    /// <summary>
    /// The viewer thread is stopped and joined before its form is closed. The worker is joined
    /// before m3d and fdtd are disposed, because it calls into both on every step.
    /// </summary>
    private void release() {
      if (this.view_form != null) {
        this.view_form.running = 0;
        if (this.vw != null && this.vw.IsAlive) {
          this.vw.Join();
        }
        this.view_form.Close();
      }
      this.running = 0;
      if (this.th != null && this.th.IsAlive) {
        this.th.Join();
      }
      if (this.m3d != null) {
        this.m3d.Dispose();
      }
      if (this.fdtd != null) {
        this.fdtd.Dispose();
      }
      if (this.components != null) {
        this.components.Dispose();
      }
    }

    private void InitializeComponent() {
      ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(Form1));
      this.menuStrip1 = new MenuStrip();
      this.runToolStripMenuItem = new ToolStripMenuItem();
      this.startToolStripMenuItem = new ToolStripMenuItem();
      this.continueToolStripMenuItem = new ToolStripMenuItem();
      this.viewerToolStripMenuItem = new ToolStripMenuItem();
      this.precisionToolStripMenuItem = new ToolStripMenuItem();
      this.stopToolStripMenuItem = new ToolStripMenuItem();
      this.editToolStripMenuItem = new ToolStripMenuItem();
      this.viewToolStripMenuItem = new ToolStripMenuItem();
      this.electricFieldToolStripMenuItem = new ToolStripMenuItem();
      this.magneticFieldToolStripMenuItem = new ToolStripMenuItem();
      this.physicalShapeToolStripMenuItem = new ToolStripMenuItem();
      this.wipeToolStripMenuItem = new ToolStripMenuItem();
      this.filterToolStripMenuItem = new ToolStripMenuItem();
      this.aLLToolStripMenuItem = new ToolStripMenuItem();
      this.xToolStripMenuItem = new ToolStripMenuItem();
      this.yToolStripMenuItem = new ToolStripMenuItem();
      this.zToolStripMenuItem = new ToolStripMenuItem();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();
      this.menuStrip1.BackColor = Color.Black;
      this.menuStrip1.ForeColor = Color.White;
      this.menuStrip1.Items.AddRange(new ToolStripItem[] {this.runToolStripMenuItem, this.stopToolStripMenuItem,
        this.editToolStripMenuItem, this.viewToolStripMenuItem, this.filterToolStripMenuItem});
      this.menuStrip1.Location = new Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new Size(0x270, 0x1C);
      this.menuStrip1.TabIndex = 0;
      this.menuStrip1.Text = "menuStrip1";
      this.runToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {this.startToolStripMenuItem, this.continueToolStripMenuItem,
        this.viewerToolStripMenuItem, this.precisionToolStripMenuItem});
      this.runToolStripMenuItem.Name = "runToolStripMenuItem";
      this.runToolStripMenuItem.Size = new Size(0x2E, 0x18);
      this.runToolStripMenuItem.Text = "Run";
      this.startToolStripMenuItem.BackColor = Color.Black;
      this.startToolStripMenuItem.ForeColor = Color.White;
      this.startToolStripMenuItem.Name = "startToolStripMenuItem";
      this.startToolStripMenuItem.Size = new Size(0x98, 0x18);
      this.startToolStripMenuItem.Text = "Start";
      this.startToolStripMenuItem.Click += new EventHandler(this.startToolStripMenuItem_Click);
      this.continueToolStripMenuItem.BackColor = Color.Black;
      this.continueToolStripMenuItem.ForeColor = Color.White;
      this.continueToolStripMenuItem.Name = "continueToolStripMenuItem";
      this.continueToolStripMenuItem.Size = new Size(0x98, 0x18);
      this.continueToolStripMenuItem.Text = "Continue";
      this.continueToolStripMenuItem.Click += new EventHandler(this.continueToolStripMenuItem_Click);
      this.viewerToolStripMenuItem.BackColor = Color.Black;
      this.viewerToolStripMenuItem.ForeColor = Color.White;
      this.viewerToolStripMenuItem.Name = "viewerToolStripMenuItem";
      this.viewerToolStripMenuItem.Size = new Size(0x98, 0x18);
      this.viewerToolStripMenuItem.Text = "Viewer";
      this.viewerToolStripMenuItem.Click += new EventHandler(this.viewerToolStripMenuItem_Click);
      this.precisionToolStripMenuItem.BackColor = Color.Black;
      this.precisionToolStripMenuItem.ForeColor = Color.White;
      this.precisionToolStripMenuItem.Name = "precisionToolStripMenuItem";
      this.precisionToolStripMenuItem.Size = new Size(0x98, 0x18);
      this.precisionToolStripMenuItem.Text = "Precision";
      this.precisionToolStripMenuItem.Click += new EventHandler(this.precisionToolStripMenuItem_Click);
      this.stopToolStripMenuItem.BackColor = Color.Black;
      this.stopToolStripMenuItem.ForeColor = Color.White;
      this.stopToolStripMenuItem.Name = "stopToolStripMenuItem";
      this.stopToolStripMenuItem.Size = new Size(50, 0x18);
      this.stopToolStripMenuItem.Text = "Stop";
      this.stopToolStripMenuItem.Click += new EventHandler(this.stopToolStripMenuItem_Click);
      this.editToolStripMenuItem.Name = "editToolStripMenuItem";
      this.editToolStripMenuItem.Size = new Size(0x2D, 0x18);
      this.editToolStripMenuItem.Text = "Edit";
      this.editToolStripMenuItem.Click += new EventHandler(this.editToolStripMenuItem_Click);
      this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {this.electricFieldToolStripMenuItem, this.magneticFieldToolStripMenuItem,
        this.physicalShapeToolStripMenuItem, this.wipeToolStripMenuItem});
      this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
      this.viewToolStripMenuItem.Size = new Size(0x34, 0x18);
      this.viewToolStripMenuItem.Text = "View";
      this.electricFieldToolStripMenuItem.BackColor = Color.Black;
      this.electricFieldToolStripMenuItem.Checked = true;
      this.electricFieldToolStripMenuItem.CheckState = CheckState.Checked;
      this.electricFieldToolStripMenuItem.ForeColor = Color.White;
      this.electricFieldToolStripMenuItem.Name = "electricFieldToolStripMenuItem";
      this.electricFieldToolStripMenuItem.Size = new Size(170, 0x18);
      this.electricFieldToolStripMenuItem.Text = "Electric field";
      this.electricFieldToolStripMenuItem.Click += new EventHandler(this.electricFieldToolStripMenuItem_Click);
      this.magneticFieldToolStripMenuItem.BackColor = Color.Black;
      this.magneticFieldToolStripMenuItem.ForeColor = Color.White;
      this.magneticFieldToolStripMenuItem.Name = "magneticFieldToolStripMenuItem";
      this.magneticFieldToolStripMenuItem.Size = new Size(170, 0x18);
      this.magneticFieldToolStripMenuItem.Text = "Magnetic field";
      this.magneticFieldToolStripMenuItem.Click += new EventHandler(this.magneticFieldToolStripMenuItem_Click);
      this.physicalShapeToolStripMenuItem.BackColor = Color.Black;
      this.physicalShapeToolStripMenuItem.ForeColor = Color.White;
      this.physicalShapeToolStripMenuItem.Name = "physicalShapeToolStripMenuItem";
      this.physicalShapeToolStripMenuItem.Size = new Size(170, 0x18);
      this.physicalShapeToolStripMenuItem.Text = "Physical shape";
      this.physicalShapeToolStripMenuItem.Click += new EventHandler(this.physicalShapeToolStripMenuItem_Click);
      this.wipeToolStripMenuItem.BackColor = Color.Black;
      this.wipeToolStripMenuItem.ForeColor = Color.White;
      this.wipeToolStripMenuItem.Name = "wipeToolStripMenuItem";
      this.wipeToolStripMenuItem.Size = new Size(170, 0x18);
      this.wipeToolStripMenuItem.Text = "Wipe";
      this.wipeToolStripMenuItem.Click += new EventHandler(this.wipeToolStripMenuItem_Click);
      this.filterToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {this.aLLToolStripMenuItem, this.xToolStripMenuItem,
        this.yToolStripMenuItem, this.zToolStripMenuItem});
      this.filterToolStripMenuItem.Name = "filterToolStripMenuItem";
      this.filterToolStripMenuItem.Size = new Size(0x34, 0x18);
      this.filterToolStripMenuItem.Text = "Filter";
      this.aLLToolStripMenuItem.BackColor = Color.Black;
      this.aLLToolStripMenuItem.Checked = true;
      this.aLLToolStripMenuItem.CheckState = CheckState.Checked;
      this.aLLToolStripMenuItem.ForeColor = Color.White;
      this.aLLToolStripMenuItem.Name = "aLLToolStripMenuItem";
      this.aLLToolStripMenuItem.Size = new Size(0x65, 0x18);
      this.aLLToolStripMenuItem.Text = "ALL";
      this.aLLToolStripMenuItem.Click += new EventHandler(this.aLLToolStripMenuItem_Click);
      this.xToolStripMenuItem.BackColor = Color.Black;
      this.xToolStripMenuItem.ForeColor = Color.White;
      this.xToolStripMenuItem.Name = "xToolStripMenuItem";
      this.xToolStripMenuItem.Size = new Size(0x65, 0x18);
      this.xToolStripMenuItem.Text = "X";
      this.xToolStripMenuItem.Click += new EventHandler(this.xToolStripMenuItem_Click);
      this.yToolStripMenuItem.BackColor = Color.Black;
      this.yToolStripMenuItem.ForeColor = Color.White;
      this.yToolStripMenuItem.Name = "yToolStripMenuItem";
      this.yToolStripMenuItem.Size = new Size(0x65, 0x18);
      this.yToolStripMenuItem.Text = "Y";
      this.yToolStripMenuItem.Click += new EventHandler(this.yToolStripMenuItem_Click);
      this.zToolStripMenuItem.BackColor = Color.Black;
      this.zToolStripMenuItem.ForeColor = Color.White;
      this.zToolStripMenuItem.Name = "zToolStripMenuItem";
      this.zToolStripMenuItem.Size = new Size(0x65, 0x18);
      this.zToolStripMenuItem.Text = "Z";
      this.zToolStripMenuItem.Click += new EventHandler(this.zToolStripMenuItem_Click);
      this.AutoScaleDimensions = new SizeF(6f, 12f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.Black;
      this.ClientSize = new Size(0x270, 0x25A);
      this.Controls.Add(this.menuStrip1);
      this.ForeColor = Color.White;
      this.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
      this.MainMenuStrip = this.menuStrip1;
      this.MaximizeBox = false;
      this.MinimumSize = new Size(320, 320);
      this.Name = "Form1";
      this.Text = "DENJI";
      this.MouseDown += new MouseEventHandler(this.Form1_MouseDown);
      this.MouseLeave += new EventHandler(this.Form1_MouseLeave);
      this.MouseMove += new MouseEventHandler(this.Form1_MouseMove);
      this.MouseUp += new MouseEventHandler(this.Form1_MouseUp);
      this.Resize += new EventHandler(this.Form1_Resize);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// M3D.fxyz selects the component filter: 0 all, 1 X, 2 Y, 3 Z; the four check marks are kept
    /// mutually exclusive.
    /// </summary>
    private void aLLToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fxyz = 0;
      this.aLLToolStripMenuItem.Checked = true;
      this.xToolStripMenuItem.Checked = false;
      this.yToolStripMenuItem.Checked = false;
      this.zToolStripMenuItem.Checked = false;
      this.init_draw();
    }

    private void precisionToolStripMenuItem_Click(Object sender, EventArgs e) {
      if (this.farrow == 0) {
        this.farrow = 1;
        this.precisionToolStripMenuItem.Checked = true;
      } else {
        this.farrow = 0;
        this.precisionToolStripMenuItem.Checked = false;
      }
      this.init_draw();
    }

    /// <summary>
    /// Acts only when stopped. It re-runs init_graphics to pick up the current window size, but
    /// skips fdtd.init, so the simulation resumes from its present state.
    /// </summary>
    private void continueToolStripMenuItem_Click(Object sender, EventArgs e) {
      if (this.running == 0) {
        if (!this.init_graphics()) {
          return;
        }
        this.run();
      }
    }

    /// <summary>
    /// Both threads are stopped before the modal editor opens, and the run is not restarted when
    /// the editor closes.
    /// </summary>
    private void editToolStripMenuItem_Click(Object sender, EventArgs e) {
      this.running = 0;
      if (this.th != null) {
        this.th.Join();
      }
      this.view_form.running = 0;
      if (this.vw != null && this.vw.IsAlive) {
        this.vw.Join();
      }
      this.edit_form.Location = new Point(this.Location.X, this.Location.Y);
      this.edit_form.ShowDialog();
    }

    /// <summary>
    /// M3D.fem picks what is drawn: 0 electric, 1 magnetic, 2 shape. Scale is reapplied because it
    /// depends on this choice.
    /// </summary>
    private void electricFieldToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fem = 0;
      this.electricFieldToolStripMenuItem.Checked = true;
      this.magneticFieldToolStripMenuItem.Checked = false;
      this.physicalShapeToolStripMenuItem.Checked = false;
      this.filterToolStripMenuItem.Enabled = true;
      this.wipeToolStripMenuItem.Enabled = true;
      this.m3d.set_scale();
      this.init_draw();
    }

    private void Form1_MouseDown(Object sender, MouseEventArgs e) {
      MouseButtons buttons;
      buttons = e.Button;
      // Stores anchors such that rz equals mx minus half the pointer X. For example, with rz=10
      // and a click at X=100, mx is 60; moving to X=120 gives rz=0.
      if (buttons == MouseButtons.Left) {
        this.fmouse = 1;
        float x = e.X >> 1;
        this.mx = D3D.rz + x;
        this.my = D3D.rx - (e.Y >> 1);
      } else if (buttons == MouseButtons.Right) {
        this.fmouse = 2;
        this.mx = (float)M3D.scale;
        this.my = e.Y;
      }
    }

    private void Form1_MouseLeave(Object sender, EventArgs e) {
      this.fmouse = 0;
      this.init_draw();
    }

    private void Form1_MouseMove(Object sender, MouseEventArgs e) {
      if (this.fmouse == 0) {
        return;
      }
      switch (this.fmouse) {
        case 1:
          D3D.rz = this.mx - (e.X * 0.5f);
          D3D.rx = (e.Y * 0.5f) + this.my;
          // Pitch is clamped to ±89 degrees. Yaw is wrapped by one 360-degree step, so for example
          // 190 becomes -170.
          if (D3D.rx > 89f) {
            D3D.rx = 89f;
          }
          if (D3D.rx < -89f) {
            D3D.rx = -89f;
          }
          if (D3D.rz > 180f) {
            D3D.rz -= 360f;
          }
          if (D3D.rz < -180f) {
            D3D.rz = D3D.rz + 360f;
          }
          break;
        case 2:
          // Each pixel moved upward adds 0.1. With scale 5 and a press at Y=200, moving to Y=150
          // gives 10; the result is clamped at 0.
          M3D.scale = ((this.my - e.Y) * 0.1f) + this.mx;
          if (M3D.scale < 0.0) {
            M3D.scale = 0.0;
          }
          this.m3d.set_scale();
          break;
      }
      this.init_draw();
    }

    private void Form1_MouseUp(Object sender, MouseEventArgs e) {
      this.fmouse = 0;
      this.init_draw();
    }

    private void Form1_Resize(Object sender, EventArgs e) {
      // view_form is null until the constructor creates it, so resizes before then are ignored.
      if (this.view_form == null) {
        return;
      }
      Size size = (sender as Control).Size;
      // A main window narrower than 300 hides the viewer; it reappears on a later resize only if
      // its own running flag is 1.
      if (size.Width < 300) {
        this.view_form.Visible = false;
        return;
      }
      Form3 form = this.view_form;
      if (form.running == 1) {
        form.Visible = true;
      }
    }

    private void magneticFieldToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fem = 1;
      this.electricFieldToolStripMenuItem.Checked = false;
      this.magneticFieldToolStripMenuItem.Checked = true;
      this.physicalShapeToolStripMenuItem.Checked = false;
      this.filterToolStripMenuItem.Enabled = true;
      this.wipeToolStripMenuItem.Enabled = true;
      this.m3d.set_scale();
      this.init_draw();
    }

    private void physicalShapeToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fem = 2;
      this.electricFieldToolStripMenuItem.Checked = false;
      this.magneticFieldToolStripMenuItem.Checked = false;
      this.physicalShapeToolStripMenuItem.Checked = true;
      // The component filter and wipe options do not apply to the shape view, so they are
      // disabled.
      this.filterToolStripMenuItem.Enabled = false;
      this.wipeToolStripMenuItem.Enabled = false;
      this.m3d.set_scale();
      this.init_draw();
    }

    private void startToolStripMenuItem_Click(Object sender, EventArgs e) {
      String text;
      // Both threads are joined first, because fdtd.init below resets the state the worker uses.
      this.running = 0;
      if (this.th != null) {
        this.th.Join();
      }
      this.view_form.running = 0;
      if (this.vw != null && this.vw.IsAlive) {
        this.vw.Join();
      }
      // Depth aspect for drawing, taken from the z and x grid spacings.
      D3D.zr = (float)FDTD.dz / (float)FDTD.dx;
      if (!this.init_graphics()) {
        return;
      }
      // An empty edit name leaves the previous name and titles in place.
      if (this.edit_form.edit.name != "") {
        this.fdtd.name = this.edit_form.edit.name;
        text = new StringBuilder().Append(this.fdtd.name).Append(" : ").Append("DENJI").Append(" ").Append("version 1.46").Append(" ").Append("Copyright (c) 2009-2012 by Sample Author").ToString();
        this.Text = text;
        this.view_form.Text = new StringBuilder().Append("").Append("DENJI").Append(" Viewer : ").Append(this.fdtd.name).ToString();
        VIEW.name = this.fdtd.name;
      }
      this.fdtd.init();
      this.d3d.rot_xz();
      this.view_form.init();
      this.run();
    }

    private void stopToolStripMenuItem_Click(Object sender, EventArgs e) {
      this.running = 0;
      if (this.th != null) {
        this.th.Join();
      }
      this.view_form.running = 0;
      if (this.vw != null && this.vw.IsAlive) {
        this.vw.Join();
      }
      this.init_draw();
    }

    private void viewerToolStripMenuItem_Click(Object sender, EventArgs e) {
      // Starts a viewer thread only when none is alive. A live run makes the viewer follow along
      // via running=1; when stopped, predraw shows the recorded data. The window is placed just
      // right of the main form.
      if (this.vw == null || !this.vw.IsAlive) {
        if (this.running != 0) {
          this.view_form.running = 1;
        } else {
          this.view_form.predraw();
        }
        this.view_form.Location = new Point(this.Size.Width + this.Location.X, this.Location.Y);
        this.vw = new Thread(new ThreadStart(this.view_form.run));
        this.vw.Start();
      }
      this.view_form.Visible = true;
    }

    private void wipeToolStripMenuItem_Click(Object sender, EventArgs e) {
      // Toggles M3D.fwipe and its check mark, then redraws.
      if (M3D.fwipe == 0) {
        M3D.fwipe = 1;
        this.wipeToolStripMenuItem.Checked = true;
      } else {
        M3D.fwipe = 0;
        this.wipeToolStripMenuItem.Checked = false;
      }
      this.init_draw();
    }

    private void xToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fxyz = 1;
      this.aLLToolStripMenuItem.Checked = false;
      this.xToolStripMenuItem.Checked = true;
      this.yToolStripMenuItem.Checked = false;
      this.zToolStripMenuItem.Checked = false;
      this.init_draw();
    }

    private void yToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fxyz = 2;
      this.aLLToolStripMenuItem.Checked = false;
      this.xToolStripMenuItem.Checked = false;
      this.yToolStripMenuItem.Checked = true;
      this.zToolStripMenuItem.Checked = false;
      this.init_draw();
    }

    private void zToolStripMenuItem_Click(Object sender, EventArgs e) {
      M3D.fxyz = 3;
      this.aLLToolStripMenuItem.Checked = false;
      this.xToolStripMenuItem.Checked = false;
      this.yToolStripMenuItem.Checked = false;
      this.zToolStripMenuItem.Checked = true;
      this.init_draw();
    }
  }
}
