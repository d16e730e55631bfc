// Sorting layer names
public class WMLayer
{
	public const string LAYER_UI_TOP = "UITop";
	public const string LAYER_PLAYER = "Player";
}
