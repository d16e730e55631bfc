/*
 * Keeps an ordered list of open screens, built by reflection from registered SCREEN-to-type
 * mappings; the last entry is the top screen. Layout puts the screens 100 units apart in depth and
 * flags the top one. Closing only marks a screen; update disposes and removes screens with
 * doDelete set, then lays them out again. The class also runs a fade overlay driven by the
 * BEGIN_FADE_IN and BEGIN_FADE_OUT events, calls an optional delegate from the event data and
 * broadcasts completion.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


class WMScreenManager
{
	ElementManager					_elementManager		= null;
	WMTweener						_tween				= null;
	protected Element				_fadeEffect			= null;
	Dictionary<SCREEN, Type>		_screenList			= null;
	List<ScreenBase>				_openScreens		= null;
	Transform						_uiRoot				= null;
	FadeDelegate					_fadeOutDelegate	= null;
	FadeDelegate					_fadeInDelegate		= null;
	
	public WMScreenManager()
	{
		_screenList			= new Dictionary<SCREEN, Type>();
		_openScreens		= new List<ScreenBase>();
		_elementManager		= new ElementManager("fade_layer", 8);
		_tween				= new WMTweener();
		_fadeOutDelegate	= null;
		_fadeInDelegate		= null;

		WMCloud.instance.dispatcher.addEventListener(EVENT.BEGIN_FADE_IN, _fadeIn);
		WMCloud.instance.dispatcher.addEventListener(EVENT.BEGIN_FADE_OUT, _fadeOut);
		
		GameObject uiContent = GameObject.Find("UI Content");
		if (uiContent != null)
		{
			_uiRoot = uiContent.transform;
		}
	}
	
	/// <summary>
	/// If an id is registered twice, the first type is kept and the second is ignored.
	/// </summary>
	public void addScreen(SCREEN pId, Type pClassName)
	{
		if (_screenList.ContainsKey(pId))
		{
			return;
		}
		
		_screenList.Add(pId, pClassName);
	}
	
	/// <summary>
	/// An open screen is never created twice; it moves to the top only if asked. A new screen with
	/// pPushToTop false goes to the bottom, at index 0.
	/// </summary>
	public void openScreen(SCREEN pId, bool pPushToTop = true)
	{
		foreach (ScreenBase screen in _openScreens)
		{
			if (screen.id == pId)
			{
				if (pPushToTop)
				{
					_pushScreenToTop(screen);
				}

				return;
			}
		}
		
		ScreenBase screenToOpen = _generateScreen(pId);
		if (screenToOpen != null)
		{
			if (pPushToTop)
			{
				_pushScreenToTop(screenToOpen);
			}
			else
			{
				_openScreens.Insert(0, screenToOpen);
			}
		}

		_layoutScreens();
	}

	void _pushScreenToTop(ScreenBase s)
	{
		_openScreens.Remove(s);
		_openScreens.Add(s);

		_layoutScreens();
	}

	/// <summary>
	/// With three screens, indexes 0, 1 and 2 get positions 200, 100 and 0, and index 2 is flagged
	/// as top.
	/// </summary>
	void _layoutScreens()
	{
		int screenCount = _openScreens.Count - 1;
		for (int i = 0; i < _openScreens.Count; ++i)
		{
			_openScreens[i].setPos((screenCount - i) * 100);
			_openScreens[i].isOnTop = false;
		}

		if (_openScreens.Count > 0)
		{
			_openScreens[_openScreens.Count - 1].isOnTop = true;
		}
	}
	
	/// <summary>
	/// Changing the list inside this foreach is fine, because closeScreen only sets flags. The
	/// target opens at the bottom if it isn't already open.
	/// </summary>
	public void changeScreenTo(SCREEN pId, bool pDoClose = true)
	{
		foreach (ScreenBase screen in _openScreens)
		{
			if (screen.id != pId)
			{
				closeScreen(screen.id, pDoClose);
			}
		}

		openScreen(pId, false);
	}
	
	public void closeScreen(SCREEN pId, bool pDoClose = true)
	{
		foreach (ScreenBase screen in _openScreens)
		{
			if (screen.id == pId)
			{
				if (pDoClose)
				{
					screen.state = SCREEN_STATE.CLOSE;
				}
				else
				{
					screen.doDelete = true;
				}
			}
		}
	}
	
	public bool isScreenOpen(SCREEN pId)
	{
		bool isOpen = false;
		
		foreach (ScreenBase screen in _openScreens)
		{
			if (screen.id == pId)
			{
				isOpen = true;
				break;
			}
		}
		
		return isOpen;
	}

	ScreenBase _generateScreen(SCREEN pId)
	{
		if (!_screenList.ContainsKey(pId))
		{
			Debug.Log("[WMScreenManager](_generateScreen) No screen named '" + pId + "'!");
			return null;
		}
		
		// Registered types need a constructor taking (SCREEN, Transform). _uiRoot is null when no
		// "UI Content" object was found.
		ScreenBase screen = Activator.CreateInstance(_screenList[pId], new object[] { pId, _uiRoot } ) as ScreenBase;
		return screen;
	}
	
	public void update(float dt)
	{
		_elementManager.update(dt);		
		_tween.update(dt);
		
		int screensCount = _openScreens.Count;
		bool _needsReLayout = false;
		
		// Runs backward so that RemoveAt doesn't skip the next screen.
		while (screensCount-- > 0)
		{
			_openScreens[screensCount].update(dt);
			
			if (_openScreens[screensCount].doDelete)
			{
				_openScreens[screensCount].dispose();
				_openScreens.RemoveAt(screensCount);
				_needsReLayout = true;
			}
		}

		if (_needsReLayout)
		{
			_layoutScreens();
		}
	}

	public List<ScreenBase> getOpenScreens()
	{
		return _openScreens;
	}

	void _addFadeEffect()
	{
		_fadeEffect = _elementManager.addElement<TransitionBase>(new TransitionBase());
		_fadeEffect.setSortingLayer("FadeLayer", true);
	}
	
	void _fadeIn(WMEvent pEvent)
	{
		if (_fadeEffect == null)
		{
			_addFadeEffect();
		}
		
		// Resetting alpha first makes each call restart the fade from fully opaque.
		_fadeEffect.alpha = 1;

		// The event data is dereferenced, so the event must carry data.
		_fadeInDelegate = pEvent.data.getObject<FadeDelegate>("delegate");
		_tween.tween(_fadeEffect, 0.15f, new Dictionary<string, float>(){ {"alpha", 0} }, true, EASE.EASE_IN).onComplete(_onFadeInComplete);
	}

	void _onFadeInComplete()
	{
		if (_fadeInDelegate != null)
		{
			// The field is cleared before the call, so a delegate that starts another fade can
			// store its own delegate without it being wiped.
			FadeDelegate d = _fadeInDelegate;
			_fadeInDelegate = null;
			d.Invoke();
		}

		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.FADE_IN_COMPLETE));
	}
	
	void _fadeOut(WMEvent pEvent)
	{
		if (_fadeEffect == null)
		{
			_addFadeEffect();
		}

		_fadeEffect.alpha = 0;

		_fadeOutDelegate = pEvent.data.getObject<FadeDelegate>("delegate");
		// Fade out takes 0.1 s from clear to opaque, while fade in takes 0.15 s the other way.
		_tween.tween(_fadeEffect, 0.1f, new Dictionary<string, float>(){ {"alpha", 1} }, true, EASE.EASE_OUT).onComplete(_onFadeOutComplete);
	}

	void _onFadeOutComplete()
	{
		if (_fadeOutDelegate != null)
		{
			FadeDelegate d = _fadeOutDelegate;
			_fadeOutDelegate = null;
			d.Invoke();
		}

		WMCloud.instance.dispatcher.dispatchEvent(WMEvent.EventWithKeysAndObjects(EVENT.FADE_OUT_COMPLETE));
	}
}
