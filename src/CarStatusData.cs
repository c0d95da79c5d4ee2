/*
 * Car health per part, each starting at 1, with engine temperature and hydrolock starting at 0,
 * and the saved dents kept as one map plus three byte lists read at the same index.
 */
using System.Collections.Generic;

[System.Serializable]
public class CarStatusData
{
	// Part health, 1 = healthy
	public float FrontBumper = 1f;
	public float Radiator = 1f;
	public float Engine = 1f;
	public float FLWheel = 1f;
	public float FRWheel = 1f;
	public float LeftDoor = 1f;
	public float RightDoor = 1f;
	public float RLWheel = 1f;
	public float RRWheel = 1f;
	public float LeftBumper = 1f;
	public float RightBumper = 1f;
	public float Exhaust = 1f;
	public float FuelTank = 1f;

	public float EngineTemperature;
	public float Hydrolock;

	// Saved dents: vertex id -> index into the three packed offset lists
	public Dictionary<int,int> EVPMainMeshId = new Dictionary<int,int>();
	public List<byte> EVPMainMeshDamageX = new List<byte>();
	public List<byte> EVPMainMeshDamageY = new List<byte>();
	public List<byte> EVPMainMeshDamageZ = new List<byte>();
}
