/// <summary>
/// Weapon Quality Constants
/// </summary>
/// <remarks>
/// The quality a crafted weapon ends with, as stored in CLOUD.INT_WEAPON_QUALITY:
/// the station's SCORE (NEGATIVE, BRONZE, SILVER, GOLD), or 0 when the crafting was quit.
/// </remarks>
public class ConstantsWeaponQuality
{
	public enum WEAPON_QUALITY
	{
		NONE	= (int)SCORE.NEGATIVE,
		BAD		= (int)SCORE.BRONZE,
		OKAY	= (int)SCORE.SILVER,
		GREAT	= (int)SCORE.GOLD
	}
}
