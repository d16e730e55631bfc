/*
 * Shows one purchasable store item inside a frame, choosing its picture from the item index.
 * Indices 0 to 2 show a battalion button sprite; 3 and 4 show a specific weapon at texture tier 4
 * with its details panel. update keeps the weapon image's alpha equal to the display's own alpha
 * so the image fades with the rest.
 */
using UnityEngine;


public class DisplayPurchaseableItem : DisplayBase {

    private int _itemIndex;
    private Element _itemImage;

    public DisplayPurchaseableItem(WMTweener pTween, float pX, float pY, float pZ, int pItemIndex) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayPurchaseableItem", pX, pY, pZ)
    {
        _itemIndex = pItemIndex;
        _addItemImage();
    }

    public override void dispose()
    {
        base.dispose();
        _itemImage = null;
    }

    private void _addItemImage()
    {
        // tWeapon stays NONE for indices 0 to 2 and for any unlisted index, so no weapon image or
        // details are added for those.
        WEAPON tWeapon = WEAPON.NONE;
        switch (_itemIndex)
        {
            // update battalion skins
            case 0:
            case 1:
            case 2:
                addElement<Element>(new Element(ASSET.NONE, SPRITE.button_special_battalion, "Element", 0f, 0f, -1, 0, 0, 0, 1f, 0f, 0, 0, "Default"));
                break;
            // weapon skins
            case 3:
                tWeapon = WEAPON.SPEAR_WHISKER;
                break;
            case 4:
                tWeapon = WEAPON.AXE_SAURON;
                break;
        }

        if (tWeapon != WEAPON.NONE)
        {
            _itemImage = addElement<Element>(new Element(Database.instance.getWeaponAsset(tWeapon, true), SPRITE.NONE, "Element", 0f, 10, -10, 330, 84, 0, 0.5f, 0f, 0, 0, "Default"));
            // After the image is created, its texture is switched to tier 4 by looking up the
            // weapon's name string.
            Database.instance.setWeaponTextureByTier(_itemImage, Database.instance.getWeaponNameString(tWeapon), 4);
            addElement<WeaponDetails>(new WeaponDetails(tWeapon, _tween, ASSET.NONE, string.Empty, -5, 110, 0, 0, 0, 0, 1f, 0f, 0, 0, "Default"));
        }
    }

    // display

    protected override void _buildDisplay()
    {
        _root.layer = 8;
        addElement<Element>(new Element(ASSET.NONE, SPRITE.iap_item_frame_1, "Element", 0, 0, -1, 0, 0, 0, 1f, 0f, 0, 0, "Default"));
    }

    public override void update(float dt)
    {
        base.update(dt);
        // _itemImage is null for non-weapon items, so they skip the alpha sync.
        if (_itemImage != null)
        {
            _itemImage.alpha = alpha;
        }
    }
}
