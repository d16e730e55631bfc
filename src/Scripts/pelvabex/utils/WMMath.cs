using UnityEngine;

public class WMMath
{
	public const float RAD_TO_DEG = 180f / Mathf.PI;

	// Distance in the screen plane
	public static float distBetweenPoints(WMPoint pA, WMPoint pB)
	{
		float dx = pB.x - pA.x;
		float dy = pB.y - pA.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	// Degrees from pA towards pB, counter-clockwise from the x axis
	public static float angleBetweenPoints(WMPoint pA, WMPoint pB)
	{
		return Mathf.Atan2(pB.y - pA.y, pB.x - pA.x) * RAD_TO_DEG;
	}

	// The face (1 to pFaces) an angle points at, going clockwise from up: with 4 faces 1 up, 2 right, 3 down, 4 left
	public static int angleToFaceMapping(float pAngle, int pFaces)
	{
		float size = 360f / pFaces;
		float fromUp = 90f - pAngle + size * 0.5f;
		fromUp = ((fromUp % 360f) + 360f) % 360f;
		return Mathf.Min((int)(fromUp / size), pFaces - 1) + 1;
	}
}
