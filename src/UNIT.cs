/*
 * Provides physical constants, conversion between numbers and SI-prefixed text, and a closed-form
 * microstrip impedance estimate. The parallel unit_str and unit_val tables, filled by the static
 * constructor, are used by both x2f and f2x.
 */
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

	/// <summary>
	/// Impedance of a microstrip of width w over a substrate of height h and permittivity er. It
	/// uses one effective-permittivity formula when the line is narrower than the substrate and
	/// another otherwise.
	/// </summary>
	public static double z0us(double er, double w, double h)
	{
		double result;
		if (w < h)
		{
			double narrow = 1.0 - w / h;
			double ereff = (1.0 / Math.Sqrt(h * 12.0 / w + 1.0) + narrow * 0.04 * narrow) * ((er - 1.0) * 0.5) + (er + 1.0) * 0.5;
			double z = Math.Log(h * 8.0 / w + w * 0.25 / h) * 60.0;
			result = z / Math.Sqrt(ereff);
		}
		else
		{
			double ereff = (er - 1.0) * 0.5 / Math.Sqrt(h * 12.0 / w + 1.0) + (er + 1.0) * 0.5;
			double z = PI * 120.0;
			double u = w / h;
			double width = Math.Log(u + 1.444) * 0.667 + (u + 1.393);
			result = z / (Math.Sqrt(ereff) * width);
		}
		return result;
	}

	public static double x2f(string str)
	{
		string number = null;
		string prefix = null;
		int i = 0;
		if (str.Length > 0)
		{
			while (i < str.Length)
			{
				// Code 57 is '9', so the split happens at the first character above '9', a letter
				// for instance. For example, "4.7k" gives number "4.7" and prefix "k", so the
				// result is 4700.
				if (str[i] > 57)
				{
					number = str.Substring(0, i);
					prefix = str.Substring(i);
					break;
				}
				i++;
			}
		}
		// Returns 0 for an empty string or one that starts with such a character. A suffix that
		// matches no prefix leaves the plain number.
		if (i == 0)
		{
			return 0.0;
		}
		if (i == str.Length)
		{
			number = str;
			prefix = "";
		}
		double value = double.Parse(number);
		for (i = 0; i < unit_val.Length; i++)
		{
			if (prefix == unit_str[i])
			{
				return unit_val[i] * value;
			}
		}
		return value;
	}

	public static string f2x(double value)
	{
		int sign = 1;
		string result = null;
		if (value < 0.0)
		{
			sign = -1;
			value *= -1.0;
		}
		// Values below 1e-24 cannot be scaled and are printed without a prefix.
		if (value < unit_val[0])
		{
			result = "" + sign * value;
		}
		else
		{
			// The first prefix, going from smallest to largest, that brings the value to 999.9 or
			// less is used. For example, 4700 becomes 4.7 with "k", which is given two decimals:
			// "4.70k".
			for (int i = 0; i < unit_val.Length; i++)
			{
				double scaled = value / unit_val[i];
				if (!(scaled > 999.9))
				{
					int digits;
					if (scaled < 0.9999)
					{
						digits = 3;
					}
					else if (scaled < 10.0)
					{
						digits = 2;
					}
					else if (scaled < 100.0)
					{
						digits = 1;
					}
					else
					{
						digits = 0;
					}
					double signed = sign * scaled;
					result = signed.ToString("F" + digits) + unit_str[i];
					break;
				}
			}
		}
		return result;
	}

	static UNIT()
	{
		// Index 8 is the empty prefix with value 1, so plain numbers match it in x2f.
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
