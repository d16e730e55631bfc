/*
 * Shows the outcome of a crafting attempt, awards the XP reward to the current weapon and animates
 * the change. _buildScreen snapshots the weapon's stats and XP percentage, applies the reward,
 * lays out the screen and saves. When the quality has a star, the star tween starts _animateXPBar,
 * and update redraws the bar, XP text and counting star each frame from the tweened _barScale.
 * _tierXPBarAnimationDone then fades the bar out and slides the stats frame up, and on a tier-up
 * _doUpgradeAnimation starts the stat count-up in update. The three buttons stay disabled until
 * that sequence finishes, and the first click dispatches a flow event once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenCraftingResult : ScreenBase {

	// CONSTANTS
	public const float ANIM_TIME = 2.0f;
	private const float XP_ANIM_TIME = 1.5f;
	private const float ANIM_DELAY_TIME = 0.2f;
	private const float XP_ANIM_WAIT_UNTIL_FADEOUT_TIME = 1.4f;
	private const float AUTO_CLOSE_SCREEN_TIME = 15;
	private const float TIER_MINI_BOUNCE_UP_TIME = 0.4f;
	private const float TIER_MINI_BOUNCE_DOWN_TIME = 0.3f;
	private const float TIER_MEGA_BOUNCE_UP_TIME = 0.7f;
	private const float TIER_MEGA_BOUNCE_DOWN_TIME = 0.4f;
	private const float TIER_MEGA_HANG_IN_MIDAIR_TIME = 0.1f;
	/// <summary>
	/// Number of displayed XP steps between metal_dong sounds; at 1 every step plays one, because
	/// update resets the counter to 0 after each sound.
	/// </summary>
	private const float XP_PER_DONG_SFX = 1.0f;

	// DATA
	private Element _tray;
	private Element _bottomFrame;
	private BobbingWeapon _currentWeapon;
	private bool _closing = false;
	/// <summary>
	/// Per-stat counters indexed power, finesse, reach, allure: the value shown so far, the gain to
	/// reach, and the text showing it.
	/// </summary>
	private int[] _textCurs;
	private int[] _textDests;
	private TextElement[] _textNums;
	/// <summary>
	/// Time of the last stat count-up step; float.MaxValue keeps the count-up from running.
	/// </summary>
	private float _lastStatsNumberUpdateTime;
	private float _statsNumberUpdateTime;
	private float _xpNumberUpdateTime;
	private float _lastXpNumberUpdateTime;
	private float _screenAutoCloseTime;

	// DISPLAYS
	private DisplayWeaponStats _dispWepStats;

	// ELEMENTS
	private float _barScale;
	private float _startScale;
	/// <summary>
	/// Last XP amount written to the XP text; update compares against it to find how much XP the
	/// bar gained since the last frame.
	/// </summary>
	private float _prevBarValue;
	/// <summary>
	/// XP still shown on the star; it drops by each gain the bar shows, so the "+N XP" label counts
	/// down while the bar fills.
	/// </summary>
	private float _starValue;
	private Element _upgradeBarContainer;
	private Element _upgradeXp;
	private ButtonBase _btnCraft;
	private ButtonBase _btnFight;
	private ButtonBase _homeBtn;
	private TextElement _tierExpText;
	private TextElement _starExpText;
	private Element _numExpEarned;
	private TextLocalized _tierText;
	private List<Element> _weaponTiers;
	private int _dongSfxCounter;
	private ParticleSystem[] _victoryParticles2;

	// BUTTONS
	
	// PROPERTIES
	private int _prevPower = 0;
	private int _prevFinesse = 0;
	private int _prevReach = 0;
	private int _prevAllure = 0;
	private bool _isMusicPlaying = false;

	// TEMP

	// OTHER 
	private bool _swipeStarted = false;

	/// <summary>
	/// True after a tier-up; until _flagWrapped turns true, the XP text uses the previous tier's
	/// maximum.
	/// </summary>
	private bool _flagMovedUpATier = false;
	private bool _flagWrapped = false;
	

	//===============================================================================
	//===============================================================================
	public ScreenCraftingResult(SCREEN pId, Transform pParent) : base(pId, pParent) { }
	
	public override void dispose() {
		_tray = null;
		_bottomFrame = null;
		
		_currentWeapon = null;
		_dispWepStats = null;
		
		_upgradeXp = null;
		
		_btnCraft = null;
		_btnFight = null;
		_homeBtn = null;
		
		_tierExpText = null;
		_upgradeBarContainer = null;
		_numExpEarned = null;
		_tierText = null;

		// Guarded because dispose can run without _buildScreen having built the tier list.
		if (_weaponTiers != null)
        {
			_weaponTiers.Clear();
			_weaponTiers = null;
        }

		_victoryParticles2 = null;

		base.dispose();
	}

	protected override void _buildScreen()
    {
		ConstantsEvent.fadeScreenIn();

		// Each visit to this screen counts one death and one play.
		WMCloud.instance.modifyInt(CLOUD.INT_DEATHS, 1);
		WMCloud.instance.modifyInt(CLOUD.INT_PLAYS, 1);

		_closing = false;
		// Time.time never exceeds float.MaxValue plus a positive interval, so the stat count-up in
		// update waits until _doUpgradeAnimation sets a real start time.
		_lastStatsNumberUpdateTime = float.MaxValue;
		_screenAutoCloseTime = Time.time + AUTO_CLOSE_SCREEN_TIME;
		// Any start value of at least XP_PER_DONG_SFX makes the first XP step play its sound
		// straight away.
		_dongSfxCounter = 1337;

		// Stats are read before the upgrade below changes them; the gains shown later are the
		// differences from these values.
		_prevPower = SaveData.savedGame.currWeapon.getPower();
		_prevFinesse = SaveData.savedGame.currWeapon.getFinesse();
		_prevReach = SaveData.savedGame.currWeapon.getReach();
		_prevAllure = SaveData.savedGame.currWeapon.getAllure();

		_tray = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0)) as Element;
		_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_defeat_bg, "Element", 0, 0, 1000, 0, 0, 0, ConstantsApp.STAGE_WIDTH / 1024.0f * 1.2f));

		_upgradeBarContainer = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0)) as Element;

		_bottomFrame = _tray.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_bottom_1, "Element", 0, ConstantsApp.STAGE_CENTER_Y, -2)) as Element;

		_dispWepStats = _bottomFrame.addElement(new DisplayWeaponStats(_tween, -163, -112, -3, false)) as DisplayWeaponStats;
		_dispWepStats.changeValues(SaveData.savedGame.currWeapon);
        
		// Taken before the reward is applied, so the bar opens at the old fill: 30 of 120 XP gives
		// 25.
		_startScale = (float)SaveData.savedGame.currWeapon.getTierXP() / (float)SaveData.savedGame.currWeapon.getTierXPMax() * 100.0f;
		_barScale = _startScale;
        
		_prevBarValue = SaveData.savedGame.currWeapon.getTierXP();
		_tierExpText = _upgradeBarContainer.addElement(new TextElement(SaveData.savedGame.currWeapon.getTierXP() + " / " + SaveData.savedGame.currWeapon.getTierXPMax() + " XP", TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 20, 230, -25)) as TextElement;

		_tierText = _upgradeBarContainer.addElement(new TextLocalized("tier_" + SaveData.savedGame.currWeapon.getTierCurrent(), FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -358, 228, -35)) as TextLocalized;
		
		_weaponTiers = new List<Element>();
		_weaponTiers.Add(_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.level_tier_1, "Element", -358, 228, -25, 0, 0, 0, 0.85f)) as Element);
		_weaponTiers.Add(_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.level_tier_2, "Element", -358, 228, -25, 0, 0, 0, 0.85f)) as Element);
		_weaponTiers.Add(_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.level_tier_3, "Element", -358, 228, -25, 0, 0, 0, 0.85f)) as Element);
		_weaponTiers.Add(_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.level_tier_4, "Element", -358, 228, -25, 0, 0, 0, 0.85f)) as Element);
		// Only the coin of the current tier is visible; tiers are 1-based, so tier 2 shows index
		// 1.
		for(int i = 0; i < _weaponTiers.Count; i++)
        {
			if(i == SaveData.savedGame.currWeapon.getTierCurrent() - 1)
            {
				_weaponTiers[i].alpha = 1f;
            }
            else
            {
				_weaponTiers[i].alpha = 0f;
			}
        }

		int xpReward = Station.GetXpReward(-1, WEAPON_CLASS.NONE);
		// The weapon is upgraded only for a positive reward; from here on its getters return the
		// new values.
		if(xpReward > 0)
        {
			SaveData.savedGame.currWeapon.upgrade(xpReward);
		}

		AchievementManager.instance.checkPerfectionist();

		// bar under button
		_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_text_bar, "Element", 0, -215, -1));

		// banner
		_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_result_text_bg, "Element", 0, -275));

		_homeBtn = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 70, -ConstantsApp.STAGE_CENTER_Y + 70, -15, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
		_homeBtn.addElement(new Element(ASSET.NONE, SPRITE.button_icon_home, "Element", 0, 0, -1));
		_homeBtn.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onHomeClicked);
		
		// equip and fight
		_btnCraft = _tray.addElement(new ButtonBase(_tween, SPRITE.button_round_large_anvil, string.Empty, -ConstantsApp.STAGE_CENTER_X + 120, ConstantsApp.STAGE_CENTER_Y - 120, -65, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
		_btnCraft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onCraftClicked);
		_btnFight = _tray.addElement(new ButtonBase(_tween, SPRITE.button_round_large_sword, string.Empty, ConstantsApp.STAGE_CENTER_X - 120, ConstantsApp.STAGE_CENTER_Y - 120, -65, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3)) as ButtonBase;
		_btnFight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onFightClicked);

		ConstantsWeaponQuality.WEAPON_QUALITY nWeaponQual = (ConstantsWeaponQuality.WEAPON_QUALITY)WMCloud.instance.getInt(CLOUD.INT_WEAPON_QUALITY);

		SPRITE outcomeStarSprite = SPRITE.NONE;

		// GREAT, OKAY and BAD each pick a star sprite, a result text and a banner; any other value
		// shows the cancelled text and leaves no star.
		switch(nWeaponQual)
        {
			case ConstantsWeaponQuality.WEAPON_QUALITY.GREAT:
				outcomeStarSprite = SPRITE.transition_score_star_3;
				_tray.addElement(new TextLocalized("weapon_great", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -10, -270, -20));
				_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_text_result_4, "Element", 0, -185, -5));
				break;
			case ConstantsWeaponQuality.WEAPON_QUALITY.OKAY:
				outcomeStarSprite = SPRITE.transition_score_star_2;
				_tray.addElement(new TextLocalized("weapon_ok", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -10, -270, -20));
				_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_text_result_3, "Element", 0, -185, -5));
				break;
			case ConstantsWeaponQuality.WEAPON_QUALITY.BAD:
				outcomeStarSprite = SPRITE.transition_score_star_1;
				_tray.addElement(new TextLocalized("weapon_bad", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -10, -270, -20));
				_tray.addElement(new Element(ASSET.NONE, SPRITE.crafting_text_result_1, "Element", 0, -185, -5));
				break;
			default:
				_tray.addElement(new TextLocalized("upgrade_cancelled", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -270, -2));
				break;
		}

		// With a star, the XP sequence runs and the buttons stay hidden and disabled until
		// _tierXPBarAnimationDone or _doUpgradeAnimation re-enables them. Without one, no XP
		// animation starts, so the buttons work at once.
		if (outcomeStarSprite != SPRITE.NONE)
		{
				_numExpEarned = _tray.addElement(new Element(ASSET.NONE, outcomeStarSprite, "Element", 0, 315, -25, 0, 0, 0, 2, 0, 0, 0, "Default", 0)) as Element;
				// The star bounces in after ANIM_DELAY_TIME, then hangs for
				// TIER_MEGA_HANG_IN_MIDAIR_TIME before the bar starts filling.
				_tween.tween(_numExpEarned, TIER_MEGA_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", 1.0f }, { "alpha", 1.0f } }, true, EASE.EASE_BOUNCE_OUT, ANIM_DELAY_TIME).onComplete(() =>
			{
				_tween.timer(TIER_MEGA_HANG_IN_MIDAIR_TIME, 0).onComplete(_animateXPBar);
			});

				_starValue = xpReward;
				_starExpText = _numExpEarned.addElement(new TextElement("+" + _starValue + "XP", TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -5, 5)) as TextElement;
			
			_homeBtn.disable();
      _homeBtn.alpha = 0;
			_btnCraft.disable();
			_btnCraft.alpha = 0;
			_btnFight.disable();
			_btnFight.alpha = 0;
		} else {
			_homeBtn.enable();
			_btnCraft.enable();
			_btnFight.enable();
		}

		//Check informs us if we have upgraded to a new tier and changes the vars
		//We don't want to execute this check if the weapon has just spawned.
		_flagMovedUpATier = SaveData.savedGame.currWeapon.movedUpATier();
		// Without a tier-up the bar never wraps, so update uses the current tier's maximum from
		// the start.
		_flagWrapped = !_flagMovedUpATier;

		_upgradeXp = new Element(ASSET.masked_bar, SPRITE.NONE, "Element", -366, 225, -2, 0, 0, 0, 1, 0, 1.8f);
		_upgradeXp.root.GetComponentInChildren<SpriteRenderer>().sprite = WMCloud.instance.assets.getSprite(SPRITE.xp_bar_fill_sm);
		//We scale the xp_bar by 2.0 to make the sprite stretchy and not pixelated
		_upgradeXp.root.GetComponentInChildren<SpriteRenderer>().transform.localScale = new Vector3(2.0f, 1, 1);
		// The mask width is the fill percentage of 733 units: 25% gives about 183.
		_upgradeXp.spriteMask.size = new Vector2(_startScale / 100.0f * (693 + 40), 63);
		_upgradeBarContainer.addElement(_upgradeXp);
		_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.timer_bg, "Element", -411, 225, -1));
		if (_flagMovedUpATier)
        {
			_tierExpText.setText(Mathf.Round((_barScale / 100.0f) * SaveData.savedGame.currWeapon.getTierXPMax()) + " / " + SaveData.savedGame.currWeapon.getTierXPMax() + " XP");
		}
		_upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.timer_frame, "Element", -411, 225, -5));
		
		_textNums = new TextElement[4];
		_textNums[0] = _bottomFrame.addElement(new TextElement(string.Empty, TextAnchor.MiddleRight, 0, 0, 0, FONT.Avenir_White, string.Empty, 200, -186, -150 + 10)) as TextElement;
		_textNums[1] = _bottomFrame.addElement(new TextElement(string.Empty, TextAnchor.MiddleRight, 0, 0, 0, FONT.Avenir_White, string.Empty, 200, -134, -150 + 10)) as TextElement;
		_textNums[2] = _bottomFrame.addElement(new TextElement(string.Empty, TextAnchor.MiddleRight, 0, 0, 0, FONT.Avenir_White, string.Empty, 200, -82, -150 + 10)) as TextElement;
		_textNums[3] = _bottomFrame.addElement(new TextElement(string.Empty, TextAnchor.MiddleRight, 0, 0, 0, FONT.Avenir_White, string.Empty, 200, -30, -150 + 10)) as TextElement;
		
		_textCurs = new int[4] { 0, 0, 0, 0 };
		// Each destination is the stat gain from the upgrade; it is 0 when no reward was applied.
		_textDests = new int[4] { SaveData.savedGame.currWeapon.getPower() - _prevPower, SaveData.savedGame.currWeapon.getFinesse() - _prevFinesse,
			SaveData.savedGame.currWeapon.getReach() - _prevReach, SaveData.savedGame.currWeapon.getAllure() - _prevAllure };

		// The count-up interval is the smallest of ANIM_TIME / 2 and ANIM_TIME divided by each
		// gain, so the largest gain finishes within ANIM_TIME. A gain of 8 gives 2 / 8 = 0.25 s. A
		// gain of 0 divides a float by zero, gives infinity and never wins.
		_statsNumberUpdateTime = ANIM_TIME / 2;
		for (int i = 0; i < 4; i++) {
			if (ANIM_TIME / (_textDests[i] - _textCurs[i]) < _statsNumberUpdateTime) {
				_statsNumberUpdateTime = ANIM_TIME / (_textDests[i] - _textCurs[i]);
			}
		}

		// Holds the weapon model; drags on the screen spin it through _onEventInput.
		_currentWeapon = (_tray.addElement(new BobbingWeapon(_getWeaponAsset(), SPRITE.NONE, string.Empty, 0, -60, -200, 276, 84, 0)) as BobbingWeapon);

		(_currentWeapon.rootTransform.GetChild(0).GetComponentInChildren<Renderer>()).material.mainTexture = Resources.Load("Textures/Weapons/" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name) + "_tier_" + SaveData.savedGame.currWeapon.getTierCurrent(), typeof(Texture)) as Texture;

		_tray.addElement(new Element(ASSET.Armory_weapon_shine_high, SPRITE.NONE, "Element", 0, -60, -5, 0, 0, 0, 1, 1, 1));
		// After a tier-up the model starts with the previous tier's texture, so _levelUpTier can
		// switch it to the new one.
		if (_flagMovedUpATier)
        {
			_setCurrentWeaponTextureBasedOnPreviousLevel();
			_tray.addElement(new TextLocalized("new", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 35, -3));
		}
		_tray.addElement(new TextLocalized(_getWeaponName(), FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 95, -2));


		// The stats frame starts at y 700 and slides to STAGE_CENTER_Y after the XP bar fades.
		_bottomFrame.pos.y = 700;
		
		// All three buttons join cursor navigation before the cursor index is set.
		_addCursorButton(_homeBtn, true, -130);
		_addCursorButton(_btnCraft, true, -130);
		_addCursorButton(_btnFight, true, -130);

		_initializeCursorIndex();

		_swipeStarted = false;

		SaveData.savedGame.currWeapon.unlocked = true;

		// Saves once, after the reward, the stat changes and the unlock are all applied.
		SaveData.Save();
		WMCloud.instance.sound.stopMusic();
		// The sting depends only on whether XP was awarded, not on the quality branch.
		if (xpReward > 0)
		{
			WMCloud.instance.sound.playClip(SOUND.maa_music_crafting_sting_win, 0.4f, true);
		}
		else
		{
			WMCloud.instance.sound.playClip(SOUND.maa_music_crafting_sting_lose, 0.4f, true);
		}
	}

	/// <summary>
	/// Drives _barScale from _startScale to the weapon's new fill percentage, barT, by tweening
	/// this screen with the key "barScale". update turns each step into the bar width and XP text.
	/// A full bar or a tier-up takes the wrap path; any other result fills straight to barT in one
	/// second.
	/// </summary>
	void _animateXPBar()
    {
		float barT = ((float)SaveData.savedGame.currWeapon.getTierXP() / (float)SaveData.savedGame.currWeapon.getTierXPMax() * 100.0f);
		_bounceTierCoin();
		_barScale = _startScale;

		float timeUntilBarMax = 1.0f;
		// Wrap path: the old tier fills to 100 over the part of XP_ANIM_TIME left after the time
		// the new tier's fill needs. A new fill of 40% gives timeUntilBarMax = 0.6 s, so the old
		// tier fills in 0.9 s.
		if (barT >= 100 || _flagMovedUpATier)
        {
			timeUntilBarMax = (barT / 100.0f) * XP_ANIM_TIME;
			Debug.Log(timeUntilBarMax);
			// When the first fill ends, below tier 4 the bar resets to 0 and switches to the new
			// tier's maximum. At tier 4 the wrap-up waits 2.6 s. Either way _levelUpTier runs.
			_tween.tween(this, XP_ANIM_TIME - timeUntilBarMax, new Dictionary<string, float>() { { "barScale", 100.0f } }, true, EASE.LINEAR).onComplete(() =>
			{
				//Moved up a tier!
				if (SaveData.savedGame.currWeapon.getTierCurrent() < 4)
				{
					_barScale = 0;
					// With -1 the new tier's first displayed value of 0 still counts as a gain in
					// update.
					_prevBarValue = -1;
					_flagWrapped = true;
				}
				else
				{
					_tween.timer(2.6f, 0).onComplete(_tierXPBarAnimationDone);
				}
				_levelUpTier();
			});

			// Below tier 4 the second fill, from 0 to barT, is queued now with a 1.2 s delay. It
			// then waits XP_ANIM_WAIT_UNTIL_FADEOUT_TIME and calls _tierXPBarAnimationDone.
			if (SaveData.savedGame.currWeapon.getTierCurrent() < 4)
			{
				// Restarts the small coin bounce after the first fill and the big tier-up bounce
				// have played.
				_tween.timer(XP_ANIM_TIME - timeUntilBarMax + TIER_MEGA_BOUNCE_UP_TIME + TIER_MEGA_BOUNCE_DOWN_TIME + TIER_MEGA_HANG_IN_MIDAIR_TIME).onComplete(_bounceTierCoin);
				_tween.tween(this, timeUntilBarMax, new Dictionary<string, float>() { { "barScale", barT } }, false, EASE.LINEAR, 1.2f).onComplete(() =>
				{
					_tween.timer(XP_ANIM_WAIT_UNTIL_FADEOUT_TIME, 0).onComplete(_tierXPBarAnimationDone);
					_stopBounceTierCoin();
				});
			}
		} else {
			_tween.tween(this, timeUntilBarMax, new Dictionary<string, float>() { { "barScale", barT } }, true, EASE.LINEAR).onComplete(() =>
			{
				_tween.timer(XP_ANIM_WAIT_UNTIL_FADEOUT_TIME, 0).onComplete(_tierXPBarAnimationDone);
				_stopBounceTierCoin();
			});
		}
		// Puts the mask at the start width at once; update keeps it in step with _barScale on
		// later frames.
		_upgradeXp.spriteMask.size = new Vector2(_barScale / 100.0f * (693 + 40), 63);
	}
    
    /// <summary>
    /// Tween target for the XP bar fill; _animateXPBar names it by the key "barScale".
    /// </summary>
    public float barScale
    {
        get
        {
            return _barScale;
        }
        set
        {
			_barScale = value;
		}
    }

	public override void update(float dt) {
		base.update(dt);
		// The stat count-up steps at most once per _statsNumberUpdateTime. Each step moves every
		// counter one unit toward its gain, or by the remaining difference when that is 1 or less.
		// A gain of 3 shows +1, +2, +3, each with a bounce and a ding whose pitch rises 0.025 per
		// unit.
		if (Time.time > _lastStatsNumberUpdateTime + _statsNumberUpdateTime) {
			for (int i = 0; i < 4; i++) {
				int dif = 0;
				if (_textDests[i] != _textCurs[i]) {
					if (_textDests[i] > _textCurs[i] + 1)
					{
						dif = 1;
					}
					else
					{
						dif = (_textDests[i] - _textCurs[i]);
					}
				}
				if (dif != 0)
                {
					_textCurs[i] += dif;
					_textNums[i].setText("+" + _textCurs[i]);

					//Do the tween
					WMTweenUtils.easeBounceIn(_textNums[i], _tween, false);
					WMCloud.instance.sound.playClip(SOUND.metal_ding4, TIER_MEGA_HANG_IN_MIDAIR_TIME, false, false, false, 1.0f + 0.025f * _textCurs[i]);
				}
			}
			_lastStatsNumberUpdateTime = Time.time;
		}

		// Both branches turn the fill into displayed XP and move the same amount from the star to
		// the bar. After a wrap, or without a tier-up, they use the current tier's maximum; before
		// a wrap they use the previous tier's maximum.
		if (_flagWrapped)
        {
			// Example: _barScale 50 with a maximum of 120 shows 60 / 120 XP.
			float displayableTierCurrentXP = Mathf.Round((_barScale / 100.0f) * SaveData.savedGame.currWeapon.getTierXPMax());
			_tierExpText.setText(displayableTierCurrentXP + " / " + SaveData.savedGame.currWeapon.getTierXPMax() + " XP");

			if(_prevBarValue < displayableTierCurrentXP)
            {
				// A rise of 5 displayed XP takes 5 off the star; the label is rewritten only while
				// the rest stays positive.
				_starValue -= displayableTierCurrentXP - _prevBarValue;

				if(_starValue > 0)
                {
					_starExpText.setText("+" + _starValue + "XP");
				}

				_prevBarValue = displayableTierCurrentXP;
				_dongSfxCounter++;

				if (_dongSfxCounter >= XP_PER_DONG_SFX)
				{
					// Pitch is 1.5 minus 0.005 per XP left on the star, so it rises as the star
					// counts down.
					WMCloud.instance.sound.playClip(SOUND.metal_dong4, TIER_MINI_BOUNCE_DOWN_TIME, false, false, false, 1.5f - 0.005f * _starValue);
					_dongSfxCounter = 0;
				}

				// The star label fades once at most 2 XP remain.
				if(_starValue <= 2)
                {
					_tween.tween(_starExpText, 0.15f, new Dictionary<string, float>() { { "alpha", 0.0f } }, true, EASE.EASE);
				}
			}
		}
        else
        {
			float displayableTierCurrentXP = Mathf.Round((_barScale / 100.0f) * SaveData.savedGame.currWeapon.getPrevTierXPMax());
			_tierExpText.setText(displayableTierCurrentXP + " / " + SaveData.savedGame.currWeapon.getPrevTierXPMax() + " XP");

			if (_prevBarValue < displayableTierCurrentXP)
			{
				_starValue -= displayableTierCurrentXP - _prevBarValue;

				if (_starValue > 0)
				{
					_starExpText.setText("+" + _starValue + "XP");
				}

				_prevBarValue = displayableTierCurrentXP;
				_dongSfxCounter++;

				if (_dongSfxCounter >= XP_PER_DONG_SFX)
				{
					WMCloud.instance.sound.playClip(SOUND.metal_dong4, TIER_MINI_BOUNCE_DOWN_TIME, false, false, false, 1.5f - 0.005f * _starValue);
					_dongSfxCounter = 0;
				}

				if (_starValue <= 2)
				{
					_tween.tween(_starExpText, 0.15f, new Dictionary<string, float>() { { "alpha", 0.0f } }, true, EASE.EASE);
				}
			}
		}

		// Uses a height of 45 here, while _buildScreen and _animateXPBar use 63.
		if (_upgradeXp != null) {
			_upgradeXp.spriteMask.size = new Vector2(_barScale / 100.0f * (693 + 40), 45);
		}
	}

	/// <summary>
	/// Called once the XP bar settles. It fades out the bar and star. After a tier-up it hands over
	/// to _doUpgradeAnimation, which slides the stats frame in and runs the stat count-up.
	/// Otherwise the frame slides in and the buttons come back.
	/// </summary>
	void _tierXPBarAnimationDone()
    {
		if (_flagMovedUpATier)
		{
			//Fade out from current position
			_tween.tween(_upgradeBarContainer, 0.35f, new Dictionary<string, float>() { { "alpha", 0 } }, true);
			_tween.tween(_numExpEarned, 0.35f, new Dictionary<string, float>() { { "alpha", 0 } }, false).onComplete(() =>
			{
				_barScale = 0;
			});

			//Animate upgraded weapon and stats.  
			_doUpgradeAnimation();

		}
        else
        {
			//Pack up XP bar
			_tween.tween(_upgradeBarContainer, 0.35f, new Dictionary<string, float>() { { "alpha", 0 } }, true);
			_tween.tween(_numExpEarned, 0.35f, new Dictionary<string, float>() { { "alpha", 0 } }, false);
			//Move stat frame up

			_tween.tween(_bottomFrame.pos, 0.5f, new Dictionary<string, float>() { { "y", ConstantsApp.STAGE_CENTER_Y } }, true, EASE.LINEAR, 0.35f).onComplete(() =>
			{
				_barScale = 0;
				_homeBtn.enable();
				_btnCraft.enable();
				_btnFight.enable();
			});
		}
  }

	/// <summary>
	/// Slides the stats frame in after the 0.35 s fade. It then starts the count-up in update after
	/// ANIM_DELAY_TIME, re-enables the buttons, and passes old, new and maximum values for each
	/// stat to the stats display.
	/// </summary>
	void _doUpgradeAnimation()
    {
		_tween.tween(_bottomFrame.pos, 0.5f, new Dictionary<string, float>() { { "y", ConstantsApp.STAGE_CENTER_Y } }, true, EASE.LINEAR, 0.35f).onComplete(() =>
		{
			_lastStatsNumberUpdateTime = Time.time + ANIM_DELAY_TIME;
			_homeBtn.enable();
			_btnCraft.enable();
			_btnFight.enable();
			_dispWepStats.upgradeValues(
				_prevPower, SaveData.savedGame.currWeapon.getPower(), SaveData.savedGame.currWeapon.getPowerMax(),
				_prevFinesse, SaveData.savedGame.currWeapon.getFinesse(), SaveData.savedGame.currWeapon.getFinesseMax(),
				_prevReach, SaveData.savedGame.currWeapon.getReach(), SaveData.savedGame.currWeapon.getReachMax(),
				_prevAllure, SaveData.savedGame.currWeapon.getAllure(), SaveData.savedGame.currWeapon.getAllureMax()
				);
		});
	}

	/// <summary>
	/// Loads the texture path with the tier one below the current one, clamped at 0.
	/// </summary>
	void _setCurrentWeaponTextureBasedOnPreviousLevel()
    {
		int prevTier = SaveData.savedGame.currWeapon.getTierCurrent() - 1;
		if (prevTier < 0)
			prevTier = 0;
		(_currentWeapon.rootTransform.GetChild(0).GetComponent<Renderer>()).material.mainTexture = Resources.Load("Textures/Weapons/" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name) + "_tier_" + prevTier, typeof(Texture)) as Texture;
	}

	void _DissolveInWeaponSkin(int tPrevTier, float pTime = 0.0f)
    {
		if(pTime <= 0.0f)
        {
			_upgradeWeaponSkin();
        }
        else
        {

        }
    }

	/// <summary>
	/// Switches the model to the current tier's texture. After a tier-up it also plays the upgrade
	/// particles and bounce, and then lets Database apply its tier texture to the model.
	/// </summary>
	void _setCurrentWeaponTextureBasedOnUpgradeLevel()
    {
		(_currentWeapon.rootTransform.GetChild(0).GetComponent<Renderer>()).material.mainTexture = Resources.Load("Textures/Weapons/" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name) + "_tier_" + SaveData.savedGame.currWeapon.getTierCurrent(), typeof(Texture)) as Texture;
		if (_flagMovedUpATier)
			_upgradeWeaponSkin();

		Database.instance.setWeaponTextureByTier(_currentWeapon);
	}
    
	/// <summary>
	/// Starts every particle system of the upgrade effect and bounces the weapon to scale 1.5. It
	/// settles to 1.25 after a short hang, then stops emission and clears the particles.
	/// </summary>
	void _upgradeWeaponSkin()
    {
		_victoryParticles2 = _tray.addElement(new Element(ASSET.Weapon_upgrade, SPRITE.NONE, "Element", 0, -60, 300, 0, 0, 0, 1, 1, 1)).root.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem psys in _victoryParticles2)
		{
			psys.enableEmission = true;
			psys.Play();
		}

		//Do the bounce
		_tween.tween(_currentWeapon, TIER_MEGA_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", XP_ANIM_TIME } }, true, EASE.EASE_OUT);
		_tween.tween(_currentWeapon, TIER_MEGA_BOUNCE_DOWN_TIME, new Dictionary<string, float>() { { "scale", 1.25f} }, false, EASE.EASE_BOUNCE_OUT, TIER_MEGA_HANG_IN_MIDAIR_TIME).onComplete(
			() =>
			{
				foreach (ParticleSystem psys in _victoryParticles2)
				{
					psys.enableEmission = false;
					psys.Clear();
				}

			});
	}

	private ASSET _getWeaponAsset() {
		return Database.instance.getWeaponAsset(SaveData.savedGame.currWeapon.name, true);
	}

	private string _getWeaponName() {
		return "name_" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name);
	}
	
	private void _onCraftClicked(WMEvent pEvent) {
		// Clicks count only while this screen is on top and open. _closing makes the first click
		// the only one to clear the screenshot and dispatch a flow event; the handlers differ only
		// in the flow they open.
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		if (!_closing) {
			_closing = true;
			WMCloud.instance.screenshot = null;
			ConstantsApp.dispatchFlowEvent(FLOW.ARMORY_OPEN);
			// Sets the rate-us flag only for saves where canSeeDaily is true.
			if(SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
		}
	}

	private void _onFightClicked(WMEvent pEvent) {
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		if (!_closing) {
			_closing = true;
			WMCloud.instance.screenshot = null;
			ConstantsApp.dispatchFlowEvent(FLOW.OVERWORLD_OPEN);
			if (SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
		}
	}

	private void _onHomeClicked(WMEvent pEvent) {
		if (!_isOnTop || _state != SCREEN_STATE.OPEN) return;
		if (!_closing) {
			_closing = true;
			WMCloud.instance.screenshot = null;
			ConstantsApp.dispatchFlowEvent(FLOW.MAIN_MENU_OPEN);
			if (SaveData.savedGame.canSeeDaily) WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, true);
		}
	}

	protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer) {
		// All input is ignored while a video or code screen is open.
		if (WMCloud.instance.getBool(CLOUD.BOOL_VIDEO_OPEN)) return;
		if (WMCloud.instance.getBool(CLOUD.BOOL_CODE_SCREEN_OPEN)) return;

		// Vertical drags spin the weapon only when they start in the middle region: y from 0.35 to
		// 1.5 and x from 0.5 to 1.5 of the stage center. The spin is twice the pointer's vertical
		// movement.
		if(pPointer.originPos.y > ConstantsApp.STAGE_CENTER_Y * 0.35f && pPointer.originPos.y < ConstantsApp.STAGE_CENTER_Y * 1.5f) {
			if (pPointer.originPos.x > ConstantsApp.STAGE_CENTER_X * 0.5f && pPointer.originPos.x < ConstantsApp.STAGE_CENTER_X * 1.5f) {
				if (_swipeStarted) {
					_currentWeapon.spin += (2 * pPointer.deltaPos.y);
				}
			}
		}
		// Mouse down starts a swipe and mouse up ends it; the down event itself does not spin,
		// because the spin check above runs first.
		switch(pInput) {
			case INPUT_TYPE.MOUSE:
				switch(pPhase) {
					case INPUT_PHASE.DOWN:
						_swipeStarted = true;
					break;
					case INPUT_PHASE.UP:
						_swipeStarted = false;
					break;
				}
			break;
		}

		base._onEventInput(pInput, pPhase, pPointer);
	}

	/// <summary>
	/// Bounces the visible tier coin and the tier text up to 1.2 and back. The text bounce's
	/// completion calls this method again, so the loop runs until _stopBounceTierCoin stops the
	/// tweens.
	/// </summary>
	void _bounceTierCoin()
    {
		foreach(Element tTierCoin in _weaponTiers)
        {
			if(tTierCoin.alpha > 0)
            {
				_tween.tween(tTierCoin, TIER_MINI_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", 1.2f } }, true, EASE.EASE_OUT);
				_tween.tween(tTierCoin, TIER_MINI_BOUNCE_DOWN_TIME, new Dictionary<string, float>() { { "scale", 1.0f } }, false, EASE.EASE_BOUNCE_OUT);
			}
		}

		// The text's scale is read when the tween is set up, and the text returns to that value.
		_tween.tween(_tierText, TIER_MINI_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", _tierText.scale * 1.2f } }, true, EASE.EASE_OUT);
		_tween.tween(_tierText, TIER_MINI_BOUNCE_DOWN_TIME, new Dictionary<string, float>() { { "scale", _tierText.scale } }, false, EASE.EASE_BOUNCE_OUT).onComplete(_bounceTierCoin);
	}

	void _stopBounceTierCoin()
    {
		for (int i = 0; i < _weaponTiers.Count; i++)
		{
			_tween.stop(_weaponTiers[i]);
		}
		_tween.stop(_tierText);

	}

	/// <summary>
	/// Stops the small bounce and shows the coin and "tier_N" text of the weapon's current tier. It
	/// plays a 2.5× bounce and a sting, which at tier 4 also fades the star label, then swaps in
	/// the new tier's texture.
	/// </summary>
	void _levelUpTier()
    {
		_stopBounceTierCoin();
		for (int i = 0; i < _weaponTiers.Count; i++)
		{
			if (i == SaveData.savedGame.currWeapon.getTierCurrent() - 1)
			{
				_weaponTiers[i].alpha = 1f;
			}
			else
			{
				_weaponTiers[i].alpha = 0f;
			}
		}

		_tierText.setText("tier_" + SaveData.savedGame.currWeapon.getTierCurrent());

		foreach (Element tTierCoin in _weaponTiers)
		{
			if (tTierCoin.alpha > 0)
			{
				_tween.tween(tTierCoin, TIER_MEGA_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", 2.5f } }, true, EASE.EASE_OUT);
				_tween.tween(tTierCoin, TIER_MEGA_BOUNCE_DOWN_TIME, new Dictionary<string, float>() { { "scale", 1.0f } }, false, EASE.EASE_BOUNCE_OUT, TIER_MEGA_HANG_IN_MIDAIR_TIME);
			}
		}

		_tween.tween(_tierText, TIER_MEGA_BOUNCE_UP_TIME, new Dictionary<string, float>() { { "scale", _tierText.scale * 2.5f } }, true, EASE.EASE_OUT);
		_tween.tween(_tierText, TIER_MEGA_BOUNCE_DOWN_TIME, new Dictionary<string, float>() { { "scale", _tierText.scale } }, false, EASE.EASE_BOUNCE_OUT, TIER_MEGA_HANG_IN_MIDAIR_TIME);

		if(SaveData.savedGame.currWeapon.getTierCurrent() == 4)
        {
			WMCloud.instance.sound.playClip(SOUND.SEE_18_41_Death_Planet_Muhrbeck_669044, 0.65f);
			_tween.tween(_starExpText, 0.15f, new Dictionary<string, float>() { { "alpha", 0.0f } }, false, EASE.EASE);
		}
        else
        {
			WMCloud.instance.sound.playClip(SOUND.SEE_18_42_Reaction_Twist_Muhrbeck_669045_slamonly, 0.65f);
		}

		_setCurrentWeaponTextureBasedOnUpgradeLevel();
	}
}
