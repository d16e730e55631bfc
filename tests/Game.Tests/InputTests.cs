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

	[Fact]
	public void theArmoryTellsASwipeThatChangesTheWeaponFromATapThatZoomsOnIt()
	{
		string _output = Play.host(Play.savedGame(), "wait 10", "tap 130 130", "wait 4", "tap 512 400", "wait 1.5", "scene", "tap 512 400", "wait 1", "swipe 800 400 300 400", "wait 1", "scene");
		string _zoomed = Play.after(_output, "wait 1.5");
		Assert.Contains("ui_frame_bottom_1 (512, -384)", _zoomed.Substring(0, _zoomed.IndexOf("> tap")));
		string _swiped = Play.after(_output, "swipe 800 400 300 400");
		Assert.Contains("\"2 / 21\"", _swiped);
		Assert.Contains("ui_frame_bottom_1 (512, 0)", _swiped);
	}
}
