/*
 * Routes events by EVENT id. The dispatcher keeps one tracker per id, creates it with the first
 * listener and disposes it when the last listener is removed. A tracker holds its listeners both
 * as a multicast delegate, which dispatch invokes, and as a list used for the empty check and for
 * teardown. Dispatching an id that has no tracker does nothing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class WMEvent
{
	EVENT 							_eventId 		= EVENT.NONE;
	WMDictionary<string, object>	_data			= null;

	public WMEvent(EVENT pId, WMDictionary<string, object> pData = null)
	{
		_eventId		= pId;
		_data			= pData;
	}

	/// <summary>
	/// Arguments are key/value pairs: ("score", 5, "name", n) gives two entries, and each key must
	/// be a string. A single WMDictionary argument becomes the data as is. With no arguments the
	/// data is an empty dictionary, not null.
	/// </summary>
	public static WMEvent EventWithKeysAndObjects(EVENT pId, params object[] pParams)
	{
		WMDictionary<string, object> data = null;
		if (pParams.Length == 1 && (pParams[0] is WMDictionary<string, object>))
		{
			data = pParams[0] as WMDictionary<string, object>;
		}
		else
		{
			data = new WMDictionary<string, object>();
			for (int x = 0;x <= pParams.Length-1;x+=2)
			{
				data.Add((string)pParams[x], pParams[x+1]);
			}
		}
		
		return new WMEvent(pId, data);
	}

	public EVENT eventId
	{
		get { return _eventId; }
	}

	public WMDictionary<string, object> data
	{
		get { return _data; }
	}
}

public class WMEventDispatcher
{
	public delegate void EventDelegate(WMEvent pEvent);

	Dictionary<EVENT, WMEventTracker> _trackers = null;
	
	public WMEventDispatcher()
	{
		_trackers = new Dictionary<EVENT, WMEventTracker>();
	}
	
	public void addEventListener(EVENT pEventId, EventDelegate pListener)
	{
	    if (!_trackers.ContainsKey(pEventId))
		{
	        _trackers.Add(pEventId, new WMEventTracker());
		}
		
		_trackers[pEventId].addEventListener(pListener);
	}
	
	public void removeEventListener(EVENT pEventId, EventDelegate pListener)
	{
		if (!_trackers.ContainsKey(pEventId))
		{
			Debug.Log("[WMEventDispatcher](removeEventListener) " + pEventId + " doesn't exist!");
			return;
		}
		
		_trackers[pEventId].removeEventListener(pListener);
		
		// Empty trackers are dropped, so the dictionary only holds ids that still have listeners.
		if (_trackers[pEventId].isEmpty())
		{
			_trackers[pEventId].dispose();
			_trackers.Remove(pEventId);
		}
	}

	public void dispatchEvent(WMEvent pEvent)
	{
		if (!_trackers.ContainsKey(pEvent.eventId))
		{
			return;
		}
		
		_trackers[pEvent.eventId].dispatchEvent(pEvent);
	}
	
	/// <summary>
	/// After this the dispatcher can't be used, because _trackers is null.
	/// </summary>
	public void dispose()
	{
		foreach(WMEventTracker tracker in _trackers.Values)
		{
			tracker.dispose();
		}
		_trackers.Clear();
		_trackers = null;
	}
}

public class WMEventTracker
{
	WMEventDispatcher.EventDelegate 					_event	= null;
	List<WMEventDispatcher.EventDelegate> 				_list	= null;
	
	public WMEventTracker()
	{
		_event = null;
		_list = new List<WMEventDispatcher.EventDelegate>();
	}
	
	/// <summary>
	/// Adding the same delegate twice registers it twice, and it is then invoked twice per
	/// dispatch.
	/// </summary>
	public void addEventListener(WMEventDispatcher.EventDelegate pListener)
	{
		_event += pListener;
		_list.Add(pListener);
	}
	
	public void removeEventListener(WMEventDispatcher.EventDelegate pListener)
	{
		_event -= pListener;
		
		int lastIndex = _list.Count;
		// Walks backward so that RemoveAt does not shift entries that haven't been checked yet.
		while (lastIndex-- > 0)
		{
			if (_list[lastIndex] == pListener)
			{
				_list.RemoveAt(lastIndex);
			}
		}
	}

	public void dispatchEvent(WMEvent pEvent)
	{
		if (_event != null)
		{
			_event(pEvent);
		}
	}
	
	public bool isEmpty()
	{
		return _list.Count < 1;
	}
	
	/// <summary>
	/// Unsubscribes each listed delegate in reverse order, then nulls both fields; the tracker
	/// can't be used afterward.
	/// </summary>
	public void dispose()
	{
		int lastIndex = _list.Count;
		while (lastIndex-- > 0)
		{
			_event -= _list[lastIndex];
			_list.RemoveAt(lastIndex);
		}
		_list = null;
		_event = null;
	}
}
