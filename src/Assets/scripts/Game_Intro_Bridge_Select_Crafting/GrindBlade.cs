/*
 * Grinding blade: while idle, grind() keeps its x between two edges one stage-width apart, tilts
 * it from 10 to -10 degrees across that span, and wears down the one of five spot sprites under
 * it. It also writes the summed wear to the shared progress int. The intro, flip and outro tweens
 * set the state to FLIPPING, which turns grinding off until _finishFlip sets IDLE again.
 */
using System.Collections.Generic;
using UnityEngine;

class GrindBlade: Element
{
	private WMTweener _tween;
	private bool _deflate;
	private int _grindProgress;
	private Element[] _grindSpots;
	private Element		_top;
	private bool		 _flashing;
	private float _offsetX;
	private GrindBladeState _bladeState;
	private Element _container;
	private float _minRotZ;
	private float _maxRotZ;
	private float _leftEdge;
	private float _rightEdge;

	private float _initY;

	public GrindBlade(WMTweener pTween, float pOffsetX, float pX, float pY, float pZ) : base(ASSET.NONE, SPRITE.NONE, "GrindBlade", pX, pY, pZ)
	{
		_tween = pTween;
		_offsetX = pOffsetX;
		_initY = pY;
		_bladeState = GrindBladeState.IDLE;
		_leftEdge = _offsetX;
		_rightEdge = _offsetX + ConstantsApp.STAGE_WIDTH;
		_minRotZ = 10f;
		_maxRotZ = -10f;
		// Sprite names come from the current weapon type: suffix 0 is the container, 1 the top and
		// 6 to 10 the five spots. Enum.Parse throws if a built name is not a SPRITE member.
		string tName = "grind_" + SaveData.savedGame.currWeapon.type.ToString().ToLower() + "_1_";
		_container = addElement<Element>(new Element(ASSET.NONE, (SPRITE)System.Enum.Parse(typeof(SPRITE), tName + 0)));
		_top = _container.addElement<Element>(new Element(ASSET.NONE, (SPRITE)System.Enum.Parse(typeof(SPRITE), tName + 1), "Element", 0, 0, -1));
		_grindSpots = new Element[5];
		for (int i = 0; i < _grindSpots.Length; i++)
			_grindSpots[i] = _container.addElement<Element>(new Element(ASSET.NONE, (SPRITE)System.Enum.Parse(typeof(SPRITE), tName + (6 + i)), "Element", 0, 0, -2));
	}

	public void resetGrindSpots()
	{
		for(int i = 0; i < _grindSpots.Length; i++)
			_grindSpots[i].alpha = 1f;

		_grindProgress = 0;
	}

	public override void dispose()
	{
		base.dispose();
		_grindSpots = null;
		_tween = null;
		_top = null;
		_container = null;
	}

	private float _getGrindX()
	{
		return pos.x - _offsetX - ConstantsApp.STAGE_CENTER_X;
	}

