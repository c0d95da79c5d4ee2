using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
	// A prop built under an inactive parent, so Awake reads the fields set before Activate
	GameObject Holder;

	public WorldTests()
	{
		Holder = new GameObject("Props");
		Holder.SetActive(false);
	}

	T Prop<T>(string Name) where T : Component
	{
		return GameScene.Add<T>(Name, Holder.transform);
	}

	void Activate()
	{
		Holder.SetActive(true);
	}

	static void AssertArm(Transform Arm, float X)
	{
		Assert.True(Vector3.Angle(Arm.localRotation * Vector3.forward, Quaternion.Euler(X, 0f, 0f) * Vector3.forward) < 0.01f);
	}

	[Fact]
	public void BarrierOpensNearPlayerOrVehicleWithSound()
	{
		BarrierHandler Barrier = Prop<BarrierHandler>("Barrier");
		Barrier.transform.position = new Vector3(10f, 0f, 0f);
		Barrier.BarrierArm = GameScene.Child("Arm", Barrier.transform).transform;
		Barrier.BarrierMovementAudio = Barrier.gameObject.AddComponent<AudioSource>();
		Barrier.BarrierMovementAudio.clip = new AudioClip("BarrierMotor", 5f);
		Transform Arm = Barrier.BarrierArm;
		AudioSource Sound = Barrier.BarrierMovementAudio;

		// The car spawns at the origin, 10 units away, but the arm stays put off the in-game screen
		Drive(CarId);
		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
		Activate();
		Run(1f);
		Assert.Equal(Quaternion.identity, Arm.localRotation);
		Assert.False(Sound.isPlaying);

		ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.Ingame, true);
		Engine.Frame();
		Assert.True(Sound.isPlaying);
		Assert.Equal(0.8f, Sound.pitch);
		Run(1f);
		AssertArm(Arm, -160f);
		Assert.False(Sound.isPlaying);

		// Driving away closes it, although the player on foot stays at the origin
		Vehicles.GetActiveVehicle().Container.transform.position = new Vector3(30f, 0f, 0f);
		Engine.Frame();
		Assert.True(Sound.isPlaying);
		Assert.Equal(1.2f, Sound.pitch);
		Run(1f);
		AssertArm(Arm, -90f);
		Assert.False(Sound.isPlaying);

		// On foot, the player is measured: 15 units away opens it
		Transform Spot = GameScene.Child("Spot", null).transform;
		Spot.position = new Vector3(10f, 0f, 15f);
		GameManager.Instance.SetVehicleMode(false, Spot);
		Run(1f);
		AssertArm(Arm, -160f);
	}

	[Fact]
	public void CarAlarmSoundsTenSecondsWithBlinkingHazards()
	{
		CarAlarmOnCollision Alarm = Prop<CarAlarmOnCollision>("ParkedCar");
		Alarm.AlarmAudio = Alarm.gameObject.AddComponent<AudioSource>();
		Alarm.AlarmAudio.clip = new AudioClip("Alarm", 1f);
		Alarm.AlarmAudio.loop = true;
		Alarm.HazardsOn = GameScene.Child("HazardsOn", Alarm.transform);
		Alarm.HazardsOff = GameScene.Child("HazardsOff", Alarm.transform);
		Alarm.HazardsOn.SetActive(false);
		Activate();

		Collide(Alarm.gameObject, Vector3.zero, new GameObject("Wall"));
		Assert.False(Alarm.AlarmAudio.isPlaying);
		Collide(Alarm.gameObject, Vector3.zero, Scene.PlayerOnFoot);
		Assert.True(Alarm.AlarmAudio.isPlaying);
		Assert.True(Alarm.HazardsOn.activeSelf);
		Assert.False(Alarm.HazardsOff.activeSelf);

		// Frames of 1/8 s: the hazards change every second frame
		Engine.Frame(0.125f);
		Assert.True(Alarm.HazardsOn.activeSelf);
		Engine.Frame(0.125f);
		Assert.False(Alarm.HazardsOn.activeSelf);
		Assert.True(Alarm.HazardsOff.activeSelf);
		Engine.Frame(0.125f);
		Engine.Frame(0.125f);
		Assert.True(Alarm.HazardsOn.activeSelf);

		// A second bump at 5 s doesn't restart it: it stops at 10 s
		for (int i = 4; i < 40; i++)
		{
			Engine.Frame(0.125f);
		}
		Collide(Alarm.gameObject, Vector3.zero, Scene.PlayerOnFoot);
		for (int i = 40; i < 79; i++)
		{
			Engine.Frame(0.125f);
		}
		Assert.True(Alarm.AlarmAudio.isPlaying);
		Engine.Frame(0.125f);
		Assert.False(Alarm.AlarmAudio.isPlaying);
		Assert.False(Alarm.HazardsOn.activeSelf);
		Assert.True(Alarm.HazardsOff.activeSelf);
	}

	// Starts the clock label away from a second's end, so the clock read here matches OnEnable's
	UILabel StartClock(out DateTime Start)
	{
		UILabel Label = Prop<UILabel>("CCTVLabel");
		Label.gameObject.AddComponent<CCTVCamTimeLabelUpdate>();
		while (DateTime.Now.Millisecond > 800)
		{
			System.Threading.Thread.Sleep(10);
		}
		Start = DateTime.Now;
		Activate();
		return Label;
	}

	static string ClockText(DateTime Date, DateTime Clock, int Hundredths)
	{
		return Date.ToString("dd'/'MM'/'yyyy ", CultureInfo.InvariantCulture) + Clock.ToString("HH':'mm':'ss", CultureInfo.InvariantCulture) + ":" + Hundredths.ToString("00") + "\n[FFFF00]CCTV CAM 07[-]";
	}

	[Fact]
	public void CCTVLabelShowsDateAndRunningTime()
	{
		DateTime Start;
		UILabel Label = StartClock(out Start);
		// Frame 2 (even) builds the text at 0.25 s, frame 3 (odd) shows it
		Engine.Frame(0.25f);
		Assert.Equal("", Label.text);
		Engine.Frame(0.25f);
		Assert.Equal(ClockText(Start, Start, 25), Label.text);
	}

	[Fact]
	public void CCTVClockRollsOverEveryOtherFrame()
	{
		DateTime Start;
		UILabel Label = StartClock(out Start);
		// One hitch catches up to second 59 and half a second more; frame 3 shows it
		int Steps = 59 - Start.Second;
		Engine.Frame(Steps + 0.5f);
		Engine.Frame(0.25f);
		string AtFiftyNine = ClockText(Start, Start.AddSeconds(Steps), 50);
		Assert.Equal(AtFiftyNine, Label.text);

		// The second ends on an even frame, which only rebuilds the text; the odd one shows :00:00
		// with the next minute
		Engine.Frame(0.25f);
		Assert.Equal(AtFiftyNine, Label.text);
		Engine.Frame(0.25f);
		Assert.Equal(ClockText(Start, Start.AddSeconds(Steps + 1), 0), Label.text);
	}

	[Fact]
	public void ArmourPriceLabelUpdatesOnEachEnable()
	{
		UILabel Label = Prop<UILabel>("ArmorPrice");
		Label.gameObject.AddComponent<ArmorPriceLabelHandler>();
		Activate();
		Assert.Equal("500 :money_icon:", Label.text);

		GameManager.Instance.ArmorPrice = 12500;
		Label.gameObject.SetActive(false);
		Label.gameObject.SetActive(true);
		Assert.Equal("12,500 :money_icon:", Label.text);
	}

	// Taps until the prompt; the device answers the keyboard it opened and a frame runs
	static void Prompt(DebugActivator Banner)
	{
		TouchScreenKeyboard.LastOpened = null;
		for (int i = 0; i < Banner.TapsToPrompt; i++)
		{
			Banner.SendMessage("OnClick");
		}
	}

	static void Answer(string Text)
	{
		TouchScreenKeyboard.LastOpened.text = Text;
		TouchScreenKeyboard.LastOpened.status = TouchScreenKeyboard.Status.Done;
		Engine.Frame(0.25f);
	}

	DebugActivator Banner()
	{
		DebugActivator Banner = Prop<DebugActivator>("Banner");
		Banner.DebugModeButton = GameScene.Child("DebugModeButton", Holder.transform);
		Banner.DebugModeButton.SetActive(false);
		return Banner;
	}

	[Fact]
	public void DeveloperModeByPasswordAndBugReportWithMissionState()
	{
		DebugActivator Dev = Banner();
		DebugActivator Report = Prop<DebugActivator>("ReportButton");
		Report.IsBugReportButton = true;
		Activate();
		TextWriter Log = new StringWriter();
		TextWriter Stderr = Console.Error;
		Console.SetError(Log);
		try
		{
			for (int i = 1; i < Dev.TapsToPrompt; i++)
			{
				Dev.SendMessage("OnClick");
			}
			Assert.Null(TouchScreenKeyboard.LastOpened);
			Dev.SendMessage("OnClick");
			Answer("23apples");
			Assert.True(Dev.DebugModeButton.activeSelf);
			Assert.Equal("Developer mode activated!", MessagePopupManager.Instance.TitleLabel.text);
			Assert.Contains("[AdMob] Banner destroyed", Log.ToString());

			// The report carries the mission state after this frame's update (+0.25 s)
			PoliceMissionManager Missions = PoliceMissionManager.Instance;
			Missions.TimeSinceLastMission = 12f;
			Missions.TimeSinceLastMissionPrompt = 3.5f;
			Missions.IsMissionPrompted = true;
			Missions.IsMissionReady = true;
			Report.SendMessage("OnClick");
			Answer("Stuck in a wall");
			Assert.Equal("Debug Report Sent!", MessagePopupManager.Instance.TitleLabel.text);
			Assert.Contains("[GoogleAnalytics] Debug Report / Stuck in a wall / 12.25, True, 3.75, InProgress, false, false, true / 0", Log.ToString());
		}
		finally
		{
			Console.SetError(Stderr);
		}
	}

	[Fact]
	public void WrongPasswordsAreCountedThenBlocked()
	{
		DebugActivator Dev = Banner();
		Dev.TapsToPrompt = 3;
		Dev.PasswordAttemptsPerSession = 1;
		Activate();

		// Two wrong ones pass the limit of 1; the prompt still opens after the first
		Prompt(Dev);
		Answer("apples");
		Prompt(Dev);
		Answer("pears");
		Assert.False(Scene.Popup.activeSelf);
		Prompt(Dev);
		Assert.Null(TouchScreenKeyboard.LastOpened);
		Assert.Equal("Too many incorrect passwords!", MessagePopupManager.Instance.TitleLabel.text);
		Assert.True(Scene.Popup.activeSelf);

		// The taps start over: the warning needs a full run of taps again
		MessagePopupManager.Instance.OnConfirmClicked();
		Dev.SendMessage("OnClick");
		Dev.SendMessage("OnClick");
		Assert.False(Scene.Popup.activeSelf);
		Dev.SendMessage("OnClick");
		Assert.True(Scene.Popup.activeSelf);
	}

	[Fact]
	public void TreeLayerCulledAtRenderDistance()
	{
		// A layer other than "Trees", so the named layer must be the one culled
		Camera Cam = Prop<Camera>("Camera");
		LimitTreeRenderDistance Limit = Cam.gameObject.AddComponent<LimitTreeRenderDistance>();
		Limit.TreeLayerName = "Water";
		Limit.RenderDistance = 150f;
		Activate();
		Assert.Equal(150f, Cam.layerCullDistances[LayerMask.NameToLayer("Water")]);
		Assert.Equal(0f, Cam.layerCullDistances[LayerMask.NameToLayer("Trees")]);
	}
}
