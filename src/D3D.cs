using System;

public partial class D3D : IDisposable
{
	private unsafe HWND__* hwnd;

	private int drawing;

	private int rotaring;

	private static int[] n2x;

	private static int[] n2y;

	private static int[] n2z;

	public static int[] d2d;

	public unsafe D3D_array* d3d;

	public static float rx;

	public static float zr;

	public static float rz;

	public int width;

	public int height;

	private void init_xyz()
	{
		int num = 0;
		int num2;
		int num3;
		int num4;
		if (D3D.rx > 0f)
		{
			num2 = 0;
			num3 = 64;
			num4 = 1;
		}
		else
		{
			num2 = 63;
			num3 = -1;
			num4 = -1;
		}
		if (D3D.rx > 60f || D3D.rx < -60f)
		{
			int num5 = num2;
			if (num2 != num3)
			{
				do
				{
					int num6 = 0;
					int num7 = num5;
					do
					{
						int num8 = 0;
						int num9 = num7;
						do
						{
							D3D.n2x[num] = num6;
							D3D.n2y[num] = num8;
							D3D.n2z[num] = num5;
							D3D.d2d[num] = num9;
							num++;
							num8++;
							num9 += 64;
						}
						while (num8 < 64);
						num6++;
						num7 = num9;
					}
					while (num6 < 64);
					num5 += num4;
				}
				while (num5 != num3);
			}
			return;
		}
		if ((double)D3D.rz < -135.0)
		{
			int num10 = 0;
			int num11 = 258048;
			do
			{
				int num12 = 63;
				int num13 = num11;
				do
				{
					int num14 = num2;
					if (num2 != num3)
					{
						do
						{
							D3D.n2x[num] = num12;
							D3D.n2y[num] = num10;
							D3D.n2z[num] = num14;
							D3D.d2d[num] = num13 + num14;
							num++;
							num14 += num4;
						}
						while (num14 != num3);
					}
					num12--;
					num13 -= 4096;
				}
				while (num12 >= 0);
				num10++;
				num11 += 64;
			}
			while (num11 < 262144);
			return;
		}
		if ((double)D3D.rz < -90.0)
		{
			int num15 = 63;
			do
			{
				int num16 = 0;
				int num17 = num15 * 4096;
				do
				{
					int num18 = num2;
					if (num2 != num3)
					{
						do
						{
							D3D.n2x[num] = num15;
							D3D.n2y[num] = num16;
							D3D.n2z[num] = num18;
							D3D.d2d[num] = num17 + num18;
							num++;
							num18 += num4;
						}
						while (num18 != num3);
					}
					num16++;
					num17 += 64;
				}
				while (num16 < 64);
				num15--;
			}
			while (num15 >= 0);
			return;
		}
		if ((double)D3D.rz < -45.0)
		{
			int num19 = 63;
			do
			{
				int num20 = num19 * 64;
				int num21 = 63;
				do
				{
					int num22 = num2;
					if (num2 != num3)
					{
						int num23 = (num20 + num21) * 64;
						do
						{
							D3D.n2x[num] = num19;
							D3D.n2y[num] = num21;
							D3D.n2z[num] = num22;
							D3D.d2d[num] = num23 + num22;
							num++;
							num22 += num4;
						}
						while (num22 != num3);
					}
					num21--;
				}
				while (num21 >= 0);
				num19--;
			}
			while (num19 >= 0);
			return;
		}
		if ((double)D3D.rz < 0.0)
		{
			int num24 = 63;
			int num25 = 262080;
			do
			{
				int num26 = 63;
				int num27 = num25;
				do
				{
					int num28 = num2;
					if (num2 != num3)
					{
						do
						{
							D3D.n2x[num] = num26;
							D3D.n2y[num] = num24;
							D3D.n2z[num] = num28;
							D3D.d2d[num] = num27 + num28;
							num++;
							num28 += num4;
						}
						while (num28 != num3);
					}
					num26--;
					num27 -= 4096;
				}
				while (num26 >= 0);
				num24--;
				num25 -= 64;
			}
			while (num25 >= 258048);
			return;
		}
		if ((double)D3D.rz < 45.0)
		{
			int num28 = 63;
			do
			{
				int num29 = 0;
				int num30 = num28 << 6;
				do
				{
					int num31 = num2;
					if (num2 != num3)
					{
						do
						{
							D3D.n2x[num] = num29;
							D3D.n2y[num] = num28;
							D3D.n2z[num] = num31;
							D3D.d2d[num] = num30 + num31;
							num++;
							num31 += num4;
						}
						while (num31 != num3);
					}
					num29++;
					num30 += 4096;
				}
				while (num29 < 64);
				num28--;
			}
			while (num28 >= 0);
			return;
		}
		if ((double)D3D.rz < 90.0)
		{
			int num32 = 0;
			int num33 = 0;
			do
			{
				int num34 = 63;
				do
				{
					int num35 = num2;
					if (num2 != num3)
					{
						int num36 = (num33 + num34) * 64;
						do
						{
							D3D.n2x[num] = num32;
							D3D.n2y[num] = num34;
							D3D.n2z[num] = num35;
							D3D.d2d[num] = num36 + num35;
							num++;
							num35 += num4;
						}
						while (num35 != num3);
					}
					num34--;
				}
				while (num34 >= 0);
				num32++;
				num33 += 64;
			}
			while (num33 < 4096);
			return;
		}
		if ((double)D3D.rz < 135.0)
		{
			int num37 = 0;
			int num38 = 0;
			do
			{
				int num39 = 0;
				do
				{
					int num40 = num2;
					if (num2 != num3)
					{
						int num41 = (num38 + num39) * 64;
						do
						{
							D3D.n2x[num] = num37;
							D3D.n2y[num] = num39;
							D3D.n2z[num] = num40;
							D3D.d2d[num] = num41 + num40;
							num++;
							num40 += num4;
						}
						while (num40 != num3);
					}
					num39++;
				}
				while (num39 < 64);
				num37++;
				num38 += 64;
			}
			while (num38 < 4096);
			return;
		}
		int num42 = 0;
		do
		{
			int num43 = 0;
			int num44 = num42 * 64;
			do
			{
				int num45 = num2;
				if (num2 != num3)
				{
					do
					{
						D3D.n2x[num] = num43;
						D3D.n2y[num] = num42;
						D3D.n2z[num] = num45;
						D3D.d2d[num] = num44 + num45;
						num++;
						num45 += num4;
					}
					while (num45 != num3);
				}
				num43++;
				num44 += 4096;
			}
			while (num43 < 64);
			num42++;
		}
		while (num42 < 64);
	}

	private unsafe void release()
	{
		if (this.d3d != null)
		{
			this.d3d_release();
			Module1.delete(this.d3d);
		}
	}

	public static void set_point()
	{
		Module1.ha = _D3DPRIMITIVETYPE.D3DPT_POINTLIST;
	}

	public unsafe static void set_line()
	{
		Module1.ha = _D3DPRIMITIVETYPE.D3DPT_LINELIST;
	}

	protected virtual unsafe void Dispose(bool disposing)
	{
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
