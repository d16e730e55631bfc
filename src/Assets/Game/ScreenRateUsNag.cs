/*
 * Shows a three-step rating prompt on a framed box that drops in from below its start position
 * with a random tilt. Panel 0 asks whether the player likes the game. The check button moves it to
 * panel 1, the rate prompt, and the X button jumps to panel 2, the hate panel. On panel 1 the
 * check button opens the rating page. On panel 1 or 2 it marks the daily prompt as never to be
 * seen again and dispatches RATE_US_CLOSE. _screenIndex, the panel alphas and the button layout
 * are the state that the two click handlers share and change.
 */
using UnityEngine;
using Soomla.Profile;
using System.Collections.Generic;
using Soomla.Store;

public class ScreenRateUsNag : ScreenHelp
{
	private Element _messageBox;
	private List<Element> _rateScreens;
	private int _screenIndex;
	protected ButtonBase _btnHateTheGame;
	
	private static float _TWEEN_TIME = 0.25f;
	private static float _SPACING = 65;
	private static float _START_X = -115;
	
	public ScreenRateUsNag(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		base.dispose();
		
		_messageBox = null;
		// _rateScreens is created in _createScreens, so dispose expects _buildScreen to have run
		// first.
		_rateScreens.Clear(); _rateScreens = null;
		_btnHateTheGame = null;
	}
	
	protected override void _buildScreen()
	{
		_tray = _elementManager.addElement<Element>(new Element());
		
		// Starts at y = -STAGE_CENTER_Y - 200. _openScreen tweens it to y = 0, and _closeScreen
		// tweens it back to this same y.
		_messageBox = _tray.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_frame, "Element", 0, -ConstantsApp.STAGE_CENTER_Y - 200, -5));
		// The two chains sit 35 units inside each side edge of the frame and mirror each other in
		// x and in their last two arguments.
		_messageBox.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", - (_messageBox.sprite.bounds.size.x * 0.5f) + 35, 0, 0, 0, 0, 80, -1.35f));
		_messageBox.addElement<Element>(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", (_messageBox.sprite.bounds.size.x * 0.5f) - 35, 0, 0, 0, 0, -80, 1.35f));
		
		// The check button sits at x = 140 and the X button at x = -140. What the check button
		// does depends on _screenIndex.
		_btnClose = _addCursorButton(_messageBox.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", 140, 150, -5, 0, 0, -30, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)));
		_btnClose.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_check, "Element", 0, 0, -1, 0, 0, 30));
		_btnClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCloseClicked);
		
		_btnHateTheGame = _addCursorButton(_messageBox.addElement<ButtonBase>(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, "", -140, 150, -5, 0, 0, -30, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)));
		_btnHateTheGame.addElement<Element>(new Element(ASSET.NONE, SPRITE.button_icon_x, "Element", 0, 0, -1, 0, 0, 30));
		_btnHateTheGame.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnHateClicked);

		_createScreens();

		_messageBox.setSortingLayer("UITop", true);
	}
	
	private void _createScreens()
	{
		_rateScreens = new List<Element>();
		_screenIndex = 0;
		
		// All three panels share one position, and alpha decides which one shows: index 0 is the
		// question, 1 the rate prompt, 2 the hate panel.
		_rateScreens.Add(_messageBox.addElement<TextLocalized>(new TextLocalized("popup_do_you_like_the_game", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 425, 0, -15)));
		_rateScreens.Add(_messageBox.addElement<TextLocalized>(new TextLocalized("popup_rate_us", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 425, 0, -15)));
		_rateScreens.Add(_messageBox.addElement<TextLocalized>(new TextLocalized("popup_hate_the_game", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 425, 0, 0)));
		
		// Only panel 0 starts visible. The others stay at alpha 0 until a click handler swaps
		// alphas.
		for(int i = 0; i < _rateScreens.Count; i++)
		{
			if(i != 0)
				_rateScreens[i].alpha = 0;
		}
	}
	
	protected override void _openScreen()
	{
		// Random tilt of 5 to 15 with a random sign. For example, r = 10 starts the box at
		// rotation 10; the second tween swings it to -5 while rising to y = -100; the third
		// settles it at rotation 0 and y = 0.
		float r = WMCloud.instance.random.getRandomFloat(5, 15, "rateUsRotation");
		if(WMCloud.instance.random.getRandomInt(0, 1, "rateUsRotationDir") == 0)
			r *= -1;
		
		_messageBox.rotation = r;
		
		_tween.tween(_messageBox, 0.2f, new Dictionary<string, float> {{"y", 0}}, true, EASE.EASE_IN);
		_tween.tween(_messageBox, 0.2f, new Dictionary<string, float> {{"y", -100}, {"rotation", - r * 0.5f}}, false, EASE.EASE_OUT);
		// Open completion is reported only when this last tween completes, through _addButtons.
		_tween.tween(_messageBox, 0.2f, new Dictionary<string, float> {{"y", 0}, {"rotation", 0}}, false, EASE.EASE_IN).onComplete(_addButtons);
		
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.15f);
	}
	
	private void _addButtons()
	{
		_onOpenComplete();
	}
	
	protected override void _closeScreen()
	{
		// Nudges the box 50 up in y, then tweens it back to its build-time y before
		// _onCloseComplete runs.
		_tween.tween(_messageBox.pos, 0.1f, new Dictionary<string, float> {{"y", _messageBox.pos.y + 50}}, true, EASE.EASE_IN);
		_tween.tween(_messageBox.pos, _TWEEN_TIME, new Dictionary<string, float> {{"y", -ConstantsApp.STAGE_CENTER_Y - 200}}, false, EASE.EASE_IN).onComplete(() => _onCloseComplete());

		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_out, 0.15f);
	}

	public override void update(float dt)
	{
		base.update(dt);
	}
	
	protected override void _onBtnCloseClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;

		// Panel 0: hide the question and show the rate prompt. The box stays open.
		if(_screenIndex == 0)
		{
			_rateScreens[_screenIndex].alpha = 0;
			_screenIndex++;
			_rateScreens[_screenIndex].alpha = 1;
		}

		else if(_screenIndex == 1)
		{
			// Panel 1: open the rating page, set the never-again flag, then close.
			SoomlaProfile.OpenAppRatingPage();
			SaveData.savedGame.neverSeeDailyAgain();
			ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_CLOSE);
		}

		else
		{
			// Panel 2 is reached only through the X button. It closes with the same never-again
			// flag but does not open the rating page.
			SaveData.savedGame.neverSeeDailyAgain();
			ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_CLOSE);
		}
	}
	
	protected void _onBtnHateClicked(WMEvent pEvent)
	{
		if(!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		// From the question, jump straight to panel 2. Hide and disable the X button, and centre
		// the check button at x = 0 so it is the only way out.
		if(_screenIndex == 0)
		{
			_rateScreens[_screenIndex].alpha = 0;
			_screenIndex = 2;
			_btnHateTheGame.disable();
			_btnHateTheGame.alpha = 0;
			_btnClose.x = 0;
			_rateScreens[_screenIndex].alpha = 1;
		}
		
		else
		{
			ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_CLOSE);
		}
	}
}
