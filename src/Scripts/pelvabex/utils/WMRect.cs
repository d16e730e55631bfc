/**
 * An axis aligned rectangle in game space: (x, y) is its top left corner, y grows downwards.
 */
public class WMRect
{
	private float _x, _y, _width, _height;

	public WMRect(float pX, float pY, float pWidth, float pHeight)
	{
		_x = pX;
		_y = pY;
		_width = pWidth;
		_height = pHeight;
	}

	public float x { get { return _x; } set { _x = value; } }
	public float y { get { return _y; } set { _y = value; } }
	public float width { get { return _width; } set { _width = value; } }
	public float height { get { return _height; } set { _height = value; } }

	public WMRect toXY(float pX, float pY)
	{
		_x = pX;
		_y = pY;
		return this;
	}

	// Edges count as inside
	public bool contains(float pX, float pY)
	{
		return pX >= _x && pX <= _x + _width && pY >= _y && pY <= _y + _height;
	}

	public bool containsWMPoint(WMPoint pPoint)
	{
		return pPoint != null && contains(pPoint.x, pPoint.y);
	}
}
