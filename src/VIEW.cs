/*
 * Collects simulation samples over time, turns them into 320 geometrically spaced frequency
 * points, draws waveform and peak maps into bitmaps and writes a text log. Work is split into one
 * VIEW_func pair per processor, each owning a start/stop slice of columns; every parallel step
 * starts those threads and joins them before returning. The sample and spectrum arrays are static,
 * so all VIEW instances share them. The expected order is init, then set_wave once per step, then
 * ft, autoscale and set_peak before painting. The wait_* flags make the bitmap getters poll until
 * a paint finishes.
 */
using System;

public class VIEW : System.IDisposable {
	int Nth;
	VIEW_func[] func1;
	VIEW_func[] func2;

	System.Drawing.Bitmap wave_bmp;
	System.Drawing.Bitmap peakh_bmp;
	System.Drawing.Bitmap peakv_bmp;
	System.Drawing.Pen penR;
	System.Drawing.Pen penG;
	System.Drawing.Brush brush;
	System.Drawing.Font font;

	/// <summary>
	/// time holds up to 25000 samples appended by set_wave, and nmax counts them. In freq, tsec
	/// holds a frequency set by init rather than a time.
	/// </summary>
	public static FIELD[] time;
	public static FIELD[] freq;
	public static int[] rotx;
	public static int[] roty;
	public static double[] eh;
	public static double[] ev;
	public static double[] sr;
	public static double[] cr;
	public static double[] pt;
	public static double[] pf;
	public static int fem;
	public static int fxyz;

	/// <summary>
	/// Each paint method sets its flag to 1 while drawing, and the matching getter sleeps in 100 ms
	/// steps until it returns to 0.
	/// </summary>
	int wait_w;
	int wait_h;
	int wait_v;

	public static int nmax;
	public static int mouse_offset;
	double tmax;
	double fmax;
	double fscale;
	double tscale;
	public static int yoff;
	public static int offset;
	string type;
	string unit;
	public static int mode;
	public static string name;

	/// <summary>
	/// Rounds up to the next 1-2-5 step, and values of 0 or below give 1. For example, 150 has log
	/// 2.176, integer 2 and fraction 0.176, so the result is 10^2.301 = 200. 350 gives 500, and 700
	/// gives 1000. For 0.03 the log is -1.523 and the fraction -0.523, so the result is 10^-1.301 =
	/// 0.05.
	/// </summary>
	double r125(double r)
	{
		double y, z;
		double l;

		if(r <= 0){ return(1); }
		l = Math.Log10(r);
		y = (int)l;
		z = l - y;
		if(l >= 0){
			if(z < 0.30103){
				y += 0.30103;
			}else if(z < 0.69897){
				y += 0.69897;
			}else{
				y += 1;
			}
		}else{
			if(z < -0.69897){
				y -= 0.69897;
			}else if(z < -0.30103){
				y -= 0.30103;
			}
		}
		return(Math.Pow(10, y));
	}

	/// <summary>
	/// Returns the power of ten above r. For example, 150 gives 1000 and 0.03 gives 0.1. Values of
	/// 0 or below give 1.
	/// </summary>
	double r1(double r)
	{
		double y;
		double l;

		if(r <= 0){ return(1); }
		l = Math.Log10(r);
		if(l >= 0){
			y = (int)l + 1;
		}else{
			y = (int)l;
		}
		return(Math.Pow(10, y));
	}

	/// <summary>
	/// Same rounding as r1, applied directly to an exponent: 2.3 becomes 3 and -1.5 becomes -1.
	/// </summary>
	double lnr1(double lnr)
	{
		double y;
	
		if(lnr >= 0){
			y = (int)lnr + 1;
		}else{
			y = (int)lnr;
		}
		return(y);
	}

