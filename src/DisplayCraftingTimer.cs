/*
 * Shows a crafting countdown as a masked red fill with edge particles. Both track WMCloud's
 * FLOAT_TIME as a fraction of FLOAT_TIME_MAX, beside a localized "time left" label shown to one
 * decimal. Building the display sets the maximum to 40 at the grind station and 30 elsewhere, then
 * fills the time to that maximum. reset repeats that setup after a timer, or hides the display
 * instead.
 */
using System;
using UnityEngine;

public class DisplayCraftingTimer : DisplayBase
{
	private float _displayTimer;
	
	private Element _bar;
	private Element _barParticles;
	
	private TextElement _timeLeft;
	
	public DisplayCraftingTimer(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayCraftingTimer", pX, pY)
	{
	}

	protected override void _buildDisplay()
	{
		_root.layer = 8;
		
		_displayTimer = WMCloud.instance.getInt(_updateValue());
		
		// timer bg
		addElement(new Element(ASSET.NONE, SPRITE.timer_bg, "Element", -250, -2, -1));
		// red progress bar
		_bar = addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", -204, -2, -2));
		// 733 is the full width of the mask; _refresh scales it by the remaining fraction of time.
		_bar.spriteMask.size = new Vector2(733, 64);
		_bar.root.GetComponentInChildren<SpriteRenderer>().sprite = WMCloud.instance.assets.getSprite(SPRITE.timer_fill_red);
		
		// orange frame
		addElement(new Element(ASSET.NONE, SPRITE.timer_frame, "Element", -250, 0, -5));
		
		// These values are written into shared WMCloud state, so anything reading FLOAT_TIME sees
		// a full timer as soon as this display is built.
		if(SaveData.savedGame.currWeapon.getCurrentStation() == STATION.STATION_GRIND)
		{
			WMCloud.instance.setFloat(CLOUD.FLOAT_TIME_MAX, 40);
		}
		else
		{
			WMCloud.instance.setFloat(CLOUD.FLOAT_TIME_MAX, 30);
		}
		WMCloud.instance.setFloat(CLOUD.FLOAT_TIME, WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX));
		
		_timeLeft = addElement(new TextElement(String.Empty, TextAnchor.MiddleLeft, 0, 0, 0, WMCloud.instance.localization.getTranslationData("time_left").font, String.Empty, _bar.pos.x+14, 3, -10, 0, 0, 0, WMCloud.instance.localization.getTranslationData("time_left").scale, 0, 0, 0));
		_SetTimeLeftText();
		
		// particles for the bar edge.
		_barParticles = addElement(new Element(ASSET.Transition_exp_bar_edge_fill, SPRITE.NONE, "Element", -367.5f, -2, -7));
		_barParticles.root.GetComponent<ParticleSystem>().Play();
	}

	public override void dispose()
	{
		_bar = null;
		_barParticles = null;
		_timeLeft = null;
		
		base.dispose();
	}
	
	protected override void _refresh()
	{
		// _barParticles is the last element built and is cleared in dispose, so null here means
		// there is nothing to update.
		if(_barParticles == null)
		{
			return;
		}
		_displayTimer = WMCloud.instance.getFloat(_updateValue());
		
		// For example, 15 of 30 seconds remaining gives a mask 0.5·733 = 366.5 wide.
		_bar.spriteMask.size = new Vector2((_displayTimer/WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX))*733, 64);
		
		// At a full timer the edge particles are parked at y -500; otherwise they sit at the
		// fill's right edge.
		if(_displayTimer >= WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX))
		{
			_barParticles.pos.y = -500;
		}
		else
		{
			_barParticles.pos.y = -2;
			_barParticles.pos.x = _bar.pos.x + ((_displayTimer/WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX))*733);
		}
		
		_SetTimeLeftText();
	}
	protected void _SetTimeLeftText()
	{
		_timeLeft.setText(WMCloud.instance.localization.getTranslationData("time_left").data + ": " + String.Format("{0:f1}",WMCloud.instance.getFloat(CLOUD.FLOAT_TIME)));
	}
	
	protected override CLOUD _updateValue()
	{
		return CLOUD.FLOAT_TIME;
	}
	
	/// <summary>
	/// Stops the edge particles at once. When _tween.timer(2, 0) completes, pShowTimer either makes
	/// the display opaque and refills the time to its station maximum, or makes it transparent and
	/// sets the time to four times the maximum.
	/// </summary>
	public void reset(bool pShowTimer, bool pStationGrind = false)
	{
		_barParticles.root.GetComponent<ParticleSystem>().Stop();
		_tween.timer(2, 0).onComplete(() => {if(pShowTimer){
					  alpha = 1;
					  if(SaveData.savedGame.currWeapon.getCurrentStation() == STATION.STATION_GRIND)
					  {
					  	WMCloud.instance.setFloat(CLOUD.FLOAT_TIME_MAX, 40);
					  }
					  else
					  {
					  	WMCloud.instance.setFloat(CLOUD.FLOAT_TIME_MAX, 30);
					 	}
						WMCloud.instance.setFloat(CLOUD.FLOAT_TIME, WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX)); 
				}else{
						alpha = 0;
						Debug.Log("alpha is 0");
						WMCloud.instance.setFloat(CLOUD.FLOAT_TIME, 4 * WMCloud.instance.getFloat(CLOUD.FLOAT_TIME_MAX));
				}});
	}
}
