/*
 * Shows a scrollable grid of achievement frames, two per row, hung on decorative chains over a
 * background, with a home button that raises the achievements-close flow event. _buildScreen lays
 * out all content under one moveable element and drops it in from above with an elastic tween.
 * Mouse drags move that element directly. Drag deltas sampled while the pointer is down are summed
 * on release into a fling velocity, which update then decays to zero. _processDragging keeps the
 * position between the top rest point and the point where the last row's bottom reaches the stage
 * center line, and it does nothing while the drop-in tween is running.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class ScreenAchievements : ScreenBase
{
	private Element _tray;
	
	private Element _moveableContent;
	
	private List<Element> _chains;
	
	/// <summary>
	/// This is a ring buffer of drag deltas, written at most once per _DY_CHECK_TIME seconds. On
	/// pointer up, all ten entries are summed and doubled to give the fling velocity.
	/// </summary>
	private float[] _last10dys;
	
	private float _prevPointY;
	private float _distanceDragged;
	private float _movementVelocity;
	private float _lowestAchievementY;
	private float _lastDyCheckTime;
	private int _dyIndex;
	private bool _pointerDown;
	
	/// <summary>
	/// This field is static and is overwritten with -100 on cramped layouts, so the change also
	/// holds for any later instance of this screen.
	/// </summary>
	private static float _MOVEABLE_TOP = 0;
	
	private static float _CHAIN_HEIGHT = 420;
	
	private static float _CHAIN_SPACING = 520;
	
	private static float _LEFT_ACHIEVEMENT = -266;
	
	private static float _RIGHT_ACHIEVEMENT = 266;
	
	private static float _START_Y = -100;
	
	private static float _DECELERATION = 350f;
	
	private static float _DY_CHECK_TIME = 0.05f;
	
	private static float _ACHIEVEMENT_SPACING_Y = 260;
	
	private static float _ACHIEVEMENT_CONTAINER_HEIGHT = 118;
	
	public ScreenAchievements(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	public override void dispose()
	{
		_tray = null;
		
		_moveableContent = null;
		
		_chains.Clear();
		_chains = null;
		
		_last10dys = null;
		
		base.dispose();
	}
	
	/// <summary>
	/// Adds placeholder achievement objects with ids achievement_0 upward to the cloud dictionary,
	/// skipping any id that is already present.
	/// </summary>
	private void _debugAddAchievements()
	{
		for (int i = 0; i < ConstantsApp.NUM_ACHIEVEMENTS; i++)
		{
			IAchievement achievement = Social.CreateAchievement();
			
			achievement.id = "achievement_" + i;
			
			if (!WMCloud.instance.achievements.ContainsKey(achievement.id))
				WMCloud.instance.achievements.Add(achievement.id, achievement);
		}
	}
	
	override protected void _buildScreen()
	{
		ConstantsEvent.fadeScreenIn();
		
		_tray = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.NONE)) as Element;
		_tray.addElement(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0, 0, 0, 0, 0, 0, (ConstantsApp.STAGE_WIDTH/1024f) * 1.2f));
		
		ButtonBase pQuitScreenButton = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 85, -ConstantsApp.STAGE_CENTER_Y + 85, -20, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
		_addCursorButton(pQuitScreenButton, false, -130, 0);
		pQuitScreenButton.addElement(new Element(ASSET.NONE, SPRITE.button_icon_home, "Element", 0, 0, -21));
		pQuitScreenButton.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBtnQuitClicked);
		
		_prevPointY = 0;
		
		int achievedCount = 0;
		
		int i;
		// The loop probes ids achievement_0 through achievement_(Count-1) and skips keys that are
		// missing.
		for (i = 0; i < SaveData.savedGame.achievements.Count; i++)
		{
			if (SaveData.savedGame.achievements.ContainsKey("achievement_" + i) && SaveData.savedGame.achievements["achievement_" + i].completed == true)
				achievedCount++;
		}
		
		_moveableContent = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE)) as Element;
		
		// On cramped screens the content rests 100 lower and is scaled to 80%; the scroll limit is
		// scaled by the same factor further down.
		if (ConstantsApp.isCramped()) {
			_MOVEABLE_TOP = -100f;
			_moveableContent.pos.y = _MOVEABLE_TOP;
			_moveableContent.scale *= 0.8f;
		}
		
		_moveableContent.addElement(new TextLocalized("achievements", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -ConstantsApp.STAGE_CENTER_Y + 100, -50));
		
		float yVal = _START_Y;
		
		int count = 0;
		// Each row holds two frames: even ids go left at x -266 and odd ids go right at 266, with
		// rows 260 apart starting at y -100. For example, if NUM_ACHIEVEMENTS were 10, there would
		// be five rows at y -100, 160, 420, 680 and 940.
		for (i = 0; i < ConstantsApp.NUM_ACHIEVEMENTS / 2; i++)
		{
			_addAchievementData(count, true, _LEFT_ACHIEVEMENT, yVal);
			
			count++;
			
			_addAchievementData(count, false, _RIGHT_ACHIEVEMENT, yVal);
			
			count++;
			
			yVal += _ACHIEVEMENT_SPACING_Y;
		}
		
		// After the loop, yVal is one spacing past the last row, so subtracting a spacing and
		// adding the container height gives the last row's bottom edge. With five rows this is
		// 1200 + 118 - 260 = 1058.
		_lowestAchievementY = yVal + _ACHIEVEMENT_CONTAINER_HEIGHT - _ACHIEVEMENT_SPACING_Y;
		
		if (ConstantsApp.isCramped()) {
			_lowestAchievementY *= 0.8f;
		}
		
		_chains = new List<Element>();
		// Six chain pairs are placed at y = 420·i for i from -1 to 4, that is -420 through 1680,
		// in one column at x -535 and another at x 520.
		for (i = -1; i < 5; i++)
		{
			_chains.Add(_moveableContent.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", -_CHAIN_SPACING - 15, _CHAIN_HEIGHT * i, -2, 0, 0, 90)) as Element);
			_chains.Add(_moveableContent.addElement(new Element(ASSET.NONE, SPRITE.ui_level_start_chain, "Element", _CHAIN_SPACING, _CHAIN_HEIGHT * i, -2, 0, 0, 90)) as Element);
		}
		
		_movementVelocity = 0;
		
		_last10dys = new float[10];
		_dyIndex = 0;
		_pointerDown = false;
		
		// The content starts at the stage center Y and tweens to the top rest point; until that
		// tween ends, _processDragging ignores every drag and fling.
		_moveableContent.pos.y = ConstantsApp.STAGE_CENTER_Y;
		_tween.tween(_moveableContent.pos, 1, new Dictionary<string, float>(){ {"y", _MOVEABLE_TOP} }, false, EASE.EASE_ELASTIC_OUT);
		
		_tray.setSortingLayer("UITop", true);
		
		_initializeCursorIndex();
	}
	
	private void _addAchievementData(int pId, bool pAddHinge, float pX, float pY)
	{
		
		Element holderElement = _moveableContent.addElement(new Element(ASSET.NONE, SPRITE.award_frame, "Element", pX, pY, -2)) as Element;
		
		holderElement.addElement(new Element(ASSET.NONE, SPRITE.award_frame_hinge, "Element", -275, 0, -16));
		
		string id = "achievement_" + pId;
		
		Element pTextContainer = holderElement.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default"));
		
		float xVal = 30;
		
		pTextContainer.addElement(new TextLocalized(SaveData.savedGame.achievements[id].id, FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, xVal, -35, -1));
		pTextContainer.addElement(new Element(ASSET.NONE, SPRITE.award_frame_title_bar, "Element", xVal, -12, -10));
		
		string descLocKey = id + "_desc";
		pTextContainer.addElement(new TextLocalized(descLocKey, FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, xVal, 15, -1));
		
		Element imgRoot = holderElement.addElement(new Element(ASSET.NONE, SPRITE.award_icon_frame, "Element", -185, 0, -10)) as Element;
		// check if is completed, display image accordingly
		if (SaveData.savedGame.achievements[id].percentCompleted == 100)
		{
			imgRoot.addElement(new Element(ASSET.NONE, AchievementManager.instance.getCompleteAsset((ACHIEVEMENT)pId), "Element", 0, 0, -1));
		}
		else
		{
			imgRoot.addElement(new Element(ASSET.NONE, AchievementManager.instance.getIncompleteAsset((ACHIEVEMENT)pId), "Element", 0, 0, -15));
		}
	}
	
	override protected void _openScreen()
	{
		// The screen counts as open immediately, with no transition of its own, which lets input
		// through to _onEventInput right away.
		_onOpenComplete();
		
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.2f, true, false, false, 0.75f);
	}
	
	override protected void _closeScreen()
	{
		_onCloseComplete();
	}
	
	override public void update(float dt)
	{
		base.update(dt);
		
		// During a fling, the content moves by velocity·dt each frame and the velocity decays by
		// 350 per second without crossing zero. For example, a velocity of 700 stops after 2
		// seconds.
		if (_movementVelocity > 0)
		{
			_processDragging(_movementVelocity * dt);
			
			_movementVelocity -= _DECELERATION * dt;
			if (_movementVelocity < 0)
				_movementVelocity = 0;
		}
		
		if (_movementVelocity < 0)
		{
			_processDragging(_movementVelocity * dt);
			
			_movementVelocity += _DECELERATION * dt;
			if (_movementVelocity > 0)
				_movementVelocity = 0;
		}
	}
	
	private void _processDragging(float dY)
	{
		// While the intro tween owns the position, drag and fling input is dropped.
		if (_tween.hasTween(_moveableContent.pos)) return;
		
		_moveableContent.pos.y += dY;
		
		// These checks clamp pos.y to the range from STAGE_CENTER_Y - _lowestAchievementY up to
		// _MOVEABLE_TOP. Hitting either end also stops any fling.
		if (_moveableContent.pos.y > _MOVEABLE_TOP)
		{
			_moveableContent.pos.y = _MOVEABLE_TOP;
			dY = 0;
			_movementVelocity = 0;
		}
		else if (_moveableContent.pos.y + _lowestAchievementY < ConstantsApp.STAGE_CENTER_Y)
		{
			_moveableContent.pos.y = ConstantsApp.STAGE_CENTER_Y - _lowestAchievementY;
			dY = 0;
			_movementVelocity = 0;
		}
		else
		{
			// Samples are taken only while the pointer is down and the content is inside its
			// bounds, so pushing against an edge adds no fling velocity.
			if (_pointerDown && Time.time > _lastDyCheckTime + _DY_CHECK_TIME)
			{
				_last10dys[_dyIndex] = dY;
				_dyIndex++;
				_lastDyCheckTime = Time.time;
				
				if (_dyIndex >= 10)
					_dyIndex = 0;
			}
		}
	}
	
	private void _onBtnQuitClicked(WMEvent pEvent)
	{
		ConstantsEvent.fadeScreenIn();
		
		ConstantsApp.dispatchFlowEvent(FLOW.ACHIEVEMENTS_CLOSE);
	}
	
	private void _alphaTextOut()
	{
	}
	
	private void _alphaTextIn()
	{
	}
	
	override protected void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
	{
		// Input is ignored unless this screen is on top and fully open.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		
		base._onEventInput(pInput, pPhase, pPointer);
		
		switch (pInput)
		{
		case INPUT_TYPE.MOUSE:
			switch (pPhase)
			{
			// A new press stops any fling and clears the old samples, so an earlier drag cannot
			// carry into the next release.
			case INPUT_PHASE.DOWN:
				_pointerDown = true;
				_distanceDragged = 0;
				_last10dys = new float[10];
				_dyIndex = 0;
				
				_movementVelocity = 0;
				
				_alphaTextOut();
				
				_prevPointY = pPointer.viewportAtZ(0).y;
				break;
				
			case INPUT_PHASE.UP:
				// The fling velocity is twice the sum of the ten sampled deltas. For example, ten
				// samples of 3 give a velocity of 60.
				for (int i = 0; i < 10; i++)
				{
					_movementVelocity += _last10dys[i] * 2;
				}
				
				_pointerDown = false;
				
				_alphaTextIn();
				
				break;
				
			case INPUT_PHASE.MOVE:
				if (_pointerDown)
				{
					_distanceDragged += pPointer.deltaPos.length;
					
					// The drag delta is the change in the pointer's viewport y at z 0 since the
					// previous event, and it is applied to the content one to one.
					_processDragging(pPointer.viewportAtZ(0).y - _prevPointY);
					
					_prevPointY = pPointer.viewportAtZ(0).y;
				}
				
				break;
			}
			break;
		}
	}
}
