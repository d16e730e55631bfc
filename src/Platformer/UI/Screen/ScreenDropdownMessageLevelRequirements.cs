/*
 * Shows what a locked level needs, compared against the currently equipped weapon. It builds three
 * rows for weapon type, class and tier, each with a right-aligned label and a left-aligned value
 * coloured green when met and red when not. The level definition is read once in the constructor
 * from the saved world and the selected locked level. Every element is added to the base
 * _messageBox.
 */
using UnityEngine;

public class ScreenDropdownMessageLevelRequirements : ScreenDropdownMessageBase 
{
	/// <summary>
	/// X of the value column; labels are right-anchored at x 0, so values start 20 units to their
	/// right.
	/// </summary>
	private static float _INFO_X_POS = 20;
	
	public ScreenDropdownMessageLevelRequirements(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "level_requirements", FLOW.LEVEL_REQUIREMENTS_CLOSE) 
	{
		// The saved world number is 1-based, hence the -1 for the outer index; the selected locked
		// level indexes within that world.
		LevelDef levelDef = SaveData.savedGame.levels[WMCloud.instance.getInt(CLOUD.INT_WORLD) - 1][WMCloud.instance.getInt(CLOUD.INT_SELECTED_LOCKED_LEVEL)];
		
		_textBox.pos.y = -95;
		_btnClose.pos.y = 90;
		_messageBox.addElement(new Element(ASSET.NONE, SPRITE.level_select_current_weapon_frame, 
			"Element", 0, -75, 1, 0, 0, 0, 0.65f, 0, 0, 0, "Default", 1));
		_messageBox.addElement(new TextLocalized("weapon_type", FONT.NONE, 
			TextAnchor.MiddleRight, 0, 0, 0, 0, -30, -1));
		_messageBox.addElement(new TextLocalized("weapon_class", FONT.NONE, 
			TextAnchor.MiddleRight, 0, 0, 0, 0, 0, -1));
		_messageBox.addElement(new TextLocalized("weapon_tier", FONT.NONE, 
			TextAnchor.MiddleRight, 0, 0, 0, 0, 30, -1));
		
		TextLocalized type = null;
		// NONE, and any type without its own case, falls to the default and shows any.
		switch (levelDef.levelUnlockType)
		{
			case TYPE_WEAPON.AXE:
			{
				type = _messageBox.addElement(new TextLocalized("weapon_axe", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, -30, -1)) as TextLocalized;
				break;
			}
			case TYPE_WEAPON.SPEAR:
			{
				type = _messageBox.addElement(new TextLocalized("weapon_spear", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, -30, -1)) as TextLocalized;
				break;
			}
			case TYPE_WEAPON.SWORD:
			{
				type = _messageBox.addElement(new TextLocalized("weapon_sword", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, -30, -1)) as TextLocalized;
				break;
			}
			default:
			{
				type = _messageBox.addElement(new TextLocalized("any", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, -30, -1)) as TextLocalized;
				break;
			}
		}
		
		// Red only when a specific type is required and differs: needing SPEAR while holding AXE
		// is red, and needing NONE is always green.
		if (SaveData.savedGame.currWeapon.type != levelDef.levelUnlockType && levelDef.levelUnlockType != TYPE_WEAPON.NONE)
		{
			type.setColor(1, 0, 0, 1);
		}
		else
		{
			type.setColor(0, 1, 0, 1);
		}
		
		Element val = null;
		switch (levelDef.levelUnlockClass)
		{
			case WEAPON_CLASS.COMMON:
			{
				val = _messageBox.addElement(new TextLocalized("any", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 0, -1)) as TextLocalized;
				break;
			}
			case WEAPON_CLASS.UNCOMMON:
			{
				val = _messageBox.addElement(new TextLocalized("weapon_uncommon", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 0, -1)) as TextLocalized;
				break;
			}
			case WEAPON_CLASS.RARE:
			{
				val = _messageBox.addElement(new TextLocalized("weapon_rare", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 0, -1)) as TextLocalized;
				break;
			}
			case WEAPON_CLASS.LEGENDARY:
			{
				val = _messageBox.addElement(new TextLocalized("weapon_legendary", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 0, -1)) as TextLocalized;
				break;
			}
			default:
			{
				val = _messageBox.addElement(new TextLocalized("any", FONT.NONE, 
					TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 0, -1)) as TextLocalized;
				break;
			}
		}
		
		// Compares classes by enum order; COMMON never fails, so needing RARE is red only while
		// the held class orders below it.
		if (levelDef.levelUnlockClass != WEAPON_CLASS.COMMON && levelDef.levelUnlockClass > SaveData.savedGame.currWeapon.weaponClass)
		{
			val.setColor(1, 0, 0, 1);
		}
		else
		{
			val.setColor(0, 1, 0, 1);
		}
		
		
		int tier = levelDef.levelUnlockTier;
		TextLocalized tierVal = null;
		TextLocalized tierMinimum = null;
		// The key is built from the tier number, so tier 3 gives tier_3.
		tierVal = _messageBox.addElement(new TextLocalized("tier_" + tier, FONT.Avenir_White, 
			TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS, 30, -1, 0, 0, 0, 0.5f)) as TextLocalized;
		tierVal.scale = 0.65f;
		
		// Tier 0 or 1 means no requirement: the value text is set to any and no minimum label is
		// added.
		if (levelDef.levelUnlockTier <= 1)
		{
			tierVal.setText("any");
		}
		else
		{
			tierMinimum = _messageBox.addElement(new TextLocalized("minimum", FONT.NONE, 
				TextAnchor.MiddleLeft, 0, 0, 0, _INFO_X_POS + 20, 30, -1)) as TextLocalized;
		}
		
		// Tier 3 against a current tier of 2 is red; tiers up to 1 are always green, and the
		// minimum label, when present, takes the same colour.
		if (levelDef.levelUnlockTier > 1 && levelDef.levelUnlockTier > SaveData.savedGame.currWeapon.getTierCurrent())
		{
			tierVal.setColor(1, 0, 0, 1);
			if (tierMinimum != null)
			{
				tierMinimum.setColor(1, 0, 0, 1);
			}
		}
		else
		{
			tierVal.setColor(0, 1, 0, 1);
			if (tierMinimum != null)
			{
				tierMinimum.setColor(0, 1, 0, 1);
			}
		}
	}
	
	public override void dispose()
	{	
		base.dispose();
	}
	
	protected override void _buildScreen()
	{
		base._buildScreen();
	}
	
	private void _setWeaponClassTint(Element pElement, WEAPON_CLASS pClass)
	{
		switch (pClass)
		{
			case WEAPON_CLASS.COMMON:
			{
				_colorTint(pElement, 0, 1, 0);
				break;
			}
			case WEAPON_CLASS.UNCOMMON:
			{
				_colorTint(pElement, 0, 0, 1);
				break;
			}
			case WEAPON_CLASS.RARE:
			{
				_colorTint(pElement, 1, 0, 1);
				break;
			}
			case WEAPON_CLASS.LEGENDARY:
			{
				_colorTint(pElement, 1, 0.5f, 0);
				break;
			}
		}
	}
}
