/*
 * Shows an elite enemy's health as a masked red bar whose width is WMCloud's QTE enemy health
 * divided by its maximum, drawn behind a frame, an icon and dividers. It starts flagged hidden at
 * its constructed y. show tweens y to that value plus 150 and hide tweens it back, each over 0.15
 * s, keeping isHidden in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisplayEnemyHealth : DisplayBase
{
	private int _health;
	private int _maxHealth;
	public bool isHidden;
	
	private float _origY;
	private Element _bar;
	
	public DisplayEnemyHealth(WMTweener pTween, float pX, float pY) : base(pTween, ASSET.NONE, SPRITE.NONE, "DisplayEnemyHealth", pX, pY)
	{
	}

	protected override void _buildDisplay()
	{
		isHidden = true;
		
		_origY = pos.y;
		
		_root.layer = 8;
		
		_health = WMCloud.instance.getInt(_updateValue());
		_maxHealth = WMCloud.instance.getInt(CLOUD.INT_QTE_ENEMY_HEALTH_MAX);
		// A maximum of 0 or less is clamped to 1, so the width division in _refresh never divides
		// by zero.
		if(_maxHealth <= 0)
		{
			_maxHealth = 1;
		}
		
		// healthpoints bg
		addElement(new Element(ASSET.NONE, SPRITE.elite_healthbar_back, "Element", 0, -2, -1));
		// red health bar
		_bar = addElement(new Element(ASSET.masked_bar, SPRITE.NONE, "Element", 5, -2, -2));
		_bar.spriteMask.size = new Vector2(315, 34);
		_bar.root.GetComponentInChildren<SpriteRenderer>().sprite = WMCloud.instance.assets.getSprite(SPRITE.elite_healthbar_red);
		
		// dividers
		for(int dividerNumber = 0; dividerNumber < 5; dividerNumber++)
		{
			// Only indices 1 to 3 draw a divider, placed at x 82, 164 and 246.
			if(dividerNumber > 0 && dividerNumber < 4)
			{
				addElement(new Element(ASSET.NONE, SPRITE.elite_healthbar_divider, "Element", 82*dividerNumber, 0, -4));
			}
		}
		
		// total health bar frame
		addElement(new Element(ASSET.NONE, SPRITE.elite_healthbar_frame, "Element", 0, 0, -5));
		
		// total health bar icon
		addElement(new Element(ASSET.NONE, SPRITE.elite_healthbar_icon, "Element", -30, 0, -6));
	}

	public override void dispose()
	{
		_bar = null;
		
		base.dispose();
	}
	
	protected override void _refresh()
	{
		_health = WMCloud.instance.getInt(_updateValue());
		// When the stored maximum differs, it is re-read with the same clamp. A stored value of 0
		// or less leaves _maxHealth at 1, so this branch runs again on every call.
		if(_maxHealth != WMCloud.instance.getInt(CLOUD.INT_QTE_ENEMY_HEALTH_MAX))
		{
			_maxHealth = WMCloud.instance.getInt(CLOUD.INT_QTE_ENEMY_HEALTH_MAX);
			if(_maxHealth <= 0)
			{
				_maxHealth = 1;
			}
		}
		
		// Both operands are cast to float, so 3 of 4 health gives 0.75·315 = 236.25 rather than
		// the 0 that integer division would produce.
		_bar.spriteMask.size = new Vector2(((float)_health/(float)_maxHealth)*315, 34);
	}
	
	public void show()
	{
		isHidden = false;
		_tween.tween(pos, 0.15f, new Dictionary<string, float> { { "y", _origY + 150 } }, true, EASE.LINEAR);
	}
	
	public void hide()
	{
		isHidden = true;
		_tween.tween(pos, 0.15f, new Dictionary<string, float> { { "y", _origY } }, true, EASE.LINEAR);
	}
	
	protected override CLOUD _updateValue()
	{
		return CLOUD.INT_QTE_ENEMY_HEALTH;
	}
}
