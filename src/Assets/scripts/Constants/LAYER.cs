/// <summary>
/// One named layer value: UI_TOP, set to 8.
/// </summary>
public enum LAYER
{
	UI_TOP = 8
}
