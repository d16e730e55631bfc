/// <summary>
/// A dropdown help message whose text follows the saved control scheme: 0 shows "buttons", 1 shows
/// "swipes", and any other value keeps the text set up by the base.
/// </summary>
public class ScreenControlMessage : ScreenDropdownMessageBase
{
	public ScreenControlMessage(SCREEN pId, UnityEngine.Transform pParent) : base(pId, pParent, "buttons", FLOW.HELP_CLOSE)
	{
		switch(WMCloud.instance.getInt(CLOUD.INT_CONTROL_SCHEME)){
			case 0:
				_textBox.setText("buttons");
				break;
			case 1:
				_textBox.setText("swipes");
				break;
		}
	}
}