	public VIEW(int menuheight)
	{
		int i, j, m;
		int k;
		VIEW_func s;

		k = Environment.ProcessorCount;
		Nth = k;
		func1 = new VIEW_func[k];
		func2 = new VIEW_func[k];
		j = m = 0;
		for(i = 0; i < Nth; ++i){
			func1[i] = new VIEW_func();
			func2[i] = new VIEW_func();
			s = func1[i];
			// Cumulative integer division makes the slices tile with no gap. With 4 processors,
			// func1 covers 0-80, 80-160, 160-240 and 240-320, and func2 covers 0-79, 79-159,
			// 159-239 and 239-319.
			s.start = j / Nth;
			j += 320;
			s.stop = j / Nth;
			s = func2[i];
			s.start = m / Nth;
			m += 319;
			s.stop = m / Nth;
		}
		yoff = menuheight;
		wait_w = wait_h = wait_v = mouse_offset = 0;
		// Zeroes fem and fxyz, because mouse_offset was just set to 0.
		fem = fxyz = mouse_offset;
		name = "";
		wave_bmp = new System.Drawing.Bitmap(320,240);
		peakh_bmp = new System.Drawing.Bitmap(320,64);
		peakv_bmp = new System.Drawing.Bitmap(320,64);
		penR = new System.Drawing.Pen(System.Drawing.Color.Red);
		penG = new System.Drawing.Pen(System.Drawing.Color.Green);
		penR.Width = 2;
		penG.Width = 2;
		font = new System.Drawing.Font("MS UI Gothic",9,System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,(byte)128);
		time = new FIELD[25000];
		freq = new FIELD[320];
		eh = new double[5120];
		ev = new double[5120];
		pt = new double[320];
		pf = new double[320];
		sr = new double[320];
		cr = new double[320];
		rotx = new int[320];
		roty = new int[320];

		for(i = 0; i < Nth; ++i){
			System.Threading.Thread th;
			th = new System.Threading.Thread(func1[i].init);
			func1[i].th = th;
			th.Start();
		}
		for(i = 0; i < Nth; ++i){
			func1[i].th.Join();
		}

		init();
	}

	void release()
	{
		if(wave_bmp != null){
			wave_bmp.Dispose();
		}
		if(peakh_bmp != null){
			peakh_bmp.Dispose();
		}
		if(peakv_bmp != null){
			peakv_bmp.Dispose();
		}
		if(penR != null){ penR.Dispose(); }
		if(penG != null){ penG.Dispose(); }
		if(font != null){ font.Dispose(); }
		// These fields are static, so nulling them affects every instance. A later init would then
		// throw in Array.Clear.
		if(time != null){ time = null; }
		if(freq != null){ freq = null; }
		if(eh != null){ eh = null; }
		if(ev != null){ ev = null; }
		if(pt != null){ pt = null; }
		if(pf != null){ pf = null; }
		if(rotx != null){ rotx = null; }
		if(roty != null){ roty = null; }
	}

	public void init()
	{
		double f;
		int i;

		nmax = 0;
		System.Array.Clear(time, 0, time.Length);
		System.Array.Clear(freq, 0, freq.Length);
		fmax = -1e30;
		tmax = -1e30;
		System.Array.Clear(eh, 0, eh.Length);
		System.Array.Clear(ev, 0, ev.Length);
		// The top point freq[319] is 1/(40·dt). Each lower point is 1/1.02 of the one above, so
		// index 0 is the lowest frequency.
		f = 1 / (FDTD.dt * 40);
		for(i = 319; i > -1; --i){
			freq[i].tsec = f;
			f *= 0.98039215686274509803921568627451;
		}

		return;
	}

	public void reset()
	{
		System.Array.Clear(eh, 0, eh.Length);
		System.Array.Clear(ev, 0, ev.Length);
	}

	public void ft()
	{
		int i;

		// The transform is skipped when there are no samples or tmax is exactly 0.
		if(nmax > 0 && tmax != 0){
			for(i = 0; i < Nth; ++i){
				System.Threading.Thread th;
				th = new System.Threading.Thread(func1[i].ft);
				func1[i].th = th;
				th.Start();
			}
			for(i = 0; i < Nth; ++i){
				func1[i].th.Join();
			}
		}
	}

