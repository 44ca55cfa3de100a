/*
 * Keeps the per-material colour tables and maps field strength to colour. It splits the 64³ cells
 * evenly among one M3D_func per processor and runs the chosen d3d_em method on one thread each.
 * exec blocks until every thread joins. set_color picks point mode and set_color_fine picks line
 * mode, except when fem is 2. The tables are static, so the last M3D built sets them for every
 * user.
 */
using System;
using System.Threading;

public class M3D : IDisposable
{
	int Nth;
	M3D_func[] func;

	static public int fem, fxyz, fwipe;
	static public byte[] mat;
	static public double scale;
	static public int[] cam, crm, cgm, cbm;

	static double factor;

	public M3D()
	{
		int i;

		Nth = Environment.ProcessorCount;
		func = new M3D_func[Nth];
		for (i = 0; i < Nth; i++)
		{
			func[i] = new M3D_func();
			// Integer division gives contiguous ranges that cover all cells without gaps; 4
			// processors give 65536 cells each.
			func[i].start = 64 * 64 * 64 * i / Nth;
			func[i].stop = 64 * 64 * 64 * (i + 1) / Nth;
		}

		mat = new byte[64 * 64 * 64];
		cam = new int[256];
		crm = new int[256];
		cgm = new int[256];
		cbm = new int[256];
		// Materials not listed here keep alpha 0 in cam.
		set_cm(1, 0xc0, 0, 0);// EDIT.set_brush と同じ色
		set_cm(2, 0xc0, 0xc0, 0);
		set_cm(3, 0, 0xc0, 0);
		set_cm(4, 0, 0xc0, 0xc0);
		set_cm(5, 0, 0, 0xc0);
		set_cm(253, 0xff, 0x80, 0xff);
		set_cm(254, 0xc0, 0x80, 0);
		set_cm(255, 0x80, 0, 0xc0);

		scale = 45;
		set_scale();
	}

	static void set_cm(int m, int r, int g, int b)
	{
		cam[m] = 0xff;
		crm[m] = r;
		cgm[m] = g;
		cbm[m] = b;
	}

	// 電界強度[V/m] → 透明度, 色 (弱い:透明で暗い青, 強い:不透明で赤)
	public static void color(double val, ref int a, ref int r, ref int g, ref int b)
	{
		double v;

		// With scale 45, factor is 10^−1.5 ≈ 0.0316. A value of 10 V/m gives v ≈ 0.316, which
		// yields a=80, r=80, g≈220 and b≈174.
		v = val * factor;
		if (v > 1) v = 1;

		a = (int)(v * 255);
		r = (int)(v * 255);
		g = (int)(v * (1 - v) * 4 * 255);
		b = (int)(Math.Min(1, v * 4) * (1 - v) * 255);
	}

	// scale 10 で感度10倍
	public void set_scale()
	{
		// Each step of 10 in scale multiplies factor by 10.
		factor = Math.Pow(10, scale * 0.1 - 6);
	}

	void exec(int em)
	{
		int i;

		i = 0;
		while (i < Nth)
		{
			Thread th;

			if (em == 0) th = new Thread(func[i].d3d_em0);
			else if (em == 1) th = new Thread(func[i].d3d_em1);
			else if (em == 2) th = new Thread(func[i].d3d_em2);
			else if (em == 3) th = new Thread(func[i].d3d_em3);
			else th = new Thread(func[i].d3d_em4);
			func[i].th = th;
			th.Start();
			++i;
		}

		// Joining every thread here means all colours are written before the caller goes on to
		// draw.
		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}
	}

	public void set_color()
	{
		D3D.set_point();
		exec(fem);
	}

	public void set_color_fine()
	{
		if (fem == 2)
		{
			set_color();
			return;
		}
		D3D.set_line();
		// fem 0 maps to 3 and fem 1 maps to 4; fem 2 has no line variant, so it falls back to
		// set_color above.
		exec(fem + 3);
	}

	void release()
	{
		if (mat != null) mat = null;
		if (cam != null) cam = null;
		if (crm != null) crm = null;
		if (cgm != null) cgm = null;
		if (cbm != null) cbm = null;
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			release();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
