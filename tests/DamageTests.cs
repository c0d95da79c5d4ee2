using UnityEngine;
using Xunit;

// Jobs 5 (vehicle damage), 6 (vehicle status over time) and 8 (repair)
public class DamageTests : SceneTest
{
	BikeStatusData BikeStats { get { return SaveDataManager.Instance.PlayerVehicleData[BikeId].BikeDamage; } }
	CarStatusData CarStats { get { return SaveDataManager.Instance.PlayerVehicleData[CarId].CarDamage; } }
	UILabel Message { get { return IngameMessageManager.Instance.MessageLabel; } }

	static void AssertColour(float Green, float Blue, Color Actual)
	{
		Assert.Equal(1f, Actual.r, 3);
		Assert.Equal(Green, Actual.g, 3);
		Assert.Equal(Blue, Actual.b, 3);
	}

	static void Frames(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			Engine.Frame();
		}
	}

	[Fact]
	public void BikeCollisionAtSpeedDamagesTheHitSideOncePerSecond()
	{
		Drive(BikeId);
		// 20 m/s × 1.5 / 60 = 0.5, clamped to 0.15, over armour 1 × 1.5 = 0.1
		Scene.Bike.SelfRigidbody.velocity = new Vector3(0f, 0f, 20f);
		GameObject Wall = GameScene.Child("Wall", Scene.Root.transform);
		Wall.tag = "PlayerWontFallOff";
		Vector3 Position = Scene.Bike.Container.transform.position;
		Collide(Scene.Bike.Container, Position + Vector3.forward * 1.5f, Wall);
		Assert.Equal(0.9f, BikeStats.FrontWheel, 4);
		Assert.Equal(1f, BikeStats.Handlebars);
		AssertColour(0.9f, 0.6f, Vehicles.BikeStatusUI.FrontWheel.color);

		// Within the cooldown a second hit is ignored; enemy fire (no cooldown) is not
		Collide(Scene.Bike.Container, Position + Vector3.forward * 1.5f, Wall);
		Assert.Equal(0.9f, BikeStats.FrontWheel, 4);
		Vehicles.DamageVehicle(0f, 0.15f);
		Assert.Equal(0.8f, BikeStats.FrontWheel, 4);

		// A second later a hit from behind takes the rear wheel, also with the bike facing +x
		Run(1.1f);
		Scene.Bike.Container.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Collide(Scene.Bike.Container, Position - Vector3.right * 1.5f, Wall);
		Assert.Equal(0.9f, BikeStats.RearWheel, 4);
		Assert.Equal(0.8f, BikeStats.FrontWheel, 4);
	}

	[Fact]
	public void BikeArcsReachInnerPartsOnlyThroughBrokenOuterOnes()
	{
		Drive(BikeId);
		// Whole wheels take front and rear hits alone (1.5 over armour 1.5 = 1)
		Vehicles.DamageVehicle(0f, 1.5f);
		Vehicles.DamageVehicle(180f, 1.5f);
		Assert.Equal(0f, BikeStats.FrontWheel);
		Assert.Equal(0f, BikeStats.RearWheel);
		Assert.Equal(1f, BikeStats.Handlebars);
		Assert.Equal(1f, BikeStats.Exhaust);

		// 260° reaches the rear parts at half weight, 280° (-80 wrapped) the front parts
		Vehicles.DamageVehicle(260f, 0.3f);
		Assert.Equal(0.9f, BikeStats.Exhaust, 4);
		Assert.Equal(1f, BikeStats.Handlebars);
		Vehicles.DamageVehicle(-80f, 0.3f);
		Assert.Equal(0.9f, BikeStats.Handlebars, 4);
		Assert.Equal(0.9f, BikeStats.Exhaust, 4);
		// 100°: rear side, the body behind the dented exhaust takes 0.1 × 0.2 × 0.5
		Vehicles.DamageVehicle(100f, 0.3f);
		Assert.Equal(0.8f, BikeStats.Exhaust, 4);
		Assert.Equal(0.99f, BikeStats.RearBike, 4);

		// Through broken handlebars a front hit reaches the engine: 0.1 × 1 / 1.75
		Vehicles.DamageVehicle(0f, 1.5f);
		Assert.Equal(0f, BikeStats.Handlebars);
		Assert.Equal(1f - 0.1f / 1.75f, BikeStats.Engine, 4);
	}

	[Fact]
	public void CarArcsDamageByAngleAndSpillIntoTheEngine()
	{
		Drive(CarId);
		// Armour 2 × 1.5: a 1.5 hit dead ahead halves the bumper, which shields the rest
		Vehicles.DamageVehicle(0f, 1.5f);
		Assert.Equal(0.5f, CarStats.FrontBumper, 4);
		Assert.Equal(1f, CarStats.Radiator);
		Assert.Equal(1f, CarStats.FLWheel);
		AssertColour(0.5f, 0f, Vehicles.CarStatusUI.FrontBumper.color);
		AssertColour(1f, 1f, Vehicles.CarStatusUI.Radiator.color);

		// The exhaust takes all of 0.1 at 180°, none at 250° (left bumper, wheel and tank do)
		Vehicles.DamageVehicle(180f, 0.3f);
		Assert.Equal(0.9f, CarStats.Exhaust, 4);
		Vehicles.DamageVehicle(250f, 0.3f);
		Assert.Equal(0.9f, CarStats.Exhaust, 4);
		Assert.Equal(0.9f, CarStats.LeftBumper, 4);
		Assert.Equal(0.945f, CarStats.RLWheel, 4);
		Assert.Equal(0.99f, CarStats.FuelTank, 4);

		// 100°: the right door, and the rear wheel at half weight behind a whole bumper
		Vehicles.DamageVehicle(100f, 0.3f);
		Assert.Equal(0.9f, CarStats.RightDoor, 4);
		Assert.Equal(0.975f, CarStats.RRWheel, 4);

		// 270°: 1.5 into the left door, the 0.5 beyond it spills 0.5 / 30 into the engine
		Vehicles.DamageVehicle(270f, 4.5f);
		Assert.Equal(0f, CarStats.LeftDoor);
		Assert.Equal(1f - 0.5f / 30f, CarStats.Engine, 4);
		AssertColour(0f, 0f, Vehicles.CarStatusUI.LeftDoor.color);
		AssertColour(1f - 1f / 60f, 1f - 4f / 60f, Vehicles.CarStatusUI.Engine.color);
	}

	[Fact]
	public void CarCollisionAtSpeedDamagesTheSideHit()
	{
		Drive(CarId);
		// 10 m/s × 1.5 / 60 = 0.25, clamped to 0.15, over armour 2 × 1.5 = 0.05; facing +x, +z is left
		Scene.Car.SelfRigidbody.velocity = new Vector3(10f, 0f, 0f);
		Scene.Car.Container.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Collide(Scene.Car.Container, Scene.Car.Container.transform.position + Vector3.forward * 2f, GameScene.Child("Wall", Scene.Root.transform));
		Assert.Equal(0.95f, CarStats.LeftDoor, 4);
		Assert.Equal(1f, CarStats.RightDoor);
		Assert.Equal(1f, CarStats.FrontBumper);
	}

	[Fact]
	public void OverheatingCarLosesEngineWithWarningAndHintOnce()
	{
		Drive(CarId);
		// Broken radiator at full speed: +5° a second from 99.95
		CarStats.Radiator = 0f;
		CarStats.EngineTemperature = 99.95f;
		Scene.Car.SelfRigidbody.velocity = new Vector3(0f, 0f, 60f);
		Engine.Frame();
		Assert.True(Vehicles.CarStatusUI.TemperatureWarningTween.enabled);
		Assert.StartsWith("Tip: [c]The engine is overheating![/c]", Message.text);
		Assert.True(Analytics.HasHadEngineTemperatureHint);
		Message.text = "";
		Frames(59);
		Assert.Equal("", Message.text);
		// 1/60 of the engine a minute: 60 frames lose 1/60
		Assert.Equal(1f - 1f / 60f, CarStats.Engine, 4);

		// Standing with a whole radiator (-17° a second) it is below 100 after 17 more frames
		CarStats.Radiator = 1f;
		Scene.Car.SelfRigidbody.velocity = Vector3.zero;
		Run(0.5f);
		Assert.False(Vehicles.CarStatusUI.TemperatureWarningTween.enabled);
		Assert.Equal(0.196f, Vehicles.CarStatusUI.TemperatureWarning.color.a);
		Assert.Equal(1f - 77f / 3600f, CarStats.Engine, 5);
	}

	[Fact]
	public void DamagedBikeSmokesBurnsAndExplodesBackToThePausedSelection()
	{
		Drive(BikeId);
		// At 0.75 outside a mission: smoke at 0.25 × 2, the repair wrench and its hint
		BikeStats.Engine = 0.75f;
		Engine.Frame();
		Assert.Equal(0.5f, Scene.Bike.DamageSmoke.emission.rateOverTime.constant, 4);
		Assert.Equal(0.875f, Scene.Bike.DamageSmoke.main.startColor.color.g, 4);
		Assert.True(Vehicles.RepairButtonWrench.activeSelf);
		Assert.StartsWith("Tip: [c]Your bike is badly damaged![/c]", Message.text);
		// Saved at 0.75 on quitting after a drive, the next start smokes from its first frame
		Vehicles.TotalDriveDistance = 1f;
		Restart();
		Assert.Equal(0.5f, Scene.Bike.DamageSmoke.emission.rateOverTime.constant, 4);
		Drive(BikeId);

		// In a mission no wrench; below 0 it burns down 1/30 a second, fire and sound rising
		PoliceMissionManager.Instance.StartMission(PoliceMissionManager.MissionTypes.None, 0, GameScene.Child("Job", Scene.Root.transform));
		BikeStats.Engine = -0.25f;
		Engine.Frame();
		Assert.False(Vehicles.RepairButtonWrench.activeSelf);
		Assert.Equal(-0.25f - 1f / 1800f, BikeStats.Engine, 5);
		float Burn = (0.25f + 1f / 1800f) / 0.5f;
		Assert.Equal(Burn * 5f, Scene.Bike.DamageFire.emission.rateOverTime.constant, 4);
		Assert.Equal(Burn, Scene.Bike.BikeScript.BikeSounds.BurningSound.volume, 4);
		Assert.True(Vehicles.BikeStatusUI.EngineWarningTween.enabled);
		// Low fuel and a sliding wheel light the other two warnings
		FuelManager.Instance.RemainingFuel = 0.1f;
		Scene.Bike.BikeScript.RearWheel.groundHit = new WheelHit { sidewaysSlip = 1f };
		Run(0.2f);
		Assert.True(Vehicles.BikeStatusUI.FuelWarningTween.enabled);
		Assert.True(Vehicles.BikeStatusUI.TractionControlWarningTween.enabled);

		// -0.4999 burns past -0.5 in one frame: explosion, burnt body, the mission failed
		BikeStats.Engine = -0.4999f;
		Engine.Frame();
		Assert.True(Scene.Bike.DamageExplosion.activeSelf);
		Assert.Equal("Burnt (Instance)", Scene.Bike.VehicleBodyRenderer.materials[0].name);
		Assert.True(GameManager.Instance.RespawnHospitalNextPlay);
		Assert.False(PoliceMissionManager.Instance.IsInMission);
		Assert.Equal(1, PoliceMissionManager.Instance.TotalJobsFailed);
		Run(5.8f);
		Assert.True(ScreenManager.Instance.IsIngame());
		Run(0.3f);
		Assert.Equal(ScreenManager.ScreenType.BikeSelect, ScreenManager.Instance.ActiveScreen);
		Assert.Equal(0f, Time.timeScale);
		Restart();
		Assert.True(SaveDataManager.Instance.PlayerVehicleData[BikeId].IsDestroyed);
	}

	// Repaired from the selection screen in a later run, before it is spawned again
	[Fact]
	public void VehicleDestroyedInAnEarlierRunIsRepairedAndPlayed()
	{
		Drive(BikeId);
		Vehicles.OnVehicleDestroyed(Scene.Bike);
		Restart();
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
		Vehicles.RepairSelectedVehicleAndPlay();
		Assert.False(SaveDataManager.Instance.PlayerVehicleData[BikeId].IsDestroyed);
		Assert.True(ScreenManager.Instance.IsIngame() && Scene.Bike.Container.activeSelf);
	}

	[Fact]
	public void HydrolockDrainsAndAFullLockDestroysWithoutExplosion()
	{
		Drive(CarId);
		Vehicles.HydrolockVehicle(0.5f);
		Frames(60);
		Assert.Equal(0.25f, CarStats.Hydrolock, 4);
		Assert.Equal("Vehicle hydrolocking! (25%)\n[c]Exit the water immediately![/c]", Message.text);

		Vehicles.HydrolockVehicle(0.8f);
		Assert.Equal(1f, CarStats.Hydrolock);
		Engine.Frame();
		Assert.True(SaveDataManager.Instance.PlayerVehicleData[CarId].IsDestroyed);
		Assert.False(Scene.Car.DamageExplosion.activeSelf);
		Assert.Equal("CarPaint (Instance)", Scene.Car.VehicleBodyRenderer.materials[0].name);
		Assert.Equal("Vehicle hydrolocked!\n[c]Engine destroyed by water![/c]", Message.text);
	}

	[Fact]
	public void RepairChargesByEngineDamageFreeWhenShortAndRestoresTheVehicle()
	{
		Drive(BikeId);
		PlayerManager.Instance.AdjustPlayerCash(150);
		// The wrench in the paused game: 200 × InverseLerp(1, -0.5, 0.25) = 100
		Vehicles.DamageVehicle(0f, 1.5f);
		BikeStats.Engine = 0.25f;
		GameManager.Instance.SetPausedState(true);
		Vehicles.IngameRepairVehicle();
		Assert.Equal(50, PlayerManager.Instance.GetPlayerCash());
		Assert.Equal(1f, BikeStats.Engine);
		Assert.Equal(1f, BikeStats.FrontWheel);
		AssertColour(1f, 1f, Vehicles.BikeStatusUI.FrontWheel.color);
		Assert.Equal(1f, Time.timeScale);

		// Burnt out and back on the selection screen: 200 is more than the 50 left, so it is free
		BikeStats.Engine = -0.5f;
		Run(6.1f);
		Assert.Equal("Burnt (Instance)", Scene.Bike.VehicleBodyRenderer.materials[0].name);
		Vehicles.RepairSelectedVehicleAndPlay();
		Assert.Equal(50, PlayerManager.Instance.GetPlayerCash());
		Assert.False(SaveDataManager.Instance.PlayerVehicleData[BikeId].IsDestroyed);
		Assert.Equal(1f, BikeStats.Engine);
		string[] Names = System.Array.ConvertAll(Scene.Bike.VehicleBodyRenderer.materials, M => M.name);
		Assert.Equal(new string[] { "BikePaint (Instance)", "BikeGlass (Instance)" }, Names);
		Assert.False(Scene.Bike.DamageExplosion.activeSelf);
		Assert.Equal(0f, Scene.Bike.DamageFire.emission.rateOverTime.constant);
		// Played again at the hospital, unpaused
		Assert.Equal(new Vector3(500f, 0f, 500f), Scene.Bike.Container.transform.position);
		Assert.True(ScreenManager.Instance.IsIngame());
		Assert.Equal(1f, Time.timeScale);
	}
}
