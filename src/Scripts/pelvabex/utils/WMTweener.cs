/*
 * Frame-driven property tweening. tween() builds a WMTweenDef that binds float properties of the
 * target by name through reflection, then files it with the single WMTweenTracker kept per target
 * object. A tracker holds named threads, each a queue whose head alone runs, so threads run in
 * parallel and tweens within a thread run in sequence. update(dt) must be called every frame; it
 * advances each tracker and disposes and removes any tracker whose threads have all emptied.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WMTweener
{
    // Globals
	private List<WMTweenTracker> _targets;
	/// <summary>
	/// Counter that gives each timer its own thread name.
	/// </summary>
	private int _uniqueTimer = 0;
	/// <summary>
	/// Shared dummy target for timers. No properties are tweened on it.
	/// </summary>
	private object _empty = new object();

	public delegate float EaseDelegate(float pStartVal, float pDiff, float pEl, float pDur);

	// Constructor / Destructor
	public WMTweener()
	{
		_targets = new List<WMTweenTracker>();
	}

	public void dispose()
	{
		foreach(WMTweenTracker tracker in _targets)
		{
			tracker.dispose();
		}
		_targets = null;
	}

	public void update(float dt)
	{
		int i = _targets.Count;
		// Walks backward so RemoveAt does not skip the next tracker.
		while(--i > -1)
		{
			_targets[i].update(dt);

			if (_targets[i].isComplete == true)
			{
				_targets[i].dispose();
				_targets.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Reports a tracker for the object, even one flagged complete but not yet removed.
	/// </summary>
	public bool hasTween(object pTarget)
	{
		foreach(WMTweenTracker tracker in _targets)
		{
			if (tracker.target == pTarget)
			{
				return true;
			}
		}

		return false;
	}

	public WMTweenDef tween(object target, float duration, Dictionary<string, float> properties,
		bool overwrite = true, EASE ease = EASE.LINEAR, float delay = 0, string thread = "")
	{
		WMTweenDef def = new WMTweenDef(target, duration, ease, delay, properties);

		foreach(WMTweenTracker tracker in _targets)
		{
			// Targets are compared by reference. overwrite clears only the named thread, and the
			// new tween then joins the end of it.
			if (tracker.target == target)
			{
				if (overwrite == true)
				{
					tracker.clearTweens(thread);
				}

				tracker.addTween(def, thread);

				return def;
			}
		}

		WMTweenTracker newTracker = new WMTweenTracker(target);

		_targets.Add(newTracker);
		newTracker.addTween(def, thread);
		newTracker = null;

		return def;
	}

	public void stop(object pTarget, string pThread = "")
	{
		if (_targets == null)
			return;

		int i = _targets.Count;
		while(--i > -1)
		{
			// Only one tracker exists per target, so the first match is the only one.
			if (_targets[i].target == pTarget)
			{
				_targets[i].clearTweens(pThread);
				break;
			}
		}
	}

	public void stopObject(object pTarget)
	{
		if (_targets == null)
			return;

		int i = _targets.Count;
		while(--i > -1)
		{
			if (_targets[i].target == pTarget)
			{
				// Removal waits for the next update, which still advances this tracker once before
				// disposing it.
				_targets[i].isComplete = true;
				break;
			}
		}
	}

	public void stopAllTweens()
	{
		if (_targets == null)
			return;

		while (_targets.Count > 0)
		{
			_targets[_targets.Count - 1].dispose();
			_targets.RemoveAt(_targets.Count - 1);
		}
	}

	public WMTweenDef timer(float pDuration, float pDelay = 0)
	{
		// Each timer gets its own thread, "tim0", "tim1" and so on, so timers on the shared dummy
		// never overwrite each other. Its onComplete fires after pDelay plus pDuration.
		return tween(_empty, pDuration, new Dictionary<string, float>(), true, EASE.EASE, pDelay, "tim" + _uniqueTimer++);
	}
}

class WMTweenTracker
{
	private object _target;
	private Dictionary<string, List<WMTweenDef>> _tweens;
	/// <summary>
	/// Number of threads in _tweens. The tracker is complete once this falls below 1.
	/// </summary>
	private int _threadCount;
	private bool _isComplete = false;

	/// <summary>
	/// Static scratch lists shared by every tracker. Thread names are copied into them so the
	/// dictionary can change while threads run.
	/// </summary>
	private static List<string> _tweenRemoval = new List<string>();
	private static List<string> _tweenUpdate = new List<string>();

	public WMTweenTracker(object pTarget)
	{
		_target = pTarget;
	 	_tweens = new Dictionary<string, List<WMTweenDef>>();
		_threadCount = 0;
		_isComplete = false;
	}

	public void dispose()
	{
		clearAllTweens();
		_target = null;
		_tweens = null;
	}

	public void update(float dt)
	{
		foreach(string key in _tweens.Keys)
		{
			_tweenUpdate.Add(key);
		}

		// A completion handler can clear tweens on any tracker, and clearAllTweens drains the same
		// static list, so the list may already be empty here.
		while (_tweenUpdate.Count > 0)
		{
			_updateThread(dt, _tweenUpdate[0]);
			if (_tweenUpdate.Count > 0)
				_tweenUpdate.RemoveAt(0);
			else
				Debug.Log("TWEEN UPDATE COUNT IS 0 FOR SOME REASON!");
		}

		_runRemoval();

		if (_threadCount < 1)
		{
			_isComplete = true;
		}
	}

	private void _updateThread(float dt, string pThread)
	{
		if (false == _tweens.ContainsKey(pThread))
			return;

		if (_tweens[pThread].Count < 1)
		{
			_tweenRemoval.Add(pThread);
			return;
		}

		// Only the head tween advances. When it completes, the next one runs with the same dt, so
		// in a queue [A, B] where A ends this frame, B also advances by the full dt; an emptied
		// queue is then marked for removal.
		_tweens[pThread][0].update(dt);
		if (_tweens[pThread][0].isComplete == true)
		{
			_tweens[pThread][0].dispose();
			_tweens[pThread].RemoveAt(0);
			_updateThread(dt, pThread);
		}
	}

	// Accessors
	public object target
	{
		get { return _target; }
	}

	public bool isComplete
	{
		get { return _isComplete; }
		set { _isComplete = value; }
	}

	// Mods
	private void clearAllTweens()
	{
		foreach(string key in _tweens.Keys)
		{
			_tweenUpdate.Add(key);
		}

		while (_tweenUpdate.Count > 0)
		{
			clearTweens(_tweenUpdate[0]);
			_tweenUpdate.RemoveAt(0);
		}
	}

	public void clearTweens(string pThread)
	{
		if (false == _tweens.ContainsKey(pThread))
			return;

		// Disposing each tween drops its handler, so a cleared tween never calls onComplete.
		while (_tweens[pThread].Count > 0)
		{
			_tweens[pThread][0].dispose();
			_tweens[pThread].RemoveAt(0);
		}

		_tweenRemoval.Add(pThread);
		_runRemoval();
	}

	private void _runRemoval()
	{
		while (_tweenRemoval.Count > 0)
		{
			// Each queued name removes one thread and lowers _threadCount by one.
			_tweens.Remove(_tweenRemoval[0]);
			_tweenRemoval.RemoveAt(0);
			_threadCount--;
		}
	}

	// Tweening Methods
	public void addTween(WMTweenDef pDef, string pThread)
	{
		// A new thread name raises _threadCount, and later tweens with that name queue behind the
		// first.
		if (false == _tweens.ContainsKey(pThread))
		{
			_threadCount++;
			_tweens[pThread] = new List<WMTweenDef>();
		}

		_tweens[pThread].Add(pDef);
	}
}

/// <summary>
/// Tweens one property from a start value read through the getter to a fixed destination written
/// through the setter.
/// </summary>
class PropertyTween
{
    private float _origin;
    private float _dest;

    public delegate void SetterDelegate (float pVal);
    public delegate float GetterDelegate ();

    private SetterDelegate _setter;
    private GetterDelegate _getter;

    public PropertyTween(float pDest, GetterDelegate pGetter, SetterDelegate pSetter)
    {
        _origin = 0;
        _dest = pDest;
        _getter = pGetter;
        _setter = pSetter;
    }

    public void dispose ()
    {
		_getter = null;
		_setter = null;
    }

    public void setOrigin ()
    {
        // The origin is read when the tween starts, not when it is built, so a delayed tween
        // begins from the value at that moment.
        _origin = _getter();
    }

    public void applyDest ()
    {
		// Writes the exact destination at the end instead of the last eased value.
		_setter(_dest);
    }

    public void update(WMTweener.EaseDelegate pEase, float pProgress, float pDuration)
    {
    	// Passes the start, the total change (dest − origin), the elapsed time and the duration to
    	// the ease.
    	_setter(
    		pEase(
    			_origin,
    			_dest - _origin,
    			pProgress,
    			pDuration
    		)
    	);
    }
}

public class WMTweenDef
{
	public delegate void TweenCompleteDelegate();

    private PropertyTween[] _properties;
    private WMTweener.EaseDelegate _easeFunction;
    private TweenCompleteDelegate _completionHandler;
    private bool _started;

    private float _duration;
    private float _delay;
    private bool _isComplete;

    private float _progress;
    private float _ratio;

    private object _target;

    public bool paused;

    public WMTweenDef(object pTarget, float pDur, EASE pEase, float pDelay, Dictionary<string, float> pProperties)
    {
        // Matches requested names against the target's public properties. A match needs a float
        // getter and setter to bind to the delegates; names with no match are logged and skipped.
        System.Reflection.PropertyInfo[] classProperties = pTarget.GetType().GetProperties();
        List<PropertyTween> tprops = new List<PropertyTween>();

        _target = pTarget;

        foreach (string pKey in pProperties.Keys)
        {
            bool found = false;
            foreach (System.Reflection.PropertyInfo classProperty in classProperties)
            {
                if (classProperty.Name == pKey)
                {
                    found = true;
                    tprops.Add(
                        new PropertyTween(pProperties[pKey],
                            (PropertyTween.GetterDelegate)Delegate.CreateDelegate(typeof(PropertyTween.GetterDelegate), pTarget, classProperty.GetGetMethod()),
                            (PropertyTween.SetterDelegate)Delegate.CreateDelegate(typeof(PropertyTween.SetterDelegate), pTarget, classProperty.GetSetMethod())
                        )
                    );
                }
            }

            if (!found)
            {
                Debug.Log("[WMTweenDef] (new) Can't find property '" + pKey + "' on object '" + pTarget + "'");
            }
        }

        _properties = tprops.ToArray();
        tprops = null;
        classProperties = null;

        _duration = pDur;
        _delay = pDelay;
        _easeFunction = PennerManager.getEaseMethod(pEase);

        _isComplete = false;
        _completionHandler = null;

        _progress = 0;
        _started = false;
        paused = false;
    }

    public void dispose ()
    {
		foreach (PropertyTween property in _properties)
		{
			property.dispose();
		}

		_properties = null;

		_easeFunction = null;
		_completionHandler = null;
    }

    private void _start()
    {
        _isComplete = false;
        _started = true;

		foreach(PropertyTween property in _properties)
		{
			property.setOrigin();
		}
    }

	public void update(float dt)
	{
		// A paused tween stays at the head of its queue, holding up the rest of its thread.
		if (paused == true)
			return;

		if (_delay > 0)
		{
			_delay -= dt;
			// Leftover dt past the delay is not subtracted: with a 0.1s delay and dt of 0.16, the
			// delay ends and progress still gains the full 0.16.
			if (_delay > 0)
				return;
		}

		// Abort!
		if (_target == null)
		{
			_isComplete = true;
			return;
		}

        if (false == _started)
        {
            // Origins are captured on the first frame after the delay.
            _start();
        }

        _progress += dt;
        if (_progress > _duration)
            _progress = _duration;

        // The ratio is floored to thousandths, so 0.1s of a 0.3s tween gives 0.333.
        _ratio = ((Mathf.Floor((_progress / _duration) * 1000)) / 1000);

        if (_progress >= _duration)
        {
            // On the last frame the destinations are applied and the handler is called before the
            // tween is flagged complete. The tracker then moves on to the next queued tween.
            foreach(PropertyTween property in _properties)
            {
            	property.applyDest();
            }

            if (null != _completionHandler)
                _completionHandler();

            _isComplete = true;
            return;
        }

        foreach(PropertyTween property in _properties)
        {
        	property.update(_easeFunction, _progress, _duration);
        }
	}

	public bool isComplete
	{
		set { _isComplete = value; }
		get { return _isComplete; }
	}

	public float ratio { get { return _ratio; } }

	// Interface
	public WMTweenDef delay(float pDelay)
	{
		_delay = pDelay;
		return this;
	}

	public WMTweenDef ease(EASE pEase)
	{
		_easeFunction = PennerManager.getEaseMethod(pEase);
		return this;
	}

    public WMTweenDef onComplete (TweenCompleteDelegate pFunction)
    {
		// Replaces any earlier handler, since a tween keeps only one.
		_completionHandler = pFunction;
		return this;
    }
}
