/*
 * Half-transparent swipe prompt that points up or down at random. enable fades it in and then
 * shows the helper text. tapped deactivates it, hides the text and tweens it off-screen in its
 * direction before flagging it for deletion.
 */
using System.Collections.Generic;
using UnityEngine;

class SwipeArrow: Element
{
	private WMTweener _tween;
	private WMRect _hitbox;
	private TextLocalized _helper;
	private bool _isActive;
	private DIRECTION _direction;

	public SwipeArrow(WMTweener pTween, ASSET asset = 0) : base(asset, SPRITE.NONE, "Element", 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 1f) 
	{
		_tween = pTween;
		// The hitbox is a 130 by 390 rect centred on the position at construction and does not
		// follow later moves.
		_hitbox = new WMRect(pos.x - 65, pos.y - 195, 130, 390);
		_helper = addElement(new TextLocalized("swipe", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0));

		_helper.visible = false;
		_isActive = false;

		// Both results of the pick are handled, and the chosen direction also decides where tapped
		// sends the arrow.
		switch (WMCloud.instance.random.getRandomInt(0, 1, ""))
		{
			case 0:
				_direction = DIRECTION.DOWN;
				break;
			case 1:
				_direction = DIRECTION.UP;
				break;
		}

		if(_direction == DIRECTION.DOWN)
		{
			scaleY = -1;
			_helper.scaleY *= -1;
		}

		alpha = 0.5f;
	}

	public override void dispose()
	{
		base.dispose();
		_tween = null;
		_hitbox = null;
		_helper = null;
	}

	public WMRect hitbox
	{
		get { return _hitbox; }
	}

	public bool isActive
	{
		get { return _isActive; }
	}

	public DIRECTION direction
	{
		get { return _direction; }
	}

	public void enable()
	{
		_isActive = true;
		_tween.tween(this, 0.2f, new Dictionary<string,float>() { {"alpha", 1f}, }, true, EASE.LINEAR).onComplete ( 
			delegate { 
				_helper.visible = true;
			}
		);
	}

	public void tapped()
	{
		_isActive = false;

		_helper.visible = false;
		_tween.tween(this, 0.35f, new Dictionary<string,float>() { {"y", _direction == DIRECTION.DOWN ? -600 : 1000} }, true, EASE.LINEAR).onComplete (
			delegate {
				doDelete = true;
			}
		);
	}
}
