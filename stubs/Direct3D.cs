// Stand-in for Direct3D 9 and the Win32 window handle, which this machine does not have.
// It is not Direct3D: a small software device that draws pre-transformed, coloured
// points and lines into a Bitmap with alpha blending and paints it into the window.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

// Win32: the type behind a window handle (HWND).
public struct HWND__
{
	public int unused;
}

// Direct3D: the kinds of primitive that D3D draws.
public enum _D3DPRIMITIVETYPE
{
	D3DPT_POINTLIST = 1,
	D3DPT_LINELIST = 2
}

// Direct3D: a vertex already in screen space (x, y in pixels), with its colour as ARGB.
public struct D3DTLVERTEX
{
	public float x, y;
	public uint color;
}

// Direct3D: the device of one window.
public class Direct3DDevice
{
	IntPtr hwnd;
	int width, height;
	int[] pixels;
	Bitmap bmp;

	public static Direct3DDevice Create(IntPtr hwnd, int width, int height)
	{
		if (width <= 0 || height <= 0) return null;
		Direct3DDevice dev = new Direct3DDevice();
		dev.hwnd = hwnd;
		dev.width = width;
		dev.height = height;
		dev.pixels = new int[width * height];
		dev.bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
		return dev;
	}

	public void Clear(uint color)
	{
		for (int i = 0; i < pixels.Length; i++) pixels[i] = (int)color;
	}

	// count primitives from v; stride: vertices from one point to the next (points only)
	public void DrawPrimitiveUP(_D3DPRIMITIVETYPE type, int count, D3DTLVERTEX[] v, int stride)
	{
		for (int i = 0; i < count; i++)
		{
			if (type == _D3DPRIMITIVETYPE.D3DPT_POINTLIST)
			{
				D3DTLVERTEX p = v[i * stride];
				if ((p.color >> 24) != 0) blend((int)p.x, (int)p.y, p.color);
			}
			else
			{
				D3DTLVERTEX p = v[i * 2], q = v[i * 2 + 1];
				if ((p.color >> 24) != 0) line(p.x, p.y, q.x, q.y, p.color);
			}
		}
	}

	void line(float x0, float y0, float x1, float y1, uint color)
	{
		int n = (int)Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) + 1;
		for (int k = 0; k < n; k++)
		{
			blend((int)(x0 + (x1 - x0) * k / n), (int)(y0 + (y1 - y0) * k / n), color);
		}
	}

	void blend(int x, int y, uint color)
	{
		if (x < 0 || y < 0 || x >= width || y >= height) return;
		int n = y * width + x;
		uint d = (uint)pixels[n];
		uint a = color >> 24;
		uint r = (((color >> 16) & 0xff) * a + ((d >> 16) & 0xff) * (255 - a)) / 255;
		uint g = (((color >> 8) & 0xff) * a + ((d >> 8) & 0xff) * (255 - a)) / 255;
		uint b = ((color & 0xff) * a + (d & 0xff) * (255 - a)) / 255;
		pixels[n] = (int)(0xff000000 | (r << 16) | (g << 8) | b);
	}

	public void Present()
	{
		BitmapData data = bmp.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
		Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
		bmp.UnlockBits(data);
		using (Graphics g = Graphics.FromHwnd(hwnd))
		{
			g.DrawImageUnscaled(bmp, 0, 0);
		}
	}

	public void Release()
	{
		bmp.Dispose();
	}
}
