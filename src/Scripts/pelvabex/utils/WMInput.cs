using System.Collections.Generic;
using UnityEngine;

/**
 * The cloud's input service. update() reads the engine's Input once a frame and raises inputEvent:
 * - Pointers: fingers while there are touches, else the mouse (button 0) as the pointer "def".
 *   INPUT_TYPE.MOUSE with DOWN when one goes down, MOVE when one moves (the mouse also while it
 *   hovers up), UP when one goes up. A pointer changes at most once a frame: a move and a release
 *   in the same frame give MOVE, then UP on the next frame. multiTouch holds the pointers that are down.
 * - Registered inputs (keys, virtual inputs set with setVirtual, halves of axes), live once baked:
 *   DOWN when the first of an input's sources comes on, UP when the last goes off. These events
 *   carry the mouse pointer "def".
 */
public class WMInput
{
	public delegate void InputDelegate(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer);

	public event InputDelegate inputEvent;

	private const string _MOUSE_ID = "def";

	private Dictionary<string, WMPointer> _multiTouch;
	private WMPointer _mouse;

	private Dictionary<INPUT_TYPE, List<KeyCode>> _keys;
	private Dictionary<INPUT_TYPE, List<INPUT_TYPE>> _virtuals;
	private Dictionary<INPUT_TYPE, List<AxisTracker>> _axes;
	private HashSet<INPUT_TYPE> _virtualsOn;
	private HashSet<INPUT_TYPE> _inputsOn;
	private INPUT_TYPE[] _baked;

	public WMInput()
	{
		_multiTouch = new Dictionary<string, WMPointer>();
		_mouse = new WMPointer(_MOUSE_ID, Input.mousePosition.x, Input.mousePosition.y);
		_keys = new Dictionary<INPUT_TYPE, List<KeyCode>>();
		_virtuals = new Dictionary<INPUT_TYPE, List<INPUT_TYPE>>();
		_axes = new Dictionary<INPUT_TYPE, List<AxisTracker>>();
		_virtualsOn = new HashSet<INPUT_TYPE>();
		_inputsOn = new HashSet<INPUT_TYPE>();
		_baked = new INPUT_TYPE[0];
	}

	public Dictionary<string, WMPointer> multiTouch
	{
		get { return _multiTouch; }
	}

	// Registration: an input may have several sources of each kind
	public void registerInput(INPUT_TYPE pInput, KeyCode[] pKeys)
	{
		_register(_keys, pInput, pKeys);
	}

	public void registerInputVirtual(INPUT_TYPE pInput, INPUT_TYPE[] pVirtuals)
	{
		_register(_virtuals, pInput, pVirtuals);
	}

	public void registerInputAxis(INPUT_TYPE pInput, AxisTracker[] pAxes)
	{
		_register(_axes, pInput, pAxes);
	}

	private static void _register<T>(Dictionary<INPUT_TYPE, List<T>> pSources, INPUT_TYPE pInput, T[] pAdd)
	{
		if (!pSources.ContainsKey(pInput))
		{
			pSources[pInput] = new List<T>();
		}

		pSources[pInput].AddRange(pAdd);
	}

	// Makes every input registered so far live
	public void bakeInputs()
	{
		HashSet<INPUT_TYPE> inputs = new HashSet<INPUT_TYPE>(_keys.Keys);
		inputs.UnionWith(_virtuals.Keys);
		inputs.UnionWith(_axes.Keys);

		_baked = new INPUT_TYPE[inputs.Count];
		inputs.CopyTo(_baked);
	}

	public void setVirtual(INPUT_TYPE pVirtual, bool pOn)
	{
		if (pOn)
		{
			_virtualsOn.Add(pVirtual);
		}
		else
		{
			_virtualsOn.Remove(pVirtual);
		}
	}

	public void update(float pDeltaTime)
	{
		_updatePointers();

		foreach (INPUT_TYPE input in _baked)
		{
			_updateInput(input);
		}
	}

