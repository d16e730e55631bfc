/// <summary>
/// The four states a button can report; UP is zero, so it is the default.
/// </summary>
public enum BUTTON_STATE
{
	UP,
	DOWN,
	OVER,
	CLICK
}
