/*
 * Shows a level lock icon marked with a required weapon tier. It adds a tier badge sprite for
 * tiers 1 to 4 and a localized label keyed tier_ plus the number, both placed on the base lock
 * icon.
 */
using UnityEngine;


public class DisplayOverworldReqWeaponTier : DisplayOverworldEquippedWeaponStats
{
    // Variables

    private int _tier = 0;


    // constructors

    public DisplayOverworldReqWeaponTier(WMTweener pTween, float pX, float pY, float pZ, int pTier) : base(pTween, pX, pY, pZ)
    {
        _tier = pTier;
        _display.addElement<Element>(new Element(ASSET.NONE, _getWeaponTierAsset(), "Element", 3, -42, -2, 0, 0, 0, 1, 0, 0, 0, "Default"));
        // The key is built from the raw tier, so tier 3 gives tier_3; a tier outside 1 to 4 still
        // gets a label but no badge sprite.
        _display.addElement<TextLocalized>(new TextLocalized("tier_" + _tier, FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, 0, -37, -3, 0, 0, 0, 1, 0, 0, 0, string.Empty));
    }


    // dispose

    public override void dispose ()
    {
        base.dispose ();
    }


    // refs

    private SPRITE _getWeaponTierAsset()
    {
        switch (_tier)
        {
            case 1: return SPRITE.level_lock_tier_1;
            case 2: return SPRITE.level_lock_tier_2;
            case 3: return SPRITE.level_lock_tier_3;
            case 4: return SPRITE.level_lock_tier_4;

            default: return SPRITE.NONE;
        }
    }
}
