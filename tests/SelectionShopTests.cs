using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SelectionShopTests : SceneTest
{
	BikeSelectionHandler Selection { get { return BikeSelectionHandler.Instance; } }

	// Opens the selection screen from the game, as the in-game vehicle-select button does
	static void OpenSelection()
	{
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
	}

	static string PlayedSound()
	{
		return SoundManager.Instance.SelfAudioSource.clip.name;
	}

	// The stats screen's row for the car (vehicle 0), as the scene would hold it
	BikeSelection AddCarRow()
	{
		Transform S = Scene.BikeSelectScreen.transform;
		BikeSelection Row = new BikeSelection();
		Row.UnlockMethodLabel = GameScene.Add<UILabel>("UnlockMethod", S);
		Row.BottomLabel = GameScene.Add<UILabel>("Bottom", S);
		Row.TopSpeedValue = GameScene.Add<UILabel>("TopSpeed", S);
		Row.StrengthValue = GameScene.Add<UILabel>("Strength", S);
		Row.MileageValue = GameScene.Add<UILabel>("Mileage", S);
		Row.TopSpeedInnerBar = GameScene.Add<UIWidget>("TopSpeedBar", S);
		Row.StrengthInnerBar = GameScene.Add<UIWidget>("StrengthBar", S);
		Row.LockOverlay = GameScene.Child("RowLock", S);
		Row.BackgroundCar = GameScene.Child("RowCar", S);
		Scene.BikeSelectScreen.GetComponent<BikeSelectUpdater>().BikeOptions.Add(Row);
		return Row;
	}

	// Job 1: opens on the active vehicle; arrows, controller and drag step it, clamped
	[Fact]
	public void SelectionScreenOpensOnActiveVehicleAndSteps()
	{
		Vehicles.OnVehicleChanged(BikeId);
		OpenSelection();
		Run(0.5f);
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Assert.Equal(1f, Selection.CameraTransform.position.x);
		Assert.Equal("Patrol Bike [55FF00][City][-]", Selection.BikeName.text);
		Assert.Equal("[sup][FFFF00]You own this vehicle![-] \"Fits through traffic.\"\n[/sup]:top_speed: 3 | :acceleration: 4 | :handling: 5 | :strength: 1", Selection.BikeDescription.text);
		Assert.Equal("Play!", Selection.BikePriceLabelTouch.text);
		Assert.Equal("+ Vehicle distance driven: [FFFF00]0.00 miles[-]\n", Selection.BikeBonusLabelTouch.text);
		// Overlays: 0.07 times 1.7 at the selected scale 0.3, 1.1 at the neighbours' 0.2
		Assert.Equal(0.119f, Scene.Bike.VehicleSelectLockOverlay.localScale.x, 4);
		Assert.Equal(0.077f, Scene.Car.VehicleSelectLockOverlay.localScale.x, 4);
		Assert.True(Scene.Car.VehicleSelectLockOverlay.gameObject.activeSelf);
		Assert.False(Scene.Bike.VehicleSelectLockOverlay.gameObject.activeSelf);

		// Right at the last vehicle stays there but still sounds and counts
		Scene.RightArrow.SendMessage("OnClick");
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Assert.Equal("RightMove", PlayedSound());
		Scene.LeftArrow.SendMessage("OnClick");
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Assert.Equal("LeftMove", PlayedSound());
		Assert.Equal("[sup](You need [FFFF00]2,500[-] more money to purchase this vehicle!)\n[/sup]:top_speed: 4 | :acceleration: 3 | :handling: 3 | :strength: 4", Selection.BikeDescription.text);
		Assert.Equal("Unlock for [FFFF00]2,500[-] :money_icon:", Selection.BikePriceLabelTouch.text);
		Scene.LeftArrow.SendMessage("OnClick");
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Run(0.5f);
		Assert.Equal(0f, Selection.CameraTransform.position.x);

		// The controller steps once per push, not while held
		Input.SetAxis("Horizontal", 1f);
		Run(0.5f);
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Assert.Equal(1f, Selection.CameraTransform.position.x);
		Assert.Equal(4, GameManager.Instance.TotalBrowsedBikes);

		// Destroyed on foot: a short drag steps back to the bike, showing its repair cost
		Vehicles.OnVehicleDestroyed(Scene.Bike, false);
		Scene.LeftArrow.SendMessage("OnClick");
		Scene.DragArea.SendMessage("OnDragStart");
		Scene.DragArea.SendMessage("OnDrag", new Vector2(-100f, 0f));
		Scene.DragArea.SendMessage("OnDragEnd");
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Assert.Equal("Vehicle Destroyed!\nRepair cost: [FFFF00]Free!", Selection.BikeDescription.text);
		PlayerManager.Instance.AdjustPlayerCash(200);
		Selection.ForceUpdateVehicleSelection();
		Assert.Equal("Vehicle Destroyed!\nRepair cost: [FFFF00]200 money!", Selection.BikeDescription.text);
		Assert.Equal(6, GameManager.Instance.TotalBrowsedBikes);
	}

	// Rule: release snaps by direction, half a vehicle (Screen.width / 3 px) steps mid-drag, 0.25 overscroll
	[Fact]
	public void DragSnapsOnReleaseOrAtHalfAVehicle()
	{
		OpenSelection();
		Engine.Frame();
		BikeSelectDragHandler Area = Scene.DragArea;
		// 200 px left is 0.46875 of a vehicle: the camera follows, the release steps right
		Area.SendMessage("OnDragStart");
		Area.SendMessage("OnDrag", new Vector2(-200f, 0f));
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Run(0.5f);
		Assert.Equal(0.46875f, Selection.CameraTransform.position.x, 4);
		Area.SendMessage("OnDragEnd");
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Run(0.5f);

		// At the last vehicle the camera stops 0.25 past it and the release stays
		Area.SendMessage("OnDragStart");
		Area.SendMessage("OnDrag", new Vector2(-300f, 0f));
		Run(0.5f);
		Assert.Equal(1.25f, Selection.CameraTransform.position.x, 4);
		Area.SendMessage("OnDragEnd");
		Assert.Equal(BikeId, Selection.ActiveSelectedID);
		Run(0.5f);

		// 256 px right is 0.6 of a vehicle: steps left at once, the rest of the drag and the release do nothing
		Area.SendMessage("OnDragStart");
		Area.SendMessage("OnDrag", new Vector2(256f, 0f));
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Area.SendMessage("OnDrag", new Vector2(-600f, 0f));
		Area.SendMessage("OnDragEnd");
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Run(0.5f);
		Assert.Equal(0f, Selection.CameraTransform.position.x);

		// At the first vehicle a drag right releases clamped at 0
		Area.SendMessage("OnDragStart");
		Area.SendMessage("OnDrag", new Vector2(300f, 0f));
		Area.SendMessage("OnDragEnd");
		Assert.Equal(CarId, Selection.ActiveSelectedID);
		Assert.Equal("LeftMove", PlayedSound());
		Assert.Equal(4, GameManager.Instance.TotalBrowsedBikes);
	}

	// Job 2: totals, the car's values, bars, unlock line and lock; the flash is cleared
	[Fact]
	public void StatsScreenShowsTotalsCarRowAndClearsFlash()
	{
		BikeSelection Row = AddCarRow();
		Vehicles.TotalDriveDistance = 12.5f;
		PoliceMissionManager.Instance.TotalJobsCompleted = 3;
		SaveDataManager.Instance.PlayerVehicleData[CarId].MilesDriven = 4.25f;
		Scene.Car.MilageNeededToUse = 20f;
		GameManager.Instance.SetIngameBikeSelectFlashState(true);
		OpenSelection();
		Assert.Equal("[FFEE00][b]12.50[/b][-] total miles driven\n[sup][FFBB00]3[-] total jobs completed[/sup]", BikeSelectUpdater.Instance.MilesDrivenLabel.text);
		Assert.Equal("120 MPH", Row.TopSpeedValue.text);
		Assert.Equal(0.8f, Row.TopSpeedInnerBar.rightAnchor.relative, 4);
		Assert.Equal("2x", Row.StrengthValue.text);
		Assert.Equal(2f, Row.StrengthInnerBar.rightAnchor.relative);
		Assert.Equal("4.25 mi", Row.MileageValue.text);
		Assert.Equal("[b][33FF33]DRIVE 7.50MILES[-] OR [FFFF00]TAP TO UNLOCK![-][/b]", Row.UnlockMethodLabel.text);
		Assert.True(Row.LockOverlay.activeSelf);
		Assert.False(Row.BackgroundCar.activeSelf);
		Assert.False(GameManager.Instance.IngameBikeSelectFlash.activeSelf);
	}

	// Rule: with the miles met (exactly), the unlock line asks for jobs, then pro, else shows locked
	[Fact]
	public void StatsUnlockLineAfterMilesAsksJobsThenPro()
	{
		BikeSelection Row = AddCarRow();
		Scene.Car.MilageNeededToUse = 10f;
		Vehicles.TotalDriveDistance = 10f;
		Scene.Car.JobsNeededToUse = 5;
		PoliceMissionManager.Instance.TotalJobsCompleted = 3;
		OpenSelection();
		Assert.Equal("[b][33FF33]COMPLETE 2 JOBS[-] OR [FFFF00]TAP TO UNLOCK![-][/b]", Row.UnlockMethodLabel.text);
		PoliceMissionManager.Instance.TotalJobsCompleted = 5;
		Scene.Car.ProNeededToUse = true;
		OpenSelection();
		Assert.Equal("[b][FFFF00]UPGRADE TO PRO & UNLOCK ALL TRUCKS![-][/b]", Row.UnlockMethodLabel.text);
		Scene.Car.ProNeededToUse = false;
		OpenSelection();
		Assert.Equal("[b][33FF33]Locked![-][/b]", Row.UnlockMethodLabel.text);
	}

	// Job 3: play on the locked car asks for money, then prompts; cancel only logs, confirm buys
	[Fact]
	public void BuyCarWithGameMoney()
	{
		OpenSelection();
		GameManager.Instance.OnVehicleSelected();
		Assert.True(Scene.MoreCoinsScreen.activeSelf);
		Assert.Equal("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\nINTERCEPTOR [b][FFAA00](NEED 2,500 MORE)[-][/b]", MoreCoinsScreenManager.Instance.MessageLabel.text);
		Assert.False(Scene.Popup.activeSelf);

		PlayerManager.Instance.AdjustPlayerCash(3000);
		GameManager.Instance.OnVehicleSelected();
		MessagePopupManager Popups = MessagePopupManager.Instance;
		Assert.Equal("Purchase vehicle?", Popups.TitleLabel.text);
		Assert.Equal("Do you want to purchase the [b]Interceptor[/b] for 2,500?", Popups.BodyLabel.text);
		Run(0.6f);
		TextWriter Errors = Console.Error;
		StringWriter Log = new StringWriter();
		Console.SetError(Log);
		Popups.OnCancelClicked();
		Console.SetError(Errors);
		Assert.Equal("[GoogleAnalytics] Vehicle Purchases / Cancelled / Vehicle ID: 0 / 0", Log.ToString().Trim());
		Assert.False(Scene.Popup.activeSelf);
		Assert.Equal(3000, PlayerManager.Instance.GetPlayerCash());
		Assert.False(Vehicles.CanUseVehicle(CarId));

		// The confirm button does nothing before the popup's 0.5 s delay
		GameManager.Instance.OnVehicleSelected();
		Run(0.4f);
		Popups.OnConfirmClicked();
		Assert.Equal(3000, PlayerManager.Instance.GetPlayerCash());
		Run(0.2f);
		Popups.OnConfirmClicked();
		int Now = (int)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
		Assert.Equal(500, PlayerManager.Instance.GetPlayerCash());
		Assert.True(Scene.Car.IsUnlocked);
		Assert.InRange(SaveDataManager.Instance.PlayerVehicleData[CarId].UnlockTimestamp, Now - 5, Now);
		Assert.Equal("BikeUnlock", PlayedSound());
		Assert.Equal("Successfully purchased [b]Interceptor[/b] for 2,500!", Popups.BodyLabel.text);
		Assert.Equal("Play!", Selection.BikePriceLabelTouch.text);
		Assert.False(Scene.Car.VehicleSelectLockOverlay.gameObject.activeSelf);

		// Bought and free vehicles are unlocked at the next start
		Restart();
		Assert.True(Scene.Car.IsUnlocked);
		Assert.True(Scene.Bike.IsUnlocked);
		Assert.True(Vehicles.CanUseVehicle(CarId));
	}

	// Rule: money is missing until the cash equals the price; owned vehicles are not prompted
	[Fact]
	public void LockedReasonByCashAndOwnership()
	{
		Assert.False(Scene.Car.IsUnlocked);
		PlayerManager.Instance.AdjustPlayerCash(2499);
		Assert.Equal("You need [FFFF00]1[-] more money to purchase this vehicle!", Vehicles.GetLockedReason(CarId));
		PlayerManager.Instance.AdjustPlayerCash(1);
		Assert.Equal("Purchase this vehicle for [FFFF00]2,500 money[-] to drive it now!", Vehicles.GetLockedReason(CarId));
		Assert.Equal("You already own this vehicle!", Vehicles.GetLockedReason(BikeId));
		Vehicles.PromptPurchaseVehicle(BikeId);
		Assert.False(Scene.Popup.activeSelf);
		Assert.False(Scene.MoreCoinsScreen.activeSelf);
	}

	// Job 4: the chosen bike is spawned and driven; choice and A/B order load at the next start
	[Fact]
	public void ChosenVehicleIsSpawnedDrivenAndReloaded()
	{
		GameManager.Instance.SpawnPoint.position = new Vector3(10f, 0f, 20f);
		OpenSelection();
		GameManager.Instance.SetPausedState(true);
		Scene.RightArrow.SendMessage("OnClick");
		GameManager.Instance.OnVehicleSelected();
		Engine.Frame();
		Assert.True(Scene.IngameScreen.activeSelf);
		Assert.True(Scene.Bike.Container.activeSelf);
		Assert.False(Scene.Car.Container.activeSelf);
		Assert.Equal(new Vector3(10f, 0f, 20f), Scene.Bike.Container.transform.position);
		Assert.True(GameManager.Instance.IsInVehicleMode);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Vehicles.BikeStatusUI.Container.gameObject.activeSelf);
		Assert.False(Vehicles.CarStatusUI.Container.gameObject.activeSelf);

		Restart();
		Assert.Equal(BikeId, Vehicles.ActiveVehicleId);
		Assert.True(Vehicles.BikeStatusUI.Container.gameObject.activeSelf);
		Assert.False(Vehicles.CarStatusUI.Container.gameObject.activeSelf);

		// Order 2 swaps the pair, and the models are laid out by the new order
		Analytics.VehicleOrdering = 2;
		SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
		Restart();
		Assert.Same(Scene.Bike, Vehicles.Vehicles[0]);
		Assert.Same(Scene.Car, Vehicles.Vehicles[1]);
		Assert.Equal(0f, Scene.Bike.VehicleSelectUIDummy.localPosition.x);
		Assert.Equal(1f, Scene.Car.VehicleSelectUIDummy.localPosition.x);
		// The saved id and the save data are in the new order: id 1, now the car, with its panel
		Assert.Same(Scene.Car, Vehicles.GetActiveVehicle());
		Assert.True(Vehicles.CarStatusUI.Container.gameObject.activeSelf);
		PlayerManager.Instance.AdjustPlayerCash(2500);
		Vehicles.PromptPurchaseVehicle(1);
		Run(0.6f);
		MessagePopupManager.Instance.OnConfirmClicked();
		Restart();
		Assert.True(Scene.Car.IsUnlocked);
	}
}
