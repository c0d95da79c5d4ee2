using System.Collections.Generic;
using UnityEngine;

public class PoliceMissionManager : MonoBehaviour
{
	public enum MissionTypes
	{
		None,
		Escort_Car,
		CarChase_Car
	}

	public enum MissionState
	{
		InProgress,
		Failed
	}

	public enum FailReason
	{
		VehicleDestroyed
	}

	public static PoliceMissionManager Instance;

	public List<EscortMission> EscortMissionData = new List<EscortMission>();

	public int TotalJobsCompleted;
	public int TotalJobsFailed;

	#region "Properties"
	public MissionTypes ActiveMissionType { get; set; }
	public int ActiveMissionId { get; set; }
	public MissionState JobState { get; set; }
	// Enemies left in the job; set by StartMission
	public int EnemiesRemaining { get; set; }
	public bool IsEscortEnemiesAngryAtPlayer { get; set; }
	public bool IsInMission { get; set; }
	public bool IsInMissionEndStage { get; set; }
	public bool IsMissionPrompted { get; set; }
	public bool IsMissionReady { get; set; }
	public float TimeSinceLastMission { get; set; }
	public float TimeSinceLastMissionPrompt { get; set; }
	#endregion

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
		TotalJobsCompleted = PlayerPrefs.GetInt("TotalJobsCompleted", 0);
		TotalJobsFailed = PlayerPrefs.GetInt("TotalJobsFailed", 0);
	}

	/// <summary>
	/// The job-accept button: MissionObjects is the job's inactive holder of its suspects,
	/// hostages and AI car. It is activated last, because AICarAnimation.Awake reads the type.
	/// </summary>
	public void StartMission(MissionTypes Type, int MissionId, GameObject MissionObjects)
	{
		ActiveMissionType = Type;
		ActiveMissionId = MissionId;
		JobState = MissionState.InProgress;
		IsInMission = true;
		IsEscortEnemiesAngryAtPlayer = false;
		IsInMissionEndStage = false;
		TimeSinceLastMission = 0;

		EnemiesRemaining = 0;
		foreach (EnemyCharacterHandler Enemy in MissionObjects.GetComponentsInChildren<EnemyCharacterHandler>(true))
		{
			if (!Enemy.Data.IsHostage)
			{
				EnemiesRemaining++;
			}
		}

		foreach (AICarAnimation Car in MissionObjects.GetComponentsInChildren<AICarAnimation>(true))
		{
			while (EscortMissionData.Count <= MissionId)
			{
				EscortMissionData.Add(new EscortMission());
			}
			EscortMissionData[MissionId].SpawnedAIVehicle = Car.gameObject;
			EscortMissionData[MissionId].CarAnimation = Car;
		}

		MissionObjects.SetActive(true);
	}

	void Update()
	{
		TimeSinceLastMission += Time.deltaTime;
		TimeSinceLastMissionPrompt += Time.deltaTime;

		// A job marked failed from outside (a chased car crashing) ends here
		if (IsInMission && JobState == MissionState.Failed)
		{
			FailJob("[b]Job failed![/b] The suspect's vehicle was wrecked!", true);
		}
	}

	public void MissionFailed(FailReason Reason, bool ShowMessage)
	{
		switch (Reason)
		{
			case FailReason.VehicleDestroyed:
				FailJob("[b]Job failed![/b] Your vehicle was destroyed!", ShowMessage);
				break;
		}
	}

	/// <summary>
	/// A job still in progress ends as failed, then the mission state is reset.
	/// </summary>
	public void Cleanup()
	{
		FailJob(string.Empty, false);

		ActiveMissionType = MissionTypes.None;
		ActiveMissionId = 0;
		JobState = MissionState.InProgress;
		EnemiesRemaining = 0;
		IsEscortEnemiesAngryAtPlayer = false;
		IsInMissionEndStage = false;
		IsMissionPrompted = false;
		IsMissionReady = false;
	}

	// The last enemy down completes the job
	public void OnEnemyKilled()
	{
		if (!IsInMission)
		{
			return;
		}

		EnemiesRemaining--;
		if (EnemiesRemaining <= 0)
		{
			IsInMission = false;
			IsInMissionEndStage = false;
			TotalJobsCompleted++;
			SaveJobTotals();
			TimeSinceLastMission = 0;
			IngameMessageManager.Instance.ShowMessage("[b]Job complete![/b] All suspects are down!", 3f);
		}
	}

	public void OnHostageKilled()
	{
		FailJob("[b]Job failed![/b] A hostage was killed!", true);
	}

	// Ends the job in progress as failed
	private void FailJob(string Message, bool ShowMessage)
	{
		if (!IsInMission)
		{
			return;
		}

		JobState = MissionState.Failed;
		IsInMission = false;
		IsInMissionEndStage = false;
		TotalJobsFailed++;
		SaveJobTotals();
		TimeSinceLastMission = 0;
		if (ShowMessage)
		{
			IngameMessageManager.Instance.ShowMessage(Message, 3f);
		}
	}

	// Kept across starts, as the drive distance is
	private void SaveJobTotals()
	{
		PlayerPrefs.SetInt("TotalJobsCompleted", TotalJobsCompleted);
		PlayerPrefs.SetInt("TotalJobsFailed", TotalJobsFailed);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// True when the first thing on the line from the muzzle to the player (on foot, or the active
	/// vehicle while driving) is the player.
	/// </summary>
	public bool HasLineOfSightWithPlayer(Vector3 From, out RaycastHit Hit)
	{
		Transform Target = GameManager.Instance.IsInVehicleMode ? VehicleManager.Instance.GetActiveVehicle().Container.transform : PlayerHandler.Instance.transform;
		return HasLineOfSight(From, Target, out Hit);
	}

	public bool HasLineOfSightWithEscortedVehicle(Vector3 From, out RaycastHit Hit)
	{
		return HasLineOfSight(From, EscortMissionData[ActiveMissionId].SpawnedAIVehicle.transform, out Hit);
	}

	// The target counts as hit when the collider hit is on it or on one of its children
	private bool HasLineOfSight(Vector3 From, Transform Target, out RaycastHit Hit)
	{
		if (Physics.Linecast(From, Target.position, out Hit))
		{
			return Hit.collider.transform.IsChildOf(Target);
		}
		return false;
	}
}
