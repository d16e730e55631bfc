/*
 * Scene button that turns global mouse input into a press state machine and reports what happens
 * through its own event dispatcher. Each pointer event is tested twice. The first test is against
 * a rectangle built from the hit size that _buildHitBox measures. The second is a raycast that
 * must land on one of the button's own colliders, so overlapping buttons don't both react. A press
 * inside moves the state to DOWN, and a release still inside becomes a click, which dispatches
 * BUTTON_CLICK locally and may raise flow or custom events on the global dispatcher. Hover and
 * press feedback are scale tweens relative to a stored base scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonBase : Element
{
	/// <summary>
	/// Multiplier on every feedback tween duration: 2.0 * 0.025 gives 0.05 seconds for hover and
	/// press, and 2.0 * 0.05 gives 0.1 seconds for the release.
	/// </summary>
	public const float EXTRA_SCALE = 2.0f;

	protected WMTweener _tween;
	private WMRect _hitRect;
	/// <summary>
	/// Resting scale that the feedback tweens return to and that the hit rectangle is multiplied
	/// by; captured from the current scale in the constructor and changed by setScale.
	/// </summary>
	private WMPoint _buttonScaleBase;
	protected WMPoint _buttonHitboxOffset;

	protected BUTTON_STATE _state;
    private WMEventDispatcher _dispatcher;
    /// <summary>
    /// Payload sent with every event this button dispatches; it always holds "button" mapped to
    /// this instance, plus any keys added with addDispatchData.
    /// </summary>
    private WMDictionary<String, object> _dispatchData;
    private float _hitRectW;
    private float _hitRectH;
	protected bool _wideHitBox;
    protected bool _containsInput;
    private bool _flagDragged;
    protected bool _flagEnabled;
	protected SOUND _clickNoise;

	private bool _flagIsBouncing;
	
	public ButtonBase(WMTweener tween, SPRITE sprite = SPRITE.NONE, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1, float scaleX = 0, float scaleY = 0, float scaleZ = 0, bool wideHitBox = false, SOUND clickNoise = SOUND.metal_sword_hone3) : base(ASSET.NONE, sprite, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
		_dispatcher = new WMEventDispatcher();
		_dispatchData = new WMDictionary<string, object>();
		_tween = tween;
		addDispatchData("button", this);
		_wideHitBox = wideHitBox;
		_containsInput = false;
		_flagDragged = false;
		_flagEnabled = false;
		_state = BUTTON_STATE.UP;
		_flagIsBouncing = false;
		_buttonHitboxOffset = new WMPoint(0,0,0);
		_clickNoise = clickNoise;
		enable();
		// Every button subscribes to the global input event, so each one sees every pointer event
		// and must filter them itself; dispose removes the subscription.
		WMCloud.instance.input.inputEvent += _onEventInput;
		_buttonScaleBase = new WMPoint(this.scaleX, this.scaleY, this.scaleZ);
		render();
    }

	public override void dispose()
	{
		// stopBounce needs _tween, so it must run before _tween is cleared.
		stopBounce();
		_tween = null;
		disable();
		WMCloud.instance.input.inputEvent -= _onEventInput;
		_hitRect = null;
		_buttonScaleBase = null;
        _dispatcher.dispose();
        _dispatcher = null;
        _dispatchData = null;
		base.dispose();
	}

    public WMEventDispatcher dispatcher
    {
        get { return _dispatcher; }
    }

    public WMPoint buttonBaseScale
    {
        get { return _buttonScaleBase; }
        set { _buttonScaleBase = value; }
    }

	public WMPoint buttonHitboxOffset
	{
		get { return _buttonHitboxOffset; }
	}

	public bool containsInput
    {
        get { return _containsInput; }
    }

    public bool isEnabled
    {
        get { return _flagEnabled; }
    }

    /// <summary>
    /// Turning the colliders back on matters because _depthTest only counts raycast hits on them.
    /// </summary>
    public virtual void enable()
    {
		alpha = 1;
        _flagEnabled = true;

        foreach(Collider c in _colliders) c.enabled = true;

        _renderUp();
    }

    /// <summary>
    /// Half alpha marks the button as disabled. With the flag off, _depthTest fails, so no press or
    /// hover can start, and _renderOver and _renderDown ignore calls.
    /// </summary>
    public virtual void disable()
    {
		alpha = 0.5f;
		_flagEnabled = false;

        foreach(Collider c in _colliders) c.enabled = false;

        _renderDisabled();
    }

    /// <summary>
    /// ScreenBase uses this to attach the button's cursor index as "c_index" to every event.
    /// </summary>
    public void addDispatchData(String pId, object pData)
    {
        _dispatchData.Add(pId, pData);
    }
	
	protected override void _buildAsset( ASSET pAsset = ASSET.NONE, string pId = "", SPRITE pSprite = SPRITE.NONE ) 
	{
		base._buildAsset( pAsset, pId, pSprite );
		
		// Hit box sizing runs right after the asset is built because it reads the colliders or
		// sprite bounds that the build produces.
		_buildHitBox(_wideHitBox);
	}

	/// <summary>
	/// Chooses the hit size in priority order: custom sizes from the _CUSTOM_HIT hooks, then the
	/// first existing collider's bounds, then the sprite's bounds. Custom sizes are never doubled.
	/// If no case applies, the sizes stay at zero. _hitRect is created only here, and
	/// testMouseInput depends on it.
	/// </summary>
	protected void _buildHitBox(bool wideHitBox)
	{
        // Both custom values must be nonzero; overriding only one falls through to the other
        // cases.
        if (_CUSTOM_HIT_HEIGHT() != 0 && _CUSTOM_HIT_WIDTH() != 0)
        {
            _hitRectW = _CUSTOM_HIT_WIDTH();
            _hitRectH = _CUSTOM_HIT_HEIGHT();

            // A kinematic, gravity-free rigidbody keeps physics from moving the button while its
            // collider stays available to the raycast in _depthTest.
            Rigidbody rigidBody = _root.AddComponent<Rigidbody>();
            rigidBody.useGravity = false;
            rigidBody.isKinematic = true;

            BoxCollider boxCollider = _root.AddComponent<BoxCollider>();
            boxCollider.transform.localPosition = new Vector3(0, _hitRectH / 2f, 0);
            boxCollider.size = new Vector3(_hitRectW, _hitRectH, 0.1f);

            // The collider list is refreshed so _depthTest and enable/disable include the new box.
            _colliders = _root.GetComponentsInChildren<BoxCollider>();
        }
		else if(_colliders != null && _colliders.Length > 0 && _colliders[0] != null)
		{
			// Colliders that come with the asset are only measured; no components are added in
			// this case.
			if(wideHitBox)
			{
				_hitRectW = _colliders[0].bounds.size.x * 2;
				_hitRectH = _colliders[0].bounds.size.y * 2;
			}
			else
			{
				_hitRectW = _colliders[0].bounds.size.x;
				_hitRectH = _colliders[0].bounds.size.y;
			}
		}
		else if(_sprite != null)
		{
			// A wide hit box doubles both measured sides; for example, a 40 by 20 sprite gives an
			// 80 by 40 hit area.
			if(wideHitBox)
			{
				_hitRectW = _sprite.bounds.size.x * 2;
				_hitRectH = _sprite.bounds.size.y * 2;
			}
			else
			{
				_hitRectW = _sprite.bounds.size.x;
				_hitRectH = _sprite.bounds.size.y;
			}

			Rigidbody rigidBody = _root.AddComponent<Rigidbody>();
			rigidBody.useGravity = false;
			rigidBody.isKinematic = true;

			BoxCollider boxCollider = _root.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3(_hitRectW, _hitRectH, 0.1f);

			_colliders = _root.GetComponentsInChildren<BoxCollider>();
		}

        _hitRect = new WMRect(0, 0, 0, 0);	   
    }

    /// <summary>
    /// Overrides the hit size at runtime. If there is no rigidbody yet, a rigidbody and a box
    /// collider are added; otherwise the existing box collider is resized. A nonzero pCenter
    /// offsets the collider center diagonally, so pCenter 5 gives a center of (-5, 5, 0).
    /// </summary>
    public void customHitBox(float pX, float pY, float pCenter = 0)
    {
        _hitRectW = pX;
        _hitRectH = pY;

        if(_root.GetComponent<Rigidbody>() == null)
		{
            Rigidbody rigidBody = _root.AddComponent<Rigidbody>();
			rigidBody.useGravity = false;

            BoxCollider boxCollider = _root.AddComponent<BoxCollider>();
			boxCollider.size = new Vector3(_hitRectW, _hitRectH, 0.1f);

			_colliders = _root.GetComponentsInChildren<BoxCollider>();
		}
		else
		{
			BoxCollider boxCollider = _root.GetComponent<BoxCollider>();
			boxCollider.size = new Vector3(_hitRectW, _hitRectH, 0.1f);
		}

        if (pCenter != 0)
        {
            BoxCollider boxCollider = _root.GetComponent<BoxCollider>();
            boxCollider.center = new Vector3(-pCenter, pCenter, 0);
        }
    }

    /// <summary>
    /// Rectangle test in viewport space. The stored hit size is scaled by the absolute base scale
    /// and centered on the root position, with y negated to match viewport coordinates, then
    /// shifted by buttonHitboxOffset. Example: a width of 100, a base x scale of -2 and a root x of
    /// 50 give a 200-wide rectangle starting at x = -50 plus the offset. A missing or already
    /// consumed pointer never hits.
    /// </summary>
    public bool testMouseInput(WMPointer pPointer)
    {		
        if( pPointer == null || pPointer.consumed )
        {
            return false;
        }

		_hitRect.width = _hitRectW * Mathf.Abs(_buttonScaleBase.x);
		_hitRect.height = _hitRectH * Mathf.Abs(_buttonScaleBase.y);
        _hitRect.x = _rootTransform.position.x - (_hitRect.width * 0.5f) + buttonHitboxOffset.x;
        _hitRect.y = -_rootTransform.position.y - (_hitRect.height * 0.5f) + buttonHitboxOffset.y;

        return _hitRect.containsWMPoint(pPointer.viewportAtZ(0));
    }

    protected virtual void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        switch(pInput)
        {
            case INPUT_TYPE.MOUSE:

                WMPoint worldPoint = pPointer.viewportAtZ(0);

				// Refreshed on every mouse event before the phase is handled, so later phases see
				// where the pointer currently is.
				_containsInput = testMouseInput(pPointer);

                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:

                        switch(_state)
                        {
                            case BUTTON_STATE.UP:
                            case BUTTON_STATE.OVER:
                            case BUTTON_STATE.CLICK:

                                // Pressing needs both the rectangle test and the raycast, so a
                                // button behind another collider on the same layer is not pressed.
                                if(_containsInput && _depthTest(worldPoint))
                                {
                                    _state = BUTTON_STATE.DOWN;

                                    _onDown(pPointer.currentPos.x, pPointer.currentPos.y);
                                }
                                break;
                        }

                        break;

                    case INPUT_PHASE.MOVE:

                        switch(_state)
                        {
                            case BUTTON_STATE.UP:

                                // Hover starts only from UP, so a held button doesn't switch to
                                // OVER while the pointer moves.
                                if(_containsInput && _depthTest(worldPoint))
                                {
                                    _state = BUTTON_STATE.OVER;

                                    _onOver();
                                }
                                break;

                            case BUTTON_STATE.OVER:

                                if(!_containsInput || !_depthTest(worldPoint))
                                {
                                    _state = BUTTON_STATE.UP;

                                    _onOut();
                                }
                                break;
                        }

                        break;

                    case INPUT_PHASE.UP:

                        switch(_state)
                        {
                            case BUTTON_STATE.DOWN:

                                // Release is checked against the rectangle only, without the
                                // raycast. Releasing outside cancels the press: the scale is
                                // restored and no click happens.
                                if(_containsInput)
                                {
                                    _state = BUTTON_STATE.UP;

                                    _onUp(pPointer.currentPos.x, pPointer.currentPos.y);
                                }
                                else
                                {
                                    _state = BUTTON_STATE.UP;

                                    _renderReturnUp();
                                }

                                break;
                        }

                        break;
                }

                break;
        }
	}

    /// <summary>
    /// Casts a ray along +z from z = -100 at the pointer position, with y negated back to world
    /// space. It succeeds only when the collider hit is one of this button's own. Disabled buttons
    /// always fail.
    /// </summary>
    protected bool _depthTest(WMPoint pPoint)
    {
        if(!_flagEnabled)
        {
            return false;
        }

        // 256 is 1 << 8, so only colliders on layer 8 can be hit.
        int layerMask = 256;

        RaycastHit hit;
        Vector3 origin = new Vector3(pPoint.x, -pPoint.y, -100);
        if (Physics.Raycast(origin, Vector3.forward, out hit, Mathf.Infinity, layerMask))
        {
            foreach(Collider c in _colliders)
            {
                if(c == hit.collider) return true;
            }
        }
        else
        {
            // On a miss, the ray is drawn in the scene view for 10 seconds.
            Debug.DrawRay(origin, Vector3.forward, Color.green, 10);
        }

        return false;
    }

    /// <summary>
    /// Overridable hooks; returning nonzero from both size hooks switches _buildHitBox to a custom
    /// box.
    /// </summary>
    protected virtual float _CUSTOM_HIT_WIDTH() { return 0; }
    protected virtual float _CUSTOM_HIT_HEIGHT() { return 0; }
    protected virtual bool _DO_DISPATCH() { return true; }
    protected virtual EVENT _CLICK_EVENT() { return EVENT.BUTTON_CLICK; }
    protected virtual string _CLICK_FLOW() { return string.Empty; }

    /// <summary>
    /// Entry points for non-pointer control such as ScreenBase's cursor navigation; they skip the
    /// press state machine and its enabled check.
    /// </summary>
    public void externalClick()
    {
        _doClick();
    }

    public void externalOver()
    {
        _renderOver();
    }

    public void externalLeave()
    {
        _renderOut();
    }

    /// <summary>
    /// Subclasses can silence all local events by overriding _DO_DISPATCH to return false.
    /// </summary>
    protected void _dispatch(EVENT pId)
    {
        if (!_DO_DISPATCH()) return;
        _dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(pId, _dispatchData));
    }

    protected virtual void _click()
    {
        _doClick();
    }

    private void _clickEaseComplete(params object[] pParams)
    {
        if(_containsInput)
        {
            _state = BUTTON_STATE.OVER;

            _renderOver();
        }
        else
        {
            _state = BUTTON_STATE.UP;
        }
    }

    /// <summary>
    /// BUTTON_CLICK is always dispatched locally. A non-empty _CLICK_FLOW raises FLOW on the global
    /// dispatcher with that id. A _CLICK_EVENT override raises its event globally too, while the
    /// default BUTTON_CLICK stays local only.
    /// </summary>
    protected virtual void _doClick()
    {
        _dispatch(EVENT.BUTTON_CLICK);

        if(_CLICK_FLOW() != string.Empty)
        {
            WMCloud.instance.dispatcher.dispatchEvent(
                WMEvent.EventWithKeysAndObjects(
                    EVENT.FLOW,
                    "id", _CLICK_FLOW()
                )
            );
        }

        if(_CLICK_EVENT() != EVENT.BUTTON_CLICK)
        {
            WMCloud.instance.dispatcher.dispatchEvent(
                WMEvent.EventWithKeysAndObjects(
                        _CLICK_EVENT()
                )
            );
        }
    }

    private void _onDown(float pX, float pY)
    {
        _renderDown();
	    _dispatch(EVENT.BUTTON_DOWN);
		_playSoundClick();
    }

    /// <summary>
    /// The scale starts returning, then the click runs, then BUTTON_UP is dispatched, so listeners
    /// see the click before the release event.
    /// </summary>
    private void _onUp(float pX, float pY)
    {
        _renderReturnUp();
        _click();

        if(_flagDragged)
        {
            _onCancelDrag();
        }

        _dispatch(EVENT.BUTTON_UP);
    }

    private void _onOver()
    {
        _renderOver();
	    _dispatch(EVENT.BUTTON_OVER);
    }

    private void _onOut()
    {
        _renderOut();
        _dispatch(EVENT.BUTTON_OUT);
    }

    private void _onDrag()
    {
        _flagDragged = true;
        _dispatch(EVENT.BUTTON_DRAG);
    }

    private void _onCancelDrag()
    {
        _flagDragged = false;
        _dispatch(EVENT.BUTTON_CANCEL_DRAG);
    }

    private void _onDrop()
    {
        _flagDragged = false;
        _dispatch(EVENT.BUTTON_DROP);
    }

	/// <summary>
	/// Plays the click noise with 0.3 as the second argument and a final argument of 0.75 plus a
	/// random amount up to 0.25, so that argument varies from press to press.
	/// </summary>
	protected virtual void _playSoundClick()
	{
		WMCloud.instance.sound.playClip(_clickNoise, 0.3f, true, false, false, 0.75f + WMCloud.instance.random.getRandomFloat(0f, 0.25f));
	}
	
	protected virtual void _playSoundOver()
	{

	}

	protected virtual void _renderUp() {}

	/// <summary>
	/// Grows to 1.05 times the base x scale; only the x component of the base scale feeds the
	/// uniform "scale" tween.
	/// </summary>
	protected virtual void _renderOver() 
	{
		if(!_flagEnabled)
		{
			return;
		}
		_tween.tween(this, ButtonBase.EXTRA_SCALE * 0.025f, new Dictionary<String, float>{ { "scale", 1.05f * _buttonScaleBase.x } }, true, EASE.EASE_QUAD_OUT);
	}

	/// <summary>
	/// Unlike _renderOver, this runs even when the button is disabled. If a bounce was active it
	/// restarts, so the pulse resumes once hover ends.
	/// </summary>
	protected virtual void _renderOut() 
	{
		_tween.tween(this, ButtonBase.EXTRA_SCALE * 0.025f, new Dictionary<String, float>{ { "scale", 1f * _buttonScaleBase.x } }, true, EASE.EASE_QUAD_OUT);

		if(_flagIsBouncing)
		{
			startBounce();
		}
	}

	/// <summary>
	/// Updates both the base scale and the current scale, so later hover and press tweens and the
	/// hit rectangle use the new size.
	/// </summary>
	public void setScale(float inX, float inY)
	{
		_buttonScaleBase.x = inX;
		_buttonScaleBase.y = inY;
		scaleX = inX;
		scaleY = inY;
		
		_postRender();
	}

	/// <summary>
	/// Shrinks to 0.9 times the base x scale while pressed.
	/// </summary>
	protected virtual void _renderDown() 
	{
		if(!_flagEnabled)
        {
			return;
        }
		_tween.tween(this, ButtonBase.EXTRA_SCALE * 0.025f, new Dictionary<String, float>{ { "scale", 0.9f * _buttonScaleBase.x } }, true, EASE.EASE_QUAD_OUT);
	}

    /// <summary>
    /// Takes twice as long as the hover and press tweens.
    /// </summary>
    protected virtual void _renderReturnUp()
    {
		_tween.tween(this, ButtonBase.EXTRA_SCALE * 0.05f, new Dictionary<String, float>{ { "scale", 1f * _buttonScaleBase.x } }, true, EASE.EASE_QUAD_OUT);
		_renderUp();
    }

    protected virtual void _renderDisabled() {}

	/// <summary>
	/// The flag lets _renderOut restart the bounce after a hover.
	/// </summary>
	public void startBounce()
	{
		_flagIsBouncing = true;

		WMTweenUtils.recursiveBounceOut(this, _tween, 1.03f);
	}

	public void stopBounce()
	{
		_flagIsBouncing = false;

		// Stops tweens on this button through the tweener, including any feedback tween in
		// progress.
		_tween.stopObject(this);
	}
}
