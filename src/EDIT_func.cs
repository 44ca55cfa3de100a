/*
 * Copies the material arrays sg, ep and mu (80×80×80, indexed x*6400 + y*80 + z) into eight-cell
 * padding layers on each side, so each pad cell repeats the nearest interior cell at index 8 or
 * 71. boundary1 pads z, boundary2 pads y and boundary3 pads x, each over its own start/stop slice
 * so threads can share the work.
 */
using System.Threading;

class EDIT_func
{
	public Thread th;
	public int start1, stop1, start2, stop2;

	public void boundary1()
	{
		int i, j, k, nx, ny;

		i = start1;
		while (i < stop1)
		{
			// The +8 keeps x inside the interior planes 8..71; e.g. i=0 gives nx=51200, the x=8
			// plane.
			nx = (i + 8) * 80 * 80;
			k = 8;
			while (k < 72)
			{
				ny = nx + k * 80;
				j = 0;
				while (j < 8)
				{
					int n, m;

					n = ny + j;
					m = ny + 8;

					FDTD.sg[n] = FDTD.sg[m];
					FDTD.ep[n] = FDTD.ep[m];
					FDTD.mu[n] = FDTD.mu[m];

					n = ny + 72 + j;
					m = ny + 71;

					FDTD.sg[n] = FDTD.sg[m];
					FDTD.ep[n] = FDTD.ep[m];
					FDTD.mu[n] = FDTD.mu[m];

					++j;
				}

				++k;
			}

			++i;
		}
	}

	public void boundary2()
	{
		int i, j, k, nx;

		i = start2;
		while (i < stop2)
		{
			// Here i is the z index and runs over pad cells too, so when boundary1 has run first
			// its z-pad values are copied into the y pads.
			j = 8;
			while (j < 72)
			{
				nx = i + j * 80 * 80;
				k = 0;
				while (k < 8)
				{
					int n, m;

					n = nx + k * 80;
					m = nx + 8 * 80;

					FDTD.sg[n] = FDTD.sg[m];
					FDTD.ep[n] = FDTD.ep[m];
					FDTD.mu[n] = FDTD.mu[m];

					n = nx + (72 + k) * 80;
					m = nx + 71 * 80;

					FDTD.sg[n] = FDTD.sg[m];
					FDTD.ep[n] = FDTD.ep[m];
					FDTD.mu[n] = FDTD.mu[m];

					++k;
				}

				++j;
			}

			++i;
		}
	}

	public void boundary3()
	{
		int i, j, k, m, n;

		i = start2;
		while (i < stop2)
		{
			m = i * 80;
			j = 0;
			while (j < 80)
			{
				k = 0;
				n = j + m;
				while (k < 8)
				{
					int p, q;

					p = n + 8 * 80 * 80;
					q = n + k * 80 * 80;

					FDTD.sg[q] = FDTD.sg[p];
					FDTD.ep[q] = FDTD.ep[p];
					FDTD.mu[q] = FDTD.mu[p];

					p = n + 71 * 80 * 80;
					q = n + (72 + k) * 80 * 80;

					FDTD.sg[q] = FDTD.sg[p];
					FDTD.ep[q] = FDTD.ep[p];
					FDTD.mu[q] = FDTD.mu[p];

					++k;
				}

				++j;
			}

			++i;
		}
	}
}
