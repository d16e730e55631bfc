/// <summary>
/// Weapon kinds: NONE is 0, then SWORD, AXE and SPEAR are 1 to 3.
/// </summary>
public enum TYPE_WEAPON
{
	NONE,
	SWORD,
	AXE,
	SPEAR
}
