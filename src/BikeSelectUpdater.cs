/*
 * Fills the vehicle selection screen: a header with total miles and completed jobs, and for each
 * entry in BikeOptions its speed, strength and mileage stats, bar fills, first unmet unlock
 * requirement and lock overlay. It refreshes on enable and whenever UpdateScreen is called.
 * Enabling it also clears the in-game flash state for bike selection.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BikeSelection
{
	public UILabel UnlockMethodLabel;
	public UILabel BottomLabel;
	public GameObject LockOverlay;
	public UILabel TopSpeedValue;
	public UILabel StrengthValue;
	public UILabel MileageValue;
	public UIWidget TopSpeedInnerBar;
	public UIWidget StrengthInnerBar;
	public GameObject BackgroundCar;
}

public class BikeSelectUpdater : MonoBehaviour
{
	public static BikeSelectUpdater Instance;

	public UILabel MilesDrivenLabel;

	public List<BikeSelection> BikeOptions = new List<BikeSelection>();

	void Awake ()
	{
		// Keeps the first registered instance; later copies do not replace it.
		Instance = (Instance == null) ? this : Instance;
	}

	void OnEnable ()
	{
		UpdateScreen();
		GameManager.Instance.SetIngameBikeSelectFlashState (false);
	}

	public void UpdateScreen ()
	{
		MilesDrivenLabel.text = ("[FFEE00][b]" + VehicleManager.Instance.TotalDriveDistance.ToString ("F2") + "[/b][-] total miles driven" + "\n[sup][FFBB00]" + PoliceMissionManager.Instance.TotalJobsCompleted.ToString() + "[-] total jobs completed[/sup]");

		// Update vehicle selection screen
		for (int i = 0; i < BikeOptions.Count; i++)
		{
			BikeSelection Selection = BikeOptions[i];
			Selection.BottomLabel.text = "Unlocked! Tap to drive!";

			// Index i is shared across BikeOptions, the vehicle list and the saved vehicle data,
			// so all three must be in the same order and the last two at least as long as
			// BikeOptions.
			VehicleData Vehicle = VehicleManager.Instance.Vehicles[i];
			float TopSpeed = Vehicle.CarScript.GetMaxSpeed();
			float Strength = Vehicle.Strength;
			float DrivenMiles = SaveDataManager.Instance.PlayerVehicleData[i].MilesDriven;

			Selection.TopSpeedValue.text = Mathf.RoundToInt (TopSpeed).ToString() + " MPH";
			Selection.StrengthValue.text = Mathf.RoundToInt (Strength) + "x";
			Selection.MileageValue.text = DrivenMiles.ToString ("F2") + " mi";

			// The speed bar fills to speed over 150, so 120 MPH puts the right anchor at 0.8;
			// strength is used as the fraction directly.
			Selection.TopSpeedInnerBar.rightAnchor.Set (TopSpeed / 150f, 0f);
			Selection.TopSpeedInnerBar.ResetAndUpdateAnchors();
			Selection.StrengthInnerBar.rightAnchor.Set (Strength, 0f);
			Selection.StrengthInnerBar.ResetAndUpdateAnchors();

			// Show locked
			if (VehicleManager.Instance.HasEnoughMiles (i) == false)
			{
				Selection.UnlockMethodLabel.text = "[b][33FF33]DRIVE " + VehicleManager.Instance.MilesNeededVehicle (i).ToString ("F2") + "MILES[-] OR " + "[FFFF00]TAP TO UNLOCK![-][/b]";
			}
			else if (VehicleManager.Instance.HasEnoughJobs (i) == false)
			{
				Selection.UnlockMethodLabel.text = "[b][33FF33]COMPLETE " + VehicleManager.Instance.JobsNeededVehicle (i).ToString() + " JOBS[-] OR [FFFF00]TAP TO UNLOCK![-][/b]";
			}
			else if (VehicleManager.Instance.HasNeededProStatus (i) == false)
			{
				Selection.UnlockMethodLabel.text = "[b][FFFF00]UPGRADE TO PRO & UNLOCK ALL TRUCKS![-][/b]";
			}
			else
			{
				Selection.UnlockMethodLabel.text = "[b][33FF33]Locked![-][/b]";
			}

			// Entries without a lock overlay also leave their background car untouched.
			if (Selection.LockOverlay != null)
			{
				if (VehicleManager.Instance.CanUseVehicle (i) == false)
				{
					Selection.LockOverlay.SetActive (true);
					Selection.BackgroundCar.SetActive (false);
				}
				else
				{
					Selection.LockOverlay.SetActive (false);
					Selection.BackgroundCar.SetActive (true);
				}
			}
		}
	}
}
