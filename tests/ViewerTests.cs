/*
 * Drives the Run menu and the viewer window through Ui menu clicks and mouse events, then reads
 * the results from the static VIEW and FDTD state. The window tests start the solver with
 * Ui.main_window and use wait to poll it while it runs. The viewer helper builds a Form3 alone and
 * feeds it a made-up Ey series, so the spectrum and drag tests know every sample exactly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// the Run menu and the viewer (Form3 over VIEW)
public class ViewerTests
{
	static void wait(Func<bool> done)
	{
		// 600 polls of 50 ms allow 30 seconds; the final assert fails the test if the condition
		// never held.
		for (int i = 0; i < 600 && !done(); i++) Thread.Sleep(50);
		Assert.True(done());
	}

	[Fact]
	public void Start_restarts_the_editors_model_from_zero()
	{
		using (denji.Form1 form = Ui.main_window(30))
		{
			form.edit_form.edit.name = "model1";
			Ui.click(form, "Run", "Start");
			// Start resets the run: just after the click, fewer than 30 probe steps and less than
			// 30 time steps have passed, though the stopped run had reached 30.
			Assert.True(VIEW.nmax < 30);
			Assert.True(FDTD.tsec < 30 * FDTD.dt);
			wait(() => VIEW.nmax >= 5);
			Assert.StartsWith("model1 : DENJI", form.Text);
			Assert.EndsWith(" Viewer : model1", form.view_form.Text);
			Assert.Equal("model1", VIEW.name);

			// an empty model, applied as closing the editor does: no source
			Ui.click(form.edit_form, "File", "Sample", "Empty");
			// set_material applies the editor's model, so Start then runs with no sources and must
			// still step.
			form.edit_form.edit.set_material();
			Ui.click(form, "Run", "Start");
			Assert.Empty(FDTD.src);
			wait(() => VIEW.nmax >= 5);
		}
	}

	[Fact]
	public void Stop_halts_and_Continue_resumes()
	{
		using (denji.Form1 form = Ui.main_window(5))
		{
			double t = FDTD.tsec;
			Thread.Sleep(300);
			// After Stop, the simulated time stays fixed over 300 ms.
			Assert.Equal(t, FDTD.tsec);
			Ui.click(form, "Run", "Continue");
			wait(() => FDTD.tsec > t);
			Ui.click(form, "Stop");
			Assert.Equal(0, form.running);
		}
	}

	[Fact]
	public void Start_and_Continue_stay_stopped_while_the_graphics_cannot_start()
	{
		using (denji.Form1 form = Ui.main_window(5))
		using (System.Windows.Forms.Timer ok = new System.Windows.Forms.Timer())
		{
			// the error box is closed as a user does
			ok.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) f.Close(); };
			ok.Start();
			Size size = form.ClientSize;
			// Clearing MinimumSize lets ClientSize shrink to zero.
			form.MinimumSize = Size.Empty;
			foreach (string item in new[] { "Start", "Continue" })
			{
				form.ClientSize = Size.Empty;// no room to draw in: the device cannot start
				Ui.click(form, "Run", item);
				// Each failed start leaves d3d null and the run stopped.
				Assert.Null(form.d3d);
				Assert.Equal(0, form.running);
			}
			// A mouse release while d3d is null must not throw.
			Ui.mouse(form, "Up", MouseButtons.Left, 0, 0);

			form.ClientSize = size;
			Ui.click(form, "Run", "Start");
			// Restoring the size lets Start create the device and run again.
			Assert.NotNull(form.d3d);
			wait(() => VIEW.nmax >= 5);
			Ui.click(form, "Stop");
		}
	}

	[Fact]
	public void Viewer_shows_the_graphs_beside_the_main_window()
	{
		using (denji.Form1 form = Ui.main_window(90))// the wave has reached the peak maps' circle
		{
			Ui.click(form, "Run", "Viewer");
			denji.Form3 viewer = form.view_form;
			Assert.True(viewer.Visible);
			// The viewer opens against the right edge of the main window.
			Assert.Equal(form.Location.X + form.Size.Width, viewer.Location.X);
			// Waits for the thread form.vw to finish before reading the graph.
			wait(() => !form.vw.IsAlive);
			Bitmap wave = viewer.view.wave();
			// Some pixel on row 120, across the 320 columns, must have red above 128.
			Assert.Contains(Enumerable.Range(0, 320), x => wave.GetPixel(x, 120).R > 128);// the red waveform

			// Report: the file the dialog names gets the frequency and time tables
			string file = Path.Combine(Path.GetTempPath(), "denji_report.log");
			File.Delete(file);
			Ui.get<SaveFileDialog>(viewer, "saveFileDialog1").FileName = file;
			// Calls the FileOk handler directly, with a null sender, so no dialog is shown.
			viewer.GetType().GetMethod("saveFileDialog1_FileOk", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewer, new object[] { null, new CancelEventArgs() });
			string[] lines = File.ReadAllLines(file);
			// The count is 320 frequency rows plus one row per probe step, with five other lines.
			Assert.Equal(3 + 320 + 2 + VIEW.nmax, lines.Length);

			// View and Filter choose the graph
			Ui.click(viewer, "View", "Impedance");
			Ui.click(viewer, "Filter", "Z");
			// Impedance sets fem to 2 and Z sets fxyz to 2, and the graph type becomes Zz.
			Assert.Equal(2, VIEW.fem);
			Assert.Equal(2, VIEW.fxyz);
			Assert.Equal("Zz", Ui.get<string>(viewer.view, "type"));
			Ui.click(viewer, "View", "Magnetic field");
			Ui.click(viewer, "Filter", "X");
			Assert.Equal("Hx", Ui.get<string>(viewer.view, "type"));

			// Reset clears the peak maps; Exit hides the viewer
			Assert.Contains(VIEW.eh, v => v != 0);
			Ui.click(viewer, "File", "Reset");
			Assert.All(VIEW.eh, v => Assert.Equal(0.0, v));
			Assert.All(VIEW.ev, v => Assert.Equal(0.0, v));
			Ui.click(viewer, "File", "Exit");
			Assert.False(viewer.Visible);
		}
	}

	static denji.Form3 viewer(int n, Func<int, double> ey)
	{
		// Created only for its effect on the static FDTD state, dt and dy, which is read below.
		new FDTD();
		denji.Form3 form = new denji.Form3();
		form.init();// Vy: the default sources are along y
		VIEW.fem = 0;
		for (int i = 0; i < n; i++)
		{
			FIELD f = new FIELD();
			// Sample i sits at time (i+1)*dt and carries the Ey the caller gives.
			f.tsec = (i + 1) * FDTD.dt;
			f.ey = ey(i);
			form.view.set_wave(f);
		}
		return form;
	}

	[Fact]
	public void The_spectrum_of_a_sine_peaks_at_its_frequency()
	{
		using (denji.Form3 form = viewer(2000, i => 0))
		{
			// Replaces each Ey with a unit sine at the frequency of bin 250, which freq[250].tsec
			// holds.
			for (int i = 0; i < 2000; i++) VIEW.time[i].ey = Math.Sin(UNIT.PI2 * VIEW.freq[250].tsec * VIEW.time[i].tsec);
			form.view.ft();
			int peak = Enumerable.Range(0, 320).OrderBy(i => -VIEW.freq[i].ey).First();
			Assert.InRange(peak, 249, 251);
			// freq[].ey holds log10 of the amplitude: log10(0.5) ≈ -0.30, checked to one decimal.
			Assert.Equal(Math.Log10(0.5), VIEW.freq[250].ey, 1);// amplitude 1: |sum| / n = 1/2
		}
	}

	[Fact]
	public void A_drag_scrolls_the_time_window_within_the_series()
	{
		using (denji.Form3 form = viewer(1000, i => i))
		{
			form.view.autoscale();
			// autoscale shows the last 320 of 1000 steps: offset 680.
			Assert.Equal(1000 - 320, VIEW.offset);// the last 320 steps

			Ui.mouse(form, "Down", MouseButtons.Left, 200, 100);
			Ui.mouse(form, "Move", MouseButtons.Left, 300, 100);
			// A drag of 100 pixels to the right moves the window 100 steps earlier: offset 580.
			Assert.Equal(1000 - 320 - 100, VIEW.offset);
			// Ey of step i is i, so the point at x=5 is step 585, and Vy = -585*dy.
			Assert.Equal(-(1000 - 320 - 100 + 5) * FDTD.dy, VIEW.pt[5], 9);// Vy of the step shown at x = 5
			// Drags past either end clamp the offset, to 0 and to 680.
			Ui.mouse(form, "Move", MouseButtons.Left, 5000, 100);
			Assert.Equal(0, VIEW.offset);
			Ui.mouse(form, "Move", MouseButtons.Left, -5000, 100);
			Assert.Equal(1000 - 320, VIEW.offset);
			Ui.mouse(form, "Up", MouseButtons.Left, -5000, 100);
			// Releasing the button clears mdown.
			Assert.Equal(0, form.mdown);
		}
	}
}