	public void autoscale()
	{
		double x;
		int m;
		int i;

		// Picks the 320-sample window shown. If mouse_offset is 0, the window shows the latest
		// samples. For example, nmax 1000 with mouse_offset 100 gives offset 580, a window of
		// 580-899. A window starting before 0 is clamped, and mouse_offset is set to match.
		if(nmax > 320){
			if(mouse_offset == 0){
				offset = nmax - 320;
			}else{
				if(mouse_offset < 0){
					mouse_offset = 0;
				}
				m = -320 - mouse_offset;
				offset = nmax + m;
				if(offset < 0){
					offset = 0;
					mouse_offset = nmax - 320;
				}
			}
		}else{
			offset = mouse_offset = 0;
		}
		tmax = fmax = -1e30;
		// mode combines the two selectors into the same 0-14 index that paint_wave maps to Vx
		// through Hz.
		m = fem * 3;
		mode = fxyz + m;
		for(i = 0; i < Nth; ++i){
			System.Threading.Thread th;
			th = new System.Threading.Thread(func1[i].scale);
			func1[i].th = th;
			th.Start();
		}
		for(i = 0; i < Nth; ++i){
			func1[i].th.Join();
			// Each slice's maxima become valid only after its thread is joined.
			if(func1[i].tmax > tmax){ tmax = func1[i].tmax; }
			if(func1[i].fmax > fmax){ fmax = func1[i].fmax; }
		}
		tmax = r125(tmax);
		// Turns fmax into the bottom decade of a 4-decade plot range. For example, a peak of 2.3
		// gives x = -1.7, which truncates to fmax = -1, for a range of -1 to 3.
		x = fmax - 4;
		if(x >= 0){
			fmax = (int)x + 1;
		}else{
			fmax = (int)x;
		}
		// tscale is the power of ten above 40·time[0].tsec.
		tscale = r1(time[0].tsec * 40);
		fscale = r1(freq[0].tsec);
	}

	public void set_peak()
	{
		int i;

		for(i = 0; i < Nth; ++i){
			System.Threading.Thread th;
			th = new System.Threading.Thread(func2[i].peak);
			func2[i].th = th;
			th.Start();
		}
		for(i = 0; i < Nth; ++i){
			func2[i].th.Join();
		}
	}

