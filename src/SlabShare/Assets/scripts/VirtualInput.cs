/*
 * An on-screen touch control that rebuilds a hit rectangle around its sprite on each update, tests
 * every pointer against it, and reports press and release edges to the shared input object through
 * setVirtual under its input type. Pointers inside the rectangle are marked consumed.
 * _defaultBehavior runs after the edge report but before _active is updated, so it can compare
 * this frame's _hasTouch with last frame's _active. The default tweens the scale to 1.1x on press
 * and back to the base scale on release.
 */
using System.Collections.Generic;

using UnityEngine;

public class VirtualInput : Element
{
	public enum Offset
	{
		Center,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
	
	public const float EXTRA_SCALE = 1.00f;

	WMRect 			_rect 		= null;
	INPUT_TYPE 		_id			= INPUT_TYPE.MOUSE;
	bool 			_active		= false;
	bool			_hasTouch	= false;
	bool 			_enabled	= false;


	public bool enabled
	{
		get { return _enabled; }
		set { _enabled = value; }
	}

	WMTweener 		_tween		= null;
	/// <summary>
	/// Scale that the press and release tweens are computed from; setScale replaces it.
	/// </summary>
	WMPoint 		_baseScale	= null;
	Offset 			_offset		= Offset.Center;

	public VirtualInput(INPUT_TYPE inputType, WMTweener tween, ASSET asset = ASSET.NONE, SPRITE sprite = SPRITE.NONE, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = VirtualInput.EXTRA_SCALE, float scaleX = 0, float scaleY = 0, float scaleZ = 0, Offset offset = Offset.Center)
		: base(asset, sprite, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
		_offset = offset;
		_tween	= tween;
		_id 	= inputType;
		_rect 	= new WMRect(0, 0, 0, 0);

		_enabled		= true;
        _active			= false;
		_hasTouch		= false;

		// If any per-axis value is nonzero, all three axes come from scaleX/Y/Z; otherwise the
		// uniform scale fills all three.
		if (scaleX != 0 || scaleY != 0 || scaleZ != 0)
		{
			_baseScale = new WMPoint(scaleX, scaleY, scaleZ);
		}
		else
		{
			_baseScale = new WMPoint(scale, scale, scale);
		}

		// The sprite's bounds give the first rect size; with no sprite the rect stays 0x0 until
		// setCustomRectSize gives it a size.
		if (_sprite != null)
		{
			_rebuildRect(_sprite.bounds.size.x, _sprite.bounds.size.y);
		}
		
		// Runs last, so subclass overrides already see _rect, _tween and _baseScale set.
		_defaultInit();
	}
	
	public override void dispose()
	{
		_rect		= null;
		_tween		= null;
		
		base.dispose();
	}

	/// <summary>
	/// Passing -1 keeps that dimension, and other sizes are doubled. With a 1x1 sprite the rect is
	/// 2x2, and Center at root (5,3) gives an origin of (4,-4), because rect space uses negated
	/// world y.
	/// </summary>
	void _rebuildRect(float pW, float pH)
	{
		if (pW != -1)
		{
			_rect.width 	= pW * 2;
		}

		if (pH != -1)
		{
			_rect.height 	= pH * 2;
		}

		float spriteW = _sprite != null ? _sprite.bounds.size.x : 0;
		float spriteH = _sprite != null ? _sprite.bounds.size.y : 0;


		switch (_offset)
		{
		case Offset.Center:
			_rect.toXY(_rootTransform.position.x - (_rect.width * 0.5f), -_rootTransform.position.y - (_rect.height * 0.5f));
			break;
		// The corner cases line up one rect edge per axis with a sprite edge, so the enlarged area
		// reaches out toward the named corner.
		case Offset.BottomLeft:
			_rect.toXY(_rootTransform.position.x - (_rect.width - (spriteW * 0.5f)), -_rootTransform.position.y - (spriteH * 0.5f));
			break;
		case Offset.BottomRight:
			_rect.toXY(_rootTransform.position.x - (spriteW * 0.5f), -_rootTransform.position.y - (spriteH * 0.5f));
			break;
		case Offset.TopLeft:
			_rect.toXY(_rootTransform.position.x - (_rect.width - (spriteW * 0.5f)), -_rootTransform.position.y - (_rect.height - (spriteH * 0.5f)));
			break;
		case Offset.TopRight:
			_rect.toXY(_rootTransform.position.x - (spriteW * 0.5f), -_rootTransform.position.y - (_rect.height - (spriteH * 0.5f)));
			break;
		}
	}

	public void setCustomRectSize(float pW, float pH)
	{
		_rebuildRect(pW, pH);
	}

	public override void update(float dt)
	{
		base.update(dt);

		if (!_enabled)
		{
			if (_active)
			{
				WMCloud.instance.input.setVirtual(_id, false);
				_hasTouch = false;
				_defaultBehavior(dt);
				_active = false;
			}
			return;
		}
		
		// Runs every frame with -1,-1 so the rect follows the transform and keeps its size.
		_rebuildRect(-1, -1);

		_hasTouch = false;

		// There is no break, so every pointer over the control is consumed, not only the first.
		// Each pointer is projected at the control's z before the test.
		foreach(WMPointer pointer in WMCloud.instance.input.multiTouch.Values)
		{
			if (_rect.containsWMPoint(pointer.viewportAtZ(_pos.z)))
			{
				_hasTouch = true;
				pointer.consumed = true;
			}
		}

		// Only changes are sent; a held touch is not reported again on each frame.
		if (_hasTouch && !_active)
		{
			WMCloud.instance.input.setVirtual(_id, true);
		}
		else if (!_hasTouch && _active)
		{
			WMCloud.instance.input.setVirtual(_id, false);
		}

		_defaultBehavior(dt);

		// This must come after _defaultBehavior, which relies on _active still holding the
		// previous frame's state.
		_active = _hasTouch;
	}

	protected virtual void _defaultInit()
	{
	}

	protected virtual void _defaultBehavior(float dt)
	{
		if (_hasTouch && !_active)
		{
			_tween.tween(this, 0.1f, new Dictionary<string, float>() { {"scaleX", 1.1f * _baseScale.x }, { "scaleY", 1.1f * _baseScale.y }, { "scaleZ", 1.1f * _baseScale.z } });
		}
		else if (!_hasTouch && _active)
		{
			_tween.tween(this, 0.1f, new Dictionary<string, float>() { {"scaleX", _baseScale.x }, { "scaleY", _baseScale.y }, { "scaleZ", _baseScale.z } });
		}
	}

	/// <summary>
	/// Applies the new scale at once, with no tween; later press and release tweens use it as their
	/// base.
	/// </summary>
	public void setScale(float pX, float pY, float pZ = 1)
	{
		_baseScale.to(pX, pY, pZ);
		
		scaleX = _baseScale.x;
		scaleY = _baseScale.y;
		scaleZ = _baseScale.z;
	}
}
