/*
 * Applies a first-order Mur absorbing boundary to the six faces of the grid held in FDTD. MUR
 * allocates static coefficient and history arrays and splits the 6400 points of a face and the
 * 512000 cells into one contiguous range per processor. Each call to init, Hmur or Emur starts one
 * MUR_func thread per range and joins them all before returning. init must run before the first
 * Hmur or Emur. Each boundary value is extrapolated from the previous boundary value and the point
 * one step inward, and the history arrays carry both to the next step.
 */
using System;
using System.Threading;

class MUR_func {
  public Thread th;
  /// <summary>
  /// start1/stop1 split the 6400 points of one face, and start2/stop2 split the 512000 grid cells.
  /// </summary>
  public int start1, stop1, start2, stop2;

  public void init()
  {
    int nx;

    // Per face and tangential component there are four histories: suffixes 0 and 1 hold the
    // previous boundary and inward values on the low face, n and m the same on the high face; all
    // start at zero.
    for (nx = start1; nx < stop1; nx++) {
      MUR.hxjn[nx] = 0;
      MUR.hxj0[nx] = 0;
      MUR.hxjm[nx] = 0;
      MUR.hxj1[nx] = 0;

      MUR.hzjn[nx] = 0;
      MUR.hzj0[nx] = 0;
      MUR.hzjm[nx] = 0;
      MUR.hzj1[nx] = 0;

      MUR.hzin[nx] = 0;
      MUR.hzi0[nx] = 0;
      MUR.hzim[nx] = 0;
      MUR.hzi1[nx] = 0;

      MUR.hyin[nx] = 0;
      MUR.hyi0[nx] = 0;
      MUR.hyim[nx] = 0;
      MUR.hyi1[nx] = 0;

      MUR.hykn[nx] = 0;
      MUR.hyk0[nx] = 0;
      MUR.hykm[nx] = 0;
      MUR.hyk1[nx] = 0;

      MUR.hxkn[nx] = 0;
      MUR.hxk0[nx] = 0;
      MUR.hxkm[nx] = 0;
      MUR.hxk1[nx] = 0;

      MUR.exjn[nx] = 0;
      MUR.exj0[nx] = 0;
      MUR.exjm[nx] = 0;
      MUR.exj1[nx] = 0;

      MUR.ezjn[nx] = 0;
      MUR.ezj0[nx] = 0;
      MUR.ezjm[nx] = 0;
      MUR.ezj1[nx] = 0;

      MUR.ezin[nx] = 0;
      MUR.ezi0[nx] = 0;
      MUR.ezim[nx] = 0;
      MUR.ezi1[nx] = 0;

      MUR.eyin[nx] = 0;
      MUR.eyi0[nx] = 0;
      MUR.eyim[nx] = 0;
      MUR.eyi1[nx] = 0;

      MUR.eykn[nx] = 0;
      MUR.eyk0[nx] = 0;
      MUR.eykm[nx] = 0;
      MUR.eyk1[nx] = 0;

      MUR.exkn[nx] = 0;
      MUR.exk0[nx] = 0;
      MUR.exkm[nx] = 0;
      MUR.exk1[nx] = 0;
    }
  }

  public void init_c0() {
    int kxyz, j, k;
    double dt, ratio;

    for (kxyz = start2; kxyz < stop2; kxyz++) {
      k = kxyz/(80*80);
      // Repacks into the 81-stride layout: e.g. 13045 gives k=2, (13045/80)%80 = 3 and i = 5, so j
      // = (2*81+3)*81 + 5 = 13370.
      j = (k*81 + (kxyz/80)%80)*81 - (kxyz/80)*80 + kxyz;

      // This dt is the distance a wave moves in one step, FDTD.dt/sqrt(ep*mu); each coefficient is
      // (dt-d)/(dt+d), so dt = d/2 gives -1/3 and dt = d gives 0.
      dt = FDTD.dt/Math.Sqrt(FDTD.ep[kxyz]*FDTD.mu[kxyz]);

      ratio = (dt - FDTD.dx)/(FDTD.dx + dt); MUR.c0x[j] = ratio;
      ratio = (dt - FDTD.dy)/(FDTD.dy + dt); MUR.c0y[j] = ratio;
      ratio = (dt - FDTD.dz)/(FDTD.dz + dt); MUR.c0z[j] = ratio;
    }
  }

