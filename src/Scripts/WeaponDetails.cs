/*
 * Builds an info badge for one weapon from its save data: a frame colored by weapon class, a tier
 * icon with a localized tier label, a weapon-type display and a shadow. updateWeapon can be called
 * again to switch weapons. Each call hides the existing children and flags them for deletion
 * before adding the new set, then puts the root and every child on layer 8.
 */
using UnityEngine;

public class WeaponDetails : Element
{
	
	public WeaponDetails(WEAPON pWeapon, WMTweener pTween, ASSET asset = ASSET.NONE, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1,
		float scaleX = 0, float scaleY = 0, float scaleZ = 0, string layer = "Default") : base(asset, SPRITE.NONE, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
		updateWeapon(pWeapon, pTween);
	}
	
	public void updateWeapon(WEAPON pWeapon, WMTweener pTween)
	{
		// Old children are hidden at once and only flagged for deletion, so this loop never
		// changes _children while iterating it.
		foreach (Element pElement in _children)
		{
			pElement.alpha = 0;
			pElement.doDelete = true;
		}
		
		// A weapon class other than the four checked here gets no frame.
		if (SaveData.savedGame.weapons[pWeapon].weaponClass == WEAPON_CLASS.LEGENDARY)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.weapon_info_class_orange, "Element", 0, 0, -50));
		}
		else if (SaveData.savedGame.weapons[pWeapon].weaponClass == WEAPON_CLASS.RARE)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.weapon_info_class_purple, "Element", 0, 0, -50));
		}
		else if (SaveData.savedGame.weapons[pWeapon].weaponClass == WEAPON_CLASS.UNCOMMON)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.weapon_info_class_blue, "Element", 0, 0, -50));
		}
		else if (SaveData.savedGame.weapons[pWeapon].weaponClass == WEAPON_CLASS.COMMON)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.weapon_info_class_green, "Element", 0, 0, -50));
		}
		
		// Tiers 1 to 3 get their own icon; any other value, including 0 or anything above 3, falls
		// through to the tier 4 icon.
		if (SaveData.savedGame.weapons[pWeapon].getTierCurrent() == 1)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.level_tier_1, "Element", -30, -20, -45, 0, 0, 0, 0.55f));
		}
		else if (SaveData.savedGame.weapons[pWeapon].getTierCurrent() == 2)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.level_tier_2, "Element", -30, -20, -45, 0, 0, 0, 0.55f));
		}
		else if (SaveData.savedGame.weapons[pWeapon].getTierCurrent() == 3)
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.level_tier_3, "Element", -30, -20, -45, 0, 0, 0, 0.55f));
		}
		else
		{
			this.addElement(new Element(ASSET.NONE, SPRITE.level_tier_4, "Element", -30, -20, -45, 0, 0, 0, 0.55f));
		}
		
		// The label key is "tier_" plus the tier number, for example tier_2, and the label sits
		// over the tier icon at (-30, -20).
		TextLocalized value = this.addElement(new TextLocalized("tier_" + SaveData.savedGame.weapons[pWeapon].getTierCurrent(), FONT.NONE, TextAnchor.MiddleCenter, 0, 0, 0, -30, -20, -50)) as TextLocalized;
		value.scale = 0.75f;
		value = null;
		
		this.addElement(new DisplayOverworldReqWeaponType(pTween, 50, 10, -40, SaveData.savedGame.weapons[pWeapon].type, 0.75f));
		
		this.addElement(new Element(ASSET.NONE, SPRITE.weapon_info_shadow, "Element", 0, 0, -40));
		
		root.layer = 8;
		
		// This loop also reaches the old children still flagged for deletion, because they remain
		// in _children.
		foreach (Element child in this._children)
		{
			child.root.layer = 8;
		}
	}
}
