/*
 * Runs one thread's share of a finite-difference time-domain step on an 80×80×80 cell grid,
 * against the static arrays in FDTD. Each method loops over its own index range and unpacks a
 * compact cell index into three coordinates. It then repacks them into an 81-stride layout, with H
 * arrays shifted one step along every axis. init reads ep, mu and sg and fills the coefficient
 * arrays that Hfield, Efield and src_cpu use each step. Hfield writes only H from E, and Efield
 * writes only E from H, so disjoint ranges of the same method can run at once.
 */
using System.Threading;

class FDTD_func {
  public Thread th;
  /// <summary>
  /// start1/stop1 bound the compact 80^3 cell index, start2/stop2 the range init_clear zeroes, and
  /// start3/stop3 the slice of FDTD.src that src_cpu drives.
  /// </summary>
  public int start1, stop1, start2, stop2, start3, stop3;

  public void init_mat()
  {
    int kxyz;

    for (kxyz=start1; kxyz < stop1; kxyz++) {
      // Material arrays use the compact 80-stride index, unlike the field and coefficient arrays.
      FDTD.ep[kxyz] = UNIT.EP0; // void 級となる 
      FDTD.mu[kxyz] = UNIT.MU0;
      FDTD.sg[kxyz] = UNIT.SG0;
    }
  }

  public void init_clear() 
  {
    int kxyz;

    // These arrays are addressed elsewhere in this class with 81-stride indices, hence a separate
    // range; this must not run after init or the coefficients it computed are wiped.
    for (kxyz=start2; kxyz < stop2; kxyz++) {
      FDTD.ebz[kxyz] = 0;   
      FDTD.eby[kxyz] = 0;   
      FDTD.ebx[kxyz] = 0;   
      FDTD.ea[kxyz] = 0;   
      FDTD.tuz[kxyz] = 0;   
      FDTD.tuy[kxyz] = 0;   
      FDTD.tux[kxyz] = 0;   
      FDTD.hz[kxyz] = 0;
      FDTD.hy[kxyz] = 0;
      FDTD.hx[kxyz] = 0;
      FDTD.ez[kxyz] = 0;
      FDTD.ey[kxyz] = 0;
      FDTD.ex[kxyz] = 0;
    }
  }

  public void init()
  {
    int kxyz, nxyz, hxyz, i, j, k;
    double dt;
    double eps, sigma, micro, dec, hdec;

    for (kxyz=start1; kxyz < stop1; kxyz++) {
      // k varies slowest and i fastest; e.g. 13045 gives k=2, j=3, i=5, then nxyz = 5 +
      // (2*81+3)*81 = 13370 and hxyz = 13370 + 6643 = 20013.
      k = kxyz/(80*80);
      j = kxyz/80%80;
      i = kxyz - kxyz/80*80;
      nxyz = i + (k*81+j)*81;
      // 6643 = 81*81+81+1 shifts H one step on each axis; the largest hxyz is 531440, the last
      // entry of an 81^3 array.
      hxyz = nxyz + 81*81 + 81 + 1;

      sigma = FDTD.sg[kxyz];
      dt = FDTD.dt;
      // With eps' = ep + dt*sg/2, ea = 1 - dt*sg/eps' equals (ep - dt*sg/2)/(ep + dt*sg/2); for sg
      // = 0, ea is 1 and ebx is dt/(ep*dx).
      dec = (dt*sigma);
      eps = FDTD.ep[kxyz] + dec*0.5;
      hdec = dt/eps;
      micro = dt/FDTD.mu[kxyz];
      
      FDTD.ea[nxyz]  = 1 - dec/eps;
      FDTD.ebx[nxyz] = hdec/FDTD.dx;
      FDTD.eby[nxyz] = hdec/FDTD.dy;
      FDTD.ebz[nxyz] = hdec/FDTD.dz;

      FDTD.tux[hxyz] = micro/FDTD.dx;
      FDTD.tuy[hxyz] = micro/FDTD.dy;
      FDTD.tuz[hxyz] = micro/FDTD.dz;
    }
  }

  public void Hfield()
  {
    int kx,ky,kz,kxyz,k1;
    int kkxyz;

    for (kkxyz = start1; kkxyz < stop1; kkxyz++) {

      kz = kkxyz/(80*80);
      ky = kkxyz/80%80;
      kx = kkxyz - kkxyz/80*80;

      kxyz = kx + (kz*81+ky)*81;
      k1 = kxyz + 81*81 + 81 + 1;

      // Each H component adds E differences between this cell and the next one along the stride-1,
      // stride-81 or stride-6561 index, scaled by tu coefficients; these forward reads reach index
      // 80 on that axis.
      FDTD.hx[k1] = FDTD.hx[k1]+
        (( FDTD.ey[kx+1 + (kz*81+ky)*81] - FDTD.ey[kxyz] )*FDTD.tuz[k1]
       - ( FDTD.ez[kx + (kz*81+(ky+1))*81] - FDTD.ez[kxyz] )*FDTD.tuy[k1]);
      FDTD.hy[k1] = FDTD.hy[k1]+
        (( FDTD.ez[kx + ((kz+1)*81+ky)*81] - FDTD.ez[kxyz] )*FDTD.tux[k1]
       - ( FDTD.ex[kx+1 + (kz*81+ky)*81] - FDTD.ex[kxyz] )*FDTD.tuz[k1]);
      FDTD.hz[k1] = FDTD.hz[k1]+
        (( FDTD.ex[kx + (kz*81+(ky+1))*81] - FDTD.ex[kxyz] )*FDTD.tuy[k1]
       - ( FDTD.ey[kx + ((kz+1)*81+ky)*81] - FDTD.ey[kxyz] )*FDTD.tux[k1] );
    }
  }