  public void Hmur() {
    int kx, ky, k, kxyz, kxy, kxyz2, k1, j;
    double ratio;

    for (k = start1; k < stop1; k++) {
      // Point k yields two coordinates; kxyz = kx*81 + ky*6561 fixes the stride-1 index at 0, kxy
      // fixes the stride-6561 index at 0, and kxyz2 below fixes the stride-81 index at 0.
      ky = k/80; 
      kx = k - ky*80;
      kxy = kx + ky*81;
      kxyz = kxy*81; 

      // H is stored shifted by 6643, so j is stride-1 index 0 in that layout and k1 the next one
      // inward, while the coefficient is read at the unshifted index.
      j = kxyz + 6643; k1 = kxyz + 6644; // z を +1 
      ratio = MUR.c0z[kxyz];

      // New boundary = previous inward value + ratio*(current inward - previous boundary); the
      // chained assignment writes both FDTD and hxk0, and hxk1 is overwritten only after being
      // read.
      FDTD.hx[j] = MUR.hxk0[k] = MUR.hxk1[k] + ratio*(FDTD.hx[k1] - MUR.hxk0[k]);
      MUR.hxk1[k] = FDTD.hx[k1];
      FDTD.hy[j] = MUR.hyk0[k] = MUR.hyk1[k] + ratio*(FDTD.hy[k1] - MUR.hyk0[k]);
      MUR.hyk1[k] = FDTD.hy[k1];

      // High face on the stride-1 index: boundary 79, inward 78, using the n/m histories.
      j = kxyz + 6643 + 79; k1 = kxyz + 6643 + 78; ratio = MUR.c0z[kxyz + 79];

      FDTD.hx[j] = MUR.hxkn[k] = MUR.hxkm[k] + ratio*(FDTD.hx[k1] - MUR.hxkn[k]);
      MUR.hxkm[k] = FDTD.hx[k1];
      FDTD.hy[j] = MUR.hykn[k] = MUR.hykm[k] + ratio*(FDTD.hy[k1] - MUR.hykn[k]);
      MUR.hykm[k] = FDTD.hy[k1];

      // Faces across the stride-6561 index, stepping inward by 81*81.
      j = kxy + 6643; k1 = kxy + 6643 + 81*81; ratio = MUR.c0x[kxy]; 

      FDTD.hy[j] = MUR.hyi0[k] = MUR.hyi1[k] + ratio*(FDTD.hy[k1] - MUR.hyi0[k]);
      MUR.hyi1[k] = FDTD.hy[k1];
      FDTD.hz[j] = MUR.hzi0[k] = MUR.hzi1[k] + ratio*(FDTD.hz[k1] - MUR.hzi0[k]);
      MUR.hzi1[k] = FDTD.hz[k1];

      j = kxy + 6643 + 79*81*81; k1 = kxy + 6643 + 78*81*81; ratio = MUR.c0x[kxy + 79*81*81];

      FDTD.hy[j] = MUR.hyin[k] = MUR.hyim[k] + ratio*(FDTD.hy[k1] - MUR.hyin[k]);
      MUR.hyim[k] = FDTD.hy[k1];
      FDTD.hz[j] = MUR.hzin[k] = MUR.hzim[k] + ratio*(FDTD.hz[k1] - MUR.hzin[k]);
      MUR.hzim[k] = FDTD.hz[k1];

      // kxyz2 = ky + kx*6561 places the point on the faces across the stride-81 index, stepping
      // inward by 81.
      kxyz2 = ky + kx*81*81;

      j = kxyz2 + 6643; k1 = kxyz2 + 6643 + 81; ratio = MUR.c0y[kxyz2];

      FDTD.hz[j] = MUR.hzj0[k] = MUR.hzj1[k] + ratio*(FDTD.hz[k1] - MUR.hzj0[k]);
      MUR.hzj1[k] = FDTD.hz[k1];
      FDTD.hx[j] = MUR.hxj0[k] = MUR.hxj1[k] + ratio*(FDTD.hx[k1] - MUR.hxj0[k]);
      MUR.hxj1[k] = FDTD.hx[k1];

      j = kxyz2 + 6643 + 79*81; k1 = kxyz2 + 6643 + 78*81; ratio = MUR.c0y[kxyz2 + 79*81];

      FDTD.hz[j] = MUR.hzjn[k] = MUR.hzjm[k] + ratio*(FDTD.hz[k1] - MUR.hzjn[k]);
      MUR.hzjm[k] = FDTD.hz[k1];
      FDTD.hx[j] = MUR.hxjn[k] = MUR.hxjm[k] + ratio*(FDTD.hx[k1] - MUR.hxjn[k]);
      MUR.hxjm[k] = FDTD.hx[k1];
    }
  }

