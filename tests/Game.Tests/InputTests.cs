// The input rules every screen rests on, through the game's own ButtonBase and WMCloud's input.
using Xunit;

public class InputTests
{
	[Fact]
	public void aTapOnAButtonClicksItAndATapBesideItDoesNot()
	{
		Play.scene();
		ElementManager _layer = new ElementManager("test", 8);
		ButtonBase _button = _layer.addElement(new ButtonBase(new WMTweener(), SPRITE.button_iap, "button", 100, 50));
		int _clicks = 0;
		_button.dispatcher.addEventListener(EVENT.BUTTON_CLICK, pEvent => _clicks++);

		Play.tap(612 + 60, 334);
		Assert.Equal(0, _clicks);
		Play.tap(612, 334);
		Assert.Equal(1, _clicks);
	}
}
