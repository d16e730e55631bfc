/*
 * Shows a bronze count: either the inventory total or a "+" amount of new bronze. _refresh() only
 * sets the target value from the cloud. update() moves the shown number toward that target by
 * _change() each frame, and whenever the number moves it rewrites the text and spawns a bronze
 * particle.
 */
using UnityEngine;

public class DisplayBronze : DisplayMaterialBase
{
    public DisplayBronze(bool pIsInventory, WMTweener pTween, float pX, float pY, float pScale = 1) : base(pIsInventory, pTween, pX, pY, pScale)
    {
        // The base constructor has already run _buildDisplay() and _refresh() before this body, so
        // the flag is set again here and the target is re-read with the right key.
        _isInventory    = pIsInventory;
        _refresh();
        // The shown value jumps straight to the target, so the count starts complete with no
        // count-up.
        _material       = _materialDest;

        if (_isInventory == true)
            _textNum.setText(_material.ToString());
        else
            _textNum.setText("+" + _material.ToString());
    }

    protected override void _buildDisplay()
    {
        _root.layer           = (int)LAYER.UI_TOP;

        _materialDest       = WMCloud.instance.getInt(_updateValue());
        _material           = _materialDest;

        _image              = addElement<Element>(new Element(ASSET.NONE, SPRITE.material_bronze, "Element", 0f, 0f, 0f, 0f, 0f, 0f, 1f, 0f, 0f, 0f));
        _textNum            = addElement<TextElement>(new TextElement(_material.ToString(), TextAnchor.MiddleLeft, 0, 0f, 0, FONT.Avenir_White, string.Empty, 40f, 2f, 0f, 0f, 0f, 0f, 0.8f));

        if (!_isInventory)
            _textNum.setText("+" + _material.ToString());
    }

    public override void dispose()
    {
        _image              = null;
        _textNum            = null;

        base.dispose();
    }

    public override void update(float dt)
    {
        base.update(dt);

        int change          = _change();
        if (change != 0)
        {
            _material           += change;
            if (_isInventory == true)
                _textNum.setText(_material.ToString());
            else
                _textNum.setText("+" + _material.ToString());

            // One particle for each frame in which the number changes.
            _spawnWinScreenParticle(SPRITE.victory_material_bronze);
        }
    }

    /// <summary>
    /// GAME DATA
    /// </summary>

    protected override void _refresh()
    {
        _materialDest       = WMCloud.instance.getInt(_updateValue());
    }

    protected override CLOUD _updateValue()
    {
        if (_isInventory)
            return CLOUD.INT_INV_BRONZE;
        else
            return CLOUD.INT_NEW_BRONZE;
    }
}
