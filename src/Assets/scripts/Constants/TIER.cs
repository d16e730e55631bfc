/// <summary>
/// Four tiers counted from 1, so ONE is 1 and FOUR is 4.
/// </summary>
public enum TIER
{
	ONE = 1,
	TWO,
	THREE,
	FOUR
}
