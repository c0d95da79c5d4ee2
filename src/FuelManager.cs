/*
 * Tracks fuel as a tank fraction and vehicle health, both reset on Awake; DrainFuel turns miles
 * into a fraction of MilesPerTank, floored at empty.
 */
using UnityEngine;

public class FuelManager : MonoBehaviour
{
	public enum DamageReasons
	{
		ShotByAI
	}

	public static FuelManager Instance;

	// Miles a full tank lasts
	public float MilesPerTank = 50f;
	public float MaxHealth = 100f;

	#region "Properties"
	// 1 is a full tank, 0 empty
	public float RemainingFuel { get; set; }
	public float RemainingHealth { get; set; }
	#endregion

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
		ResetFuel();
		ResetHealth();
	}

	public void DrainFuel(float Miles)
	{
		// Example: 5 miles at 50 per tank drains 0.1 of the tank.
		RemainingFuel = Mathf.Max(0f, RemainingFuel - Miles / MilesPerTank);
	}

	public void ResetFuel()
	{
		RemainingFuel = 1f;
	}

	public void ResetHealth()
	{
		RemainingHealth = MaxHealth;
	}
}
