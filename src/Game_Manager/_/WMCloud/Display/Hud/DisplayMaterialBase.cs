/*
 * Shared base for material counters. It holds the target value read from WMCloud (_materialDest)
 * and the shown value (_material), and _change returns the step that moves the shown value toward
 * the target. Subclasses apply that step each update and redraw their text. This base reads the
 * bronze key for inventory or new amounts, chosen by _isInventory.
 */
using UnityEngine;


public class DisplayMaterialBase : DisplayBase
{
	// model

	protected bool _isInventory;

	// display objects

	protected Element _image;
	protected TextElement _textNum;

	/// <summary>
	/// _materialDest is the value read from WMCloud; _material is the value the text shows, and it
	/// trails the target.
	/// </summary>
	protected int _materialDest;
	protected int _material;


	public DisplayMaterialBase(bool pIsInventory, WMTweener pTween, float pX, float pY, float pScale) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayMaterialBase", pX, pY, 0, 0, 0, 0, pScale)
	{
		_isInventory = pIsInventory;
	}

	// dispose

	public override void dispose ()
	{
		_image = null;
		_textNum = null;
		base.dispose ();
	}


	// refs

	public Element image { get { return _image; } }


	// utils

    protected virtual int _change()
    {
        // The step is the largest power of ten, up to 10000, that is strictly below the remaining
        // gap, signed toward the target; a zero gap returns 0. Example from 0 to a target of 2350:
        // +1000 twice, +100 three times, +10 four times (a gap of exactly 10 is not above 10),
        // then +1 ten times.
        int tChange = 0;
        if (Mathf.Abs(_materialDest - _material) > 10000)
        {
            if (_materialDest - _material > 0)
            {
                tChange = 10000;
            }
            else
            {
                tChange = -10000;
            }
        }
        else if (Mathf.Abs(_materialDest - _material) > 1000)
        {
            if (_materialDest - _material > 0)
            {
                tChange = 1000;
            }
            else
            {
                tChange = -1000;
            }
        }
        else if (Mathf.Abs(_materialDest - _material) > 100)
        {
            if (_materialDest - _material > 0)
            {
                tChange = 100;
            }
            else
            {
                tChange = -100;
            }
        }
        else if (Mathf.Abs(_materialDest - _material) > 10)
        {
            if (_materialDest - _material > 0)
            {
                tChange = 10;
            }
            else
            {
                tChange = -10;
            }
        }
        else if (_materialDest != _material)
        {
            if (_materialDest - _material > 0)
            {
                tChange = 1;
            }
            else
            {
                tChange = -1;
            }
        }
        return tChange;
    }

    protected void _spawnWinScreenParticle(SPRITE assetType)
    {
        if (!_isInventory)
        {
            return;
        }
    }

    protected override void _refresh()
    {
        _materialDest = WMCloud.instance.getInt(_updateValue());
    }
    protected override CLOUD _updateValue ()
    {
        if (_isInventory)
        {
            return CLOUD.INT_INV_BRONZE;
        }
        return CLOUD.INT_NEW_BRONZE;
    }
}
