/*
 * Base dropdown with the level_requirements title raised to y -95, the close button at 75, and a
 * frame at y -75 holding the level_locked message; closing dispatches LEVEL_LOCKED_CLOSE.
 */
using UnityEngine;

public class ScreenDropdownMessageLevelLocked : ScreenDropdownMessageBase 
{
	public ScreenDropdownMessageLevelLocked(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "level_requirements", FLOW.LEVEL_LOCKED_CLOSE) 
	{
		_textBox.pos.y = -95;
		_btnClose.pos.y = 75;
		_messageBox.addElement(new Element(ASSET.NONE, SPRITE.level_select_current_weapon_frame, 
			"Element", 0, -75, 1, 0, 0, 0, 0.65f, 0, 0, 0, "Default", 1));
		_messageBox.addElement(new TextLocalized("level_locked", FONT.NONE, 
			TextAnchor.MiddleCenter, 0, 0, 450, 0, -5));
	}
	
	public override void dispose()
	{	
		base.dispose();
	}
	
	protected override void _buildScreen()
	{
		base._buildScreen();
	}
}
