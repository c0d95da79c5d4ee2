/*
 * Checks the bike rider and its tire marks. Facts set bike velocity, Input axes, rotation or wheel
 * ground hits, step frames, then read the rider's Animator parameters, ragdoll state, camera
 * follow target and the skid-mark buffer. HitWall is the shared crash driver: it sets a speed,
 * lets one frame record it, sends the collision, then sets the speed after impact and runs 0.1 s
 * so the drop can be measured. Several facts first run 3.1 s, since a hit within 3 s of getting on
 * does not throw the rider. The path checked is crash, ragdoll, rest, then back on foot beside the
 * bike.
 */
using UnityEngine;
using Xunit;

// Jobs 13 (bike rider) and 14 (tire marks)
public class RiderTests : SceneTest
{
	BikeAnimation Rider { get { return Scene.Bike.BikeScript.SelfBikeAnimation; } }
	Animator RiderAnimator { get { return Rider.GetComponent<Animator>(); } }
	Rigidbody BikeBody { get { return Scene.Bike.SelfRigidbody; } }

	// The bike hits a wall at Before m/s and drops to After m/s, as physics would
	void HitWall(float Before, float After)
	{
		BikeBody.velocity = new Vector3(0f, 0f, Before);
		// This frame records the speed before impact that the drop is measured from.
		Engine.Frame();
		Collide(Scene.Bike.Container, new Vector3(0f, 0f, 2f), GameScene.Child("Wall", Scene.Root.transform));
		BikeBody.velocity = new Vector3(0f, 0f, After);
		Run(0.1f);
	}

