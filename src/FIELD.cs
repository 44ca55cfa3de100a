/// <summary>
/// Value type grouping ten public doubles, which clear resets to zero in place.
/// </summary>
public struct FIELD
{
	public double tsec;

	public double ex;

	public double ey;

	public double ez;

	public double hx;

	public double hy;

	public double hz;

	public double ix;

	public double iy;

	public double iz;

	/// <summary>
	/// Resets this instance only, so calling it on a copy leaves the original values unchanged.
	/// </summary>
	public void clear()
	{
		this.iz = 0.0;
		this.iy = 0.0;
		this.ix = 0.0;
		this.hz = 0.0;
		this.hy = 0.0;
		this.hx = 0.0;
		this.ez = 0.0;
		this.ey = 0.0;
		this.ex = 0.0;
		this.tsec = 0.0;
	}
}