	public void paint_wave()
	{
		System.Drawing.Graphics gr;
		double ee;
		int i, x, y;
		int j;
		int k;
		double fk;
		double vk;
		int mm;

		// Drawing needs at least 3 samples.
		if(nmax <= 2){
			return;
		}
		while(wait_w != 0){
			System.Threading.Thread.Sleep(100);
		}
		wait_w = 1;
		gr = System.Drawing.Graphics.FromImage(wave_bmp);
		gr.Clear(System.Drawing.Color.Black);
		gr.DrawLine(System.Drawing.Pens.Blue,0,60,320,60);
		gr.DrawLine(System.Drawing.Pens.Blue,0,120,320,120);
		gr.DrawLine(System.Drawing.Pens.Blue,0,180,320,180);

		ee = tscale;
		// Finds the first multiple of tscale at or after the window start, then draws red grid
		// lines every tscale/time[0].tsec columns.
		while(time[offset].tsec > ee){
			ee += tscale;
		}
		x = 0;
		while(time[offset + x].tsec < ee){
			++x;
			if(x >= 320){ break; }
		}
		x--;
		mm = (int)(tscale / time[0].tsec);
		if(tscale > 0 && x < 320){
			for(; x < 320; x += mm){
				gr.DrawLine(System.Drawing.Pens.DarkRed,x,0,x,240);
			}
		}

		fk = fscale;
		x = 0;
		while(freq[x].tsec < fk){
			++x;
			if(x >= 320){ break; }
		}
		x--;
		if(fscale > 0 && x < 320){
			// 1.02^116 ≈ 9.95, so each step of 116 columns on the frequency grid is about one
			// decade, which is why the label is multiplied by 10.
			for(y = x + 5; y < 325; x += 116, y += 116){
				gr.DrawLine(System.Drawing.Pens.DarkGreen,x,0,x,240);
				gr.DrawString(""+UNIT.f2x(fk)+"Hz",font,System.Drawing.Brushes.DarkGreen,(float)y,225);
				fk *= 10;
			}
		}

		// 240 pixels span 4 decades, so the labels start at 10^(fmax+4) and drop one decade every
		// 60 pixels.
		vk = Math.Pow(10, fmax + 4);
		for(y = 5; y < 245; y += 60){
			gr.DrawString(""+UNIT.f2x(vk),font,System.Drawing.Brushes.DarkGreen,5,(float)y);
			vk *= 0.1;
		}

		// Spectrum points above the reciprocal of the last sample time are drawn bright green, and
		// the rest dark green.
		ee = 1 / time[nmax - 1].tsec;
		for(i = 1; i < 320; ++i){
			// The time trace is centred at 120, with ±tmax reaching the edges. Coordinates are
			// clamped to ±1000 before drawing.
			x = (int)((1 - pt[i - 1] / tmax) * 120);
			y = (int)((1 - pt[i] / tmax) * 120);
			if(x < -1000){ x = -1000; }else if(x > 1000){ x = 1000; }
			if(y < -1000){ y = -1000; }else if(y > 1000){ y = 1000; }
			// Fewer than 320 samples draws only that many columns.
			if(i < nmax){ gr.DrawLine(penR,i - 1,x,i,y); }
			j = (int)((1 - (pf[i - 1] - fmax) / 4) * 240);
			k = (int)((1 - (pf[i] - fmax) / 4 ) * 240);
			if(j < -1000){ j = -1000; }else if(j > 1000){ j = 1000; }
			if(k < -1000){ k = -1000; }else if(k > 1000){ k = 1000; }
			if(freq[i].tsec > ee){ gr.DrawLine(penG,i - 1,j,i,k); }else{ gr.DrawLine(System.Drawing.Pens.DarkGreen,i - 1,j,i,k); }
		}

		mm = fem * 3;
		k = fxyz + mm;
		// An index outside 0-14 keeps the previous type and unit.
		if(k == 0){
			type = "Vx";
			unit = "V";
		}else if(k == 1){
			type = "Vy";
			unit = "V";
		}else if(k == 2){
			type = "Vz";
			unit = "V";
		}else if(k == 3){
			type = "Ix";
			unit = "A";
		}else if(k == 4){
			type = "Iy";
			unit = "A";
		}else if(k == 5){
			type = "Iz";
			unit = "A";
		}else if(k == 6){
			type = "Zx";
			unit = "ohm";
		}else if(k == 7){
			type = "Zy";
			unit = "ohm";
		}else if(k == 8){
			type = "Zz";
			unit = "ohm";
		}else if(k == 9){
			type = "Ex";
			unit = "V/m";
		}else if(k == 10){
			type = "Ey";
			unit = "V/m";
		}else if(k == 11){
			type = "Ez";
			unit = "V/m";
		}else if(k == 12){
			type = "Hx";
			unit = "A/m";
		}else if(k == 13){
			type = "Hy";
			unit = "A/m";
		}else if(k == 14){
			type = "Hz";
			unit = "A/m";
		}

		// One 60-pixel division is half of the 120-pixel amplitude, so it represents tmax·0.5.
		gr.DrawString(""+UNIT.f2x(tmax * 0.5)+unit+" /div",font,System.Drawing.Brushes.DarkRed,5,200);
		gr.DrawString(""+UNIT.f2x(tscale)+"s /div",font,System.Drawing.Brushes.DarkRed,5,210);
		gr.DrawString(""+type+" "+unit,font,System.Drawing.Brushes.DarkRed,270,3);
		gr.DrawString(""+type+" (FT)",font,System.Drawing.Brushes.DarkGreen,270,13);
		if(gr != null){ gr.Dispose(); }

		wait_w = 0;
	}

