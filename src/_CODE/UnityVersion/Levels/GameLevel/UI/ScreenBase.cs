/*
 * Base for a UI screen that owns an element manager and a tweener, steps both each frame and moves
 * through the IN, OPEN and CLOSE states with overridable hooks. The constructor builds the screen
 * and then enters IN. The base _openScreen switches straight to OPEN, and the base _closeScreen
 * only marks the screen for deletion. Input is handled only while the screen is OPEN and on top: a
 * mouse press plays a spark and a sound at the pointer, and gamepad left, right and confirm move a
 * cursor across registered buttons and click the selected one. Mouse hover over a registered
 * button moves the same cursor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenBase
{
	/// <summary>
	/// Seconds during which further gamepad cursor moves are ignored after any cursor change;
	/// counted down in update.
	/// </summary>
	private const float _CURSOR_TIMEOUT = 0.15f;

	protected WMTweener _tween;
	protected List<ButtonBase> _cursorButtons;
	protected ElementManager _elementManager;
	private AnimatedElement _cursorIcon;
	private List<WMPoint> _cursorOffset;

    protected Element _sparkParticle;
    protected ParticleSystem _sparkSystem;
    private WMPoint _inputPoint;

	protected SOUND _clickNoise = ConstantsApp.CLICK_NOTHING_SOUND;

	protected SCREEN _id = 0;
	protected SCREEN_STATE _state = 0;
	protected bool _isOnTop;
	private float _cursorChangeTimeout;
	private int _cursorIndex;
	/// <summary>
	/// Equals the number of registered cursor buttons minus one, since it starts at -1 and grows by
	/// one per _addCursorButton.
	/// </summary>
	private int _cursorIndexMax;
	protected bool _doDelete;

	public ScreenBase(SCREEN pId, Transform pParent)
	{
		_elementManager = new ElementManager(string.Empty + pId, 8);
		_elementManager.rootTransform.parent = pParent;
		_id = pId;
		_isOnTop = false;
		_tween = new WMTweener();
		BoxCollider boxCollider = _elementManager.root.AddComponent<BoxCollider>();
		boxCollider.size = new Vector3(ConstantsApp.STAGE_WIDTH, ConstantsApp.STAGE_HEIGHT, 1);
		boxCollider.center = new Vector3(0, 0, 8);
		_cursorChangeTimeout = -1;
		_cursorIndexMax = -1;
		_cursorIndex = 0;
		_cursorIcon = null;
		_cursorButtons = new List<ButtonBase>();
		_cursorOffset = new List<WMPoint>();

        // The spark effect starts stopped; mouse presses move it to the pointer and play it
        // briefly.
        _sparkParticle = _elementManager.addElement(new Element(ASSET.ui_button_tap_spark_1, SPRITE.NONE, "Element", 0, 0, -100));
        _sparkSystem = _sparkParticle.root.GetComponent<ParticleSystem>();
        _sparkSystem.Stop();

		_inputPoint = new WMPoint(0, 0, 0);

		// These virtual calls run from the base constructor, so subclass overrides execute before
		// the subclass constructor body. _buildScreen must register the cursor buttons, because
		// _initializeCursorIndex runs right after it.
		_buildScreen();
		_onViewportResize();
		// Reset to NONE first because _setState ignores a state equal to the current one; the
		// change to IN then calls _openScreen.
		_state = SCREEN_STATE.NONE;
		_setState(SCREEN_STATE.IN);
		_initializeCursorIndex();
		_addEventListeners();
		WMCloud.instance.input.inputEvent += _onEventInput;
	}

	/// <summary>
	/// Highlights the default button (the one set by pSetDefault, else index 0). Passing the same
	/// index as old and new leaves it and then enters it, ending on the hover tween.
	/// </summary>
	protected void _initializeCursorIndex()
	{
		if(_cursorButtons.Count > 0)
		{
			_updateCursorIndex(0, _cursorIndex);
		}
	}

	public virtual void dispose()
	{
		// Input is unsubscribed first so a disposed screen stops reacting; the global listeners
		// are removed last.
		WMCloud.instance.input.inputEvent -= _onEventInput;
		_tween.dispose();
		_tween = null;
		_cursorButtons = null;
		_cursorIcon = null;
		_cursorOffset = null;
		_elementManager.dispose();
		_elementManager = null;
        _sparkParticle = null;
        _sparkSystem = null;
		_inputPoint = null;
		_removeEventListeners();
	}

	public SCREEN id
	{ 
		get{ return _id; }
	}

	public SCREEN_STATE state
	{
		get{ return _state; }
		set{ _setState(value); }
	}

	public bool isOnTop
	{
		get{ return _isOnTop; }
		set
		{
			_isOnTop = value;
		}
	}
	
	public bool doDelete
	{
		get{ return _doDelete; }
		set{ _doDelete = value; }
	}

	public void setPos(float pZ)
	{
		_elementManager.rootTransform.position = new Vector3(0, 0, pZ);
	}

	protected virtual void _buildScreen(){}
	protected virtual void _onViewportResize(){}

	protected virtual void _openScreen() 
	{
		_onOpenComplete();
	}

	protected virtual void _onScreenOpen()
	{

	}

	protected virtual void _closeScreen() 
	{
		_onCloseComplete();
	}

	protected virtual void _updateIn(float dt){}

	protected virtual void _updateOpen(float dt){}

	protected virtual void _updateClose(float dt){}

	protected virtual void _onOpenComplete(params object[] pParams){  _setState(SCREEN_STATE.OPEN);  }
	protected virtual void _onCloseComplete(params object[] pParams){  _doDelete = true;  }

	/// <summary>
	/// Calls with the current state are ignored, so a hook runs only on an actual change. NONE has
	/// no hook.
	/// </summary>
	protected virtual void _setState(SCREEN_STATE pState)
	{
		if(_state == pState) return;
        _state = pState;

		switch(_state)
		{
			case SCREEN_STATE.IN:
				_openScreen();
				break;
			case SCREEN_STATE.OPEN:
				_onScreenOpen();
				break;
			case SCREEN_STATE.CLOSE:
				_closeScreen();
				break;
		}
	}

	/// <summary>
	/// Tweens and elements advance before the state-specific update. The cursor cooldown only
	/// counts down here, so while update isn't called, cursor moves stay blocked.
	/// </summary>
	public virtual void update(float dt)
	{
		_tween.update(dt);

		_elementManager.update(dt);

		switch(_state)
		{
			case SCREEN_STATE.IN:
				_updateIn(dt);
				break;
			case SCREEN_STATE.OPEN:
				_updateOpen(dt);
				break;
			case SCREEN_STATE.CLOSE:
				_updateClose(dt);
				break;
		}
		
		if(_cursorIcon != null)
		{
			if(_isOnTop)
			{
				_cursorIcon.alpha = 1;
			}
			else
			{
				_cursorIcon.alpha = 0;
			}
		}
		
		if(_cursorChangeTimeout > 0)
		{
			_cursorChangeTimeout -= dt;
		}
	}

	protected virtual void _addEventListeners() 
    {
		WMCloud.instance.dispatcher.addEventListener(EVENT.VIEWPORT_RESIZE, _onEventViewportResize);
		WMCloud.instance.dispatcher.addEventListener(EVENT.FADE_IN_COMPLETE, _onEventFadeInComplete);
		WMCloud.instance.dispatcher.addEventListener(EVENT.FADE_OUT_COMPLETE, _onEventFadeOutComplete);
	}

	protected virtual void _removeEventListeners() 
    {
		WMCloud.instance.dispatcher.removeEventListener(EVENT.VIEWPORT_RESIZE, _onEventViewportResize);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.FADE_IN_COMPLETE, _onEventFadeInComplete);
		WMCloud.instance.dispatcher.removeEventListener(EVENT.FADE_OUT_COMPLETE, _onEventFadeOutComplete);
	}

	private void _onEventViewportResize(WMEvent pEvent)
    {
		_onViewportResize();
	}

	private void _onEventFadeInComplete(WMEvent pEvent)
    {
		_onFadeInComplete();
	}

	private void _onEventFadeOutComplete(WMEvent pEvent)
    {
		_onFadeOutComplete();
	}

	protected virtual void _onFadeInComplete(){}

	protected virtual void _onFadeOutComplete(){}

	protected virtual void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Screens that are not OPEN or not on top ignore input. Only DOWN phases act.
		if(_state != SCREEN_STATE.OPEN || !_isOnTop)
		{
			return;
		}

		switch(pInput)
        {
            case INPUT_TYPE.MOUSE:
                switch(pPhase)
                {
                    case INPUT_PHASE.DOWN:

                        // The spark is placed at the pointer projected at z = -100 and stopped by
                        // a 0.25-second timer on this screen's tweener.
                        _inputPoint = pPointer.viewportAtZ(-100);
                        _sparkParticle.pos.x = _inputPoint.x;
                        _sparkParticle.pos.y = _inputPoint.y;
                        _sparkSystem.Play();
                        _tween.timer(0.25f).onComplete(() => { _sparkSystem.Stop(); } );
                        WMCloud.instance.sound.playClip(_clickNoise, 0.1f, false, false, false, 0.75f + WMCloud.instance.random.getRandomFloat(0f, 0.35f));

                        break;
                }

                break;

			case INPUT_TYPE.LEFT_FIRE_RSTICK:
			case INPUT_TYPE.LEFT_FIRE_LSTICK:
			case INPUT_TYPE.LEFT_FIRE_DPAD:

				switch(pPhase)
				{
					case INPUT_PHASE.DOWN:

						_cursorDec();

						break;
				}

				break;

			case INPUT_TYPE.RIGHT_FIRE_RSTICK:
			case INPUT_TYPE.RIGHT_FIRE_LSTICK:
			case INPUT_TYPE.RIGHT_FIRE_DPAD:

				switch(pPhase)
				{
					case INPUT_PHASE.DOWN:

						_cursorInc();

						break;
				}

				break;

			case INPUT_TYPE.CONFIRM:

				switch(pPhase)
				{
					case INPUT_PHASE.DOWN:

						_clickCurrentCursorButton();
						
						break;
				}

				break;
		}
	}
	
	/// <summary>
	/// Registers a button for cursor navigation. Its index goes into the button's payload as
	/// "c_index", so a BUTTON_OVER from mouse hover can move the cursor to it. The offset, default
	/// (-130, 0), positions the cursor icon relative to the button.
	/// </summary>
	protected ButtonBase _addCursorButton(ButtonBase pButton, bool pSetDefault = false, float offsetX = -130, float offsetY = 0)
	{
		_cursorButtons.Add(pButton);
		pButton.addDispatchData("c_index", _cursorButtons.Count - 1);
		pButton.dispatcher.addEventListener (EVENT.BUTTON_OVER, _onButtonOver);
		_cursorOffset.Add(new WMPoint(offsetX, offsetY, 0));
		
		if(pSetDefault)
		{
			_cursorIndex = _cursorButtons.Count - 1;
		}
		
		_cursorIndexMax++;
		
		return pButton;
	}

	protected void _onButtonOver(WMEvent pEvent)
	{
		if(!_isOnTop)
		{
			return;
		}
		
		// Hover moves the cursor immediately and does not wait for the cooldown.
		_updateCursorIndex(_cursorIndex, pEvent.data.getInt("c_index"));
	}
	
	/// <summary>
	/// The setter is ignored while the cooldown runs, but the getter simply returns the index.
	/// </summary>
	protected int _currentCursorIndex
	{
		get{ return _cursorIndex; }
		set
		{
			if(_cursorChangeTimeout > 0)
			{
				return;
			}
			
			_updateCursorIndex(_cursorIndex, value);
		}
	}

	protected int _cursorMaxIndex
	{
		get{ return _cursorIndexMax; }
	}
	
	/// <summary>
	/// Steps forward, skipping disabled buttons, and stops after a full loop if all others are
	/// disabled. With pCycle the index wraps from the end to 0; otherwise it clamps at the last
	/// button. Example: three buttons, cursor on 2, button 0 disabled: the index wraps to 0, 0 is
	/// skipped, 1 is chosen, and the cursor leaves 2 and enters 1.
	/// </summary>
	protected void _cursorInc(bool pCycle = true)
	{
		if(_cursorChangeTimeout > 0)
		{
			return;
		}

		int cacheIndex = _currentCursorIndex;
		
		if(_cursorButtons.Count == 0) return;

        do
        {
		    if(++_cursorIndex > _cursorButtons.Count - 1 && pCycle)
		    {
		    	_cursorIndex = 0;
		    }
		    else if(_cursorIndex > _cursorButtons.Count - 1)
		    {
		    	_cursorIndex = _cursorButtons.Count - 1;
		    }
        } while(!_cursorButtons[_currentCursorIndex].isEnabled && _currentCursorIndex != cacheIndex);
		
		_updateCursorIndex(cacheIndex, _cursorIndex);
	}

	/// <summary>
	/// Mirror of _cursorInc: steps backward, wrapping below 0 to the last index when pCycle is set,
	/// otherwise clamping at 0.
	/// </summary>
	protected void _cursorDec(bool pCycle = true)
	{
		if(_cursorChangeTimeout > 0)
		{
			return;
		}

		int cacheIndex = _currentCursorIndex;
		
		if(_cursorButtons.Count == 0) return;

        do
        {
		    if(--_cursorIndex < 0 && pCycle)
		    {
		    	_cursorIndex = _cursorButtons.Count - 1;
		    }
		    else if(_cursorIndex < 0)
		    {
		    	_cursorIndex = 0;
		    }
        } while(!_cursorButtons[_currentCursorIndex].isEnabled && _currentCursorIndex != cacheIndex);
		
		_updateCursorIndex(cacheIndex, _cursorIndex);
	}

	/// <summary>
	/// Leaves the old button before entering the new one, then starts the cooldown and stores the
	/// index. If a cursor icon exists, it is reparented to the new button at that button's offset.
	/// </summary>
	private void _updateCursorIndex(int pOldIndex, int pNewIndex)
	{
		_leaveCurrentCursorButton(pOldIndex);
		_overCurrentCursorButton(pNewIndex);
		
		_cursorChangeTimeout = ScreenBase._CURSOR_TIMEOUT;
		
		_cursorIndex = pNewIndex;
		
		if(_cursorIcon != null)
		{
			_cursorIcon.rootTransform.parent = _cursorButtons[_cursorIndex].rootTransform;
			_cursorIcon.pos.toPoint(_cursorOffset[_cursorIndex]);
		}
	}

	/// <summary>
	/// Clicks through externalClick, skipping the button's press state machine.
	/// </summary>
	protected void _clickCurrentCursorButton()
	{
		if(_cursorButtons.Count == 0)
		{
			return;
		}

		_cursorButtons[_cursorIndex].externalClick();
	}
	
	protected void _overCurrentCursorButton(int index)
	{
		_cursorButtons[index].externalOver();
    }
	
	protected void _leaveCurrentCursorButton(int index)
	{
		_cursorButtons[index].externalLeave();
	}

	/// <summary>
	/// Sets only the red, green and blue channels.
	/// </summary>
	protected void _colorTint(Element pElement, float pRed, float pGreen, float pBlue)
    {
		pElement.red = pRed;
		pElement.green = pGreen;
		pElement.blue = pBlue;
	}
}
