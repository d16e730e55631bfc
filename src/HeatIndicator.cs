/*
 * Bar whose y-scale, on each update, is the shared progress divided by its maximum, clamped to
 * 0–1; for example, 25 of 50 gives 0.5. Updates stop while the maximum is 0 or less, which avoids
 * dividing by zero. They also stop while tweenBarDown drives the bar, until resetBar empties it
 * and hands control back.
 */
using System.Collections.Generic;
using UnityEngine;

class HeatIndicator: Element 
{
	private Element _bar;
	private bool _tweening;

	public HeatIndicator(SPRITE asset = 0, float x = 0, float y = 0, float z = 0) : base(ASSET.NONE, asset, "", x, y, z, 0, 0, 0, 1, 0, 0, 0, "Particles", 1) 
	{
		setSortingLayer("Particles", true);

		// CREATE BAR
		_bar = addElement(new Element(ASSET.NONE, SPRITE.forge_indicator_3, "Element", 0, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Particles", 1));

		// CREATE FRAME
		Element frame = addElement(new Element(ASSET.NONE, SPRITE.forge_indicator_1, "Element", 0, 20, -3, 0, 0, 0, 1, 0, 0, 0, "Particles", 1));

		_tweening = false;
	}

	public override void dispose()
	{
		base.dispose();
		_bar = null;
	}

	public override void update(float dt)
	{
		base.update(dt);

		if(WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX) <= 0 || _tweening)
			return;

		_bar.scaleY = (float)(WMCloud.instance.getInt(CLOUD.INT_PROGRESS)) / (float)WMCloud.instance.getInt(CLOUD.INT_PROGRESS_MAX);
		_bar.scaleY = Mathf.Clamp(_bar.scaleY, 0f, 1f);
	}

	public void resetBar()
	{
		_bar.scaleY = 0f;
		_tweening = false;
	}

	public void  tweenBarDown(WMTweener _tween,float dur,float delay = 0)
	{
		_tween.tween(_bar, dur, new Dictionary<string, float>() { {"scaleY", 0f} }, true, EASE.EASE, delay);
		_tweening = true;
	}
}
