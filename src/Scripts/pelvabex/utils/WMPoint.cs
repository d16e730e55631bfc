using UnityEngine;

/**
 * A point (or vector) in game space: x right, y down, z away from the camera.
 * Setting any coordinate marks it dirty so its owner knows to render again.
 */
public class WMPoint
{
	private float _x, _y, _z;
	private bool _dirty;

	public WMPoint(float pX = 0, float pY = 0, float pZ = 0)
	{
		_x = pX;
		_y = pY;
		_z = pZ;
		_dirty = true;
	}

	public float x { get { return _x; } set { _x = value; _dirty = true; } }
	public float y { get { return _y; } set { _y = value; _dirty = true; } }
	public float z { get { return _z; } set { _z = value; _dirty = true; } }

	public bool dirty { get { return _dirty; } set { _dirty = value; } }

	public float length
	{
		get { return Mathf.Sqrt(_x * _x + _y * _y + _z * _z); }
	}

	public WMPoint to(float pX, float pY, float pZ)
	{
		x = pX;
		y = pY;
		z = pZ;
		return this;
	}

	public WMPoint toPoint(WMPoint pPoint)
	{
		return to(pPoint.x, pPoint.y, pPoint.z);
	}

	public WMPoint toVector3(Vector3 pVector)
	{
		return to(pVector.x, pVector.y, pVector.z);
	}

	public WMPoint copy()
	{
		return new WMPoint(_x, _y, _z);
	}

	public WMPoint subtract(float pX, float pY, float pZ)
	{
		return to(_x - pX, _y - pY, _z - pZ);
	}

	public WMPoint subtractPoint(WMPoint pPoint)
	{
		return subtract(pPoint.x, pPoint.y, pPoint.z);
	}

	public WMPoint addPoint(WMPoint pPoint)
	{
		return to(_x + pPoint.x, _y + pPoint.y, _z + pPoint.z);
	}

	// Scales the point to the given length keeping its direction (a zero point stays zero)
	public WMPoint normalizeTo(float pLength)
	{
		float len = length;
		if (len == 0)
		{
			return this;
		}

		return to(_x * pLength / len, _y * pLength / len, _z * pLength / len);
	}

	public WMPoint normalizeCopy()
	{
		return copy().normalizeTo(1);
	}
}
