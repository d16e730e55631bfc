/// <summary>
/// A shop element with an optional public text child that callers can show or hide by setting its
/// alpha to 1 or 0; both calls do nothing while text is null.
/// </summary>
public class ShopElement : Element
{
	public Element text;
	
	public ShopElement(ASSET asset = ASSET.NONE, string id = "", float x = 0, float y = 0, float z = 0, float rotX = 0, float rotY = 0, float rotZ = 0, float scale = 1,
		float scaleX = 0, float scaleY = 0, float scaleZ = 0, string layer = "Default") : base(asset, SPRITE.NONE, id, x, y, z, rotX, rotY, rotZ, scale, scaleX, scaleY, scaleZ)
	{
	}
	
	public void showText()
	{
		if (text !=null)
		{
			text.alpha = 1;
		}
	}
	
	public void hideText()
	{
		if (text !=null)
		{
			text.alpha = 0;
		}
	}
}
