/*
 * Displays a steel amount read from a cloud integer, as a plain count in inventory mode or
 * prefixed with "+" otherwise. _refresh loads the target value through the key chosen by
 * _updateValue, and update moves the shown value toward it in steps returned by _change, redrawing
 * the label and spawning a particle for each nonzero step.
 */
using UnityEngine;

public class DisplaySteel : DisplayMaterialBase
{
    public DisplaySteel(bool pIsInventory, WMTweener pTween, float pX, float pY, float pScale = 1f)
        : base(pIsInventory, pTween, pX, pY, pScale)
    {
        // Set again after the base constructor returns, so _refresh and _updateValue below read
        // the key for this mode.
        this._isInventory = pIsInventory;
        this._refresh();
        // The shown value starts at the target, so nothing counts up at first.
        this._material = this._materialDest;
        if (this._isInventory)
            this._textNum.setText(this._material.ToString());
        else
            this._textNum.setText("+" + this._material.ToString());
    }

    protected override void _buildDisplay()
    {
        this._root.layer = 8;
        this._materialDest = WMCloud.instance.getInt(this._updateValue());
        this._material = this._materialDest;
        this._image = this.addElement<Element>(new Element(ASSET.NONE, SPRITE.material_titanium, "Element", 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 1f, 0.0f, 0.0f, 0.0f, "Default", 1f));
        this._textNum = this.addElement<TextElement>(new TextElement(this._material.ToString(), TextAnchor.MiddleLeft, 0, 0.0f, 0, FONT.Avenir_White, string.Empty, 40f, 2f, 0.0f, 0.0f, 0.0f, 0.0f, 0.8f, 0.0f, 0.0f, 0.0f, string.Empty));
        if (this._isInventory)
            return;
        this._textNum.setText("+" + this._material.ToString());
    }

    public override void dispose()
    {
        this._image = null;
        this._textNum = null;
        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);
        int num = this._change();
        if (num == 0)
            return;
        this._material += num;
        if (this._isInventory)
            this._textNum.setText(this._material.ToString());
        else
            this._textNum.setText("+" + this._material.ToString());
        this._spawnWinScreenParticle(SPRITE.victory_material_titanium);
    }

    protected override void _refresh()
    {
        this._materialDest = WMCloud.instance.getInt(this._updateValue());
    }

    protected override CLOUD _updateValue()
    {
        // Inventory mode reads INT_INV_STEEL; any other display reads INT_NEW_STEEL.
        return !this._isInventory ? CLOUD.INT_NEW_STEEL : CLOUD.INT_INV_STEEL;
    }
}
