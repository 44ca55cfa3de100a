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
		this.nxyz = (x * 81 + y) * 81 + z;
		this.freq = freq0;
		this.volt = volt0;
	}

	public double Cw(double t, double dxz)
	{
		double num = freq * (UNIT.PI * 2.0) * t;
		int num2 = (int)(num / (UNIT.PI * 2.0));
		num -= UNIT.PI * 2.0 * (double)num2;
		return Math.Sin(num) * (volt * 2.0) / dxz;
	}

	public double Gauss(double t, double dxz, double dt)
	{
		double num = 0.646 / (0.02 / dt);
		double num2 = (t - num) / (num * 0.29);
		return Math.Exp(0.0 - num2 * num2) * (volt * 2.0) / dxz;
	}

	public double Pulse(double t, double dxz, double dt)
	{
		double num = 1.0 / (freq * dt);
		double num3 = t / dt;
		double num4 = 20.0;
		double num5 = num * 0.5;
		double num6 = num * 0.2;
		if (num6 < 20.0)
		{
			num4 = num6;
		}
		if (volt < 0.0 && num3 < num4)
		{
			return volt * -0.01 / dxz;
		}
		num3 -= (double)(int)(num3 / num) * num;
		double result;
		if (num3 < num4)
		{
			double num7 = Math.Exp(num3 * 10.0 / num4 - 5.0);
			result = num7 / (num7 + 1.0);
			if (volt < 0.0)
			{
				result -= 1.0;
			}
		}
		else if (num3 < num5)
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
		else if (num3 < num5 + num4)
		{
			double num7 = Math.Exp((num3 - num5) * 10.0 / num4 - 5.0);
			result = 1.0 - num7 / (num7 + 1.0);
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
		double num = 1.0 / (freq * dt);
		double num2 = num * 0.5;
		double num4 = t / dt;
		double num5 = 20.0;
		double num6 = sig_on;
		double num7 = num * 0.2;
		if (num7 < 20.0)
		{
			num5 = num7;
		}
		num4 -= (double)(int)(num4 / num) * num;
		if (num4 < num5)
		{
			double num3 = num4 / num5;
			num6 = 1.0 / ((1.0 - num3) / sig_on + num3 / sig_off);
		}
		else if (num4 < num2)
		{
			num6 = sig_off;
		}
		else if (num4 < num5 + num2)
		{
			double num3 = (num4 - num2) / num5;
			num6 = 1.0 / ((1.0 - num3) / sig_off + num3 / sig_on);
		}
		return num6;
	}

	public double DC(double dxz)
	{
		return volt / dxz;
	}
}
