/*
 * Shows a bucket sprite that reacts to the combo count. When the count reaches
 * ConstantsApp.MAX_COMBO, its y tweens to 150 less than the original value; otherwise it tweens
 * back to the original.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisplayHeads : DisplayBase
{
	private float _origY;
	
	public DisplayHeads(WMTweener pTween, float pX, float pY, float pZ) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayHeads", pX, pY, pZ)
	{
	}

	protected override void _buildDisplay()
	{
		_root.layer = 8;
		
		_origY = pos.y;
		
		addElement(new Element(ASSET.NONE, SPRITE.fighting_bucket_1, "Element", 0, 0, 0, 0, 0, 0, 0.65f));
	}
	
	public override void dispose()
	{
		base.dispose();
	}
	
	protected override void _refresh()
	{
		if(WMCloud.instance.getInt(_updateValue()) >= ConstantsApp.MAX_COMBO)
		{
			_tween.tween(pos, 0.15f, new Dictionary<string, float> { { "y", _origY - 150 } }, true, EASE.LINEAR);
		}
		else
		{
			_tween.tween(pos, 0.15f, new Dictionary<string, float> { { "y", _origY } }, true, EASE.LINEAR);
		}
		
		// The bounce plays on every refresh, whether or not the position changed.
		WMTweenUtils.easeBounceIn(this, _tween, false);
	}
	
	protected override CLOUD _updateValue()
	{
		return CLOUD.INT_COMBO_COUNT;
	}
}
