/// <summary>
/// Bike health per part, each starting at 1, plus engine temperature and hydrolock, which start at
/// 0.
/// </summary>
[System.Serializable]
public class BikeStatusData
{
	// Part health, 1 = healthy
	public float FrontWheel = 1f;
	public float Handlebars = 1f;
	public float Engine = 1f;
	public float CoolingFan = 1f;
	public float RearBike = 1f;
	public float Exhaust = 1f;
	public float RearWheel = 1f;

	public float EngineTemperature;
	public float Hydrolock;
}