	public void paint_peakh()
	{
		System.Drawing.Graphics gr;
		int i;
		int j, k, m;
		System.Drawing.SolidBrush sb;

		while(wait_h != 0){
			System.Threading.Thread.Sleep(100);
		}
		wait_h = 1;
		gr = System.Drawing.Graphics.FromImage(peakh_bmp);
		gr.Clear(System.Drawing.Color.Black);
		int r = 0, g = 0, b = 0;
		m = 0;
		for(i = 0; i < 64; i += 2){
			for(j = 0; j < 320; j += 2){
				// eh is column-major with 32 entries per column. Each cell is a 2×2 block, and the
				// largest index is 31 + 318·16 = 5119. Zero cells stay black.
				k = (i >> 1) + (j << 4);
				if(eh[k] != 0){
					M3D.color(eh[k],ref m,ref r,ref g,ref b);
					sb = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255,r,g,b));
					brush = sb;
					gr.FillRectangle(sb,j,i,2,2);
					sb.Dispose();
				}
			}
		}
		gr.DrawString("Horizontal",font,System.Drawing.Brushes.DarkGray,5,5);
		if(gr != null){ gr.Dispose(); }

		wait_h = 0;
	}

	public void paint_peakv()
	{
		System.Drawing.Graphics gr;
		int i;
		int j, k;
		int m;
		System.Drawing.SolidBrush sb;

		while(wait_v != 0){
			System.Threading.Thread.Sleep(100);
		}
		wait_v = 1;
		gr = System.Drawing.Graphics.FromImage(peakv_bmp);
		gr.Clear(System.Drawing.Color.Black);
		int r = 0, g = 0, b = 0;
		m = 0;
		for(i = 0; i < 64; i += 2){
			for(j = 0; j < 320; j += 2){
				k = (i >> 1) + (j << 4);
				if(ev[k] != 0){
					M3D.color(ev[k],ref m,ref r,ref g,ref b);
					sb = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255,r,g,b));
					brush = sb;
					gr.FillRectangle(sb,j,i,2,2);
					sb.Dispose();
				}
			}
		}
		gr.DrawString("Vertical",font,System.Drawing.Brushes.DarkGray,5,5);
		if(gr != null){ gr.Dispose(); }

		wait_v = 0;
	}

	public void print(string file)
	{
		System.IO.StreamWriter fp;
		double c;
		int i;
		double lnx, lny, lnz;
		double vx, vy, vz;
		double ix, iy, iz;
		double zx, zy, zz;
		double ex, ey, ez;
		double hx, hy, hz;

		fp = new System.IO.StreamWriter(file);
		// An empty name leaves it out of the header line.
		if(name != ""){
			fp.WriteLine("# "+name+" : "+"DENJI"+" waveform "+"Copyright (c) 2009-2012 by Example Author");
		}else{
			fp.WriteLine("# "+"DENJI"+" waveform "+"Copyright (c) 2009-2012 by Example Author");
		}
		fp.WriteLine("# Frequency domain");
		fp.WriteLine("frequency[Hz] Vx[V] Vy[V] Vz[V] Ix[A] Iy[A] Iz[A] Zx[ohm] Zy[ohm] Zz[ohm] Ex[V/m] Ey[V/m] Ez[V/m] Hx[A/m] Hy[A/m] Hz[A/m]");

		lnx = Math.Log10(FDTD.dx);
		lny = Math.Log10(FDTD.dy);
		lnz = Math.Log10(FDTD.dz);
		for(i = 0; i < 320; ++i){
			zx = freq[i].ex + lnx - freq[i].ix;
			zy = freq[i].ey + lny - freq[i].iy;
			zz = freq[i].ez + lnz - freq[i].iz;
			if(freq[i].ix == 0){ zx = 0; }
			if(freq[i].iy == 0){ zy = 0; }
			if(freq[i].iz == 0){ zz = 0; }
			c = freq[i].tsec;
			vx = Math.Pow(10, freq[i].ex + lnx);
			vy = Math.Pow(10, freq[i].ey + lny);
			vz = Math.Pow(10, freq[i].ez + lnz);
			ix = Math.Pow(10, freq[i].ix);
			iy = Math.Pow(10, freq[i].iy);
			iz = Math.Pow(10, freq[i].iz);
			zx = Math.Pow(10, zx);
			zy = Math.Pow(10, zy);
			zz = Math.Pow(10, zz);
			ex = Math.Pow(10, freq[i].ex);
			ey = Math.Pow(10, freq[i].ey);
			ez = Math.Pow(10, freq[i].ez);
			hx = Math.Pow(10, freq[i].hx);
			hy = Math.Pow(10, freq[i].hy);
			hz = Math.Pow(10, freq[i].hz);
			fp.WriteLine(""+c.ToString("e3")+" "+vx.ToString("e3")+" "+vy.ToString("e3")+" "+vz.ToString("e3")+" "+ix.ToString("e3")+" "+iy.ToString("e3")+" "+iz.ToString("e3")+" "+zx.ToString("e3")+" "+zy.ToString("e3")+" "+zz.ToString("e3")+" "+ex.ToString("e3")+" "+ey.ToString("e3")+" "+ez.ToString("e3")+" "+hx.ToString("e3")+" "+hy.ToString("e3")+" "+hz.ToString("e3"));
		}

		fp.WriteLine("# Time domain");
		fp.WriteLine("time[sec] Vx[V] Vy[V] Vz[V] Ix[A] Iy[A] Iz[A] Zx[ohm] Zy[ohm] Zz[ohm] Ex[V/m] Ey[V/m] Ez[V/m] Hx[A/m] Hy[A/m] Hz[A/m]");
		for(i = 0; i < nmax; ++i){
			// Time values are linear. Z is E·dx/I, forced to 0 where the current is 0, and V is
			// -(E·dx).
			zx = time[i].ex * FDTD.dx / time[i].ix;
			zy = time[i].ey * FDTD.dy / time[i].iy;
			zz = time[i].ez * FDTD.dz / time[i].iz;
			if(time[i].ix == 0){ zx = 0; }
			if(time[i].iy == 0){ zy = 0; }
			if(time[i].iz == 0){ zz = 0; }
			c = time[i].tsec;
			vx = -(time[i].ex * FDTD.dx);
			vy = -(time[i].ey * FDTD.dy);
			vz = -(time[i].ez * FDTD.dz);
			ix = time[i].ix;
			iy = time[i].iy;
			iz = time[i].iz;
			ex = time[i].ex;
			ey = time[i].ey;
			ez = time[i].ez;
			hx = time[i].hx;
			hy = time[i].hy;
			hz = time[i].hz;
			fp.WriteLine(""+c.ToString("e3")+" "+vx.ToString("e3")+" "+vy.ToString("e3")+" "+vz.ToString("e3")+" "+ix.ToString("e3")+" "+iy.ToString("e3")+" "+iz.ToString("e3")+" "+zx.ToString("e3")+" "+zy.ToString("e3")+" "+zz.ToString("e3")+" "+ex.ToString("e3")+" "+ey.ToString("e3")+" "+ez.ToString("e3")+" "+hx.ToString("e3")+" "+hy.ToString("e3")+" "+hz.ToString("e3"));
		}

		fp.Close();
	}

	/// <summary>
	/// Hit-tests the columns x-1 to x+1. Within each column the spectrum curve is checked before
	/// the time curve, and a match within 2 pixels returns its coordinates. If nothing matches, the
	/// result is "".
	/// </summary>
	public string peak(int x, int y)
	{
		int i;
		int j;
		int k, kk;

		y -= yoff;
		for(k = -1, i = x - 1; k <= 1; ++k, ++i){
			if(i < 0 || i >= 320){ continue; }
			j = (int)((1 - (pf[i] - fmax) / 4 ) * 240);
			if(Math.Abs(y - j) < 2){
				return(""+"("+UNIT.f2x(freq[i].tsec)+"Hz,"+UNIT.f2x(Math.Pow(10, pf[i]))+unit+")");
			}
			kk = (int)((1 - pt[i] / tmax) * 120);
			if(Math.Abs(y - kk) < 2){
				return(""+"("+UNIT.f2x(time[offset+i].tsec)+"sec,"+UNIT.f2x(pt[i])+unit+")");
			}
		}
		return("");
	}

	public void set_wave(FIELD now)
	{
		// Samples past 25000 are dropped.
		if(nmax < 25000){
			ref FIELD t = ref time[nmax++];
			t = now;
		}
	}

	public double now()
	{
		return(time[nmax - 1].tsec);
	}

	public System.Drawing.Bitmap wave()
	{
		while(wait_w != 0){
			System.Threading.Thread.Sleep(100);
		}
		// Returns the shared bitmap itself, once any paint in progress has finished.
		return(wave_bmp);
	}

	public System.Drawing.Bitmap peakh()
	{
		while(wait_h != 0){
			System.Threading.Thread.Sleep(100);
		}
		return(peakh_bmp);
	}

	public System.Drawing.Bitmap peakv()
	{
		while(wait_v != 0){
			System.Threading.Thread.Sleep(100);
		}
		return(peakv_bmp);
	}

	protected virtual void Dispose(bool disposing)
	{
		if(disposing){
				release();
		}
	}
	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}
}