	public GrindSparksType grind(float dt = 0)
	{
		// not grinding
		if (_bladeState != GrindBladeState.IDLE)
			return GrindSparksType.NONE;

		// SET ROTATION
		if (pos.x < _leftEdge)
			pos.x = _leftEdge;
		else if (pos.x > _rightEdge)
			pos.x = _rightEdge;
		
		// At _rightEdge this gives (0 + 10) * -1 = -10 and at _leftEdge (1 * -20 + 10) * -1 = 10,
		// so with x already clamped the result lies in [-10, 10].
		rotationZ = ((pos.x - _rightEdge) / (_leftEdge - _rightEdge) * (_maxRotZ - _minRotZ) + _minRotZ)*-1;

		// Clamp rotation
		if (rotationZ > _maxRotZ * -1)
			rotationZ = _maxRotZ * -1;
		else if (rotationZ < _minRotZ * -1)
			rotationZ = _minRotZ * -1;

		// Progress is rebuilt from the spot alphas on every call, so the zero set by
		// resetGrindSpots lasts only until the next grind.
		_grindProgress = 0;

		GrindSparksType type = GrindSparksType.NONE;
		
		for(int i = 0; i < 5; i++)
		{
			// Both bounds are strict, so an x exactly on a segment boundary, including either
			// clamped edge, grinds no spot.
			if(pos.x > _getSegmentLeft(i) && pos.x < _getSegmentLeft(i + 1))
			{
				// With rotSpeed at its 1000 cap this is 0.6 * dt * 2 / 1000 * 1000 = 1.2 * dt, so
				// a spot falls from 1 to 0.4 once dt totals 0.5. A stopped wheel grinds nothing.
				_grindSpots[i].alpha -= 0.6f * dt * (_grindSpots.Length / 2.5f) /1000 * RotateWheel.rotSpeed;

				if(_grindSpots[i].alpha <= 0.4f)
				{
					_grindSpots[i].alpha = 0f;
					type = GrindSparksType.BLUE;
				}
				else
				{
					type = GrindSparksType.YELLOW;
				}
			}

			// Each spot adds ceil((1 - alpha) * 10): 0 when untouched, 3 at alpha 0.75 and 10 when
			// cleared, so five spots give at most 50.
			_grindProgress += (int)Mathf.Ceil((1 - _grindSpots[i].alpha) * 10);
		}

		// SET PROGRESS
		WMCloud.instance.setInt(CLOUD.INT_PROGRESS, _grindProgress);

		return type;
	}

	float _getSegmentLeft(int pIndex)
	{
		return _leftEdge + (_rightEdge - _leftEdge) / 5 * pIndex;
	}

	float _getSegmentCenter(int pIndex)
	{
		return _leftEdge + ((_rightEdge - _leftEdge) / 5) * pIndex + _getSegmentWidth(pIndex) * 0.5f;
	}

	float _getSegmentWidth(int pIndex)
	{
		return _leftEdge + (_rightEdge - _leftEdge) / 5;
	}

	private void _finishFlip()
	{
		_bladeState = GrindBladeState.IDLE;

		WMCloud.instance.sound.playClip(SOUND.maa_sfx_axedrop, 0.2f, false, false, false, 1.1f);
	}

	private void _flashComplete()
	{
		_flashing = false;
	}

	public void flash()
	{
		if (_flashing)
			return;

		_flashing = true;
	}

	public void flip()
	{
		_bladeState = GrindBladeState.FLIPPING;

		_tween.tween(this, 0.25f, new Dictionary<string, float>() {  { "y", -200 } }, true, EASE.EASE).onComplete(_swapAssetsFlip);
		// Grinding stays off until this tween's completion runs _finishFlip.
		_tween.tween(this, 0.25f, new Dictionary<string, float>() {  { "y", _initY },{"x",_offsetX+(ConstantsApp.STAGE_CENTER_X)}}, false, EASE.EASE_BOUNCE_OUT).onComplete(_finishFlip);
	}

	public void outroTween()
	{
		_bladeState = GrindBladeState.FLIPPING;

		_tween.tween(this, 0.25f, new Dictionary<string, float>() {  { "y", -200 } }, true, EASE.EASE);
	}

	public void introTween()
	{
		_bladeState = GrindBladeState.FLIPPING;
		x = _offsetX+(ConstantsApp.STAGE_CENTER_X);
		y = -200;
		_top.alpha = 1;
		_tween.tween(this, 0.3f, new Dictionary<string, float>() {  { "y", _initY} }, false, EASE.EASE_BOUNCE_OUT).onComplete(_finishFlip);
	}

	public GrindBladeState getBladeState()
	{
		return _bladeState;
	}

	private void _swapAssetsFlip()
	{
		if (_top.alpha == 0)
			_top.alpha = 1;
		else
			_top.alpha = 0;

		// The spots are restored here, but _grindProgress is left for the next grind call to
		// recompute.
		for(int i = 0; i < _grindSpots.Length; i++)
			_grindSpots[i].alpha = 1f;
	}
}
