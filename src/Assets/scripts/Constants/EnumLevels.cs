/// <summary>
/// A single level value: EASY, set to 1 rather than 0.
/// </summary>
public enum EnumLevels
{
	EASY = 1
}
