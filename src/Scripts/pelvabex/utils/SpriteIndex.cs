// Where a sprite is: the sheet it is cut from and its place in that sheet
public class SpriteIndex
{
	public string path;
	public int index;

	public SpriteIndex(string pPath, int pIndex)
	{
		path = pPath;
		index = pIndex;
	}
}
