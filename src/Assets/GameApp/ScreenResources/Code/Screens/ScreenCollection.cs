/*
 * Shows the player's weapon collection as three vertically scrolling columns: swords on the left,
 * axes in the middle and spears on the right. A back button saves and returns to the armory.
 * _buildScreen fills each column from Database.weapons, skips shop weapons the player has not
 * unlocked, and records each column's height in the _…NextY fields. On pointer input, DOWN arms
 * all three columns, MOVE passes vertical deltas to _processDragging, and UP turns the recently
 * sampled deltas into a fling velocity. update then replays that velocity through _processDragging
 * each frame while slowing it to zero, so dragging and flinging share the same clamping.
 */
using UnityEngine;

public class ScreenCollection : ScreenBase
{
    private static float _MIN_DIST_DONT_SELECT_WEAPON = 10f;
    /// <summary>
    /// Distance in world units between successive weapons in a column; it also sets how far a
    /// column can scroll.
    /// </summary>
    private static float _WEAPON_VERTICAL_SPACING = 300f;
    /// <summary>
    /// Fling velocity lost per second; a velocity of 350 comes to rest after one second.
    /// </summary>
    private static float _DECELERATION = 350f;
    /// <summary>
    /// Minimum seconds between samples stored in _last10dys, so the ten-slot buffer covers at least
    /// half a second of dragging.
    /// </summary>
    private static float _DY_CHECK_TIME = 0.05f;

    /// <summary>
    /// Vertical offset of each WeaponDetails block above its weapon model.
    /// </summary>
    private static float _statsSpacing = 130f;
    

    // General.
    private bool _inputLocked = false;
    /// <summary>
    /// Set once an input event is handled and cleared at the start of each update, so only the
    /// first event in a frame is processed.
    /// </summary>
    private bool _gotInput = false;
    private float _distanceDragged = 0f;
    private int _weaponIndex = 0;
    private Element _currentWeapon;

    // Dragging.
    private bool _swipeStarted = false;
    /// <summary>
    /// Next free Y in each column. After building it equals the column's weapon count times 300,
    /// and _processDragging derives the scroll limit from it.
    /// </summary>
    private float _leftNextY = 0f;
    private float _middleNextY = 0f;
    private float _rightNextY = 0f;
    /// <summary>
    /// Pointer y in viewport space at z 0, taken at the last DOWN or MOVE.
    /// </summary>
    private float _prevPosY = 0f;
    private bool _draggingLeft = false;
    private bool _draggingMiddle = false;
    private bool _draggingRight = false;
    /// <summary>
    /// Fling velocity per column; its sign gives the scroll direction.
    /// </summary>
    private float _leftVel = 0f;
    private float _middleVel = 0f;
    private float _rightVel = 0f;
    /// <summary>
    /// Ring buffer of the last ten sampled drag deltas; _dyIndex is the next slot to overwrite.
    /// </summary>
    private float[] _last10dys;
    private int _dyIndex = 0;
    private float _lastDyCheckTime = 0f;

    // Elements.
    private Element _tray;
    private Element _leftTray;
    private Element _middleTray;
    private Element _rightTray;
    private ButtonBase _btnBack;

    public ScreenCollection(SCREEN pId, Transform pParent) : base(pId, pParent)
    {
    }

    /// <summary>
    /// Drops the references to built elements before the base class disposes.
    /// </summary>
    public override void dispose()
    {
        _currentWeapon = null;
        _tray = null;
        _leftTray = null;
        _middleTray = null;
        _rightTray = null;
        _btnBack = null;

        base.dispose();
    }

