/*
 * Assembles the game's object tree in code and returns it from Build. Create makes an inactive
 * root and puts every manager on one Managers object. It then builds the camera, player, tire
 * marks, both vehicles, the HUD with its status panels, the selection screen and the popups, and
 * Build turns the root on only after all of that is wired. The manager components are where each
 * part gets registered, so later steps read what earlier ones stored, such as TireMarks and the
 * filled vehicle list. Every object goes through Child, Hidden or Add.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene that a Unity scene file would hold, built in code: the managers, one bike and one
/// car with their parts (placeholder meshes, clips and materials), the vehicle selection screen,
/// the HUD and the two status panels. Everything is built under an inactive root and activated
/// at the end, so Awake and OnEnable run as on a scene load; Start runs on the first frame.
/// </summary>
public class GameScene
{
	/// <summary>
	/// Parent of every object built here; nothing under it wakes until Build activates it after
	/// Create has set every reference.
	/// </summary>
	public GameObject Root;
	public GameObject Managers;
	public GameObject IngameScreen;
	public GameObject BikeSelectScreen;
	public GameObject PlayerOnFoot;
	/// <summary>
	/// Held by reference so callers can look up each vehicle's index with IndexOf instead of
	/// assuming the build order.
	/// </summary>
	public VehicleData Bike;
	public VehicleData Car;
	/// <summary>
	/// The selection screen's click targets, kept so a caller can send them OnClick directly.
	/// </summary>
	public BikeSelectDragHandler LeftArrow;
	public BikeSelectDragHandler RightArrow;
	public BikeSelectDragHandler DragArea;
	public GameObject MoreCoinsScreen;
	public GameObject Popup;
	/// <summary>
	/// Shared by both vehicles' tire effects, so it has to exist before BuildCar and BuildBike read
	/// it.
	/// </summary>
	public EVP.TireMarksRenderer TireMarks;

	/// <summary>
	/// Each call makes a new GameScene and a new, separate tree; activation comes last so
	/// components wake on a fully wired tree.
	/// </summary>
	public static GameScene Build()
	{
		GameScene Scene = new GameScene();
		Scene.Create();
		Scene.Root.SetActive(true);
		return Scene;
	}

	void Create()
	{
		Root = new GameObject("Scene");
		// Turned off before any child is added, so components added below do not wake early; the
		// children keep activeSelf true and wake together when the root turns on.
		Root.SetActive(false);
		Transform R = Root.transform;

		// Managers; VehicleManager wakes before SaveDataManager (script execution order)
		Managers = Child("Managers", R);
		// Only the managers whose fields get filled later are kept in locals; the rest are just
		// attached.
		VehicleManager Vehicles = Managers.AddComponent<VehicleManager>();
		Managers.AddComponent<SaveDataManager>();
		GameManager Game = Managers.AddComponent<GameManager>();
		ScreenManager Screens = Managers.AddComponent<ScreenManager>();
		Managers.AddComponent<PoliceMissionManager>();
		Managers.AddComponent<PlayerManager>();
		Managers.AddComponent<FuelManager>();
		SoundManager Sounds = Managers.AddComponent<SoundManager>();
		Managers.AddComponent<InputManager>();
		CameraManager Cameras = Managers.AddComponent<CameraManager>();
		IngameMessageManager Messages = Managers.AddComponent<IngameMessageManager>();
		MessagePopupManager Popups = Managers.AddComponent<MessagePopupManager>();
		MoreCoinsScreenManager MoreCoins = Managers.AddComponent<MoreCoinsScreenManager>();
		UITweenManager Tweens = Managers.AddComponent<UITweenManager>();
		IngameLabelManager Labels = Managers.AddComponent<IngameLabelManager>();
		TrafficLaneManager Traffic = Managers.AddComponent<TrafficLaneManager>();
		EnemyCharacterManager Enemies = Managers.AddComponent<EnemyCharacterManager>();
		Managers.AddComponent<GoogleAnalytics>();
		Managers.AddComponent<AdMob_Manager>();
		Managers.AddComponent<IAB_Manager>();

		// One clip per SoundList name, added in the enum's name order and named after its entry.
		foreach (string Name in System.Enum.GetNames(typeof(SoundManager.SoundList)))
		{
			Sounds.Clips.Add(new AudioClip(Name, 0.5f));
		}
		Vehicles.PlayerSkinMaterials.Add(new Material("PlayerSkin"));
		Traffic.BurntMaterial = new Material("Burnt");
		// Prefabs stay out of the running scene under an inactive holder; their copies are active
		Enemies.TracerPrefab = Add<LineRenderer>("Tracer", Hidden("Prefabs", R).transform).gameObject;

		// Camera, player on foot, spawn points, the tire marks and the bullet collider
		Cameras.CameraTransform = Add<Camera>("MainCamera", R).transform;
		PlayerOnFoot = Child("PlayerOnFoot", R);
		PlayerOnFoot.AddComponent<PlayerHandler>();
		PlayerOnFoot.AddComponent<BoxCollider>();
		PlayerOnFoot.layer = LayerMask.NameToLayer("Player");
		PlayerOnFoot.tag = "Player";
		// Only the hospital point is moved below, so the normal spawn point stays at the origin,
		// 500 units away on both x and z.
		Game.SpawnPoint = Child("SpawnPoint", R).transform;
		Game.HospitalSpawnPoint = Child("HospitalSpawnPoint", R).transform;
		Game.HospitalSpawnPoint.position = new Vector3(500f, 0f, 500f);
		// Created before the vehicles because their tire effects take it as their marks renderer.
		TireMarks = Add<EVP.TireMarksRenderer>("TireMarks", R);
		Vehicles.VehicleBulletCollider = Add<MeshCollider>("VehicleBulletCollider", R);

		// The two vehicles: the car first, then the bike (the saved A/B order may swap them)
		Car = BuildCar(R);
		Bike = BuildBike(R);
		// Both vehicles must be in this list before BuildSelectionScreen, which loops over it to
		// give each one a model and a lock object.
		Vehicles.Vehicles.Add(Car);
		Vehicles.Vehicles.Add(Bike);

		// In-game screen: HUD labels, status panels, buttons and the tween groups
		IngameScreen = Child("IngameScreen", R);
		Transform Hud = IngameScreen.transform;
		Vehicles.IngameSpeedometerLabel = Add<UILabel>("SpeedLabel", Hud);
		Vehicles.IngameTotalDriveDistanceLabel = Add<UILabel>("DistanceLabel", Hud);
		Vehicles.IngameSpeedometerInnerBar = Add<UIWidget>("SpeedBar", Hud);
		Vehicles.AngryComment = Child("AngryComment", Hud);
		Vehicles.AngryCommentLabel = Add<UILabel>("AngryCommentLabel", Vehicles.AngryComment.transform);
		Vehicles.AngryCommentAnimation = Vehicles.AngryComment.AddComponent<UISpriteAnimation>();
		// Turned off only after its label and sprite animation are attached, so all three start
		// hidden together.
		Vehicles.AngryComment.SetActive(false);
		Vehicles.RepairButtonWrench = Hidden("RepairWrench", Hud);
		// The only button here that is built active; the wrench, the selection button and the
		// flash all start inactive.
		Vehicles.WalkingReturnToVehicleButton = Child("ReturnToVehicleButton", Hud);
		Vehicles.WalkingReturnToVehicleSelectionButton = Hidden("ReturnToVehicleSelectionButton", Hud);
		Game.IngameBikeSelectFlash = Hidden("BikeSelectFlash", Hud);
		Messages.MessageLabel = Add<UILabel>("MessageLabel", Hud);
		// Only the label's own object is hidden, and Program.Show checks its activeSelf before
		// printing a message.
		Messages.MessageLabel.gameObject.SetActive(false);
		Labels.SirenLabel = Add<UILabel>("SirenLabel", Hud);
		Enemies.EnemyHPBar = Add<UIWidget>("EnemyHPBar", Hud);
		// Each name becomes a group holding one inactive object named with Button appended, so
		// "ReturnVehicle" holds ReturnVehicleButton, and the group is looked up by the bare name,
		// as IsTweenGroupActive("ReturnVehicle") does.
		foreach (string Name in new string[] { "ReturnVehicle", "VehicleSelect", "ResetVehicle" })
		{
			UITweenManager.TweenGroup Group = new UITweenManager.TweenGroup();
			Group.Name = Name;
			Group.Objects.Add(Hidden(Name + "Button", Hud));
			Tweens.TweenGroups.Add(Group);
		}
		// Fills the CarStatusUI and BikeStatusUI objects that VehicleManager already holds, with
		// both panels under the HUD.
		BuildStatusPanels(Vehicles, Hud);

		// Vehicle selection screen, shown by ScreenManager
		BikeSelectScreen = Hidden("BikeSelectScreen", R);
		// Has to come after both vehicles are added, because it gives each listed vehicle its
		// model and lock transforms.
		BuildSelectionScreen(Vehicles, BikeSelectScreen.transform);
		Screens.IngameScreen = IngameScreen;
		Screens.BikeSelectScreen = BikeSelectScreen;

		// Popups over every screen
		Popup = Hidden("Popup", R);
		Popups.Popup = Popup;
		Popups.TitleLabel = Add<UILabel>("Title", Popup.transform);
		Popups.BodyLabel = Add<UILabel>("Body", Popup.transform);
		Popups.ConfirmLabel = Add<UILabel>("ConfirmLabel", Popup.transform);
		Popups.CancelButton = Child("CancelButton", Popup.transform);
		// The cancel label is a child of the cancel button, so hiding the button also hides the
		// label.
		Popups.CancelLabel = Add<UILabel>("CancelLabel", Popups.CancelButton.transform);
		MoreCoinsScreen = Hidden("MoreCoinsScreen", R);
		MoreCoins.MoreCoinsScreen = MoreCoinsScreen;
		MoreCoins.MessageLabel = Add<UILabel>("Message", MoreCoinsScreen.transform);
	}

	/// <summary>
	/// Adds the car's shop data, a VehicleHandler with its sounds, a dent mesh and four wheels to
	/// the shared parts, and stores the handler as CarScript.
	/// </summary>
	VehicleData BuildCar(Transform R)
	{
		VehicleData Data = BuildVehicle("Car", VehicleManager.VehicleTypes.Car, R);
		Data.BikeName = "Interceptor";
		Data.SkinName = "Highway Patrol";
		Data.FunFact = "Built for long pursuits.";
		Data.Price = 2500;
		Data.RepairCost = 400;
		Data.Strength = 2f;

		VehicleHandler Handler = Data.Container.AddComponent<VehicleHandler>();
		Handler.MaxSpeed = 120f;
		Handler.MaxSpeedRating = 4;
		Handler.AccelerationRating = 3;
		Handler.HandlingRating = 3;
		Handler.StrengthRating = 4;
		// Only the warning tone is one-shot; the burning sound and the three sirens loop.
		Handler.SelfVehicleAudio.WarningTone = Sound("WarningTone", Data.Container.transform, false);
		Handler.SelfVehicleAudio.BurningSound = Sound("BurningSound", Data.Container.transform, true);
		Handler.SelfVehicleAudio.StingerSiren = Sound("StingerSiren", Data.Container.transform, true);
		Handler.SelfVehicleAudio.WailSiren = Sound("WailSiren", Data.Container.transform, true);
		Handler.SelfVehicleAudio.YelpSiren = Sound("YelpSiren", Data.Container.transform, true);

		// A placeholder body mesh with a few vertices for the dents
		Mesh Body = new Mesh();
		// Five vertices: the corners of a 2 by 4 rectangle at height 0 and one point raised 1 at
		// its centre; no triangles are set.
		Body.vertices = new Vector3[] { new Vector3(-1f, 0f, 2f), new Vector3(1f, 0f, 2f), new Vector3(-1f, 0f, -2f), new Vector3(1f, 0f, -2f), new Vector3(0f, 1f, 0f) };
		Data.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh = Body;
		Handler.SelfVehicleDamage = Data.Container.AddComponent<VehicleDamage>();
		// Points at the same MeshFilter that was just given the body mesh, so damage and rendering
		// share one filter.
		Handler.SelfVehicleDamage.BodyMesh = Data.VehicleBodyRenderer.GetComponent<MeshFilter>();

		Handler.SelfVehicleTireEffects = Data.Container.AddComponent<BikeTireEffects>();
		Handler.SelfVehicleTireEffects.marksRenderer = TireMarks;
		// Every wheel gets skid data, but only names starting with R reach DrivenWheels: RLWheel
		// and RRWheel drive and FLWheel and FRWheel fail the test.
		foreach (string Name in new string[] { "FLWheel", "FRWheel", "RLWheel", "RRWheel" })
		{
			WheelCollider Wheel = Add<WheelCollider>(Name, Data.Container.transform);
			Wheel.isGrounded = true;
			Handler.SelfVehicleTireEffects.WheelSkidData.Add(new BikeWheelData(Wheel));
			if (Name[0] == 'R')
			{
				Handler.DrivenWheels.Add(Wheel);
			}
		}
		Data.CarScript = Handler;
		return Data;
	}

	VehicleData BuildBike(Transform R)
	{
		VehicleData Data = BuildVehicle("Bike", VehicleManager.VehicleTypes.Bike, R);
		Data.BikeName = "Patrol Bike";
		Data.SkinName = "City";
		Data.FunFact = "Fits through traffic.";
		Data.Price = 0;
		Data.RepairCost = 200;
		Data.Strength = 1f;
		Transform T = Data.Container.transform;

		BikeControl Control = Data.Container.AddComponent<BikeControl>();
		// BikeControl.CurrentGear divides forward speed by this limit: 20 m/s is about 44.7 mph,
		// 44.7 / 90 ≈ 0.497, floor(0.497 × 5) = 2, so the bike is in gear 3.
		Control.BikeSettings.LimitForwardSpeed = 90f;
		// The body renderer's transform, which the rider is also parented to below.
		Control.BikeSettings.MainBody = Data.VehicleBodyRenderer.transform;
		Control.MaxSpeedRating = 3;
		Control.AccelerationRating = 4;
		Control.HandlingRating = 5;
		Control.StrengthRating = 1;
		Control.BikeSounds.BurningSound = Sound("BurningSound", T, true);
		Control.BikeSounds.StingerSiren = Sound("StingerSiren", T, true);
		Control.BikeSounds.WailSiren = Sound("WailSiren", T, true);
		Control.BikeSounds.YelpSiren = Sound("YelpSiren", T, true);
		Control.FrontWheel = Add<WheelCollider>("FrontWheel", T);
		Control.RearWheel = Add<WheelCollider>("RearWheel", T);
		Control.FrontWheel.isGrounded = true;
		Control.RearWheel.isGrounded = true;

		// Skid data is added front first, so index 0 of WheelSkidData is the front wheel and index
		// 1 the rear.
		Control.BikeSkidmarks = Data.Container.AddComponent<BikeTireEffects>();
		Control.BikeSkidmarks.marksRenderer = TireMarks;
		Control.BikeSkidmarks.WheelSkidData.Add(new BikeWheelData(Control.FrontWheel));
		Control.BikeSkidmarks.WheelSkidData.Add(new BikeWheelData(Control.RearWheel));

		// The rider sits on the body; its pelvis carries the ragdoll's rigidbody and collider
		GameObject Rider = Child("Rider", Data.VehicleBodyRenderer.transform);
		// The rider sits one unit above the body's origin.
		Rider.transform.localPosition = new Vector3(0f, 1f, 0f);
		BikeAnimation Animation = Rider.AddComponent<BikeAnimation>();
		RuntimeAnimatorController Controller = new RuntimeAnimatorController();
		AnimationClip Ride = new AnimationClip();
		Ride.name = "ride";
		Ride.length = 1f;
		Controller.animationClips = new AnimationClip[] { Ride };
		Rider.GetComponent<Animator>().runtimeAnimatorController = Controller;
		Rider.layer = LayerMask.NameToLayer("Player");
		GameObject Pelvis = Child("Pelvis", Rider.transform);
		Animation.SelfBike = T;
		Animation.Player = Rider.transform;
		Animation.Pelvis = Pelvis.transform;
		// This pelvis rigidbody is the one a caller sets to zero velocity to bring the thrown
		// rider to rest.
		Animation.PelvisRigidbody = Pelvis.AddComponent<Rigidbody>();
		Pelvis.AddComponent<BoxCollider>();
		Animation.CrashSound = Sound("CrashSound", T, false);
		Animation.IKActive = true;
		Animation.IKPoints = new BikeAnimation.IKPointsClass();
		// The grips and pegs are children of the bike container, not the rider, so the IK targets
		// stay with the bike.
		Animation.IKPoints.LeftHand = Child("LeftGrip", T).transform;
		Animation.IKPoints.RightHand = Child("RightGrip", T).transform;
		Animation.IKPoints.LeftFoot = Child("LeftPeg", T).transform;
		Animation.IKPoints.RightFoot = Child("RightPeg", T).transform;
		Control.SelfBikeAnimation = Animation;

		// Placed on the container, which is the object that receives OnCollisionEnter, and handed
		// both the control and the animation.
		CrashCollisionHandler Crash = Data.Container.AddComponent<CrashCollisionHandler>();
		Crash.SelfBikeControl = Control;
		Crash.SelfBikeAnimation = Animation;
		Data.BikeScript = Control;
		return Data;
	}

	// The parts that cars and bikes share
	VehicleData BuildVehicle(string Name, VehicleManager.VehicleTypes Type, Transform R)
	{
		// Builds the parts both vehicle types share; callers add their own handler and wheels
		// afterwards.
		VehicleData Data = new VehicleData();
		Data.VehicleType = Type;
		Data.Container = Child(Name, R);
		// The same layer as the player on foot and the bike rider.
		Data.Container.layer = LayerMask.NameToLayer("Player");
		// 2 wide, 1.5 high and 4 long, matching the car mesh's 2 by 4 footprint.
		Data.Container.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
		Data.SelfRigidbody = Data.Container.AddComponent<Rigidbody>();
		Data.Camera3rdPersonTransform = Child("CameraPoint", Data.Container.transform).transform;
		MeshRenderer Body = Add<MeshRenderer>("Body", Data.Container.transform);
		Body.gameObject.AddComponent<MeshFilter>();
		// Names follow the vehicle name, for example CarPaint and CarGlass, with paint at index 0
		// and glass at index 1.
		Body.materials = new Material[] { new Material(Name + "Paint"), new Material(Name + "Glass") };
		Data.VehicleBodyRenderer = Body;
		Data.PlayerModelRenderer = Add<MeshRenderer>("PlayerModel", Data.Container.transform);
		Data.DamageSmoke = Add<ParticleSystem>("DamageSmoke", Data.Container.transform);
		Data.DamageFire = Add<ParticleSystem>("DamageFire", Data.Container.transform);
		// The explosion object starts inactive, unlike the smoke and fire systems.
		Data.DamageExplosion = Hidden("DamageExplosion", Data.Container.transform);
		Data.Siren = Data.Container.AddComponent<SirenLights>();
		// Both lights start inactive; red is index 0 and blue is index 1.
		Data.Siren.Lights.Add(Hidden("SirenLightRed", Data.Container.transform));
		Data.Siren.Lights.Add(Hidden("SirenLightBlue", Data.Container.transform));
		return Data;
	}

	/// <summary>
	/// Writes into the existing CarStatusUI and BikeStatusUI objects, so both must already be
	/// non-null on VehicleManager.
	/// </summary>
	void BuildStatusPanels(VehicleManager Vehicles, Transform Hud)
	{
		CarStatusUIParts CarUI = Vehicles.CarStatusUI;
		CarUI.Container = Add<UIWidget>("CarStatus", Hud);
		Transform C = CarUI.Container.transform;
		CarUI.FrontBumper = Add<UIWidget>("FrontBumper", C);
		CarUI.Radiator = Add<UIWidget>("Radiator", C);
		CarUI.Engine = Add<UIWidget>("Engine", C);
		CarUI.FLWheel = Add<UIWidget>("FLWheel", C);
		CarUI.FRWheel = Add<UIWidget>("FRWheel", C);
		CarUI.LeftDoor = Add<UIWidget>("LeftDoor", C);
		CarUI.RightDoor = Add<UIWidget>("RightDoor", C);
		CarUI.RLWheel = Add<UIWidget>("RLWheel", C);
		CarUI.RRWheel = Add<UIWidget>("RRWheel", C);
		CarUI.LeftBumper = Add<UIWidget>("LeftBumper", C);
		CarUI.RightBumper = Add<UIWidget>("RightBumper", C);
		CarUI.Exhaust = Add<UIWidget>("Exhaust", C);
		CarUI.FuelTank = Add<UIWidget>("FuelTank", C);
		// Each warning's tween comes back through out straight into its matching field.
		CarUI.TemperatureWarning = Warning("TemperatureWarning", C, out CarUI.TemperatureWarningTween);
		CarUI.EngineWarning = Warning("EngineWarning", C, out CarUI.EngineWarningTween);
		CarUI.FuelWarning = Warning("FuelWarning", C, out CarUI.FuelWarningTween);
		CarUI.TractionControlWarning = Warning("TractionControlWarning", C, out CarUI.TractionControlWarningTween);

		BikeStatusUIParts BikeUI = Vehicles.BikeStatusUI;
		// The bike's Engine and Exhaust share names with the car's but sit under a different
		// container, so they are separate objects.
		BikeUI.Container = Add<UIWidget>("BikeStatus", Hud);
		Transform B = BikeUI.Container.transform;
		BikeUI.FrontWheel = Add<UIWidget>("FrontWheel", B);
		BikeUI.Handlebars = Add<UIWidget>("Handlebars", B);
		BikeUI.Engine = Add<UIWidget>("Engine", B);
		BikeUI.CoolingFan = Add<UIWidget>("CoolingFan", B);
		BikeUI.RearBody = Add<UIWidget>("RearBody", B);
		BikeUI.Exhaust = Add<UIWidget>("Exhaust", B);
		BikeUI.RearWheel = Add<UIWidget>("RearWheel", B);
		BikeUI.TemperatureWarning = Warning("TemperatureWarning", B, out BikeUI.TemperatureWarningTween);
		BikeUI.EngineWarning = Warning("EngineWarning", B, out BikeUI.EngineWarningTween);
		BikeUI.FuelWarning = Warning("FuelWarning", B, out BikeUI.FuelWarningTween);
		BikeUI.TractionControlWarning = Warning("TractionControlWarning", B, out BikeUI.TractionControlWarningTween);
	}

	/// <summary>
	/// Both scripts go on the screen object itself, so they stay dormant until ScreenManager
	/// activates the screen.
	/// </summary>
	void BuildSelectionScreen(VehicleManager Vehicles, Transform S)
	{
		BikeSelectionHandler Handler = S.gameObject.AddComponent<BikeSelectionHandler>();
		Handler.CameraTransform = Child("SelectCamera", S).transform;
		Handler.BikeName = Add<UILabel>("BikeName", S);
		Handler.BikeDescription = Add<UILabel>("BikeDescription", S);
		Handler.BikePriceLabelTouch = Add<UILabel>("PriceTouch", S);
		Handler.BikeBonusLabelTouch = Add<UILabel>("BonusTouch", S);
		Handler.BikePriceLabelController = Add<UILabel>("PriceController", S);
		Handler.BikeBonusLabelController = Add<UILabel>("BonusController", S);
		// All three targets share one handler; the drag area's None action means a click does not
		// step either way.
		LeftArrow = Arrow("LeftArrow", S, Handler, BikeSelectDragHandler.ClickAction.MoveLeft);
		RightArrow = Arrow("RightArrow", S, Handler, BikeSelectDragHandler.ClickAction.MoveRight);
		DragArea = Arrow("DragArea", S, Handler, BikeSelectDragHandler.ClickAction.None);

		// The stats screen's totals label; its per-vehicle rows only list cars
		BikeSelectUpdater Updater = S.gameObject.AddComponent<BikeSelectUpdater>();
		Updater.MilesDrivenLabel = Add<UILabel>("MilesDriven", S);

		// The spinning vehicle models and their lock overlays
		foreach (VehicleData Data in Vehicles.Vehicles)
		{
			// Names are built from BikeName, for example "Patrol BikeModel" and "InterceptorLock".
			Data.VehicleSelectUIDummy = Child(Data.BikeName + "Model", S).transform;
			// Scaled to 0.15 on every axis.
			Data.VehicleSelectUIDummy.localScale = new Vector3(0.15f, 0.15f, 0.15f);
			Data.VehicleSelectLockOverlay = Child(Data.BikeName + "Lock", S).transform;
		}
	}

	BikeSelectDragHandler Arrow(string Name, Transform S, BikeSelectionHandler Handler, BikeSelectDragHandler.ClickAction Action)
	{
		// Each click target gets a BoxCollider next to the script and stores the shared handler
		// with its action.
		BikeSelectDragHandler Arrow = Add<BikeSelectDragHandler>(Name, S);
		Arrow.gameObject.AddComponent<BoxCollider>();
		Arrow.HandlerScript = Handler;
		Arrow.ActionWhenClicked = Action;
		return Arrow;
	}

	// A warning icon with its flashing tween, which starts stopped
	static UIWidget Warning(string Name, Transform Parent, out UITweener Tween)
	{
		UIWidget Icon = Add<UIWidget>(Name, Parent);
		Tween = Icon.gameObject.AddComponent<UITweener>();
		Tween.enabled = false;
		return Icon;
	}

	// An audio source with a blank placeholder clip of its name
	static AudioSource Sound(string Name, Transform Parent, bool Loop)
	{
		AudioSource Source = Add<AudioSource>(Name, Parent);
		// Every source gets its own new clip named like the source, so the car's and the bike's
		// WailSiren clips are separate objects.
		Source.clip = new AudioClip(Name, 1f);
		Source.loop = Loop;
		return Source;
	}

	/// <summary>
	/// With worldPositionStays false, a new child keeps its zero local position and sits at its
	/// parent's origin; a null parent, as used for the wall, leaves it at the top level.
	/// </summary>
	public static GameObject Child(string Name, Transform Parent)
	{
		GameObject Go = new GameObject(Name);
		Go.transform.SetParent(Parent, false);
		return Go;
	}

	static GameObject Hidden(string Name, Transform Parent)
	{
		// Parented first and then turned off, so activeSelf stays false after the root turns on
		// until a caller activates it.
		GameObject Go = Child(Name, Parent);
		Go.SetActive(false);
		return Go;
	}

	public static T Add<T>(string Name, Transform Parent) where T : Component
	{
		// Returns the component rather than the object; callers reach the object through
		// gameObject.
		return Child(Name, Parent).AddComponent<T>();
	}
}
