[System.Serializable]
public class AnalyticsStore
{
	// One-time hints and tips
	public bool HasBeenNotifiedAboutBikeSelect;
	public bool HasHadEngineTemperatureHint;
	public bool HasHadIngameRepairHint;
	public bool HasHadResetVehicleHint;
	public bool HasShownCarHitDamageTip;
	public bool HasShownVehicleArmorTip;

	// Purchases: only ever set by a purchase
	public bool HasPurchasedAnything;
	public bool HasPurchasedUnlockEverything;
	// Seconds after GameManager.EpochStart, negative until bought
	public int HasPurchasedUnlockEverythingTimestamp = -1;

	public int LastSelectedVehicleID;
	// A/B vehicle order: 1 or 2, 0 until the first start picks one
	public int VehicleOrdering;
}