    protected override void _buildScreen()
    {
        ConstantsEvent.fadeScreenIn(null);
        // General.
        _inputLocked = false;
        // Starts from the equipped weapon's position in Database.weapons.
        _weaponIndex = _getIndexFromWeaponDef();
        // Stores the equipped weapon's type, shifted down by one, in the cloud store.
        WMCloud.instance.setInt(CLOUD.INT_CRAFTING_WEAPON_TYPE, (int) _getWeaponDefFromIndex().type - 1);

        // Dragging.
        _swipeStarted = false;

        // Elements.
        _tray = _elementManager.addElement(new Element(ASSET.NONE, SPRITE.NONE));
        _tray.addElement(new Element(ASSET.NONE, SPRITE.armory_bg, "Element", 0f, 0f, 150f, 0f, 0f, 0f, ConstantsApp.STAGE_WIDTH / 1024f * 1.2f, 0f, 0f, 0f, "Default", 1f));
        // Column containers sit at -W/3, 0 and +W/3. Every weapon in a column is a child, so
        // scrolling changes only the container's y.
        _leftTray = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", -ConstantsApp.STAGE_WIDTH * 2f / 6f, 0f, 100f));
        _middleTray = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", 0f, 0f, 100f));
        _rightTray = _tray.addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", ConstantsApp.STAGE_WIDTH * 2f / 6f, 0f, 100f));
        _middleTray.addElement(new TextLocalized("collection", FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -ConstantsApp.STAGE_CENTER_Y + 80f));
        // Thin bars at ±W/6 separate the columns, at the same boundaries that _cursorOnLeft,
        // _cursorOnMiddle and _cursorOnRight test.
        _tray.addElement(new Element(ASSET.NONE, SPRITE.quench_zone_bar, "Element", -ConstantsApp.STAGE_WIDTH / 6f, 0f, 0f, 0f, 0f, 0f, 1f, 0.05f, 0f, 0f, "Default", 0.4f));
        _tray.addElement(new Element(ASSET.NONE, SPRITE.quench_zone_bar, "Element", ConstantsApp.STAGE_WIDTH / 6f, 0f, 0f, 0f, 0f, 0f, 1f, 0.05f, 0f, 0f, "Default", 0.4f));
        _leftNextY = 0f;
        _middleNextY = 0f;
        _rightNextY = 0f;
        _leftVel = 0f;
        _middleVel = 0f;
        _rightVel = 0f;
        _draggingLeft = false;
        _draggingMiddle = false;
        _draggingRight = false;

        
            // A weapon that is listed in Database.iaps and still locked counts as a shop item and
            // is left out of the collection.
            bool isShopItem = false;
            foreach (WEAPON name in Database.weapons)
            {
                isShopItem = false;
                foreach(WEAPON iap in Database.iaps)
                {
                    if(iap == name)
                    {
                        if(!SaveData.savedGame.weapons[iap].unlocked)
                        {
                            isShopItem = true;
                        }
                    }
                    
                }

                if(isShopItem)
                    continue;
              
                // Each weapon goes into the column for its type at that column's next Y, with its
                // details 130 units above. For example, the third sword sits at y 600 and its
                // details at 730. A weapon of any other type adds no element.
                if (SaveData.savedGame.weapons[name].type == TYPE_WEAPON.SWORD)
                {
                    _currentWeapon = _leftTray.addElement(new Element(_getWeaponAsset(name), SPRITE.NONE, "Element", 0f, _leftNextY, 0f, 310f, 84f, 0f, 0.65f, 0f, 0f, 0f, "Default", 1f));
                    _leftTray.addElement(new WeaponDetails(name, _tween, ASSET.NONE, string.Empty, 0f, _leftNextY + _statsSpacing));
                    _leftNextY += _WEAPON_VERTICAL_SPACING;
                }
                else if (SaveData.savedGame.weapons[name].type == TYPE_WEAPON.AXE)
                {
                    _currentWeapon = _middleTray.addElement(new Element(_getWeaponAsset(name), SPRITE.NONE, "Element", 0f, _middleNextY, 0f, 310f, 84f, 0f, 0.65f, 0f, 0f, 0f, "Default", 1f));
                    _middleTray.addElement(new WeaponDetails(name, _tween, ASSET.NONE, string.Empty, 0f, _middleNextY + _statsSpacing));

                    _middleNextY += _WEAPON_VERTICAL_SPACING;
                }
                else if (SaveData.savedGame.weapons[name].type == TYPE_WEAPON.SPEAR)
                {
                    _currentWeapon = _rightTray.addElement(new Element(_getWeaponAsset(name), SPRITE.NONE, "Element", 0f, _rightNextY, 0f, 310f, 84f, 0f, 0.65f, 0f, 0f, 0f, "Default", 1f));
                    _rightTray.addElement(new WeaponDetails(name, _tween, ASSET.NONE, string.Empty, 0f, _rightNextY + _statsSpacing));

                    _rightNextY += _WEAPON_VERTICAL_SPACING;
                }
                // Relies on _currentWeapon having just been set to this weapon's model element.
                _setWeaponTextureBasedOnUpgradeLevel(SaveData.savedGame.weapons[name]);
            }

        // The back button's click handler saves and returns to the armory.
        _btnBack = _tray.addElement(new ButtonBase(_tween, SPRITE.weapon_collection_selected, string.Empty, ConstantsApp.STAGE_CENTER_X - 75f, -ConstantsApp.STAGE_CENTER_Y + 75f, -50f, 0f, 0f, 0f, 1f, 0f, 0f, 0f, false, SOUND.metal_sword_hone3));
        _btnBack.dispatcher.addEventListener(EVENT.BUTTON_CLICK, _onBackClicked);
        _addCursorButton(_btnBack, true, -130f, 0f);
        // A fresh sample buffer, so deltas from an earlier visit cannot feed a fling.
        _last10dys = new float[10];
        _dyIndex = 0;
    }

