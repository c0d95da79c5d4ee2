using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	public enum CleanupReason
	{
		FlipVehicle
	}

	public static GameManager Instance;

	// Where EnterGame places the active vehicle, and where it goes once after a destruction
	public Transform SpawnPoint;
	public Transform HospitalSpawnPoint;
	// The flashing hint on the in-game vehicle-select button
	public GameObject IngameBikeSelectFlash;
	public int ArmorPrice = 500;
	public float MinTimeBetweenInterstitials = 180f;
	public GraphicsTier ActiveGraphicsTier;
	// Build flags, off in this build
	public bool IsAndroidTVBuild = false;
	public bool IsPremiumBuild = false;

	public readonly DateTime EpochStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#region "Properties"
	public bool IsInVehicleMode { get; set; }
	public float TimeSinceSwitchedVehicleMode { get; set; }
	public float TimeSinceLastInterstitial { get; set; }
	public int TotalBrowsedBikes { get; set; }
	public bool RespawnHospitalNextPlay { get; set; }
	public bool ReturnToGameFromBikeSelect { get; set; }
	#endregion

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	void Update()
	{
		TimeSinceSwitchedVehicleMode += Time.deltaTime;
		// Real time, so it also counts while the game is paused on a menu
		TimeSinceLastInterstitial += Time.unscaledDeltaTime;
	}

	public int GetArmorPrice()
	{
		return ArmorPrice;
	}

	/// <summary>
	/// False puts the rider off the vehicle: the player on foot appears at Location and the camera
	/// follows them. True hides the player on foot and the camera goes back to the active vehicle.
	/// </summary>
	public void SetVehicleMode(bool WantVehicleMode, Transform Location)
	{
		IsInVehicleMode = WantVehicleMode;
		TimeSinceSwitchedVehicleMode = 0;

		GameObject PlayerObject = PlayerHandler.Instance.gameObject;
		if (!WantVehicleMode)
		{
			PlayerObject.transform.position = Location.position;
			PlayerObject.transform.rotation = Location.rotation;
			PlayerObject.SetActive(true);
			CameraManager.Instance.SetFollowTarget(PlayerObject.transform);
		}
		else
		{
			PlayerObject.SetActive(false);
			VehicleData ActiveVehicle = VehicleManager.Instance.GetActiveVehicle();
			// A crashed bike rider gets back on, so the next crash can happen
			if (ActiveVehicle.BikeScript != null)
			{
				ActiveVehicle.BikeScript.Crashed = false;
			}
			CameraManager.Instance.SetFollowTarget(ActiveVehicle.Camera3rdPersonTransform);
		}
	}

	public void SetIngameBikeSelectFlashState(bool WantActive)
	{
		if (IngameBikeSelectFlash != null)
		{
			IngameBikeSelectFlash.SetActive(WantActive);
		}
	}

	/// <summary>
	/// Moves the explosion object to the position and shows it. Radius and Force are accepted for
	/// the callers; nothing is pushed.
	/// </summary>
	public void DoExplosionAtPosition(Vector3 Position, GameObject Explosion, float Radius, float Force)
	{
		if (Explosion != null)
		{
			Explosion.transform.position = Position;
			Explosion.SetActive(true);
		}
	}

	public void SetPausedState(bool Paused)
	{
		Time.timeScale = Paused ? 0f : 1f;
	}

	/// <summary>
	/// Ends any active mission as failed and clears it up.
	/// </summary>
	public void CleanupLevel(CleanupReason Reason)
	{
		PoliceMissionManager.Instance.Cleanup();
	}

	/// <summary>
	/// Shows the in-game screen and spawns the active vehicle at the spawn point (the hospital
	/// point once after a destruction), with the player driving and the game unpaused.
	/// </summary>
	public void EnterGame()
	{
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);

		Transform Point = RespawnHospitalNextPlay ? HospitalSpawnPoint : SpawnPoint;
		RespawnHospitalNextPlay = false;
		VehicleManager.Instance.SpawnVehicle(VehicleManager.Instance.GetActiveVehicle(), Point.position, Point.rotation);

		SetVehicleMode(true, Point);
		SetPausedState(false);
	}

	// The selection screen's play button
	public void OnVehicleSelected()
	{
		int SelectedId = BikeSelectionHandler.Instance.ActiveSelectedID;
		if (VehicleManager.Instance.CanUseVehicle(SelectedId))
		{
			VehicleManager.Instance.OnVehicleChanged(SelectedId);
			EnterGame();
		}
		else
		{
			VehicleManager.Instance.PromptPurchaseVehicle(SelectedId);
		}
	}
}
