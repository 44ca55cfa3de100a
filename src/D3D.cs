/*
 * Holds a Direct3D-backed view of a 64×64×64 grid. init_xyz builds, in four static tables, the
 * order in which grid cells are visited for the current rotation angles rx and rz. For each
 * position i, the tables give the cell's x, y and z and its flat index. Disposal releases the
 * native d3d object through d3d_release and Module1.delete.
 */
using System;

public partial class D3D : IDisposable
{
	private unsafe HWND__* hwnd;

	private int drawing;

	private int rotating;

	/// <summary>
	/// The n2x, n2y, n2z and d2d tables are filled together by init_xyz, one entry per cell. Each
	/// must hold at least 262144 (64³) entries.
	/// </summary>
	private static int[] n2x;

	private static int[] n2y;

	private static int[] n2z;

	/// <summary>
	/// Flat cell index, always x*4096 + y*64 + z. For example, (1,2,3) gives 4096 + 128 + 3 = 4227.
	/// </summary>
	public static int[] d2d;

	public unsafe D3D_array* d3d;

	public static float rx;

	public static float zr;

	public static float rz;

	public int width;

	public int height;

	/// <summary>
	/// Fills all 262144 entries in a visiting order chosen by the rotation. The sign of rx decides
	/// whether z runs up (0..63) or down (63..0). When |rx| &gt; 60, z is the outermost loop.
	/// Otherwise rz falls into one of eight 45° sectors, each choosing which of x and y is the
	/// outer loop and which way each runs, with z innermost.
	/// </summary>
	private void init_xyz()
	{
		int i = 0;
		int z_start, z_stop, z_step;
		int x, y, z;
		int k, kx, ky;
		if (D3D.rx > 0f)
		{
			z_start = 0;
			z_stop = 64;
			z_step = 1;
		}
		else
		{
			z_start = 63;
			z_stop = -1;
			z_step = -1;
		}
		// Steep tilt: z slices outermost, then x and y ascending. k starts at z and gains 64 per y
		// step, so the next x begins at z + 4096.
		if (D3D.rx > 60f || D3D.rx < -60f)
		{
			z = z_start;
			if (z_start != z_stop)
			{
				do
				{
					x = 0;
					kx = z;
					do
					{
						y = 0;
						k = kx;
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k;
							i++;
							y++;
							k += 64;
						}
						while (y < 64);
						x++;
						kx = k;
					}
					while (x < 64);
					z += z_step;
				}
				while (z != z_stop);
			}
			return;
		}
		if (D3D.rz < -135.0)
		{
			y = 0;
			// 258048 = 63*4096, so k starts at x = 63. Each x step subtracts 4096 and each y step
			// adds 64, and the loop ends when ky reaches 64*4096, which is after y = 63.
			ky = 258048;
			do
			{
				x = 63;
				k = ky;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					x--;
					k -= 4096;
				}
				while (x >= 0);
				y++;
				ky += 64;
			}
			while (ky < 262144);
			return;
		}
		if (D3D.rz < -90.0)
		{
			x = 63;
			do
			{
				y = 0;
				k = x * 4096;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					y++;
					k += 64;
				}
				while (y < 64);
				x--;
			}
			while (x >= 0);
			return;
		}
		if (D3D.rz < -45.0)
		{
			x = 63;
			do
			{
				kx = x * 64;
				y = 63;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						k = (kx + y) * 64;
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					y--;
				}
				while (y >= 0);
				x--;
			}
			while (x >= 0);
			return;
		}
		if (D3D.rz < 0.0)
		{
			y = 63;
			// 262080 = 63*4096 + 63*64, the cell x = 63, y = 63. The loop stops once ky drops
			// below 63*4096, which is after y = 0.
			ky = 262080;
			do
			{
				x = 63;
				k = ky;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					x--;
					k -= 4096;
				}
				while (x >= 0);
				y--;
				ky -= 64;
			}
			while (ky >= 258048);
			return;
		}
		if (D3D.rz < 45.0)
		{
			y = 63;
			do
			{
				x = 0;
				k = y << 6;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					x++;
					k += 4096;
				}
				while (x < 64);
				y--;
			}
			while (y >= 0);
			return;
		}
		if (D3D.rz < 90.0)
		{
			x = 0;
			kx = 0;
			do
			{
				y = 63;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						k = (kx + y) * 64;
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					y--;
				}
				while (y >= 0);
				x++;
				kx += 64;
			}
			while (kx < 4096);
			return;
		}
		if (D3D.rz < 135.0)
		{
			x = 0;
			kx = 0;
			do
			{
				y = 0;
				do
				{
					z = z_start;
					if (z_start != z_stop)
					{
						k = (kx + y) * 64;
						do
						{
							D3D.n2x[i] = x;
							D3D.n2y[i] = y;
							D3D.n2z[i] = z;
							D3D.d2d[i] = k + z;
							i++;
							z += z_step;
						}
						while (z != z_stop);
					}
					y++;
				}
				while (y < 64);
				x++;
				kx += 64;
			}
			while (kx < 4096);
			return;
		}
		// Fallback for rz ≥ 135: y outer ascending, x inner ascending, k = y*64 + x*4096.
		y = 0;
		do
		{
			x = 0;
			k = y * 64;
			do
			{
				z = z_start;
				if (z_start != z_stop)
				{
					do
					{
						D3D.n2x[i] = x;
						D3D.n2y[i] = y;
						D3D.n2z[i] = z;
						D3D.d2d[i] = k + z;
						i++;
						z += z_step;
					}
					while (z != z_stop);
				}
				x++;
				k += 4096;
			}
			while (x < 64);
			y++;
		}
		while (y < 64);
	}

	private unsafe void release()
	{
		// Releases the native object and frees it; d3d is left pointing at the freed memory.
		if (this.d3d != null)
		{
			this.d3d_release();
			Module1.delete(this.d3d);
		}
	}

	public static void set_point()
	{
		// Sets the primitive type shared by all instances, since it is static on Module1.
		Module1.primitive = _D3DPRIMITIVETYPE.D3DPT_POINTLIST;
	}

	public static void set_line()
	{
		Module1.primitive = _D3DPRIMITIVETYPE.D3DPT_LINELIST;
	}

	protected virtual unsafe void Dispose(bool disposing)
	{
		// Native cleanup happens only on the explicit Dispose path.
		if (disposing)
		{
			if (this.d3d != null)
			{
				this.d3d_release();
				Module1.delete(this.d3d);
			}
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
