using System;

internal class UNIT
{
	private static string[] unit_str;

	private static double[] unit_val;

	public static double PI;

	public static double PI2;

	public static double PI4;

	public static double Z0;

	public static double C;

	public static double EP0;

	public static double MU0;

	public static double SG0;

	public static double ER_FR4;

	public static double SG_CU;

	public static double SG_H2O;

	public static double z0us(double er, double w, double h)
	{
		double result = default(double);
		if (w < h)
		{
			double num = 1.0 - w / h;
			double num2 = (1.0 / Math.Sqrt(h * 12.0 / w + 1.0) + num * 0.04 * num) * ((er - 1.0) * 0.5) + (er + 1.0) * 0.5;
			double num3 = Math.Log(h * 8.0 / w + w * 0.25 / h) * 60.0;
			result = num3 / Math.Sqrt(num2);
		}
		else
		{
			double num4 = (er - 1.0) * 0.5 / Math.Sqrt(h * 12.0 / w + 1.0) + (er + 1.0) * 0.5;
			double num5 = PI * 120.0;
			double num6 = w / h;
			double num7 = Math.Log(num6 + 1.444) * 0.667 + (num6 + 1.393);
			result = num5 / (Math.Sqrt(num4) * num7);
		}
		return result;
	}

	public static double x2f(string str)
	{
		string str2 = null;
		string str4 = null;
		int i = 0;
		if (str.Length > 0)
		{
			while (i < str.Length)
			{
				if ((int)str[i] > 57)
				{
					str2 = str.Substring(0, i);
					str4 = str.Substring(i);
					break;
				}
				i++;
			}
		}
		if (i == 0)
		{
			return 0.0;
		}
		if (i == str.Length)
		{
			str2 = str;
			str4 = "";
		}
		double num = double.Parse(str2);
		for (i = 0; i < unit_val.Length; i++)
		{
			if (str4 == unit_str[i])
			{
				return unit_val[i] * num;
			}
		}
		return num;
	}

	public static string f2x(double value)
	{
		int num = 1;
		string result = null;
		if (value < 0.0)
		{
			num = -1;
			value *= -1.0;
		}
		if (value < unit_val[0])
		{
			result = "" + (double)num * value;
		}
		else
		{
			for (int i = 0; i < unit_val.Length; i++)
			{
				double num2 = value / unit_val[i];
				if (!(num2 > 999.9))
				{
					int arg;
					if (num2 < 0.9999)
					{
						arg = 3;
					}
					else if (num2 < 10.0)
					{
						arg = 2;
					}
					else if (num2 < 100.0)
					{
						arg = 1;
					}
					else
					{
						arg = 0;
					}
					double num3 = (double)num * num2;
					result = num3.ToString("F" + arg) + unit_str[i];
					break;
				}
			}
		}
		return result;
	}

	static UNIT()
	{
		unit_str = new string[17]
		{
			"y",
			"z",
			"a",
			"f",
			"p",
			"n",
			"u",
			"m",
			"",
			"k",
			"M",
			"G",
			"T",
			"P",
			"E",
			"Z",
			"Y"
		};
		unit_val = new double[17]
		{
			1E-24,
			1E-21,
			1E-18,
			1E-15,
			1E-12,
			1E-09,
			1E-06,
			0.001,
			1.0,
			1000.0,
			1E+06,
			1E+09,
			1E+12,
			1E+15,
			1E+18,
			1E+21,
			1E+24
		};
		PI = 3.1415926535897944;
		PI2 = PI * 2.0;
		PI4 = PI * 4.0;
		Z0 = 376.730313461;
		C = 299792458.0;
		EP0 = 8.854187818E-12;
		MU0 = PI4 * 1E-07;
		SG0 = 1E-13;
		ER_FR4 = 4.7;
		SG_CU = 58000000.0;
		SG_H2O = 0.01;
	}
}
