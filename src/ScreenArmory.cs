/*
 * Runs the armory screen, which shows one weapon at a time from a browsable list and lets the
 * player step through it with arrows, type tabs or horizontal swipes, read stats or lore, craft,
 * fight or leave. _buildScreen creates every element once and ends by calling _setWeapon. Every
 * later change of selection also goes through _setWeapon, which writes the chosen WeaponDef into
 * SaveData.savedGame.currWeapon. The helpers that build names, costs, textures, tiers and the
 * craft button all read that field, so they must run after it is set. _tweensFinished blocks a new
 * selection until a slide tween completes, and _inputLocked blocks input once the screen starts to
 * leave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen for browsing, inspecting and crafting weapons; its state is read from and written to
/// SaveData.savedGame and WMCloud.instance.
/// </summary>
public class ScreenArmory : ScreenBase
{	
	/// <summary>
	/// True while the lore panel replaces the stats panel; while set, the weapon model is hidden
	/// and a tap on the weapon closes the lore instead of zooming.
	/// </summary>
	private bool _loreOpen;
    /// <summary>
    /// Cleared at the start of _setWeapon and set again when any of its slide tweens completes;
    /// arrows, tabs, pointer input and _setWeapon itself return early while it is false.
    /// </summary>
    private bool _tweensFinished;
	/// <summary>
	/// Set when the player leaves through back, collection, craft or fight, so later clicks and
	/// pointer events are ignored; only _buildScreen clears it.
	/// </summary>
	private bool _inputLocked;
	
	/// <summary>
	/// Reset in every update and set by the first handled pointer event, so _onEventInput acts on
	/// at most one event per frame.
	/// </summary>
	private bool _gotInput;
	/// <summary>
	/// True while the weapon is zoomed for inspection; flipped at the end of toggleInspectMode.
	/// </summary>
	private bool _inspectMode;
	
	/// <summary>
	/// Pointer travel summed from the DOWN event; on UP a total below _MIN_DIST_DONT_EXPAND_WEAPON
	/// counts as a tap rather than a drag.
	/// </summary>
	private float _distanceDragged;
    
    /// <summary>
    /// Viewport position at z 0 of the latest handled pointer event, used for the weapon and stats
    /// hit tests.
    /// </summary>
    private WMPoint _inputPoint;
    
    /// <summary>
    /// Index shown before the current change; _setWeapon compares it with _weaponIndex to choose
    /// the slide direction. Sentinel values -1, Count and -10 force a direction on wraparound or
    /// tab jumps.
    /// </summary>
    private int _oldIndex;
    /// <summary>
    /// Position of the selected weapon in availableWeapons, not in Database.weapons.
    /// </summary>
    private int _weaponIndex;
    
    /// <summary>
    /// Most recent unlocked weapon that was selected; when the player leaves on a locked weapon
    /// through back or fight, it is written back as currWeapon.
    /// </summary>
    private WeaponDef _lastUnlockedWeapon;
    
    /// <summary>
    /// Weapon model that is currently on screen; replaced by a new element each time _setWeapon
    /// runs.
    /// </summary>
    private BobbingWeapon _currentWeapon;
    private TextElement _currentWeaponName;
    
    /// <summary>
    /// Shine particle systems belonging to the current weapon; null while a locked weapon is shown.
    /// </summary>
    private ParticleSystem[] _currentParticleSystem;
    
    /// <summary>
    /// Outgoing weapon and name elements; _tweenWeaponElement destroys them when their slide-out
    /// tween completes.
    /// </summary>
    private Element _oldWeapon;
    private TextElement _oldWeaponName;
    
    /// <summary>
    /// True from a mouse DOWN until UP, or until a swipe changes the weapon, so a single drag
    /// changes the weapon at most once.
    /// </summary>
    private bool _swipeStarted;
    
    // ELEMENTS:
    
    private Element _tray;
    /// <summary>
    /// The three frames are moved as units by the lore and inspect toggles.
    /// </summary>
    private Element _topFrame;
    private Element _bottomFrame;
    private Element _overFrame;
    
    /// <summary>
    /// Each tab carries a "weapon_type" dispatch value that _onTabClicked reads.
    /// </summary>
    private ButtonBase _tabSword;
    private ButtonBase _tabAxe;
    private ButtonBase _tabSpear;
    
    /// <summary>
    /// Highlight overlays on the tabs; _setTabGlow makes one of them opaque for sword, axe or
    /// spear.
    /// </summary>
    private Element _tabSwordGlow;
    private Element _tabAxeGlow;
    private Element _tabSpearGlow;
    
    /// <summary>
    /// Stats and lore trays sit at the same spot and are cross-faded by _onLoreClicked.
    /// </summary>
    private Element _weaponInfoTray;
    private Element _weaponLoreTray;
    
    private DisplayWeaponStats _weaponStats;
    
    /// <summary>
    /// Lore sprite, lore text and special-info container are deleted and rebuilt by every
    /// _setWeapon call.
    /// </summary>
    private Element _loreScrolls;
    private Element _loreTexts;
    private Element _weaponSpecialInfo;
    
    /// <summary>
    /// Holds the XP bar; _upgradeXp is the masked fill whose mask width update sets from _barScale
    /// on every frame.
    /// </summary>
    private Element _upgradeBarContainer;
    private Element _upgradeXp;
	
	/// <summary>
	/// Visible width of the XP fill in units, from 0 to 442; tweened through the barScale property.
	/// </summary>
	private float _barScale;
	
	private TextLocalized _tierText;
	
	/// <summary>
	/// Gem sprite and label for the weapon class, swapped in _setWeapon.
	/// </summary>
	private Element _tierGem;
	private TextLocalized _tierGemText;
	
	private TextElement _tierExpText;
    
    /// <summary>
    /// Four tier badges stacked at one position; only the badge at index tier minus one is opaque.
    /// </summary>
    private List<Element> _weaponTiers;
    
    /// <summary>
    /// Cost labels; _tweenTextElement identifies each by reference to pick the matching cost
    /// getter.
    /// </summary>
    private TextElement _costCoins;
    private TextElement _costBronze;
    private TextElement _costIron;
    private TextElement _costSteel;
    
    private TextElement _weaponIndexText;
    
    private TextElement _inspectText;
    
    private ButtonBase _btnBack;
    private ButtonBase _btnExitInspect;
    
    /// <summary>
    /// Collection, craft and fight buttons; the craft and fight lock overlays are shown by setting
    /// their alpha.
    /// </summary>
    private ButtonBase _btnCollection;
    
    private ButtonBase _btnCraft;
    private Element _btnCraftLock;
    
    private ButtonBase _btnFight;
    private Element _btnFightLock;
    
    private ButtonBase _btnLore;
    
    /// <summary>
    /// Arrow buttons carry a "left" bool that _onClickArrow reads to step the index down or up.
    /// </summary>
    private ButtonBase _arrowLeft;
    private ButtonBase _arrowRight;
    
    /// <summary>
    /// Database.weapons minus any IAP weapon whose save entry is still locked; its order defines
    /// every index on this screen.
    /// </summary>
    private List<WEAPON> availableWeapons;
    
    // CONSTANTS:
    
    // Minimum distance a swipe has to move before it actually counts as a swipe:
    private float _MIN_SWIPE_DIST_TO_CHANGE_WEAPON;
    
    // Minimum distance a swipe has to move for it not be be counted as a tap to zoom in:
    private float _MIN_DIST_DONT_EXPAND_WEAPON;
    
    // Main Constructor:
	public ScreenArmory(SCREEN pId, Transform pParent) : base(pId, pParent)
	{
	}
	
	/// <summary>
	/// Drops the screen's references to its elements, lists and WeaponDefs, then hands over to
	/// base.dispose.
	/// </summary>
	public override void dispose()
	{
        _inputPoint = null;
        
        _lastUnlockedWeapon = null;
        
        _currentWeapon = null;
        _currentWeaponName = null;
        
        _currentParticleSystem = null;
                
        _oldWeapon = null;
        _oldWeaponName = null;
        
        _tray = null;
        _topFrame = null;
        _bottomFrame = null;
        _overFrame = null;
        
        _tabSword = null;
        _tabAxe = null;
        _tabSpear = null;
        
        _tabSwordGlow = null;
        _tabAxeGlow = null;
        _tabSpearGlow = null;
        
        _weaponInfoTray = null;
        _weaponLoreTray = null;
        
        _weaponStats = null;
        
        _loreScrolls = null;
        _loreTexts = null;
        _weaponSpecialInfo = null;
        
        _upgradeBarContainer = null;
        _upgradeXp = null;
		
		_tierText = null;
		
		_tierGem = null;
        _tierGemText = null;
		
		_tierExpText = null;
        
        // Null-checked because the list exists only after _buildScreen has run.
        if (_weaponTiers != null)
        {
            _weaponTiers.Clear();
            _weaponTiers = null;
        }
        
        _costCoins = null;
        _costBronze = null;
        _costIron = null;
        _costSteel = null;
        
        _weaponIndexText = null;
        
        _inspectText = null;
        
        _bottomFrame = null;
        _weaponInfoTray = null;
        _weaponLoreTray = null;
        _weaponStats = null;
        _loreScrolls = null;
        _loreTexts = null;
        
        _btnBack = null;
        _btnExitInspect = null;
        
        _btnCollection = null;
        
        _btnCraft = null;
        _btnCraftLock = null;
        
        _btnFight = null;
        _btnFightLock = null;
        
        _btnLore = null;
    
        _arrowLeft = null;
        _arrowRight = null;
        
        availableWeapons = null;
        
		base.dispose();
	}
	
	/// <summary>
	/// Builds every element once, computes the swipe thresholds and then calls _updateCraftButton
	/// and _setWeapon. Those two calls read the cost labels, stats, lock overlays, lore elements
	/// and _inspectText, so they must stay after everything else is created.
	/// </summary>
	protected override void _buildScreen()
	{
        // The list is built as a copy, so the removals below leave Database.weapons unchanged.
        availableWeapons = new List<WEAPON>(Database.weapons);
        
        // Locked IAP weapons are taken out of the browsable list, while other locked weapons stay
        // in it and are shown with the locked look.
        foreach (WEAPON iap in Database.iaps)
        {
            if(!SaveData.savedGame.weapons[iap].unlocked)
            {
                availableWeapons.Remove(iap);
            }
        }
        
		ConstantsEvent.fadeScreenIn(null);
        
        // Starts as true so that the _setWeapon call at the end of this method is not rejected.
        _tweensFinished = true;
        
        _loreOpen = false;
        
		_inputLocked = false;
		
        _inputPoint = new WMPoint(0, 0, 0);

        // With _oldIndex 0, the first _setWeapon slides in from the side when the saved weapon is
        // at index 1, and drops in vertically for any other index.
        _oldIndex = 0;
        
        // Set the armory to open on the player's current weapon:
        _weaponIndex = _getIndexFromWeaponDef();
        
        // Stores the selected weapon's type as an int minus one; _setWeapon writes the same value
        // after every change.
        WMCloud.instance.setInt(CLOUD.INT_CRAFTING_WEAPON_TYPE, (int)_getWeaponDefFromIndex().type - 1);
        
        // Get the players last unlocked weapon, in case the weapon they go is not unlocked:
        _lastUnlockedWeapon = _getWeaponDefFromIndex();
        
        // If the saved weapon is locked, the fallback is the first browsable weapon, so
        // availableWeapons must hold at least one entry here.
        if (!_lastUnlockedWeapon.unlocked)
        {
            _lastUnlockedWeapon = SaveData.savedGame.weapons[availableWeapons[0]];
        }
        
        _swipeStarted = false;
        
        
        // POPULATE THE BACKGROUND:
        
        _tray = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 600, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        // The background scales with stage width; a STAGE_WIDTH of 1024 gives 1024/1024*1.2 = 1.2.
        _tray.addElement(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0, 0, 1000, 0, 0, 0, ConstantsApp.STAGE_WIDTH/1024f*1.2f, 0, 0, 0, "Default", 1));

        // The top frame sits at -STAGE_CENTER_Y; inspect mode moves it to 1.5 times that value and
        // leaving inspect mode moves it back.
        _topFrame = _tray.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_top_1, "Element", 0, -ConstantsApp.STAGE_CENTER_Y, -652, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        // The x positions of these displays (-350 coins, -105 bronze, 70 iron, 245 steel) are
        // reused by the _spawnParticles calls in _onCraftClicked.
        _topFrame.addElement(new DisplayCoins(true, _tween, -350, 43, 1f));
        _topFrame.addElement(new DisplayBronze(true, _tween, -105, 43, 1f));
        _topFrame.addElement(new DisplayIron(true, _tween, 70, 43, 1f));
        _topFrame.addElement(new DisplaySteel(true, _tween, 245, 43, 1f));
        
        _tabSword = _topFrame.addElement(new ButtonBase(_tween, SPRITE.button_tab_blank, string.Empty, -180, 125, 20, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
        _tabSword.addElement(new Element(ASSET.NONE, SPRITE.button_tab_sword, "Element", 0, -4, -3, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        // The weapon type enum is stored as an int and cast back in _onTabClicked.
        _tabSword.addDispatchData("weapon_type", (int)TYPE_WEAPON.SWORD);
        _tabSword.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onTabClicked);
        _tween.tween(_tabSword, 0, new Dictionary<string, float>() {{ "alpha", 1}}, true, EASE.LINEAR);
        
        _tabAxe = _topFrame.addElement(new ButtonBase(_tween, SPRITE.button_tab_blank, string.Empty, 0, 125, 20, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
        _tabAxe.addElement(new Element(ASSET.NONE, SPRITE.button_tab_axe, "Element", 0, -4, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tabAxe.addDispatchData("weapon_type", (int)TYPE_WEAPON.AXE);
        _tabAxe.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onTabClicked);
        _tween.tween(_tabAxe, 0, new Dictionary<string, float>() {{ "alpha", 1}}, true, EASE.LINEAR);
        
        _tabSpear = _topFrame.addElement(new ButtonBase(_tween, SPRITE.button_tab_blank, string.Empty, 180, 125, 20, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
        _tabSpear.addElement(new Element(ASSET.NONE, SPRITE.button_tab_spear, "Element", 0, -4, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tabSpear.addDispatchData("weapon_type", (int)TYPE_WEAPON.SPEAR);
        _tabSpear.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onTabClicked);
        _tween.tween(_tabSpear, 0, new Dictionary<string, float>() {{ "alpha", 1}}, true, EASE.LINEAR);
        
        // Glows are added after the icons as children of the tabs, and _setTabGlow sets their
        // alpha.
        _tabSwordGlow = _tabSword.addElement(new Element(ASSET.NONE, SPRITE.button_tab_glow, "Element", 0, 0, -4, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tabSwordGlow.addElement(new Element(ASSET.NONE, SPRITE.button_tab_sword_white, "Element", 0, -4, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        _tabAxeGlow = _tabAxe.addElement(new Element(ASSET.NONE, SPRITE.button_tab_glow, "Element", 0, 0, -4, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tabAxeGlow.addElement(new Element(ASSET.NONE, SPRITE.button_tab_axe_white, "Element", 0, -4, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        _tabSpearGlow = _tabSpear.addElement(new Element(ASSET.NONE, SPRITE.button_tab_glow, "Element", 0, 0, -4, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tabSpearGlow.addElement(new Element(ASSET.NONE, SPRITE.button_tab_spear_white, "Element", 0, -4, -5, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        // The initial highlight follows the saved weapon's type; _setWeapon resets it from the
        // selected index.
        _setTabGlow(SaveData.savedGame.currWeapon.type);
        
        _weaponIndexText = _topFrame.addElement(new TextElement(_getWeaponIndexText(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 315, 135, -5, 0, 0, 0, 1, 0, 0, 0, string.Empty));
       
        // Initial weapon model; the _setWeapon call at the end of the build treats it as the
        // outgoing weapon and destroys it after its slide.
        _currentWeapon = _tray.addElement(new BobbingWeapon(_getWeaponAsset(), SPRITE.NONE, string.Empty, 0, -60, -200, 276, 84, 0, 1.3f, 0, 0, 0, "Default", 1));
        
        // Must run after _currentWeapon is assigned, because it sets that element's material.
        _setCurrentWeaponTextureBasedOnUpgradeLevel();
        
        _currentWeaponName = _tray.addElement(new TextLocalized(_getWeaponName(), FONT.Butch_Sundance, TextAnchor.MiddleCenter, 0, 0, 0, 0, -185, -750, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        
        _bottomFrame = _tray.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_bottom_1, "Element", 0, ConstantsApp.STAGE_CENTER_Y, -652, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        _overFrame = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, -652, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        _weaponInfoTray = _overFrame.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _weaponLoreTray = _overFrame.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, ConstantsApp.STAGE_CENTER_Y, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        // The lore tray starts transparent so that the stats panel shows first.
        _weaponLoreTray.alpha = 0;
        
        // On cramped layouts the frames shrink by 5% and the over-frame moves down by 20;
        // toggleInspectMode uses the same 20 when it restores the over-frame.
        if (ConstantsApp.isCramped())
        {
            _bottomFrame.scale *= .95f;
            _overFrame.scale *= .95f;
            _overFrame.pos.y += 20f;
        }
        
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", -265, 110 - ConstantsApp.STAGE_CENTER_Y, -5, 0, 0, 0, .75f, 0, 0, 0, "Default", 1));
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.button_crafting_frame, "Element", -330, -115, -3, 0, 0, 0, 1f, 0, 0, 0, "Default", 1));
        
        _weaponStats = _weaponInfoTray.addElement(new DisplayWeaponStats(_tween, -78, -112, -3, true));
        // Stats for the saved weapon; _setWeapon and _updateCraftButton refresh them for each
        // selection.
        _weaponStats.changeValues(SaveData.savedGame.currWeapon, false);
        
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.material_coin, "Element", -284, -170, -4, 0, 0, 0, .6f, 0, 0, 0, "Default", 1));
        // Left-anchored so the number starts just right of its material icon at x -284/-285.
        _costCoins = _weaponInfoTray.addElement(new TextElement(_getWeaponCostCoins(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -255, -167, -5, 0, 0, 0, .85f, 0, 0, 0, string.Empty));
        _costCoins.setAnchor(TextAnchor.MiddleLeft);
        
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.material_bronze, "Element", -285, -128, -4, 0, 0, 0, .6f, 0, 0, 0, "Default", 1));
        _costBronze = _weaponInfoTray.addElement(new TextElement(_getWeaponCostBronze(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -255, -125, -5, 0, 0, 0, .85f, 0, 0, 0, string.Empty));
        _costBronze.setAnchor(TextAnchor.MiddleLeft);
        
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.material_iron, "Element", -285, -91, -4, 0, 0, 0, .6f, 0, 0, 0, "Default", 1));
        _costIron = _weaponInfoTray.addElement(new TextElement(_getWeaponCostIron(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -255, -87, -5, 0, 0, 0, .85f, 0, 0, 0, string.Empty));
        _costIron.setAnchor(TextAnchor.MiddleLeft);
        
        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.material_titanium, "Element", -285, -53, -4, 0, 0, 0, .6f, 0, 0, 0, "Default", 1));
        _costSteel = _weaponInfoTray.addElement(new TextElement(_getWeaponCostSteel(), TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, -255, -49, -5, 0, 0, 0, .85f, 0, 0, 0, string.Empty));
        _costSteel.setAnchor(TextAnchor.MiddleLeft);
        
        // Initial lore elements; _setWeapon deletes and rebuilds all three.
        _loreScrolls = _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.weapon_lore_unlocked, "Element", -87, -120, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _loreTexts = _weaponLoreTray.addElement(new TextLocalized(_getWeaponLore(), FONT.Avenir_White, TextAnchor.MiddleLeft, 0, 0, 510, -30, -116.8f, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        _weaponSpecialInfo = _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 1));

        _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.ui_frame_scrolling_bar, "Element", 0, -340, -3, 0, 0, 0, 1, 0, .5f, 0, "Default", 1));
        
        _btnBack = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X+70, -ConstantsApp.STAGE_CENTER_Y+70, -655, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
        _btnBack.addElement(new Element(ASSET.NONE, SPRITE.button_icon_home, "Element", 0, 0, -1f, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _btnBack.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBackClicked);

        if (ConstantsApp.isCramped())
        {
            // Dividing by .97 pushes the button about 3% further from the centre; an x of -400
            // becomes about -412.4.
            _btnBack.pos.x /= .97f;
            _btnBack.pos.y /= .97f;
            _btnBack.setScale(.9f, .9f);
        }
        
        // Occupies the same spot as the home button; toggleInspectMode swaps which of the two is
        // enabled and visible.
        _btnExitInspect = _tray.addElement(new ButtonBase(_tween, SPRITE.button_hexagon_small_blank, string.Empty, -ConstantsApp.STAGE_CENTER_X+70, -ConstantsApp.STAGE_CENTER_Y+70, -650, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
        _btnExitInspect.addElement(new Element(ASSET.NONE, SPRITE.button_icon_back, "Element", 0, 0, -1f, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        if (ConstantsApp.isCramped())
        {
            _btnExitInspect.pos.x /= .97f;
            _btnExitInspect.pos.y /= .97f;
            _btnExitInspect.setScale(.9f, .9f);
        }
        
        _btnExitInspect.disable();
        _btnExitInspect.alpha = 0;
        
        _btnCollection = _tray.addElement(new ButtonBase(_tween, SPRITE.weapon_collection_unselected, string.Empty, ConstantsApp.STAGE_CENTER_X-75, -ConstantsApp.STAGE_CENTER_Y+75, -655, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
        _btnCollection.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onCollectionClicked);

        if (ConstantsApp.isCramped())
        {
            _btnCollection.pos.x /= .97f;
            _btnCollection.pos.y /= .97f;
            _btnCollection.setScale(.9f, .9f);
        }
        
        // The lock overlay starts hidden; _updateCraftButton shows it when the weapon is locked or
        // resources are short.
        _btnCraft = _overFrame.addElement(new ButtonBase(_tween, SPRITE.button_round_large_anvil, string.Empty, -412, 272, -7, 0, 0, 0, .969f, 0, 0, 0, false, SOUND.flesh_sword_stab_01));
        _btnCraft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onCraftClicked);
        _btnCraftLock = _btnCraft.addElement(new Element(ASSET.NONE, SPRITE.button_round_large_no, "Element", 0, 0, -7, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _btnCraftLock.alpha = 0;

        _weaponInfoTray.addElement(new Element(ASSET.NONE, SPRITE.button_crafting_frame, "Element", 412, -30, -3, 0, 0, 90, 1f, 0, 0, 0, "Default", 1));
        
        _btnFight = _overFrame.addElement(new ButtonBase(_tween, SPRITE.button_round_large_sword, string.Empty, 412, 268, -7, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
        _btnFight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onFightClicked);
        _btnFightLock = _btnFight.addElement(new Element(ASSET.NONE, SPRITE.button_round_large_no, "Element", 0, 0, -7, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _btnFightLock.alpha = 0;
        
        // Sits on the bottom frame, so it moves with that frame when lore or inspect mode slide
        // it.
        _btnLore = _bottomFrame.addElement(new ButtonBase(_tween, SPRITE.weapon_lore_unselected, string.Empty, 355, 120 - ConstantsApp.STAGE_CENTER_Y, -6, 0, 0, 0, 1, 0, 0, 0, false, SOUND.metal_sword_hone3));
        _btnLore.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onLoreClicked);
        
        _arrowLeft = _tray.addElement(new ButtonBase(_tween, SPRITE.scroll_arrow, string.Empty, -ConstantsApp.STAGE_CENTER_X+75, -51.4f, -650, 0, 0, 0, 1, 0, 0, 0, false, SOUND.NONE));
        _arrowLeft.addDispatchData("left", true);
        _arrowLeft.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onClickArrow);

        // The right arrow reuses the same sprite rotated by 180.
        _arrowRight = _tray.addElement(new ButtonBase(_tween, SPRITE.scroll_arrow, string.Empty, ConstantsApp.STAGE_CENTER_X-75, -51.4f, -650, 0, 0, 180, 1, 0, 0, 0, false, SOUND.NONE));
        _arrowRight.addDispatchData("left", false);
        _arrowRight.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onClickArrow);
        
        // Badges are added in tier order, so the list index equals the tier minus one.
        _weaponTiers = new List<Element>();
        _weaponTiers.Add(_bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.level_tier_1, "Element", -160, 120 - ConstantsApp.STAGE_CENTER_Y, -25, 0, 0, 0, .85f, 0, 0, 0, "Default", 1)));
        _weaponTiers.Add(_bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.level_tier_2, "Element", -160, 120 - ConstantsApp.STAGE_CENTER_Y, -25, 0, 0, 0, .85f, 0, 0, 0, "Default", 1)));
        _weaponTiers.Add(_bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.level_tier_3, "Element", -160, 120 - ConstantsApp.STAGE_CENTER_Y, -25, 0, 0, 0, .85f, 0, 0, 0, "Default", 1)));
        _weaponTiers.Add(_bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.level_tier_4, "Element", -160, 120 - ConstantsApp.STAGE_CENTER_Y, -25, 0, 0, 0, .85f, 0, 0, 0, "Default", 1)));

        // Only the badge for the saved tier is shown; at tier 2 only index 1 is opaque.
        for (int i = 0; i < _weaponTiers.Count; i++)
        {
            if (i == SaveData.savedGame.currWeapon.getTierCurrent() - 1)
            {
                _weaponTiers[i].alpha = 1;
            }
            else
            {
                _weaponTiers[i].alpha = 0;
            }
        }
        
        // Localisation key built from the tier, e.g. "tier_3".
        _tierText = _bottomFrame.addElement(new TextLocalized("tier_" + SaveData.savedGame.currWeapon.getTierCurrent(), FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -160, 121.0f-ConstantsApp.STAGE_CENTER_Y, -35, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        
        // Starts as common/green; _setWeapon picks the sprite and key from the selected weapon's
        // class.
        _tierGem = _bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.weapon_class_green, "Element", -240, -275, -1.4f, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.crafting_result_text_bg, "Element", -270, -225, -2, 0, 0, 0, 1, .5f, .4f, 0, "Default", 1));
        _tierGemText = _bottomFrame.addElement(new TextLocalized("armory_class_common", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -270, -225f, -3, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        
        _upgradeBarContainer = _bottomFrame.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 17, -ConstantsApp.STAGE_CENTER_Y-10f, -9, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _tierExpText = _upgradeBarContainer.addElement(new TextElement(string.Empty, TextAnchor.MiddleCenter, 0, 0, 0, FONT.Avenir_White, string.Empty, 56, 131, -25, 0, 0, 0, 1, 0, 0, 0, string.Empty)) as TextElement;
        _tierExpText.scale = .7f;
        
        // Initial mask width is XP over the tier maximum times 442, e.g. 30/120 gives 110.5;
        // update then overrides it from _barScale.
        _upgradeXp = new Element(ASSET.masked_bar, SPRITE.NONE, "Element", -145, 135, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 1);
        _upgradeXp.spriteMask.size = new Vector2((((float)SaveData.savedGame.currWeapon.getTierXP() / (float)SaveData.savedGame.currWeapon.getTierXPMax()) * 442), 62);
        // Puts the fill sprite onto the masked bar's renderer.
        _upgradeXp.root.GetComponentInChildren<SpriteRenderer>().sprite = WMCloud.instance.assets.getSprite(SPRITE.xp_bar_fill_sm);
        _upgradeBarContainer.addElement(_upgradeXp);
        _upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.transition_score_meter_3, "Element", 58, 130, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        _upgradeBarContainer.addElement(new Element(ASSET.NONE, SPRITE.transition_score_meter_1, "Element", 58, 130, -5, 0, 0, 0, 1, 0, 0, 0f, "Default", 1));
        _tierExpText.setText(SaveData.savedGame.currWeapon.getTierXP() + " / " + SaveData.savedGame.currWeapon.getTierXPMax());
        _animateXPBar();
        
        _addCursorButton(_btnBack, true, -130, 0);
        _addCursorButton(_btnCraft, true, -130, 0);
        _addCursorButton(_btnFight, true, -130, 0);
        _addCursorButton(_tabSword, true, -130, 0);
        _addCursorButton(_tabAxe, true, -130, 0);
        _addCursorButton(_tabSpear, true, -130, 0);
		_addCursorButton(_btnLore, true, -130, 0);
        
        // Hint at half alpha; it is hidden for locked weapons and during inspect mode.
        _inspectText = _tray.addElement(new TextLocalized("tap_to_zoom", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, 80, 0, 0, 0, 0, 1, 0, 0, 0, string.Empty)) as TextLocalized;
        _inspectText.alpha = .5f;
        
        // SET CONSTANTS:
        _MIN_SWIPE_DIST_TO_CHANGE_WEAPON = .15f*Screen.width;
        // Thresholds in screen pixels; on a 1920x1080 screen a swipe needs more than 288 and a tap
        // must stay under 21.6.
        _MIN_DIST_DONT_EXPAND_WEAPON = .02f*Screen.height;
		
		// _setWeapon calls this again after switching weapons; this first call runs before that
		// switch.
		_updateCraftButton();
        _setWeapon();
        
        // Opens the rating flow at most once per raised flag, because the flag is cleared right
        // after whether or not it was set.
        if (WMCloud.instance.getBool(CLOUD.BOOL_SHOW_RATE_US))
        {
            ConstantsApp.dispatchFlowEvent(FLOW.RATE_US_OPEN);
            SaveData.savedGame.seeDaily();
        }
        
        WMCloud.instance.setBool(CLOUD.BOOL_SHOW_RATE_US, false);
        
        // Starts the menu music only when it is not already playing, so reopening the armory does
        // not restart it.
        if (!WMCloud.instance.sound.isPlaying(SOUND.maa_music_menu))
        {
            WMCloud.instance.sound.playMusic(SOUND.maa_music_menu, 0.2f, true);
        }
	}
	
    /// <summary>
    /// Lets the tween engine animate _barScale by the name "barScale"; update copies the value into
    /// the mask each frame.
    /// </summary>
    public float barScale
	{
		get { return _barScale; }
		
		set { _barScale = value; }
	}
	
	/// <summary>
	/// Grows the XP bar from zero toward XP/XPMax*442 over 0.15 s and refreshes the tier and XP
	/// labels; for example 50/200 gives 110.5. The target is capped at 442 and forced to 442 at
	/// tier 4.
	/// </summary>
	private void _animateXPBar()
	{
		float maxWidth = ((float)SaveData.savedGame.currWeapon.getTierXP() / (float)SaveData.savedGame.currWeapon.getTierXPMax() * 442);
		
		if (maxWidth >= 442 || SaveData.savedGame.currWeapon.getTierCurrent() == 4)
		{
			maxWidth = 442;
		}
		
		// The reset to 0 makes every call animate from an empty bar, even when the value did not
		// change.
		_barScale = 0;
		
		int tier = SaveData.savedGame.currWeapon.getTierCurrent();
		
		_tierText.setText("tier_" + tier);
		
		// At the top tier the XP label is blanked and the bar fills almost at once, and the method
		// returns before the normal tween.
		if (tier == 4)
		{
			_tierExpText.setText(string.Empty);
			_tween.tween(this, 0.0001f, new Dictionary<string, float>() {{ "barScale", 442 }}, true, EASE.LINEAR);
			return;
		}
		else
		{
			_tierExpText.setText(SaveData.savedGame.currWeapon.getTierXP() + " / " + SaveData.savedGame.currWeapon.getTierXPMax());
		}
		
		_tween.tween(this, 0.15f, new Dictionary<string, float>() {{ "barScale", maxWidth }}, true, EASE.LINEAR);
	}
	
	/// <summary>
	/// Maps a weapon class to its localisation key; any other class yields an empty string.
	/// </summary>
	private string _getWeaponClassString(WEAPON_CLASS pClass)
	{
		string classString = string.Empty;
		
		switch (pClass)
		{
			case WEAPON_CLASS.UNCOMMON:
				classString = "class_uncommon";
				break;
			case WEAPON_CLASS.COMMON:
				classString = "class_common";
				break;
			case WEAPON_CLASS.RARE:
				classString = "class_rare";
				break;
			case WEAPON_CLASS.LEGENDARY:
				classString = "class_legendary";
				break;
		}
		
		return classString;
	}
	
	/// <summary>
	/// Tints the element green, blue, magenta or orange by the saved weapon's class; other classes
	/// leave the tint unchanged.
	/// </summary>
	private void _setWeaponClassTint(Element pElement)
	{
		switch (SaveData.savedGame.currWeapon.weaponClass)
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
				_colorTint(pElement, 1, .5f, 0);
				break;
		}
	}
	
	/// <summary>
	/// Uses the same class colours as _setWeaponClassTint, applied to the shine particles.
	/// </summary>
	private void _setWeaponParticleTint()
	{
		switch (SaveData.savedGame.currWeapon.weaponClass)
		{
			case WEAPON_CLASS.COMMON:
				_colorTintParticles(0, 1, 0);
				break;
			case WEAPON_CLASS.UNCOMMON:
				_colorTintParticles(0, 0, 1);
				break;
			case WEAPON_CLASS.RARE:
				_colorTintParticles(1, 0, 1);
				break;
			case WEAPON_CLASS.LEGENDARY:
				_colorTintParticles(1, .5f, 0);
				break;
		}
	}
	
	/// <summary>
	/// Needs _currentParticleSystem to be set; its only caller runs right after that array is
	/// assigned. Alpha is fixed at .25.
	/// </summary>
	void _colorTintParticles(float pR, float pG, float pB)
	{
		foreach (ParticleSystem ps in _currentParticleSystem)
		{
			ps.startColor = new Color(pR, pG, pB, .25f);
		}
	}
	
	/// <summary>
	/// Opening and closing complete at once, with no transition of their own.
	/// </summary>
	protected override void _openScreen()
    {
        _onOpenComplete();
    }
    
    protected override void _closeScreen()
    {
        _onCloseComplete();
    }
	
	public override void update(float dt)
	{
		base.update(dt);
		
		// Cleared each frame so _onEventInput handles the first pointer event of the next frame.
		_gotInput = false;
		
		// UPDATE BAR:
		if (_upgradeXp != null)
		_upgradeXp.root.GetComponent<SpriteMask>().size = new Vector2(_barScale, 62);
	}
    
    /// <summary>
    /// Swaps between the stats and lore panels. Each fade out chains a fade in, 0.1 s each, while
    /// the bottom frame slides to y 140 for lore or back to STAGE_CENTER_Y. The tap handler calls
    /// it with null, and the event is not read.
    /// </summary>
    private void _onLoreClicked(WMEvent inEvent)
    {
		if (!_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
		
		_loreOpen = !_loreOpen;
		
		_btnLore.setSprite(_loreOpen ? SPRITE.weapon_stats_unselected : SPRITE.weapon_lore_unselected, false);
		
		if (_loreOpen)
		{
			_tween.tween(_weaponStats, 0.1f, new Dictionary<string, float>() {{ "alpha", 0 }}, true, EASE.LINEAR).onComplete(delegate()
			{
				_tween.tween(_weaponLoreTray, 0.1f, new Dictionary<string, float>() {{ "alpha", 1 }}, true, EASE.LINEAR);
			});
			
			// The model is hidden while lore is open; _setWeapon hides each new model too when
			// this flag is set.
			_currentWeapon.visible = false;
			
			_tween.tween(_bottomFrame, 0.15f, new Dictionary<string, float>() {{ "y", 140 }}, true, EASE.EASE);
		}
		else
		{
			_tween.tween(_weaponLoreTray, 0.1f, new Dictionary<string, float>() {{ "alpha", 0 }}, true, EASE.LINEAR).onComplete(delegate()
			{
				_tween.tween(_weaponStats, 0.1f, new Dictionary<string, float>() {{ "alpha", 1 }}, true, EASE.LINEAR);
			});
			
			_currentWeapon.visible = true;
			
			_tween.tween(_bottomFrame, 0.15f, new Dictionary<string, float>() {{ "y", ConstantsApp.STAGE_CENTER_Y }}, true, EASE.EASE);
		}
    }
	
	/// <summary>
	/// Makes one of the three glows opaque; any other type leaves all glows as they were and only
	/// logs.
	/// </summary>
	private void _setTabGlow(TYPE_WEAPON pType)
	{
		switch (pType)
		{
			case TYPE_WEAPON.SWORD:
				_tabSwordGlow.alpha = 1;
				_tabAxeGlow.alpha = 0;
				_tabSpearGlow.alpha = 0;
				break;
			case TYPE_WEAPON.AXE:
				_tabSwordGlow.alpha = 0;
				_tabAxeGlow.alpha = 1;
				_tabSpearGlow.alpha = 0;
				break;
			case TYPE_WEAPON.SPEAR:
				_tabSwordGlow.alpha = 0;
				_tabAxeGlow.alpha = 0;
				_tabSpearGlow.alpha = 1;
				break;
			default:
				Debug.Log("[ScreenArmory](_setWeapon) Weapon type is not valid.");
				break;
		}
	}
	
	/// <summary>
	/// Switches the display to the weapon at _weaponIndex, and does nothing while a previous slide
	/// is still running. It writes the choice into the save, slides the old model and name out,
	/// creates new ones that slide in, rebuilds the lore panel, and refreshes buttons, costs, class
	/// gem, XP bar and tier badges.
	/// </summary>
	private void _setWeapon()
	{
        if (!_tweensFinished)
        {
            return;
        }
        
        // Every getter and update called below reads currWeapon, so this assignment must come
        // first.
        SaveData.savedGame.currWeapon = _getWeaponDefFromIndex();
        
        _tweensFinished = false;
        
        // Kept so that the slide-out completion in _tweenWeaponElement can recognise these
        // elements and destroy them.
        _oldWeapon = _currentWeapon;
        _oldWeaponName = _currentWeaponName;
        
        float oldWeaponOffsetX = 0;
        float oldWeaponOffsetY = 0;
        float nextWeaponX = 0;
        float nextWeaponStartOffsetY = 0;
        
        // Moving up by one slides the old weapon left and brings the new one from the right;
        // moving down by one is mirrored. Wrapping from 0 to Count-1 sets _oldIndex to Count,
        // which matches the second test.
        if (_oldIndex+1 == _weaponIndex)
        {
            oldWeaponOffsetX = -ConstantsApp.STAGE_WIDTH;
            nextWeaponX = ConstantsApp.STAGE_WIDTH;
        }
        else if (_oldIndex-1 == _weaponIndex)
        {
            oldWeaponOffsetX = ConstantsApp.STAGE_WIDTH;
            nextWeaponX = -ConstantsApp.STAGE_WIDTH;
        }
        else
        {
            // Any jump that is not to a neighbour, such as a tab click with _oldIndex -10, drops
            // the old weapon away vertically and brings the new one from the same offset.
            oldWeaponOffsetY = -ConstantsApp.STAGE_HEIGHT;
            nextWeaponStartOffsetY = -ConstantsApp.STAGE_HEIGHT;
        }
        
        // The target y keeps the element's current y and adds the offset, so a horizontal slide
        // keeps its height.
        _tweenWeaponElement(_oldWeapon, oldWeaponOffsetX, oldWeaponOffsetY + _oldWeapon.pos.y, EASE.EASE_IN);
        _tweenWeaponElement(_oldWeaponName, oldWeaponOffsetX, oldWeaponOffsetY + _oldWeaponName.pos.y, EASE.EASE_IN);

        // The new model starts at the computed offset around the resting y of -60.
        _currentWeapon = _tray.addElement(new BobbingWeapon(_getWeaponAsset(), SPRITE.NONE, string.Empty, nextWeaponX, nextWeaponStartOffsetY - 60, -60, 276, 84, 0, 1.3f, 0, 0, 0, "Default", 1));
        
        _setCurrentWeaponTextureBasedOnUpgradeLevel();
        
        if (_loreOpen)
        {
            _currentWeapon.visible = false;
        }
        
		// Clear the lore panel:
        _loreTexts.doDelete = true;
        _loreScrolls.doDelete = true;
        _weaponSpecialInfo.doDelete = true;
		
		// Recreate lore panel:
        _weaponSpecialInfo = _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
        
        // Locked weapons get the locked scroll and generic keys; unlocked ones get keys built from
        // the weapon name.
        if (!SaveData.savedGame.currWeapon.unlocked)
        {
            _loreScrolls = _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.weapon_lore_locked, "Element", -87, -120, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
            _loreTexts = _weaponLoreTray.addElement(new TextLocalized("lore_weapon_locked", FONT.Avenir_White, TextAnchor.MiddleLeft, 0, 0, 510, -30, -116.8f, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
            _weaponSpecialInfo.addElement(new TextLocalized("special_weapon_locked", FONT.Avenir_White, TextAnchor.MiddleLeft, 0, 0, 450, 40, -300, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        }
        else
        {
            _loreScrolls = _weaponLoreTray.addElement(new Element(ASSET.NONE, SPRITE.weapon_lore_unlocked, "Element", -87, -120, -1, 0, 0, 0, 1, 0, 0, 0, "Default", 1));
            _loreTexts = _weaponLoreTray.addElement(new TextLocalized(_getWeaponLore(), FONT.Avenir_White, TextAnchor.MiddleLeft, 0, 0, 510, -30, -116.8f, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
            _weaponSpecialInfo.addElement(new TextLocalized(_getWeaponSpecial(), FONT.Avenir_White, TextAnchor.MiddleLeft, 0, 0, 450, 40, -300, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        }
        
        // Any type that is neither sword nor axe gets the spear texts.
        if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.SWORD)
        {
            _weaponSpecialInfo.addElement(new TextLocalized("sword_title", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 510, -165, -400, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty));
            _weaponSpecialInfo.addElement(new TextLocalized("sword_desc", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 450, -315, -300, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        }
        else if(SaveData.savedGame.currWeapon.type == TYPE_WEAPON.AXE)
        {
            _weaponSpecialInfo.addElement(new TextLocalized("axe_title", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 510, -165, -400, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty));
            _weaponSpecialInfo.addElement(new TextLocalized("axe_desc", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 450, -315, -300, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        }
        else
        {
            _weaponSpecialInfo.addElement(new TextLocalized("spear_title", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 510, -165, -400, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty));
            _weaponSpecialInfo.addElement(new TextLocalized("spear_desc", FONT.NONE, TextAnchor.MiddleLeft, 0, 0, 450, -315, -300, -1, 0, 0, 0, .7f, 0, 0, 0, string.Empty));
        }
		
        _weaponSpecialInfo.addElement(new TextLocalized("special_title", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 510, 165, -400, -1, 0, 0, 0, 1, 0, 0, 0, string.Empty));
		
		_updateCraftButton();
        
        // Locked weapons grey out and disable the fight button and show "locked" as the name;
        // unlocked ones become the new _lastUnlockedWeapon.
        if (!SaveData.savedGame.currWeapon.unlocked)
        {
            _btnFight.disable();
            _btnFight.alpha = 1;
            _btnFight.setSprite(SPRITE.button_round_large_sword_off, false);
            _btnFightLock.alpha = 1;
            
            _currentWeaponName = _tray.addElement(new TextLocalized("locked", FONT.Butch_Sundance, TextAnchor.MiddleCenter, 0, 0, 0, nextWeaponX, nextWeaponStartOffsetY - 190, -750, 0, 0, 0, 1, 0, 0, 0, string.Empty));
            
		}
		else
		{
            _lastUnlockedWeapon = SaveData.savedGame.currWeapon;
            
            _btnFight.enable();
            _btnFight.alpha = 1;
            _btnFight.setSprite(SPRITE.button_round_large_sword, false);
            _btnFightLock.alpha = 0;
            
            _weaponStats.changeValues(SaveData.savedGame.currWeapon, false);
            
            _currentWeaponName = _tray.addElement(new TextLocalized(_getWeaponName(), FONT.Butch_Sundance, TextAnchor.MiddleCenter, 0, 0, 0, nextWeaponX, nextWeaponStartOffsetY - 190, -750, 0, 0, 0, 1, 0, 0, 0, string.Empty));
        }
        
        // The new elements return by the start offset; for a vertical drop of -STAGE_HEIGHT the
        // model starts at y -STAGE_HEIGHT-60 and ends at -60.
        _tweenWeaponElement(_currentWeapon, 0, _currentWeapon.originY - nextWeaponStartOffsetY, EASE.EASE_OUT);
        _tweenWeaponElement(_currentWeaponName, 0, _currentWeaponName.pos.y - nextWeaponStartOffsetY, EASE.EASE_OUT);
        
        _setTabGlow(_getWeaponDefFromIndex().type);

        WMCloud.instance.setInt(CLOUD.INT_CRAFTING_WEAPON_TYPE, (int)_getWeaponDefFromIndex().type - 1);

        // Each label fades out, takes its new value when the fade completes, then fades back in.
        _tweenTextElement(_weaponIndexText);
        _tweenTextElement(_costCoins);
        _tweenTextElement(_costBronze);
        _tweenTextElement(_costIron);
        _tweenTextElement(_costSteel);
        
        // Class sprite and label; a class not listed here keeps the previous gem.
        if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.LEGENDARY)
        {
            _tierGem.setSprite(SPRITE.weapon_class_orange, true);
            _tierGemText.setText("armory_class_legendary");
        }
        else if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.RARE)
        {
            _tierGem.setSprite(SPRITE.weapon_class_purple, true);
            _tierGemText.setText("armory_class_rare");
        }
        else if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.UNCOMMON)
        {
            _tierGem.setSprite(SPRITE.weapon_class_blue, true);
            _tierGemText.setText("armory_class_uncommon");
        }
        else if (SaveData.savedGame.currWeapon.weaponClass == WEAPON_CLASS.COMMON)
        {
            _tierGem.setSprite(SPRITE.weapon_class_green, true);
            _tierGemText.setText("armory_class_common");
        }
        
        _animateXPBar();
        
        // Shows only the badge for the new weapon's tier.
        for (int i = 0; i < _weaponTiers.Count; i++)
        {
            if (i == SaveData.savedGame.currWeapon.getTierCurrent() - 1)
            {
                _weaponTiers[i].alpha = 1;
            }
            else
            {
                _weaponTiers[i].alpha = 0;
            }
        }
        
        // Random pitch between 0.9 and 1.1 so repeated switches do not sound identical.
        WMCloud.instance.sound.playClip(SOUND.metal_sword_hone5_removedsilence, 1, true, false, false, 0.9f + (0.2f * UnityEngine.Random.value));
    }
	
    /// <summary>
    /// Tweens x, y and originY together over 0.35 s. On completion it destroys the element if it is
    /// the outgoing weapon or name, and in every case sets _tweensFinished, so the first of the
    /// four equal-length slides to complete re-opens selection.
    /// </summary>
    private void _tweenWeaponElement(Element pWeapon, float pDestX, float pDestY, EASE pEase)
    {
        _tween.tween(pWeapon, 0.35f, new Dictionary<string, float>() {{ "x", pDestX }, { "y", pDestY }, { "originY", pDestY }}, true, pEase).onComplete(delegate()
        {
			if (pWeapon == _oldWeapon || pWeapon == _oldWeaponName)
			{
                pWeapon.doDelete = true;
                UnityEngine.Object.Destroy(pWeapon.root);
                pWeapon = null;
			}
			
            _tweensFinished = true;
		});
    }
    
    /// <summary>
    /// True only when each of the four inventory counts covers its cost; one short resource is
    /// enough to return false.
    /// </summary>
    private bool _checkEnoughResourcesToCraft()
    {
        if (SaveData.savedGame.invCoins >= SaveData.savedGame.currWeapon.getCostCoins() &&
            SaveData.savedGame.invBronze >= SaveData.savedGame.currWeapon.getCostBronze() &&
            SaveData.savedGame.invIron >= SaveData.savedGame.currWeapon.getCostIron() &&
            SaveData.savedGame.invSteel >= SaveData.savedGame.currWeapon.getCostSteel())
        {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Sets the craft and fight button look for the current weapon. Max-tier weapons get a disabled
    /// anvil, weapons without enough resources get a lock and red costs, and craftable ones get a
    /// bouncing anvil.
    /// </summary>
    private void _updateCraftButton()
    {
		// Tints are reset to white first so that red from the previous weapon does not carry over.
		_colorTint(_costCoins, 1, 1, 1);
		_colorTint(_costBronze, 1, 1, 1);
		_colorTint(_costIron, 1, 1, 1);
		_colorTint(_costSteel, 1, 1, 1);
		
        if (SaveData.savedGame.currWeapon.unlocked)
        {
            if (SaveData.savedGame.currWeapon.getTierCurrent() >= 4)
            {
				_btnCraft.disable();
                _btnCraft.alpha = 1;
                _btnCraft.setSprite(SPRITE.button_round_large_anvil_off, false);
                _btnCraftLock.alpha = 0;
                _btnCraft.stopBounce();
                _btnFight.stopBounce();
            }
            else if (!_checkEnoughResourcesToCraft())
            {
                _btnCraft.alpha = 1;
                _btnCraft.setSprite(SPRITE.button_round_large_anvil_off, false);
                _btnCraftLock.alpha = 1;
                _btnCraft.stopBounce();
				_btnFight.startBounce();
				
				if (SaveData.savedGame.invCoins < SaveData.savedGame.currWeapon.getCostCoins())
				{
					_colorTint(_costCoins, 1, 0, 0);
				}
				
				if (SaveData.savedGame.invBronze < SaveData.savedGame.currWeapon.getCostBronze())
				{
					_colorTint(_costBronze, 1, 0, 0);
				}
				
				if (SaveData.savedGame.invIron < SaveData.savedGame.currWeapon.getCostIron())
				{
					_colorTint(_costIron, 1, 0, 0);
				}
				
				if (SaveData.savedGame.invSteel < SaveData.savedGame.currWeapon.getCostSteel())
				{
					_colorTint(_costSteel, 1, 0, 0);
				}
            }
            else
            {
				_btnCraft.enable();
                _btnCraft.alpha = 1;
                _btnCraft.setSprite(SPRITE.button_round_large_anvil, false);
                _btnCraftLock.alpha = 0;
				_btnCraft.startBounce();
				_btnFight.stopBounce();
            }
            
            // Unlocked weapons can be zoomed, so the tap hint is shown.
            _inspectText.alpha = .5f;
        }
        else
        {
			// The second argument differs from the unlocked path, where _setWeapon passes false.
			_weaponStats.changeValues(SaveData.savedGame.currWeapon, true);
			
            _btnCraft.disable();
            _btnCraft.alpha = 1;
            _btnCraft.setSprite(SPRITE.button_round_large_anvil_off, false);
            _btnCraftLock.alpha = 1;
            _btnCraft.stopBounce();
            _btnCraft.startBounce();
            // The tap handler zooms only unlocked weapons, so the hint is hidden here.
            _inspectText.alpha = 0;
        }
    }
    
    /// <summary>
    /// Fades a label out over 0.125 s and, on completion, gives it its fresh value by matching the
    /// label reference, then fades it back in.
    /// </summary>
    private void _tweenTextElement(TextElement pText, bool pFlagOverrideText = true)
    {
        _tween.tween(pText, 0.125f, new Dictionary<string, float>() {{ "alpha", 0 }}, true, EASE.EASE).onComplete(delegate()
        {
            if (pText == _weaponIndexText)
            {
                _weaponIndexText.setText(_getWeaponIndexText());
            }
            else if (pText == _costCoins)
            {
                pText.setText(_getWeaponCostCoins());
            }
            else if (pText == _costBronze)
            {
                pText.setText(_getWeaponCostBronze());
            }
            else if (pText == _costIron)
            {
                pText.setText(_getWeaponCostIron());
            }
            else if (pText == _costSteel)
            {
                pText.setText(_getWeaponCostSteel());
            }
            else
            {
                Debug.Log("[ScreenArmory](_tweenTextElement) TextElement doesn't match any actions");
            }

            // && binds tighter than ||: cost labels show "--" for a locked weapon when the flag is
            // set, and for any weapon at tier 4 or above; the index label is never overwritten.
            if (!SaveData.savedGame.currWeapon.unlocked && pText != _weaponIndexText && pFlagOverrideText || pText != _weaponIndexText && SaveData.savedGame.currWeapon.getTierCurrent() >= 4)
            {
                pText.setText("--");
            }
        });
        
        _tween.tween(pText, 0.125f, new Dictionary<string, float>() {{ "alpha", 1 }}, false, EASE.EASE);
    }
    
    /// <summary>
    /// _weaponIndex must be a valid index into availableWeapons.
    /// </summary>
    private WeaponDef _getWeaponDefFromIndex()
    {
        return SaveData.savedGame.weapons[availableWeapons[_weaponIndex]];
    }
    
    /// <summary>
    /// Linear search by name; when the saved weapon is not browsable, for example a locked IAP
    /// weapon, it logs and returns 0.
    /// </summary>
    private int _getIndexFromWeaponDef()
    {
        for (int i = 0; i < availableWeapons.Count; ++i)
        {
            if (availableWeapons[i] == SaveData.savedGame.currWeapon.name)
            {
                return i;
            }
        }
        
        Debug.Log("[ScreenArmory](_getIndexFromWeaponDef) Didn't find weapon in database array.");
        
        return 0;
    }
    
    private ASSET _getWeaponAsset()
    {
        // The following getters all read currWeapon, so they reflect the selection only after
        // _setWeapon has assigned it.
        return Database.instance.getWeaponAsset(SaveData.savedGame.currWeapon.name, true);
    }
    
    private string _getWeaponName()
    {
        // Lore, special and name keys share one name string with different prefixes, e.g. "name_",
        // "lore_" or "special_" followed by it.
        return "name_" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name);
    }
    
    private string _getWeaponLore()
    {
        return "lore_" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name);
    }
    
    private string _getWeaponSpecial()
    {
        return "special_" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name);
    }
    
    /// <summary>
    /// One-based for display; index 0 of 12 weapons gives "1 / 12".
    /// </summary>
    private string _getWeaponIndexText()
    {
        return (_weaponIndex+1) + " / " + availableWeapons.Count;
    }
    
    private string _getWeaponCostCoins()
    {
        // Concatenating with string.Empty turns the int cost into a string.
        return string.Empty + SaveData.savedGame.currWeapon.getCostCoins();
    }
    
    private string _getWeaponCostBronze()
    {
        return string.Empty + SaveData.savedGame.currWeapon.getCostBronze();
    }
    
    private string _getWeaponCostIron()
    {
        return string.Empty + SaveData.savedGame.currWeapon.getCostIron();
    }
    
    private string _getWeaponCostSteel()
    {
        return string.Empty + SaveData.savedGame.currWeapon.getCostSteel();
    }
    
    /// <summary>
    /// Applies the locked material or the tier texture to _currentWeapon, stops and clears the
    /// previous shine particles, and adds a class-tinted shine only for unlocked weapons.
    /// </summary>
    private void _setCurrentWeaponTextureBasedOnUpgradeLevel()
    {
        if (!SaveData.savedGame.currWeapon.unlocked)
        {
            _currentWeapon.rootTransform.GetChild(0).GetComponent<Renderer>().material = Resources.Load("Textures/Weapons/Locked", typeof(Material)) as Material;
        }
        else
        {
            Database.instance.setWeaponTextureByTier(_currentWeapon, Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name), 0);
        }
        
        // Emission is stopped and the particles cleared before the reference is dropped, so the
        // old shine does not stay on screen under the new weapon.
        if (_currentParticleSystem != null)
        {
            foreach (ParticleSystem ps in _currentParticleSystem)
            {
                ps.enableEmission = false;
                ps.Clear();
            }

            _currentParticleSystem = null;
        }
        
        if (SaveData.savedGame.currWeapon.unlocked)
        {
            _currentParticleSystem = _tray.addElement(new Element(ASSET.Armory_weapon_shine_low, SPRITE.NONE, "Element", 0, 140, 450, 90, 0, 0, 1, 0, 0, 0, "Default", 1)).root.GetComponentsInChildren<ParticleSystem>();
            _setWeaponParticleTint();
        }
    }
    
    /// <summary>
    /// Steps one weapon left or right with wraparound, ignoring clicks while a slide runs or input
    /// is locked. From index 0 going left, _weaponIndex becomes Count-1 and _oldIndex Count, so the
    /// slide direction still reads as a single step left.
    /// </summary>
    private void _onClickArrow(WMEvent inEvent)
	{
		if (_inputLocked || !_tweensFinished || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
		
        _swipeStarted = false;
        
        _oldIndex = _weaponIndex;
        
        if (inEvent.data.getBool("left"))
        {
            _weaponIndex--;
        }
        else
        {
            _weaponIndex++;
        }
        
        if (_weaponIndex < 0)
        {
            _oldIndex = availableWeapons.Count;
            _weaponIndex = availableWeapons.Count-1;
        }
        
        // Wrapping past the end sets _oldIndex to -1, so _oldIndex+1 equals 0 and the slide reads
        // as a step right.
        if (_weaponIndex > availableWeapons.Count-1)
        {
            _oldIndex = -1;
            _weaponIndex = 0;
        }
               
        _setWeapon();
	}

    /// <summary>
    /// Jumps to the first browsable weapon of the clicked type; -10 is never a neighbour of a valid
    /// index, so the change always uses the vertical drop.
    /// </summary>
    private void _onTabClicked(WMEvent pEvent)
    {
        if (_inputLocked || !_tweensFinished || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        
        _swipeStarted = false;
        
        _oldIndex = -10;

        _weaponIndex = _getFirstWeaponOfType((TYPE_WEAPON)pEvent.data.getInt("weapon_type"));
               
        _setWeapon();
    }
    
    /// <summary>
    /// Returns the first matching index, or logs and falls back to 0 when no browsable weapon has
    /// that type.
    /// </summary>
    private int _getFirstWeaponOfType(TYPE_WEAPON pType)
    {
        for (int i = 0; i < availableWeapons.Count; ++i)
        {
            if (SaveData.savedGame.weapons[availableWeapons[i]].type == pType)
            {
                return i;
            }
        }
        
        Debug.Log("[Database](getFirstWeaponOfType) Didn't find weapon of this type in database array.");
        
        return 0;
    }
    
	/// <summary>
	/// Leaves for the main menu. It locks input, restores the last unlocked weapon if a locked one
	/// is selected, clears the skip-to-level-select flag and saves, and the flow event fires only
	/// after the fade-out completes.
	/// </summary>
	private void _onBackClicked(WMEvent pEvent)
	{
		if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
		
        _inputLocked = true;
		
		// IMPORTANT - In case the player has the last locked left arrow weapon selected, but returns to the main menu:
		if (!SaveData.savedGame.currWeapon.unlocked)
		{
			SaveData.savedGame.currWeapon = _lastUnlockedWeapon;
		}
        
        WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, false);
		SaveData.Save();
		ConstantsEvent.fadeScreenOut(_onBackFadeComplete);
	}
	
	/// <summary>
	/// Unlike back and fight, this path saves without swapping a locked selection back to the last
	/// unlocked weapon.
	/// </summary>
	private void _onCollectionClicked(WMEvent pEvent)
	{
		if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
		
        _inputLocked = true;
		
		SaveData.Save();
		ConstantsEvent.fadeScreenOut(_onCollectionFadeComplete);
	}
    
    /// <summary>
    /// Fades back in and dispatches the flow event once the fade-out has finished.
    /// </summary>
    private void _onBackFadeComplete()
    {
        ConstantsEvent.fadeScreenIn(null);
        
        ConstantsApp.dispatchFlowEvent(FLOW.MAIN_MENU_OPEN);
    }
    
    private void _onCollectionFadeComplete()
    {
        ConstantsEvent.fadeScreenIn(null);
        
        ConstantsApp.dispatchFlowEvent(FLOW.COLLECTION_OPEN);
    }
    
    /// <summary>
    /// Short on resources, it opens the requirements flow without locking input. Otherwise it locks
    /// input, deducts every cost through WMCloud, copies the new totals into the save, records the
    /// tier as crafting difficulty, saves, sprays currency particles, and opens crafting after a
    /// one-second timer.
    /// </summary>
    private void _onCraftClicked(WMEvent pEvent)
    {
        if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        
        if(!_checkEnoughResourcesToCraft())
        {
            ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_REQUIREMENTS_OPEN);
            return;
        }
		
        WMCloud.instance.setBool(CLOUD.BOOL_SKIP_TO_LEVEL_SELECT, false);
		
        _inputLocked = true;
		
		// Costs are negated so that modifyInt subtracts them; the save then reads the resulting
		// totals back from the cloud rather than subtracting on its own.
		WMCloud.instance.modifyInt(CLOUD.INT_INV_COINS, -SaveData.savedGame.currWeapon.getCostCoins());
		WMCloud.instance.modifyInt(CLOUD.INT_INV_BRONZE, -SaveData.savedGame.currWeapon.getCostBronze());
		WMCloud.instance.modifyInt(CLOUD.INT_INV_IRON, -SaveData.savedGame.currWeapon.getCostIron());
		WMCloud.instance.modifyInt(CLOUD.INT_INV_STEEL, -SaveData.savedGame.currWeapon.getCostSteel());
        
        SaveData.savedGame.invCoins = WMCloud.instance.getInt(CLOUD.INT_INV_COINS);
        SaveData.savedGame.invBronze = WMCloud.instance.getInt(CLOUD.INT_INV_BRONZE);
        SaveData.savedGame.invIron = WMCloud.instance.getInt(CLOUD.INT_INV_IRON);
        SaveData.savedGame.invSteel = WMCloud.instance.getInt(CLOUD.INT_INV_STEEL);

		WMCloud.instance.setInt(CLOUD.INT_CRAFTING_DIFFICULTY, SaveData.savedGame.currWeapon.getTierCurrent());
		
		WMCloud.instance.sound.playClip(SOUND.coins_drop_chunky1, 0.6f, true, false, false, 1f + (0.2f * UnityEngine.Random.value));

        SaveData.Save();
    
        // Positions match the top-frame currency displays, and the first argument selects the
        // material as mapped in _spawnParticles.
        _spawnParticles(0, -105, -ConstantsApp.STAGE_CENTER_Y + 43);
        _spawnParticles(1, -350, -ConstantsApp.STAGE_CENTER_Y + 43);
        _spawnParticles(2, 70, -ConstantsApp.STAGE_CENTER_Y + 43);
        _spawnParticles(3, 245, -ConstantsApp.STAGE_CENTER_Y + 43);
        
		_tween.timer(1, 0).onComplete(delegate()
		{
			_currentWeapon.visible = false;
			ConstantsApp.dispatchFlowEvent(FLOW.CRAFTING_OPEN);
		});
    }
    
    /// <summary>
    /// Spawns 11 particles, because the loop runs from 0 to 10 inclusive. The material is 0 bronze,
    /// 1 coin, 2 iron or 3 titanium, and any other value keeps bronze.
    /// </summary>
    private void _spawnParticles(int pInt, float pX, float pY)
    {
        for (int i = 0; i <= 10; i++)
        {
            SPRITE material = SPRITE.material_bronze;
            
            switch (pInt)
            {
                case(0):
                    material = SPRITE.material_bronze;
                    break;
                    
                case(1):
                    material = SPRITE.material_coin;
                    break;
                    
                case(2):
                    material = SPRITE.material_iron;
                    break;
                    
                case(3):
                    material = SPRITE.material_titanium;
                    break;
            }
                    
            _elementManager.addElement(ConstantsEvent.requestParticle(_tween, TYPE_PARTICLE.ARMORY_CURRENCY, material, pX, pY));
        }
    }
	
	/// <summary>
	/// Leaves for the overworld, first putting back the last unlocked weapon if a locked one is
	/// selected, then saving.
	/// </summary>
	private void _onFightClicked(WMEvent pEvent)
	{
		if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        
        _inputLocked = true;
		
		// IMPORTANT - In case the player has the last locked left arrow weapon selected, but leaves the armory:
		if (!SaveData.savedGame.currWeapon.unlocked)
		{
			SaveData.savedGame.currWeapon = _lastUnlockedWeapon;
		}
		
		SaveData.Save();
		ConstantsApp.dispatchFlowEvent(FLOW.OVERWORLD_OPEN);
	}

    /// <summary>
    /// Handles swipes to change the weapon, drags to spin or rotate it, and taps to toggle lore or
    /// inspect mode. Only the first event per frame passes the _gotInput check, and base handling
    /// runs before that check.
    /// </summary>
    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (_inputLocked || !_tweensFinished || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }

        base._onEventInput(pInput, pPhase, pPointer);
		
		if (_gotInput)
		{
			return;
		}
		
		_gotInput = true;

        _inputPoint = pPointer.viewportAtZ(0);

        // Swipes change the weapon only outside inspect mode.
        if (pPointer.swipe != POINTER_SWIPE.NONE && !_inspectMode)
        {
            switch (pPointer.swipe)
            {
                case POINTER_SWIPE.RIGHT:
                {
                    switch (pPhase)
                    {
                        case INPUT_PHASE.MOVE:
                            // A swipe counts when a drag is active, |slope| is under .5, the
                            // length beats the threshold and the point is above y 125. Swiping
                            // right moves to the previous weapon.
                            if (_swipeStarted && Mathf.Abs(pPointer.deltaLine.slope) < .5f && pPointer.deltaLine.length > _MIN_SWIPE_DIST_TO_CHANGE_WEAPON && _inputPoint.y < 125)
                            {
                                // Cleared so that one continuous drag cannot step through several
                                // weapons.
                                _swipeStarted = false;
                                
                                _oldIndex = _weaponIndex;
                                
                                _weaponIndex--;
        
                                if (_weaponIndex < 0)
                                {
                                    _oldIndex = availableWeapons.Count;
                                    _weaponIndex = availableWeapons.Count-1;
                                }
                                
                                _setWeapon();
                            }
                            break;
                            
                        case INPUT_PHASE.UP:
                            _swipeStarted = false;
                            break;
                    }
                    break;
                }
                    
                case POINTER_SWIPE.LEFT:
                {
                    switch (pPhase)
                    {
                        case INPUT_PHASE.MOVE:
                            // Same test as the right swipe; swiping left moves to the next weapon,
                            // wrapping with _oldIndex -1.
                            if (_swipeStarted && Mathf.Abs(pPointer.deltaLine.slope) < .5f && pPointer.deltaLine.length > _MIN_SWIPE_DIST_TO_CHANGE_WEAPON && _inputPoint.y < 125)
                            {
                                _swipeStarted = false;
                                
                                _oldIndex = _weaponIndex;
                                
                                _weaponIndex++;
                                
                                if (_weaponIndex > availableWeapons.Count-1)
                                {
                                    _oldIndex = -1;
                                    _weaponIndex = 0;
                                }
                                
                                _setWeapon();
                            }
                            break;
                            
                        case INPUT_PHASE.UP:
                            _swipeStarted = false;
                            break;
                    }
                    break;
                }
            }
        }
		
		// Dragging over the weapon outside inspect mode adds spin, twice the vertical pointer
		// delta.
		if (_cursorOnWeapon(_inputPoint.x, _inputPoint.y) && _swipeStarted && !_inspectMode)
		{
			_currentWeapon.spin += 2 * pPointer.deltaPos.y;
		}
		
		// In inspect mode the drag rotates the model freely in world space at half the pointer
		// delta, and that rotation is read back when inspect mode ends.
		if (_inspectMode && _swipeStarted)
		{
            _currentWeapon.rootTransform.Rotate(new Vector3(-0.5f * pPointer.deltaPos.y, -0.5f * pPointer.deltaPos.x, 0), Space.World);
		}
        
        switch (pInput)
        {

            // Only mouse-type input starts or ends a drag here.
            case INPUT_TYPE.MOUSE:
                switch (pPhase)
                {
                    case INPUT_PHASE.DOWN:
                        _swipeStarted = true;
                        _distanceDragged = 0;
                        // A press on the stats area toggles the explanation at once, on DOWN
                        // rather than on release, but not while zoomed or while lore is open.
                        if (_cursorOnStats(_inputPoint.x, _inputPoint.y) && !_inspectMode && !_loreOpen)
						{
							_weaponStats.toggleExplanation();
                        }
                        break;
                    
                    case INPUT_PHASE.UP:
                        _swipeStarted = false;
						// Only near-motionless releases count as taps; the first matching case
						// wins, so a tap on the weapon with lore open closes lore and does not
						// zoom.
						if (_distanceDragged < _MIN_DIST_DONT_EXPAND_WEAPON)
						{
                            // Case 1: If the lore panel is open, clicking on the weapon displays the weapon stats:
                            if (_loreOpen && _cursorOnWeapon(_inputPoint.x, _inputPoint.y))
                            {
                                _onLoreClicked(null);
                            }
                            // Case 2: If the weapon isn't expanded, clicking on it expands it:
	                        else if (!_inspectMode && _cursorOnWeapon(_inputPoint.x, _inputPoint.y) && !_loreOpen && SaveData.savedGame.currWeapon.unlocked)
                            {
                                toggleInspectMode();
	                        }
                            // Case 3: If the weapon is expanded, clicking anywhere on the screen returns to the normal view:
                            else if (_inspectMode && SaveData.savedGame.currWeapon.unlocked)
                            {
                                toggleInspectMode();
                            }
						}
                        break;
                }
                break;
		}
		
		// Runs after the DOWN reset, so a press event adds its own delta to the fresh total.
		if (_swipeStarted)
		{
			_distanceDragged += pPointer.deltaPos.length;
        }
    }
    
	/// <summary>
	/// Enters or leaves inspect mode. Entering slides the frames and arrows off screen, swaps the
	/// home button for the exit button and centres and enlarges the weapon with bobbing stopped.
	/// Leaving reverses this and tweens the model back to its resting pose.
	/// </summary>
	private void toggleInspectMode()
	{
		if (!_inspectMode)
		{
			_tween.tween(_bottomFrame, 0.1f, new Dictionary<string, float>() {{ "y", ConstantsApp.STAGE_HEIGHT }}, true, EASE.EASE);
			_tween.tween(_overFrame, 0.1f, new Dictionary<string, float>() {{ "y", ConstantsApp.STAGE_CENTER_Y }}, true, EASE.EASE);
			
			_tween.tween(_topFrame, 0.1f, new Dictionary<string, float>() {{ "y", -ConstantsApp.STAGE_CENTER_Y*1.5f }}, true, EASE.EASE);
			
			_tween.tween(_arrowLeft, 0.1f, new Dictionary<string, float>() {{ "x", -ConstantsApp.STAGE_CENTER_X-50 }}, true, EASE.EASE);
			_tween.tween(_arrowRight, 0.1f, new Dictionary<string, float>() {{ "x", ConstantsApp.STAGE_CENTER_X+50 }}, true, EASE.EASE);
			
			_arrowLeft.disable();
			_arrowRight.disable();
			_btnBack.disable();
			
			_arrowLeft.alpha = 1;
			_arrowRight.alpha = 1;
			_btnBack.alpha = 0;
			
			_inspectText.alpha = 0;
			
			_btnExitInspect.enable();
            _btnExitInspect.alpha = 1;
            
			// The zoom scale is 1.5 on cramped layouts and 2.0 otherwise.
			_tween.tween(_currentWeapon, 0.35f, new Dictionary<string, float>() {{ "originY", 0 }, { "rotationX", 276 }, { "rotationY", 84 }, { "rotationZ", 0 }, {"scale", ConstantsApp.isCramped() ? 1.5f : 2.0f}}, true, EASE.EASE_OUT);
            _currentWeapon.bobAmount = 0;
            
			_tween.tween(_currentWeaponName, 0.1f, new Dictionary<string, float>() {{ "y", -ConstantsApp.STAGE_CENTER_Y + 65 }}, true, EASE.EASE);
		}
		else
		{
			_tween.tween(_bottomFrame, 0.1f, new Dictionary<string, float>() {{ "y", ConstantsApp.STAGE_CENTER_Y }}, true, EASE.EASE);
			_tween.tween(_overFrame, 0.1f, new Dictionary<string, float>() {{ "y", (0 + (ConstantsApp.isCramped() ? 20 : 0)) }}, true, EASE.EASE);
			
			_tween.tween(_topFrame, 0.1f, new Dictionary<string, float>() {{ "y", -ConstantsApp.STAGE_CENTER_Y }}, true, EASE.EASE);
			
			_tween.tween(_arrowLeft, 0.1f, new Dictionary<string, float>() {{ "x", -ConstantsApp.STAGE_CENTER_X+100 }}, true, EASE.EASE);
			_tween.tween(_arrowRight, 0.1f, new Dictionary<string, float>() {{ "x", ConstantsApp.STAGE_CENTER_X-100 }}, true, EASE.EASE);
			
			_arrowLeft.enable();
			_arrowRight.enable();
			_btnBack.enable();
			
			_arrowLeft.alpha = 1;
			_arrowRight.alpha = 1;
			_btnBack.alpha = 1;
			
			_btnExitInspect.disable();
            _btnExitInspect.alpha = 0;
            
			// Reads the angles left by free rotation so that the return tween starts from the pose
			// the player sees.
			_currentWeapon.rotationX = _currentWeapon.rootTransform.localEulerAngles.x;
			_currentWeapon.rotationY = _currentWeapon.rootTransform.localEulerAngles.y;
			_currentWeapon.rotationZ = _currentWeapon.rootTransform.localEulerAngles.z;
			
            _currentWeapon.rotationX *= -1;
            _currentWeapon.rotationY *= -1;
            _currentWeapon.rotationZ *= -1;
			
            // The signed angles are first wrapped into 0 to 360.
            if (_currentWeapon.rotationX < 0)
            {
                _currentWeapon.rotationX += 360;
            }
            
            if (_currentWeapon.rotationY < 0)
            {
                _currentWeapon.rotationY += 360;
            }
            
            if (_currentWeapon.rotationZ < 0)
            {
                _currentWeapon.rotationZ += 360;
            }
            
            // X ends in [96, 456), Y in (-96, 264] and Z in (-180, 180], each 180 either side of
            // its target of 276, 84 or 0, so the return tween turns at most half a revolution per
            // axis.
            if (_currentWeapon.rotationX < 96)
            {
                _currentWeapon.rotationX += 360;
            }
            
            if (_currentWeapon.rotationY > 264)
            {
                _currentWeapon.rotationY -= 360;
            }
            
            if (_currentWeapon.rotationZ > 180)
            {
                _currentWeapon.rotationZ -= 360;
            }

			// Targets match the construction values in _setWeapon (originY -60, scale 1.3);
			// bobbing resumes at 4 only after the tween completes.
			_tween.tween(_currentWeapon, 0.25f, new Dictionary<string, float>() {{ "originY", -60 }, { "rotationX", 276 }, { "rotationY", 84 }, { "rotationZ", 0 }, {"scale", 1.3f }}, true, EASE.EASE_OUT).onComplete(delegate()
            {
                _currentWeapon.bobAmount = 4;
			});
			
			// y -185 is the name's resting height from _buildScreen; the tap hint returns once the
			// name is back.
			_tween.tween(_currentWeaponName, 0.1f, new Dictionary<string, float>() {{ "y", -185 }}, true, EASE.EASE).onComplete(delegate()
            {
                _inspectText.alpha = .5f;
			});
		}
		// Flipped after both branches so that each branch reads the state from before the toggle.
		_inspectMode = !_inspectMode;
	}
	
	/// <summary>
	/// Box of ±250 in x around pos.x and ±100 in y around originY; a weapon at x 0 with originY -60
	/// is hit for x in (-250, 250) and y in (-160, 40).
	/// </summary>
	private bool _cursorOnWeapon(float pX, float pY)
	{
		if (pY > _currentWeapon.originY-100 && pY < _currentWeapon.originY+100 && pX > _currentWeapon.pos.x-250 && pX < _currentWeapon.pos.x+250)
		{
			return true;
		}
		
		return false;
    }
    
	/// <summary>
	/// Box 376 wide starting at the stats x and ±100 in y, offset by _bottomFrame's position; it
	/// moves when lore or inspect mode move the bottom frame.
	/// </summary>
	private bool _cursorOnStats(float pX, float pY)
	{
		if (pY > _bottomFrame.y + _weaponStats.pos.y-100 && pY < _bottomFrame.y + _weaponStats.pos.y+100 && pX > _bottomFrame.x + _weaponStats.pos.x && pX < _bottomFrame.x + _weaponStats.pos.x + 376)
		{
			return true;
		}
		
		return false;
	}
}
