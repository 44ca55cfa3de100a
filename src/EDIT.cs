/*
 * Holds a 64×64×64 grid of material codes with per-material conductivity, permittivity and
 * permeability, lets it be edited one z-layer at a time in one of three rotated views, and renders
 * that layer into a bitmap. The view-facing members get_mat, set_mat, set_probe, rot_xyz and paint
 * translate through the static ddir, so callers work in view coordinates while mat and px/py/pz
 * stay in one fixed stored frame. set_material pushes the grid into the static M3D and FDTD
 * arrays, builds the source list from codes 253 to 255, and then runs three boundary phases on
 * worker threads. read_file and write_file share one byte layout in which each real value is
 * packed into four bytes by f2char and char2f. paint and view use the wait flag so that view hands
 * out the bitmap only after a paint has finished.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

/// <summary>
/// EDIT 機能コントロール用
/// </summary>

public class EDIT : IDisposable
{
	/// <summary>
	/// Creates one EDIT_func per logical processor and splits a 64-wide range and an 80-wide range
	/// among them by integer division, so the shares differ by at most one and together cover the
	/// whole range. With 3 processors the 64 range becomes 0–21, 21–42 and 42–64, and the 80 range
	/// becomes 0–26, 26–53 and 53–80. The arrays are created before init runs, because init writes
	/// into sig, er and ur.
	/// </summary>
	public EDIT(int menuheight)
	{
		int i;
		
		Nth = Environment.ProcessorCount;//最大スレッド数
		func = new EDIT_func[Nth];//各スレッド用ワークエリア
		for(i=0; i < Nth; i++){
			func[i] = new EDIT_func();
			func[i].start1 = (i*64)/Nth;//64の範囲を等分割
			func[i].stop1  = ((i+1)*64)/Nth;
			func[i].start2 = (i*80)/Nth;//80の範囲を等分割
			func[i].stop2  = ((i+1)*80)/Nth;
			}
		yoff = menuheight;//メニューバーの高さ
		// Seven slots, indexed by material codes 0 to 5 and by smat, which can be 6; read_file and
		// write_file carry only the first six.
		sig = new double[7];// 媒質定数 物質ごとに
		er  = new double[7];
		ur  = new double[7];
		shade = new byte[64, 64];// 表示時の陰影の計算結果格納用
		mat = new byte[64, 64, 64];// 材質定義
		wait = 0;//ビットmap描画中のフラグ
		edit_bmp = new Bitmap(640,449);// 材質定義の表示用
		font = new System.Drawing.Font("MS UI Gothic", 8, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
		name = "";
		init();
		}

  /// <summary>
  /// Only the disposing path does any work, so release runs only when disposing is true.
  /// </summary>
  protected virtual void Dispose(bool disposing)
  {
    if (disposing) this.release();
  }
  public void Dispose()
  {
	  Dispose(true);
	  GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Drops the arrays and disposes the bitmap and the font, after which the object cannot be used
  /// again.
  /// </summary>
  private void release()
  {
    if (this.sig != null)
    {
      this.sig = null;
    }
    if (this.er != null)
    {
      this.er = null;
    }
    if (this.ur != null)
    {
      this.ur = null;
    }
    if (this.shade != null)
    {
      this.shade = null;
    }
    if (this.mat != null)
    {
      this.mat = null;
    }
    if (this.edit_bmp != null)
    {
      this.edit_bmp.Dispose();
    }
    if (this.font != null)
    {
      this.font.Dispose();
    }
  }

  /// <summary>
  /// Packs val into four bytes as a six-digit decimal mantissa and a power-of-ten exponent. The
  /// loop finds the smallest ex in −99..99 with |val| &lt; 10^ex, and the mantissa is
  /// val/10^(ex−6), rounded. Example: 3e9 gives ex 10, exponent 4 and mantissa 300000, stored as
  /// 30, 0, 0, 4. Negative parts wrap in the byte casts, and char2f recovers them as sbyte, so −1
  /// reads back as −10, 0, 0, −5. Zero stops at ex −99 with mantissa 0. If no ex is found, the
  /// defaults give mantissa 1 and exponent 100.
  /// </summary>
  private void f2char(byte[] buf, double val)
  {
    double ex = -99;
    int mant = 1;
    double sc;
    sbyte e = (sbyte) 0x64;
    bool found = false;
    do
    {
      if (!(Math.Abs(val) >= Math.Pow(10, ex)))
      {
        found = true;
        break;
      }
      ex += 1;
    }
    while (ex <= 99);
    if (found)
    {
      sc = ex - 6;
      mant = (int) Math.Round(val / Math.Pow(10, sc));
      e = (sbyte) (int) sc;
    }
    buf[0] = (byte) (mant / 0x2710);
    int hi = mant / 100;
    buf[1] = (byte) (hi % 100);
    buf[2] = (byte) (mant - (hi * 100));
    buf[3] = (byte) e;
  }

  /// <summary>
  /// Inverse of f2char: rebuilds the mantissa as b0·10000 + b1·100 + b2, reading each byte as
  /// signed, then multiplies it by 10^b3. For 30, 0, 0, 4 that is 300000·10^4 = 3e9. A zero
  /// mantissa returns exactly 0 whatever the exponent.
  /// </summary>
  private double char2f(byte[] buf)
  {
    int hi = (((sbyte) buf[0]) * 100) + ((sbyte) buf[1]);
    int mant = ((hi * 100) + ((sbyte) buf[2]));
    double e = (sbyte) buf[3];
    if (mant == 0)
    {
      return 0.0;
    }
    return (Math.Pow(10.0, e) * mant);
  }

  /// <summary>
  /// Maps a material code to a new opaque brush, which paint disposes after filling one cell; codes
  /// 0 to 5 and 253 to 255 have colours, and any other code yields null.
  /// </summary>
  private Brush set_brush(int m)
  {
    switch (m)
    {
      case 253:
        return new SolidBrush(Color.FromArgb(255, 0xff, 0x80, 0xff));
      case 0:
        return new SolidBrush(Color.FromArgb(255, 0, 0, 0));
      case 1:
        return new SolidBrush(Color.FromArgb(255, 0xc0, 0, 0));
      case 2:
        return new SolidBrush(Color.FromArgb(255, 0xc0, 0xc0, 0));
      case 3:
        return new SolidBrush(Color.FromArgb(255, 0, 0xc0, 0));
      case 4:
        return new SolidBrush(Color.FromArgb(255, 0, 0xc0, 0xc0));
      case 5:
        return new SolidBrush(Color.FromArgb(255, 0, 0, 0xc0));
      case 254:
        return new SolidBrush(Color.FromArgb(255, 0xc0, 0x80, 0));
      case 255:
        return new SolidBrush(Color.FromArgb(255, 0x80, 0, 0xc0));
    }
    return null;
  }

  /// <summary>
  /// Clears the selection corners and gives every material free-space constants before specialising
  /// codes 1, 2 and 6. It then restores cell sizes of 0.001, the source settings and the view
  /// direction. ddir is set to 0 before set_probe, so the centred probe is stored unrotated.
  /// </summary>
  public void init()
  {
	  int i;
    my1 = 0;
    mx1 = my1;
    my0 = mx1;
    mx0 = my0;
    i = 0;
    do//媒質定数初期化
    {
      this.sig[i] = UNIT.SG0;
      this.ur[i] = 1;
      this.er[i] = 1;
      i += 1;
    }
    while (i < 7);
    this.sig[1] = UNIT.SG_CU;
    this.er[2] = UNIT.ER_FR4;
    this.sig[6] = 10000000000;
    this.dz = 0.001f;
    this.dxy = 0.001f;
    stype = 1;
    this.sfreq = 3000000000;
    this.sp = 1;
    this.sm = -1;
    ddir = 0;
    sdir = ddir;
    smat = 1;
    this.set_probe(0x1f, 0x1f, 0x1f);
  }

  /// <summary>
  /// Reads a cell in view coordinates. ddir 0 is the stored frame; 1 and 2 are rotated frames in
  /// which mirrored axes use 63 − value. Example: with ddir 1, get_mat(5, 10, 20) reads mat[43, 58,
  /// 10]. All indices must lie in 0..63.
  /// </summary>
  public byte get_mat(int x, int y, int z)
  {
    if (ddir == 0)
    {
      return this.mat[x, y, z];
    }
    if (ddir == 1)
    {
      return this.mat[(0x3f - z), (0x3f - x), y];
    }
    return this.mat[(0x3f - y), z, (0x3f - x)];
  }

  /// <summary>
  /// Writes through the same mapping as get_mat, so a value set at a view position is read back
  /// from that same position.
  /// </summary>
  public void set_mat(int x, int y, int z, byte m)
  {
    if (ddir == 0)
    {
      this.mat[x, y, z] = m;
    }
    else if (ddir == 1)
    {
      this.mat[(0x3f - z), (0x3f - x), y] = m;
    }
    else
    {
      this.mat[(0x3f - y), z, (0x3f - x)] = m;
    }
  }

  /// <summary>
  /// Converts a stored index (i, j, k) to view coordinates, the inverse of get_mat's mapping: with
  /// ddir 1 the stored cell [43, 58, 10] comes back as (5, 10, 20).
  /// </summary>
  public void rot_xyz(int i, int j, int k, ref int x, ref int y, ref int z)
  {
    if (ddir == 0)
    {
      x = i;
      y = j;
      z = k;
    }
    else if (ddir == 1)
    {
      x = 0x3f - j;
      y = k;
      z = 0x3f - i;
    }
    else
    {
      x = 0x3f - k;
      y = 0x3f - i;
      z = j;
    }
  }

  /// <summary>
  /// Hands the model to the solver in an order that must be kept: cell sizes and constants go into
  /// FDTD first, then the source list is built, and only then do the boundary phases run.
  /// </summary>
  public void set_material()
  {
    int x, y, z, iy, iz, m, n, ns, i;
    double s, e, u;
    FDTD.dy = this.dxy;
    FDTD.dx = FDTD.dy;
    FDTD.dz = this.dz;// 計算モジュールに実空間最小寸法を渡す
    // First pass: each cell is copied into M3D.mat with y and z reversed, and its conductivity and
    // its absolute permittivity and permeability go into FDTD arrays indexed with a stride of 80
    // plus a fixed base. Cells with codes 253 to 255 are counted in ns so that the source array
    // can be sized before it is filled.
    ns = 0;// 媒質定義イメージの設定
    for (x = 0; x < 0x40; x++)
    {
      for (iy = 0; iy < 0x40; iy++)
      {
        y = 0x3f - iy;
        for (iz = 0; iz < 0x40; iz++)
        {
          z = 0x3f - iz;
          m = this.mat[x, y, z];
          M3D.mat[(x << 12) + (iy << 6) + iz] = (byte) m;
          // Codes 0..5 use their own constants. Code 253 takes UNIT.SG_CU with smat's permittivity
          // and permeability, and codes 254 and 255 take all three values from smat. Codes 6..252
          // are skipped, leaving their FDTD entries as they were.
          if (m <= 5)
          {
            s = this.sig[m];
            e = this.er[m] * UNIT.EP0;
            u = this.ur[m] * UNIT.MU0;
          }
          else if (m == 0xfd)
          {
            s = UNIT.SG_CU;
            e = UNIT.EP0 * this.er[smat];
            u = UNIT.MU0 * this.ur[smat];
            ns += 1;
          }
          else if (m >= 0xfe)
          {
            s = this.sig[smat];
            e = UNIT.EP0 * this.er[smat];
            u = UNIT.MU0 * this.ur[smat];
            ns += 1;
          }
          else
          {
            continue;
          }
          n = iz + (x * 80 + iy) * 80 + 0xca88;
          FDTD.sg[n] = s;
          FDTD.ep[n] = e;
          FDTD.mu[n] = u;
        }
      }
    }
    // After the first pass, ns equals the number of cells with codes 253..255. The second pass
    // scans in the same order with the same test, so it fills every slot exactly once.
    FDTD.src = new SOURCE[ns];
    ns = 0;// 励振源の設定
    for (x = 0; x < 0x40; x++)
    {
      for (iy = 0; iy < 0x40; iy++)
      {
        y = 0x3f - iy;
        for (iz = 0; iz < 0x40; iz++)
        {
          z = 0x3f - iz;
          m = this.mat[x, y, z];
          // Code 253 always becomes a type-4 source at voltage sp, while 254 and 255 take stype
          // and the voltages sp and sm respectively. With stype 3, a 254 cell sets sig_off to
          // UNIT.SG_H2O and a 255 cell sets sig_on to it.
          if (m >= 0xfd)
          {
            FDTD.src[ns].dir = sdir;
            // Source positions use a stride of 81 and a different base from the stride-80 index
            // used for the material arrays.
            FDTD.src[ns].nxyz = iz + (x * 0x51 + iy) * 0x51 + 0xcf98;
            FDTD.src[ns].freq = this.sfreq;
            FDTD.src[ns].sig_off = this.sig[smat];
            FDTD.src[ns].sig_on = FDTD.src[ns].sig_off;
            if (m == 0xfd)
            {
              FDTD.src[ns].type = 4;
              FDTD.src[ns].volt = this.sp;
            }
            else if (m == 0xfe)
            {
              FDTD.src[ns].type = stype;
              FDTD.src[ns].volt = this.sp;
              if (stype == 3)
              {
                FDTD.src[ns].sig_off = UNIT.SG_H2O;
              }
            }
            else if (m == 0xff)
            {
              FDTD.src[ns].type = stype;
              FDTD.src[ns].volt = this.sm;
              if (stype == 3)
              {
                FDTD.src[ns].sig_on = UNIT.SG_H2O;
              }
            }
            ns += 1;
          }
        }
      }
    }
    // The probe gets the same y and z reversal as the material copy, shifted by 8 on every axis:
    // 71 − py equals 8 + (63 − py).
    FDTD.set_probe(this.px + 8, 0x47 - this.py, 0x47 - this.pz);
    // Each boundary phase starts one thread per EDIT_func and joins them all before the next phase
    // starts, so phases never overlap; each worker covers the start/stop ranges set in the
    // constructor.
    for (i = 0; i < Nth; i++)
    {
      func[i].th = new Thread(new ThreadStart(func[i].boundary1));
      func[i].th.Start();
    }
    for (i = 0; i < Nth; i++)
    {
      func[i].th.Join();
    }
    for (i = 0; i < Nth; i++)
    {
      func[i].th = new Thread(new ThreadStart(func[i].boundary2));
      func[i].th.Start();
    }
    for (i = 0; i < Nth; i++)
    {
      func[i].th.Join();
    }
    for (i = 0; i < Nth; i++)
    {
      func[i].th = new Thread(new ThreadStart(func[i].boundary3));
      func[i].th.Start();
    }
    for (i = 0; i < Nth; i++)
    {
      func[i].th.Join();
    }
  }

  /// <summary>
  /// Stores the probe in the stored frame using the same mapping as set_mat, so px, py and pz keep
  /// their meaning across view changes, and paint maps them back to view coordinates.
  /// </summary>
  public void set_probe(int x, int y, int z)
  {
    if (ddir == 0)
    {
      this.px = x;
      this.py = y;
      this.pz = z;
    }
    else if (ddir == 1)
    {
      this.px = 0x3f - z;
      this.py = 0x3f - x;
      this.pz = y;
    }
    else
    {
      this.px = 0x3f - y;
      this.py = z;
      this.pz = 0x3f - x;
    }
  }

  /// <summary>
  /// Maps the view position to stored indices as get_mat does, combines them with a stride of 81,
  /// and offsets the result by separate constants for the E and H arrays. It returns two text lines
  /// of field components formatted by UNIT.f2x.
  /// </summary>
  public string get_value(int x, int y, int z)
  {
    int n;
    int ne;
    int nh;
    int ix;
    int iy;
    int iz;
    if (ddir == 0)
    {
      ix = x;
      iy = y;
      iz = z;
    }
    else if (ddir == 1)
    {
      ix = 0x3f - z;
      iy = 0x3f - x;
      iz = y;
    }
    else
    {
      ix = 0x3f - y;
      iy = z;
      iz = 0x3f - x;
    }
    n = (ix * 0x51 - iy) * 0x51 - iz;
    ne = n + 58310;
    nh = n + 0xfdb9;
    return "E=(" + UNIT.f2x(FDTD.ex[ne]) + "," + UNIT.f2x(FDTD.ey[ne]) + "," + UNIT.f2x(FDTD.ez[ne]) + ")[V/m]\r\n" + "H=(" + UNIT.f2x(FDTD.hx[nh]) + "," + UNIT.f2x(FDTD.hy[nh]) + "," + UNIT.f2x(FDTD.hz[nh]) + ")[A/m]";
  }

  /// <summary>
  /// Builds the see-through shading used by paint. For each view column (x, y), every nonzero cell
  /// along z adds 1 &lt;&lt; (m + 4) to a wrapping byte, and a sum that lands on exactly 0 is
  /// bumped to 8 so the column still shows. Eight cells of code 1 add 8 × 32 = 256, wrap to 0, and
  /// end at 8. Codes 4 and 5 add multiples of 256, so they alone leave the byte unchanged.
  /// </summary>
  public void set_shade()
  {
    int x, y, z, m;
    Array.Clear(this.shade, 0, this.shade.Length);
    x = 0;
    do
    {
      y = 0;
      do
      {
        z = 0;
        do
        {
          m = this.get_mat(x, y, z);
          if (m != 0)
          {
            this.shade[x, y] = (byte) (this.shade[x, y] + (1 << (m + 4)));
            if (this.shade[x, y] == 0)
            {
              this.shade[x, y] = (byte) (this.shade[x, y] + 8);
            }
          }
          z += 1;
        }
        while (z < 0x40);
        y += 1;
      }
      while (y < 0x40);
      x += 1;
    }
    while (x < 0x40);
  }
	/// <summary>
	/// Renders view layer `layer` into edit_bmp. Each of the 64×64 cells is a 7-pixel square, 448
	/// pixels per side, filled with its material colour or, when empty, with a grey taken from the
	/// column's shade value. Crosses mark every 8th cell and the probe is outlined when it lies on
	/// this layer. The selection rectangle is drawn when fdraw is nonzero, and an axis legend and
	/// derived figures fill the strip on the right.
	/// </summary>
	public void paint(int layer, int fdraw)//layer 表示層, ビットmap描画
	{
	int      i,j,k;
	int      dx,dy,xw;
	int      mx,my,mz;
	byte     m;
    Graphics g;
    Brush    brush;
	Color c = Color.Black;
	Pen p;

	// A polled flag rather than a lock: paint sleeps in 100 ms steps until any other paint has
	// cleared wait, then sets it for its own drawing, and view waits on the same flag.
	if(wait != 0){//他スレッドが描画中の間待つ
		do{
			Thread.Sleep(100);
			}while(wait != 0);
		}
	wait = 1;
	g = Graphics.FromImage(edit_bmp);
	g.Clear(c);
	dx = 0;// 材質定義の2次元画像, 一材質定義7pixel四方
	i = 0;
	do
	{
		k = dx;
		dy = 0;
		j = 0;
		do
		{
			m = get_mat(i, j, layer);
			if (m != 0)
			{
				brush = this.set_brush(m);
			}
			else
			{
				if (this.shade[i, j] != 0)
				{
					brush = new SolidBrush(Color.FromArgb(0xff, this.shade[i, j], this.shade[i, j], this.shade[i, j]));
				}
				else
				{
					brush = new SolidBrush(Color.FromArgb(0xff, 0, 0, 0));
				}
			}
			g.FillRectangle(brush, k, dy, 7, 7);
			brush.Dispose();
			j += 1;
			dy += 7;
		}
		while (dy < 0x1c0);
		i += 1;
		dx += 7;
	}
	while (dx < 0x1c0);
	dx = 0;
	p = System.Drawing.Pens.DarkGray;
	do
	{
		// xw is dx + 3, so each cross reaches 3 pixels either side of every 56-pixel grid point.
		xw = dx - 3 + 6;
		dy = 0;
		do
		{
			g.DrawLine(p, dx, dy - 3, dx, dy - 3 + 6);
			g.DrawLine(p, dx - 3, dy, xw, dy);
			dy += 0x38;
		}
		while (dy <= 0x1c0);
		dx += 0x38;
	}
	while (dx <= 0x1c0);
	// px, py and pz are held in the stored frame, so they are mapped back to view x, view y and
	// layer (dx, xw, j) before being compared with layer.
	mz = this.pz;
	my = this.py;
	mx = this.px;
	if (ddir == 0)
	{
		dx = mx;
		xw = my;
		j = mz;
	}
	else if (ddir == 1)
	{
		dx = 0x3f - my;
		xw = mz;
		j = 0x3f - mx;
	}
	else
	{
		dx = 0x3f - mz;
		xw = 0x3f - mx;
		j = my;
	}
	if (layer == j)
	{
		g.DrawRectangle(System.Drawing.Pens.White, dx * 7, xw * 7, 7, 7);
	}
	// Matches draw_mat's normalisation: when a start corner is not below its end, the rectangle
	// starts one cell before the end and grows by two cells, so mx0 = 10 with mx1 = 5 outlines
	// cells 4 to 10.
	if (fdraw != 0)
	{
		mx = mx0;
		my = my0;
		i = Math.Abs(mx0 - mx1);
		dx = Math.Abs(my0 - my1);
		if (mx0 >= mx1)
		{
			mx = mx1 - 1;
			i += 2;
		}
		if (my0 >= my1)
		{
			my = my1 - 1;
			dx += 2;
		}
		g.DrawRectangle(System.Drawing.Pens.White, mx * 7, my * 7, i * 7, dx * 7);
	}
	g.DrawLine(System.Drawing.Pens.White, 0x208, 0x50, 540, 0x50);
	g.DrawLine(System.Drawing.Pens.White, 0x208, 60, 0x208, 0x50);
	g.DrawEllipse(System.Drawing.Pens.White, 0x203, 0x4e, 6, 6);
	g.DrawEllipse(System.Drawing.Pens.White, 0x205, 80, 2, 2);
	// The three axis labels sit at fixed spots and are permuted with ddir, so the legend names the
	// stored axis that each screen direction shows.
	if (ddir == 0)
	{
		g.DrawString("X", this.font, System.Drawing.Brushes.White, 543f, 75f);
		g.DrawString("Y", this.font, System.Drawing.Brushes.White, 517f, 50f);
		g.DrawString("Z", this.font, System.Drawing.Brushes.White, 505f, 80f);
	}
	else if (ddir == 1)
	{
		g.DrawString("Y", this.font, System.Drawing.Brushes.White, 543f, 75f);
		g.DrawString("Z", this.font, System.Drawing.Brushes.White, 517f, 50f);
		g.DrawString("X", this.font, System.Drawing.Brushes.White, 505f, 80f);
	}
	else
	{
		g.DrawString("Z", this.font, System.Drawing.Brushes.White, 543f, 75f);
		g.DrawString("X", this.font, System.Drawing.Brushes.White, 517f, 50f);
		g.DrawString("Y", this.font, System.Drawing.Brushes.White, 505f, 80f);
	}
	// Each figure is derived from the cell sizes for a unit value of the bracketed quantity. With
	// dz = dxy = 0.001, the first line shows 1/dz = 1000 and the second shows dz/dxy² = 1000. The
	// last two call UNIT.z0us with material 2's permittivity, passing dxy and then 2·dxy.
	g.DrawString("Rx[s=1]= " + UNIT.f2x(1.0 / this.dz), this.font,System.Drawing.Brushes.White, 560f, 290f);
	g.DrawString("Rz[s=1]= " + UNIT.f2x((this.dz / (this.dxy * this.dxy))), this.font, System.Drawing.Brushes.White, 560f, 300f);
	g.DrawString("Cx[e=1]= " + UNIT.f2x((this.dz * UNIT.EP0)), this.font, System.Drawing.Brushes.White, 560f, 310f);//静電容量
	g.DrawString("Cz[e=1]= " + UNIT.f2x(this.dxy * UNIT.EP0 * this.dxy / this.dz), this.font, System.Drawing.Brushes.White, 560f, 320f);
	g.DrawString("Zo[w=1]= " + UNIT.f2x(UNIT.z0us(this.er[2], this.dxy, this.dz)), this.font, System.Drawing.Brushes.White, 560f, 330f);//インピーダンス
	g.DrawString("Zo[w=2]= " + UNIT.f2x(UNIT.z0us(this.er[2], (this.dxy * 2), this.dz)), this.font, System.Drawing.Brushes.White, 560f, 340f);
	g.Dispose();// 保護すべきリソースの解放
	wait = 0;// ビットmap描画完了フラグ
	}

/// <summary>
/// Fills or clears a rectangle on the given layer in view coordinates. A reversed corner pair is
/// first rewritten in the static fields as start = old end − 1 and end = old start + 1, so mx0 = 10
/// with mx1 = 5 becomes the half-open range 4..11; this rewrite persists after the call. fdraw 1
/// writes color, and any other value writes 0.
/// </summary>
public void draw_mat(int color, int layer, int fdraw)
{
	int      mx,my,i;

	if(mx0 >= mx1)
	{
		i = mx0;
		mx0 = mx1 - 1;
		mx1 = i + 1;
	}
	if(my0 >= my1)
	{
		i = my0;
		my0 = my1 - 1;
		my1 = i + 1;
	}
	mx = mx0;
	if (mx < mx1)
	{
		do
		{
			my = my0;
			if (my < my1)
			{
				do
				{
            if (fdraw == 1)
            {
              this.set_mat(mx, my, layer, (byte)color);
            }
            else
            {
				    this.set_mat(mx, my, layer, 0);
				    
				}
					my += 1;
				}
				while (my < my1);
			}
			mx += 1;
		}
		while (mx < mx1);
	}
}

	// 材質定義等を読み込む
public int read_file(Stream sin)
{
	// Reads the layout that write_file produces: six materials of three packed values each; then
	// dxy, dz, sfreq, sp and sm; then sdir; then a byte holding stype in its high nibble and smat
	// in its low nibble; then the stored-frame probe; then 262144 material bytes with z varying
	// fastest; and finally a version byte. Slot 6 of sig, er and ur is not read, and the method
	// returns 1.
	int      j;
	int      k,l;
	byte[]   buf = new byte[4];

	k = 0;
	do{
		sin.Read(buf, 0, 4);
		sig[k] = char2f(buf);// 導電率
		sin.Read(buf, 0, 4);
		er[k] = char2f(buf);// 比誘電率
		sin.Read(buf, 0, 4);// 比透磁率
		ur[k] = char2f(buf);
		k += 1;
		}while (k < 6);
	sin.Read(buf, 0, 4);
	dxy = char2f(buf);// 実空間最小寸法
	sin.Read(buf, 0, 4);// 水平, +z方向
	dz = char2f(buf);
	sin.Read(buf, 0, 4);// 励起源の周波数
	sfreq = char2f(buf);
	sin.Read(buf, 0, 4);// +信号電圧
	sp = char2f(buf);
	sin.Read(buf, 0, 4);// -信号電圧
	sm = char2f(buf);
	sdir = sin.ReadByte();// 励起源 方向種類
	smat = sin.ReadByte();// 励起源 素子部以外の素子種類
	stype = smat >> 4;
	smat &= 0xf;//励起源以外の素子部の種類
	px = sin.ReadByte();// プローブマーカーの位置(裏面編集時の材質定義位置)
	py = sin.ReadByte();
	pz = sin.ReadByte();
	for (k=0; k < 0x40; k+=1)
	{
		for (l=0; l < 0x40; l+=1)
		{
			for (j=0; j < 0x40; j+=1)
			{
				mat[k, l, j] = (byte) sin.ReadByte();
			}
		}
	}
	// At end of stream ReadByte returns −1, which takes the below-4 branch. Below version 4 the
	// source method comes from sfreq's sign: 0 selects stype 1, a negative value selects stype 2
	// and is made positive, and a positive value keeps the nibble. Old files, and version-4 files
	// with stype 3, get smat 6.
	k = sin.ReadByte();
	if(k < 4)//sfreq から励起方法を判定
	{
		if(sfreq == 0)
		{
			stype = 1;
		}else if(sfreq < 0){
			stype = 2;
			sfreq = -sfreq;//FDTD入力, 自動PML
		}
		smat = 6;
	}else if(k == 4 && stype == 3){//PML
		smat = 6;
	}
	return 1;
	}

/// <summary>
/// Writes the layout read_file expects, packing each real with f2char so that about six significant
/// digits survive, and ends with version 5. stype × 16 + smat relies on both values fitting in four
/// bits.
/// </summary>
public int write_file( Stream sout )
{
	int      j;
	int      k,l;
	byte[]   buf = new byte[4];

	k = 0;
	do
	{
		this.f2char(buf, this.sig[k]);// 導電率
		sout.Write(buf, 0, 4);
		this.f2char(buf, this.er[k]);// 比誘電率
		sout.Write(buf, 0, 4);
		this.f2char(buf, this.ur[k]);// 比透磁率
		sout.Write(buf, 0, 4);
		k += 1;
	}
	while (k < 6);
	this.f2char(buf, this.dxy);// 実空間最小寸法
	sout.Write(buf, 0, 4);
	this.f2char(buf, this.dz);// 水平, 垂直方向
	sout.Write(buf, 0, 4);
	this.f2char(buf, this.sfreq);
	sout.Write(buf, 0, 4);// 励起源の周波数
	this.f2char(buf, this.sp);// +信号電圧
	sout.Write(buf, 0, 4);
	this.f2char(buf, this.sm);// -信号電圧
	sout.Write(buf, 0, 4);
	sout.WriteByte((byte) sdir);// 方向
	k = stype * 0x10;
	sout.WriteByte((byte)(smat + k));//素子部の種類に励起方法の情報をONする
	sout.WriteByte((byte) this.px);// プローブマーカーの位置(裏面編集時の材質定義位置)
	sout.WriteByte((byte) this.py);
	sout.WriteByte((byte) this.pz);
	for (k=0; k < 0x40; k+=1)
	{
		for (l=0; l < 0x40; l+=1)
		{
			for (j=0; j < 0x40; j+=1)
			{
				sout.WriteByte(this.mat[k, l, j]);// 材質定義
			}
		}
	}
	sout.WriteByte(version);//材質定義形式のバージョン
	return 1;
	}

/// <summary>
/// Loads preset model 0 to 3, or an empty grid for any other index. Materials 1, 2 and 3 get
/// UNIT.SG_CU, a relative permittivity of 4.5 and a conductivity of 20 (which some presets
/// override), and the switch sets the probe, source and cell sizes. The grid loop then assigns
/// every cell, so nothing from the previous model remains. Cells are written straight into mat in
/// the stored frame, while the probe goes through set_probe and so follows ddir.
/// </summary>
public void sample( int index )
{
	int x,y,z;
	int i;

	i = 0;
	do
	{
		this.sig[i] = UNIT.SG0;
		this.ur[i] = 1;
		this.er[i] = 1;
		i += 1;
	}
	while (i < 6);
	this.sig[1] = UNIT.SG_CU;
	this.er[1] = 1;
	this.ur[1] = 1;
	this.sig[2] = UNIT.SG0;
	this.er[2] = 4.5;
	this.ur[2] = 1;
	this.sig[3] = 20;
	this.er[3] = 1;
	this.ur[3] = 1;
	this.dxy = 0.001;
	this.dz = 0.001;
	this.sp = 1;
	this.sm = -1;
	switch (index)
	{
		case 0:
			this.set_probe(60, 0x1f, 0x2a);
			this.dz = 0.0005;
			sdir = 2;
			this.sig[3] = 42;
			stype = 2;
			this.sfreq = 1000000000;
			smat = 1;
			break;
		case 1:
			this.set_probe(0x33, 0x1f, 0x1f);
			sdir = 0;
			this.sig[3] = 23;
			stype = 0;
			this.sfreq = 2000000000;
			smat = 3;
			break;
		case 2:
			this.set_probe(0x3f, 0x1f, 0);
			this.sp = 0.3;
			this.sm = -0.3;
			sdir = 1;
			stype = 1;
			this.sfreq = 0;
			smat = 2;
			break;
		case 3:
			this.set_probe(50, 0x1f, 0x2a);
			this.dz = 0.0005;
			sdir = 2;
			this.sig[3] = 42;
			stype = 3;
			this.sfreq = 3000000000;
			smat = 6;
			break;
		default:
			this.set_probe(0x1f, 0x1f, 0x20);
			sdir = 0;
			stype = 1;
			this.sfreq = 0;
			smat = 1;
			break;
	}
	x = 0;
	do
	{
		y = 0;
		do
		{
			z = 0;
			do
			{
				switch (index)
				{
					// Preset 0 fills the whole grid. At z 41, rows y 27, 29, 31, 33 and 35 are
					// code 1, with code 3 at x 2 and 61 and code 2 at the edges; all other rows
					// are code 2. At z 42 those rows are code 2, except for sources at x 1 (254 on
					// y 31, 255 elsewhere) and code 1 at x 62. z 43 is all code 1.
					case 0:
						if (z == 0x29)
						{
							switch (y)
							{
								case 0x1f:
								case 0x1d:
								case 0x21:
								case 0x1b:
								case 0x23:
									if ((x != 0) && (x != 0x3f))
									{
										if ((x != 2) && (x != 0x3d))
										{
											this.mat[x, y, 0x29] = 1;
										}
										else
										{
											this.mat[x, y, 0x29] = 3;
										}
									}
									else
									{
										this.mat[x, y, 0x29] = 2;
									}
									break;
								default:
									this.mat[x, y, 0x29] = 2;
									break;
							}
						}
						else if (z == 0x2a)
						{
							switch (y)
							{
								case 0x1f:
								case 0x1d:
								case 0x21:
								case 0x1b:
								case 0x23:
									if (x == 1)
									{
										if (y == 0x1f)
										{
											this.mat[1, 0x1f, 0x2a] = 0xfe;
										}
										else
										{
											this.mat[1, y, 0x2a] = 0xff;
										}
									}
									else if (x == 0x3e)
									{
										this.mat[0x3e, y, 0x2a] = 1;
									}
									else
									{
										this.mat[x, y, 0x2a] = 2;
									}
									break;
								default:
									this.mat[x, y, 0x2a] = 2;
									break;
							}
						}
						else if (z == 0x2b)
						{
							this.mat[x, y, 0x2b] = 1;
						}
						else
						{
							this.mat[x, y, z] = 0;
						}
						break;
					// Preset 1 fills only x and y in 10..53. At z 31 the five rows hold sources at
					// x 12, code 3 at x 51, code 2 at x 10 and 53, and code 1 elsewhere. At z 30
					// and 32 they hold code 1 at x 11 and 52. z 29 and 33 are solid code 1, and
					// other cells are code 2 or empty.
					case 1:
						if (((x >= 10) && (x <= 0x35)) && ((y >= 10) && (y <= 0x35)))
						{
							switch (z)
							{
								case 0x1f:
									switch (y)
									{
										case 0x1f:
										case 0x1d:
										case 0x21:
										case 0x1b:
										case 0x23:
											if (x == 12)
											{
												if (y == 0x1f)
												{
													this.mat[12, 0x1f, 0x1f] = 0xfe;
												}
												else
												{
													this.mat[12, y, 0x1f] = 0xff;
												}
											}
											else if (x == 0x33)
											{
												this.mat[0x33, y, 0x1f] = 3;
											}
											else if ((x != 10) && (x != 0x35))
											{
												this.mat[x, y, 0x1f] = 1;
											}
											else
											{
												this.mat[x, y, 0x1f] = 2;
											}
											break;
										default:
											this.mat[x, y, 0x1f] = 2;
											break;
									}
									break;
								case 30:
									switch (y)
									{
										case 0x1f:
										case 0x1d:
										case 0x21:
										case 0x1b:
										case 0x23:
											if ((x == 11) || (x == 0x34))
											{
												this.mat[x, y, 30] = 1;
											}
											else
											{
												this.mat[x, y, 30] = 2;
											}
											break;
										default:
											this.mat[x, y, 30] = 2;
											break;
									}
									break;
								case 0x20:
									switch (y)
									{
										case 0x1f:
										case 0x1d:
										case 0x21:
										case 0x1b:
										case 0x23:
											if ((x == 11) || (x == 0x34))
											{
												this.mat[x, y, 0x20] = 1;
											}
											else
											{
												this.mat[x, y, 0x20] = 2;
											}
											break;
										default:
											this.mat[x, y, 0x20] = 2;
											break;
									}
									break;
								default:
									if ((z == 0x1d) || (z == 0x21))
									{
										this.mat[x, y, z] = 1;
									}
									else
									{
										this.mat[x, y, z] = 0;
									}
									break;
							}
						}
						else
						{
							this.mat[x, y, z] = 0;
						}
						break;
					// Preset 2 fills only x and y in 21..41. At z 31 every row except y 31 is code
					// 1; row 31 has code 1 at both ends, a single 254 source at x 31, and code 2
					// between. z 30 and 32 are code 2.
					case 2:
						if (((x >= 0x15) && (x <= 0x29)) && ((y >= 0x15) && (y <= 0x29)))
						{
							switch (z)
							{
								case 0x1f:
									if (y != 0x1f)
									{
										this.mat[x, y, 0x1f] = 1;
									}
									else
									{
										switch (x)
										{
											case 0x15:
											case 0x29:
												this.mat[x, 0x1f, 0x1f] = 1;
												break;
											case 0x1f:
												this.mat[0x1f, 0x1f, 0x1f] = 0xfe;
												break;
											default:
												this.mat[x, 0x1f, 0x1f] = 2;
												break;
										}
									}
									break;
								case 30:
								case 0x20:
									this.mat[x, y, z] = 2;
									break;
								default:
									this.mat[x, y, z] = 0;
									break;
							}
						}
						else
						{
							this.mat[x, y, z] = 0;
						}
						break;
					// Preset 3 uses the single row y 31. At z 41, code 1 spans x 9..52, with code
					// 3 at 12 and 51 and a 254 source at 10. At z 42 there is a 253 cell at 9, a
					// 255 cell at 11 and code 1 at 52. z 43 is all code 1, and other cells on z 41
					// and 42 are code 2.
					case 3:
						switch (z)
						{
							case 0x29:
								if (y == 0x1f)
								{
									switch (x)
									{
										case 9:
											this.mat[9, 0x1f, 0x29] = 1;
											break;
										case 10:
											this.mat[10, 0x1f, 0x29] = 0xfe;
											break;
										case 12:
										case 0x33:
											this.mat[x, 0x1f, 0x29] = 3;
											break;
										default:
											if ((x >= 9) && (x <= 0x34))
											{
												this.mat[x, 0x1f, 0x29] = 1;
											}
											else
											{
												this.mat[x, 0x1f, 0x29] = 2;
											}
											break;
									}
								}
								else
								{
									this.mat[x, y, 0x29] = 2;
								}
								break;
							case 0x2a:
								if (y == 0x1f)
								{
									switch (x)
									{
										case 9:
											this.mat[9, 0x1f, 0x2a] = 0xfd;
											break;
										case 11:
											this.mat[11, 0x1f, 0x2a] = 0xff;
											break;
										case 0x34:
											this.mat[0x34, 0x1f, 0x2a] = 1;
											break;
										default:
											this.mat[x, 0x1f, 0x2a] = 2;
											break;
									}
								}
								else
								{
									this.mat[x, y, 0x2a] = 2;
								}
								break;
							case 0x2b:
								this.mat[x, y, 0x2b] = 1;
								break;
							default:
								this.mat[x, y, z] = 0;
								break;
						}
						break;
					default:
						this.mat[x, y, z] = 0;
						break;
				}
				z += 1;
			}
			while (z < 0x40);
			y += 1;
		}
		while (y < 0x40);
		x += 1;
	}
	while (x < 0x40);
}
  /// <summary>
  /// Waits for any paint in progress to clear wait, then returns the shared bitmap itself, so the
  /// caller sees later paints and must not dispose it.
  /// </summary>
  public Bitmap view()
  {
    while (this.wait != 0)
    {
      Thread.Sleep(100);
    }
    return this.edit_bmp;
  }
  /// <summary>
  /// Worker count, taken from Environment.ProcessorCount.
  /// </summary>
  private int Nth;
  private EDIT_func [] func;
  private byte[,] shade;
  /// <summary>
  /// Probe marker in the stored frame; set_probe writes it and paint maps it back to view
  /// coordinates.
  /// </summary>
  private int px;
  private int py;
  private int pz;
  /// <summary>
  /// Nonzero while paint is drawing into edit_bmp; paint and view poll it.
  /// </summary>
  private int wait;
  private Bitmap edit_bmp;
  private Font font;
  /// <summary>
  /// Conductivity, relative permittivity and relative permeability per material code; set_material
  /// scales the relative values by UNIT.EP0 and UNIT.MU0.
  /// </summary>
  public double[] sig;
  public double[] er;
  public double[] ur;
  /// <summary>
  /// Material codes in the stored frame: 0 is drawn as background, 1 to 5 are materials, and 253 to
  /// 255 are source cells; other codes have no colour and are skipped by set_material.
  /// </summary>
  public byte[,,] mat;
  public double sfreq;
  public double sp;
  public double sm;
  public double dxy;
  public double dz;
  /// <summary>
  /// Static, so the source method, surrounding material and direction are shared by every EDIT
  /// instance; the file format packs stype and smat into one byte.
  /// </summary>
  public static int stype;
  public static int smat;
  public static int sdir;
  public static int ddir;//材質定義編集の座標系x,y,z方向
  /// <summary>
  /// Selection corners, in cells of the current view; draw_mat may rewrite them.
  /// </summary>
  public static int mx0;
  public static int my0;
  public static int mx1;
  public static int my1;
  public static int yoff;//メニューバーの高さ
  public string name;
  /// <summary>
  /// Written as the final byte by write_file; read_file treats any value below 4 as the older
  /// layout.
  /// </summary>
  private static byte version = 5;
}
