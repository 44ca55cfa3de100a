/*
 * Runs a multithreaded Yee FDTD simulation on an 81×81×81 field grid with 80×80×80 material cells,
 * all held in static arrays indexed x*6561 + y*81 + z. The constructor splits both grids across
 * one FDTD_func per processor, allocates the arrays, builds materials, calls init, places two
 * sources and sets the probe. Each stage starts one thread per worker and joins them all before
 * the next stage begins, and the workers keep their thread in th so the join loop can find it.
 * exec advances one step in the order Emur, Hfield, Hmur, Efield, set_source, then adds dt to
 * tsec.
 */
using System;
using System.Threading;

public class FDTD : MUR
{
	int Nth;
	FDTD_func[] func;

	static public double dx, dy, dz;
	static public double dt;
	static public double tsec;
	static public double[] tux, tuy, tuz;
	static public double[] ea, ebx, eby, ebz;
	static public double[] ex, ey, ez;
	static public double[] hx, hy, hz;
	static public double[] ep, mu, sg;

	/// <summary>
	/// Probe indices set by set_probe and read by measure.
	/// </summary>
	static int pxyz, pc0, pcx1, pcx2, pcy1, pcy2, pcz1, pcz2;

	static public SOURCE[] src = null;

	public string name;

	private void Hfield()
	{
		int i;

		i = 0;
		while (i < Nth)
		{
			Thread th = new Thread(func[i].Hfield);
			func[i].th = th;
			th.Start();
			++i;
		}

		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}
	}

	private void Efield()
	{
		int i;

		i = 0;
		while (i < Nth)
		{
			Thread th = new Thread(func[i].Efield);
			func[i].th = th;
			th.Start();
			++i;
		}

		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}
	}

	private void set_source()
	{
		int i;

		i = 0;
		while (i < Nth)
		{
			Thread th;

			// Splits the source list by integer division; with 2 sources and Nth=4 the ranges are
			// [0,0), [0,1), [1,1), [1,2), so some workers get none.
			func[i].start3 = src.Length * (i + 0) / Nth;
			func[i].stop3 = src.Length * (i + 1) / Nth;

			th = new Thread(func[i].src_cpu);
			func[i].th = th;
			th.Start();

			++i;
		}

		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}
	}

	public FDTD()
	{
		try
		{
			int i, j, k;

			int nt = System.Environment.ProcessorCount;
			Nth = nt;
			func = new FDTD_func[nt];
			i = 0;
			k = 0;
			j = 0;
			while (i < nt)
			{
				func[i] = new FDTD_func();
				// Gives worker i the range i*N/Nth to (i+1)*N/Nth; with Nth=4, worker 1 gets
				// material cells 128000 to 256000.
				func[i].start1 = j / Nth;
				func[i].stop1 = (j + 80 * 80 * 80) / Nth;
				func[i].start2 = k / Nth;
				func[i].stop2 = (k + 81 * 81 * 81) / Nth;
				++i;
				j += 80 * 80 * 80;
				k += 81 * 81 * 81;
			}

			int n;

			dx = dy = dz = 5e-3;

			n = 81 * 81 * 81;
			ex = new double[n];
			ey = new double[n];
			ez = new double[n];
			hx = new double[n];
			hy = new double[n];
			hz = new double[n];
			n = 80 * 80 * 80;
			ep = new double[n];
			mu = new double[n];
			sg = new double[n];

			n = 81 * 81 * 81;
			tux = new double[n];
			tuy = new double[n];
			tuz = new double[n];
			ea = new double[n];
			ebx = new double[n];
			eby = new double[n];
			ebz = new double[n];

			i = 0;
			while (i < Nth)
			{
				Thread th = new Thread(func[i].init_mat);
				func[i].th = th;
				th.Start();
				++i;
			}

			i = 0;
			while (i < Nth)
			{
				func[i].th.Join();
				++i;
			}

			init();

			int m = 2;
			src = new SOURCE[m];
			{
				ref SOURCE s = ref src[0];
				s.dir = 1;
				// Index of cell (41,40,40); the second source sits at (39,40,40) with opposite
				// voltage.
				s.nxyz = 41 * 81 * 81 + 40 * 81 + 40;
				s.freq = 3e9;
				s.volt = 20;
			}

			{
				ref SOURCE s = ref src[1];
				s.dir = 1;
				s.nxyz = 39 * 81 * 81 + 40 * 81 + 40;
				s.freq = 3e9;
				s.volt = -20;
			}

			set_probe(26, 26, 26);
			name = "";
		}
		catch
		{
			// Releases base resources before rethrowing, since a failed constructor never returns
			// an object to dispose.
			base.Dispose(true);
			throw;
		}
	}

	void release()
	{
		if (src != null) src = null;
		if (ex != null) ex = null;
		if (ey != null) ey = null;
		if (ez != null) ez = null;
		if (hx != null) hx = null;
		if (hy != null) hy = null;
		if (hz != null) hz = null;
		if (ep != null) ep = null;
		if (mu != null) mu = null;
		if (sg != null) sg = null;
		if (tux != null) tux = null;
		if (tuy != null) tuy = null;
		if (tuz != null) tuz = null;
		if (ea != null) ea = null;
		if (ebx != null) ebx = null;
		if (eby != null) eby = null;
		if (ebz != null) ebz = null;
	}

	public void init()
	{
		int i;

		// Time step at 0.99 of the Courant limit; with dx=dy=dz=5e-3 this is 0.99/346.41 ≈
		// 2.858e-3 before dividing by UNIT.C.
		dt = 0.99 / Math.Sqrt(1 / (dx * dx) + 1 / (dy * dy) + 1 / (dz * dz));
		dt/=UNIT.C;

		i = 0;
		while (i < Nth)
		{
			Thread th = new Thread(func[i].init_clear);
			func[i].th = th;
			th.Start();
			++i;
		}

		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}

		// Runs only after every init_clear thread has joined, so the two passes never overlap.
		i = 0;
		while (i < Nth)
		{
			Thread th = new Thread(func[i].init);
			func[i].th = th;
			th.Start();
			++i;
		}

		i = 0;
		while (i < Nth)
		{
			func[i].th.Join();
			++i;
		}

		base.init();

		tsec=0;

		if (src!=null)
		{
			set_source();
		}
	}

	public void exec()
	{
		Emur();
		Hfield();
		Hmur();
		Efield();

		set_source();

		tsec = dt + tsec;
	}

	public static void set_probe(int px, int py, int pz)
	{
		int nx, nxyz;

		// Probe index is px*6561 + py*81 + pz; (26,26,26) gives 172718.
		nx = py + px * 81;
		nxyz = pz + (nx) * 81;
		pxyz = nxyz;
		pc0 = nxyz + (81 * 81 + 81 + 1);
		pcx1 = nxyz + (81 * 81 + 1);
		// Equals nxyz + 82*81, the (1,1,0) neighbour; pc0 is (1,1,1), pcx1 (1,0,1) and pcy2
		// (0,1,1), and the y and z pairs reuse these.
		pcx2 = pz + (nx + 82) * 81;
		pcy1 = pcx2;
		pcy2 = nxyz + (81 + 1);
		pcz1 = pcy2;
		pcz2 = pcx1;
	}

	public void measure(ref FIELD field)
	{
		field.tsec = FDTD.tsec;

		field.ex = FDTD.ex[FDTD.pxyz];
		field.ey = FDTD.ey[FDTD.pxyz];
		field.ez = FDTD.ez[FDTD.pxyz];

		field.hx = FDTD.hx[pc0];
		field.hy = FDTD.hy[pc0];
		field.hz = FDTD.hz[pc0];

		// Each current component is a difference of H along cell edges around the probe, a
		// discrete circulation of H around a loop of cell edges.
		field.ix = FDTD.dy * (FDTD.hy[pcx2] - FDTD.hy[pc0]) - FDTD.dz * (FDTD.hz[pcx1] - FDTD.hz[pc0]);
		field.iy = FDTD.dz * (FDTD.hz[pcy2] - FDTD.hz[pc0]) - FDTD.dx * (FDTD.hx[pcy1] - FDTD.hx[pc0]);
		field.iz = FDTD.dx * (FDTD.hx[pcz2] - FDTD.hx[pc0]) - FDTD.dy * (FDTD.hy[pcz1] - FDTD.hy[pc0]);
	}

	public static double Esqrabs(int n)
	{
		double a;

		// Returns the magnitude, the square root of the sum of squares, not the square.
		a = ey[n] * ey[n];
		a += ex[n] * ex[n];
		a += ez[n] * ez[n];
		a = Math.Sqrt(a);

		return a;
	}

	public static double Hsqrabs(int n)
	{
		double a;

		a = hy[n] * hy[n];
		a += hx[n] * hx[n];
		a += hz[n] * hz[n];
		a = Math.Sqrt(a);

		return a;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			try
			{
				release();
			}
			finally
			{
				base.Dispose(true);
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}
