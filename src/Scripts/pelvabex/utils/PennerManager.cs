/*
 * Maps each EASE value to a tween ease delegate and builds the table on the first lookup. _family
 * stores three delegates for each WMEase curve: the curve itself, easeOut of it and easeInOut of
 * it. _method wraps a 0..1 curve into the start, change, elapsed, duration form.
 */
using System.Collections.Generic;

// The tweener's ease method for each EASE: the plain name is in-out, _IN and _OUT the halves
public class PennerManager
{
	private static Dictionary<EASE, WMTweener.EaseDelegate> _methods;

	public static WMTweener.EaseDelegate getEaseMethod(EASE pEase)
	{
		if (_methods == null)
		{
			_methods = new Dictionary<EASE, WMTweener.EaseDelegate>();
			// LINEAR fills all three slots of one key; the last write, in-out of linear, still
			// equals linear (t = 0.25 gives 0.5 * 0.5 = 0.25).
			_family(EASE.LINEAR, EASE.LINEAR, EASE.LINEAR, WMEase.linear);
			_family(EASE.EASE_LINEAR, EASE.EASE_LINEAR, EASE.EASE_LINEAR, WMEase.linear);
			_family(EASE.EASE, EASE.EASE_IN, EASE.EASE_OUT, WMEase.quad);
			_family(EASE.EASE_QUAD, EASE.EASE_QUAD_IN, EASE.EASE_QUAD_OUT, WMEase.quad);
			_family(EASE.EASE_CUBIC, EASE.EASE_CUBIC_IN, EASE.EASE_CUBIC_OUT, WMEase.cubic);
			_family(EASE.EASE_SPACE, EASE.EASE_SPACE_IN, EASE.EASE_SPACE_OUT, WMEase.quart);
			_family(EASE.EASE_BLAST, EASE.EASE_BLAST_IN, EASE.EASE_BLAST_OUT, WMEase.quint);
			_family(EASE.EASE_WAVE, EASE.EASE_WAVE_IN, EASE.EASE_WAVE_OUT, WMEase.sine);
			_family(EASE.EASE_EXPO, EASE.EASE_EXPO_IN, EASE.EASE_EXPO_OUT, WMEase.expo);
			_family(EASE.EASE_CIRCLE, EASE.EASE_CIRCLE_IN, EASE.EASE_CIRCLE_OUT, WMEase.circ);
			_family(EASE.EASE_ELASTIC, EASE.EASE_ELASTIC_IN, EASE.EASE_ELASTIC_OUT, WMEase.elastic);
			_family(EASE.EASE_BUMP, EASE.EASE_BUMP_IN, EASE.EASE_BUMP_OUT, WMEase.back);
			_family(EASE.EASE_BOUNCE, EASE.EASE_BOUNCE_IN, EASE.EASE_BOUNCE_OUT, WMEase.bounce);
		}
		// An EASE value that no _family call registered throws KeyNotFoundException.
		return _methods[pEase];
	}

	private static void _family(EASE pInOut, EASE pIn, EASE pOut, WMEase.CurveDelegate pCurve)
	{
		_methods[pIn] = _method(pCurve);
		_methods[pOut] = _method(t => WMEase.easeOut(pCurve, t));
		_methods[pInOut] = _method(t => WMEase.easeInOut(pCurve, t));
	}

	// Penner's form: start value, change, time passed, duration
	private static WMTweener.EaseDelegate _method(WMEase.CurveDelegate pCurve)
	{
		// A zero duration evaluates the curve at 1 and jumps to the end value. For example, start
		// 10, change 20, elapsed 0.5, duration 1 with quad gives 10 + 20 * 0.25 = 15.
		return (pStart, pDiff, pElapsed, pDuration) => pStart + pDiff * pCurve(pDuration > 0f ? pElapsed / pDuration : 1f);
	}
}
