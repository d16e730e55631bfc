/*
 * Shows the crafting tutorial as a dropdown message: the constructor repositions the base layout
 * and adds a frame and the tutorial text. Opening and closing add chain sounds after the base
 * behaviour.
 */
using UnityEngine;

public class ScreenDropdownCraftingTutorial : ScreenDropdownMessageBase {

	public ScreenDropdownCraftingTutorial(SCREEN pId, Transform pParent) : base(pId, pParent, "crafting_tutorial", FLOW.CRAFTING_TUTORIAL_CLOSE) {
		_textBox.pos.y					= -95f;
		_btnClose.pos.y					= 75f;
		
		_messageBox.addElement(new Element(ASSET.NONE, SPRITE.level_select_current_weapon_frame, y:-75f, z:1f, scale:0.65f));
		// The text is read from cloud storage once, when the screen is constructed.
		_messageBox.addElement(new TextLocalized(WMCloud.instance.getString(CLOUD.STRING_CRAFTING_TUTORIAL), FONT.NONE, TextAnchor.MiddleCenter, wordWrap:450, y:-5f, z:-1f));
	}
	
	public override void dispose() {
		base.dispose();
	}
	
	protected override void _buildScreen() {
		base._buildScreen();
	}
	
	//Overrides
	protected override void _openScreen() {
		base._openScreen();
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_in, 0.1f, true);
	}
	
	protected override void _closeScreen() {
		base._closeScreen();
		WMCloud.instance.sound.playClip(SOUND.maa_sfx_chain_out, 0.1f, true);
	}
}