  public void Efield()
  {
    int kx,ky,kz,kxyz,kxyz81;
    int kxyz_kx_m,kxyz_ky_m,kxyz_kz_m;
	int kkxyz;

    for (kkxyz = start1; kkxyz < stop1; kkxyz++) {

      kz = kkxyz/(80*80);
      ky = kkxyz/80%80;
      kx = kkxyz - kkxyz/80*80;

      kxyz = kx + (kz*81+ky)*81;
      kxyz81 = kxyz + 81*81 + 81 + 1;

      // These step back one along stride 81, stride 1 and stride 6561 respectively; adding 6643
      // keeps them non-negative at a zero coordinate, e.g. kx=ky=kz=0 reads H at 6562, 6642 and
      // 82.
      kxyz_kx_m = (kz*81+(ky-1))*81+kx;
      kxyz_ky_m = (kz*81+ky)*81+(kx-1);
      kxyz_kz_m = ((kz-1)*81+ky)*81+kx;

      // ea and eb come from init, or from src_cpu at AD source cells.
      FDTD.ex[kxyz] = FDTD.ex[kxyz]*FDTD.ea[kxyz]
	+ (FDTD.hz[kxyz81] - FDTD.hz[kxyz_kx_m + 81*81 + 81 + 1])*FDTD.eby[kxyz]
           - (FDTD.hy[kxyz81] - FDTD.hy[kxyz_ky_m + 81*81 + 81 + 1])*FDTD.ebz[kxyz];
      FDTD.ey[kxyz] = FDTD.ey[kxyz]*FDTD.ea[kxyz]
	+ (FDTD.hx[kxyz81] - FDTD.hx[kxyz_ky_m + 81*81 + 81 + 1])*FDTD.ebz[kxyz]
           - (FDTD.hz[kxyz81] - FDTD.hz[kxyz_kz_m + 81*81 + 81 + 1])*FDTD.ebx[kxyz];
      FDTD.ez[kxyz] = FDTD.ez[kxyz]*FDTD.ea[kxyz]
	+ (FDTD.hy[kxyz81] - FDTD.hy[kxyz_kz_m + 81*81 + 81 + 1])*FDTD.ebx[kxyz]
           - (FDTD.hx[kxyz81] - FDTD.hx[kxyz_kx_m + 81*81 + 81 + 1])*FDTD.eby[kxyz];
    }
  }

  public void src_cpu() {
    double dx = FDTD.dx;
    double dy = FDTD.dy;
    double dz = FDTD.dz;
    double dt = FDTD.dt;

    for (int i = start3; i < stop3; i++) {
      SOURCE s = FDTD.src[i];
      int type = s.type;

      if (type == (int)SOURCE.SRCTYPE.AD) {
	// AD sources rebuild this cell's E coefficients each step from the time-varying conductivity
	// returned by Switch, using free-space EP0 rather than the cell's own ep.
	double dec = s.Switch(FDTD.tsec, dt)*dt;
	double eps = UNIT.EP0 + dec*0.5;
	double hdec = dt/eps;

	FDTD.ea[s.nxyz]  = 1 - dec/eps;
	FDTD.ebx[s.nxyz] = hdec/dx;
	FDTD.eby[s.nxyz] = hdec/dy;
	FDTD.ebz[s.nxyz] = hdec/dz;

      } else {
	int dir = s.dir;

	// dir 0 drives ex, 1 drives ey and any other value ez; CW, GAUSS and PULS subtract the source
	// value, while any other type overwrites the field with -volt/d, e.g. volt 1 and dx 0.001 give
	// ex = -1000.
	if (dir == 0) {    
	  if (type == (int)SOURCE.SRCTYPE.CW) {
	    FDTD.ex[s.nxyz] -= s.Cw(FDTD.tsec, dx);
	  } else if (type == (int)SOURCE.SRCTYPE.GAUSS) {
	    FDTD.ex[s.nxyz] -= s.Gauss(FDTD.tsec, dx, dt);
	  } else if (type == (int)SOURCE.SRCTYPE.PULS) {
	    FDTD.ex[s.nxyz] -= s.Pulse(FDTD.tsec, dx, dt);
	  } else {
	    FDTD.ex[s.nxyz] = -s.volt/dx;
	  }
	} else if (dir == 1) {
	  if (type == (int)SOURCE.SRCTYPE.CW) {
	    FDTD.ey[s.nxyz] -= s.Cw(FDTD.tsec, dy);
	  } else if (type == (int)SOURCE.SRCTYPE.GAUSS) {
	    FDTD.ey[s.nxyz] -= s.Gauss(FDTD.tsec, dy, dt);
	  } else if (type == (int)SOURCE.SRCTYPE.PULS) {
	    FDTD.ey[s.nxyz] -= s.Pulse(FDTD.tsec, dy, dt);
	  } else {
	    FDTD.ey[s.nxyz] = -s.volt/dy;
	  }
	} else {
	  if (type == (int)SOURCE.SRCTYPE.CW) {
	    FDTD.ez[s.nxyz] -= s.Cw(FDTD.tsec, dz);
	  } else if (type == (int)SOURCE.SRCTYPE.GAUSS) {
	    FDTD.ez[s.nxyz] -= s.Gauss(FDTD.tsec, dz, dt);
	  } else if (type == (int)SOURCE.SRCTYPE.PULS) {
	    FDTD.ez[s.nxyz] -= s.Pulse(FDTD.tsec, dz, dt);
	  } else {
	    FDTD.ez[s.nxyz] = -s.volt/dz;
	  }
	}
      }
    }
  }
}
