// The input rules every screen rests on, through the game's own ButtonBase and WMCloud's input.
using System.Collections.Generic;
using UnityEngine;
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

		// A tap 60 pixels right of 612, 334 misses the button and gives no click; the tap on 612,
		// 334 gives one.
		Play.tap(612 + 60, 334);
		Assert.Equal(0, _clicks);
		Play.tap(612, 334);
		Assert.Equal(1, _clicks);
	}

	[Fact]
	public void theArmoryTellsASwipeThatChangesTheWeaponFromATapThatZoomsOnIt()
	{
		// The first tap on 512 400 zooms on the weapon; the second zooms back out before the swipe
		// changes the weapon.
		string _output = Play.host(Play.savedGame(), "wait 10", "tap 130 130", "wait 4", "tap 512 400", "wait 1.5", "scene", "tap 512 400", "wait 1", "swipe 800 400 300 400", "wait 1", "scene");
		string _zoomed = Play.after(_output, "wait 1.5");
		// The slice stops at the next tap, so only the zoomed scene is checked, with the bottom
		// frame at y -384; after the swipe it is back at 0 and the counter reads 2 / 21.
		Assert.Contains("ui_frame_bottom_1 (512, -384)", _zoomed.Substring(0, _zoomed.IndexOf("> tap")));
		string _swiped = Play.after(_output, "swipe 800 400 300 400");
		Assert.Contains("\"2 / 21\"", _swiped);
		Assert.Contains("ui_frame_bottom_1 (512, 0)", _swiped);
	}

	[Fact]
	public void aFingerLiftedAwayAndDownAgainOnTheNextFrameGoesUpBeforeItsNewTouchWhileAnotherStaysDown()
	{
		Play.scene();
		List<string> _events = new List<string>();
		WMInput.InputDelegate _listen = (pInput, pPhase, pPointer) => { if (pInput == INPUT_TYPE.MOUSE) _events.Add(pPointer.id + " " + pPhase); };
		WMCloud.instance.input.inputEvent += _listen;
		// Each triple is finger id, x and whether it is held; finger 1 lifts at 200 and is down
		// again at 300 on the next frame while finger 2 stays down, and the expected order has 1
		// MOVE and 1 UP before the new 1 DOWN.
		foreach (int[] _touch in new int[][] { new[] { 1, 100, 1 }, new[] { 2, 900, 1 }, new[] { 1, 200, 0 }, new[] { 1, 300, 1 }, new[] { 1, 300, 0 }, new[] { 2, 900, 0 } }) {
			Input.feedTouch(_touch[0], new Vector3(_touch[1], 300, 0), _touch[2] == 1);
			Play.frame();
		}
		WMCloud.instance.input.inputEvent -= _listen;
		Assert.Equal(new[] { "1 DOWN", "2 DOWN", "1 MOVE", "1 UP", "1 DOWN", "1 UP", "2 UP" }, _events);
	}
}