	[Fact]
	public void RiderAnimatorAndIKFollowTheBike()
	{
		Drive(BikeId);
		Rider.IKPoints.LeftFoot.localPosition = new Vector3(-0.3f, 0.4f, 0.2f);
		Input.SetAxis("Horizontal", 0.5f);
		Input.SetAxis("Vertical", 0.7f);
		BikeBody.velocity = new Vector3(0f, 0f, 25f);
		Engine.Frame();
		// Speed reaches the Animator in mph: 25 × 2.23694 is about 55.9.
		Assert.Equal(25f * 2.23694f, RiderAnimator.GetFloat("speed"));
		// The horizontal axis feeds "right" and the vertical axis feeds "wheelie".
		Assert.Equal(0.5f, RiderAnimator.GetFloat("right"));
		Assert.True(RiderAnimator.GetBool("grounded"));
		Assert.Equal(0.7f, RiderAnimator.GetFloat("wheelie"));
		Assert.Equal(1f, RiderAnimator.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
		Assert.Equal(Rider.IKPoints.LeftFoot.position, RiderAnimator.GetIKPosition(AvatarIKGoal.LeftFoot)); // above 30 mph
	}

	[Fact]
	public void HitAtSpeedThrowsRiderWhoRespawnsOnFootOnceStill()
	{
		Drive(BikeId);
		// Past the 3 s after getting on, so the hit can throw the rider.
		Run(3.1f);
		HitWall(20f, 0f);
		Assert.False(RiderAnimator.enabled);
		Assert.Null(Rider.transform.parent);
		Assert.False(Rider.PelvisRigidbody.isKinematic);
		// While ragdolling the camera follows the pelvis.
		Assert.Same(Rider.Pelvis, CameraManager.Instance.FollowTarget);
		// The ragdoll comes to rest: back on foot after 1 s still
		Rider.PelvisRigidbody.velocity = Vector3.zero;
		Run(0.8f);
		Assert.True(GameManager.Instance.IsInVehicleMode);
		Run(0.25f);
		// Still in vehicle mode at 0.8 s, on foot by about 1.05 s of rest.
		Assert.False(GameManager.Instance.IsInVehicleMode);
		Assert.True(RiderAnimator.enabled);
		Assert.Same(Scene.Bike.VehicleBodyRenderer.transform, Rider.transform.parent);
		Assert.Same(Scene.PlayerOnFoot.transform, CameraManager.Instance.FollowTarget);
		// Only once: the player walks off and is not put back at the bike
		Scene.PlayerOnFoot.transform.position = new Vector3(8f, 0f, 0f);
		// A second of running must not put the player back at the bike.
		Run(1f);
		Assert.Equal(new Vector3(8f, 0f, 0f), Scene.PlayerOnFoot.transform.position);
	}

	[Fact]
	public void TippedBikeCrashesAfterThreeSecondsAndRespawnsAfterRestTime()
	{
		Drive(BikeId);
		// Rolled 100° about z, the bike lies on its side.
		Scene.Bike.Container.transform.localEulerAngles = new Vector3(0f, 0f, 100f);
		Run(2.9f);
		HitWall(0f, 0f); // within 3 s of getting on
		Assert.True(RiderAnimator.enabled);
		// After 3 s the tipped bike crashes even at zero speed.
		HitWall(0f, 0f);
		Assert.False(RiderAnimator.enabled);
		Assert.Null(Rider.transform.parent);
		// The ragdoll keeps tumbling, so only the rest time brings it back
		Rider.PelvisRigidbody.velocity = new Vector3(0f, 0f, 5f);
		Run(4.8f);
		Assert.True(GameManager.Instance.IsInVehicleMode);
		Run(0.3f);
		// Still ragdolling at 4.8 s, back on foot by 5.1 s.
		Assert.False(GameManager.Instance.IsInVehicleMode);
		Assert.Same(Scene.Bike.VehicleBodyRenderer.transform, Rider.transform.parent);
	}

	[Fact]
	public void CrashNeedsSpeedDropOfAQuarterAtLeastTenFrom30Mph()
	{
		Drive(BikeId);
		Run(3.1f);
		HitWall(13f, 0f); // 29.1 mph
		HitWall(14f, 10f); // 31.3 -> 22.4 mph: 8.9 < 10
		HitWall(20f, 15.5f); // 44.7 -> 34.7 mph: 10.1 < 44.7 / 4
		Assert.False(Scene.Bike.BikeScript.Crashed);
		HitWall(20f, 14.9f); // 44.7 -> 33.3 mph: 11.4
		// An 11.4 mph drop is at least 10 and above 44.7 / 4, about 11.2, so both conditions hold.
		Assert.True(Scene.Bike.BikeScript.Crashed);
	}

	[Fact]
	public void GroundTriggersCountOnlyWorldContacts()
	{
		Drive(BikeId);
		GameObject Bike = Scene.Bike.Container;
		Collider Road = GameScene.Add<BoxCollider>("Road", Scene.Root.transform);
		Collider OtherBike = GameScene.Add<BoxCollider>("OtherBike", Scene.Root.transform);
		// On the bike layer, another bike is not world ground.
		OtherBike.gameObject.layer = LayerMask.NameToLayer("Bike");
		Collider Player = Scene.PlayerOnFoot.GetComponent<Collider>();
		Bike.SendMessage("OnTriggerEnter", Player);
		Bike.SendMessage("OnTriggerEnter", OtherBike);
		Engine.Frame();
		// Neither the player nor another bike counts as ground.
		Assert.False(Scene.Bike.BikeScript.BikeTouchingGround);
		Bike.SendMessage("OnTriggerEnter", Road);
		Bike.SendMessage("OnTriggerExit", Player);
		Engine.Frame();
		// The road counts while the player's exit changes nothing.
		Assert.True(Scene.Bike.BikeScript.BikeTouchingGround);
		Bike.SendMessage("OnTriggerExit", Road);
		Engine.Frame();
		// The road's exit takes the count back to zero.
		Assert.False(Scene.Bike.BikeScript.BikeTouchingGround);
	}

	[Fact]
	public void SlidingWheelsLeaveLinkedMarksAndCountSkidTime()
	{
		Drive(BikeId);
		BikeControl Bike = Scene.Bike.BikeScript;
		BikeTireEffects Tires = Bike.BikeSkidmarks;
		Bike.FrontWheel.groundHit = new WheelHit { point = new Vector3(0f, 0f, 1f), normal = Vector3.up, force = 0.5f, sidewaysSlip = 0.5f };
		Bike.RearWheel.groundHit = new WheelHit { point = new Vector3(0f, 0f, -1f), force = 2f, sidewaysSlip = -0.4f };
		for (int i = 0; i < 5; i++)
		{
			Engine.Frame();
		}
		Assert.True(Tires.IsTiresSkidding());
		// The 0.1 is met between 5 and 7 frames, about 0.083 and 0.117 s of sliding.
		Assert.False(Tires.IsTiresSkidding(0.1f));
		Engine.Frame();
		Engine.Frame();
		Assert.True(Tires.IsTiresSkidding(0.1f));
		// Each frame a front and a rear mark, each linked to its wheel's last one
		EVP.MarkPoint[] Marks = Scene.TireMarks.marks;
		// Seven frames of two marks each give 14.
		Assert.Equal(14, Scene.TireMarks.markCount);
		Assert.Equal(10, Marks[12].lastIndex);
		// Mark 12 is the front's and links to 10, mark 13 the rear's and links to 11, so the
		// wheels alternate.
		Assert.Equal(11, Marks[13].lastIndex);
		Assert.Equal(0.5f, Marks[12].intensity);
		// The front grips: its strip ends, the next slide starts a new one
		Bike.FrontWheel.groundHit = new WheelHit { point = new Vector3(0f, 0f, 1f), sidewaysSlip = 0.3f };
		Engine.Frame();
		Assert.Equal(-1, Tires.WheelSkidData[0].lastSkidIndex);
		Assert.Equal(13, Marks[14].lastIndex);
		// The rear alone still sliding keeps this true.
		Assert.True(Tires.IsTiresSkidding(0.1f));
		Bike.FrontWheel.groundHit = new WheelHit { point = new Vector3(0f, 0f, 1f), sidewaysSlip = 0.6f };
		Bike.RearWheel.groundHit = new WheelHit();
		Engine.Frame();
		// The front's new slide starts a strip with no earlier mark.
		Assert.Equal(-1, Marks[15].lastIndex);
		Assert.Equal(-1, Tires.WheelSkidData[1].lastSkidIndex);
		Bike.FrontWheel.groundHit = new WheelHit();
		Engine.Frame();
		// The last frame, with neither wheel sliding, adds no mark: 14, plus one rear, plus one
		// front.
		Assert.Equal(16, Scene.TireMarks.markCount);
		Assert.False(Tires.IsTiresSkidding());
	}

	[Fact]
	public void GroundMaterialLookupTakesFirstMatchOrNull()
	{
		PhysicMaterial Asphalt = new PhysicMaterial("Asphalt");
		EVP.GroundMaterial Road = new EVP.GroundMaterial { physicMaterial = Asphalt };
		EVP.GroundMaterialManager Manager = GameScene.Add<EVP.GroundMaterialManager>("Ground", Scene.Root.transform);
		// The first entry has no physic material; the second and third both match, and the second
		// is expected.
		Manager.groundMaterials = new EVP.GroundMaterial[] { new EVP.GroundMaterial(), Road, new EVP.GroundMaterial { physicMaterial = Asphalt } };
		Assert.Same(Road, Manager.GetGroundMaterial(Asphalt));
		Assert.Null(Manager.GetGroundMaterial(new PhysicMaterial("Ice")));
	}
}
