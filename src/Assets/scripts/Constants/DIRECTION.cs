/// <summary>
/// Four directions for use inside this assembly; UP is zero, so it is the default.
/// </summary>
internal enum DIRECTION
{
	UP,
	DOWN,
	LEFT,
	RIGHT
}
