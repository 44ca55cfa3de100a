/*
 * Describes one excitation source on an 81-per-axis grid and computes its drive value at time t.
 * The waveforms are continuous sine, Gaussian, smoothed square pulse and constant. Each waveform
 * is scaled by 2*volt/dxz, except DC, which uses volt/dxz. Switch instead returns a conductivity
 * that toggles between sig_on and sig_off with the same timing as Pulse.
 */
using System;

public struct SOURCE
{
	public enum SRCTYPE
	{
		CW = 0,
		GAUSS = 1,
		PULS = 2,
		AD = 3
	}

	public int dir;

	public int nxyz;

	public int type;

	public double freq;

	public double volt;

	public double sig_on;

	public double sig_off;

	public void set(int dir0, int x, int y, int z, double freq0, double volt0)
	{
		this.dir = dir0;
		// Packs the grid position with 81 cells per axis. For example, (1,2,3) gives (81+2)*81+3 =
		// 6726.
		this.nxyz = (x * 81 + y) * 81 + z;
		this.freq = freq0;
		this.volt = volt0;
	}

	public double Cw(double t, double dxz)
	{
		double phase = freq * UNIT.PI2 * t;
		// Removes whole cycles so the sine argument stays within one period for t ≥ 0.
		int cycles = (int)(phase / UNIT.PI2);
		phase -= UNIT.PI2 * cycles;
		return Math.Sin(phase) * (volt * 2.0) / dxz;
	}

	public double Gauss(double t, double dxz, double dt)
	{
		// The peak time works out to 32.3*dt, and the width is 0.29 of that.
		double center = 0.646 / (0.02 / dt);
		double x = (t - center) / (center * 0.29);
		return Math.Exp(0.0 - x * x) * (volt * 2.0) / dxz;
	}

	public double Pulse(double t, double dxz, double dt)
	{
		// Period measured in time steps. For example, freq = 1e9 and dt = 1e-12 give 1000 steps,
		// so half = 500, and rise stays at 20 because a fifth of the period is 200.
		double period = 1.0 / (freq * dt);
		double step = t / dt;
		double rise = 20.0;
		double half = period * 0.5;
		double fifth = period * 0.2;
		if (fifth < 20.0)
		{
			rise = fifth;
		}
		if (volt < 0.0 && step < rise)
		{
			return volt * -0.01 / dxz;
		}
		step -= (int)(step / period) * period;
		double result;
		if (step < rise)
		{
			// A logistic edge from e^-5/(1+e^-5) ≈ 0.0067 up to ≈ 0.9933 across the rise steps.
			double e = Math.Exp(step * 10.0 / rise - 5.0);
			result = e / (e + 1.0);
			if (volt < 0.0)
			{
				result -= 1.0;
			}
		}
		else if (step < half)
		{
			if (volt >= 0.0)
			{
				result = 0.995;
			}
			else
			{
				result = -0.005;
			}
		}
		else if (step < half + rise)
		{
			double e = Math.Exp((step - half) * 10.0 / rise - 5.0);
			result = 1.0 - e / (e + 1.0);
			if (volt < 0.0)
			{
				result -= 1.0;
			}
		}
		else if (volt >= 0.0)
		{
			result = 0.005;
		}
		else
		{
			result = -0.995;
		}
		return volt * (result * 2.0) / dxz;
	}

	public double Switch(double t, double dt)
	{
		double period = 1.0 / (freq * dt);
		double half = period * 0.5;
		double step = t / dt;
		double rise = 20.0;
		double sigma = sig_on;
		double fifth = period * 0.2;
		if (fifth < 20.0)
		{
			rise = fifth;
		}
		step -= (int)(step / period) * period;
		if (step < rise)
		{
			double x = step / rise;
			// Interpolates the reciprocal of conductivity linearly, going from sig_on at x = 0 to
			// sig_off at x = 1. After half + rise, sigma keeps its initial value, sig_on.
			sigma = 1.0 / ((1.0 - x) / sig_on + x / sig_off);
		}
		else if (step < half)
		{
			sigma = sig_off;
		}
		else if (step < rise + half)
		{
			double x = (step - half) / rise;
			sigma = 1.0 / ((1.0 - x) / sig_off + x / sig_on);
		}
		return sigma;
	}

	public double DC(double dxz)
	{
		return volt / dxz;
	}
}
