/// <summary>
/// What a rewarded video pays for.
/// </summary>
public enum VideoAdsEvent
{
	None,
	Help,
	Charge,
	Fish
}
