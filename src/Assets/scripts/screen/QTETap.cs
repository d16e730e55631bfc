using System.Collections.Generic;
using UnityEngine;

/**
 * Tap QTE: a circle (qte_tap_1) with a ring (glow_round) closing in on it as the action's time runs out.
 * While live, a pointer going down within HIT_RADIUS of the circle's center passes (where the circle is, angle 0);
 * going down anywhere else fails, as does the time running out.
 */
public class QTETap : QTEBase
{
	public const float HIT_RADIUS = 75f;

	private const float _RING_START_SCALE = 2.5f;

	private Element _ring;

	public QTETap(WMTweener pTween, QteResult pOnResult, List<QTEBase> pSiblings, int pIndex, int pNum)
		: base(QTE_TYPE.TAP, SPRITE.qte_tap_1, pTween, pOnResult, pSiblings, pIndex, pNum)
	{
		pos.toPoint(_spreadPos(pIndex, pNum));

		_ring = addElement(new Element(ASSET.NONE, SPRITE.glow_round, "Element", 0, 0, -1, 0, 0, 0, _RING_START_SCALE));
	}

	public override void dispose()
	{
		base.dispose();

		_ring = null;
	}

	public override void update(float dt)
	{
		base.update(dt);

		if (_ring != null)
		{
			_ring.scale = 1f + (_RING_START_SCALE - 1f) * _timeRatio;
		}
	}

	protected override void _onPointer(INPUT_PHASE pPhase, WMPointer pPointer, WMPoint pPoint)
	{
		if (pPhase != INPUT_PHASE.DOWN)
		{
			return;
		}

		if (WMMath.distBetweenPoints(pos, pPoint) <= HIT_RADIUS)
		{
			_pass(pos.x, pos.y, 0);
		}
		else
		{
			_fail();
		}
	}
}
