using UnityEngine;

/**
 * Watches one half of an input axis (its positive side, or its negative side when pNegative):
 * it is active while the axis is pushed past THRESHOLD on that side.
 */
public class AxisTracker
{
	public const float THRESHOLD = 0.5f;

	private string _axis;
	private bool _negative;

	public static AxisTracker make(string pAxis, bool pNegative)
	{
		return new AxisTracker(pAxis, pNegative);
	}

	public AxisTracker(string pAxis, bool pNegative)
	{
		_axis = pAxis;
		_negative = pNegative;
	}

	public bool active
	{
		get
		{
			float value = Input.GetAxis(_axis);
			return (_negative ? -value : value) > THRESHOLD;
		}
	}
}
