/*
 * Shows an iron count as an icon and a number: the inventory total, or a newly gained amount with
 * a leading plus sign. The target value is read from WMCloud under a key chosen by _isInventory.
 * update then moves the shown number toward that target one step per frame, using the base class's
 * _change, and rewrites the text after each step.
 */
using UnityEngine;


public class DisplayIron : DisplayMaterialBase
{
	// construct

	public DisplayIron(bool pIsInventory, WMTweener pTween, float pX, float pY, float pScale = 1) : base (pIsInventory, pTween, pX, pY, pScale)
	{
		_isInventory = pIsInventory;
		_refresh();
		// Snaps the shown value to the target so the counter starts at the current amount rather
		// than counting up to it from the value set in _buildDisplay.
		_material = _materialDest;
		if (_isInventory)
		{
			_textNum.setText(_material.ToString());
		}
		else
		{
			_textNum.setText("+"+_material.ToString());
		}
	}


	// display

	protected override void _buildDisplay ()
	{
		_root.layer = 8;
		_materialDest = WMCloud.instance.getInt(_updateValue());
		_material = _materialDest;
		_image = addElement<Element>(new Element(ASSET.NONE, SPRITE.material_iron, "Element", 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default"));
		_textNum = addElement<TextElement>(new TextElement(_material.ToString(), TextAnchor.MiddleLeft, 0, 0, 0, FONT.Avenir_White, string.Empty, 40, 2, 0, 0, 0, 0, 0.8f, 0, 0, 0, string.Empty));
        if (!_isInventory)
        {
            _textNum.setText("+"+_material.ToString());
        }
	}
	public override void dispose ()
	{
		_image = null;
		_textNum = null;
		base.dispose ();
	}


	// events

	public override void update (float dt)
	{
		base.update (dt);
		int pChange = _change();
		if (pChange != 0)
		{
			_material += pChange;
			if (_isInventory)
			{
				_textNum.setText(_material.ToString());
			}
			else
			{
				_textNum.setText("+"+_material.ToString());
			}
			_spawnWinScreenParticle(SPRITE.victory_material_iron);
		}
	}


	// utils

	protected override void _refresh()
	{
		_materialDest = WMCloud.instance.getInt(_updateValue());
	}
	protected override CLOUD _updateValue ()
	{
		if (_isInventory)
		{
			return CLOUD.INT_INV_IRON;
		}
		return CLOUD.INT_NEW_IRON;
	}
}
