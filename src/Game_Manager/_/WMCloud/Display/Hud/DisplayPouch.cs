/*
 * Shows a pouch icon at 0.65 scale that plays a bounce-in ease through WMTweenUtils each time
 * _refresh runs; its value key is the new-coins count.
 */
using UnityEngine;


public class DisplayPouch : DisplayBase
{
	public DisplayPouch(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayPouch", pX, pY, pZ)
	{
	}

	// display
	
	protected override void _buildDisplay ()
	{
		_root.layer = 8;
        addElement<Element>(new Element(ASSET.NONE, SPRITE.fighting_pounch_1, "Element", 0, 0, 0, 0, 0, 0, 0.65f, 0, 0, 0, "Default"));
	}
	
	public override void dispose ()
	{
		base.dispose ();
	}
	
	
	// utils

	protected override void _refresh()
	{
		WMTweenUtils.easeBounceIn(this, _tween, false);
	}
	protected override CLOUD _updateValue ()
	{
		return CLOUD.INT_NEW_COINS;
	}
}
