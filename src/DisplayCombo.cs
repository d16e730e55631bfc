/*
 * Shows the combo counter and the screen-edge border strips that react to WMCloud's combo count.
 * _refresh reads the count and tweens three tiers of top and bottom strips by how far the combo
 * has reached toward ConstantsApp.MAX_COMBO. It also picks a shake strength and a fire effect for
 * the tier and pops the counter's scale. update jitters the counter around its home position every
 * frame using that shake strength, unless hideCounter has slid it away; showCounter brings it
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DisplayCombo : DisplayBase
{
	/// <summary>
	/// Set by _refresh to 0, 1, 1.5 or 2 according to the tier, and read by update to scale the
	/// per-frame jitter.
	/// </summary>
	private float _shakeMult;
	
	/// <summary>
	/// True between hideCounter and showCounter. While it is set, update stops repositioning the
	/// counter so the slide tween is not overwritten, and _refresh skips the scale pop.
	/// </summary>
	private bool _counterHidden;
	private Element _counterContainer;
	private TextElement _comboNum;
	private float _combo;
	private Element _fireBack;
	private Element _fire1;
	private Element _fire2;
	private Element _fire3;
	private Element _maxCombo;
	
	private Element _barTopContainer;
	private Element _barBottomContainer;
	
	/// <summary>
	/// Border strips grouped by tier. Each list holds a pair on the top bar and a pair on the
	/// bottom bar, so _refresh can tween every strip of one tier together.
	/// </summary>
	private List<Element> _bars1;
	private List<Element> _bars2;
	private List<Element> _bars3;
	
	public DisplayCombo(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayCombo", pX, pY)
	{
	}

	protected override void _buildDisplay()
	{
		_root.layer = 8;
		
		_combo = WMCloud.instance.getInt(_updateValue());
		
		// This home position is repeated in update and showCounter, so a change here must be
		// mirrored there.
		_counterContainer = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", ConstantsApp.STAGE_CENTER_X - 290, -ConstantsApp.STAGE_CENTER_Y + 205));
		_fireBack = _counterContainer.addElement(new Element(ASSET.NONE, SPRITE.splatter_combo_backing, "Element", 14, -107, 150, 0, 0, 0, 1, 0.8f));
		
		// All three fire effects start hidden; _setFire shows at most one of them at a time.
		_fire1 = _counterContainer.addElement(new Element(ASSET.Combo_Fire_1));
		_fire1.visible = false;
		_fire2 = _counterContainer.addElement(new Element(ASSET.Combo_Fire_2));
		_fire2.visible = false;
		_fire3 = _counterContainer.addElement(new Element(ASSET.Combo_Fire_3));
		_fire3.visible = false;
		
		_counterContainer.addElement(new Element(ASSET.NONE, SPRITE.splatter_1, "Element", 0, 0, -1, 0, 0, 0, 1, -0.8f, 0.8f, 0, "Particles"));
		_counterContainer.addElement(new TextLocalized("hud_combo_x", FONT.Butch_Sundance, TextAnchor.MiddleLeft, 0, 0, 0, -114, -37, -5, 0, 0, 10, 0.5f, 0, 0, 0, "Particles"));
		_comboNum = _counterContainer.addElement(new TextElement(_combo.ToString(), TextAnchor.MiddleLeft, 0, 0, 0, FONT.Butch_Sundance, String.Empty, 105, -8, -5, 0, 0, 10, 0.9f, 0, 0, 0, "Particles"));
		
		_bars1 = new List<Element>();
		_bars2 = new List<Element>();
		_bars3 = new List<Element>();
		
		// Each bar container gets two copies of every strip, at x 0 and x 1024, laid side by side
		// along the edge.
		_barTopContainer = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", -ConstantsApp.STAGE_CENTER_X, -ConstantsApp.STAGE_CENTER_Y - 3, -1, 0, 0, 0, 1, 0, -1));
		
		Element topBorder1 = new Element(ASSET.NONE, SPRITE.combo_border_1, "Element", 0, 1, -1);
		_barTopContainer.addElement(topBorder1);
		_bars1.Add(topBorder1);
		Element topBorder1_2 = new Element(ASSET.NONE, SPRITE.combo_border_1, "Element", 1024, 1, -1);
		_barTopContainer.addElement(topBorder1_2);
		_bars1.Add(topBorder1_2);
		
		Element topBorder2 = new Element(ASSET.NONE, SPRITE.combo_border_2, "Element", 0, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		// Tier two and tier three strips are tinted dark grey (83, 83, 83), while tier one strips
		// keep their sprite colour.
		topBorder2.setColorInt(83, 83, 83, 255);
		_barTopContainer.addElement(topBorder2);
		_bars2.Add(topBorder2);
		Element topBorder2_2 = new Element(ASSET.NONE, SPRITE.combo_border_2, "Element", 1024, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		topBorder2_2.setColorInt(83, 83, 83, 255);
		_barTopContainer.addElement(topBorder2_2);
		_bars2.Add(topBorder2_2);
		
		Element topBorder3 = new Element(ASSET.NONE, SPRITE.combo_border_3, "Element", 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		topBorder3.setColorInt(83, 83, 83, 255);
		_barTopContainer.addElement(topBorder3);
		_bars3.Add(topBorder3);
		Element topBorder3_2 = new Element(ASSET.NONE, SPRITE.combo_border_3, "Element", 1024, 0, 0, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		topBorder3_2.setColorInt(83, 83, 83, 255);
		_barTopContainer.addElement(topBorder3_2);
		_bars3.Add(topBorder3_2);
		
		_barBottomContainer = addElement(new Element(ASSET.NONE, SPRITE.NONE, "Element", -ConstantsApp.STAGE_CENTER_X, ConstantsApp.STAGE_CENTER_Y + 3, -1, 0, 0, 0, 1, 0, 0));
		
		Element bottomBorder1 = new Element(ASSET.NONE, SPRITE.combo_border_1, "Element", 0, 1, -1);
		_barBottomContainer.addElement(bottomBorder1);
		_bars1.Add(bottomBorder1);
		Element bottomBorder1_2 = new Element(ASSET.NONE, SPRITE.combo_border_1, "Element", 1024, 1, -1);
		_barBottomContainer.addElement(bottomBorder1_2);
		_bars1.Add(bottomBorder1_2);
		
		Element bottomBorder2 = new Element(ASSET.NONE, SPRITE.combo_border_2, "Element", 0, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		bottomBorder2.setColorInt(83, 83, 83, 255);
		_barBottomContainer.addElement(bottomBorder2);
		_bars2.Add(bottomBorder2);
		Element bottomBorder2_2 = new Element(ASSET.NONE, SPRITE.combo_border_2, "Element", 1024, 0, -2, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		bottomBorder2_2.setColorInt(83, 83, 83, 255);
		_barBottomContainer.addElement(bottomBorder2_2);
		_bars2.Add(bottomBorder2_2);
		
		Element bottomBorder3 = new Element(ASSET.NONE, SPRITE.combo_border_3, "Element", 0, 0, -3, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		bottomBorder3.setColorInt(83, 83, 83, 255);
		_barBottomContainer.addElement(bottomBorder3);
		_bars3.Add(bottomBorder3);
		Element bottomBorder3_2 = new Element(ASSET.NONE, SPRITE.combo_border_3, "Element", 1024, 0, -3, 0, 0, 0, 1, 0, 0, 0, "Default", 0);
		bottomBorder3_2.setColorInt(83, 83, 83, 255);
		_barBottomContainer.addElement(bottomBorder3_2);
		_bars3.Add(bottomBorder3_2);
	}

	public override void dispose()
	{
		_counterContainer = null;
		_comboNum = null;
		_fireBack = null;
		_fire1 = null;
		_fire2 = null;
		_fire3 = null;
		_maxCombo = null;
		
		_barTopContainer = null;
		_barBottomContainer = null;
		
		// Strips are flagged doDelete and the lists are then cleared and dropped. The null checks
		// let dispose run even when _buildDisplay never created the lists.
		if(_bars1 != null)
		{
			for(int i = _bars1.Count - 1; i >= 0; i--)
			{
				_bars1[i].doDelete = true;
			}
			_bars1.Clear();
			_bars1 = null;
		}
		if(_bars2 != null)
		{
			for(int i = _bars2.Count - 1; i >= 0; i--)
			{
				_bars2[i].doDelete = true;
			}
			_bars2.Clear();
			_bars2 = null;
		}
		if(_bars3 != null)
		{
			for(int i = _bars3.Count - 1; i >= 0; i--)
			{
				_bars3[i].doDelete = true;
			}
			_bars3.Clear();
			_bars3 = null;
		}
		
		base.dispose();
	}
	
	public override void update(float dt)
	{
		base.update(dt);
		
		if(!_counterHidden)
		{
			if(_shakeMult > 0)
			{
				// The jitter is -50·m·dt plus a random fraction of 200·m·dt, so the offset falls
				// between -50·m·dt and 150·m·dt. At m = 2 and dt = 0.016 that is about -1.6 to 4.8
				// units. It is added to the home position each frame, so it never accumulates.
				float xMod = -50 * _shakeMult * dt + WMCloud.instance.random.getRandomFloat(0, 1) * (200 * _shakeMult * dt);
				float yMod = -50 * _shakeMult * dt + WMCloud.instance.random.getRandomFloat(0, 1) * (200 * _shakeMult * dt);
				
				_counterContainer.pos.x = ConstantsApp.STAGE_CENTER_X - 290 + xMod;
				_counterContainer.pos.y = -ConstantsApp.STAGE_CENTER_Y + 205 + yMod;
			}
			else
			{
				// With no shake, the counter is set straight to its home position, which also
				// clears any offset left from earlier jitter.
				_counterContainer.pos.x = ConstantsApp.STAGE_CENTER_X - 290;
				_counterContainer.pos.y = -ConstantsApp.STAGE_CENTER_Y + 205;
			}
		}
	}
	
	protected override void _refresh()
	{
		_combo = WMCloud.instance.getInt(_updateValue());
		
		// Tier one: below half of MAX_COMBO, scaleY tweens to 3 times the fraction of that half.
		// For example, MAX_COMBO 100 and combo 25 give 25/50·3 = 1.5. From half upward, alpha is
		// tweened to MAX_COMBO divided by the combo instead.
		foreach(Element barOne in _bars1)
		{
			if(_combo < ConstantsApp.MAX_COMBO*0.5f)
			{
				_tween.tween(barOne, 0.15f, new Dictionary<string, float> { { "scaleY", (_combo/(ConstantsApp.MAX_COMBO*0.5f))*3 } }, true, EASE.EASE_EXPO_IN);	
			}
			else
			{
				_tween.tween(barOne, 0.15f, new Dictionary<string, float> { { "alpha", ConstantsApp.MAX_COMBO/_combo } }, true, EASE.EASE_EXPO_IN);	
			}
		}
		foreach(Element barTwo in _bars2)
		{
			// Tier two alpha is (combo − half) divided by a quarter of MAX_COMBO. With MAX_COMBO
			// 100, combo 60 gives (60−50)/25 = 0.4, and combo 75 gives 1.
			_tween.tween(barTwo, 0.15f, new Dictionary<string, float> { { "alpha", (_combo - ConstantsApp.MAX_COMBO*0.5f)/(ConstantsApp.MAX_COMBO*0.25f) } }, true, EASE.EASE_EXPO_OUT);
		}
		foreach(Element barThree in _bars3)
		{
			// Tier three uses the same ramp starting at three quarters: combo 90 with MAX_COMBO
			// 100 gives (90−75)/25 = 0.6.
			_tween.tween(barThree, 0.15f, new Dictionary<string, float> { { "alpha", (_combo - ConstantsApp.MAX_COMBO*0.75f)/(ConstantsApp.MAX_COMBO*0.25f) } }, true, EASE.EASE_EXPO_OUT);
		}
		
		
		// A combo under 1 makes the counter transparent, stops the shake and clears the fire.
		if(_combo < 1)
		{
			_shakeMult = 0;
			_counterContainer.alpha = 0;
			_setFire(0);
		}
		else
		{
			_counterContainer.alpha = 1;
			
			// A combo above MAX_COMBO matches none of these branches, so the shake, text and fire
			// keep whatever the previous call set.
			if(_combo < ConstantsApp.MAX_COMBO*0.5f)
			{
				_shakeMult = 0;
				_comboNum.setText(_combo.ToString());
				
				_setFire(0);
			}
			else if(_combo < ConstantsApp.MAX_COMBO*0.75f)
			{
				_shakeMult = 1;
				_comboNum.setText(_combo.ToString());
				
				_setFire(1);
			}
			else if(_combo < ConstantsApp.MAX_COMBO)
			{
				_shakeMult = 1.5f;
				_comboNum.setText(_combo.ToString());
				
				_setFire(2);
			}
			else if(_combo == ConstantsApp.MAX_COMBO)
			{
				_shakeMult = 2;
				_comboNum.setText("max");
				
				_setFire(3);
			}
			
			if(!_counterHidden)
			{
				// The pop grows the counter to 1.25 and then returns it to 1, with each tween
				// lasting 0.15 s. It is skipped while the counter is hidden.
				_tween.tween(_counterContainer, 0.15f, new Dictionary<string, float> { { "scale", 1.25f } }, true, EASE.EASE_OUT, 0.15f);
				_tween.tween(_counterContainer, 0.15f, new Dictionary<string, float> { { "scale", 1 } }, false, EASE.EASE_IN);
			}
		}
	}
	
	/// <summary>
	/// Hides all three fire effects, then shows only the one matching pState 1–3. State 0 sets the
	/// backing's alpha to 0 at once. States 1–3 fade the backing in over 0.5 s only when it is
	/// fully transparent, so repeated calls within a lit tier do not restart the fade.
	/// </summary>
	private void _setFire(int pState)
	{
		_fire1.visible = false;
		_fire2.visible = false;
		_fire3.visible = false;
		
		switch(pState)
		{
			case 0:
				_fireBack.alpha = 0;
				break;
			
			case 1:
				if(_fireBack.alpha <= 0)
				{
					_tween.tween(_fireBack, 0.5f, new Dictionary<string, float> { { "alpha", 1 } }, true, EASE.LINEAR);
				}
				_fire1.visible = true;
				break;
			
			case 2:
				if(_fireBack.alpha <= 0)
				{
					_tween.tween(_fireBack, 0.5f, new Dictionary<string, float> { { "alpha", 1 } }, true, EASE.LINEAR);
				}
				_fire2.visible = true;
				break;
			
			case 3:
				if(_fireBack.alpha <= 0)
				{
					_tween.tween(_fireBack, 0.5f, new Dictionary<string, float> { { "alpha", 1 } }, true, EASE.LINEAR);
				}
				_fire3.visible = true;
				break;
		}
	}
	
	public void hideCounter()
	{
		_counterHidden = true;
		
		// Tweens the counter's y to -STAGE_CENTER_Y - 205, which is 410 units below its home y
		// value, over 0.25 s.
		_tween.tween(_counterContainer.pos, 0.25f, new Dictionary<string, float> { { "y", -ConstantsApp.STAGE_CENTER_Y - 205 } }, true, EASE.LINEAR);
	}
	
	public void showCounter()
	{
		_counterHidden = false;
		
		// Tweens the y back to the same home value that update uses.
		_tween.tween(_counterContainer.pos, 0.25f, new Dictionary<string, float> { { "y", -ConstantsApp.STAGE_CENTER_Y + 205 } }, true, EASE.LINEAR);
	}
	
	protected override CLOUD _updateValue()
	{
		return CLOUD.INT_COMBO_COUNT;
	}
}
