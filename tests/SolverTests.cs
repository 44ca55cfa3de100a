using System;
using Xunit;

public class SolverTests
{
	// E at a cell of the 81³ grid, 8 cells of padding around the 64³ model
	static int cell(int x, int y, int z) { return (x * 81 + y) * 81 + z; }

	[Fact]
	public void A_source_drives_the_field_at_its_cell_once_a_step()
	{
		using (FDTD fdtd = new FDTD())
		{
			FDTD.src = new SOURCE[1];
			FDTD.src[0].set(1, 40, 40, 40, 3e9, 20);
			fdtd.init();
			fdtd.exec();
			fdtd.exec();
			// each source is applied once, whatever the number of threads
			Assert.Equal(-FDTD.src[0].Cw(FDTD.dt, FDTD.dy), FDTD.ey[cell(40, 40, 40)], 9);
			for (int n = 0; n < 20; n++) fdtd.exec();
			Assert.NotEqual(0.0, FDTD.ey[cell(40, 40, 40)]);
			Assert.NotEqual(0.0, FDTD.Esqrabs(cell(40, 40, 44)));
			// 30 cells away the field is still exactly zero after 22 steps.
			Assert.Equal(0.0, FDTD.Esqrabs(cell(40, 40, 70)));// the wave has not come so far
		}
	}

	// E² in the model 30 cells or more from (40, 40, 40): the static field that a Gauss source leaves is weak there
	static double energy()
	{
		double e = 0;
		for (int x = 8; x < 72; x++)
			for (int y = 8; y < 72; y++)
				for (int z = 8; z < 72; z++)
				{
					double v = FDTD.Esqrabs(cell(x, y, z));
					if ((x - 40) * (x - 40) + (y - 40) * (y - 40) + (z - 40) * (z - 40) >= 900) e += v * v;
				}
		return e;
	}

	[Fact]
	public void Mur_boundary_absorbs_a_gauss_pulse()
	{
		using (FDTD fdtd = new FDTD())
		{
			FDTD.src = new SOURCE[1];
			FDTD.src[0].set(2, 40, 40, 40, 0, 1);
			FDTD.src[0].type = (int)SOURCE.SRCTYPE.GAUSS;
			fdtd.init();
			for (int n = 0; n < 80; n++) fdtd.exec();
			double during = energy();
			for (int n = 0; n < 120; n++) fdtd.exec();
			double after = energy();
			// Within the central region, energy must fall below 5% of its value during the pulse.
			Assert.True(after < during * 0.05, "" + after / during);
		}
	}

	[Fact]
	public void Source_waveforms()
	{
		double dt = 1e-12, dxz = 1e-3;
		SOURCE s = new SOURCE();
		s.set(0, 0, 0, 0, 1e9, 2);

		// CW: sin(2 pi f t) * 2V / d
		Assert.Equal(4000, s.Cw(0.25e-9, dxz), 6);
		Assert.Equal(-4000, s.Cw(1.75e-9, dxz), 6);

		// Gauss: its peak 2V / d at 0.646 / (0.02 / dt), no frequency needed
		double t0 = 0.646 / (0.02 / dt);
		Assert.Equal(4000, s.Gauss(t0, dxz, dt), 6);
		Assert.True(s.Gauss(t0 * 3, dxz, dt) < 1e-6);

		// Pulse: 1000 steps a period: rises over 20 steps, high to the half, falls, low
		Assert.Equal(0.995 * 4000, s.Pulse(300 * dt, dxz, dt), 6);
		Assert.Equal(0.005 * 4000, s.Pulse(800 * dt, dxz, dt), 6);
		Assert.Equal(0.995 * 4000, s.Pulse(1300 * dt, dxz, dt), 6);
		s.volt = -2;// the negative pole: 0.01 V first, then the inverted wave times volt
		Assert.Equal(0.02 / dxz, s.Pulse(5 * dt, dxz, dt), 6);
		Assert.Equal(0.995 * 4000, s.Pulse(800 * dt, dxz, dt), 6);

		// Switch: the conductivity moves from sig_on to sig_off in the first half period, and back
		s.sig_on = 1e10;
		s.sig_off = 0.01;
		Assert.Equal(1e10, s.Switch(0, dt));
		Assert.Equal(0.01, s.Switch(300 * dt, dt));
		Assert.Equal(1e10, s.Switch(800 * dt, dt));
		double mid = s.Switch(10 * dt, dt);
		Assert.True(mid > 0.01 && mid < 1e10);
	}

	[Fact]
	public void Unit_text_and_values()
	{
		Assert.Equal(3e9, UNIT.x2f("3G"));
		Assert.Equal(2e-3, UNIT.x2f("2m"), 15);
		Assert.Equal(-1.5, UNIT.x2f("-1.5"));
		Assert.Equal(0.0, UNIT.x2f(""));
		Assert.Equal(12.0, UNIT.x2f("12x"));// an unknown unit is ignored
		// Three significant digits with an SI prefix: 0.002 gives "2.00m" and -1500 gives
		// "-1.50k".
		Assert.Equal("2.00m", UNIT.f2x(0.002));
		Assert.Equal("-1.50k", UNIT.f2x(-1500));
		Assert.Equal("58.0M", UNIT.f2x(UNIT.SG_CU));
		Assert.Equal(1.0, UNIT.x2f(UNIT.f2x(UNIT.SG0)) / UNIT.SG0, 12);
	}
}
