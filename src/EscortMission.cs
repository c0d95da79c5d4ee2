/*
 * Holds an escort job's AI car and its animation script.
 */
using UnityEngine;

[System.Serializable]
public class EscortMission
{
	public GameObject SpawnedAIVehicle;
	public AICarAnimation CarAnimation;
}
