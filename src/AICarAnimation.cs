/*
 * Gives an AI vehicle a health pool scaled by the player's net completed jobs. Each late frame it
 * compares the agent's accumulated damage with that pool, turning on smoke at 75% and crashing the
 * vehicle at 100%.
 */
using UnityEngine;

public class AICarAnimation : MonoBehaviour
{
	public AINavAgent AgentScript { get; set; }
	public Transform SelfVehicle;
	public float VehicleHealth { get; set; }

	void Awake ()
	{
		AgentScript = SelfVehicle.GetComponent<AINavAgent>();
		// Net successes never drop below zero; for example, 7 completed and 3 failed gives 4.
		int ChaseBonus = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, int.MaxValue);

		if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car)
		{
			// Escort missions grow health at half the rate: a bonus of 4 gives 1000 + 50*16/4 =
			// 1200 here, against 1400 in the other branch.
			VehicleHealth = 1000f + (50f * ChaseBonus * ChaseBonus / 4);
		}
		else
		{
			VehicleHealth = 1000f + (50f * ChaseBonus * ChaseBonus / 2);
		}
	}

	void LateUpdate ()
	{
		if (AgentScript.DamageAmount >= VehicleHealth)
		{
			DoCrash();
		}

		if ((AgentScript.DamageAmount / VehicleHealth) >= 0.75f)
		{
			AgentScript.SetSmoke(true);
		}
	}

	/// <summary>
	/// Use this script to make the AI vehicle crash and stay stationary. Override wheel effect stuff here
	/// </summary>
	public void DoCrash ()
	{
		// The Crashed flag makes repeat calls from LateUpdate do nothing, so the mission state is
		// set once.
		if (AgentScript.Crashed == false)
		{
			AgentScript.Crashed = true;

			// Set mission state
			if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.CarChase_Car)
			{
				PoliceMissionManager.Instance.JobState = PoliceMissionManager.MissionState.Failed;
			}
		}
	}
}
