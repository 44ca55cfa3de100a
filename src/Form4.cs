/*
 * Runs each input file's simulation on a background thread while a small minimized window shows
 * progress. The constructor builds the FDTD, M3D, EDIT and VIEW objects, captures the UI context
 * and starts run. run reads each file, steps fdtd nmax times while passing every measurement to
 * view, and then writes a .log file next to the input. Window updates go back through the captured
 * context, and the stop flag is shared between run and release.
 */
using System;
using System.Drawing;

namespace denji
{
	/// <summary>
	/// DENJIシミュレーション実行
	/// </summary>
	public class Form4 : System.Windows.Forms.Form
	{
		Font font;
		string[] files;
		static int nmax = 25000;
		static string scuda = "";
		/// <summary>
		/// A nonzero value makes run return at its next step. Both release and the end of run set
		/// it.
		/// </summary>
		int stop;
		int n;
		int wait;

		System.Threading.Thread th;
		System.Threading.SynchronizationContext ui;// 窓のスレッドへ

		FDTD fdtd;
		M3D m3d;
		EDIT edit;
		VIEW view;

		System.ComponentModel.Container components;
		public Form4(string[] args)
		{
			bool done = false;

			// Required for Windows Form Designer support
			try{
				InitializeComponent();

				font = new Font("MS UI Gothic",12,FontStyle.Regular,GraphicsUnit.Point,((Byte)(128)));
				this.files = args;
				fdtd = new FDTD();
				m3d = new M3D();
				edit = new EDIT(0);
				view = new VIEW(0);
				wait = n = stop = 0;
				// Captured on the UI thread before the worker starts, because run posts title
				// changes and Close through it.
				ui = System.Threading.SynchronizationContext.Current;
				this.th = new System.Threading.Thread(run);
				this.th.Start();
				done = true;
			}finally{
				if(!done){
					base.Dispose(true);
				}
			}
		}

		void release()
		{
			// Setting stop and joining first keeps the worker from touching fdtd or view while
			// they are being disposed.
			if(stop == 0){
				stop = 1;
				if(this.th.IsAlive){
					this.th.Join();
				}
			}
			if(view != null){ view.Dispose(); }
			if(edit != null){ edit.Dispose(); }
			if(m3d != null){ m3d.Dispose(); }
			if(fdtd != null){ fdtd.Dispose(); }
			if(components != null){
				components.Dispose();
			}
		}

		void run()
		{
			int i;
			System.IO.Stream st;
			string sp;

			FIELD t;
			string[] v;
			int m, n;
			char[] ch;

			st = null;
			for(i = 0; i < this.files.Length; ++i){
				if(this.files[i] == "-n"){
					i++;
					// "-n" consumes the next argument. A non-integer there is skipped and leaves
					// nmax unchanged.
					if(i < this.files.Length && Int32.TryParse(this.files[i], out m)){ nmax = m; }
					continue;
				}
				try{
					st = new System.IO.FileStream(this.files[i],System.IO.FileMode.Open,System.IO.FileAccess.Read);
				}catch{
					continue;
				}
				if(st != null){
					if(edit.read_file(st) != 0){
						ch = new char[]{'\\'};
						v = files[i].Split(ch);
						fdtd.name = v[v.Length - 1];
						sp = " ";
						ui.Post(s => this.Text = (string)s, ""+fdtd.name+" : "+"DENJI"+sp+"version 1.46"+sp+"Copyright (c) 2009-2012 by Example Author");
						this.Invalidate();

						edit.set_material();
						fdtd.init();
						view.init();
						t = new FIELD();
						m = -1;
						for(this.n = 0; this.n < nmax; ++this.n){
							if(stop != 0){ return; }
							// n is a local percentage and this.n is the step that Paint reads.
							// With nmax 25000, the window repaints only every 250 steps.
							n = (this.n * 100) / nmax;
							if(n != m){
								this.Invalidate();
								m = n;
							}
							fdtd.exec();
							fdtd.measure(ref t);
							view.set_wave(t);
						}

						view.ft();
						view.print(""+files[i]+".log");
					}
				}
			}

			fdtd.name = "FINISH";
			sp = " ";
			ui.Post(s => this.Text = (string)s, ""+"DENJI"+sp+"version 1.46"+sp+"Copyright (c) 2009-2012 by Example Author");
			this.Invalidate();

			stop = 1;
			// stop is already 1, so release, reached through Close, skips joining this thread.
			ui.Post(s => Close(), null);
		}

		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form4));
			this.SuspendLayout();
			//
			// Form4
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(284, 43);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(300, 80);
			this.Name = "Form4";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Form4";
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form4_Paint);
			this.ResumeLayout(false);

		}

		void Form4_Paint(Object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g;
			int i;

			// The wait flag skips a paint that starts while another is still running.
			if(wait == 0){
				wait = 1;
				g = e.Graphics;
				try{
					g.Clear(System.Drawing.Color.Black);
					i = n * 100;
					g.DrawString(""+fdtd.name+" : "+(i/nmax)+" %"+scuda,font,Brushes.White,0,10);
				}catch{
				}
				wait = 0;
			}
		}

		protected override void Dispose(bool disposing)
		{
			try{
				if( disposing )
				{
						release();
				}
			}finally{
				base.Dispose(disposing);
			}
		}
	}
}
