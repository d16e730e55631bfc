/*
 * Shows a coin count next to a coin sprite. The value comes from a WMCloud int: the inventory
 * total when the inventory flag is set, otherwise the newly earned amount, which is shown with a
 * leading "+". On each update, the step returned by the base class's _change is added to the shown
 * count, the text is rewritten and a gold coin particle is spawned.
 */
using System;
using UnityEngine;

public class DisplayCoins : DisplayMaterialBase
{
	public DisplayCoins(bool pIsInventory, WMTweener pTween, float pX, float pY, float pScale = 1) : base(pIsInventory, pTween, pX, pY, pScale)
	{
		_isInventory = pIsInventory;
		
		// _refresh reads the target total, so _material starts equal to it, and the "+" prefix is
		// applied only to the non-inventory variant.
		_refresh();
		
		_material = _materialDest;
		if(_isInventory)
		{
			_textNum.setText(_material.ToString());
		}
		else
		{
			_textNum.setText("+" + _material.ToString());
		}
	}

	protected override void _buildDisplay()
	{
		_root.layer = 8;
		
		_materialDest = WMCloud.instance.getInt(_updateValue());
		_material = _materialDest;
		
		_image = addElement(new Element(ASSET.NONE, SPRITE.material_coin, "Element", 0, -5));
		_textNum = addElement(new TextElement(_material.ToString(), TextAnchor.MiddleLeft, 0, 0, 0, FONT.Avenir_White, String.Empty, 40, 2, 0, 0, 0, 0, 0.8f));
		
		if(!_isInventory)
		{
			_textNum.setText("+" + _material.ToString());
		}
	}

	public override void dispose()
	{
		_image = null;
		_textNum = null;
		
		base.dispose();
	}

	public override void update(float dt)
	{
		base.update(dt);
		
		int change = _change();
		// Only a nonzero step rewrites the text and spawns a particle; a zero step leaves the
		// display untouched for that frame.
		if(change != 0)
		{
			_material += change;
			if(_isInventory)
			{
				_textNum.setText(_material.ToString());
			}
			else
			{
				_textNum.setText("+" + _material.ToString());
			}
			
			_spawnWinScreenParticle(SPRITE.victory_material_gold_coin);
		}
	}
	
	protected override void _refresh()
	{
		_materialDest = WMCloud.instance.getInt(_updateValue());
	}
	
	protected override CLOUD _updateValue()
	{
		if(_isInventory)
		{
			return CLOUD.INT_INV_COINS;
		}
		
		return CLOUD.INT_NEW_COINS;
	}
	
}
