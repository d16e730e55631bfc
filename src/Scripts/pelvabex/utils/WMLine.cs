using UnityEngine;

/**
 * A line segment from p0 to p1. Its length, slope and center are worked out by recalculate()
 * (called on construction; call it again after moving p0 or p1).
 */
public class WMLine
{
	private WMPoint _p0;
	private WMPoint _p1;
	private float _length;
	private float _slope;
	private float _centerX;
	private float _centerY;

	public WMLine(float pX0, float pY0, float pX1, float pY1)
	{
		_p0 = new WMPoint(pX0, pY0, 0);
		_p1 = new WMPoint(pX1, pY1, 0);
		recalculate();
	}

	public void dispose()
	{
		_p0 = null;
		_p1 = null;
	}

	public WMPoint p0 { get { return _p0; } }
	public WMPoint p1 { get { return _p1; } }

	public float length { get { return _length; } }

	// dy / dx (infinite for a vertical line)
	public float slope { get { return _slope; } }

	public float centerX { get { return _centerX; } }
	public float centerY { get { return _centerY; } }

	public void recalculate()
	{
		float dx = _p1.x - _p0.x;
		float dy = _p1.y - _p0.y;

		_length = Mathf.Sqrt(dx * dx + dy * dy);
		_slope = dy / dx;
		_centerX = _p0.x + dx * 0.5f;
		_centerY = _p0.y + dy * 0.5f;
	}

	// The point at pT along the line: 0 is p0, 1 is p1
	public WMPoint getPointAtT(float pT)
	{
		return new WMPoint(_p0.x + (_p1.x - _p0.x) * pT, _p0.y + (_p1.y - _p0.y) * pT, _p0.z + (_p1.z - _p0.z) * pT);
	}
}