  public void Emur() {
    int ky, kx, k, kxy, kxyz, j;
    int k1;
    double ratio;

    for (k = start1; k < stop1; k++) {
      ky = k/80; kx = k - ky*80; kxy = kx + ky*81; kxyz = kxy*81;

      // The same six faces for E, which has no offset, so boundaries sit at index 0 and 79 and the
      // inward points at 1 and 78.
      k1 = kxyz + 1; ratio = MUR.c0z[kxyz];
      FDTD.ex[kxyz] = MUR.exk0[k] = MUR.exk1[k] + ratio*(FDTD.ex[k1] - MUR.exk0[k]);
      MUR.exk1[k] = FDTD.ex[k1];
      FDTD.ey[kxyz] = MUR.eyk0[k] = MUR.eyk1[k] + ratio*(FDTD.ey[k1] - MUR.eyk0[k]);
      MUR.eyk1[k] = FDTD.ey[k1];

      j = kxyz + 79; k1 = kxyz + 78; ratio = MUR.c0z[j];
      FDTD.ex[j] = MUR.exkn[k] = MUR.exkm[k] + ratio*(FDTD.ex[k1] - MUR.exkn[k]);
      MUR.exkm[k] = FDTD.ex[k1];
      FDTD.ey[j] = MUR.eykn[k] = MUR.eykm[k] + ratio*(FDTD.ey[k1] - MUR.eykn[k]);
      MUR.eykm[k] = FDTD.ey[k1];

      j = kxy; k1 = kxy + 81*81; ratio = MUR.c0x[j];
      FDTD.ey[j] = MUR.eyi0[k] = MUR.eyi1[k] + ratio*(FDTD.ey[k1] - MUR.eyi0[k]);
      MUR.eyi1[k] = FDTD.ey[k1];
      FDTD.ez[j] = MUR.ezi0[k] = MUR.ezi1[k] + ratio*(FDTD.ez[k1] - MUR.ezi0[k]);
      MUR.ezi1[k] = FDTD.ez[k1];

      j = kxy + 79*81*81; k1 = kxy + 78*81*81; ratio = MUR.c0x[j];
      FDTD.ey[j] = MUR.eyin[k] = MUR.eyim[k] + ratio*(FDTD.ey[k1] - MUR.eyin[k]);
      MUR.eyim[k] = FDTD.ey[k1];
      FDTD.ez[j] = MUR.ezin[k] = MUR.ezim[k] + ratio*(FDTD.ez[k1] - MUR.ezin[k]);
      MUR.ezim[k] = FDTD.ez[k1];

      j = ky + kx*81*81; k1 = j + 81; ratio = MUR.c0y[j];
      FDTD.ez[j] = MUR.ezj0[k] = MUR.ezj1[k] + ratio*(FDTD.ez[k1] - MUR.ezj0[k]);
      MUR.ezj1[k] = FDTD.ez[k1];
      FDTD.ex[j] = MUR.exj0[k] = MUR.exj1[k] + ratio*(FDTD.ex[k1] - MUR.exj0[k]);
      MUR.exj1[k] = FDTD.ex[k1];

      j = ky + kx*81*81 + 79*81; k1 = ky + kx*81*81 + 78*81; ratio = MUR.c0y[j];
      FDTD.ez[j] = MUR.ezjn[k] = MUR.ezjm[k] + ratio*(FDTD.ez[k1] - MUR.ezjn[k]);
      MUR.ezjm[k] = FDTD.ez[k1];
      FDTD.ex[j] = MUR.exjn[k] = MUR.exjm[k] + ratio*(FDTD.ex[k1] - MUR.exjn[k]);
      MUR.exjm[k] = FDTD.ex[k1];
    }
  }
}

/// <summary>
/// All arrays are static, so constructing another instance replaces them for every instance.
/// </summary>
public class MUR : IDisposable {
  private int Nth;
  private MUR_func[] func;

  /// <summary>
  /// c0x/c0y/c0z span the 81^3 layout; every history array holds one value per face point, 6400
  /// each.
  /// </summary>
  public static double[] c0x;
  public static double[] c0y;
  public static double[] c0z;
  public static double[] hxk0;
  public static double[] hxk1;
  public static double[] hxkm;
  public static double[] hxkn;
  public static double[] hyk0;
  public static double[] hyk1;
  public static double[] hykm;
  public static double[] hykn;
  public static double[] hyi0;
  public static double[] hyi1;
  public static double[] hyim;
  public static double[] hyin;
  public static double[] hzi0;
  public static double[] hzi1;
  public static double[] hzim;
  public static double[] hzin;
  public static double[] hzj0;
  public static double[] hzj1;
  public static double[] hzjm;
  public static double[] hzjn;
  public static double[] hxj0;
  public static double[] hxj1;
  public static double[] hxjm;
  public static double[] hxjn;
  public static double[] exk0;
  public static double[] exk1;
  public static double[] exkm;
  public static double[] exkn;
  public static double[] eyk0;
  public static double[] eyk1;
  public static double[] eykm;
  public static double[] eykn;
  public static double[] eyi0;
  public static double[] eyi1;
  public static double[] eyim;
  public static double[] eyin;
  public static double[] ezi0;
  public static double[] ezi1;
  public static double[] ezim;
  public static double[] ezin;
  public static double[] ezj0;
  public static double[] ezj1;
  public static double[] ezjm;
  public static double[] ezjn;
  public static double[] exj0;
  public static double[] exj1;
  public static double[] exjm;
  public static double[] exjn;

