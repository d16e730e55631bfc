/*
 * Ready-made tween sequences on a WMTweener. Each helper optionally sets a start state, queues
 * tweens and returns the last one, so onComplete attaches to the end of the sequence. The first
 * tween passes overwrite true, which clears the target's default thread, and the rest pass false
 * and queue behind it. Directional helpers share one static scratch point, offset by a full stage
 * size per direction.
 */
using UnityEngine;

public class WMTweenUtils
{
	/// <summary>
	/// Backing store for _workPoint.
	/// </summary>
	private static WMPoint __workPoint;

	public static WMTweenDef easeBounceIn(Element pTarget, WMTweener pTweener, bool pDoInit = true, float pDelay = 0)
	{
		if (pDoInit == true)
		{
			pTarget.visible = true;
			pTarget.scale = 0.1f;
		}

		// Grows to 110% over 0.15s, then settles to full size, which gives the overshoot.
		pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.1f} }, true, EASE.EASE_OUT, pDelay);

		return pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.0f} }, false, EASE.EASE_IN);
	}

	public static WMTweenDef easeBounceOut(Element pTarget, WMTweener pTweener, bool pDoInit = false, float pDelay = 0)
	{
		if (pDoInit == true)
		{
			pTarget.visible = true;
			pTarget.scale = 1.0f;
		}

		pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.1f} }, true, EASE.EASE_OUT, pDelay);

		// Shrinks to 0.1 while fading alpha to 0. Visibility is left on.
		return pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 0.1f}, {"alpha", 0.0f} }, false, EASE.EASE_IN);
	}

	public static WMTweenDef easeElasticBounceIn(Element pTarget, WMTweener pTweener, bool pDoInit = true, float pDelay = 0)
	{
		if (pDoInit == true)
		{
			pTarget.visible = true;
			pTarget.scaleX = 0.1f;
		}

		pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.1f} }, true, EASE.EASE_OUT, pDelay);

		// The settle step uses an elastic ease over 0.5s.
		return pTweener.tween(pTarget, 0.5f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.0f} }, false, EASE.EASE_ELASTIC_OUT);
	}

	public static WMTweenDef easeRockBounceIn(Element pTarget, WMTweener pTweener, float pRockAngle, bool pDoInit = true, float pDelay = 0)
	{
		if (pDoInit == true)
		{
			pTarget.visible = true;
			pTarget.scaleX = 0.1f;
			pTarget.rotationZ = 0;
		}

		// Tips to pRockAngle while overshooting in scale, then returns to 0 rotation at full size.
		pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.1f}, {"rotationZ", pRockAngle} }, true, EASE.EASE_OUT, pDelay);

		return pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.0f}, {"rotationZ", 0} }, false, EASE.EASE_IN);
	}

	public static WMTweenDef easeRockBounceOut(Element pTarget, WMTweener pTweener, float pRockAngle, float pDelay = 0)
	{
		// No start state is set, so the element goes from its current scale through 110% down to
		// 0.1 while rocking.
		pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 1.1f}, {"rotationZ", pRockAngle} }, true, EASE.EASE_OUT, pDelay);

		return pTweener.tween(pTarget, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 0.1f}, {"rotationZ", 0} }, false, EASE.EASE_IN);
	}

	public static WMTweenDef easeSlideInFromDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
	{
		// The target's current position is the destination, and the offset copy becomes the start
		// point passed to easeSlideIn.
		_workPoint.toPoint(pTarget.pos);
		_modifyWorkPointByDir(pDir);

		return easeSlideIn(pTarget, pTweener, _workPoint.x, _workPoint.y, pDelay);
	}

	public static WMTweenDef easeSlideIn(Element pTarget, WMTweener pTweener, float pStartX, float pStartY, float pDelay = 0)
	{
		// Captures the destination before the target is moved. The start values arrived by value,
		// so reusing _workPoint here does not change them.
		_workPoint.toPoint(pTarget.pos);

		pTarget.pos.x = pStartX;
		pTarget.pos.y = pStartY;
		pTarget.visible = true;

		// Tweens the pos object rather than the element, so the tracker is keyed on pTarget.pos
		// and stopping this slide needs that object.
		return pTweener.tween(pTarget.pos, 0.5f, new System.Collections.Generic.Dictionary<string, float>() { {"x", _workPoint.x}, {"y", _workPoint.y} }, true, EASE.EASE_OUT, pDelay);
	}

	public static WMTweenDef easeSlideOutToDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
	{
		// The destination is the current position moved one stage size in pDir; for example, RIGHT
		// adds STAGE_WIDTH to x.
		_workPoint.toPoint(pTarget.pos);
		_modifyWorkPointByDir(pDir);

		return easeSlideOut(pTarget, pTweener, _workPoint.x, _workPoint.y, pDelay);
	}

	public static WMTweenDef easeSlideOut(Element pTarget, WMTweener pTweener, float pDestX, float pDestY, float pDelay = 0)
	{
		pTarget.visible = true;

		return pTweener.tween(pTarget.pos, 0.5f, new System.Collections.Generic.Dictionary<string, float>() { {"x", pDestX}, {"y", pDestY} }, true, EASE.EASE_IN, pDelay);
	}


	public static WMTweenDef easeSlamInFromDir(Element pTarget, WMTweener pTweener, TWEEN_DIR pDir, float pDelay = 0)
	{
		// The current position is the landing spot. The element is then jumped off stage in pDir
		// before easeSlamIn runs.
		float destX = pTarget.pos.x;
		float destY = pTarget.pos.y;

		_workPoint.toPoint(pTarget.pos);
		_modifyWorkPointByDir(pDir);

		pTarget.pos.x = _workPoint.x;
		pTarget.pos.y = _workPoint.y;

		return easeSlamIn(pTarget, pTweener, destX, destY, pDelay);
	}

	public static WMTweenDef easeSlamIn(Element pTarget, WMTweener pTweener, float pDestX, float pDestY, float pDelay = 0)
	{
		pTarget.visible = true;

		// Builds the offset from the destination back toward the start and hands it to normalizeTo
		// with 15% of its length. This gives the bounce-back point.
		_workPoint.to(pTarget.pos.x, pTarget.pos.y, 0);
		_workPoint.subtract(pDestX, pDestY, 0);
		_workPoint.normalizeTo(_workPoint.length * 0.15f);

		// Three steps run on the pos thread: a 0.3s ease-in to the destination, 0.15s back toward
		// the start by the offset, then 0.15s home again.
		pTweener.tween(pTarget.pos, 0.3f, new System.Collections.Generic.Dictionary<string, float>() { {"x", pDestX}, {"y", pDestY} }, true, EASE.EASE_IN, pDelay);
		pTweener.tween(pTarget.pos, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"x", pDestX + _workPoint.x}, {"y", pDestY + _workPoint.y} }, false, EASE.EASE_OUT);

		return pTweener.tween(pTarget.pos, 0.15f, new System.Collections.Generic.Dictionary<string, float>() { {"x", pDestX}, {"y", pDestY} }, false, EASE.EASE_IN);
	}

	public static WMTweenDef jiggleRotation(Element pTarget, WMTweener pTweener, float pMagnitude, float pDuration, float pDelay = 0)
	{
		_workPoint.x = pTarget.rotationX;
		_workPoint.y = pTarget.rotationY;
		_workPoint.z = pTarget.rotationZ;

		// Runs on the "jiggle" thread, so it plays beside default-thread tweens and overwrite
		// clears only an earlier jiggle. It swings around rotationZ by +10, -10, +5 and -5 times
		// pMagnitude, then back; with pMagnitude 1 the steps take 0.08 + 4 × 0.16 = 0.72s.
		pTweener.tween(pTarget, 0.08f * Mathf.Abs(pMagnitude), new System.Collections.Generic.Dictionary<string, float>() { {"rotation", _workPoint.z + 10 * pMagnitude} }, true, EASE.EASE, pDelay, "jiggle");
		pTweener.tween(pTarget, 0.16f * Mathf.Abs(pMagnitude), new System.Collections.Generic.Dictionary<string, float>() { {"rotation", _workPoint.z - 10 * pMagnitude} }, false, EASE.EASE, 0.0f, "jiggle");
		pTweener.tween(pTarget, 0.16f * Mathf.Abs(pMagnitude), new System.Collections.Generic.Dictionary<string, float>() { {"rotation", _workPoint.z + 5 * pMagnitude} }, false, EASE.EASE, 0.0f, "jiggle");
		pTweener.tween(pTarget, 0.16f * Mathf.Abs(pMagnitude), new System.Collections.Generic.Dictionary<string, float>() { {"rotation", _workPoint.z - 5 * pMagnitude} }, false, EASE.EASE, 0.0f, "jiggle");
		return pTweener.tween(pTarget, 0.16f * Mathf.Abs(pMagnitude), new System.Collections.Generic.Dictionary<string, float>() { {"rotation", _workPoint.z} }, false, EASE.EASE, 0.0f, "jiggle");
	}

	public static WMTweenDef recursiveFadeIn(Element pElement, WMTweener pTweener, float pMaxAlpha = 1)
	{
		// Fades in over 0.65s, then starts recursiveFadeOut, which waits 1.75s, fades out and
		// calls back here. The loop runs until the element's default thread is cleared or
		// overwritten, because clearing disposes the pending tween along with its handler.
		return pTweener.tween(pElement, 0.65f, new System.Collections.Generic.Dictionary<string, float>() { {"alpha", pMaxAlpha} }, true, EASE.EASE_QUAD_IN).onComplete( () => { recursiveFadeOut(pElement, pTweener, pMaxAlpha); } );
	}

	public static WMTweenDef recursiveFadeOut(Element pElement, WMTweener pTweener, float pMaxAlpha = 1)
	{
		return pTweener.tween(pElement, 0.65f, new System.Collections.Generic.Dictionary<string, float>() { {"alpha", 0.0f} }, true, EASE.EASE_QUAD_IN, 1.75f).onComplete( () => { recursiveFadeIn(pElement, pTweener, pMaxAlpha); } );
	}

	public static WMTweenDef recursiveBounceIn(Element pElement, WMTweener pTweener, float pMaxScale = 1.03f)
	{
		// Pulses scale between 0.98 and pMaxScale every 0.2s, looping through the two handlers in
		// the same way as the fade pair.
		return pTweener.tween(pElement, 0.2f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", 0.98f} }, true, EASE.EASE_QUAD_OUT).onComplete( () => { recursiveBounceOut(pElement, pTweener, pMaxScale); } );
	}

	public static WMTweenDef recursiveBounceOut(Element pElement, WMTweener pTweener, float pMaxScale = 1.03f)
	{
		return pTweener.tween(pElement, 0.2f, new System.Collections.Generic.Dictionary<string, float>() { {"scale", pMaxScale} }, true, EASE.EASE_QUAD_OUT).onComplete( () => { recursiveBounceIn(pElement, pTweener, pMaxScale); } );
	}

	/// <summary>
	/// The getter creates a zero point on first use. The setter copies into the existing point
	/// instead of replacing it, and null drops the point so the next get makes a new one.
	/// </summary>
	private static WMPoint _workPoint
	{
		set
		{
			if (value == null)
				__workPoint = null;
			else
				__workPoint.toPoint( value );
		}

		get
		{
			if (__workPoint == null)
				__workPoint = new WMPoint(0f, 0f, 0f);

			return __workPoint;
		}
	}

	private static void _modifyWorkPointByDir(TWEEN_DIR pDir)
	{
		// The x and y switches are separate, so diagonals move on both axes: from (100, 50),
		// TOP_LEFT gives (100 − STAGE_WIDTH, 50 − STAGE_HEIGHT). Unlisted directions leave that
		// axis unchanged.
		switch (pDir)
		{
			case TWEEN_DIR.TOP_RIGHT:
			case TWEEN_DIR.RIGHT:
			case TWEEN_DIR.BOTTOM_RIGHT:
			{
				_workPoint.x += ConstantsApp.STAGE_WIDTH;
				break;
			}

			case TWEEN_DIR.BOTTOM_LEFT:
			case TWEEN_DIR.LEFT:
			case TWEEN_DIR.TOP_LEFT:
			{
				_workPoint.x -= ConstantsApp.STAGE_WIDTH;
				break;
			}

			default:
				break;
		}

		switch (pDir)
		{
			case TWEEN_DIR.TOP:
			case TWEEN_DIR.TOP_RIGHT:
			case TWEEN_DIR.TOP_LEFT:
			{
				_workPoint.y -= ConstantsApp.STAGE_HEIGHT;
				break;
			}

			case TWEEN_DIR.BOTTOM_RIGHT:
			case TWEEN_DIR.BOTTOM:
			case TWEEN_DIR.BOTTOM_LEFT:
			{
				_workPoint.y += ConstantsApp.STAGE_HEIGHT;
				break;
			}

			default:
				break;
		}
	}
}
