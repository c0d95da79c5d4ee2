[System.Serializable]
public class VehicleStore
{
	public bool IsDestroyed;
	public float MilesDriven;
	public bool VehiclePurchased;
	// Seconds after GameManager.EpochStart, negative until the vehicle is unlocked
	public int UnlockTimestamp = -1;
	public CarStatusData CarDamage = new CarStatusData();
	public BikeStatusData BikeDamage = new BikeStatusData();
}
