/*
 * Each curve maps 0..1 onto 0..1 as its in form. easeOut mirrors a curve in both time and value,
 * and easeInOut runs the in form at double speed for the first half and the mirrored form for the
 * second.
 */
using UnityEngine;

// Robert Penner's easing curves, each as its "in" form over 0..1; the "out" and "in-out" forms are made from it
public class WMEase
{
	public delegate float CurveDelegate(float pT);

	/// <summary>
	/// This constant makes back dip below 0 early: t = 0.2 gives 0.04 * (0.540 - 1.702) ≈ -0.046.
	/// </summary>
	private const float _BACK = 1.70158f;

	public static float linear(float pT) { return pT; }
	public static float quad(float pT) { return pT * pT; }
	public static float cubic(float pT) { return pT * pT * pT; }
	public static float quart(float pT) { return pT * pT * pT * pT; }
	public static float quint(float pT) { return pT * pT * pT * pT * pT; }
	public static float sine(float pT) { return 1f - Mathf.Cos(pT * Mathf.PI * 0.5f); }
	/// <summary>
	/// Zero is special-cased because 2^(10 * (0 - 1)) is about 0.001, not 0.
	/// </summary>
	public static float expo(float pT) { return pT <= 0f ? 0f : Mathf.Pow(2f, 10f * (pT - 1f)); }
	public static float circ(float pT) { return 1f - Mathf.Sqrt(1f - pT * pT); }
	public static float back(float pT) { return pT * pT * ((_BACK + 1f) * pT - _BACK); }

	public static float elastic(float pT)
	{
		// The ends are pinned to exactly 0 and 1, since the formula only tends to them.
		if (pT <= 0f || pT >= 1f)
		{
			return pT <= 0f ? 0f : 1f;
		}
		const float period = 0.3f;
		return -Mathf.Pow(2f, 10f * (pT - 1f)) * Mathf.Sin((pT - 1f - period / 4f) * (2f * Mathf.PI) / period);
	}

	public static float bounce(float pT)
	{
		// The in form is made by mirroring _bounceOut.
		return 1f - _bounceOut(1f - pT);
	}

	private static float _bounceOut(float pT)
	{
		// _bounceOut is four parabolas that each end at 1 on the rebound; for the last, t = 1
		// gives 7.5625 * (0.125 / 2.75)^2 + 0.984375 = 1.
		if (pT < 1f / 2.75f)
		{
			return 7.5625f * pT * pT;
		}
		if (pT < 2f / 2.75f)
		{
			pT -= 1.5f / 2.75f;
			return 7.5625f * pT * pT + 0.75f;
		}
		if (pT < 2.5f / 2.75f)
		{
			pT -= 2.25f / 2.75f;
			return 7.5625f * pT * pT + 0.9375f;
		}
		pT -= 2.625f / 2.75f;
		return 7.5625f * pT * pT + 0.984375f;
	}

	public static float easeOut(CurveDelegate pIn, float pT)
	{
		return 1f - pIn(1f - pT);
	}

	public static float easeInOut(CurveDelegate pIn, float pT)
	{
		// For example, quad at t = 0.75 gives 1 - quad(0.5) * 0.5 = 0.875, and t = 0.25 gives
		// 0.125.
		return pT < 0.5f ? pIn(pT * 2f) * 0.5f : 1f - pIn(2f - pT * 2f) * 0.5f;
	}
}
