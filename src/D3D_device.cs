/*
 * Projects a 64×64×64 grid of cells onto a window as an orthographic view and draws each cell as a
 * coloured point or a short line. The static constructor sizes the per-cell index tables and sets
 * the default view angles. The instance constructor keeps the window and allocates unmanaged
 * storage that holds the device handle. init must run before drawing. rot_xz places every vertex
 * in the shared Module1.vb buffer, set_cv colours cells and sets line tips, and draw renders the
 * buffer. Every D3D instance shares the Module1 fields.
 */
using System;
using System.Runtime.InteropServices;

// D3D が窓ごとに持つもの
public struct D3D_array
{
	/// <summary>
	/// Holds a GCHandle as an IntPtr; IntPtr.Zero means no device exists, and device() returns null
	/// then.
	/// </summary>
	public IntPtr device;// Direct3DDevice の GCHandle
}

public static class Module1
{
	public static _D3DPRIMITIVETYPE primitive;

	/// <summary>
	/// Each grid cell owns two consecutive vertices, so the buffer holds 64³ × 2 entries.
	/// </summary>
	public static D3DTLVERTEX[] vb;// 頂点 i : vb[i * 2], 線の先 : vb[i * 2 + 1]

	/// <summary>
	/// Holds the screen offset that one unit along x, y or z gives. rot_xz fills these, and set_cv
	/// uses them to place a line tip.
	/// </summary>
	public static float[] lx = new float[3];// 方向 x, y, z 一つ分の線の長さ(画面上)
	public static float[] ly = new float[3];

	/// <summary>
	/// Pairs with Marshal.AllocHGlobal.
	/// </summary>
	public static unsafe void delete(void* p)
	{
		Marshal.FreeHGlobal((IntPtr)p);
	}
}

public partial class D3D
{
	static D3D()
	{
		n2x = new int[64 * 64 * 64];
		n2y = new int[64 * 64 * 64];
		n2z = new int[64 * 64 * 64];
		d2d = new int[64 * 64 * 64];
		rx = 20f;
		rz = 30f;
		zr = 1f;
	}

	public unsafe D3D(void* hwnd)
	{
		this.hwnd = (HWND__*)hwnd;
		// AllocHGlobal memory is not zeroed, so the next line must clear device; otherwise
		// device() would read garbage as a handle.
		this.d3d = (D3D_array*)Marshal.AllocHGlobal(sizeof(D3D_array));
		this.d3d->device = IntPtr.Zero;
	}

	unsafe Direct3DDevice device()
	{
		if (this.d3d == null || this.d3d->device == IntPtr.Zero) return null;
		return (Direct3DDevice)GCHandle.FromIntPtr(this.d3d->device).Target;
	}

	public unsafe int init()
	{
		Direct3DDevice dev;

		// Releases any earlier device first, so a repeated init does not leave an old handle
		// allocated.
		this.d3d_release();
		dev = Direct3DDevice.Create((IntPtr)this.hwnd, this.width, this.height);
		if (dev == null) return 0;
		this.d3d->device = GCHandle.ToIntPtr(GCHandle.Alloc(dev));
		// The vertex buffer is allocated only once and is shared by all windows: two vertices per
		// cell.
		if (Module1.vb == null) Module1.vb = new D3DTLVERTEX[64 * 64 * 64 * 2];
		return 1;
	}

	public unsafe void d3d_release()
	{
		Direct3DDevice dev = device();

		if (dev != null)
		{
			dev.Release();
			// Frees the handle after Release so the device object can be collected. Zeroing the
			// field makes later device() calls return null.
			GCHandle.FromIntPtr(this.d3d->device).Free();
			this.d3d->device = IntPtr.Zero;
		}
	}

