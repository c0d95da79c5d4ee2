/*
 * Runs the vehicle select carousel, where the camera's x is set to the selected index, so each
 * slot is one world unit along x. Menu navigation, click buttons and drag gestures all change the
 * selection through ChangeSelection. It clamps the index, sets target scales for the selected
 * vehicle and its neighbours, and rewrites the name, description, price and bonus labels for both
 * the touch and controller layouts. Update eases the camera and models toward those targets using
 * unscaled time, so the screen still animates when the time scale is zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class BikeSelectionHandler : MonoBehaviour
{
	public static BikeSelectionHandler Instance;

	public Transform CameraTransform;
	/// <summary>
	/// The target the camera moves toward in Update, set by ChangeSelection and by dragging.
	/// </summary>
	Vector3 WantedCamPos;

	/// <summary>
	/// Target scales per vehicle, in the same order as the vehicle list and seeded from the models'
	/// scales in Awake.
	/// </summary>
	List<Vector3> WantedScales = new List<Vector3>();
	public int ActiveSelectedID
	{
		get; private set;
	}
	public UILabel BikeName;
	public UILabel BikeDescription;
	public UILabel BikePriceLabelTouch;
	public UILabel BikeBonusLabelTouch;
	public UILabel BikePriceLabelController;
	public UILabel BikeBonusLabelController;

	/// <summary>
	/// Camera speed in units per second: 100 nearly snaps into place on SetActiveSelected, while 3
	/// gives a glide during browsing and drags.
	/// </summary>
	float MoveSpeed = 100f;

	/// <summary>
	/// Drag state: the camera position at drag start, the accumulated drag in world units, and
	/// whether a change made mid-drag is waiting for the drag to end.
	/// </summary>
	Vector3 CamOnDragStart;
	float CamDragAdjustment;
	bool WaitingForDragStop;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
		WantedCamPos = CameraTransform.position;
		for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
		{
			WantedScales.Add (VehicleManager.Instance.Vehicles[i].VehicleSelectUIDummy.localScale);
		}
	}

	void OnEnable ()
	{
		SetActiveSelected (VehicleManager.Instance.ActiveVehicleId);
	}

	public void ForceUpdateVehicleSelection ()
	{
		SetActiveSelected (ActiveSelectedID);
	}

	public void UpdateLockOverlays ()
	{
		for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
		{
			VehicleManager.Instance.Vehicles[i].VehicleSelectLockOverlay.gameObject.SetActive (!VehicleManager.Instance.CanUseVehicle (i));
		}
	}

	public void SetActiveSelected (int SelectedId)
	{
		MoveSpeed = 100f;

		ActiveSelectedID = SelectedId;
		// A zero change re-clamps the index and refreshes the targets and labels without sound or
		// a browse count.
		ChangeSelection (0);
		UpdateLockOverlays();
	}

	void Update ()
	{
		// Input smaller than 0.5 in size rounds to zero and is ignored.
		int ChangeValue = Mathf.RoundToInt (InputManager.Instance.GetMenuNavigation());
		if (ChangeValue >= 1 || ChangeValue <= -1)
		{
			ChangeSelection (ChangeValue);
		}

		// Spin the selected vehicle
		VehicleManager.Instance.Vehicles[ActiveSelectedID].VehicleSelectUIDummy.Rotate (Vector3.up, 30f * Time.unscaledDeltaTime, Space.Self);

		// Move cam
		CameraTransform.position = Vector3.MoveTowards (CameraTransform.position, WantedCamPos, MoveSpeed * Time.unscaledDeltaTime);

		// Update car scales
		Vector3 LockOverlayBaseScale = new Vector3 (0.07f, 0.06f, 0.06f);
		for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
		{
			Transform VehicleModel = VehicleManager.Instance.Vehicles[i].VehicleSelectUIDummy;
			VehicleModel.localScale = Vector3.MoveTowards (VehicleModel.localScale, WantedScales[i], 1 * Time.unscaledDeltaTime);

			// Position lock overlay within a certain range
			float DistanceScaleValue = 1f;
			// The overlay multiplier applies only once a model reaches one of its three target
			// scales; while the model is still scaling the multiplier stays at 1.
			if (Mathf.Approximately (VehicleModel.localScale.x, 0.15f))
			{
				DistanceScaleValue = 1f;
			}
			else if (Mathf.Approximately (VehicleModel.localScale.x, 0.2f))
			{
				DistanceScaleValue = 1.1f;
			}
			else if (Mathf.Approximately (VehicleModel.localScale.x, 0.3f))
			{
				DistanceScaleValue = 1.7f;
			}

			VehicleManager.Instance.Vehicles[i].VehicleSelectLockOverlay.localScale = LockOverlayBaseScale * DistanceScaleValue;
		}
	}

	public void OnDragStart ()
	{
		CamOnDragStart = CameraTransform.position;
		CamDragAdjustment = 0f;
		MoveSpeed = 3f;
	}

	public void OnDragEnd ()
	{
		// If a change already fired mid-drag, releasing only resets the drag state.
		if (WaitingForDragStop == false)
		{
			// Lock to a dragging value
			int ToChange = 0;
			// On release the selection snaps by the accumulated drag: 1.7 moves two right, 0.3 one
			// right, -0.3 one left and anything below -1.5 two left.
			if (CamDragAdjustment > 1.5)
			{
				ToChange = 2;
			}
			else if (CamDragAdjustment > 0f)
			{
				ToChange = 1;
			}
			else if (CamDragAdjustment > -1.5f)
			{
				ToChange = -1;
			}
			else
			{
				ToChange = -2;
			}

			ChangeSelection (ToChange);
		}

		CamDragAdjustment = 0f;
		WaitingForDragStop = false;
		MoveSpeed = 3f;
	}

	public void DragSelection (Vector2 Delta)
	{
		if (WaitingForDragStop)
		{
			return;
		}

		// Dragging a third of the screen width moves the target one unit, which is one slot;
		// dragging left raises the adjustment and moves the camera right.
		CamDragAdjustment -= (Delta.x / (Screen.width / 3f));

		// At either end the drag may overshoot by only 0.25 units, so it cannot pass the first or
		// last vehicle.
		if (ActiveSelectedID <= 0)
		{
			CamDragAdjustment = Mathf.Clamp (CamDragAdjustment, -0.25f, float.MaxValue);
		}
		else if (ActiveSelectedID >= VehicleManager.Instance.Vehicles.Count - 1)
		{
			CamDragAdjustment = Mathf.Clamp (CamDragAdjustment, float.MinValue, 0.25f);
		}

		WantedCamPos = CamOnDragStart + (Vector3.right * CamDragAdjustment);

		// Check if we should immediately instantly take a change
		int ToChange = (CamDragAdjustment > 0.5f) ? 1 : ((CamDragAdjustment > -0.5f) ? 0 : -1);
		if (ToChange != 0)
		{
			// Moving the drag origin to the new target stops the camera from jumping back when the
			// adjustment resets.
			CamOnDragStart = WantedCamPos;
			CamDragAdjustment = 0f;
			ChangeSelection (ToChange);
			WaitingForDragStop = true;
		}
	}

	public void ChangeSelection (int ChangeAmount = 0)
	{
		// Clamps to the list bounds: with 5 vehicles, index 4 plus 2 stays 4, and index 1 minus 3
		// becomes 0.
		ActiveSelectedID = (ActiveSelectedID + ChangeAmount >= VehicleManager.Instance.Vehicles.Count) ? VehicleManager.Instance.Vehicles.Count - 1 : ((ActiveSelectedID + ChangeAmount < 0) ? 0 : ActiveSelectedID + ChangeAmount);

		// Play sound effect
		if (ChangeAmount != 0)
		{
			MoveSpeed = 3f;
			if (ChangeAmount > 0)
			{
				SoundManager.Instance.PlaySound (SoundManager.SoundList.RightMove, 1f, 1f, false);
			}
			else if (ChangeAmount < 0)
			{
				SoundManager.Instance.PlaySound (SoundManager.SoundList.LeftMove, 1f, 1f, false);
			}

			GameManager.Instance.TotalBrowsedBikes++;
		}

		// Update scales
		for (int i = 0; i < VehicleManager.Instance.Vehicles.Count; i++)
		{
			// The selected model grows to 0.3, its neighbours to 0.2 and the rest to 0.15; these
			// are the sizes Update checks for overlay scaling.
			if (i == ActiveSelectedID - 1 || i == ActiveSelectedID + 1)
			{
				WantedScales[i] = new Vector3 (0.2f, 0.2f, 0.2f);
			}
			else if (i == ActiveSelectedID)
			{
				WantedScales[i] = new Vector3 (0.3f, 0.3f, 0.3f);
			}
			else
			{
				WantedScales[i] = new Vector3 (0.15f, 0.15f, 0.15f);
			}

			// Reset unselected car angles
			if (i != ActiveSelectedID)
			{
				// Unselected models go back to a fixed angle, since only the selected one spins in
				// Update.
				VehicleManager.Instance.Vehicles[i].VehicleSelectUIDummy.localEulerAngles = new Vector3 (0f, -130f, 0f);
			}
		}

		// Move cam smoothly
		Vector3 MoveTowards = CameraTransform.position;
		MoveTowards.x = ActiveSelectedID;
		WantedCamPos = MoveTowards;

		// Set descriptions
		VehicleData Data = VehicleManager.Instance.Vehicles[ActiveSelectedID];
		bool BoughtEverything = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything;

		BikeName.text = Data.BikeName + " [55FF00][" + Data.SkinName + "][-]";

		// A destroyed vehicle shows repair text instead of its ownership line and stats.
		if (SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].IsDestroyed)
		{
			// Show repair price
			int RepairCost = Data.RepairCost;
			bool CanAfford = (PlayerManager.Instance.GetPlayerCash () >= RepairCost);
			BikeDescription.text = "Vehicle Destroyed!\n" + "Repair cost: [FFFF00]" + ((CanAfford) ? (RepairCost + " money") : "Free") + "!";
		}
		else
		{
			switch (Data.VehicleType)
			{
				case VehicleManager.VehicleTypes.Car:
				{
					// Owned vehicles show a fun fact and locked ones the reason from
					// VehicleManager; both then list four ratings from the car controller.
					BikeDescription.text = "[sup]" + ((Data.IsUnlocked || BoughtEverything) ? ("[FFFF00]You own this vehicle![-] \"" + Data.FunFact + "\"\n") : "(" + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) + ")\n") + "[/sup]:top_speed: " + Data.CarScript.GetMaxSpeedRating() + " | :acceleration: " + Data.CarScript.GetAccelerationRating() + " | :handling: " + Data.CarScript.GetHandlingRating() + " | :strength: " + Data.CarScript.GetStrengthRating();
					break;
				}
				case VehicleManager.VehicleTypes.Bike:
				{
					// Same layout as for cars, with the ratings read from the bike controller.
					BikeDescription.text = "[sup]" + ((Data.IsUnlocked || BoughtEverything) ? ("[FFFF00]You own this vehicle![-] \"" + Data.FunFact + "\"\n") : "(" + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) + ")\n") + "[/sup]:top_speed: " + Data.BikeScript.GetMaxSpeedRating() + " | :acceleration: " + Data.BikeScript.GetAccelerationRating() + " | :handling: " + Data.BikeScript.GetHandlingRating() + " | :strength: " + Data.BikeScript.GetStrengthRating();
					break;
				}
			}
		}

		// Get pricing
		IABInventory ProductItem = (Data.InAppPurchaseProductId != string.Empty) ? IAB_Manager.Instance.GetItem (Data.InAppPurchaseProductId) : null;
		string StringedPrice = (ProductItem != null) ? ProductItem.FormattedPrices : string.Empty;
		IABInventory DiscountProductItem = (Data.InAppPurchaseDiscountedId != string.Empty) ? IAB_Manager.Instance.GetItem (Data.InAppPurchaseDiscountedId) : null;
		string DiscountStringedPrice = (DiscountProductItem != null) ? DiscountProductItem.FormattedPrices : string.Empty;

		// Check if product bundle was purchased
		bool AnythingPurchased = SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything;

		// Get unlock date time
		int UnlockTimestamp = (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) ? SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverythingTimestamp : SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].UnlockTimestamp;
		System.DateTime DateUnlocked = GameManager.Instance.EpochStart.AddSeconds (UnlockTimestamp).ToLocalTime();
		// The timestamp counts seconds after EpochStart; a negative value means no date, so the
		// unlock line is left out.
		string UnlockTimestampDisplay = (UnlockTimestamp < 0) ? string.Empty : DateUnlocked.ToString ("MMM dd yyyy");

		// Update trade-in price
		BikePriceLabelTouch.text = (Data.IsUnlocked || BoughtEverything) ? "Play!" : (StringedPrice != string.Empty ? "[s]" + DiscountStringedPrice + "[/s] " + StringedPrice : "Unlock for [FFFF00]" + Data.Price.ToString ("N0") + "[-] :money_icon:");
		// For an owned vehicle this shows miles and the unlock date. Otherwise, with a store
		// price, a player who has bought nothing sees the bundle perks and others get a buy prompt
		// plus the lock reason. A product id with no price asks the player to go online, and
		// without an id only the lock reason is shown.
		BikeBonusLabelTouch.text = (Data.IsUnlocked || BoughtEverything) ? "+ Vehicle distance driven: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString ("F2") + " miles[-]\n" + ((UnlockTimestampDisplay != string.Empty) ? ("+ Unlocked [FFFF00]" + UnlockTimestampDisplay + "[-]") : string.Empty) : ((StringedPrice != string.Empty) ? ((AnythingPurchased == false) ? "+ [FFFF00]Remove Adverts[-] (Third-Party)\n+ [FFFF00]Unlimited Fuel[-] (All Vehicles)" : "+ Tap to [FFFF00]buy this vehicle now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason (ActiveSelectedID)) : ((Data.InAppPurchaseProductId != string.Empty) ? "+ Go online to [FFFF00]buy this vehicle now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) : "(" + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) + ")"));
		
		BikePriceLabelController.text = (Data.IsUnlocked || BoughtEverything) ? "Unlocked!" : (StringedPrice != string.Empty ? "[s]" + DiscountStringedPrice + "[/s] " + StringedPrice : "Unlock for [FFFF00]" + Data.Price.ToString ("N0") + "[-] :money_icon:");
		BikeBonusLabelController.text = (Data.IsUnlocked || BoughtEverything) ? "+ Vehicle distance driven: [FFFF00]" + SaveDataManager.Instance.PlayerVehicleData[ActiveSelectedID].MilesDriven.ToString ("F2") + " miles[-]\n" + ((UnlockTimestampDisplay != string.Empty) ? ("+ Unlocked [FFFF00]" + UnlockTimestampDisplay + "[-]") : string.Empty) : ((StringedPrice != string.Empty) ? ((AnythingPurchased == false) ? "+ [FFFF00]Remove Adverts[-] (Third-Party)\n+ [FFFF00]Unlimited Fuel[-] (All Vehicles)" : "+ Select to [FFFF00]buy this vehicle now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason (ActiveSelectedID)) : ((Data.InAppPurchaseProductId != string.Empty) ? "+ Go online to [FFFF00]buy this vehicle now![-]\n+ Or " + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) : "(" + VehicleManager.Instance.GetLockedReason (ActiveSelectedID) + ")"));
	}
}
