/// <summary>
/// Graphics quality levels; GameManager keeps the active one.
/// </summary>
public enum GraphicsTier
{
	Tier1,
	Tier2
}