	// 視点 (cos rx sin rz, -cos rx cos rz, sin rx) からの正射影
	public void rot_xz()
	{
		int i;
		float s, cx, cz, sx, sz;
		float[] u = new float[3];
		float[] w = new float[3];

		this.rotating = 1;
		this.init_xyz();
		cx = (float)Math.Cos(rx * Math.PI / 180);
		sx = (float)Math.Sin(rx * Math.PI / 180);
		cz = (float)Math.Cos(rz * Math.PI / 180);
		sz = (float)Math.Sin(rz * Math.PI / 180);
		u[0] = cz; u[1] = sz; u[2] = 0;// 画面右
		w[0] = -sx * sz; w[1] = sx * cz; w[2] = cx;// 画面上
		// Sets the scale so that the box's diagonal, 64·√(2+zr²) cells, fits the smaller side of
		// the window at any angle. For example, 640×480 with zr = 1 gives 480 / 110.85 ≈ 4.33 px
		// per cell.
		s = Math.Min(this.width, this.height) / (64f * (float)Math.Sqrt(2 + zr * zr));
		for (i = 0; i < 3; i++)
		{
			Module1.lx[i] = u[i] * s;
			// The sign is negated because screen y grows downward.
			Module1.ly[i] = -w[i] * s;
		}

		for (i = 0; i < 64 * 64 * 64; i++)
		{
			// Centres the indices 0..63 on −31.5..31.5 so the view rotates about the box centre.
			// Only z is stretched by zr.
			float x = n2x[i] - 31.5f;
			float y = n2y[i] - 31.5f;
			float z = (n2z[i] - 31.5f) * zr;
			ref D3DTLVERTEX p = ref Module1.vb[i * 2];

			p.x = this.width * 0.5f + (x * u[0] + y * u[1] + z * u[2]) * s;
			p.y = this.height * 0.5f - (x * w[0] + y * w[1] + z * w[2]) * s;
			// Copies the point into the line-tip slot, so each line has zero length until set_cv
			// gives it a direction.
			Module1.vb[i * 2 + 1] = p;
		}
		this.rotating = 0;
	}

	/// <summary>
	/// Packs the colour as ARGB, for example a=255, r=0x10 → 0xFF100000. Only the point vertex
	/// changes; the line tip keeps its old colour.
	/// </summary>
	public static void set_cv(int i, uint a, uint r, uint g, uint b)
	{
		Module1.vb[i * 2].color = (a << 24) | (r << 16) | (g << 8) | b;
	}

	public static void set_cv(int i, uint a, uint r, uint g, uint b, float nx, float ny, float nz)
	{
		ref D3DTLVERTEX p = ref Module1.vb[i * 2];
		ref D3DTLVERTEX q = ref Module1.vb[i * 2 + 1];

		p.color = q.color = (a << 24) | (r << 16) | (g << 8) | b;
		// The tip is the point plus the vector (nx, ny, nz) projected through lx/ly. For example,
		// nx=1 with the others 0 moves it by lx[0], ly[0].
		q.x = p.x + nx * Module1.lx[0] + ny * Module1.lx[1] + nz * Module1.lx[2];
		q.y = p.y + nx * Module1.ly[0] + ny * Module1.ly[1] + nz * Module1.ly[2];
	}

	public void draw()
	{
		Direct3DDevice dev = device();

		// Skips the frame while another draw is running or while rot_xz is rewriting positions.
		if (dev == null || this.drawing != 0 || this.rotating != 0) return;
		this.drawing = 1;
		try
		{
			dev.Clear(0xff000000);
			if (Module1.primitive == _D3DPRIMITIVETYPE.D3DPT_LINELIST)
			{
				dev.DrawPrimitiveUP(Module1.primitive, 64 * 64 * 64, Module1.vb, 1);
			}
			else
			{
				// A step of 2 makes a point list read only vb[i*2], the cell vertices, and skip
				// the line tips.
				dev.DrawPrimitiveUP(Module1.primitive, 64 * 64 * 64, Module1.vb, 2);
			}
			dev.Present();
		}
		finally
		{
			// Clearing the flag in finally keeps one failed frame from blocking every later draw.
			this.drawing = 0;
		}
	}
}
