/*
 * Plain base dropdown showing the purchase_success text; closing dispatches ITEM_PURCHASE_CLOSE.
 * The overrides only forward to the base.
 */
using UnityEngine;

public class ScreenDropdownMessageItemPurchased : ScreenDropdownMessageBase 
{
	public ScreenDropdownMessageItemPurchased(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "purchase_success", FLOW.ITEM_PURCHASE_CLOSE) 
	{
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
