/*
 * Runs the overworld menu: a map of five world buttons that, once one is picked, turns into a
 * level-select view for that world. _buildScreen builds the world buttons, the equipped-weapon
 * panel and the fight and craft buttons. A world click, or _skipToDayScreen when coming back from
 * the armory, moves the chosen button to the centre and then calls _openLevelSelectScreen. That
 * method builds five level banners, requirement badges and the score and info trays.
 * _onBackClicked reverses all of this, and _goBackToWorldSelectScreen clears the selection once
 * the return animation ends. The methods share state through WMCloud's INT_WORLD (1-based world)
 * and INT_LEVEL (1-based level, or -1 for none), through _selectedWorld and _displayLevelStars,
 * which mark which view is open, and through _flagFightDisabled, which decides what the fight
 * button does.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ScreenOverworld : ScreenBase
{
    /// <summary>
    /// The weapon panel rests at STAGE_CENTER_X plus this offset while no world is open, and slides
    /// to STAGE_CENTER_X minus it once the level view is shown.
    /// </summary>
    private static float _WEAPON_DISPLAY_OFFSET   = 120.0f;
    /// <summary>
    /// World buttons sit at plus or minus this x, alternating by world number. This field is static
    /// and _buildScreen overwrites it with 190 on cramped screens, so that value then holds for the
    /// rest of the process. _onBackClicked also reads it when it puts the buttons back.
    /// </summary>
    private static float _WORLD_BUTTON_POS_X      = 210.0f;
    /// <summary>
    /// Passed as the first coordinate to each of the three requirement displays inside the weapon
    /// panel.
    /// </summary>
    private static float _WEAPON_REQUIREMENT_POS_Y = 130.0f;
    /// <summary>
    /// The five progress icons on each world button share this y. Their x starts at
    /// _WORLD_SELECT_LEVEL_DATA_START_X and steps by _WORDL_SELECT_LEVEL_DATA_SPACING, giving -130,
    /// -65, 0, 65 and 130.
    /// </summary>
    private static float _WORLD_SELECT_LEVEL_DATA_Y = 70.0f;
    private static float _WORLD_SELECT_LEVEL_DATA_START_X = -130.0f;
    private static float _WORDL_SELECT_LEVEL_DATA_SPACING = 65.0f;
    /// <summary>
    /// These four values place the requirement badges on a level banner. With one badge it goes at
    /// (-5, 210). With two they go at (-35, 210) and (25, 210). With three, the first moves up to
    /// (-5, 260) above the other two. The nudge computed in _openLevelSelectScreen is added to
    /// every y.
    /// </summary>
    private static float _BANNER_WEAPON_REQUIREMENT_POS_Y      = 210.0f;
    private static float _BANNER_WEAPON_REQUIREMENT_POS_X      = -5.0f;
    private static float _BANNER_WEAPON_REQUIREMENT_SPACING_X  = 30.0f;
    private static float _BANNER_WEAPON_REQUIREMENT_SPACING_Y  = 50.0f;
    /// <summary>
    /// The y offset for the locked banner sprite and for the unlocked-requirement frame on a level
    /// banner.
    /// </summary>
    private static float _BANNER_OFFSET_Y         = 140.5f;
    /// <summary>
    /// Used both as the number of worlds and as the number of levels per world in the progress-icon
    /// loop of _buildScreen.
    /// </summary>
    private static int   _NUM_WORLDS              = 5;
    /// <summary>
    /// Left and right column x positions for the text and icons in the score and info trays.
    /// </summary>
    private static float LEFT_X                   = -190.0f;
    private static float RIGHT_X                  = 190.0f;

	/// <summary>
	/// The root container for the map. World buttons, level banners, the weapon panel and the
	/// controls are all added to it.
	/// </summary>
	private Element     _tray                     = null;
    private ButtonBase  _btnBack                  = null;
    private ButtonBase  _btnHome                  = null;
    private ButtonBase  _btnCraft                 = null;
    private ButtonBase  _btnFight                 = null;
    private Element     _btnFightLock             = null;
    private ButtonBase  _btnInfo                  = null;
    private Element     _levelSelectAssets        = null;
    private Element     _levelSelectText          = null;
    /// <summary>
    /// The level banner highlight that is currently blinking. The blink callbacks stop when this is
    /// null.
    /// </summary>
    private Element     _animatingOverlay         = null;
    private Element     _weaponDisplay            = null;
    private Element     _controls                 = null;
    private BobbingWeapon  _weapon                = null;
    private DisplayOverworldReqWeaponType  _reqWeaponType   = null;
    private DisplayOverworldReqWeaponTier  _reqWeaponTier   = null;
    private DisplayOverworldReqWeaponClass _reqWeaponClass  = null;
    private bool        _isInfoOpen               = false;
    private Element     _scoreTray                = null;
    private Element     _infoTray                 = null;
    private TextElement _bestTime                 = null;
    private TextElement _bestKills                = null;
    private TextElement _bestHeads                = null;
    private TextElement _bestCombo                = null;
    private TextElement _bestScore                = null;
    private TextElement _perfectScore             = null;
    private Element     _scoreStar                = null;
    private Element     _iconComplete             = null;
    private Element     _iconCompleteUnlocked     = null;
    private Element     _iconPerfect              = null;
    private Element     _iconPerfectUnlocked      = null;
    /// <summary>
    /// Non-null from the moment a world is chosen until the return animation after Back has
    /// finished. While it is set, _onWorldClicked ignores clicks.
    /// </summary>
    private ButtonBase  _selectedWorld            = null;
    /// <summary>
    /// World buttons in world order, so list index = world number - 1.
    /// </summary>
    private List<ButtonBase>  _worldBtns          = null;
    /// <summary>
    /// Level banners in level order, rebuilt each time the level view opens and emptied by Back.
    /// </summary>
    private List<ButtonBase>  _levelBtns          = null;
    /// <summary>
    /// One highlight per level banner, in level order, so index = level - 1 matches INT_LEVEL - 1.
    /// </summary>
    private List<Element>     _buttonOverlays     = null;
    private List<Element>     _goldStars          = null;
    /// <summary>
    /// Created inside the delayed part of _openLevelSelectScreen. Being non-null marks the level
    /// view as fully built, and both _onBackClicked and _onCraftClicked check it.
    /// </summary>
    private DisplayLevelStars _displayLevelStars  = null;
    /// <summary>
    /// The selected world button's map position, saved before it moves to the centre so Back can
    /// tween it home.
    /// </summary>
    private float              _selectedInitX     = 0.0f;
    private float              _selectedInitY     = 0.0f;
    /// <summary>
    /// When true, a fight click opens the level-requirements popup instead of starting a fight.
    /// </summary>
    private bool               _flagFightDisabled = false;

    /// <summary>
    /// Nothing is built here; the elements are created later in _buildScreen.
    /// </summary>
    public ScreenOverworld(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
    }

    /// <summary>
    /// Only drops references and empties the lists. The elements themselves are not marked for
    /// deletion here. base.dispose runs last, after every field is cleared.
    /// </summary>
    public override void dispose()
    {
	    _tray                 = null;
        _btnBack              = null;
        _btnHome              = null;
        _btnCraft             = null;
        _btnFight             = null;
        _btnFightLock         = null;
        _btnInfo              = null;
        _levelSelectAssets    = null;
        _levelSelectText      = null;
        _animatingOverlay     = null;
        _weaponDisplay        = null;
        _controls             = null;
        _weapon               = null;
        _reqWeaponType        = null;
        _reqWeaponTier        = null;
        _reqWeaponClass       = null;
        _scoreTray            = null;
        _infoTray             = null;
        _displayLevelStars    = null;
        _bestCombo            = null;
        _bestTime             = null;
        _bestKills            = null;
        _bestHeads            = null;
        _bestScore            = null;
        _perfectScore         = null;
        _scoreStar            = null;
        _iconComplete         = null;
        _iconCompleteUnlocked = null;
        _iconPerfect          = null;
        _iconPerfectUnlocked  = null;
        _selectedWorld        = null;
        if (_worldBtns != null)
        {
            _worldBtns.Clear();
            _worldBtns = null;
        }
        if (_levelBtns != null)
        {
            _levelBtns.Clear();
            _levelBtns = null;
        }
        if (_buttonOverlays != null)
        {
            _buttonOverlays.Clear();
            _buttonOverlays = null;
        }

        if (_goldStars != null)
        {
            _goldStars.Clear();
            _goldStars = null;
        }

        base.dispose();
    }

/// <summary>
/// Builds the world map. It resets the level choice and, on first use, defaults to world 1. It
/// creates the world buttons with their progress icons, the craft button, the weapon panel with its
/// three requirement badges and the locked fight button. Depending on cloud flags, it may then jump
/// straight into the level view or open the rate-us flow.
/// </summary>
protected override void _buildScreen()
{
    ElementManager man = _elementManager;
    // INT_LEVEL -1 means no level is selected. _openLevelSelectScreen may later restore the
    // world's last selected level.
    WMCloud.instance.setInt(CLOUD.INT_LEVEL, -1);
    // A world value of 0 means no world was ever chosen, so both world and level fall back to 1.
    if (WMCloud.instance.getInt(CLOUD.INT_WORLD) == 0)
    {
        WMCloud.instance.setInt(CLOUD.INT_WORLD, 1);
        WMCloud.instance.setInt(CLOUD.INT_LEVEL, 1);
    }
    _isInfoOpen = false;

    _tray = man.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0));
    // The background is scaled to the stage width relative to 1024, times 1.2. For example, a
    // 1024-wide stage gives 1.2.
    _tray.addElement(new Element(ASSET.NONE, SPRITE.level_select_bg, "Element", 0, 0, 0f, 0f, 0f, 0, (ConstantsApp.STAGE_WIDTH/1024.0f)*1.2f));
    // Home sits 70 units in from the stage's negative x and y edges.
    _btnHome = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 70f, -ConstantsApp.STAGE_CENTER_Y + 70f, -15f));
    _btnHome.addElement(new Element(ASSET.NONE, SPRITE.button_icon_home, "Element", 0f, 0f, -1f));
    _btnHome.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onHomeClicked);

    // Back is created 150 units beyond its visible y of -STAGE_CENTER_Y + 70, and it starts
    // disabled and transparent. Choosing a world tweens it to that visible y and enables it.
    _btnBack = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X + 185f, -ConstantsApp.STAGE_CENTER_Y + 70f - 150f, -15f));
    _btnBack.addElement(new Element(ASSET.NONE, SPRITE.button_icon_back, "Element", 0f, 0f, -1f));
    _btnBack.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBackClicked);
    _btnBack.disable();
    _btnBack.alpha = 0f;

    _worldBtns       = new List<ButtonBase>();
    _levelBtns       = new List<ButtonBase>();
    _buttonOverlays  = new List<Element>();
    // Despite its name, xPos is the base y of the world column: world i sits at y = xPos + i *
    // ySpacing. That gives -198, -108, -18, 72 and 162 normally, and -229, -148, -67, 14 and 95 on
    // cramped screens.
    float xPos        = -288.0f;
    float ySpacing    = 90.0f;
    // Counts up from 0 alongside i, so each button's "index" data equals its position in
    // _worldBtns. _onWorldClicked uses it to find the button.
    int   daysCleared = 0;

    if(ConstantsApp.isCramped() == true)
    {
        ySpacing       = 90.0f * 0.9f;
        xPos           = -310.0f;
        _WORLD_BUTTON_POS_X = 190.0f;
    }

    for (int i = 1; i <= _NUM_WORLDS; i++)
    {
        float pos_x;
        float pos_y;
        // Even-numbered worlds go to the right and odd ones to the left, which makes the column
        // zig-zag.
        if (i % 2 == 0)
        {
            pos_x = _WORLD_BUTTON_POS_X;
        }
        else
        {
            pos_x = -_WORLD_BUTTON_POS_X;
        }
        pos_y = xPos + i * ySpacing;
        SPRITE spr = Database.instance.getWorldSelectAsset(i);
        var button = new ButtonBase(_tween, spr, string.Empty, pos_x, pos_y, -10);
        button.addDispatchData("world", i);
        button.addDispatchData("index", daysCleared);
        button.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onWorldClicked);

        if(ConstantsApp.isCramped() == true)
        {
            button.scale *= 0.9f;
            button.setScale(0.9f, 0.9f);
        }

        _tray.addElement(button);
        _worldBtns.Add(button);

        // SaveData.worlds is indexed by the 1-based world number. A locked world is disabled,
        // keeps full alpha and gets a lock icon on top.
        if (SaveData.savedGame.worlds[i].unlocked == false)
        {
            button.disable();
            button.alpha = 1.0f;
            button.addElement(new Element(ASSET.NONE, SPRITE.scenario_select_icon_locked, "Element", 0f, 0f, -11f));
        }

        float offsetX            = _WORLD_SELECT_LEVEL_DATA_START_X;
        // SaveData.levels takes a 0-based world index and a 1-based level index. A perfect level
        // shows icon_3, a complete but not perfect level shows icon_1, and both also get icon_2
        // behind at z -2. An incomplete level shows only icon_1.
        for(int j = 1; j <= _NUM_WORLDS; j ++)
        {
            if(SaveData.savedGame.levels[i - 1][j].complete == true)
            {
                if(SaveData.savedGame.levels[i - 1][j].perfect == true)
                {
                    button.addElement(new Element(ASSET.NONE, SPRITE.level_complete_icon_3, "Element", offsetX, _WORLD_SELECT_LEVEL_DATA_Y, -1f));
                }
                else
                {
                    button.addElement(new Element(ASSET.NONE, SPRITE.level_complete_icon_1, "Element", offsetX, _WORLD_SELECT_LEVEL_DATA_Y, -1f));
                }
                    button.addElement(new Element(ASSET.NONE, SPRITE.level_complete_icon_2, "Element", offsetX, _WORLD_SELECT_LEVEL_DATA_Y, -2f));
            }
            else
            {
                button.addElement(new Element(ASSET.NONE, SPRITE.level_complete_icon_1, "Element", offsetX, _WORLD_SELECT_LEVEL_DATA_Y, -1f));
            }
            offsetX += _WORDL_SELECT_LEVEL_DATA_SPACING;
        }
        daysCleared ++;

        // The world's localized name is placed at the button centre.
        button.addElement(new TextLocalized(Database.instance.getWorldString(i), FONT.Butch_Sundance, TextAnchor.MiddleCenter, 0, 0f, 0, 0f, 0f, -6f));
    }

    // Craft sits 120 units in from the top-left corner.
    _btnCraft = _tray.addElement(new ButtonBase(_tween, SPRITE.button_round_large_anvil, string.Empty, -ConstantsApp.STAGE_CENTER_X + 120, ConstantsApp.STAGE_CENTER_Y - 120, -8f));
    _btnCraft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onCraftClicked);
    if(ConstantsApp.isCramped() == true)
    {
        // On cramped screens, dividing by 0.93 pushes the button about 7.5 percent further from
        // the centre. For example, x = -400 becomes about -430.1.
        _btnCraft.pos.x /= 0.93f;
        _btnCraft.pos.y /= 0.93f;
        _btnCraft.setScale(0.9f, 0.9f);
    }

    // The panel starts at its rest position. _openLevelSelectScreen and _onBackClicked slide it
    // between the two x values described for _WEAPON_DISPLAY_OFFSET.
    _weaponDisplay = _tray.addElement(new Element(ASSET.NONE, SPRITE.button_crafting_frame, "Element", ConstantsApp.STAGE_CENTER_X + _WEAPON_DISPLAY_OFFSET, ConstantsApp.STAGE_CENTER_Y - 200, -5, 0, 0, -90f));
    if(ConstantsApp.isCramped() == true)
    {
        _weaponDisplay.pos.x /= 0.93f;
        _weaponDisplay.pos.y /= 0.93f;
        _weaponDisplay.scale = 0.9f;
    }
    _weaponDisplay.addElement(new TextLocalized("equipped", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, 130f, 0f, -110f, 0f, 0f, 90f));
    // The equipped weapon is drawn with the asset that _getWeaponAsset looks up for the current
    // weapon.
    _weapon  = _weaponDisplay.addElement(new BobbingWeapon(_getWeaponAsset(), SPRITE.NONE, string.Empty, 65f, 10f, -50, 50f, 84f, 0, 0.275f));
    Database.instance.setWeaponTextureByTier(_weapon, string.Empty, 0);

    // The three badges show the current weapon's class, type and tier. Their green highlight is on
    // by default, since no level is selected yet. _checkLevelRequirements later sets green or red
    // for each badge against the chosen level.
    _reqWeaponClass = _weaponDisplay.addElement(new DisplayOverworldReqWeaponClass(_tween, _WEAPON_REQUIREMENT_POS_Y, -65.0f, -100.0f, SaveData.savedGame.currWeapon.weaponClass));
    _reqWeaponClass.rotationZ = 90.0f;
    _reqWeaponType  = _weaponDisplay.addElement(new DisplayOverworldReqWeaponType(_tween, _WEAPON_REQUIREMENT_POS_Y, 0.0f, -100f, SaveData.savedGame.currWeapon.type));
    _reqWeaponType.rotationZ = 90.0f;
    _reqWeaponTier  = _weaponDisplay.addElement(new DisplayOverworldReqWeaponTier(_tween, _WEAPON_REQUIREMENT_POS_Y, 65.0f, -100f, SaveData.savedGame.currWeapon.getTierCurrent()));
    _reqWeaponTier.rotationZ = 90.0f;
    _reqWeaponClass.greenHighlight.alpha = 1.0f;
    _reqWeaponTier.greenHighlight.alpha  = 1.0f;
    _reqWeaponType.greenHighlight.alpha  = 1.0f;

    // The fight button is a child of the weapon panel, so it slides in and out with the panel.
    _btnFight = _weaponDisplay.addElement(new ButtonBase(_tween, SPRITE.button_round_large_sword, string.Empty, -82f, -1f, -8, 0f, 0f, 90f, 1f, 0f, 0f, 0f, false, SOUND.flesh_sword_stab_01));
    _btnFight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onFightClicked);

    // Fight starts locked, with the "no" overlay visible and no bounce, until a level whose
    // requirements pass is selected.
    _flagFightDisabled = true;
    _btnFight.alpha = 1.0f;
    _btnFightLock     = _btnFight.addElement(new Element(ASSET.NONE, SPRITE.button_round_large_no, "Element", 0f, 0f, -9f));
    _btnFightLock.alpha = 1.0f;
    _btnFight.stopBounce();

    // The swipe controls slide right by STAGE_CENTER_X when a world opens and back by the same
    // amount on Back.
    _controls = _tray.addElement(new ButtonSwipeControls(_tween, ConstantsApp.STAGE_CENTER_X - 175, 245, -1f));
    _controls.scale = 0.75f;

    _addCursorButton(_btnBack, true, -130, 0);
    _addCursorButton(_btnCraft, true, -130, 0);
    _addCursorButton(_btnFight, true, -130, 0);

    // This flag is set by _onCraftClicked when the armory was opened from the level view, so
    // coming back reopens that world's levels.
    if(WMCloud.instance.getBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT) == true)
    {
        _skipToDayScreen();
    }

    // When the rate-us flag is set, the rate-us flow opens and the daily state is marked as seen.
    if (WMCloud.instance.getBool(CLOUD.BOOL_SHOW_RATE_US) == true)
    {
        Debug.Log("Showing rate us screen");
        ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_OPEN);
        SaveData.savedGame.seeDaily();
    }

    // The flag is cleared on every build, so the prompt opens at most once per setting of the
    // flag.
    WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, false);

    // The menu music starts only if it is not already playing, so it does not restart between
    // screens.
    if (WMCloud.instance.sound.isPlaying(SOUND.maa_music_menu) == false)
    {
        WMCloud.instance.sound.playMusic(SOUND.maa_music_menu, 0.2f, true);
    }
}

private ASSET _getWeaponAsset()
{
    // The weapon asset is looked up by the current weapon's name. The meaning of the second
    // argument is not shown here.
    return Database.instance.getWeaponAsset(SaveData.savedGame.currWeapon.name, true);
}

/// <summary>
/// Reopens the level view for INT_WORLD without a click. It selects the button at index INT_WORLD -
/// 1, moves it to (0, -275) and calls _openLevelSelectScreen when the move completes. It also
/// reveals Back and sends the other world buttons off screen. Unlike _onWorldClicked, there is no
/// tilt, and the tween targets the button's position rather than the element.
/// </summary>
private void _skipToDayScreen()
{
    _selectedWorld            = _worldBtns[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1];
    _selectedWorld.disable();
    _selectedWorld.alpha      = 1.0f;
    _selectedInitX            = _selectedWorld.pos.x;
    _selectedInitY            = _selectedWorld.pos.y;
    // z -20 draws the moving button in front of the others during the move. _openLevelSelectScreen
    // sets it back to -10.
    _selectedWorld.pos.z      = -20;

    _tween.tween(_selectedWorld.pos, 0.65f, new Dictionary<string, float>()
    {
        { "x", 0 },
        { "y", -275 }
    },
    false, EASE.EASE_BOUNCE_OUT, 0, string.Empty).onComplete(_openLevelSelectScreen);

    _tween.tween(_controls.pos, 0.25f, new Dictionary<string, float>()
    {
        { "x", _controls.pos.x + ConstantsApp.STAGE_CENTER_X }
    },
    false, EASE.EASE_OUT);

    // Back slides into view after a 1 second delay and is enabled right away.
    _tween.tween(_btnBack.pos, 0.25f, new Dictionary<string, float>()
    {
        { "y", -ConstantsApp.STAGE_CENTER_Y + 70f }
    },
    false, EASE.EASE_OUT, 1f);
    _btnBack.enable();
    _btnBack.alpha = 1.0f;

    float endX         = 0;
    float delay        = 0.0f;
    // Each other button flies 250 units past the stage edge on its own side. Here the delay grows
    // for every index, including the selected one. For example, with index 2 selected, the other
    // buttons start at 0, 0.05, 0.15 and 0.2 seconds.
    for (int i = 0; i <= _worldBtns.Count - 1; i++)
    {
        if (_worldBtns[i] != _selectedWorld)
        {
            if(i % 2 == 0)
            {
                endX = -ConstantsApp.STAGE_CENTER_X - 250;
            }
            else
            {
                endX = ConstantsApp.STAGE_CENTER_X + 250;
            }
            _tween.tween(_worldBtns[i].pos, 0.25f, new Dictionary<string, float>()
            {
                { "x", endX }
            },
            false, EASE.EASE_OUT, delay);
        }
        delay += 0.05f;
    }
}

protected override void _openScreen()
{
    // Opening and closing finish at once, with no transition of their own.
    _onOpenComplete();
}

protected override void _closeScreen()
{
    _onCloseComplete();
}

public override void update(float dt)
{
    base.update(dt);
}

/// <summary>
/// All four handlers on this screen ignore input unless the screen is on top and fully open.
/// </summary>
private void _onHomeClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN)
    {
        return;
    }
    // The weapon's GameObject is hidden first, then the flow event is sent after 0.1 seconds.
    // Craft and fight follow the same pattern.
    if(_weapon != null)
    {
        _weapon.root.SetActive(false);
    }
    _tween.timer(0.1f, 0f).onComplete(()=>
    {
        ConstantsApp.dispatchFlowEvent(FLOW.MAIN_MENU_OPEN);
    });
}

/// <summary>
/// Leaves the level view and goes back to the world map. It runs only once _displayLevelStars
/// exists, meaning the delayed part of _openLevelSelectScreen has finished. It clears the level
/// choice, locks fight, resets the panel badges to green, removes the banners and overlays, and
/// slides the weapon panel and level-select containers out. It then tweens the selected world back
/// home with a small tilt and returns the other buttons and the controls.
/// </summary>
private void _onBackClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN)
    {
        return;
    }

    if(_displayLevelStars == null)
    {
        return;
    }

    _reqWeaponClass.greenHighlight.alpha   = 1.0f;
    _reqWeaponTier.greenHighlight.alpha    = 1.0f;
    _reqWeaponType.greenHighlight.alpha    = 1.0f;

    _isInfoOpen                            = false;
    _displayLevelStars.doDelete            = true;
    _displayLevelStars                     = null;
    // INT_LEVEL -1 tells _onFightClicked that no level is chosen, so fight clicks are ignored.
    WMCloud.instance.setInt(CLOUD.INT_LEVEL, -1);
    _flagFightDisabled                     = true;

    _btnFight.alpha  = 1.0f;
    _btnFight.setSprite(SPRITE.button_round_large_sword_off);
    _btnFightLock.alpha = 1.0f;

    _btnFight.stopBounce();
    _btnCraft.stopBounce();

    _tween.tween(_weaponDisplay, 0.25f, new Dictionary<string, float>()
    {
        { "x", ConstantsApp.STAGE_CENTER_X + _WEAPON_DISPLAY_OFFSET },
    }, true, EASE.EASE_IN);
    // The banner top and flagpoles drop by one stage height, and the text frame slides to
    // STAGE_CENTER_Y. Both containers are deleted, and their fields nulled, only once their tweens
    // finish.
    _tween.tween(_levelSelectAssets, 0.3f,  new Dictionary<string, float>()
    {
        { "y", _levelSelectAssets.pos.y - ConstantsApp.STAGE_HEIGHT }
    }, true, EASE.EASE_IN).onComplete(()=>
    {
        _levelSelectAssets.doDelete = true;
        _levelSelectAssets          = null;
    });
    _tween.tween(_levelSelectText, 0.3f, new Dictionary<string, float>()
    {
        { "y", ConstantsApp.STAGE_CENTER_Y }
    }, true, EASE.EASE_IN).onComplete(()=>
    {
        _levelSelectText.doDelete   = true;
        _levelSelectText            = null;
    });

    if(_animatingOverlay != null)
    {
        _tween.tween(_animatingOverlay, 0.05f, new Dictionary<string, float>()
        {
            { "alpha", 0 }
        }, true, EASE.EASE_OUT);
    }

    // Banners and overlays are marked for deletion at once and the lists emptied, so the next
    // _openLevelSelectScreen starts from empty lists.
    for(int i = 0; i <= _buttonOverlays.Count - 1; i ++)
    {
        _buttonOverlays[i].doDelete = true;
    }
    _buttonOverlays.Clear();

    for(int i = 0; i <= _levelBtns.Count - 1; i ++)
    {
        _levelBtns[i].doDelete = true;
    }
    _levelBtns.Clear();

    // The tilt points toward the centre. A button that started on the right (x > 0) tilts -5, one
    // on the left tilts +5, and both settle back to 0 after 0.1 seconds.
    float dir = 1.0f;
    if(_selectedInitX > 0)
    {
        dir = -1.0f;
    }
    _selectedWorld.pos.z      = -20;

    // When this move completes, _goBackToWorldSelectScreen clears _selectedWorld. Until then,
    // world clicks are still rejected even though the button is enabled again below.
    _tween.tween(_selectedWorld.pos, 0.65f, new Dictionary<string, float>()
    {
        { "x", _selectedInitX },
        { "y", _selectedInitY }
    },
    false, EASE.EASE_BOUNCE_OUT, 0, string.Empty).onComplete(_goBackToWorldSelectScreen);

    _tween.tween(_selectedWorld, 0.1f, new Dictionary<string, float>()
    {
        { "rotation", 5f * dir}
    }, true, EASE.LINEAR, 0, "rot");
    _tween.tween(_selectedWorld, 0.1f, new Dictionary<string, float>()
    {
        { "rotation", 0f }
    }, false, EASE.LINEAR, 0.1f, "rot");

    float endX         = 0;
    float delay        = 0.0f;
    // The other buttons return to plus or minus _WORLD_BUTTON_POS_X. List index i is world i + 1,
    // so even indexes go left, which matches the layout in _buildScreen. The delay grows only for
    // buttons that move, and the controls start after the last one.
    for (int i = 0; i <= _worldBtns.Count - 1; i++)
    {
        if (_worldBtns[i] != _selectedWorld)
        {
            if(i % 2 == 0)
            {
                endX  = -_WORLD_BUTTON_POS_X;
            }
            else
            {
                endX = _WORLD_BUTTON_POS_X;
            }
            _tween.tween(_worldBtns[i].pos, 0.15f, new Dictionary<string, float>()
            {
                { "x", endX }
            },
            false, EASE.EASE_OUT, delay);
            delay += 0.05f;
        }
    }
    _selectedWorld.enable();

    _btnBack.disable();
    _btnBack.alpha = 1.0f;

    _tween.tween(_controls.pos, 0.15f, new Dictionary<string, float>()
    {
        { "x", _controls.pos.x - ConstantsApp.STAGE_CENTER_X }
    },
    true, EASE.EASE_OUT, delay);

    // Back moves out of view again, to 150 units beyond its visible y, and is left disabled.
    _tween.tween(_btnBack.pos, 0.25f, new Dictionary<string, float>()
    {
        { "y", -ConstantsApp.STAGE_CENTER_Y + 70f - 150f }
    },
    false, EASE.EASE_OUT, 0);
}

/// <summary>
/// Runs when the return move ends. It restores the button's normal z of -10 and clears the
/// selection, which lets _onWorldClicked accept clicks again.
/// </summary>
private void _goBackToWorldSelectScreen()
{
    _selectedWorld.pos.z      = -10;
    _selectedWorld            = null;
}

/// <summary>
/// Opens a world from the map. It ignores clicks while another world is selected. It stores the
/// world number in INT_WORLD, finds the button by its "index" data, moves it to (0, -275) with a
/// bounce and a tilt, and calls _openLevelSelectScreen when the move ends. The other buttons and
/// the controls slide off stage.
/// </summary>
private void _onWorldClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN || _selectedWorld != null)
    {
        return;
    }
    _tween.tween(_btnBack.pos, 0.25f, new Dictionary<string, float>()
    {
        { "y", -ConstantsApp.STAGE_CENTER_Y + 70f }
    },
    false, EASE.EASE_OUT, 1f);
    _btnBack.enable();
    _btnBack.alpha = 1.0f;
    WMCloud.instance.setInt(CLOUD.INT_WORLD, pEvent.data.getInt("world"));

    // The "index" data is world - 1, the button's position in _worldBtns.
    _selectedWorld            = _worldBtns[pEvent.data.getInt("index")];
    _selectedWorld.disable();
    _selectedWorld.alpha      = 1.0f;
    _selectedInitX            = _selectedWorld.pos.x;
    _selectedInitY            = _selectedWorld.pos.y;

    float dir = 1.0f;
    if(_selectedWorld.pos.x > 0)
    {
        dir = -1.0f;
    }
    _selectedWorld.pos.z      = -20;


    // The tween is tagged "move" and runs on the element's x and y. The two "rot" tweens tilt the
    // button toward the centre and level it again 0.1 seconds later.
    _tween.tween(_selectedWorld, 0.65f, new Dictionary<string, float>()
    {
        { "x", 0 },
        { "y", -275 }
    },
    true, EASE.EASE_BOUNCE_OUT, 0, "move").onComplete(_openLevelSelectScreen);

    _tween.tween(_selectedWorld, 0.1f, new Dictionary<string, float>()
    {
        { "rotation", 5f * dir}
    }, true, EASE.LINEAR, 0, "rot");
    _tween.tween(_selectedWorld, 0.1f, new Dictionary<string, float>()
    {
        { "rotation", 0f }
    }, false, EASE.LINEAR, 0.1f, "rot");

    float endX         = 0;
    float delay        = 0.0f;
    // Each other button flies 250 units past its stage edge with a growing delay. With four other
    // buttons, they start at 0, 0.05, 0.1 and 0.15 seconds, and the controls follow at 0.2.
    for (int i = 0; i <= _worldBtns.Count - 1; i++)
    {
        if (_worldBtns[i] != _selectedWorld)
        {
            if(i % 2 == 0)
            {
                endX = -ConstantsApp.STAGE_CENTER_X - 250;
            }
            else
            {
                endX = ConstantsApp.STAGE_CENTER_X + 250;
            }
            _tween.tween(_worldBtns[i].pos, 0.15f, new Dictionary<string, float>()
            {
                { "x", endX }
            },
            false, EASE.EASE_IN, delay);
            delay += 0.05f;
        }
    }

    _tween.tween(_controls.pos, 0.15f, new Dictionary<string, float>()
    {
        { "x", _controls.pos.x + ConstantsApp.STAGE_CENTER_X }
    },
    true, EASE.EASE_IN, delay);
}

/// <summary>
/// Builds the level-select view for INT_WORLD. It first decides whether to restore the world's
/// remembered level, then adds the flagpoles, banner top, frame and info button. After 0.1 seconds
/// it builds the five level banners, the requirement badges, the star display and the score and
/// info trays. It then fills them for the current level, or shows an empty state when no level is
/// chosen.
/// </summary>
private void _openLevelSelectScreen()
{
    // The remembered level is restored only if level 1 of this world is complete or the current
    // weapon meets level 1's requirements. Otherwise INT_LEVEL keeps its current value.
    LevelDef def = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][1];
    if (def.complete == true || def.checkLevelRequirements(SaveData.savedGame.currWeapon.type, SaveData.savedGame.currWeapon.weaponClass, SaveData.savedGame.currWeapon.getTierCurrent()) == true)
    {
        WMCloud.instance.setInt(CLOUD.INT_LEVEL, SaveData.savedGame.worlds[WMCloud.instance.getInt(CLOUD.INT_WORLD)].selectedLevel);
    }
    def = null;

    _selectedWorld.pos.z      = -10;
    // The flagpole and banner-top container is placed where the selected world button now sits.
    _levelSelectAssets        = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "LevelSelectAssets", _selectedWorld.pos.x, _selectedWorld.pos.y, _selectedWorld.pos.z));
    // The frame and tray container goes into the element manager rather than the tray. It starts
    // at STAGE_CENTER_Y and is later tweened to y 0, or 30 on cramped screens.
    _levelSelectText          = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, ConstantsApp.STAGE_CENTER_Y, -2));

    if(ConstantsApp.isCramped() == true)
    {
        _levelSelectAssets.scale *= 0.9f;
        _levelSelectText.pos.y  += 30;
        _levelSelectText.scale  *= 0.9f;
    }

    _levelSelectText.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_bottom_1, "Element", 0, 385, 0f, 0f, 0f, 0));
    _levelSelectText.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_scrolling_bar, "Element", 0, 300, -3f, 0f, 0f, 0f, 1f, 0f, 0.75f, 0f));

    _scoreTray      = _levelSelectText.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element"));
    _infoTray       = _levelSelectText.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element"));
    _infoTray.alpha = 0;

    _btnInfo = _levelSelectText.addElement(new ButtonBase(_tween, SPRITE.level_select_info_1, string.Empty, -350.0f, 150.0f, -25f));
    _btnInfo.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onInfoClicked);

    //FLAGPOLES
    Element pole = _levelSelectAssets.addElement(new Element(ASSET.NONE, SPRITE.level_select_flagpole, "Element", 0, 0, 1f));
    // The two flagpoles start at the container centre and slide out to x 330 and x -330.
    _tween.tween(pole.pos, 0.15f, new Dictionary<string, float>()
    {
        { "x", 330 }
    }, true, EASE.EASE_OUT);

    pole = _levelSelectAssets.addElement(new Element(ASSET.NONE, SPRITE.level_select_flagpole, "Element", 0, 0, 1f, 0, 0, 0, 1, -1));
    _tween.tween(pole.pos, 0.15f, new Dictionary<string, float>()
    {
        { "x", -330 }
    }, true, EASE.EASE_OUT);
    WMCloud.instance.sound.playClip(SOUND.maa_sfx_flagpole, 0.2f, true);
    pole = null;

    Element flag = _levelSelectAssets.addElement(new Element(ASSET.NONE, SPRITE.scenario_select_banner_top, "Element", 0, 0, 2));
    // The banner top unrolls by tweening scaleY from 0 to 1 after a 0.1 second delay.
    flag.scaleY = 0;
    _tween.tween(flag, 0.3f, new Dictionary<string, float>()
    {
        { "scaleY", 1 }
    }, false, EASE.EASE_IN, 0.1f);
    flag = null;

    // Everything below runs 0.1 seconds later. It does nothing if the selection was cleared in the
    // meantime.
    _tween.timer(0.1f, 0f).onComplete(()=>
    {
        if (_selectedWorld == null)
        {
            return;
        }
        // Fight is unlocked here provisionally. The checks further down lock it again when no
        // level is chosen or the chosen level's requirements fail.
        _flagFightDisabled = false;
        _btnFight.setSprite(SPRITE.button_round_large_sword);
        _btnFightLock.alpha = 0;

        _btnFight.startBounce();
        _btnCraft.stopBounce();
        _tween.tween(_weaponDisplay, 0.25f, new Dictionary<string, float>()
        {
            { "x", ConstantsApp.STAGE_CENTER_X - _WEAPON_DISPLAY_OFFSET },
        }, true, EASE.EASE_OUT);

        float xPos  = 0.0f;
        float yPos  = 0.0f;
        SPRITE spr = SPRITE.scenario_select_banner_grey;
        int numWon = 0;
        for (int i = 1; i <= 5; i++)
        {
            // Banners are spaced 180 units apart at x -360, -180, 0, 180 and 360. They rise in an
            // arch: levels 1 and 5 sit at the world button's y, levels 2 and 4 at +30, and level 3
            // at +60.
            xPos  = -540 + i * 180;
            switch(i)
            {
                case 1:
                case 5:
                    yPos = _selectedWorld.pos.y;
                    break;
                case 2:
                case 4:
                    yPos = _selectedWorld.pos.y + 30;
                    break;
                case 3:
                    yPos = _selectedWorld.pos.y + 60;
                    break;
            }

            float offset        = 0.0f;
            LevelDef thisLevel  = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][i];

            // A complete level shows the win banner and counts toward numWon. An unlocked level
            // shows the base banner. A locked level shows the locked banner, shifted by
            // _BANNER_OFFSET_Y.
            if(thisLevel.complete == true)
            {
                spr = SPRITE.scenario_select_banner_win_1;
                numWon ++;
            }
            else if(thisLevel.unlocked == true)
            {
                spr = SPRITE.scenario_select_banner_base_1;
            }
            else
            {
                spr     = SPRITE.scenario_select_banner_locked;
                offset += _BANNER_OFFSET_Y;
            }
            // Each banner starts with scaleY 0, so it is invisible until the grow tweens at the
            // end of this method. It is tinted for the current world and carries its 1-based level
            // number as "level" data.
            ButtonFlag button = new ButtonFlag(_tween, xPos, yPos, -2f, SPRITE.scenario_select_banner_base_grey);
            button.scaleY       = 0;
            button.addDispatchData("level", i);
            button.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onLevelClicked);
            _setWorldTint(button);
            _tray.addElement(button);
            _levelBtns.Add(button);

            button.addElement(new Element(ASSET.NONE, spr, "Element", 0, offset, -3f));

            List<DisplayOverworldEquippedWeaponStats>  reqBadges = new List<DisplayOverworldEquippedWeaponStats>();
            // A type badge is added only when the level needs a type. It turns green only if the
            // current weapon's type is exactly that type, and red otherwise.
            if(thisLevel.levelUnlockType != TYPE_WEAPON.NONE)
            {
                reqBadges.Add(button.addElement(new DisplayOverworldReqWeaponType(_tween, 0, 0, -5, thisLevel.levelUnlockType, 1.0f)));
                if (thisLevel.levelUnlockType == SaveData.savedGame.currWeapon.type)
                {
                    reqBadges[reqBadges.Count - 1].greenHighlight.alpha = 1.0f;
                }
                else
                {
                    reqBadges[reqBadges.Count - 1].redHighlight.alpha   = 1.0f;
                }
            }
            // A class badge is added only for a class other than NONE and COMMON. It turns green
            // when the required class is less than or equal to the current weapon's class in enum
            // order.
            if(thisLevel.levelUnlockClass != WEAPON_CLASS.NONE &&  thisLevel.levelUnlockClass != WEAPON_CLASS.COMMON)
            {
                Debug.Log("class: " + thisLevel.levelUnlockClass);
                reqBadges.Add(button.addElement(new DisplayOverworldReqWeaponClass(_tween, 0, 0, -5, thisLevel.levelUnlockClass)));
                if (thisLevel.levelUnlockClass <= SaveData.savedGame.currWeapon.weaponClass)
                {
                    reqBadges[reqBadges.Count - 1].greenHighlight.alpha = 1.0f;
                }
                else
                {
                    reqBadges[reqBadges.Count - 1].redHighlight.alpha = 1.0f;
                }
            }
            // A tier badge is added only when the required tier is above 1. It turns green when
            // the current weapon's tier reaches the required tier.
            if(thisLevel.levelUnlockTier > 1)
            {
                Debug.Log("tier: " + thisLevel.levelUnlockTier);
                reqBadges.Add(button.addElement(new DisplayOverworldReqWeaponTier(_tween, 0, 0, -5, thisLevel.levelUnlockTier)));
                if (thisLevel.levelUnlockTier <= SaveData.savedGame.currWeapon.getTierCurrent())
                {
                    reqBadges[reqBadges.Count - 1].greenHighlight.alpha = 1.0f;
                }
                else
                {
                    reqBadges[reqBadges.Count - 1].redHighlight.alpha = 1.0f;
                }
            }

            // The nudge moves the badges down. An unlocked level with badges also gets a frame,
            // and its nudge is -35, or -45 with three badges. A locked level with three badges
            // gets -25. For example, an unlocked level with three badges puts the top badge at y
            // 210 + 50 - 45 = 215 and the pair at 165.
            float nudge = 0.0f;
            if(thisLevel.unlocked == true && reqBadges.Count > 0)
            {
                button.addElement(new Element(ASSET.NONE, SPRITE.level_unlocked_frame, "Element", -5, _BANNER_OFFSET_Y, -4f));
                nudge = -35;
                if(reqBadges.Count == 3)
                {
                    nudge = -45;
                }
            }

            if(thisLevel.unlocked == false && reqBadges.Count == 3)
            {
                nudge = -25;
            }

            switch(reqBadges.Count)
            {
                case 0:
                    break;
                case 1:
                    reqBadges[0].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + nudge, reqBadges[0].pos.z);
                    break;
                case 2:
                    reqBadges[0].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X - _BANNER_WEAPON_REQUIREMENT_SPACING_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + nudge, reqBadges[0].pos.z);
                    reqBadges[1].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X + _BANNER_WEAPON_REQUIREMENT_SPACING_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + nudge, reqBadges[1].pos.z);
                    break;
                case 3:
                    reqBadges[0].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + _BANNER_WEAPON_REQUIREMENT_SPACING_Y + nudge, reqBadges[0].pos.z);
                    reqBadges[1].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X - _BANNER_WEAPON_REQUIREMENT_SPACING_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + nudge, reqBadges[1].pos.z);
                    reqBadges[2].pos.to(_BANNER_WEAPON_REQUIREMENT_POS_X + _BANNER_WEAPON_REQUIREMENT_SPACING_X, _BANNER_WEAPON_REQUIREMENT_POS_Y + nudge, reqBadges[2].pos.z);
                    break;
            }


            // Each banner gets a highlight overlay. Overlays are stored in level order, so index
            // level - 1 finds the right one.
            _buttonOverlays.Add(button.addElement(new Element(ASSET.NONE, SPRITE.scenario_select_banner_hilite, "Element", -3f, 130f, -4f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, "Default", 0f)));

            reqBadges.Clear();
            reqBadges   = null;
            thisLevel   = null;
        }

        bool bossDisabled = false;
        if(WMCloud.instance.getInt(CLOUD.INT_LEVEL) < 0 && numWon == 5)
        {
            bossDisabled = true;
        }

        // Creating the star display marks the level view as ready. Back works from this point, and
        // Craft will ask to return here.
        _displayLevelStars = _levelSelectText.addElement(new DisplayLevelStars(_tween, 0, 0, -5f));

        // The info tray holds the best time, kills, heads and combo. Its alpha starts at 0, so it
        // stays hidden until the info button cross-fades it in.
        _infoTray.addElement(new TextLocalized("top_time", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, RIGHT_X, ConstantsApp.STAGE_CENTER_Y - 180, -3f));
        _infoTray.addElement(new TextLocalized("top_kills", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 180, -3f));
        _infoTray.addElement(new TextLocalized("num_heads", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 70, -3f));
        _infoTray.addElement(new TextLocalized("top_combo", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, RIGHT_X, ConstantsApp.STAGE_CENTER_Y - 70, -3f));

        _bestTime = _infoTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, RIGHT_X, ConstantsApp.STAGE_CENTER_Y - 140, -3f));
        _bestKills = _infoTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 140, -3f));
        _bestHeads = _infoTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 30, -3f));
        _bestCombo = _infoTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, RIGHT_X, ConstantsApp.STAGE_CENTER_Y - 30, -3f));

        // The score tray holds the best score with a gold star, the perfect score and the level
        // drop icons.
        _scoreTray.addElement(new TextLocalized("top_score", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 180, -4f));
        _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_info_number_box, "Element", LEFT_X, ConstantsApp.STAGE_CENTER_Y - 140, -3f, 0f, 0f, 0f));
        _bestScore = _scoreTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 135, -4f));
        _scoreStar = _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_gold_star, "Element", LEFT_X - 130, ConstantsApp.STAGE_CENTER_Y - 142, -6f, 0f, 0f, 0f, 0.7f));

        _scoreTray.addElement(new TextLocalized("perfect_score", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 85, -4f));
        _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_info_number_box, "Element", LEFT_X, ConstantsApp.STAGE_CENTER_Y - 45, -3f, 0f, 0f, 0f));
        _perfectScore = _scoreTray.addElement(new TextElement("--", TextAnchor.MiddleCenter, 0, 0f, 0, FONT.Avenir_White, string.Empty, LEFT_X, ConstantsApp.STAGE_CENTER_Y - 40, -5f));
        _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_gold_star, "Element", LEFT_X - 130, ConstantsApp.STAGE_CENTER_Y - 47, -6f, 0f, 0f, 0f, 0.7f));

        _scoreTray.addElement(new TextLocalized("level_drops", FONT.NONE, TextAnchor.MiddleCenter, 0, 0f, 0, RIGHT_X, ConstantsApp.STAGE_CENTER_Y - 180, -4f));
        // The locked icons sit at the same x as the drop icons. They are shown only for drops
        // whose weapon is not yet unlocked, and their x follows the drop icons when those are
        // re-centred.
        _iconCompleteUnlocked = _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_drop_weapon_1, "Element", RIGHT_X - 60, ConstantsApp.STAGE_CENTER_Y - 100, -5f));
        _iconPerfectUnlocked  = _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_drop_weapon_2, "Element", RIGHT_X + 60, ConstantsApp.STAGE_CENTER_Y - 100, -5f));
        _iconComplete         = _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_drop_locked, "Element", RIGHT_X - 60, ConstantsApp.STAGE_CENTER_Y - 100, -6f));
        _iconPerfect          = _scoreTray.addElement(new Element(ASSET.NONE, SPRITE.level_select_drop_locked, "Element", RIGHT_X + 60, ConstantsApp.STAGE_CENTER_Y - 100, -6f));

        // With no level chosen, all highlights are hidden, zero stars and dashes are shown, fight
        // stays locked and every drop icon is hidden.
        if(WMCloud.instance.getInt(CLOUD.INT_LEVEL) <= 0)
        {
            for (int i = 0; i < _buttonOverlays.Count; i ++)
            {
                _buttonOverlays[i].alpha = 0;
            }
            _displayLevelStars.displayStars(0, false);

            _bestTime.setText("--");
            _bestKills.setText("--");
            _bestHeads.setText("--");
            _bestCombo.setText("--");
            _scoreStar.alpha = 0;

            _flagFightDisabled = true;
            _btnFight.alpha  = 1.0f;
            _btnFight.setSprite(SPRITE.button_round_large_sword_off);
            _btnFightLock.alpha = 1.0f;

            _btnFight.stopBounce();

            _iconComplete.alpha = 0;
            _iconPerfect.alpha  = 0;
            _iconCompleteUnlocked.alpha = 0;
            _iconPerfectUnlocked.alpha  = 0;
        }
        else
        {
            // With a level chosen, its overlay fades to 0.5 and then blinks through
            // _blinkOverlayOut and _blinkOverlayIn.
            LevelDef theLevel = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][WMCloud.instance.getInt(CLOUD.INT_LEVEL)];
            for (int i = 0; i < _buttonOverlays.Count; i ++)
            {
                if (i == WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1 && bossDisabled == false)
                {
                    _animatingOverlay = _buttonOverlays[WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1];
                    _tween.tween(_animatingOverlay, 0.25f, new Dictionary<string, float>()
                    {
                        { "alpha", 0.5f }
                    }, true, EASE.EASE_IN).onComplete(_blinkOverlayOut);
                }
                else
                {
                    _buttonOverlays[i].alpha = 0;
                }
            }
            _displayLevelStars.displayStars(theLevel.stars, theLevel.perfect);

            // Best values show only for a completed level and fall back to "--" otherwise. The
            // perfect score is shown in every case.
            _bestTime.setText(theLevel.complete == true ? theLevel.bestTime.ToString() + "s" : "--");
            _bestKills.setText(theLevel.complete == true ? theLevel.bestKills.ToString() : "--");
            _bestHeads.setText(theLevel.complete == true ? theLevel.bestHeads.ToString() : "--");
            _bestCombo.setText(theLevel.complete == true ? theLevel.bestCombo.ToString() : "--");
            _bestScore.setText(theLevel.complete == true ? theLevel.bestScore.ToString() : "--");
            _perfectScore.setText(theLevel.perfectScore.ToString());
            if(theLevel.perfect == true)
            {
                _scoreStar.alpha = 1;
            }
            else
            {
                _scoreStar.alpha = 0;
            }

            if (bossDisabled == true)
            {
                _flagFightDisabled = true;
                _btnFight.alpha  = 1.0f;
                _btnFight.setSprite(SPRITE.button_round_large_sword_off);
                _btnFightLock.alpha = 1.0f;

                _btnFight.stopBounce();
                _btnCraft.startBounce();
            }
            else
            {
                _flagFightDisabled = false;
                _btnFight.setSprite(SPRITE.button_round_large_sword);
                _btnFightLock.alpha = 0;

                _btnFight.startBounce();
                _btnCraft.stopBounce();
            }

            theLevel = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][WMCloud.instance.getInt(CLOUD.INT_LEVEL)];

            // The panel badges are recoloured for this level. When the weapon fails the
            // requirements, fight is locked and the craft button bounces instead.
            _checkLevelRequirements(theLevel);
            if (theLevel.checkLevelRequirements(SaveData.savedGame.currWeapon.type, SaveData.savedGame.currWeapon.weaponClass, SaveData.savedGame.currWeapon.getTierCurrent()) == false)
            {
                _flagFightDisabled = true;
                _btnFight.alpha  = 1.0f;
                _btnFight.setSprite(SPRITE.button_round_large_sword_off);
                _btnFightLock.alpha = 1.0f;

                _btnFight.stopBounce();
                _btnCraft.startBounce();
            }

            // With one drop, its icon is centred at RIGHT_X (190). With two drops, they sit at
            // RIGHT_X - 60 = 130 and RIGHT_X + 60 = 250.
            int numDrop = 0;
            if(theLevel.weaponUnlock != WEAPON.NONE)
            {
                numDrop ++;
            }
            if(theLevel.weaponPerfect != WEAPON.NONE)
            {
                numDrop ++;
            }

            switch(numDrop)
            {
                case 0:
                    _iconCompleteUnlocked.alpha   = 0;
                    _iconPerfectUnlocked.alpha    = 0;
                    break;
                case 1:
                    if(theLevel.weaponUnlock != WEAPON.NONE)
                    {
                        _iconCompleteUnlocked.alpha     = 1;
                        _iconCompleteUnlocked.pos.x     = RIGHT_X;
                        _iconComplete.pos.x             = RIGHT_X;
                        _iconPerfectUnlocked.alpha      = 0;
                    }
                    else
                    {
                        _iconCompleteUnlocked.alpha     = 0;
                        _iconPerfectUnlocked.alpha      = 1;
                        _iconPerfectUnlocked.pos.x      = RIGHT_X;
                        _iconPerfect.pos.x              = RIGHT_X;
                    }
                    break;
                case 2:
                    _iconCompleteUnlocked.alpha     = 1;
                    _iconCompleteUnlocked.pos.x     = RIGHT_X - 60;
                    _iconComplete.pos.x             = RIGHT_X - 60;
                    _iconPerfectUnlocked.alpha      = 1;
                    _iconPerfectUnlocked.pos.x      = RIGHT_X + 60;
                    _iconPerfect.pos.x              = RIGHT_X + 60;
                    break;
            }
            // Both locked icons are hidden first. Each one is shown again only for a drop whose
            // weapon is still locked in the save.
            _iconComplete.alpha   = 0;
            _iconPerfect.alpha    = 0;
            if(theLevel.weaponUnlock != WEAPON.NONE && SaveData.savedGame.weapons[theLevel.weaponUnlock].unlocked == false)
            {
                _iconComplete.alpha = 1;
            }
            if(theLevel.weaponPerfect != WEAPON.NONE && SaveData.savedGame.weapons[theLevel.weaponPerfect].unlocked == false)
            {
                _iconPerfect.alpha = 1;
            }
        }
        // The frame and trays slide into view, to y 30 on cramped screens or y 0 otherwise.
        _tween.tween(_levelSelectText, 0.3f, new Dictionary<string, float>()
        {
            { "y", ConstantsApp.isCramped() == true ? 30 : 0}
        }, true, EASE.EASE_OUT);

        // Banners grow from the middle outwards. Level 3 starts at 0.2 seconds, levels 2 and 4 at
        // 0.3, and levels 1 and 5 at 0.4. A wing-flap sound is timed to each, at a random pitch
        // between 0.9 and 1.1.
        for(int i = 0; i <= _levelBtns.Count - 1; i ++)
        {
            switch(i)
            {
                case 0:
                case 4:

                    _tween.tween(_levelBtns[i], 0.25f, new Dictionary<string, float>()
                    {
                        { "scaleY", 1 }
                    }, false, EASE.EASE_OUT, 0.4f);
                    _tween.timer(0.4f, 0f).onComplete(()=>
                    {
                        WMCloud.instance.sound.playClip(SOUND.sb4_sfx_wing_flaps, 0.3f, true, false, false, 0.9f + WMCloud.instance.random.getRandomFloat(0f, 0.2f));
                    });
                    break;
                case 1:
                case 3:
                    _tween.tween(_levelBtns[i], 0.25f, new Dictionary<string, float>()
                    {
                        { "scaleY", 1 }
                    }, false, EASE.EASE_OUT, 0.3f);
                    _tween.timer(0.3f, 0f).onComplete(()=>
                    {
                        WMCloud.instance.sound.playClip(SOUND.sb4_sfx_wing_flaps, 0.3f, true, false, false, 0.9f + WMCloud.instance.random.getRandomFloat(0f, 0.2f));
                    });
                    break;
                case 2:
                    _tween.tween(_levelBtns[i], 0.25f, new Dictionary<string, float>()
                    {
                        { "scaleY", 1 }
                    }, false, EASE.EASE_OUT, 0.2f);
                    _tween.timer(0.2f, 0f).onComplete(()=>
                    {
                        WMCloud.instance.sound.playClip(SOUND.sb4_sfx_wing_flaps, 0.3f, true, false, false, 0.9f + WMCloud.instance.random.getRandomFloat(0f, 0.2f));
                    });
                    break;
            }
        }
    });
}

/// <summary>
/// Toggles between the score tray and the info tray and swaps the button's sprite to match. The
/// visible tray fades out over 0.1 seconds, and only then does the other fade in over 0.1 seconds.
/// </summary>
private void _onInfoClicked(WMEvent inEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN)
    {
        return;
    }
    _isInfoOpen = !_isInfoOpen;
    _btnInfo.setSprite(_isInfoOpen == true ? SPRITE.level_select_info_2 : SPRITE.level_select_info_1);

    if (_isInfoOpen == true)
    {
        _tween.tween(_scoreTray, 0.1f, new Dictionary<string, float>()
        {
            { "alpha", 0 }
        }, true, EASE.LINEAR).onComplete(()=>
        {
            _tween.tween(_infoTray, 0.1f, new Dictionary<string, float>()
            {
                { "alpha", 1 }
            }, true, EASE.LINEAR);
        });
    }
    else
    {
        _tween.tween(_infoTray, 0.1f, new Dictionary<string, float>()
        {
            { "alpha", 0 }
        }, true, EASE.LINEAR).onComplete(()=>
        {
            _tween.tween(_scoreTray, 0.1f, new Dictionary<string, float>()
            {
                { "alpha", 1 }
            }, true, EASE.LINEAR);
        });
    }
}

/// <summary>
/// Recolours the weapon panel's three badges for pLevel. Both highlights of every badge are cleared
/// first, so each badge ends with exactly one colour. A COMMON class, a NONE type or a tier of 1 or
/// below counts as met. Otherwise the current weapon must match the type exactly and reach the
/// class and tier. For example, a level that needs tier 3 with a tier 2 weapon shows a red tier
/// badge.
/// </summary>
private void _checkLevelRequirements(LevelDef pLevel)
{
    _reqWeaponClass.greenHighlight.alpha   = 0;
    _reqWeaponTier.greenHighlight.alpha    = 0;
    _reqWeaponType.greenHighlight.alpha    = 0;
    _reqWeaponClass.redHighlight.alpha     = 0;
    _reqWeaponTier.redHighlight.alpha      = 0;
    _reqWeaponType.redHighlight.alpha      = 0;

    if(pLevel.levelUnlockClass <= SaveData.savedGame.currWeapon.weaponClass || pLevel.levelUnlockClass == WEAPON_CLASS.COMMON)
    {
        _reqWeaponClass.greenHighlight.alpha = 1;
    }
    else
    {
        _reqWeaponClass.redHighlight.alpha   = 1;
    }

    if(pLevel.levelUnlockType == SaveData.savedGame.currWeapon.type || pLevel.levelUnlockType == TYPE_WEAPON.NONE)
    {
        _reqWeaponType.greenHighlight.alpha = 1;
    }
    else
    {
        _reqWeaponType.redHighlight.alpha = 1;
    }

    if(pLevel.levelUnlockTier <= SaveData.savedGame.currWeapon.getTierCurrent() || pLevel.levelUnlockTier <= 1)
    {
        _reqWeaponTier.greenHighlight.alpha   = 1;
    }
    else
    {
        _reqWeaponTier.redHighlight.alpha     = 1;
    }
}

private void _setWeaponClassTint(Element pElement, LevelDef pLevel)
{
    switch(pLevel.levelUnlockClass)
    {
        case WEAPON_CLASS.COMMON:
            _colorTint(pElement, 0, 1, 0);
            break;
        case WEAPON_CLASS.UNCOMMON:
            _colorTint(pElement, 0, 0, 1);
            break;
        case WEAPON_CLASS.RARE:
            _colorTint(pElement, 1, 0, 1);
            break;
        case WEAPON_CLASS.LEGENDARY:
            _colorTint(pElement, 1, 1/2f, 0);
            break;
    }
}

/// <summary>
/// Tints a level banner for INT_WORLD using RGB fractions of 255. For example, world 1 gives about
/// 0.863, 1 and 0.722. Any world outside 1 to 5 leaves the tint unchanged.
/// </summary>
private void _setWorldTint(Element pElement)
{
    switch(WMCloud.instance.getInt(CLOUD.INT_WORLD))
    {
        case 1:
            _colorTint(pElement, 1.0f * (220.0f/255.0f), 1.0f,   1.0f * (184.0f/255.0f));
            break;
        case 2:
            _colorTint(pElement, 1.0f * (206.0f/255.0f), 1.0f * (233.0f/255.0f), 1.0f);
            break;
        case 3:
            _colorTint(pElement, 1.0f, 1.0f * (211.0f/255.0f),     1.0f * (107.0f/255.0f));
            break;
        case 4:
            _colorTint(pElement, 1.0f * 180/255.0f,              1.0f * 190/255.0f,     1.0f);
            break;
        case 5:
            _colorTint(pElement, 1.0f,           158.0f/255.0f,         56.0f/255.0f);
            break;
    }
}

/// <summary>
/// The blink loop alternates between _blinkOverlayOut and _blinkOverlayIn. Each step takes 0.45
/// seconds and moves the current overlay's alpha between 0.25 and 0.75.
/// </summary>
private void _blinkOverlayOut()
{
    if (_animatingOverlay == null)
    {
        return;
    }
    _tween.tween(_animatingOverlay, 0.45f, new Dictionary<string, float>()
    {
        { "alpha", 0.25f }
    }, true, EASE.EASE_OUT).onComplete(_blinkOverlayIn);
}

private void _blinkOverlayIn()
{
    if (_animatingOverlay == null)
    {
        return;
    }
    _tween.tween(_animatingOverlay, 0.45f, new Dictionary<string, float>()
    {
        { "alpha", 0.75f }
    }, true, EASE.EASE_IN).onComplete(_blinkOverlayOut);
}

/// <summary>
/// Opens the armory after 0.1 seconds. If the level view is open, it sets the skip flag so that
/// _buildScreen reopens this world when the screen is built again.
/// </summary>
private void _onCraftClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN)
    {
        return;
    }
    if(_weapon != null)
    {
        _weapon.root.SetActive(false);
    }
    if(_displayLevelStars != null)
    {
        WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, true);
    }
    else
    {
        WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, false);
    }
    _tween.timer(0.1f, 0f).onComplete(()=>
    {
        ConstantsApp.dispatchFlowEvent(FLOW.ARMORY_OPEN);
    });
}

/// <summary>
/// Does nothing until a level is chosen (INT_LEVEL &gt; 0). When fight is locked, it stores the
/// level as INT_SELECTED_LOCKED_LEVEL and opens the requirements popup instead of the fight.
/// </summary>
private void _onFightClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN || WMCloud.instance.getInt(CLOUD.INT_LEVEL) <= 0)
    {
        return;
    }

    if(_flagFightDisabled == true)
    {
        WMCloud.instance.setInt(CLOUD.INT_SELECTED_LOCKED_LEVEL, WMCloud.instance.getInt(CLOUD.INT_LEVEL));
        ConstantsApp.dispatchFlowEvent(FLOW.LEVEL_REQUIREMENTS_OPEN);
        return;
    }
    if(_weapon != null)
    {
        _weapon.root.SetActive(false);
    }
    _tween.timer(0.1f, 0f).onComplete(()=>
    {
        ConstantsApp.dispatchFlowEvent(FLOW.FIGHTING_OPEN);
    });
}

/// <summary>
/// Handles a click on a level banner. Clicking the level that is already selected and unlocked
/// opens its requirements popup. A locked level opens the requirements popup if it is day 1 or the
/// level before it is complete, and the locked popup otherwise. An unlocked new level becomes the
/// selection, is saved, and refreshes the stats, highlight, drop icons, badges and fight state.
/// </summary>
private void _onLevelClicked(WMEvent pEvent)
{
    if (_isOnTop == false || _state != SCREEN_STATE.OPEN)
    {
        return;
    }

    // The level is read with the 0-based world index and the banner's 1-based "level" data.
    LevelDef toCheck = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][pEvent.data.getInt("level")];
    if (WMCloud.instance.getInt(CLOUD.INT_LEVEL) == pEvent.data.getInt("level") && toCheck.unlocked == true)
    {
        WMCloud.instance.setInt(CLOUD.INT_SELECTED_LOCKED_LEVEL, pEvent.data.getInt("level"));
        ConstantsApp.dispatchFlowEvent(FLOW.LEVEL_REQUIREMENTS_OPEN);
        return;
    }

    // Every locked click records the level in INT_SELECTED_LOCKED_LEVEL, so whichever popup opens
    // knows which level was clicked.
    if(toCheck.unlocked == false)
    {
        WMCloud.instance.setInt(CLOUD.INT_SELECTED_LOCKED_LEVEL, pEvent.data.getInt("level"));
        if (toCheck.day != 1)
        {
            LevelDef lastLevel = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][pEvent.data.getInt("level") - 1];
            if(lastLevel.complete == true)
            {
                ConstantsApp.dispatchFlowEvent(FLOW.LEVEL_REQUIREMENTS_OPEN);
            }
            else
            {
                ConstantsApp.dispatchFlowEvent(FLOW.LEVEL_LOCKED_OPEN);
            }
            lastLevel = null;
        }
        else
        {
            ConstantsApp.dispatchFlowEvent(FLOW.LEVEL_REQUIREMENTS_OPEN);
        }
    }
    else
    {
        if(WMCloud.instance.getInt(CLOUD.INT_LEVEL) == pEvent.data.getInt("level"))
        {
            Debug.Log("hey!!");
        }
        // The choice is stored in INT_LEVEL and as the world's selectedLevel, then saved.
        // _openLevelSelectScreen restores it the next time this world opens.
        WMCloud.instance.setInt(CLOUD.INT_LEVEL, pEvent.data.getInt("level"));
        SaveData.savedGame.worlds[WMCloud.instance.getInt(CLOUD.INT_WORLD)].selectedLevel = WMCloud.instance.getInt(CLOUD.INT_LEVEL);
        SaveData.Save();

        _bestTime.setText(toCheck.complete == true ? toCheck.bestTime.ToString() + "s" : "--");
        _bestKills.setText(toCheck.complete == true ? toCheck.bestKills.ToString() : "--");
        _bestHeads.setText(toCheck.complete == true ? toCheck.bestHeads.ToString() : "--");
        _bestCombo.setText(toCheck.complete == true ? toCheck.bestCombo.ToString() : "--");
        _bestScore.setText(toCheck.complete == true ? toCheck.bestScore.ToString() : "--");
        _perfectScore.setText(toCheck.perfectScore.ToString());
        if(toCheck.perfect == true)
        {
            _scoreStar.alpha = 1;
        }
        else
        {
            _scoreStar.alpha = 0;
        }
        _displayLevelStars.displayStars(toCheck.stars, toCheck.perfect);

        for(int i = 0; i < _buttonOverlays.Count; i ++)
        {
            if(i == WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1)
            {
                // If another banner's highlight was blinking, it fades out in 0.05 seconds before
                // the new one becomes the blink target and fades to 0.5.
                if(_animatingOverlay != null && _animatingOverlay != _buttonOverlays[WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1])
                {
                    _tween.tween(_animatingOverlay, 0.05f, new Dictionary<string, float>()
                    {
                        { "alpha", 0 }
                    }, true, EASE.EASE_OUT);

                    _animatingOverlay = _buttonOverlays[WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1];
                    _tween.tween(_animatingOverlay, 0.45f, new Dictionary<string, float>()
                    {
                        { "alpha", 0.5f }
                    }, true, EASE.EASE_IN).onComplete(_blinkOverlayOut);
                }
                else
                {
                    _animatingOverlay = _buttonOverlays[WMCloud.instance.getInt(CLOUD.INT_LEVEL) - 1];
                    _tween.tween(_animatingOverlay, 0.45f, new Dictionary<string, float>()
                    {
                        { "alpha", 0.5f }
                    }, true, EASE.EASE_IN).onComplete(_blinkOverlayOut);
                }
            }
            else
            {
                _buttonOverlays[i].alpha = 0;
            }
        }

        // The drop icons are laid out the same way as in _openLevelSelectScreen: one drop centred
        // at RIGHT_X, or two drops 60 units either side of it.
        int numDrop = 0;
        if(toCheck.weaponUnlock != WEAPON.NONE)
        {
            numDrop ++;
        }
        if(toCheck.weaponPerfect != WEAPON.NONE)
        {
            numDrop ++;
        }

        switch(numDrop)
        {
            case 0:
                _iconCompleteUnlocked.alpha   = 0;
                _iconPerfectUnlocked.alpha    = 0;
                break;
            case 1:
                if(toCheck.weaponUnlock != WEAPON.NONE)
                {
                    _iconCompleteUnlocked.alpha     = 1;
                    _iconCompleteUnlocked.pos.x     = RIGHT_X;
                    _iconComplete.pos.x             = RIGHT_X;
                    _iconPerfectUnlocked.alpha      = 0;
                }
                else
                {
                    _iconCompleteUnlocked.alpha     = 0;
                    _iconPerfectUnlocked.alpha      = 1;
                    _iconPerfectUnlocked.pos.x      = RIGHT_X;
                    _iconPerfect.pos.x              = RIGHT_X;
                }
                break;
            case 2:
                _iconCompleteUnlocked.alpha     = 1;
                _iconCompleteUnlocked.pos.x     = RIGHT_X - 60;
                _iconComplete.pos.x             = RIGHT_X - 60;
                _iconPerfectUnlocked.alpha      = 1;
                _iconPerfectUnlocked.pos.x      = RIGHT_X + 60;
                _iconPerfect.pos.x              = RIGHT_X + 60;
                break;
        }

        _iconComplete.alpha   = 0;
        _iconPerfect.alpha    = 0;
        if(toCheck.weaponUnlock != WEAPON.NONE && SaveData.savedGame.weapons[toCheck.weaponUnlock].unlocked == false)
        {
            _iconComplete.alpha = 1;
        }
        if(toCheck.weaponPerfect != WEAPON.NONE && SaveData.savedGame.weapons[toCheck.weaponPerfect].unlocked == false)
        {
            _iconPerfect.alpha     = 1;
        }

        // Unlike the delayed code in _openLevelSelectScreen, this branch also unlocks fight when
        // the requirements pass, so switching from a failing level to a passing one re-enables it.
        LevelDef theLevel = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][WMCloud.instance.getInt(CLOUD.INT_LEVEL)];
        _checkLevelRequirements(theLevel);
        if (theLevel.checkLevelRequirements(SaveData.savedGame.currWeapon.type, SaveData.savedGame.currWeapon.weaponClass, SaveData.savedGame.currWeapon.getTierCurrent()) == false)
        {
            _flagFightDisabled = true;
            _btnFight.alpha  = 1.0f;
            _btnFight.setSprite(SPRITE.button_round_large_sword_off);
            _btnFightLock.alpha = 1.0f;

            _btnFight.stopBounce();
            _btnCraft.startBounce();
        }
        else
        {
            _flagFightDisabled = false;
            _btnFight.setSprite(SPRITE.button_round_large_sword);
            _btnFightLock.alpha = 0;

            _btnFight.startBounce();
            _btnCraft.stopBounce();
        }
        theLevel = null;
    }
}
}