  public MUR() 
  {
    int k;

    // Integer division makes the ranges contiguous and gap-free, e.g. 3 processors split 6400 into
    // 0-2133, 2133-4266 and 4266-6400.
    Nth = Environment.ProcessorCount;
    func = new MUR_func[Nth];
    
    for (k = 0; k < Nth; k++) {
      func[k] = new MUR_func();

      func[k].start1 = 80*80*k/Nth;
      func[k].stop1 = 80*80*(k+1)/Nth;
      func[k].start2 = 80*80*80*k/Nth;
      func[k].stop2 = 80*80*80*(k+1)/Nth;
    }

    c0x = new double[81*81*81];
    c0y = new double[81*81*81];
    c0z = new double[81*81*81];
    hxk0 = new double[80*80];
    hxk1 = new double[80*80];
    hxkm = new double[80*80];
    hxkn = new double[80*80];
    hyk0 = new double[80*80];
    hyk1 = new double[80*80];
    hykm = new double[80*80];
    hykn = new double[80*80];
    hyi0 = new double[80*80];
    hyi1 = new double[80*80];
    hyim = new double[80*80];
    hyin = new double[80*80];
    hzi0 = new double[80*80];
    hzi1 = new double[80*80];
    hzim = new double[80*80];
    hzin = new double[80*80];
    hzj0 = new double[80*80];
    hzj1 = new double[80*80];
    hzjm = new double[80*80];
    hzjn = new double[80*80];
    hxj0 = new double[80*80];
    hxj1 = new double[80*80];
    hxjm = new double[80*80];
    hxjn = new double[80*80];
    exk0 = new double[80*80];
    exk1 = new double[80*80];
    exkm = new double[80*80];
    exkn = new double[80*80];
    eyk0 = new double[80*80];
    eyk1 = new double[80*80];
    eykm = new double[80*80];
    eykn = new double[80*80];
    eyi0 = new double[80*80];
    eyi1 = new double[80*80];
    eyim = new double[80*80];
    eyin = new double[80*80];
    ezi0 = new double[80*80];
    ezi1 = new double[80*80];
    ezim = new double[80*80];
    ezin = new double[80*80];
    ezj0 = new double[80*80];
    ezj1 = new double[80*80];
    ezjm = new double[80*80];
    ezjn = new double[80*80];
    exj0 = new double[80*80];
    exj1 = new double[80*80];
    exjm = new double[80*80];
    exjn = new double[80*80];
  }

  private void release() {
    // Since these are static, init, Hmur or Emur on any instance throws after this until a new MUR
    // is constructed.
    if (c0x != null) c0x = null;
    if (c0y != null) c0y = null;
    if (c0z != null) c0z = null;
  }

  public void init() {

    // Clearing first leaves the entries init_c0 never writes, those with index 80 on an axis, at
    // zero.
    Array.Clear(c0x, 0, c0x.Length);
    Array.Clear(c0y, 0, c0y.Length);
    Array.Clear(c0z, 0, c0z.Length);

    int i, j;

    for (i = 0; i < Nth; i++) {
      func[i].th = new Thread(new ThreadStart(func[i].init_c0));
      func[i].th.Start();
    }
    // Each phase is joined before the next starts, so init returns only once all coefficients and
    // histories are set.
    for (i = 0; i < Nth; i++) func[i].th.Join();

    for (j = 0; j < Nth; j++) {
      func[j].th = new Thread(new ThreadStart(func[j].init));
      func[j].th.Start();
    }
    for (j = 0; j < Nth; j++) func[j].th.Join();
  }

  public void Hmur() {
    int i;

    for (i = 0; i < Nth; i++) {
      // A new thread is made per range on every call; the joins keep the caller from continuing
      // until every boundary point is updated.
      func[i].th = new Thread(new ThreadStart(func[i].Hmur));
      func[i].th.Start();
    }
    for (i = 0; i < Nth; i++) {
      func[i].th.Join();
    }
  }

  public void Emur() {
    int i;

    for (i = 0; i < Nth; i++) {
      func[i].th = new Thread(new ThreadStart(func[i].Emur));
      func[i].th.Start();
    }
    for (i = 0; i < Nth; i++) func[i].th.Join();
  }

  protected virtual void Dispose(bool disposing) {
    if (disposing) {
      release();
    }
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
