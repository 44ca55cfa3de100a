/*
 * Fills a slice [start, stop) of D3D vertex colours from the FDTD fields or materials, so several
 * threads can each colour part of one frame. Each entry of D3D.d2d packs three 6-bit cell
 * coordinates that are unpacked into a field index. M3D.fxyz picks one component or the magnitude,
 * M3D.fwipe blanks cells whose material is 0 and forces alpha to 0x3f elsewhere, and d3d_em3 and
 * d3d_em4 also pass a unit direction vector.
 */
using System;
using System.Threading;

class M3D_func
{
	public Thread th;
	public int start, stop;

	public void d3d_em0()
	{
		int i;
		double val;
		int j, k, a = 0, r = 0, g = 0, b = 0;

		i = start;
		while (i < stop)
		{
			k = D3D.d2d[i];
			if (M3D.fwipe != 0 && M3D.mat[k] == 0)
			{
				D3D.set_cv(i, 0, 0, 0, 0);
			}
			else
			{
				// Unpacks k as (k>>12, k>>6 & 63, k & 63) and adds 8 to each; k=8389 gives (2,3,5)
				// and j=66514.
				j = (k & 0x3f) + ((k >> 12) * 81 + (k >> 6 & 0x3f)) * 81 + (8 * 81 * 81 + 8 * 81 + 8);
				if (M3D.fxyz == 1) val = Math.Abs(FDTD.ex[j]);
				else if (M3D.fxyz == 2) val = Math.Abs(FDTD.ey[j]);
				else if (M3D.fxyz == 3) val = Math.Abs(FDTD.ez[j]);
				else val = FDTD.Esqrabs(j);

				M3D.color(val, ref a, ref r, ref g, ref b);
				if (M3D.fwipe != 0) a = 0x3f;

				D3D.set_cv(i, (uint)a, (uint)r, (uint)g, (uint)b);
			}

			++i;
		}
	}

	public void d3d_em1()
	{
		int i;
		double val;
		int j, k, a = 0, r = 0, g = 0, b = 0;

		i = start;
		while (i < stop)
		{
			k = D3D.d2d[i];
			if (M3D.fwipe != 0 && M3D.mat[k] == 0)
			{
				D3D.set_cv(i, 0, 0, 0, 0);
			}
			else
			{
				j = (k & 0x3f) + ((k >> 12) * 81 + (k >> 6 & 0x3f)) * 81 + (9 * 81 * 81 + 9 * 81 + 9);
				// H uses offset 9 instead of 8, and multiplying by UNIT.Z0 puts it on the same
				// colour scale as E.
				if (M3D.fxyz == 1) val = Math.Abs(FDTD.hx[j]) * UNIT.Z0;
				else if (M3D.fxyz == 2) val = Math.Abs(FDTD.hy[j]) * UNIT.Z0;
				else if (M3D.fxyz == 3) val = Math.Abs(FDTD.hz[j]) * UNIT.Z0;
				else val = FDTD.Hsqrabs(j) * UNIT.Z0;

				M3D.color(val, ref a, ref r, ref g, ref b);
				if (M3D.fwipe != 0) a = 0x3f;

				D3D.set_cv(i, (uint)a, (uint)r, (uint)g, (uint)b);
			}

			++i;
		}
	}

	public void d3d_em2()
	{
		int i;
		int k;

		i = start;
		while (i < stop)
		{
			k = D3D.d2d[i];
			if (M3D.fwipe != 0 && M3D.mat[k] == 0)
			{
				D3D.set_cv(i, 0, 0, 0, 0);
			}
			else
			{
				// Colour comes straight from the per-material tables indexed by mat[k], with no
				// field lookup.
				D3D.set_cv(i, (uint)M3D.cam[M3D.mat[k]], (uint)M3D.crm[M3D.mat[k]], (uint)M3D.cgm[M3D.mat[k]], (uint)M3D.cbm[M3D.mat[k]]);
			}

			++i;
		}
	}

	public void d3d_em3()
	{
		int i, j;
		double val, c;
		int k, a = 0, r = 0, g = 0, b = 0;

		i = start;
		while (i < stop)
		{
			k = D3D.d2d[i];
			if (M3D.fwipe != 0 && M3D.mat[k] == 0)
			{
				D3D.set_cv(i, 0, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				j = (k & 0x3f) + ((k >> 12) * 81 + (k >> 6 & 0x3f)) * 81 + (8 * 81 * 81 + 8 * 81 + 8);
				c = FDTD.Esqrabs(j);
				float nx, ny, nz;
				// Dividing each component by the magnitude c gives a unit vector for the cell's
				// field direction.
				nx = (float)(FDTD.ex[j] / c);
				ny = (float)(FDTD.ey[j] / c);
				nz = (float)(FDTD.ez[j] / c);

				if (M3D.fxyz == 1) val = Math.Abs(FDTD.ex[j]);
				else if (M3D.fxyz == 2) val = Math.Abs(FDTD.ey[j]);
				else if (M3D.fxyz == 3) val = Math.Abs(FDTD.ez[j]);
				else val = c;

				M3D.color(val, ref a, ref r, ref g, ref b);
				if (M3D.fwipe != 0) a = 0x3f;

				D3D.set_cv(i, (uint)a, (uint)r, (uint)g, (uint)b, nx, ny, nz);
			}

			++i;
		}
	}

	public void d3d_em4()
	{
		int i, j;
		double val, c;
		int k, a = 0, r = 0, g = 0, b = 0;

		i = start;
		while (i < stop)
		{
			k = D3D.d2d[i];
			if (M3D.fwipe != 0 && M3D.mat[k] == 0)
			{
				D3D.set_cv(i, 0, 0, 0, 0, 0, 0, 0);
			}
			else
			{
				j = (k & 0x3f) + ((k >> 12) * 81 + (k >> 6 & 0x3f)) * 81 + (9 * 81 * 81 + 9 * 81 + 9);
				c = FDTD.Hsqrabs(j);
				float nx, ny, nz;
				nx = (float)(FDTD.hx[j] / c);
				ny = (float)(FDTD.hy[j] / c);
				nz = (float)(FDTD.hz[j] / c);

				if (M3D.fxyz == 1) val = Math.Abs(FDTD.hx[j]) * UNIT.Z0;
				else if (M3D.fxyz == 2) val = Math.Abs(FDTD.hy[j]) * UNIT.Z0;
				else if (M3D.fxyz == 3) val = Math.Abs(FDTD.hz[j]) * UNIT.Z0;
				else val = c * UNIT.Z0;

				M3D.color(val, ref a, ref r, ref g, ref b);
				if (M3D.fwipe != 0) a = 0x3f;

				D3D.set_cv(i, (uint)a, (uint)r, (uint)g, (uint)b, nx, ny, nz);
			}

			++i;
		}
	}
}
