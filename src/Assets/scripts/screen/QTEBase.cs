using System.Collections.Generic;
using UnityEngine;

/**
 * One quick-time event of an elite's action, shown on the fighting HUD (ScreenFightingHud._addQTE builds them).
 * The QTEs of one action are done in their order in the action's list: a QTE is live (full alpha, reading input)
 * from the frame after every QTE before it has succeeded; until then it is dimmed and ignores input.
 * The action has TIME_LIMIT seconds of real time from its QTEs' creation (the HUD's borders shrink over the same
 * time); a QTE not done by then fails. Each QTE reports once through its QteResult: the type, pass or fail, where it
 * was done (HUD space: x right, y down from the center) and the gesture's angle (degrees counter-clockwise from
 * screen right). Pointer input is WMCloud.instance.input's INPUT_TYPE.MOUSE (DOWN, MOVE, UP), not while paused.
 */
public class QTEBase : Element
{
	public const float TIME_LIMIT = 2.5f;

	protected const float _AREA_HALF_WIDTH = 380f;
	protected const float _AREA_HALF_HEIGHT = 220f;
	protected const float _Z = -15f;

	private const float _WAIT_ALPHA = 0.4f;
	private const float _FADE_TIME = 0.25f;

	protected WMTweener _tween;
	protected List<QTEBase> _siblings;
	protected int _index;
	protected bool _isLive;

	private QTE_TYPE _type;
	private QteResult _onResult;
	private float _timeLeft;
	private bool _isDone;
	private bool _isSuccessful;
	private bool _isFading;

	public QTEBase(QTE_TYPE pType, SPRITE pSprite, WMTweener pTween, QteResult pOnResult, List<QTEBase> pSiblings, int pIndex, int pCount)
		: base(ASSET.NONE, pSprite, "QTE", 0, 0, _Z)
	{
		_type = pType;
		_tween = pTween;
		_onResult = pOnResult;
		_siblings = pSiblings;
		_index = pIndex;
		_timeLeft = TIME_LIMIT;
		_isDone = false;
		_isSuccessful = false;
		_isFading = false;
		_isLive = _checkLive();
		alpha = _isLive ? 1f : _WAIT_ALPHA;
	}

	public override void dispose()
	{
		base.dispose();

		_tween = null;
		_siblings = null;
		_onResult = null;
	}

	public bool isSuccessful { get { return _isSuccessful; } }

	// Ends the QTE as failed without reporting (the action failed elsewhere); a finished QTE just goes
	public void forceFailOut()
	{
		if (!_isDone)
		{
			_isDone = true;
			_isLive = false;
		}

		_fadeOut(1f);
	}

	public override void update(float dt)
	{
		base.update(dt);

		if (_isDone || ConstantsApp.isPaused)
		{
			return;
		}

		_timeLeft -= dt;
		if (_timeLeft <= 0)
		{
			_timeLeft = 0;
			_fail();
			return;
		}

		bool wasLive = _isLive;
		_isLive = _checkLive();
		alpha = _isLive ? 1f : _WAIT_ALPHA;

		if (_isLive && !wasLive)
		{
			_onLive();
		}
	}

	// Share of the time left, 1 at creation down to 0
	protected float _timeRatio { get { return _timeLeft / TIME_LIMIT; } }

	// A spot for QTE pIndex of pCount: spread across the HUD from left to right, at a random height
	protected static WMPoint _spreadPos(int pIndex, int pCount)
	{
		float step = 2f * _AREA_HALF_WIDTH / pCount;
		float x = -_AREA_HALF_WIDTH + step * (pIndex + 0.5f) + WMCloud.instance.random.getRandomFloat(-0.15f, 0.15f) * step;
		float y = WMCloud.instance.random.getRandomFloat(-_AREA_HALF_HEIGHT, _AREA_HALF_HEIGHT) * 0.6f;
		return new WMPoint(x, y, _Z);
	}

	private bool _checkLive()
	{
		if (_isDone)
		{
			return false;
		}

		for (int i = 0; _siblings != null && i < _index && i < _siblings.Count; i++)
		{
			if (_siblings[i] != this && !_siblings[i].isSuccessful)
			{
				return false;
			}
		}

		return true;
	}

	protected virtual void _onLive() {}

	protected virtual void _onPointer(INPUT_PHASE pPhase, WMPointer pPointer, WMPoint pPoint) {}

	protected void _pass(float pX, float pY, float pRotation)
	{
		if (_isDone)
		{
			return;
		}

		_isDone = true;
		_isSuccessful = true;
		_isLive = false;
		_fadeOut(1.4f);

		if (_onResult != null)
		{
			_onResult(_type, true, pX, pY, pRotation);
		}
	}

	protected void _fail()
	{
		if (_isDone)
		{
			return;
		}

		_isDone = true;
		_isLive = false;
		setColorInt(205, 95, 95, Mathf.RoundToInt(alpha * 255));
		_fadeOut(0.8f);

		if (_onResult != null)
		{
			_onResult(_type, false, pos.x, pos.y, 0);
		}
	}

	private void _fadeOut(float pScale)
	{
		if (_isFading || _tween == null)
		{
			return;
		}

		_isFading = true;
		_tween.tween(this, _FADE_TIME, new Dictionary<string, float> { {"alpha", 0f}, {"scale", scale * pScale} }, true, EASE.LINEAR).onComplete(
		delegate() {
			doDelete = true;
		});
	}

	protected override void _addEventListeners()
	{
		base._addEventListeners();
		WMCloud.instance.input.inputEvent += _onEventInput;
	}

	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		WMCloud.instance.input.inputEvent -= _onEventInput;
	}

	private void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (pInput != INPUT_TYPE.MOUSE || pPointer == null || !_isLive || _isDone || ConstantsApp.isPaused)
		{
			return;
		}

		if (WMCloud.instance.pauseButton != null && WMCloud.instance.pauseButton.containsInput)
		{
			return;
		}

		_onPointer(pPhase, pPointer, pPointer.viewportAtZ(0));
	}
}
