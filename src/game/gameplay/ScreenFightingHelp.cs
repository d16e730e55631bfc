/*
 * Shows a help panel for fighting that pages through help screens: the first depends on the saved
 * control scheme, followed by a battalion screen and a block and health screen. A row of dot
 * indicators marks which page is showing. Pages and dots are all built at once, and switching
 * pages only toggles their alpha, tracked by _screenIndex. Opening drops the panel in with a
 * random tilt and a bounce, and only when that finishes are the screen marked open and the left
 * and right arrows added. Closing hides the arrows and drops the panel back off screen before
 * reporting that the close is complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenFightingHelp:ScreenHelp
{
	/// <summary>
	/// Duration of the final drop when the panel closes.
	/// </summary>
	private readonly static float _TWEEN_TIME = 0.25f;
	/// <summary>
	/// Horizontal gap between page indicator dots.
	/// </summary>
	private readonly static float _SPACING = 65;
	/// <summary>
	/// X position of the first indicator dot.
	/// </summary>
	private readonly static float _START_X = -115;
	
	private Element _messageBox;
	private List<Element> _helpScreens;
	private List<Element> _screenIndicators;
	private ButtonBase _btnControlsLeft;
	private ButtonBase _btnControlsRight;
	private int _screenIndex;
	
	//############
	// Memory
	//############
	
	public ScreenFightingHelp(SCREEN pId, Transform pParent):base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		base.dispose();
		
		_messageBox = null;
		
		_helpScreens.Clear();
		_helpScreens = null;
		
		_screenIndicators.Clear();
		_screenIndicators = null;
		
		_btnControlsLeft = null;
		_btnControlsRight = null;
	}
	
	//############
	// Build
	//############
	
	protected override void _buildScreen()
	{
		// The tray is created here instead of in a base build; the arrow buttons are later added
		// to it, and the panel sits inside it.
		_tray = _elementManager.addElement<Element>(new Element(ASSET.NONE,
																SPRITE.NONE,
																"Element",
																0,
																0));
		
		
		// Starts 200 past the negative stage-centre y, the same y that _closeScreen tweens back
		// to.
		_messageBox = _tray.addElement<Element>(new Element(ASSET.NONE,
															SPRITE.ui_level_start_frame,
															"Element",
															0,
															-ConstantsApp.STAGE_CENTER_Y - 200,
															-5));
		
		// The two chains mirror each other: each sits 35 inside an edge of the panel sprite, with
		// opposite values in the last two arguments.
		_messageBox.addElement<Element>(new Element(ASSET.NONE,
													SPRITE.ui_level_start_chain,
													"Element",
													-(_messageBox.sprite.bounds.size.x * 0.5f) + 35,
													0,
													0,
													0,
													0,
													80,
													-1.35f));
		
		_messageBox.addElement<Element>(new Element(ASSET.NONE,
													SPRITE.ui_level_start_chain,
													"Element",
													(_messageBox.sprite.bounds.size.x * 0.5f) - 35,
													0,
													0,
													0,
													0,
													-80,
													1.35f));
		
		_btnClose = _addCursorButton(_messageBox.addElement<ButtonBase>(new ButtonBase(_tween,
																		SPRITE.button_hexagon_small_blank,
																		string.Empty,
																		140,
																		150,
																		-5,
																		0,
																		0,
																		-30,
																		0.75f,
																		0,
																		0,
																		0,
																		false,
																		SOUND.metal_sword_hone3)),
																		true,
																		-130,
																		0);
		
		_btnClose.addElement<Element>(new Element(ASSET.NONE,
												  SPRITE.button_icon_check,
												  "Element",
												  0,
												  0,
												  -1,
												  0,
												  0,
												  30));
		
		_btnClose.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnCloseClicked);
		
		// Must run before the indicator loop, because that loop makes one dot per entry in
		// _helpScreens.
		_createScreens();
		
		_screenIndicators = new List<Element>();
		
		float xPos = _START_X;
		
		// With three pages the dots sit at x = -115, -50 and 15. Each page gets a fixed icon_1 dot
		// plus an icon_2 dot above it, and only the icon_2 dot is kept, so paging can fade it.
		for (int i = 0; i < _helpScreens.Count; i++)
		{
			_messageBox.addElement<Element>(new Element(ASSET.NONE,
														SPRITE.level_complete_icon_1,
														"Element",
														xPos,
														150,
														-1));
			
			_screenIndicators.Add(_messageBox.addElement<Element>(new Element(ASSET.NONE,
															SPRITE.level_complete_icon_2,
															"Element",
															xPos,
															150,
															-2)));
			
			xPos += _SPACING;
			
			// Only the first page's marker starts visible, matching _screenIndex = 0.
			if (i != 0)
				_screenIndicators[i].alpha = 0;
		}
	}
	
	private void _createScreens()
	{
		_helpScreens = new List<Element>();
		
		_screenIndex = 0;
		
		// Only schemes 0 and 1 add a first page; any other value leaves two pages, so the paging
		// and the dots wrap over two entries.
		switch (WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME))
		{
			case 0:
			{
				_helpScreens.Add(_messageBox.addElement<DisplayButtonHelp>(new DisplayButtonHelp(_tween, 0, 0, -6)));
				break;
			}
			case 1:
			{
				_helpScreens.Add(_messageBox.addElement<DisplaySwipeHelp>(new DisplaySwipeHelp(_tween, 0, 0, -6)));
				break;
			}
		}
		
		
		Element screen2 = _messageBox.addElement<Element>(new Element(ASSET.NONE,
																  SPRITE.NONE,
																  "Element",
																  0,
																  0));
		
		screen2.addElement<Element>(new Element(ASSET.NONE,
												SPRITE.button_special_battalion,
												"Element",
												-150,
												0,
												-1,
												0,
												0,
												0,
												0.85f));
		
		screen2.addElement<TextLocalized>(new TextLocalized("help_battalion_1",
															FONT.NONE,
															TextAnchor.MiddleLeft,
															0,
															0,
															425,
															-70,
															-75));
		
		screen2.addElement<TextLocalized>(new TextLocalized("help_battalion_2",
															FONT.NONE,
															TextAnchor.MiddleLeft,
															0,
															0,
															425,
															-70,
															0));
		
		screen2.addElement<TextLocalized>(new TextLocalized("help_battalion_3",
															FONT.NONE,
															TextAnchor.MiddleLeft,
															0,
															0,
															425,
															-70,
															75));
		
		_helpScreens.Add(screen2);
		
		
		Element screen3 = _messageBox.addElement<Element>(new Element(ASSET.NONE,
																  SPRITE.NONE,
																  "Element",
																  0,
																  0));
		
		screen3.addElement<Element>(new Element(ASSET.NONE,
												SPRITE.button_block_1,
												"Element",
												160,
												-50,
												-1,
												0,
												0,
												0,
												0.7f));
		
		screen3.addElement<Element>(new Element(ASSET.NONE,
												SPRITE.button_block_health,
												"Element",
												-145,
												50,
												-1,
												0,
												0,
												0,
												0.7f));
		
		screen3.addElement<TextLocalized>(new TextLocalized("help_block_1",
															FONT.NONE,
															TextAnchor.MiddleLeft,
															0,
															0,
															425,
															-210,
															-50));
		
		screen3.addElement<TextLocalized>(new TextLocalized("help_health_1",
															FONT.NONE,
															TextAnchor.MiddleLeft,
															0,
															0,
															425,
															-70,
															50));
		
		_helpScreens.Add(screen3);
		
		// Every page but the first starts hidden, so all pages can share one spot in the panel.
		for (int i = 0; i < _helpScreens.Count; i++)
		{
			if (i != 0)
				_helpScreens[i].alpha = 0;
		}
	}
	
	protected override void _openScreen()
	{
		// Tilts the panel by 5 to 15 degrees, and the sign flips when the random int is 0.
		float rotation = WMCloud.instance.random.getRandomFloat(5, 15);
		
		if (WMCloud.instance.random.getRandomInt(0, 1) == 0)
			rotation *= -1;
		
		_messageBox.rotation = rotation;
		
		// Three steps in a row: fall to y 0, bounce to -100 while turning back by half the tilt,
		// then settle at y 0 with no tilt, then add the buttons.
		_tween.tween(_messageBox,
					 0.2f,
					 new Dictionary<string, float>{{"y", 0}},
					 true,
					 EASE.EASE_IN);
		
		_tween.tween(_messageBox,
					 0.2f,
					 new Dictionary<string, float>{{"y", -100}, {"rotation", -rotation * 0.5f}},
					 false,
					 EASE.EASE_OUT);
		
		_tween.tween(_messageBox,
					 0.2f,
					 new Dictionary<string, float>{{"y", 0}, {"rotation", 0}},
					 false,
					 EASE.EASE_IN)
		
					.onComplete(_addButtons);
		
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.15f, true, false, false, 1f);
	}
	
	private void _addButtons()
	{
		// Marks the screen open only after the bounce, so the close button and paging clicks are
		// ignored while the panel is still moving.
		_onOpenComplete();
		
		_btnControlsLeft = _tray.addElement<ButtonBase>(new ButtonBase(_tween,
																	SPRITE.settings_arrow_green,
																	string.Empty,
																	-350,
																	0,
																	-6,
																	0,
																	0,
																	0,
																	1,
																	0,
																	0,
																	0,
																	false,
																	SOUND.metal_sword_hone3));
		
		_btnControlsLeft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnControlsLeftClicked);
		
		// Mirrors the left arrow at x 350 and passes 180 where the left arrow passes 0.
		_btnControlsRight = _tray.addElement<ButtonBase>(new ButtonBase(_tween,
																	SPRITE.settings_arrow_green,
																	string.Empty,
																	350,
																	0,
																	-6,
																	0,
																	0,
																	180,
																	1,
																	0,
																	0,
																	0,
																	false,
																	SOUND.metal_sword_hone3));
		
		_btnControlsRight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnControlsRightClicked);
	}
	
	protected override void _closeScreen()
	{
		// Uses the arrows created by _addButtons, so a close is expected only after the open
		// animation has finished.
		_btnControlsLeft.alpha = 0;
		_btnControlsRight.alpha = 0;
		
		// First nudges the panel 50 down from where it stands, then drops it over _TWEEN_TIME to
		// its build y before completing the close.
		_tween.tween(_messageBox.pos,
					 0.1f,
					 new Dictionary<string, float>{{"y", _messageBox.pos.y + 50}},
					 true,
					 EASE.EASE_IN);
		
		_tween.tween(_messageBox.pos,
					 _TWEEN_TIME,
					 new Dictionary<string, float>{{"y", -ConstantsApp.STAGE_CENTER_Y - 200}},
					 false,
					 EASE.EASE_IN)
		
					.onComplete(() => _onCloseComplete());
		
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_out, 0.15f, true, false, false, 1f);
	}
	
	public override void update(float dt)
	{
		base.update(dt);
	}
	
	//############
	// Events
	//############
	
	protected override void _onBtnCloseClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_HELP_CLOSE);
	}
	
	protected void _onBtnControlsLeftClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		// Hides the current page and its dot, steps back one, and wraps: with three pages, index 0
		// goes to -1 and then to 2.
		_helpScreens[_screenIndex].alpha = 0;
		_screenIndicators[_screenIndex].alpha = 0;
		
		_screenIndex--;
		
		if (_screenIndex < 0)
			_screenIndex = _helpScreens.Count - 1;
		
		_helpScreens[_screenIndex].alpha = 1;
		_screenIndicators[_screenIndex].alpha = 1;
	}
	
	protected void _onBtnControlsRightClicked(WMEvent pEvent)
	{
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		_helpScreens[_screenIndex].alpha = 0;
		_screenIndicators[_screenIndex].alpha = 0;
		
		// Steps forward and wraps: with three pages, index 2 goes to 3 and then to 0.
		_screenIndex++;
		
		if (_screenIndex >= _helpScreens.Count)
			_screenIndex = 0;
		
		_helpScreens[_screenIndex].alpha = 1;
		_screenIndicators[_screenIndex].alpha = 1;
	}
}
