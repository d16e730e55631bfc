/// <summary>
/// Input schemes the player can choose, such as swipe, on-screen buttons, joysticks and keyboard;
/// Swipe is zero, so it is the default.
/// </summary>
public enum ControlType
{
	Swipe,
	VirtualButtonsRight,
	VirtualButtonsLeft,
	VirtualButtonsSplit,
	VirtualButtonsRightBig,
	VirtualButtonsLeftBig,
	VirtualButtonsSplitBig,
	VirtualJoystickLeft,
	VirtualJoystickRight,
	Controller,
	FireTv,
	Keyboard
}
