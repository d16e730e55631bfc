/*
 * Base dropdown showing the restore_iap text; closing dispatches IAP_RESTORE_CLOSE.
 */
using UnityEngine;

public class ScreenDropdownMessageRestoreIAP : ScreenDropdownMessageBase 
{
	public ScreenDropdownMessageRestoreIAP(SCREEN pId, Transform pParent) : 
	base(pId, pParent, "restore_iap", FLOW.IAP_RESTORE_CLOSE) 
	{
	}
}
