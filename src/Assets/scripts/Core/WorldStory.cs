/*
 * Plays a five-page story slideshow with voice-over, timed subtitles and a black flash overlay
 * between pages. The base constructor runs _initWorld, which shows page 1 and builds the overlay.
 * start then plays the first voice line, whose end calls _nextPage, and starts the subtitle chain.
 * Taps reveal the next sub-page, the next subtitle or the next page, at most one per frame and
 * only while _canTurnPage is set. After page 5, or on the skip event, _transitionOut fades to
 * black and sets the game-win flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldStory : World
{
	SOUND _lastVO;
	
	TextVO _voText;
	
	/// <summary>
	/// Holds the subtitle line count for each page, indexed by _storyPage - 1; _subtitleIndex is
	/// the next line to show on the current page.
	/// </summary>
	List<int> _subtitles;
	int _subtitleIndex;
	
	/// <summary>
	/// _gotInput limits page turns to one per frame and is reset in update; _canTurnPage is false
	/// while a page flash is running.
	/// </summary>
	bool _gotInput = false;
	bool _canTurnPage = false;
	
	Element _flashBG;
	
	private float _timeBetweenSlideChange;
	
	private string _storyID;
	private int _storyPage;
	private int _totalSubs;
	private int _subPage;
	
	public WorldStory() : base()
	{	

	}
	
	public override void dispose()
	{
		_voText = null;
		_flashBG = null;
		_subtitles.Clear();
		_subtitles = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// The tween, overlay colour and camera update here even when the base skips its gameplay work
	/// while locked, so the story animates before input is unlocked. The overlay is kept black,
	/// with the alpha the tweens animate.
	/// </summary>
	public override void update(float dt)
	{
		if (ConstantsApp.isPaused)
		{
			return;
		}
		
		_gotInput = false;
		
		switch(_state)
		{
			case WORLD_STATE._STATE_INITIALIZING:
				break;
				
			case WORLD_STATE._STATE_GAMEPLAY:
				break;
		}
		
		base.update(dt);
		
		_tween.update(dt);
		
		_flashBG.sprite.color = new Color(0, 0, 0, _flashBG.alpha);
		
		
		
		_camera.update(dt);
	}
	
	public override void start()
	{
		base.start();
		
		
		_lastVO = _getCurrentVOLine();
		WMCloud.instance.sound.playClip(_lastVO, 1.0f, true, false, false).onComplete(_nextPage);
		
		WMCloud.instance.sound.playMusic(SOUND.maa_music_story, 0.35f);
		
		// The text element must exist before _beginSubtitles, which tweens it.
		_voText = _elementManager.addElement<TextVO>(new TextVO("maa_vo_story_1_1", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 1000, 0, 175f, 200, 0, 0, 0, 1f, 0f, 0f, 0f, string.Empty, _tween));
		_voText.setSortingLayer("UITop");
		
		_beginSubtitles();
	}
	
	protected override void _addEventListeners()
	{
		base._addEventListeners();
		
    	WMCloud.instance.dispatcher.addEventListener(EVENT.SKIP_STORY, _skipStory);
    
	}
	
	protected override void _removeEventListeners()
	{
		base._removeEventListeners();
		
		WMCloud.instance.dispatcher.removeEventListener(EVENT.SKIP_STORY, _skipStory);
	}
	
	protected override void _onInputUnlock(WMEvent pEvent)
	{
		base._onInputUnlock(pEvent);
		
		_flagLocked = false;
	}
	
	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		if (ConstantsApp.isPaused)
		{
			return;
		}
		
		base._onEventInput(pInput, pPhase, pPointer);
		
		if (_gotInput) {
			return;
		}
		
		if (!_canTurnPage) {
			return;
		}
		
		_gotInput = true;
		
		switch(pInput)
		{
			case INPUT_TYPE.MOUSE:
				switch(pPhase)
				{
					case INPUT_PHASE.DOWN:
						if (_totalSubs > 0 && _subPage < _totalSubs) {
							_nextSubPage();
						}
						else {
							if (_storyPage >= 5 && _subtitleIndex <= _subtitles[_storyPage-1]) {
								_showNextSubtitle();
							}
							else {
								_nextPage();
							}
						}
						break;
						
					default:
						break;
				}
				break;
			
			default:
				break;
		}
	}
	
	private void _beginSubtitles()
	{
		_tween.stop(_voText);
		
		_subtitleIndex = 1;
		_showNextSubtitle();
	}
	
	private void _showNextSubtitle()
	{	
		if (_storyPage > 5) {
			return;
		}
		
		if (_subtitleIndex > _subtitles[_storyPage-1]) {
			return;
		}
		
		_lastVO = _getCurrentVOLine();
		
		// Each line stays for an equal share of the voice clip plus 2 seconds: a 12-second clip
		// with three lines gives 6 seconds. The tween's completion calls this method again until
		// the page's count is passed.
		float dur = ( WMCloud.instance.sound.getClip(_lastVO).length / _subtitles[_storyPage-1] ) + 2;
		
		_voText.transitionLine("maa_vo_story_"+_storyPage+"_"+_subtitleIndex);
		_subtitleIndex++;
		
		_tween.tween(_voText, dur, new Dictionary<string, float>{{"alpha", 1}}, true, EASE.EASE_OUT).onComplete(_showNextSubtitle);
	}
	
	/// <summary>
	/// Reveals one sub-page per interval by rescheduling itself until every sub-page is shown.
	/// </summary>
	private void _moveToNextSubPage()
	{
		if(_totalSubs > 0 && _subPage < _totalSubs)
		{	
			_nextSubPage();	
			
			_tween.timer(_timeBetweenSlideChange).onComplete(_moveToNextSubPage);
		}
	}
	
	private SOUND _getCurrentVOLine()
	{
		switch(_storyPage)
		{
			case 1:
				return SOUND.maa_vo_story_1;
			case 2:
				return SOUND.maa_vo_story_2;
			case 3:
				return SOUND.maa_vo_story_3;
			case 4:
				return SOUND.maa_vo_story_4;
			case 5:
				return SOUND.maa_vo_story_5;
		}
		
		return SOUND.NONE;
	}
	
	private void _nextSubPage()
	{
		_subPage++;
		_setSubPage();
	}
	
	/// <summary>
	/// Takes params so it can serve as a completion handler. The old clip's handler is removed
	/// before the clip is stopped, so it no longer routes here. Page turns stay disabled while the
	/// flash fades in, the page and voice line are swapped, and the flash fades out again.
	/// </summary>
	private void _nextPage(params object[] args)
	{
		if (_lastVO == SOUND.NONE) {
			return;
		}
		
		WMCloud.instance.sound.getClip(_lastVO).removeCompletionHandler();
		WMCloud.instance.sound.stopClip(_lastVO);
		
		_canTurnPage = false;
		
		if (_storyPage >= 5) {
			_transitionOut();
		}
		else {
			_storyPage++;
			_storyID = "Story_" + _storyPage;
			_totalSubs = 0;
			_subPage = 1;
			
			_tween.tween(_flashBG, 0.2f, new Dictionary<string, float> {{ "alpha", 1}}).onComplete(delegate()
			{
				_setPage();
				_lastVO = _getCurrentVOLine();
				
				
				// The sub-page interval is the clip length split over the sub-pages, so 20 seconds
				// over 4 gives 5. It is only used when _totalSubs is above 0.
				_timeBetweenSlideChange = WMCloud.instance.sound.playClip(_lastVO, 1.0f, true, false, false, 1.0f).onComplete(_nextPage).length / _totalSubs;
				
				_beginSubtitles();
				
				if (_totalSubs > 0) {
					_tween.timer(_timeBetweenSlideChange).onComplete(_moveToNextSubPage);
				}
					
				_tween.tween(_flashBG, 0.5f, new Dictionary<string, float>{{ "alpha", 0}}, false, EASE.EASE_QUAD_OUT, 0.1f).onComplete(delegate() {
						_canTurnPage = true;
					});
			});
		}
	}
	
	/// <summary>
	/// Activates the child of "Story" named by _storyID and hides the others. On pages 2 and 3 its
	/// child count is added to _totalSubs, which callers reset to 0 first.
	/// </summary>
	private void _setPage() 
	{
		GameObject _global = GameObject.Find("Story");
		
		if (!object.ReferenceEquals(_global, null)) {
			foreach(Transform storyPage in _global.transform)
			{			
				if (storyPage.gameObject.name == _storyID)
				{
					storyPage.gameObject.SetActive(true);
					if (_storyPage == 2 || _storyPage == 3) {
						_totalSubs += storyPage.transform.childCount;
					}
				}
				else
				{
					storyPage.gameObject.SetActive(false);
				}
				
			}
		}
		
		_global = null;
	}
	
	/// <summary>
	/// Activates every sub-page from Sub_{page}_1 up to the current _subPage, so page 2 at sub-page
	/// 3 shows Sub_2_1 to Sub_2_3. It also shows the next subtitle whenever _subtitleIndex is at
	/// most that sub-page's number.
	/// </summary>
	private void _setSubPage() 
	{
		string _subID = "Sub_"+_storyPage+"_1";
		
		for (int i = 1; i <= _subPage; i++)
		{
			_subID = "Sub_"+_storyPage+"_"+i;
			
			GameObject _global = GameObject.Find("Story");
		
			if (!object.ReferenceEquals(_global, null)) {
				foreach(Transform storyPage in _global.transform)
				{			
					if (storyPage.gameObject.name == _storyID)
					{
						foreach(Transform subPage in storyPage.transform)
						{		
							if (subPage.name == _subID)
							{
								if (_subtitleIndex <= i) {
									_showNextSubtitle();
								}
								subPage.gameObject.SetActive(true);
							}
						}
					}
				}
			}
			
			_global = null;
		}
	}
	
	/// <summary>
	/// Stops the voice line, hides the subtitle and fades the overlay to opaque before setting the
	/// game-win flag.
	/// </summary>
	private void _transitionOut()
	{
		Debug.Log("[WorldStory] (transtionOut)");
		
		WMCloud.instance.sound.getClip(_lastVO).removeCompletionHandler();
		WMCloud.instance.sound.stopClip(_lastVO);
		
		_voText.alpha = 0;
		
		_tween.tween(_flashBG, 0.5f, new Dictionary<string, float>{{ "alpha", 1}}, true).onComplete(delegate() {
			WMCloud.instance.setBool(CLOUD.BOOL_GAME_WIN, true);
		});
	}

	/// <summary>
	/// Runs from the base constructor, before this class's constructor body, so all page state is
	/// built here. The overlay is parented to the camera and starts fully transparent.
	/// </summary>
	protected override void _initWorld()
	{
        base._initWorld();

		WMCloud.instance.setBool(CLOUD.BOOL_GAME_ENDED, false);		
		
		_flagLocked = true;
		
		_subtitles = new List<int>(){1,2,3,2,3};
		
		_camera.setForWorldStory();
		
		_canTurnPage = true;
		
		_storyPage = 1;
		_storyID = "Story_" + _storyPage;
		_totalSubs = 0;
		_subPage = 1;
		_setPage();
		
		_flashBG = _elementManager.addElement<Element>(new Element(ASSET.NONE, SPRITE.blank_bg, "Element", 0, 0, 205f, 0, 0, 0, ConstantsApp.STAGE_WIDTH/1024.0f, 0, 0, 0, "Default", 1));
		_flashBG.root.transform.parent = _camera.worldCamera.transform;
		_flashBG.sprite.sortingOrder = 0;
		_flashBG.sprite.sortingLayerName = "Particles";
		_flashBG.setColorInt(0,0,0,255);
		_flashBG.alpha = 0f;
	}
	
	private void _skipStory(WMEvent pEvent)
	{
		_transitionOut();
	}
}
