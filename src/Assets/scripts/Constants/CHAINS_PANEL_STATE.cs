/// <summary>
/// Stages of a panel's show and hide cycle; WAITING is zero, so it is the default.
/// </summary>
internal enum CHAINS_PANEL_STATE
{
	WAITING,
	IN,
	IDLE,
	OUT
}
