/*
 * Checks the main window's 3D view by finding each cell's vertex through D3D.d2d and reading its
 * colour from Module1.vb. It compares that colour with M3D.color applied to the matching FDTD
 * value. Most tests start through Ui.main_window, which stops the run after a set number of probe
 * steps, so the field stays fixed while menus and mouse events are applied.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Form1 with M3D (what each point shows) and D3D (where it is drawn)
public class MainWindowTests
{
	// the default model's + source, as a cell of the 64³ view
	const int source = (33 << 12) + (32 << 6) + 32;
	/// <summary>
	/// Cell (0,0,0) of the view, whose alpha must still be zero after the run.
	/// </summary>
	const int corner = 0;

	/// <summary>
	/// Gives the position of cell k in the draw order. Each position owns two vertices in
	/// Module1.vb, so shown reads the first one, which is a line's start in Precision mode.
	/// </summary>
	static int vertex(int k) { return Array.IndexOf(D3D.d2d, k); }
	static uint shown(int k) { return Module1.vb[vertex(k) * 2].color; }
	/// <summary>
	/// Maps a view cell (x in bits 12 and up, y in bits 6 to 11, z in bits 0 to 5) to the 81³ grid
	/// index of (x+8, y+8, z+8); the source (33,32,32) gives (41*81+40)*81+40 = 272281.
	/// </summary>
	static int field(int k) { return (k & 0x3f) + ((k >> 12) * 81 + (k >> 6 & 0x3f)) * 81 + (8 * 81 * 81 + 8 * 81 + 8); }

	static uint expected(double val)
	{
		int a = 0, r = 0, g = 0, b = 0;
		M3D.color(val, ref a, ref r, ref g, ref b);
		// Packs the channels as ARGB, the layout of the vertex colours, so >> 24 reads the alpha.
		return ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | (uint)b;
	}

	[Fact]
	public void Started_the_view_shows_the_field_near_the_sources()
	{
		using (denji.Form1 form = Ui.main_window(30))
		{
			Assert.Equal(0, form.error);
			Assert.True(shown(source) >> 24 > 0);
			Assert.Equal(0u, shown(corner) >> 24);
			// An exact match: the cell's colour is M3D.color of Esqrabs at the padded grid index.
			Assert.Equal(expected(FDTD.Esqrabs(field(source))), shown(source));
		}
	}

	[Fact]
	public void View_filter_wipe_and_precision_menus_change_what_is_drawn()
	{
		using (denji.Form1 form = Ui.main_window(30))
		{
			int j = field(source);
			Ui.click(form, "View", "Magnetic field");
			// H is read one cell further along each axis (81*81+81+1) and multiplied by UNIT.Z0
			// before colouring.
			Assert.Equal(expected(FDTD.Hsqrabs(j + 81 * 81 + 81 + 1) * UNIT.Z0), shown(source));

			Ui.click(form, "View", "Electric field");
			Ui.click(form, "Filter", "Z");
			// With a filter the cell shows the absolute value of one E component instead of
			// Esqrabs.
			Assert.Equal(expected(Math.Abs(FDTD.ez[j])), shown(source));
			Ui.click(form, "Filter", "X");
			Assert.Equal(expected(Math.Abs(FDTD.ex[j])), shown(source));
			Ui.click(form, "Filter", "ALL");

			// Wipe hides the cells of material 0 and shows the others faintly
			M3D.mat[source] = 1;
			Ui.click(form, "View", "Wipe");
			// Material 1 at the source gives alpha 0x3f; its neighbour source+1 (z+1) has material
			// 0, and its whole colour is zero.
			Assert.Equal(0x3fu, shown(source) >> 24);
			Assert.Equal(0u, shown(source + 1));
			// Wipe toggles, so this second click turns it off.
			Ui.click(form, "View", "Wipe");

			Ui.click(form, "View", "Physical shape");
			// Material 1 is drawn opaque with red 0xc0, and material 0 stays transparent.
			Assert.Equal(0xffc00000u, shown(source));
			Assert.Equal(0u, shown(source + 1) >> 24);
			Ui.click(form, "View", "Electric field");

			// Precision: a short line along the field from each point
			Ui.click(form, "Run", "Precision");
			Assert.Equal(_D3DPRIMITIVETYPE.D3DPT_LINELIST, Module1.primitive);
			D3DTLVERTEX p = Module1.vb[vertex(source) * 2], q = Module1.vb[vertex(source) * 2 + 1];
			Assert.Equal(p.color, q.color);
			// The two ends are more than one pixel apart in x plus y, so the line has length.
			Assert.True(Math.Abs(q.x - p.x) + Math.Abs(q.y - p.y) > 1);
			Ui.click(form, "Run", "Precision");
			Assert.Equal(_D3DPRIMITIVETYPE.D3DPT_POINTLIST, Module1.primitive);
		}
	}

	[Fact]
	public void Colour_rules()
	{
		using (M3D m3d = new M3D())
		{
			Assert.Equal(0u, expected(0) >> 24);
			// a larger scale shows a weaker field
			uint faint = expected(10) >> 24;
			// Raising M3D.scale by 10 must raise the alpha at value 10; set_scale applies it, and
			// the next pair restores the static scale.
			M3D.scale += 10;
			m3d.set_scale();
			Assert.True(expected(10) >> 24 > faint);
			M3D.scale -= 10;
			m3d.set_scale();

			uint last = 0;
			// Alpha may not drop as the value grows tenfold or more.
			foreach (double v in new[] { 1.0, 10, 100, 1e3, 1e4, 1e5, 1e9 })
			{
				uint a = expected(v) >> 24;
				Assert.True(a >= last);
				last = a;
			}
			Assert.Equal(0xffff0000u, expected(1e9));// clipped: opaque and red
			Assert.True((expected(1) & 0xff) > (expected(1) >> 16 & 0xff));// weak: blue more than red
		}
	}

	[Fact]
	public void Right_drag_changes_the_colour_scale_and_left_drag_turns_the_view()
	{
		using (denji.Form1 form = Ui.main_window(10))
		{
			double scale = M3D.scale;
			uint before = shown(source);
			Ui.mouse(form, "Down", MouseButtons.Right, 300, 300);
			Ui.mouse(form, "Move", MouseButtons.Right, 300, 200);
			// Dragging up 100 pixels adds 10, which is 0.1 per pixel; dragging far down clamps the
			// scale at 0.
			Assert.Equal(scale + 10, M3D.scale, 3);
			Assert.True(shown(source) >> 24 >= before >> 24);// a weaker field shows
			Ui.mouse(form, "Move", MouseButtons.Right, 300, 5000);
			Assert.Equal(0.0, M3D.scale);
			Ui.mouse(form, "Up", MouseButtons.Right, 300, 5000);

			float rx = D3D.rx, rz = D3D.rz;
			// Moving 20 pixels right lowers rz by 10 and 10 pixels up lowers rx by 5, half a
			// degree per pixel. A long drag clamps rx at -89 and keeps rz within ±180.
			Ui.mouse(form, "Down", MouseButtons.Left, 100, 100);
			Ui.mouse(form, "Move", MouseButtons.Left, 120, 90);
			Assert.Equal(rz - 10, D3D.rz);
			Assert.Equal(rx - 5, D3D.rx);
			Ui.mouse(form, "Move", MouseButtons.Left, 500, -400);
			Assert.Equal(-89f, D3D.rx);
			Assert.InRange(D3D.rz, -180f, 180f);
			Ui.mouse(form, "Up", MouseButtons.Left, 500, -400);
		}
	}

	[Fact]
	public void Every_view_angle_lists_each_cell_once_far_ones_first()
	{
		using (denji.Form1 form = Ui.main_window(1))
		{
			// These angles cover both signs of rx and put rz in each quadrant.
			foreach (float[] a in new[] { new[] { 70f, 10f }, new[] { -70f, 10f }, new[] { 20f, -170f }, new[] { 20f, -100f },
				new[] { -20f, -60f }, new[] { 20f, -10f }, new[] { 20f, 30f }, new[] { -20f, 60f }, new[] { 20f, 100f }, new[] { 20f, 170f } })
			{
				D3D.rx = a[0];
				D3D.rz = a[1];
				form.d3d.rot_xz();
				// d2d must hold each of the 64³ cells exactly once at every angle.
				Assert.Equal(Enumerable.Range(0, 64 * 64 * 64), D3D.d2d.OrderBy(k => k));
				// the eye is at (cos rx sin rz, -cos rx cos rz, sin rx)
				Func<int, double> near = k => {
					double x = Math.PI / 180;
					return (k >> 12) * Math.Cos(a[0] * x) * Math.Sin(a[1] * x) - (k >> 6 & 63) * Math.Cos(a[0] * x) * Math.Cos(a[1] * x) + (k & 63) * Math.Sin(a[0] * x);
				};
				// near grows toward the eye, so the first cell listed must be farther than the
				// last: far cells are drawn first.
				Assert.True(near(D3D.d2d[0]) < near(D3D.d2d[64 * 64 * 64 - 1]), a[0] + " " + a[1]);
			}
			// seen from -y: x to the right, z up
			D3D.rx = D3D.rz = 0;
			form.d3d.rot_xz();
			// Larger x is further right and larger z higher (smaller screen y), while y runs along
			// the view and leaves screen x unchanged.
			Assert.True(Module1.vb[vertex(63 << 12) * 2].x > Module1.vb[vertex(0) * 2].x);
			Assert.True(Module1.vb[vertex(63) * 2].y < Module1.vb[vertex(0) * 2].y);
			Assert.Equal(Module1.vb[vertex(63 << 6) * 2].x, Module1.vb[vertex(0) * 2].x);
		}
	}
}
