/*
 * Shows a level lock icon marked with a required weapon type. It adds an axe, spear or sword
 * sprite to the base lock icon at a per-type vertical offset and applies an optional overall
 * scale.
 */
using UnityEngine;


public class DisplayOverworldReqWeaponType : DisplayOverworldEquippedWeaponStats
{
    /// <summary>
    /// Per-type y offsets for the weapon sprite on the lock icon, read by _getWeaponTypeOffsetY.
    /// </summary>
    private static float _WEAPON_AXE_OFFSET_Y = -80;
    private static float _WEAPON_SWORD_OFFSET_Y = -95;
    private static float _WEAPON_SPEAR_OFFSET_Y = -87;


    // Variables

    private TYPE_WEAPON _type = TYPE_WEAPON.NONE;


    // constructors

    public DisplayOverworldReqWeaponType(WMTweener pTween, float pX, float pY, float pZ, TYPE_WEAPON pType, float pScale = 1) : base(pTween, pX, pY, pZ)
    {
        scale = pScale;
        _type = pType;
        // The sprite and offset come from two parallel switches, so a new type must be added to
        // both; an unlisted type gets SPRITE.NONE at offset 0.
        _display.addElement<Element>(new Element(ASSET.NONE, _getWeaponTypeAsset(), "Element", 5, _getWeaponTypeOffsetY(), -2, 0, 0, 0, 1, 0, 0, 0, "Default"));
    }


    // dispose

    public override void dispose ()
    {
        base.dispose ();
    }


    // refs

    private SPRITE _getWeaponTypeAsset()
    {
        switch (_type)
        {
            case TYPE_WEAPON.AXE: return SPRITE.level_lock_axe_1;
            case TYPE_WEAPON.SPEAR: return SPRITE.level_lock_spear_1;
            case TYPE_WEAPON.SWORD: return SPRITE.level_lock_sword_1;

            default: return SPRITE.NONE;
        }
    }

    private float _getWeaponTypeOffsetY()
    {
        switch (_type)
        {
            case TYPE_WEAPON.AXE: return _WEAPON_AXE_OFFSET_Y;
            case TYPE_WEAPON.SPEAR: return _WEAPON_SPEAR_OFFSET_Y;
            case TYPE_WEAPON.SWORD: return _WEAPON_SWORD_OFFSET_Y;

            default: return 0;
        }
    }
}
