using UnityEngine;

/**
 * One pointer: the mouse ("def") or a finger (its fingerId). Positions are screen pixels as the engine
 * gives them (origin bottom left, y up): originPos where it went down (while up: where it is),
 * currentPos where it is now, deltaPos its move since the previous frame, deltaLine the line from
 * originPos to currentPos.
 * While down, a pointer that has gone SWIPE_MIN_SCREEN of the screen's smaller side away from its
 * origin is a swipe, in the direction of the longer side of deltaLine; closer than that it is a tap.
 */
public class WMPointer
{
	public const float SWIPE_MIN_SCREEN = 0.05f;

	private static Camera __uiCamera;

	private string _id;
	private bool _down;
	private bool _consumed;
	private bool _disposed;
	private INPUT_PHASE _phase;
	private POINTER_SWIPE _swipe;
	private WMPoint _originPos;
	private WMPoint _currentPos;
	private WMPoint _deltaPos;
	private WMLine _deltaLine;

	public WMPointer(string pId, float pX, float pY)
	{
		_id = pId;
		_phase = INPUT_PHASE.UP;
		_swipe = POINTER_SWIPE.NONE;
		_originPos = new WMPoint(pX, pY, 0);
		_currentPos = new WMPoint(pX, pY, 0);
		_deltaPos = new WMPoint(0, 0, 0);
		_deltaLine = new WMLine(pX, pY, pX, pY);
	}

	public void dispose()
	{
		if (_disposed)
		{
			return;
		}

		_disposed = true;
		_deltaLine.dispose();
		_deltaLine = null;
		_originPos = null;
		_currentPos = null;
		_deltaPos = null;
	}

	public string id { get { return _id; } }
	public bool down { get { return _down; } }
	public bool consumed { get { return _consumed; } set { _consumed = value; } }
	public bool disposed { get { return _disposed; } }
	public INPUT_PHASE phase { get { return _phase; } }
	public POINTER_SWIPE swipe { get { return _swipe; } }
	public WMPoint originPos { get { return _originPos; } }
	public WMPoint currentPos { get { return _currentPos; } }
	public WMPoint deltaPos { get { return _deltaPos; } }
	public WMLine deltaLine { get { return _deltaLine; } }

	// Goes down at the given screen point: a new gesture starts there
	public void press(float pX, float pY)
	{
		_down = true;
		_consumed = false;
		_phase = INPUT_PHASE.DOWN;
		_currentPos.to(pX, pY, 0);
		_originPos.to(pX, pY, 0);
		_deltaPos.to(0, 0, 0);
		_updateLine();
	}

	// Follows the engine's position; true when it moved since the previous frame.
	// While up it has no gesture: origin and position are one, no swipe.
	public bool moveTo(float pX, float pY)
	{
		_deltaPos.to(pX - _currentPos.x, pY - _currentPos.y, 0);
		bool moved = _deltaPos.x != 0 || _deltaPos.y != 0;
		if (moved)
		{
			_phase = INPUT_PHASE.MOVE;
		}

		_currentPos.to(pX, pY, 0);
		if (!_down)
		{
			_originPos.to(pX, pY, 0);
		}
		if (moved || !_down)
		{
			_updateLine();
		}
		return moved;
	}

	// Goes up; it keeps the gesture's positions and swipe for the UP event (until its next moveTo)
	public void release()
	{
		_down = false;
		_phase = INPUT_PHASE.UP;
	}

	private void _updateLine()
	{
		_deltaLine.p0.toPoint(_originPos);
		_deltaLine.p1.toPoint(_currentPos);
		_deltaLine.recalculate();

		_swipe = POINTER_SWIPE.NONE;
		if (_down && _deltaLine.length >= SWIPE_MIN_SCREEN * Mathf.Min(Screen.width, Screen.height))
		{
			float dx = _currentPos.x - _originPos.x;
			float dy = _currentPos.y - _originPos.y;
			if (Mathf.Abs(dx) > Mathf.Abs(dy))
			{
				_swipe = dx > 0 ? POINTER_SWIPE.RIGHT : POINTER_SWIPE.LEFT;
			}
			else
			{
				_swipe = dy > 0 ? POINTER_SWIPE.UP : POINTER_SWIPE.DOWN;
			}
		}
	}

	/**
	 * The pointer's current position in the UI's game space at depth pZ: x right and y down from the
	 * center of the UI camera ("UI Camera", orthographic), as Elements are placed.
	 */
	public WMPoint viewportAtZ(float pZ = 0)
	{
		if (__uiCamera == null)
		{
			GameObject holder = GameObject.Find("UI Camera");
			__uiCamera = holder != null ? holder.GetComponent<Camera>() : null;
		}

		if (__uiCamera == null)
		{
			return new WMPoint(_currentPos.x - Screen.width * 0.5f, Screen.height * 0.5f - _currentPos.y, pZ);
		}

		Vector3 world = __uiCamera.ScreenToWorldPoint(new Vector3(_currentPos.x, _currentPos.y, pZ - __uiCamera.transform.position.z));
		return new WMPoint(world.x, -world.y, pZ);
	}
}
