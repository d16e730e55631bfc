/*
 * Runs the core game world. The constructor builds the tweener, element manager and camera,
 * subscribes to input and unlock events, runs the virtual _initWorld and then marks the world
 * loaded. Each frame, update advances elements and turns the latest input into an input vector
 * through _resolveInput. It does this only in the gameplay state, and only while not paused, not
 * locked and before the game has ended. Input events arrive through _onEventInput, which picks a
 * handler by the saved control type. The handlers write the shared _inputVector, _tapQueue and
 * lock flags that update then reads. start must be called to enter gameplay, and dispose
 * unsubscribes the listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class World
{
	// manager
	protected ElementManager _elementManager;
	protected WMCamera _camera;
	protected WMTweener _tween;
	
	// state
	protected WORLD_STATE _state;
	protected bool _loadComplete;
	
	/// <summary>
	/// _nextMove is cleared to null by swipes, and by _clearInputs when it holds one of the four
	/// direction words.
	/// </summary>
	protected string _nextMove;
	
	/// <summary>
	/// _flagLocked freezes gameplay updates. It starts true from _initWorld and is cleared by the
	/// unlock event or by the first key press, touch or stick movement.
	/// </summary>
	protected bool _flagLocked = false;
	protected bool _flagSwiped = false;
	/// <summary>
	/// _flagInputLocked makes _onEventInput drop every input event until the unlock event clears
	/// it.
	/// </summary>
	protected bool _flagInputLocked = false;
	protected bool _flagFarthestPoint = false;
	/// <summary>
	/// _flagJoystickActive keeps update polling the stick axes each frame while a physical stick or
	/// pad is held, because a held position can change without new events.
	/// </summary>
	protected bool _flagJoystickActive = false;
	
	/// <summary>
	/// _tapQueue counts swipe-mode presses that were released without a swipe; _resolveInput
	/// consumes one per gameplay frame.
	/// </summary>
	private int _tapQueue = 0;
	/// <summary>
	/// _flagResetInputVector asks _resolveVectorInput to zero _inputVector after it has been read
	/// once, so a swipe acts for a single frame.
	/// </summary>
	private bool _flagResetInputVector = false;
	
	/// <summary>
	/// _activeJoystick remembers which stick or pad input was pressed last, so the per-frame poll
	/// reads the same axis pair.
	/// </summary>
	protected INPUT_TYPE _activeJoystick = INPUT_TYPE.UP_JOYSTICK;
	/// <summary>
	/// _inputSensitivity is both the length given to swipe and key vectors and the minimum
	/// magnitude _resolveVectorInput accepts.
	/// </summary>
	protected float _inputSensitivity = 1.0f;
	protected Vector3 _inputVector = Vector3.zero;
	protected Vector3 _joystickOrigin = Vector3.zero;
	protected Vector3 _joystickPosition = Vector3.zero;
	/// <summary>
	/// _preinputVector holds a swipe direction while the finger is still down; it moves into
	/// _inputVector only on release.
	/// </summary>
	protected Vector3 _preinputVector = Vector3.zero;
	
	/// <summary>
	/// The order matters. The tweener, manager and camera must exist before _initWorld, which
	/// subclasses override and which runs here before any subclass constructor body. _worldLoaded
	/// runs last, so listeners of the load event see loadComplete already true.
	/// </summary>
	public World()
	{
		Debug.Log("[World]() World creation started.");
		_setState(WORLD_STATE._STATE_INITIALIZING);
		
		_tween = new WMTweener();
		
		_elementManager = new ElementManager("World", 0);
		_camera = new WMCamera("MainCamera");
		
		_camera.pos.z = -10;
		
		_loadComplete = false;
		
		_addEventListeners();
		
		_initWorld();
        _worldLoaded();
	}
	
	/// <summary>
	/// Stops tweens before disposing the tweener, and unsubscribes from the cloud events last.
	/// After this the fields are null, so update and start must not be called again.
	/// </summary>
	public virtual void dispose()
	{
		_tween.stopAllTweens();
		_tween.dispose();
		_tween = null;
		
		_camera.dispose();
		_camera = null;
		
		_elementManager.dispose();
		_elementManager = null;
		
		_removeEventListeners();
	}
	
	public bool loadComplete
	{
		get { return _loadComplete; }
	}
	
	/// <summary>
	/// Switches to gameplay and pushes a zero-length tick through the tweener, elements and camera,
	/// so they run once before the first real frame.
	/// </summary>
	public virtual void start()
	{
		Debug.Log("[World](start) Starts gameplay.");
		_setState(WORLD_STATE._STATE_GAMEPLAY);
		
		_tween.update(0);
		_elementManager.update(0);
		_camera.update(0);
	}
	
	private void _setState(WORLD_STATE pState)
	{
		_state = pState;
		
		switch(pState)
		{
			case WORLD_STATE._STATE_INITIALIZING:
				break;

			case WORLD_STATE._STATE_GAMEPLAY:
				break;
		}
	}
	
	/// <summary>
	/// Paused frames do nothing, and while initializing only tweens advance. In gameplay the frame
	/// is skipped once the game-ended flag is set or while _flagLocked holds. Otherwise elements
	/// update, a held stick is re-polled, and input is resolved and then cleared, in that order.
	/// </summary>
	public virtual void update(float dt)
	{
		if (ConstantsApp.isPaused)
		{
			return;
		}
		
		switch(_state)
		{
			case WORLD_STATE._STATE_INITIALIZING:
				_tween.update(dt);
				break;
				
			case WORLD_STATE._STATE_GAMEPLAY:
			
				if(WMCloud.instance.getBool(CLOUD.BOOL_GAME_ENDED) || _flagLocked)
				{
					return;
				}
				
				_elementManager.update(dt);
				
				_updateScore();
				
				if (_flagJoystickActive)
				{
					_updateJoystickInput(_activeJoystick);
				}
				
				_resolveInput();

				_clearInputs();
				
				break;
		}
	}
	
	
	private void _resolveInput()
	{
		// Reads the saved control type every frame, so a changed setting takes effect on the next
		// update. Virtual-button layouts do nothing here.
		ControlType controlType = SaveData.savedGame.controls;
		
		switch (controlType)
		{
			case ControlType.VirtualButtonsLeft:
				break;

			case ControlType.VirtualButtonsRight:
				break;

			case ControlType.VirtualButtonsSplit:
				break;

			case ControlType.VirtualButtonsRightBig:
				break;

			case ControlType.VirtualButtonsLeftBig:
				break;

			case ControlType.VirtualButtonsSplitBig:
				break;

			case ControlType.Keyboard:
				_inputSensitivity = 1.0f;
				
				_resolveVectorInput(0, _inputSensitivity);
				
				break;
			
			case ControlType.FireTv:
				_inputSensitivity = 1.0f;
				
				_resolveVectorInput(0, _inputSensitivity);
				
				break;
			
			case ControlType.Controller:
				_inputSensitivity = 1.0f;
				
				// Controller and virtual-joystick vectors are classified with their sectors turned
				// by 30 degrees; keyboard, Fire TV and swipe use 0.
				_resolveVectorInput(30, _inputSensitivity);
				
				break;
			
			case ControlType.VirtualJoystickLeft:
			case ControlType.VirtualJoystickRight:
				// A virtual joystick must be dragged at least 25 units from its touch-down point
				// before the vector counts.
				_inputSensitivity = 25.0f;
				
				_resolveVectorInput(30, _inputSensitivity);
				
				break;
			
			// Swipe mode keeps whatever sensitivity was last set, 1.0 initially. A pending tap
			// becomes the same vector an upward swipe produces, one tap per frame. The vector is
			// zeroed after resolving, so it never carries into the next frame.
			case ControlType.Swipe:
				if (_tapQueue > 0)
				{
					_tapQueue--;
					_inputVector.x = _inputSensitivity;
					_inputVector.y = 0;
				}
			
				_resolveVectorInput(0, _inputSensitivity);
				
				_inputVector.Set(0, 0, 0);
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Does nothing unless the saved control type is the enum's default value. In that case it
	/// clears _nextMove if it holds "up", "down", "left" or "right", and leaves any other string in
	/// place.
	/// </summary>
	private void _clearInputs()
	{
		ControlType controlType = SaveData.savedGame.controls;
		
		if (controlType != default(ControlType))
		{
			return;
		}
		
		if (_nextMove != null)
		{
			switch (_nextMove)
			{
				case "up":
					_nextMove = null;
					break;
				
				case "down":
					_nextMove = null;
					break;
				
				case "left":
					_nextMove = null;
					break;
				
				case "right":
					_nextMove = null;
					break;
				
				default:
					break;
			}
		}
	}
	
	private void _updateScore()
	{
	}
	
	/// <summary>
	/// Subscribes to raw input and the unlock event. _removeEventListeners must detach the same
	/// pair, and overrides should call the base in both.
	/// </summary>
	protected virtual void _addEventListeners()
	{
		WMCloud.instance.input.inputEvent += _onEventInput;
		WMCloud.instance.dispatcher.addEventListener(EVENT.INPUT_UNLOCK, _onInputUnlock);
	}
	
	protected virtual void _removeEventListeners()
	{
		WMCloud.instance.input.inputEvent -= _onEventInput;
		WMCloud.instance.dispatcher.removeEventListener(EVENT.INPUT_UNLOCK, _onInputUnlock);
	}
	
	/// <summary>
	/// The unlock event lifts both locks set by _initWorld, so input is accepted and gameplay
	/// updates resume.
	/// </summary>
	protected virtual void _onInputUnlock(WMEvent inEvent)
	{
		Debug.Log("[World](_onInputUnlock) First input detected, start game.");
		_flagInputLocked = false;
		_flagLocked = false;
		_startMusic();
	}
	
	/// <summary>
	/// Drops the event while input is locked, while paused, or when the pointer is over the sound
	/// or pause button, and handles it only in the gameplay state. The saved control type then
	/// picks the handler. All six virtual-button layouts share the keyboard handler with
	/// sensitivity 1.
	/// </summary>
	protected virtual void _onEventInput(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		if (_flagInputLocked || ConstantsApp.isPaused)
		{
			return;
		}
		
		ControlType controlType = SaveData.savedGame.controls;
		
		if (WMCloud.instance.soundButton != null && WMCloud.instance.soundButton.containsInput)
		{
			return;
		}

        if (WMCloud.instance.pauseButton != null && WMCloud.instance.pauseButton.containsInput)
        {
            return;
        }
		
		switch(_state)
		{
			case WORLD_STATE._STATE_GAMEPLAY:
			
				switch(input)
				{
					case INPUT_TYPE.MOUSE:
					
						switch(phase)
						{
							case INPUT_PHASE.DOWN:
								break;
							
							case INPUT_PHASE.UP:
								break;
								
							default:
								break;
						}
						
						break;
						
					case INPUT_TYPE.SPACE:
					
						switch(phase)
						{
							case INPUT_PHASE.DOWN:
								break;
							
							case INPUT_PHASE.UP:
							
								break;
							
							default:
								break;
						}
						
						break;
					
					default:
						break;
				}
				
				switch (controlType)
				{
					case ControlType.VirtualButtonsLeft:
					case ControlType.VirtualButtonsRight:
					case ControlType.VirtualButtonsSplit:
					case ControlType.VirtualButtonsRightBig:
					case ControlType.VirtualButtonsLeftBig:
					case ControlType.VirtualButtonsSplitBig:
					case ControlType.Keyboard:
						_inputSensitivity = 1.0f;
						_handleInputKeyboard(input, phase, pointer);
						break;
					
					case ControlType.FireTv:
						_inputSensitivity = 1.0f;
						_handleInputFireTV(input, phase, pointer);
						break;
					
					case ControlType.Controller:
						_inputSensitivity = 1.0f;
						_handleInputJoystick(input, phase, pointer);
						break;
					
					case ControlType.VirtualJoystickLeft:
					case ControlType.VirtualJoystickRight:
						_inputSensitivity = 25.0f;
						_handleInputVirtualJoystick(input, phase, pointer);
						break;
					
					case ControlType.Swipe:
						_handleInputSwipe(input, phase, pointer);
						break;
					
					default:
						break;
				}
				
				break;
				
			default:
				break;
		}
	}
	
	/// <summary>
	/// Normalizes the negated vector angle into [0, 360): for example, -90 becomes 270 through the
	/// loop and 725 becomes 5 through the modulo. A vector shorter than sensitivity is ignored.
	/// Sectors are 90 degrees wide around 0, 180 and 90 plus the offset. With offset 30 they span
	/// -15 to 75, 165 to 255 and 75 to 165, and anything else falls to the last branch. A boundary
	/// angle goes to the earlier test.
	/// </summary>
	private void _resolveVectorInput(float angleOffset, float sensitivity)
	{
		float angle = -WMUtils.getAngleFromVector(_inputVector);
		
		if (angle < 0)
		{
			for (; angle < 0; angle += 360){}
		}
		else if (angle >= 360)
		{
			angle %= 360;
		}
		
		if (_inputVector.magnitude >= sensitivity)
		{
			if (angle >= 0 + angleOffset - 45 && angle <= 0 + angleOffset + 45)
			{
				// horizontal right or left
			}
			else if (angle >= 180 + angleOffset - 45 && angle <= 180 + angleOffset + 45)
			{
				// horizontal left or right
				
			}
			else if (angle >= 90 + angleOffset - 45 && angle <= 90 + angleOffset + 45)
			{
				// vertical up or down
			}
			else
			{
				// vertical down or up
			}
		}
		
		// Runs after classification, so a swipe vector released this frame is read once and then
		// cleared.
		if (_flagResetInputVector)
		{
			_inputVector.Set(0, 0, 0);
			_flagResetInputVector = false;
		}
	}
	
	/// <summary>
	/// Only the pointer with id "def" counts, and each press records at most one swipe. The first
	/// recognised direction goes into _preinputVector, cancels queued taps and _nextMove, and sets
	/// _flagSwiped so later moves are ignored until release.
	/// </summary>
	private void _handleInputSwipe(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		switch(input)
		{
			case INPUT_TYPE.MOUSE:
			
				if (pointer.id != "def")
				{
					return;
				}
				
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_flagLocked = false;
						break;
					
					case INPUT_PHASE.MOVE:
						
						if (_flagSwiped || !pointer.down)
						{
							return;
						}
						
						switch(pointer.swipe)
						{
							case POINTER_SWIPE.NONE:
								break;
							
							// Up and down swipes write the x component and left and right write y.
							// This matches the joystick handlers, which also store the vertical
							// axis in x.
							case POINTER_SWIPE.UP:
								_preinputVector.x = _inputSensitivity;
								_preinputVector.y = 0;
								_flagSwiped = true;
								
								_tapQueue = 0;
								
								_nextMove = null;
								break;
							
							case POINTER_SWIPE.DOWN:
								_preinputVector.x = -_inputSensitivity;
								_preinputVector.y = 0;
								_flagSwiped = true;
								
								_tapQueue = 0;
								
								_nextMove = null;
								break;
							
							case POINTER_SWIPE.LEFT:
								_preinputVector.y = -_inputSensitivity;
								_preinputVector.x = 0;
								_flagSwiped = true;
								
								_tapQueue = 0;
								
								_nextMove = null;
								break;
							
							case POINTER_SWIPE.RIGHT:
								_preinputVector.y = _inputSensitivity;
								_preinputVector.x = 0;
								_flagSwiped = true;
								
								_tapQueue = 0;
								
								_nextMove = null;
								break;
							
							default:
								break;
						}
						
						break;
					
					// On release, a press without a swipe queues a tap, while a swipe hands its
					// stored vector to _inputVector, for example (1, 0, 0) for an upward swipe at
					// sensitivity 1. Either way the vector is marked for reset after the next
					// resolve.
					case INPUT_PHASE.UP:
						_flagResetInputVector = true;
						if (!_flagSwiped)
						{
							_tapQueue++;
						}
						else
						{
							_inputVector.Set(_preinputVector.x, _preinputVector.y, _preinputVector.z);
							_preinputVector.Set(0, 0, 0);
						}
						_flagSwiped = false;
						break;
						
					default:
						break;
				}
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Every event for a direction key first zeroes the vector, so only the latest key counts and a
	/// key release leaves it at zero. A press sets one axis to plus or minus the sensitivity, with
	/// up giving negative y and down positive y.
	/// </summary>
	private void _handleInputKeyboard(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		switch(input)
		{
			case INPUT_TYPE.LEFT_KEYBOARD:
				_inputVector.Set(0, 0, 0);
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_inputVector.x -= _inputSensitivity;
						_flagLocked = false;
						break;
						
					default:
						break;
				}

				break;

			case INPUT_TYPE.RIGHT_KEYBOARD:
				_inputVector.Set(0, 0, 0);
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_inputVector.x += _inputSensitivity;
						_flagLocked = false;
						break;
						
					default:
						break;
				}
				break;

			case INPUT_TYPE.UP_KEYBOARD:
				_inputVector.Set(0,0,0);
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_inputVector.y -= _inputSensitivity;
						_flagLocked = false;
						break;
						
					default:
						break;
				}
				break;
			
			case INPUT_TYPE.DOWN_KEYBOARD:
				_inputVector.Set(0,0,0);
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_inputVector.y += _inputSensitivity;
						_flagLocked = false;
						break;
					
					default:
						break;
				}
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Only Fire TV stick and d-pad inputs reach the shared joystick handler; any other input is
	/// dropped.
	/// </summary>
	private void _handleInputFireTV(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		switch (input)
		{
			case INPUT_TYPE.UP_FIRE_RSTICK:
			case INPUT_TYPE.DOWN_FIRE_RSTICK:
			case INPUT_TYPE.LEFT_FIRE_RSTICK:
			case INPUT_TYPE.RIGHT_FIRE_RSTICK:
			
			case INPUT_TYPE.UP_FIRE_LSTICK:
			case INPUT_TYPE.DOWN_FIRE_LSTICK:
			case INPUT_TYPE.LEFT_FIRE_LSTICK:
			case INPUT_TYPE.RIGHT_FIRE_LSTICK:
			
			case INPUT_TYPE.UP_FIRE_DPAD:
			case INPUT_TYPE.DOWN_FIRE_DPAD:
			case INPUT_TYPE.LEFT_FIRE_DPAD:
			case INPUT_TYPE.RIGHT_FIRE_DPAD:
			
				_handleInputJoystick(input, phase, pointer);
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Builds the vector as the drag offset from the touch-down point of the "def" pointer.
	/// Pressing at (100, 200) and moving to (130, 200) gives (30, 0, 0), whose length 30 passes the
	/// 25 threshold. Moves count only while the pointer is down, and release zeroes everything.
	/// </summary>
	private void _handleInputVirtualJoystick(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		switch(input)
		{
			case INPUT_TYPE.MOUSE:
			
				if (pointer.id != "def")
				{
					return;
				}
				
				switch(phase)
				{
					case INPUT_PHASE.DOWN:
						_flagLocked = false;
						
						_joystickOrigin.Set(pointer.currentPos.x, pointer.currentPos.y, pointer.currentPos.z);
						_joystickPosition.Set(pointer.currentPos.x, pointer.currentPos.y, pointer.currentPos.z);
						_inputVector = _joystickPosition - _joystickOrigin;
						break;
					
					case INPUT_PHASE.MOVE:
						
						if (pointer.down.Equals(true))
						{
							_joystickPosition.Set(pointer.currentPos.x, pointer.currentPos.y, pointer.currentPos.z);
							_inputVector = _joystickPosition - _joystickOrigin;
						}
						
						break;
					
					case INPUT_PHASE.UP:
						_joystickOrigin.Set(0,0,0);
						_joystickPosition.Set(0,0,0);
						_inputVector.Set(0, 0, 0);
						
						break;
						
					default:
						break;
				}
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Press and move both poll the axes and remember the input, so update keeps polling it.
	/// Release zeroes the vectors and stops the polling.
	/// </summary>
	private void _handleInputJoystick(INPUT_TYPE input, INPUT_PHASE phase, WMPointer pointer)
	{
		switch(phase)
		{
			case INPUT_PHASE.DOWN:
			case INPUT_PHASE.MOVE:
				_updateJoystickInput(input);
				
				_activeJoystick = input;
				break;
			
			case INPUT_PHASE.UP:
				_joystickOrigin.Set(0,0,0);
				_joystickPosition.Set(0,0,0);
				_inputVector.Set(0, 0, 0);
				
				_flagJoystickActive = false;
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Picks the axis pair from the input's family and stores the vector as (vertical, horizontal,
	/// 0) relative to a zero origin. The named axes must be defined in Unity's input settings, or
	/// Input.GetAxis throws. Any other input leaves the vector and flags unchanged.
	/// </summary>
	private void _updateJoystickInput(INPUT_TYPE input)
	{
		float x = 0;
		float y = 0;
		
		switch(input)
		{
			case INPUT_TYPE.UP_JOYSTICK:
			case INPUT_TYPE.DOWN_JOYSTICK:
			case INPUT_TYPE.LEFT_JOYSTICK:
			case INPUT_TYPE.RIGHT_JOYSTICK:
			
				x = Input.GetAxis("Horizontal_joystick");
				y = Input.GetAxis("Vertical_joystick");
				
				_joystickOrigin.Set(0, 0, 0);
				_joystickPosition.Set(y, x, 0);
				_inputVector = _joystickPosition - _joystickOrigin;
				_flagLocked = false;
				
				_flagJoystickActive = true;
				
				break;
			
			case INPUT_TYPE.UP_FIRE_DPAD:
			case INPUT_TYPE.DOWN_FIRE_DPAD:
			case INPUT_TYPE.LEFT_FIRE_DPAD:
			case INPUT_TYPE.RIGHT_FIRE_DPAD:
			
				x = Input.GetAxis("Horizontal_firetv_dpad");
				y = Input.GetAxis("Vertical_firetv_dpad");
				
				_joystickOrigin.Set(0, 0, 0);
				_joystickPosition.Set(y, x, 0);
				_inputVector = _joystickPosition - _joystickOrigin;
				_flagLocked = false;
				
				_flagJoystickActive = true;
				
				break;
			
			case INPUT_TYPE.UP_FIRE_LSTICK:
			case INPUT_TYPE.DOWN_FIRE_LSTICK:
			case INPUT_TYPE.LEFT_FIRE_LSTICK:
			case INPUT_TYPE.RIGHT_FIRE_LSTICK:
			
				x = Input.GetAxis("Horizontal_firetv_leftstick");
				y = Input.GetAxis("Vertical_firetv_leftstick");
				
				_joystickOrigin.Set(0, 0, 0);
				_joystickPosition.Set(y, x, 0);
				_inputVector = _joystickPosition - _joystickOrigin;
				_flagLocked = false;
				
				_flagJoystickActive = true;
				
				break;
			
			case INPUT_TYPE.UP_FIRE_RSTICK:
			case INPUT_TYPE.DOWN_FIRE_RSTICK:
			case INPUT_TYPE.LEFT_FIRE_RSTICK:
			case INPUT_TYPE.RIGHT_FIRE_RSTICK:
			
				x = Input.GetAxis("Horizontal_firetv_rightstick");
				y = Input.GetAxis("Vertical_firetv_rightstick");
				
				_joystickOrigin.Set(0, 0, 0);
				_joystickPosition.Set(y, x, 0);
				_inputVector = _joystickPosition - _joystickOrigin;
				_flagLocked = false;
				
				_flagJoystickActive = true;
				
				break;
			
			default:
				break;
		}
	}
	
	/// <summary>
	/// Locks both gameplay and input until the unlock event arrives. This runs from the base
	/// constructor, so overrides see subclass fields only as their initializers set them.
	/// </summary>
	protected virtual void _initWorld()
	{
		Debug.Log("[World](_initWorld) Create world and objects.");
		
		_flagLocked = true;
		_flagInputLocked = true;
		
		_flagFarthestPoint = false;
		_flagJoystickActive = false;
		
		_camera.pos.to(0,0,-100);
	}
	
	private void _startMusic()
	{
	}

    /// <summary>
    /// Sets the flag before dispatching, so handlers of the load event already read loadComplete as
    /// true.
    /// </summary>
    private void _worldLoaded()
    {
        _loadComplete = true;
        WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.WORLD_LOAD_COMPLETE));
    }	
}