    /// <summary>
    /// Maps a weapon class to a localization key; an unlisted class yields an empty string.
    /// </summary>
    private string _getWeaponClassString(WEAPON_CLASS pClass)
    {
        string weaponClass = string.Empty;
        switch (pClass)
        {
            case WEAPON_CLASS.COMMON:
                {
                    weaponClass = "class_common";
                    break;
                }
            case WEAPON_CLASS.UNCOMMON:
                {
                    weaponClass = "class_uncommon";
                    break;
                }
            case WEAPON_CLASS.RARE:
                {
                    weaponClass = "class_rare";
                    break;
                }
            case WEAPON_CLASS.LEGENDARY:
                {
                    weaponClass = "class_legendary";
                    break;
                }
        }
        return weaponClass;
    }

    /// <summary>
    /// Tints pElement by the equipped weapon's class, not by anything on pElement. Each class
    /// passes its own value triple to _colorTint, and an unlisted class leaves the element
    /// untinted.
    /// </summary>
    private void _setWeaponClassTint(Element pElement)
    {
        switch (SaveData.savedGame.currWeapon.weaponClass)
        {
            case WEAPON_CLASS.COMMON:
                {
                    _colorTint(pElement, 0f, 1f, 0f);
                    break;
                }
            case WEAPON_CLASS.UNCOMMON:
                {
                    _colorTint(pElement, 0f, 0f, 1f);
                    break;
                }
            case WEAPON_CLASS.RARE:
                {
                    _colorTint(pElement, 1f, 0f, 1f);
                    break;
                }
            case WEAPON_CLASS.LEGENDARY:
                {
                    _colorTint(pElement, 1f, 0.5f, 0f);
                    break;
                }
        }
    }

    /// <summary>
    /// Opening and closing complete at once, with no transition.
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

        _gotInput = false;
        // Only the first nonzero velocity, checked in this order, scrolls in a frame. A release
        // gives all three columns the same velocity, and _processDragging moves every column with
        // nonzero velocity, so they still scroll together. Each velocity then moves 350*dt toward
        // zero and is clamped so it never changes sign. For example, velocity 100 at dt 0.1
        // scrolls by dY 10 (20 units after doubling) and leaves 65.
        bool moved = false;

