/*
 * Precomputes rotation tables, turns sampled field records into log-magnitude spectra, picks one
 * quantity for display, and tracks field peaks along a rotating line, all through shared static
 * arrays in VIEW and FDTD. Each instance works only on indices in [start, stop), so several
 * instances can split one array between them. ft fills VIEW.freq, which scale then reads. init
 * fills sr, cr, rotx and roty, which peak then reads.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

internal class VIEW_func
{
	public Thread th;

	/// <summary>
	/// First index this instance handles; stop is one past the last.
	/// </summary>
	public int start;

	public int stop;

	/// <summary>
	/// Largest absolute time value and largest frequency value found by scale, for this instance's
	/// slice only.
	/// </summary>
	public double tmax;

	public double fmax;

	[MethodImpl(MethodImplOptions.NoOptimization)]
	public void init()
	{
		int index;
		for (index = start; index < stop; index++)
		{
			// 0.003125 is 1/320, so the angle advances PI2/320 per index; index 80 gives PI2*0.25.
			double angle = UNIT.PI2 * index * 0.003125;
			VIEW.sr[index] = Math.Sin(angle);
			VIEW.cr[index] = Math.Cos(angle);
			// Both coordinates stay in 1..79, so the cast truncates a positive value. Index 0
			// gives sin 0 and cos 1, so rotx is 40 and roty is 79.
			VIEW.rotx[index] = (int)(40.0 - VIEW.sr[index] * 39.0);
			VIEW.roty[index] = (int)(VIEW.cr[index] * 39.0 + 40.0);
		}
	}

	[MethodImpl(MethodImplOptions.NoOptimization)]
	public void ft()
	{
		int index = start;
		if (index >= stop)
		{
			return;
		}
		// Bins are filled in reverse: the slice's first index writes bin 319-start, and each later
		// index writes one bin lower.
		int bin = 319 - index;
		while (true)
		{
			FIELD sinSum;
			FIELD cosSum;
			checked
			{
				sinSum = default(FIELD);
				cosSum = default(FIELD);
				sinSum.clear();
				cosSum.clear();
				double frequency = VIEW.freq[bin].tsec;
				int sample = 0;
				if (0 < VIEW.nmax)
				{
					int last = VIEW.nmax - 1;
					for (int i = 0; i <= last; i++)
					{
						// The phase uses each sample's own tsec rather than an even spacing, so
						// unevenly spaced samples are still summed at the bin's frequency.
						double phase = UNIT.PI2 * frequency * VIEW.time[sample].tsec;
						double sin = Math.Sin(phase);
						double cos = Math.Cos(phase);
						sinSum.ex = VIEW.time[sample].ex * sin + sinSum.ex;
						cosSum.ex = VIEW.time[sample].ex * cos + cosSum.ex;
						sinSum.ey = VIEW.time[sample].ey * sin + sinSum.ey;
						cosSum.ey = VIEW.time[sample].ey * cos + cosSum.ey;
						sinSum.ez = VIEW.time[sample].ez * sin + sinSum.ez;
						cosSum.ez = VIEW.time[sample].ez * cos + cosSum.ez;
						sinSum.hx = VIEW.time[sample].hx * sin + sinSum.hx;
						cosSum.hx = VIEW.time[sample].hx * cos + cosSum.hx;
						sinSum.hy = VIEW.time[sample].hy * sin + sinSum.hy;
						cosSum.hy = VIEW.time[sample].hy * cos + cosSum.hy;
						sinSum.hz = VIEW.time[sample].hz * sin + sinSum.hz;
						cosSum.hz = VIEW.time[sample].hz * cos + cosSum.hz;
						sinSum.ix = VIEW.time[sample].ix * sin + sinSum.ix;
						cosSum.ix = VIEW.time[sample].ix * cos + cosSum.ix;
						sinSum.iy = VIEW.time[sample].iy * sin + sinSum.iy;
						cosSum.iy = VIEW.time[sample].iy * cos + cosSum.iy;
						sinSum.iz = VIEW.time[sample].iz * sin + sinSum.iz;
						cosSum.iz = VIEW.time[sample].iz * cos + cosSum.iz;
						sample++;
					}
				}
				double ex = cosSum.ex;
				double ex2 = sinSum.ex;
				// The magnitude is sqrt(cos² + sin²)/nmax and is stored as log10. A zero sum gives
				// negative infinity, and nmax of 0 gives NaN.
				VIEW.freq[bin].ex = Math.Log10(Math.Sqrt(ex * ex + ex2 * ex2) / VIEW.nmax);
				double ey = cosSum.ey;
				double ey2 = sinSum.ey;
				VIEW.freq[bin].ey = Math.Log10(Math.Sqrt(ey * ey + ey2 * ey2) / VIEW.nmax);
				double ez = cosSum.ez;
				double ez2 = sinSum.ez;
				VIEW.freq[bin].ez = Math.Log10(Math.Sqrt(ez * ez + ez2 * ez2) / VIEW.nmax);
				double hx = cosSum.hx;
				double hx2 = sinSum.hx;
				VIEW.freq[bin].hx = Math.Log10(Math.Sqrt(hx * hx + hx2 * hx2) / VIEW.nmax);
				double hy = cosSum.hy;
				double hy2 = sinSum.hy;
				VIEW.freq[bin].hy = Math.Log10(Math.Sqrt(hy * hy + hy2 * hy2) / VIEW.nmax);
				double hz = cosSum.hz;
				double hz2 = sinSum.hz;
				VIEW.freq[bin].hz = Math.Log10(Math.Sqrt(hz * hz + hz2 * hz2) / VIEW.nmax);
				double ix = cosSum.ix;
				double ix2 = sinSum.ix;
				VIEW.freq[bin].ix = Math.Log10(Math.Sqrt(ix * ix + ix2 * ix2) / VIEW.nmax);
				double iy = cosSum.iy;
				double iy2 = sinSum.iy;
				VIEW.freq[bin].iy = Math.Log10(Math.Sqrt(iy * iy + iy2 * iy2) / VIEW.nmax);
				double iz = cosSum.iz;
				double iz2 = sinSum.iz;
				VIEW.freq[bin].iz = Math.Log10(Math.Sqrt(iz * iz + iz2 * iz2) / VIEW.nmax);
				index++;
				bin--;
			}
			if (index >= stop)
			{
				break;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoOptimization)]
	public void scale()
	{
		// Starting far below any real value lets the first sample replace both maxima.
		fmax = -1E+30;
		tmax = -1E+30;
		double logDx = Math.Log10(FDTD.dx);
		double logDy = Math.Log10(FDTD.dy);
		double logDz = Math.Log10(FDTD.dz);
		checked
		{
			int index;
			for (index = start; index < stop; index++)
			{
				// Time samples are read from a window starting at VIEW.offset, while freq and the
				// outputs share the same index.
				int sample = VIEW.offset + index;
				switch (VIEW.mode)
				{
				case 0:
					VIEW.pt[index] = -(VIEW.time[sample].ex * FDTD.dx);
					// freq holds log10 values, so adding log10(dx) multiplies the magnitude by the
					// cell size.
					VIEW.pf[index] = VIEW.freq[index].ex + logDx;
					break;
				case 1:
					VIEW.pt[index] = -(VIEW.time[sample].ey * FDTD.dy);
					VIEW.pf[index] = VIEW.freq[index].ey + logDy;
					break;
				case 2:
					VIEW.pt[index] = -(VIEW.time[sample].ez * FDTD.dz);
					VIEW.pf[index] = VIEW.freq[index].ez + logDz;
					break;
				case 3:
					VIEW.pt[index] = VIEW.time[sample].ix;
					VIEW.pf[index] = VIEW.freq[index].ix;
					break;
				case 4:
					VIEW.pt[index] = VIEW.time[sample].iy;
					VIEW.pf[index] = VIEW.freq[index].iy;
					break;
				case 5:
					VIEW.pt[index] = VIEW.time[sample].iz;
					VIEW.pf[index] = VIEW.freq[index].iz;
					break;
				case 6:
					// A zero current gives 0 here instead of dividing by zero.
					if (VIEW.time[sample].ix == 0.0)
					{
						VIEW.pt[index] = 0.0;
					}
					else
					{
						double voltage = VIEW.time[sample].ex * FDTD.dx / VIEW.time[sample].ix;
						VIEW.pt[index] = -voltage;
					}
					if (VIEW.freq[index].ix == 0.0)
					{
						VIEW.pf[index] = 0.0;
					}
					else
					{
						double level = VIEW.freq[index].ex + logDx;
						// In the log domain, subtracting the current's level divides the voltage
						// by the current.
						VIEW.pf[index] = level - VIEW.freq[index].ix;
					}
					break;
				case 7:
					if (VIEW.time[sample].iy == 0.0)
					{
						VIEW.pt[index] = 0.0;
					}
					else
					{
						double voltage = VIEW.time[sample].ey * FDTD.dy / VIEW.time[sample].iy;
						VIEW.pt[index] = -voltage;
					}
					if (VIEW.freq[index].iy == 0.0)
					{
						VIEW.pf[index] = 0.0;
					}
					else
					{
						double level = VIEW.freq[index].ey + logDy;
						VIEW.pf[index] = level - VIEW.freq[index].iy;
					}
					break;
				case 8:
					if (VIEW.time[sample].iz == 0.0)
					{
						VIEW.pt[index] = 0.0;
					}
					else
					{
						double voltage = VIEW.time[sample].ez * FDTD.dz / VIEW.time[sample].iz;
						VIEW.pt[index] = -voltage;
					}
					if (VIEW.freq[index].iz == 0.0)
					{
						VIEW.pf[index] = 0.0;
					}
					else
					{
						double level = VIEW.freq[index].ez + logDz;
						VIEW.pf[index] = level - VIEW.freq[index].iz;
					}
					break;
				case 9:
					VIEW.pt[index] = VIEW.time[sample].ex;
					VIEW.pf[index] = VIEW.freq[index].ex;
					break;
				case 10:
					VIEW.pt[index] = VIEW.time[sample].ey;
					VIEW.pf[index] = VIEW.freq[index].ey;
					break;
				case 11:
					VIEW.pt[index] = VIEW.time[sample].ez;
					VIEW.pf[index] = VIEW.freq[index].ez;
					break;
				case 12:
					VIEW.pt[index] = VIEW.time[sample].hx;
					VIEW.pf[index] = VIEW.freq[index].hx;
					break;
				case 13:
					VIEW.pt[index] = VIEW.time[sample].hy;
					VIEW.pf[index] = VIEW.freq[index].hy;
					break;
				case 14:
					VIEW.pt[index] = VIEW.time[sample].hz;
					VIEW.pf[index] = VIEW.freq[index].hz;
					break;
				}
				// A mode outside 0..14 leaves pt and pf unchanged, and those old values still
				// count toward the maxima.
				double magnitude = Math.Abs(VIEW.pt[index]);
				if (magnitude > tmax)
				{
					tmax = magnitude;
				}
				if (VIEW.pf[index] > fmax)
				{
					fmax = VIEW.pf[index];
				}
			}
		}
	}

	public void peak()
	{
		checked
		{
			int index = start;
			if (index < stop)
			{
				do
				{
					int height = 0;
					// Index advances by 2, so masking bit 0 gives rowBase = index*16. Each step
					// then owns 32 slots, one per height: index 2 uses slots 32..63.
					int rowBase = (index & 0x1FE) * 16;
					do
					{
						int y = VIEW.roty[index];
						// This is a flat index into an 81x81x81 grid, with the third coordinate
						// running from 72 down to 10. At index 0 with height 0 it is
						// (40*81+79)*81+72 = 268911.
						int cell = ((VIEW.rotx[index] * 81 + y) * 81 - height + 72);
						int slot = (height >> 1) + rowBase;
						double cosPart = VIEW.cr[index] * FDTD.ex[cell];
						double sinPart = VIEW.sr[index] * FDTD.ey[cell];
						// The in-plane part combines ex and ey weighted by the angle's cosine and
						// sine, while the vertical part is only |ez|.
						double horizontal = Math.Sqrt(sinPart * sinPart + cosPart * cosPart);
						double vertical = Math.Abs(FDTD.ez[cell]);
						// eh and ev only grow here, so they keep the largest value seen since they
						// were last set.
						if (VIEW.eh[slot] < horizontal)
						{
							VIEW.eh[slot] = horizontal;
						}
						if (VIEW.ev[slot] < vertical)
						{
							VIEW.ev[slot] = vertical;
						}
						height += 2;
					}
					while (height < 64);
					index += 2;
				}
				while (index < stop);
			}
		}
	}
}
