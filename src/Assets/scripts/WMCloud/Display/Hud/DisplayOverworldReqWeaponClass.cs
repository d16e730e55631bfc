/*
 * Shows a level lock icon marked with the weapon class a level requires, adding a colored class
 * sprite on top of the lock icon that DisplayOverworldEquippedWeaponStats builds.
 */
using UnityEngine;


public class DisplayOverworldReqWeaponClass : DisplayOverworldEquippedWeaponStats
{
    // Variables

    private WEAPON_CLASS _weaponClass = WEAPON_CLASS.NONE;


    // constructors

    public DisplayOverworldReqWeaponClass(WMTweener pTween, float pX, float pY, float pZ, WEAPON_CLASS pWeaponClass) : base(pTween, pX, pY, pZ)
    {
        _weaponClass = pWeaponClass;
        Debug.Log(_weaponClass);
        // Places the class sprite at offset 2, −52 on the lock icon; a class with no case in
        // _getWeaponClassAsset gets SPRITE.NONE.
        _display.addElement<Element>(new Element(ASSET.NONE, _getWeaponClassAsset(), "Element", 2, -52, -2, 0, 0, 0, 1, 0, 0, 0, "Default"));
    }


    // dispose

    public override void dispose ()
    {
        base.dispose ();
    }


    // refs

    private SPRITE _getWeaponClassAsset()
    {
        switch (_weaponClass)
        {
            case WEAPON_CLASS.COMMON: return SPRITE.level_lock_class_green;
            case WEAPON_CLASS.UNCOMMON: return SPRITE.level_lock_class_blue;
            case WEAPON_CLASS.RARE: return SPRITE.level_lock_class_purple;
            case WEAPON_CLASS.LEGENDARY: return SPRITE.level_lock_class_orange;

            default: return SPRITE.NONE;
        }
    }
}