        if (_leftVel > 0f)
        {
            if (!moved) { _processDragging(_leftVel * dt); moved = true; }
            _leftVel -= _DECELERATION * dt;
            if (_leftVel < 0f)
            {
                _leftVel = 0f;
            }
        }
        if (_middleVel > 0f)
        {
            if (!moved) { _processDragging(_middleVel * dt); moved = true; }
            _middleVel -= _DECELERATION * dt;
            if (_middleVel < 0f)
            {
                _middleVel = 0f;
            }
        }
        if (_rightVel > 0f)
        {
            if (!moved) { _processDragging(_rightVel * dt); moved = true; }
            _rightVel -= _DECELERATION * dt;
            if (_rightVel < 0f)
            {
                _rightVel = 0f;
            }
        }
        // Downward velocities are handled the same way, with deceleration added instead of
        // subtracted.
        if (_leftVel < 0f)
        {
            if (!moved) { _processDragging(_leftVel * dt); moved = true; }
            _leftVel += _DECELERATION * dt;
            if (_leftVel > 0f)
            {
                _leftVel = 0f;
            }
        }
        if (_middleVel < 0f)
        {
            if (!moved) { _processDragging(_middleVel * dt); moved = true; }
            _middleVel += _DECELERATION * dt;
            if (_middleVel > 0f)
            {
                _middleVel = 0f;
            }
        }
        if (_rightVel < 0f)
        {
            if (!moved) { _processDragging(_rightVel * dt); moved = true; }
            _rightVel += _DECELERATION * dt;
            if (_rightVel > 0f)
            {
                _rightVel = 0f;
            }
        }
    }

    /// <summary>
    /// Looks up the save entry for the weapon at _weaponIndex in Database.weapons.
    /// </summary>
    private WeaponDef _getWeaponDefFromIndex()
    {
        return SaveData.savedGame.weapons[Database.weapons[_weaponIndex]];
    }

    private int _getIndexFromWeaponDef()
    {
        return Database.instance.getWeaponIndex(SaveData.savedGame.currWeapon);
    }

    private ASSET _getWeaponAsset(WEAPON pWeaponName)
    {
        return Database.instance.getWeaponAsset(pWeaponName, true);
    }

    /// <summary>
    /// Builds the localization key for the equipped weapon's name.
    /// </summary>
    private string _getWeaponName()
    {
        return "name_" + Database.instance.getWeaponNameString(SaveData.savedGame.currWeapon.name);
    }

    /// <summary>
    /// A locked weapon gets the Locked material from Resources on its model's first child; an
    /// unlocked one gets its tier 0 texture. Acts on _currentWeapon, so it must run right after
    /// that field is assigned.
    /// </summary>
    private void _setWeaponTextureBasedOnUpgradeLevel(WeaponDef pDef)
    {
        if(!pDef.unlocked)
        {
            _currentWeapon.rootTransform.GetChild(0).GetComponent<Renderer>().material = Resources.Load("Textures/Weapons/Locked", typeof(Material)) as Material;
        }
        else
            Database.instance.setWeaponTextureByTier(_currentWeapon, Database.instance.getWeaponNameString(pDef.name), 0);
    }

    #region Event Handling

    /// <summary>
    /// The guard and _inputLocked stop a repeated click from saving or navigating twice; the lock
    /// holds until _buildScreen runs again.
    /// </summary>
    private void _onBackClicked(WMEvent pEvent)
    {
        if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        _inputLocked = true;
        SaveData.Save();
        
        // Navigation happens immediately, without waiting for a fade.
        _onBackFadeComplete();

    }

    private void _onBackFadeComplete()
    {
        ConstantsApp.dispatchFlowEvent(FLOW.ARMORY_OPEN);
    }

    protected override void _onEventInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer)
    {
        if (_inputLocked || !_isOnTop || _state != SCREEN_STATE.OPEN)
        {
            return;
        }
        // Base handling runs first; then _gotInput lets only one event through per frame.
        base._onEventInput(pInput, pPhase, pPointer);
        if (_gotInput)
        {
            return;
        }
        _gotInput = true;

        if (pInput == INPUT_TYPE.MOUSE)
        {
            switch (pPhase)
            {
                // A press arms all three columns and clears any fling and sample history, so each
                // swipe starts from rest.
                case INPUT_PHASE.DOWN:
                    _swipeStarted = true;
                    _distanceDragged = 0f;
                    _draggingLeft = true;
                    _draggingMiddle = true;
                    _draggingRight = true;
                    _leftVel = 0f;
                    _middleVel = 0f;
                    _rightVel = 0f;
                    _last10dys = new float[10];
                    _dyIndex = 0;
                    // Read in viewport space at z 0, the same space MOVE uses for its deltas.
                    _prevPosY = pPointer.viewportAtZ(0f).y;
                    break;
                // Release sets each armed column's velocity to twice the sum of the sampled
                // deltas. For example, ten samples of 5 give 100, and unfilled slots count as 0.
                // After DOWN the velocities are zero, so += works as assignment.
                case INPUT_PHASE.UP:
                    if (_draggingLeft)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            _leftVel += _last10dys[i] * 2f;
                        }
                    }
                    if (_draggingRight)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            _rightVel += _last10dys[i] * 2f;
                        }
                    }
                    if (_draggingMiddle)
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            _middleVel += _last10dys[i] * 2f;
                        }
                    }

                    _swipeStarted = false;
                    _draggingLeft = false;
                    _draggingMiddle = false;
                    _draggingRight = false;
                    break;
                case INPUT_PHASE.MOVE:
                    // Only moves that follow a press on this screen scroll the columns.
                    if (_swipeStarted)
                    {
                        _distanceDragged += pPointer.deltaPos.length;
                        _processDragging(pPointer.viewportAtZ(0f).y - _prevPosY);
                        _prevPosY = pPointer.viewportAtZ(0f).y;
                    }
                    break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Moves every column that is being dragged or still has velocity, by twice dY. Scrolling up
    /// stops at y 0, where the first weapon is in place; scrolling down stops at -(nextY-300), the
    /// last weapon's position. For example, four swords give nextY 1200, so the left column stays
    /// between -900 and 0.
    /// </summary>
    private void _processDragging(float dY)
    {
        if (_draggingLeft || _leftVel != 0f)
        {
            if (2f * dY > 0f)
            {
                if (_leftTray.y + 2f * dY < 0f)
                {
                    _leftTray.y += 2f * dY;
                }
                else
                {
                    _leftTray.y = 0f;
                }
            }
            else if (_leftTray.y + 2f * dY > -1f * (_leftNextY - _WEAPON_VERTICAL_SPACING))
            {
                _leftTray.y += 2f * dY;
            }
            else
            {
                _leftTray.y = -1f * (_leftNextY - _WEAPON_VERTICAL_SPACING);
            }
        }
        if (_draggingMiddle || _middleVel != 0f)
        {
            if (2f * dY > 0f)
            {
                if (_middleTray.y + 2f * dY < 0f)
                {
                    _middleTray.y += 2f * dY;
                }
                else
                {
                    _middleTray.y = 0f;
                }
            }
            else if (_middleTray.y + 2f * dY > -1f * (_middleNextY - _WEAPON_VERTICAL_SPACING))
            {
                _middleTray.y += 2f * dY;
            }
            else
            {
                _middleTray.y = -1f * (_middleNextY - _WEAPON_VERTICAL_SPACING);
            }
        }
        if (_draggingRight || _rightVel != 0f)
        {
            if (2f * dY > 0f)
            {
                if (_rightTray.y + 2f * dY < 0f)
                {
                    _rightTray.y += 2f * dY;
                }
                else
                {
                    _rightTray.y = 0f;
                }
            }
            else if (_rightTray.y + 2f * dY > -1f * (_rightNextY - _WEAPON_VERTICAL_SPACING))
            {
                _rightTray.y += 2f * dY;
            }
            else
            {
                _rightTray.y = -1f * (_rightNextY - _WEAPON_VERTICAL_SPACING);
            }
        }
        // Records dY only during a live swipe and at most once per 0.05 s, so fling steps from
        // update never enter the buffer.
        if (_swipeStarted && Time.time > _lastDyCheckTime + _DY_CHECK_TIME)
        {
            _last10dys[_dyIndex] = dY;
            _dyIndex++;
            _lastDyCheckTime = Time.time;
            if (_dyIndex >= 10)
            {
                _dyIndex = 0;
            }
        }
    }

    /// <summary>
    /// Column hit tests use x alone; pY is ignored, and an x exactly at ±W/6 falls in no column.
    /// </summary>
    private bool _cursorOnLeft(float pX, float pY)
    {
        if (pX < ConstantsApp.STAGE_WIDTH / -6f)
        {
            return true;
        }
        return false;
    }

    private bool _cursorOnMiddle(float pX, float pY)
    {
        if (pX > ConstantsApp.STAGE_WIDTH / -6f && pX < ConstantsApp.STAGE_WIDTH / 6f)
        {
            return true;
        }
        return false;
    }

    private bool _cursorOnRight(float pX, float pY)
    {
        if (pX > ConstantsApp.STAGE_WIDTH / 6f)
        {
            return true;
        }
        return false;
    }
}
