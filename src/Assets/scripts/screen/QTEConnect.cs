using System.Collections.Generic;
using UnityEngine;

/**
 * Connect QTE: a line to draw from point one (the QTE's own spot, a qte_dot_1 dot) to point two (a qte_dot_2 dot).
 * The connects of one action make a path: each one's point one is the point two before it (pPrevPointX/Y; the first
 * one's is random). The guide line and the drawn line (stretched qte_dot_3) go in the HUD's element manager.
 * While live, a pointer going down within DOT_RADIUS of point one starts the line, as does one still held from the
 * connect before it (the path is drawn in one stroke); going down elsewhere fails. The line passes when the held
 * pointer reaches point two's DOT_RADIUS (where point two is, with the line's angle); let go before that, it fails.
 */
public class QTEConnect : QTEBase
{
	public const float DOT_RADIUS = 60f;
	public const float MIN_LENGTH = 200f;
	public const float MAX_LENGTH = 300f;

	private float _pointTwoX;
	private float _pointTwoY;
	private Element _guideLine;
	private Element _drawnLine;
	private WMPointer _pointer;

	public QTEConnect(WMTweener pTween, QteResult pOnResult, List<QTEBase> pSiblings, int pIndex, int pNum, float pPrevPointX, float pPrevPointY, ElementManager pElementManager)
		: base(QTE_TYPE.CONNECT, SPRITE.qte_dot_1, pTween, pOnResult, pSiblings, pIndex, pNum)
	{
		if (pIndex > 0)
		{
			pos.to(pPrevPointX, pPrevPointY, _Z);
		}
		else
		{
			pos.to(WMCloud.instance.random.getRandomFloat(-_AREA_HALF_WIDTH, _AREA_HALF_WIDTH), WMCloud.instance.random.getRandomFloat(-_AREA_HALF_HEIGHT, _AREA_HALF_HEIGHT), _Z);
		}

		// Point two: a random way off, turned back where it would leave the area
		float angle = WMCloud.instance.random.getRandomFloat(0, 2 * Mathf.PI);
		float length = WMCloud.instance.random.getRandomFloat(MIN_LENGTH, MAX_LENGTH);
		float dx = Mathf.Cos(angle) * length;
		float dy = Mathf.Sin(angle) * length;
		if (Mathf.Abs(pos.x + dx) > _AREA_HALF_WIDTH) dx = -dx;
		if (Mathf.Abs(pos.y + dy) > _AREA_HALF_HEIGHT) dy = -dy;
		_pointTwoX = Mathf.Clamp(pos.x + dx, -_AREA_HALF_WIDTH, _AREA_HALF_WIDTH);
		_pointTwoY = Mathf.Clamp(pos.y + dy, -_AREA_HALF_HEIGHT, _AREA_HALF_HEIGHT);

		addElement(new Element(ASSET.NONE, SPRITE.qte_dot_2, "Element", _pointTwoX - pos.x, _pointTwoY - pos.y, -1));

		_guideLine = pElementManager.addElement(new Element(ASSET.NONE, SPRITE.qte_dot_3, "Element", 0, 0, _Z + 1, 0, 0, 0, 1, 0, 0, 0, "Default", 0.5f));
		_stretch(_guideLine, _pointTwoX, _pointTwoY);
		_drawnLine = pElementManager.addElement(new Element(ASSET.NONE, SPRITE.qte_dot_3, "Element", 0, 0, _Z + 0.5f));
		_drawnLine.visible = false;
		_pointer = null;
	}

	public override void dispose()
	{
		if (_guideLine != null)
		{
			_guideLine.doDelete = true;
			_drawnLine.doDelete = true;
		}

		base.dispose();

		_guideLine = null;
		_drawnLine = null;
		_pointer = null;
	}

	public float pointTwoX { get { return _pointTwoX; } }
	public float pointTwoY { get { return _pointTwoY; } }

	public override void update(float dt)
	{
		base.update(dt);

		if (_guideLine != null)
		{
			_guideLine.alpha = 0.5f * alpha;
			_drawnLine.alpha = alpha;
		}
	}

	// The path goes on in one stroke: the pointer that drew the connect before this one, still held, draws this one
	protected override void _onLive()
	{
		QTEConnect previous = (_index > 0 && _siblings != null && _index - 1 < _siblings.Count) ? _siblings[_index - 1] as QTEConnect : null;
		if (previous != null && previous._pointer != null && previous._pointer.down && !previous._pointer.disposed)
		{
			_pointer = previous._pointer;
			_drawnLine.visible = true;
			_stretch(_drawnLine, pos.x, pos.y);
		}
	}

	protected override void _onPointer(INPUT_PHASE pPhase, WMPointer pPointer, WMPoint pPoint)
	{
		if (_pointer == null)
		{
			if (pPhase == INPUT_PHASE.UP || (pPhase == INPUT_PHASE.MOVE && !pPointer.down))
			{
				return;
			}

			if (WMMath.distBetweenPoints(pPoint, pos) > DOT_RADIUS)
			{
				if (pPhase == INPUT_PHASE.DOWN)
				{
					_fail();
				}
				return;
			}

			_pointer = pPointer;
			_drawnLine.visible = true;
		}

		if (pPointer != _pointer)
		{
			return;
		}

		_stretch(_drawnLine, pPoint.x, pPoint.y);

		if (WMMath.distBetweenPoints(pPoint, new WMPoint(_pointTwoX, _pointTwoY, 0)) <= DOT_RADIUS)
		{
			_stretch(_drawnLine, _pointTwoX, _pointTwoY);
			_pass(_pointTwoX, _pointTwoY, Mathf.Atan2(pos.y - _pointTwoY, _pointTwoX - pos.x) * WMMath.RAD_TO_DEG);
		}
		else if (pPhase == INPUT_PHASE.UP)
		{
			_pointer = null;
			_fail();
		}
	}

	// Lays pLine from point one to (pX, pY)
	private void _stretch(Element pLine, float pX, float pY)
	{
		float dx = pX - pos.x;
		float dy = pY - pos.y;
		pLine.pos.to(pos.x + dx * 0.5f, pos.y + dy * 0.5f, pLine.pos.z);
		pLine.rotationZ = Mathf.Atan2(dy, dx) * WMMath.RAD_TO_DEG;
		pLine.scaleX = pLine.spriteWidth > 0 ? Mathf.Sqrt(dx * dx + dy * dy) / pLine.spriteWidth : 1f;
	}
}