	private void _updatePointers()
	{
		// a pointer its holder disposed is dropped; the mouse gets a fresh one
		foreach (string id in new List<string>(_multiTouch.Keys))
		{
			if (_multiTouch[id].disposed)
			{
				_multiTouch.Remove(id);
			}
		}

		Vector3 mouse = Input.mousePosition;
		if (_mouse.disposed)
		{
			_mouse = new WMPointer(_MOUSE_ID, mouse.x, mouse.y);
		}

		if (Input.touchCount == 0)
		{
			_releaseTouchesExcept(null);
			_updatePointer(_mouse, mouse.x, mouse.y, Input.GetMouseButtonDown(0) || Input.GetMouseButton(0), Input.GetMouseButton(0));
			return;
		}

		HashSet<string> seen = new HashSet<string>();
		foreach (Touch touch in Input.touches)
		{
			string id = touch.fingerId.ToString();
			seen.Add(id);

			WMPointer pointer;
			bool known = _multiTouch.TryGetValue(id, out pointer);
			if (touch.phase == TouchPhase.Began || !known)
			{
				// a finger down again before its last release was raised: that one goes up first
				if (known)
				{
					_updatePointer(pointer, pointer.currentPos.x, pointer.currentPos.y, false, false);
				}
				pointer = new WMPointer(id, touch.position.x, touch.position.y);
			}

			_updatePointer(pointer, touch.position.x, touch.position.y, touch.phase == TouchPhase.Began, touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled);
		}
		_releaseTouchesExcept(seen);

		// the mouse follows the touches unseen, so it does not hover when they end
		if (!_mouse.down)
		{
			_mouse.moveTo(mouse.x, mouse.y);
		}
	}

	// Fingers gone without their release being raised go up now
	private void _releaseTouchesExcept(HashSet<string> pSeen)
	{
		foreach (WMPointer pointer in new List<WMPointer>(_multiTouch.Values))
		{
			if (pointer.id != _MOUSE_ID && (pSeen == null || !pSeen.Contains(pointer.id)))
			{
				_updatePointer(pointer, pointer.currentPos.x, pointer.currentPos.y, false, false);
			}
		}
	}

	private void _updatePointer(WMPointer pPointer, float pX, float pY, bool pPressed, bool pHeld)
	{
		if (!pPointer.down)
		{
			if (pPressed)
			{
				pPointer.press(pX, pY);
				_multiTouch[pPointer.id] = pPointer;
				_raise(INPUT_TYPE.MOUSE, INPUT_PHASE.DOWN, pPointer);
			}
			else if (pPointer.id == _MOUSE_ID && pPointer.moveTo(pX, pY))
			{
				_raise(INPUT_TYPE.MOUSE, INPUT_PHASE.MOVE, pPointer);
			}
			return;
		}

		if (pPointer.moveTo(pX, pY))
		{
			_raise(INPUT_TYPE.MOUSE, INPUT_PHASE.MOVE, pPointer);
		}
		else if (!pHeld)
		{
			pPointer.release();
			_multiTouch.Remove(pPointer.id);
			_raise(INPUT_TYPE.MOUSE, INPUT_PHASE.UP, pPointer);
		}
	}

	private void _updateInput(INPUT_TYPE pInput)
	{
		bool on = false;

		List<KeyCode> keys;
		if (_keys.TryGetValue(pInput, out keys))
		{
			foreach (KeyCode key in keys)
			{
				on |= Input.GetKey(key) || Input.GetKeyDown(key);
			}
		}

		List<INPUT_TYPE> virtuals;
		if (_virtuals.TryGetValue(pInput, out virtuals))
		{
			foreach (INPUT_TYPE virtualInput in virtuals)
			{
				on |= _virtualsOn.Contains(virtualInput);
			}
		}

		List<AxisTracker> axes;
		if (_axes.TryGetValue(pInput, out axes))
		{
			foreach (AxisTracker axis in axes)
			{
				on |= axis.active;
			}
		}

		if (on && _inputsOn.Add(pInput))
		{
			_raise(pInput, INPUT_PHASE.DOWN, _mouse);
		}
		else if (!on && _inputsOn.Remove(pInput))
		{
			_raise(pInput, INPUT_PHASE.UP, _mouse);
		}
	}

	private void _raise(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (inputEvent != null)
		{
			inputEvent(pInput, pPhase, pPointer);
		}
	}
}
