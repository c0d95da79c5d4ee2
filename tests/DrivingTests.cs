/*
 * Checks the driving layer on top of SceneTest. Each fact drives the car or bike, sets rigidbody
 * velocities, wheel ground hits or positions directly, steps frames with Engine.Frame, Frames or
 * Run, then reads HUD labels, tween groups, save data and mesh vertices.
 * DriveCarAtTwentyMetresPerSecond is shared by the HUD and save facts and returns the miles those
 * 249 frames should add, so assertions compare against a derived value. Dent facts record damage,
 * wait a few frames for the bytes to reach CarStatusData, then restore them onto the mesh, with
 * Decoded turning a stored magnitude back into an offset.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DrivingTests : SceneTest
{
	// 20 m/s in mph, as VehicleHandler and BikeControl give it
	const float Mph = 20f * 2.23694f;

	// A dent offset as the byte packing brings it back: the stored magnitude / 254 * 5
	static float Decoded(int Stored)
	{
		// Decoded(50) is about 0.984, and Decoded(254) is exactly 5, the largest offset one byte
		// carries.
		return Stored / 254f * 5f;
	}

	static UITweenManager Tweens { get { return UITweenManager.Instance; } }

	/// <summary>
	/// Counts whole frames, so fixed counts like 249 or 60 are exact, where Run steps a float time
	/// by 1/60 s.
	/// </summary>
	static void Frames(int Count)
	{
		for (int i = 0; i < Count; i++)
		{
			Engine.Frame();
		}
	}

	// Drives the car at 20 m/s for 249 frames: 25 distance flushes that count every frame's speed
	float DriveCarAtTwentyMetresPerSecond()
	{
		Drive(CarId);
		Scene.Car.SelfRigidbody.velocity = new Vector3(0f, 0f, 20f);
		Frames(249);
		// Miles are mph × frames / 3600 seconds per hour / 60 frames per second: 44.74 × 249 /
		// 3600 / 60 is about 0.0516, which the HUD shows as "0.05mi".
		return Mph * 249f / 3600f / 60f;
	}

	[Fact]
	public void DrivingHudShowsSpeedDistanceMilesFuelAndDriftCamera()
	{
		float Miles = DriveCarAtTwentyMetresPerSecond();
		Assert.Equal("45 mph", Vehicles.IngameSpeedometerLabel.text);
		// The inner bar fills Mph / 120, about 0.373 of its width.
		Assert.Equal(Mph / 120f, Vehicles.IngameSpeedometerInnerBar.rightAnchor.relative, 5);
		Assert.Equal("0.05mi", Vehicles.IngameTotalDriveDistanceLabel.text);
		Assert.Equal(Miles, SaveDataManager.Instance.PlayerVehicleData[CarId].MilesDriven, 6);
		Assert.Equal(0f, SaveDataManager.Instance.PlayerVehicleData[BikeId].MilesDriven);
		// Fuel drops by miles / 50, so this drive uses about 0.001 of a full tank.
		Assert.Equal(1f - Miles / 50f, FuelManager.Instance.RemainingFuel, 6);

		// The drift camera takes over while a wheel slips sideways by at least 0.4
		WheelCollider Wheel = Scene.Car.CarScript.SelfVehicleTireEffects.WheelSkidData[0].collider;
		// 0.39 is just under the 0.4 threshold; the next step uses -0.4 to show the sign is
		// ignored and 0.4 itself counts.
		Wheel.groundHit = new WheelHit { sidewaysSlip = 0.39f };
		Frames(2);
		Assert.False(CameraManager.Instance.IsOverridingVelocity);
		Wheel.groundHit = new WheelHit { sidewaysSlip = -0.4f };
		Frames(2);
		Assert.True(CameraManager.Instance.IsOverridingVelocity);
		Assert.Equal(Scene.Car.Camera3rdPersonTransform.forward, CameraManager.Instance.OverrideDirection);
		// A default WheelHit has zero slip, which ends the override.
		Wheel.groundHit = new WheelHit();
		Frames(2);
		Assert.False(CameraManager.Instance.IsOverridingVelocity);
	}

	[Fact]
	public void AirborneBikeOffersResetAndHintAfterThreeSeconds()
	{
		Drive(BikeId);
		Scene.Bike.BikeScript.FrontWheel.isGrounded = false;
		Scene.Bike.BikeScript.RearWheel.isGrounded = false;
		// Both wheels are off the ground; 2.5 s is short of the three seconds, 3.5 s past them.
		Run(2.5f);
		Assert.False(Tweens.IsTweenGroupActive("ResetVehicle"));
		Run(1f);
		Assert.True(Tweens.IsTweenGroupActive("ResetVehicle"));
		Assert.Equal("Stuck? Tap the reset vehicle button to respawn!\n[c]Resetting will fail any active jobs!", IngameMessageManager.Instance.MessageLabel.text);
		Assert.True(Analytics.HasHadResetVehicleHint);

		// Back on the ground the button goes and the airborne time starts again
		Scene.Bike.BikeScript.RearWheel.isGrounded = true;
		Run(0.2f);
		Assert.False(Tweens.IsTweenGroupActive("ResetVehicle"));
		Assert.Equal(0f, Vehicles.TotalTimeNotGrounded);
	}

	[Fact]
	public void CarHitAlertShowsFiveSecondsAtMostOncePerTwentySeconds()
	{
		Drive(CarId);
		// Called directly in place of a real collision with traffic.
		Vehicles.PlayerCollisionRegistered();
		Assert.True(Vehicles.AngryComment.activeSelf);
		Assert.Equal("[b]Alert![/b]\n[sup][c]Avoid hitting cars![/c][/sup]", Vehicles.AngryCommentLabel.text);
		Assert.Equal("CarHazard_", Vehicles.AngryCommentAnimation.namePrefix);
		Assert.True(Vehicles.AngryCommentAnimation.isPlaying);
		Run(4.5f);
		Assert.True(Vehicles.AngryComment.activeSelf);
		Run(1f);
		// Still shown at 4.5 s, gone by 5.5 s.
		Assert.False(Vehicles.AngryComment.activeSelf);

		// The 20 s gap counts from the hiding, about 0.5 s ago
		Run(19f);
		// About 19.5 s after hiding the hit is still inside the gap and is ignored.
		Vehicles.PlayerCollisionRegistered();
		Assert.False(Vehicles.AngryComment.activeSelf);
		// One more second passes 20 s since hiding, so the next hit shows the alert again.
		Run(1f);
		Vehicles.PlayerCollisionRegistered();
		Assert.True(Vehicles.AngryComment.activeSelf);
	}

	[Fact]
	public void DriveDistanceSavedOnPauseAndQuitAndReadBackAtStart()
	{
		float Miles = DriveCarAtTwentyMetresPerSecond();
		Engine.Broadcast("OnApplicationPause", true);
		// The game is killed while paused, without a quit
		Engine.ClearScene();
		// Start reads the same save folder the constructor fixed, so both totals must come back
		// from what the pause wrote.
		Start();
		Assert.Equal(Miles, Vehicles.TotalDriveDistance, 6);
		Assert.Equal(Miles, SaveDataManager.Instance.PlayerVehicleData[CarId].MilesDriven, 6);

		DriveCarAtTwentyMetresPerSecond();
		Restart();
		// The second drive adds to the restored total and the quit in Restart saves it, giving
		// twice the miles.
		Assert.Equal(2f * Miles, Vehicles.TotalDriveDistance, 6);
		Assert.Equal(2f * Miles, SaveDataManager.Instance.PlayerVehicleData[CarId].MilesDriven, 6);
	}

	[Fact]
	public void SirenCyclesStingerWailYelpOffWithNoticesLightsAndOneSound()
	{
		Drive(CarId);
		VehicleAudio Audio = Scene.Car.CarScript.SelfVehicleAudio;
		// Sirens[i] is the sound for Step i; step 3 wraps the type to 0 and every sound must stop.
		AudioSource[] Sirens = { Audio.StingerSiren, Audio.WailSiren, Audio.YelpSiren };
		string[] Notices = { "Siren set to stinger mode", "Siren set to wail mode", "Siren set to yelp mode", "Police siren disabled" };
		for (int Step = 0; Step < 4; Step++)
		{
			Vehicles.NextSiren();
			Assert.Equal((VehicleManager.SirenTypes)((Step + 1) % 4), Scene.Car.ActiveSirenType);
			Assert.Equal(Notices[Step], IngameMessageManager.Instance.MessageLabel.text);
			Assert.Equal(Step < 3, Scene.Car.Siren.Lights[0].activeSelf && Scene.Car.Siren.Lights[1].activeSelf);
			for (int i = 0; i < 3; i++)
			{
				Assert.Equal(i == Step, Sirens[i].isPlaying);
			}
		}

		// A car without a stinger siren stays off
		Audio.StingerSiren = null;
		// Cleared so the notice checked below can only come from this cycle.
		IngameMessageManager.Instance.MessageLabel.text = string.Empty;
		Vehicles.CycleNextSirenType();
		Assert.Equal(VehicleManager.SirenTypes.None, Scene.Car.ActiveSirenType);
		Assert.Equal("Police siren disabled", IngameMessageManager.Instance.MessageLabel.text);
		Assert.False(Scene.Car.Siren.Lights[0].activeSelf);
		Assert.False(Sirens[0].isPlaying || Sirens[1].isPlaying || Sirens[2].isPlaying);
	}

	[Fact]
	public void SavedDentsRestoredOnChosenCarAndClearedByRepair()
	{
		Drive(CarId);
		CarStatusData Saved = SaveDataManager.Instance.PlayerVehicleData[CarId].CarDamage;
		// Queues vertex 4 with a downward offset; the save arrays stay empty until frames have
		// passed.
		Vehicles.RecordVehicleDamage(new List<int> { 4 }, new List<Vector3> { new Vector3(0f, -1f, 0f) });
		Assert.Empty(Saved.EVPMainMeshId);
		Frames(3);
		Assert.Equal(0, Saved.EVPMainMeshId[4]);
		Assert.Equal(new byte[] { 1 }, Saved.EVPMainMeshDamageX);
		Assert.Equal(new byte[] { 152 }, Saved.EVPMainMeshDamageY);

		// Choosing the car again puts the dent on its mesh, also after a restart
		Vehicles.OnVehicleChanged(BikeId);
		Vehicles.OnVehicleChanged(CarId);
		// The -1 offset comes back as Decoded(50), about 0.984, so the vertex ends near 0.016
		// rather than 0.
		Vector3 Dented = new Vector3(0f, 1f - Decoded(50), 0f);
		Assert.Equal(Dented, Scene.Car.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh.vertices[4]);
		Restart();
		Drive(CarId);
		Mesh Body = Scene.Car.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(Dented, Body.vertices[4]);

		// Repair clears the saved dents and a recording still pending
		Vehicles.RecordVehicleDamage(new List<int> { 1 }, new List<Vector3> { new Vector3(1f, 0f, 0f) });
		Vehicles.RepairVehicle(CarId);
		Frames(3);
		Saved = SaveDataManager.Instance.PlayerVehicleData[CarId].CarDamage;
		Assert.Empty(Saved.EVPMainMeshId);
		Assert.Empty(Saved.EVPMainMeshDamageX);
		// Body is the mesh taken before the repair, and its vertex 4 is back in place on that same
		// object.
		Assert.Equal(new Vector3(0f, 1f, 0f), Body.vertices[4]);
		Restart();
		Drive(CarId);
		Assert.Equal(new Vector3(0f, 1f, 0f), Scene.Car.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh.vertices[4]);
	}

	[Fact]
	public void DentBytesKeepSignAndEvenMagnitudeUpToFive()
	{
		Drive(CarId);
		// 1 -> 51 -> 50 (the odd 1 is dropped); 3 -> 152; 6 -> 305 saturates at 254; 0.01 -> 1 -> 0; -0.03 -> 2
		Vehicles.RecordVehicleDamage(new List<int> { 0, 2 }, new List<Vector3> { new Vector3(1f, -1f, 3f), new Vector3(6f, 0.01f, -0.03f) });
		Frames(4);
		CarStatusData Saved = SaveDataManager.Instance.PlayerVehicleData[CarId].CarDamage;
		Assert.Equal(new byte[] { 153, 255 }, Saved.EVPMainMeshDamageX);
		Assert.Equal(new byte[] { 152, 1 }, Saved.EVPMainMeshDamageY);
		Assert.Equal(new byte[] { 51, 128 }, Saved.EVPMainMeshDamageZ);

		// Applies the saved bytes straight to the car's mesh without choosing the car again.
		Vehicles.RestoreVehicleDamage(CarId);
		Vector3[] Vertices = Scene.Car.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(new Vector3(-1f + Decoded(50), -Decoded(50), 2f + Decoded(152)), Vertices[0]);
		// X saturates at 254, an offset of exactly 5; the y offset 0.01 stores as 0 and vanishes;
		// z -0.03 comes back as -Decoded(2), about -0.039.
		Assert.Equal(new Vector3(-1f + 5f, 0f, -2f - Decoded(2)), Vertices[2]);
		// Vertex 1 had no recorded dent and keeps its position.
		Assert.Equal(new Vector3(1f, 0f, 2f), Vertices[1]);
	}

	[Fact]
	public void BulletColliderFollowsVehicleAndDropsDecalsWhenOff()
	{
		Drive(CarId);
		MeshCollider Collider = Vehicles.VehicleBulletCollider;
		Vehicles.SetBulletCollider(true);
		// Assert.Same shows the collider shares the body's mesh object rather than a copy.
		Assert.Same(Scene.Car.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh, Collider.sharedMesh);
		Scene.Car.Container.transform.position = new Vector3(10f, 0f, 5f);
		Engine.Frame();
		Assert.Equal(new Vector3(10f, 0f, 5f), Collider.transform.position);

		GameObject Decal = DecalManager.CreateDecal("BulletHole", new Vector3(10f, 1f, 5f), Quaternion.identity, Collider.transform, true);
		Vehicles.SetBulletCollider(false);
		Engine.Frame();
		// Unity's overloaded == reports a destroyed object as null, so this checks the decal was
		// destroyed, which Assert.Null would not see.
		Assert.True(Decal == null);

		// Off it stays behind without a mesh; on again for the same car it has one and follows
		Scene.Car.Container.transform.position = new Vector3(12f, 0f, -8f);
		Engine.Frame();
		Assert.Null(Collider.sharedMesh);
		Assert.Equal(new Vector3(10f, 0f, 5f), Collider.transform.position);
		Vehicles.SetBulletCollider(true);
		Scene.Car.Container.transform.position = new Vector3(0f, 0f, 3f);
		Engine.Frame();
		Assert.NotNull(Collider.sharedMesh);
		Assert.Equal(new Vector3(0f, 0f, 3f), Collider.transform.position);
	}

	[Fact]
	public void OnFootReturnButtonWithinFiveUnitsAndSelectButtonWhenDestroyed()
	{
		Drive(CarId);
		// A hit takes the car's velocities; they come back from the last FixedUpdate
		Rigidbody Body = Scene.Car.SelfRigidbody;
		Body.velocity = new Vector3(0f, 0f, 10f);
		Body.angularVelocity = new Vector3(0f, 1f, 0f);
		// One frame lets the velocities be recorded.
		Engine.Frame();
		Body.velocity = Vector3.zero;
		Body.angularVelocity = Vector3.zero;
		Body.position = new Vector3(0f, 0f, -3f);
		Vehicles.RestoreLastPlayerVelocities();
		Assert.Equal(new Vector3(0f, 0f, 10f), Body.velocity);
		Assert.Equal(new Vector3(0f, 1f, 0f), Body.angularVelocity);
		// The position is not the -3 set above but 10/60 along z, the position recorded after that
		// 1/60 s frame at 10 m/s.
		Assert.Equal(new Vector3(0f, 0f, 10f / 60f), Body.position);

		// The player gets out 5 units from the car, then walks farther away
		Body.velocity = Vector3.zero;
		Body.position = Vector3.zero;
		Transform Exit = GameScene.Child("Exit", Scene.Root.transform).transform;
		Exit.position = new Vector3(5f, 0f, 0f);
		// Exactly 5 units away still shows the return button; at 5.1 it goes.
		GameManager.Instance.SetVehicleMode(false, Exit);
		Run(0.2f);
		Assert.True(Tweens.IsTweenGroupActive("ReturnVehicle"));
		Scene.PlayerOnFoot.transform.position = new Vector3(5.1f, 0f, 0f);
		Run(0.2f);
		Assert.False(Tweens.IsTweenGroupActive("ReturnVehicle"));
		// A whole car out of reach does not offer the selection either.
		Assert.False(Tweens.IsTweenGroupActive("VehicleSelect"));
		// Back within 5 units the button gets the player in; the next time on foot it shows again
		Scene.PlayerOnFoot.transform.position = new Vector3(4f, 0f, 0f);
		Run(0.2f);
		Vehicles.ReturnToVehicle();
		Assert.True(GameManager.Instance.IsInVehicleMode);
		Assert.False(Scene.PlayerOnFoot.activeSelf || Tweens.IsTweenGroupActive("ReturnVehicle"));
		GameManager.Instance.SetVehicleMode(false, Exit);
		Run(0.2f);
		Assert.True(Tweens.IsTweenGroupActive("ReturnVehicle"));

		Vehicles.OnVehicleDestroyed(Scene.Car, false);
		Run(0.2f);
		// With the car destroyed, the on-foot UI offers selection in place of return.
		Assert.True(Tweens.IsTweenGroupActive("VehicleSelect"));
		Assert.True(Vehicles.WalkingReturnToVehicleSelectionButton.activeSelf);
		Assert.False(Vehicles.WalkingReturnToVehicleButton.activeSelf);
	}
}
