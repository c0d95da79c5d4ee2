/*
 * Drives the police-job and enemy code through a test scene. Helpers build enemies and AI cars
 * under holder objects, and jobs are started on those holders with StartMission. Each test then
 * advances frames or time with Engine.Frame and Run before asserting on health, cash, job
 * counters, animator clips, tracer ends and messages. Objects meant for a job stay under an
 * inactive holder until the job activates them. Standalone objects get a holder of their own,
 * which is activated once they are set up. State is shared through the manager singletons and the
 * static Tracer.Last.
 */
using UnityEngine;
using Xunit;
using Mission = PoliceMissionManager.MissionTypes;

// Jobs 15 (AI car) and 16 (enemies)
public class EnemyTests : SceneTest
{
	// Index 0 is never started by a layer request (AnimationIdPlaying starts at 0)
	static readonly string[] Clips = { "idle", "walk_03", "run_03", "crouch_walk_02", "change_weapon", "reload_rifle", "sit_down", "death_01", "death_02", "death_03", "firing_01_standing", "firing_02_standing", "firing_03_standing" };
	PoliceMissionManager Jobs { get { return PoliceMissionManager.Instance; } }
	int Cash { get { return PlayerManager.Instance.GetPlayerCash(); } }
	UILabel Message { get { return IngameMessageManager.Instance.MessageLabel; } }

	static Vector3 Z(float Z) { return new Vector3(0f, 0f, Z); }

	// Keeps the last tracer shot (each shot's copy of the prefab wakes with it)
	class Tracer : MonoBehaviour
	{
		/// <summary>
		/// Static, so it lives across tests. Each shot's tracer overwrites it, so read it straight
		/// after the FireWeapon call that made it.
		/// </summary>
		public static LineRenderer Last;
		void Awake() { Last = GetComponent<LineRenderer>(); }
	}

	public EnemyTests()
	{
		// Runs for every test, because xUnit builds a new instance per test. The component goes on
		// the prefab itself, so every copy spawned from it carries Tracer.
		EnemyCharacterManager.Instance.TracerPrefab.AddComponent<Tracer>();
	}

	// A job's holder, inactive until StartMission activates it
	GameObject NewJob()
	{
		GameObject Holder = GameScene.Child("Job", Scene.Root.transform);
		Holder.SetActive(false);
		return Holder;
	}

	// An object under an inactive holder (the job's, or its own that is activated once the object
	// is set up): Awake runs when the holder is activated, after the fields are set
	GameObject Asleep(string Name, Vector3 Position, GameObject Job)
	{
		// With no job given, each object gets its own holder, and the caller activates that holder
		// after setup.
		GameObject Go = GameScene.Child(Name, (Job ?? NewJob()).transform);
		Go.transform.position = Position;
		return Go;
	}

	// The muzzle flash is 1 m up, 0.5 m ahead
	EnemyCharacterHandler Enemy(Vector3 Position, GameObject Job = null)
	{
		GameObject Go = Asleep("Enemy", Position, Job);
		Go.AddComponent<Rigidbody>();
		// Every clip lasts 0.5 s, so a later Run(0.6f) outlasts a weapon-change or reload clip.
		Go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = System.Array.ConvertAll(Clips, Name => new AnimationClip { name = Name, length = 0.5f }) };
		EnemyCharacterHandler E = Go.AddComponent<EnemyCharacterHandler>();
		E.EnemyLayer = "Enemy";
		E.EnemyRagdollLayer = "EnemyRagdoll";
		E.RagdollRigidbodies = new Rigidbody[] { GameScene.Add<Rigidbody>("Bip01_Pelvis", Go.transform) };
		E.NormalMuzzleFlash = GameScene.Add<MeshRenderer>("MuzzleFlash", Go.transform).gameObject.AddComponent<MuzzleFlash>();
		// With the enemy at y -1, the flash sits at y 0, level with the player in the shooting
		// test. Tracers therefore run straight along z.
		E.NormalMuzzleFlash.transform.localPosition = new Vector3(0f, 1f, 0.5f);
		E.MiniMuzzleFlash = GameScene.Add<MeshRenderer>("MiniMuzzleFlash", Go.transform).gameObject.AddComponent<MuzzleFlash>();
		E.PartList.Weapon.Add(GameScene.Child("Pistol", Go.transform));
		E.PartList.Weapon.Add(GameScene.Child("Rifle", Go.transform));
		E.Data.Tier = 1;
		// The parent is the holder from Asleep. A standalone enemy wakes now, while a job's enemy
		// waits for StartMission.
		Go.transform.parent.gameObject.SetActive(Job == null);
		return E;
	}

	AICarAnimation AICar(Vector3 Position, GameObject Job = null)
	{
		GameObject Go = Asleep("AICar", Position, Job);
		// The car is 4 m long, so its front face is 2 m ahead of its centre. A car centred at -18
		// therefore stops a shot at -16.
		Go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
		Go.AddComponent<AINavAgent>().Smoke = GameScene.Child("Smoke", Go.transform);
		// Smoke starts hidden, and the wreck test expects it only once three quarters of the
		// health is gone.
		Go.GetComponent<AINavAgent>().Smoke.SetActive(false);
		AICarAnimation Car = Go.AddComponent<AICarAnimation>();
		Car.SelfVehicle = Go.transform;
		Go.transform.parent.gameObject.SetActive(Job == null);
		return Car;
	}

	[Fact]
	public void WreckedChaseCarSmokesThenFailsTheJob()
	{
		Jobs.TotalJobsCompleted = 4;
		Jobs.TotalJobsFailed = 1;
		GameObject Job = NewJob();
		AICarAnimation Chase = AICar(Z(30f), Job);
		Jobs.StartMission(Mission.CarChase_Car, 0, Job);
		AINavAgent Car = Chase.AgentScript;
		// The asserts treat damage as cumulative. 918 leaves no smoke, 0.75 more reaches 918.75
		// (three quarters of 1225) and starts it, and 306.25 more reaches 1225 and wrecks the car.
		Car.OnWeaponAttack(918f);
		Engine.Frame();
		Assert.False(Car.Smoke.activeSelf);
		Car.OnWeaponAttack(0.75f); // 75 % of 1000 + 50 * 3² / 2
		Engine.Frame();
		Assert.True(Car.Smoke.activeSelf && !Car.Crashed);
		Car.OnWeaponAttack(306.25f);
		Engine.Frame();
		Assert.True(Car.Crashed);
		// The crash frame does not yet count the failure; the next frame does.
		Assert.Equal(1, Jobs.TotalJobsFailed);
		Engine.Frame();
		Assert.Equal(2, Jobs.TotalJobsFailed);
		Assert.False(Jobs.IsInMission);
		Assert.Equal("[b]Job failed![/b] The suspect's vehicle was wrecked!", Message.text);
	}

	[Fact]
	public void AICarHealthGrowsWithNetJobsLessForEscorts()
	{
		Jobs.TotalJobsCompleted = 4;
		Jobs.TotalJobsFailed = 1;
		// Net jobs 4 - 1 = 3, giving 1000 + 50 * 3² / 2 = 1225 for a car outside any job.
		Assert.Equal(1225f, AICar(Z(30f)).VehicleHealth);
		GameObject Job = NewJob();
		AICarAnimation Escort = AICar(Z(30f), Job);
		Jobs.StartMission(Mission.Escort_Car, 0, Job);
		// An escort gets half the bonus: 1000 + 225 / 2 = 1112.5.
		Assert.Equal(1112.5f, Escort.VehicleHealth);
		Jobs.TotalJobsFailed = 7; // no bonus below zero
		Job = NewJob();
		AICarAnimation Chase = AICar(Z(30f), Job);
		Jobs.StartMission(Mission.CarChase_Car, 1, Job);
		// Net jobs 4 - 7 = -3 leaves the base 1000.
		Assert.Equal(1000f, Chase.VehicleHealth);
		// The chase car is registered under the index passed to StartMission.
		Assert.Same(Chase, Jobs.EscortMissionData[1].CarAnimation);
	}

	[Fact]
	public void OutfitWeaponChangeReloadAndCover()
	{
		EnemyCharacterHandler E = Enemy(Z(50f));
		GameObject BodyA = GameScene.Child("BodyA", E.transform), BodyB = GameScene.Child("BodyB", E.transform);
		E.PartList.Body.AddRange(new GameObject[] { BodyA, BodyB });
		E.SetWeapon(E.PartList.Weapon[0]);
		E.SetBody(BodyB);
		Assert.True(BodyA != null && E.PartList.Weapon[1] != null);
		// Unity destroys objects at the end of the frame, and a destroyed object then compares
		// equal to null.
		Engine.Frame(); // the other parts go at the end of the frame
		Assert.True(BodyA == null && E.PartList.Weapon[1] == null && BodyB != null);
		Assert.True(E.Data.IsUsingPistol);
		// A pistol uses the mini flash.
		Assert.Same(E.MiniMuzzleFlash, E.Data.WeaponMuzzleFlash);
		Assert.False(E.PartList.Weapon[0].activeSelf);
		// The weapon shows when the change clip ends
		E.ChangeWeapon();
		Run(0.6f);
		Assert.True(E.PartList.Weapon[0].activeSelf);
		Assert.False(E.Data.IsSwitchingWeapon);
		E.Data.AmmoRemaining = 2;
		E.ReloadWeapon();
		Assert.True(E.Data.IsReloading && E.Data.IsHiding);
		// Ammo is refilled as soon as the reload starts, and the enemy takes cover for the reload.
		Assert.Equal(10, E.Data.AmmoRemaining);
		Run(0.6f);
		Assert.False(E.Data.IsReloading);
		Assert.Equal(EnemyCharacterHandler.AIStates.Idle, E.CurrentUpperState);
		E.Data.IsCrouched = true;
		E.LeaveCover();
		Assert.False(E.Data.IsHiding || E.Data.IsCrouched);
	}

	[Fact]
	public void ClipsFollowVelocityWalkRunAndCrouchRun()
	{
		EnemyCharacterHandler E = Enemy(Z(50f));
		Animator A = E.GetComponent<Animator>();
		Engine.Frame();
		E.GetComponent<Rigidbody>().velocity = Z(2f);
		Run(0.2f);
		Assert.True(A.GetCurrentAnimatorStateInfo(0).IsName("walk_03"));
		Assert.Equal(1.6f, A.GetFloat("PlaybackSpeed_Layer0"));
		E.GetComponent<Rigidbody>().velocity = Z(4f);
		Run(0.2f);
		// At 4 m/s both layers switch to the run clip. Crouching while moving later swaps both
		// layers to crouch_walk_02.
		Assert.True(A.GetCurrentAnimatorStateInfo(0).IsName("run_03") && A.GetCurrentAnimatorStateInfo(1).IsName("run_03"));
		Assert.Equal(0.5f, A.GetFloat("PlaybackSpeed_Layer1"));
		E.Data.IsCrouched = true;
		Run(0.2f);
		Assert.True(A.GetCurrentAnimatorStateInfo(0).IsName("crouch_walk_02") && A.GetCurrentAnimatorStateInfo(1).IsName("crouch_walk_02"));
	}

	[Fact]
	public void HitsHeadShotsArrestAndKillRewardAndEndTheJob()
	{
		GameObject Job = NewJob();
		EnemyCharacterHandler A = Enemy(Z(50f), Job), B = Enemy(Z(52f), Job);
		// EnemiesRemaining counts the job's suspects.
		Jobs.StartMission(Mission.None, 0, Job);
		Engine.Frame();
		int Before = Cash;
		UIWidget.AnchorPoint HPBar = EnemyCharacterManager.Instance.EnemyHPBar.rightAnchor;
		Assert.False(A.HitEnemy(0)); // no arrest above 3 health
		Assert.False(A.HitEnemy(2, GameScene.Child("Bip01_Head", A.transform)));
		// A damage-2 hit on Bip01_Head drops the bar by 0.4, while the later damage-3 body hit
		// drops it by only 0.3.
		Assert.Equal(0.6f, HPBar.relative);
		Assert.False(A.HitEnemy(3));
		Assert.Equal(0.3f, HPBar.relative);
		// At 3 health even a 0-damage hit arrests. The enemy sits down and the arrest pays 125.
		Assert.True(A.HitEnemy(0));
		Assert.True(A.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("sit_down"));
		Assert.Equal(Before + 125, Cash);
		Assert.Equal(1, Jobs.EnemiesRemaining);
		// The kill pays 15. As the last suspect falls, the job ends and counts as completed.
		Assert.True(B.HitEnemy(10));
		Assert.Equal(Before + 140, Cash);
		Assert.False(Jobs.IsInMission);
		Assert.Equal(1, Jobs.TotalJobsCompleted);
		// A hostage, not counted as a suspect, shot in the next job fails it
		Job = NewJob();
		EnemyCharacterHandler Hostage = Enemy(Z(54f), Job);
		Enemy(Z(56f), Job);
		Hostage.Data.IsHostage = true;
		Jobs.StartMission(Mission.None, 1, Job);
		// Two enemies, but the hostage is not counted.
		Assert.Equal(1, Jobs.EnemiesRemaining);
		Hostage.HitEnemy(10);
		Assert.True(Hostage.Data.IsRagdolled);
		Assert.Equal(1, Jobs.TotalJobsFailed);
		// A hostage kill pays nothing and fails the job at once.
		Assert.Equal(Before + 140, Cash);
		Assert.Equal("[b]Job failed![/b] A hostage was killed!", Message.text);
	}

	[Fact]
	public void JobTotalsReadBackAfterRestart()
	{
		GameObject Job = NewJob();
		EnemyCharacterHandler Suspect = Enemy(Z(50f), Job);
		Jobs.StartMission(Mission.None, 0, Job);
		Engine.Frame();
		Suspect.HitEnemy(10);
		Jobs.StartMission(Mission.None, 1, NewJob());
		Jobs.MissionFailed(PoliceMissionManager.FailReason.VehicleDestroyed, false);
		// Both totals must survive the restart: one completed by the kill, one failed by
		// MissionFailed.
		Restart();
		Assert.Equal(1, Jobs.TotalJobsCompleted);
		Assert.Equal(1, Jobs.TotalJobsFailed);
	}

	[Fact]
	public void ShotsOnFootSureWithin5mMissBeyondRangeAndFreeProps()
	{
		EnemyCharacterHandler E = Enemy(new Vector3(0f, -1f, 97f));
		E.SetWeapon(E.PartList.Weapon[1]);
		Scene.PlayerOnFoot.transform.position = Z(100f);
		Engine.Frame();
		E.FireWeapon();
		Assert.True(E.NormalMuzzleFlash.GetComponent<Renderer>().enabled);
		// The start is y -1 + 1 = 0 and z 97 + 0.5 = 97.5. The end at 99.5 is 0.5 m before the
		// player's position.
		Assert.Equal(Z(97.5f), Tracer.Last.GetPosition(0));
		Assert.Equal(Z(99.5f), Tracer.Last.GetPosition(1));
		// From 3 m away the shot is inside the 5 m sure range, so it always hits.
		Assert.InRange(FuelManager.Instance.RemainingHealth, 96f, 98f); // 1..3 + tier 1
		Run(0.2f);
		// The flash is switched off again within 0.2 s.
		Assert.False(E.NormalMuzzleFlash.GetComponent<Renderer>().enabled);
		// 80 m, beyond 5 + 70 m: a miss lands 0.5..1 m around the point behind the hit
		E.transform.position = new Vector3(0f, -1f, 20f);
		float Health = FuelManager.Instance.RemainingHealth;
		E.FireWeapon();
		// From z 20 to the player at z 100 is 80 m.
		Assert.InRange(Vector3.Distance(Z(100f), Tracer.Last.GetPosition(1)), 0.5f, 1f);
		// A frozen prop in the way takes the shot and comes loose
		E.transform.position = new Vector3(0f, -1f, 97f);
		GameObject Prop = GameScene.Child("Crate", Scene.Root.transform);
		Prop.transform.position = Z(98.5f);
		Prop.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 0.2f);
		Prop.AddComponent<Rigidbody>().isKinematic = true;
		Prop.AddComponent<UnfreezeOnCollision>();
		E.FireWeapon();
		// The crate is 0.2 m deep and centred at 98.5, so its near face is at 98.4. The tracer
		// ends there, and the player keeps their health.
		Assert.Equal(Z(98.4f), Tracer.Last.GetPosition(1));
		Assert.False(Prop.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(Health, FuelManager.Instance.RemainingHealth);
	}

	[Fact]
	public void ShotsHitEscortedCarThenPlayerCarWithBulletHole()
	{
		Drive(CarId);
		GameObject Job = NewJob();
		EnemyCharacterHandler E = Enemy(new Vector3(0f, -1f, -15f), Job);
		E.SetWeapon(E.PartList.Weapon[1]);
		AICarAnimation Escort = AICar(Z(-18f), Job);
		Jobs.StartMission(Mission.Escort_Car, 0, Job);
		Engine.Frame();
		E.FireWeapon();
		// The escort car, with its front face at -16, stands between the enemy and the player.
		Assert.Equal(1f, Escort.AgentScript.DamageAmount); // 0.5 + 0.5 for tier 1
		Assert.Equal(Z(-16f), Tracer.Last.GetPosition(1));
		// Once angry they shoot the player's car: sure at 15 m (1.5 x the chance for vehicles)
		Jobs.IsEscortEnemiesAngryAtPlayer = true;
		E.FireWeapon();
		Assert.Equal(Z(-2f), Tracer.Last.GetPosition(1));
		Transform Car = Scene.Car.Container.transform, Hole = Car.GetChild(Car.childCount - 1);
		Assert.Equal("BulletHole", Hole.name);
		// The hole sits 0.05 m past the hit point along the shot and is added as the car
		// container's last child.
		Assert.Equal(Z(-2.05f), Hole.position);
		// Before the turn, this hit lands on the exhaust, costing 0.05 / 3 of its condition.
		Assert.Equal(1f - 0.05f / 3f, Vehicles.GetActiveVehicleSaveData().CarDamage.Exhaust, 5);
		// Turned to face the enemy, the same hit lands on the car's front
		Car.rotation = Quaternion.Euler(0f, 180f, 0f);
		E.FireWeapon();
		Assert.Equal(1f - 0.05f / 3f, Vehicles.GetActiveVehicleSaveData().CarDamage.FrontBumper, 5);
	}

	[Fact]
	public void CarHitRagdollsEnemyWithTipOnceAndBodiesGoByTier()
	{
		Drive(CarId);
		EnemyCharacterHandler A = Enemy(Z(10f)), B = Enemy(new Vector3(3f, 0f, 10f));
		Rigidbody CarBody = Scene.Car.SelfRigidbody;
		CarBody.velocity = Z(10f);
		Engine.Frame();
		int Before = Cash;
		GameManager.Instance.ActiveGraphicsTier = GraphicsTier.Tier2;
		CarBody.velocity = Vector3.zero; // the hit stops the car
		Collide(A.gameObject, A.transform.position, Scene.Car.Container);
		Assert.True(A.Data.IsRagdolled);
		Assert.False(A.GetComponent<Animator>().enabled || A.GetComponent<Rigidbody>().isKinematic);
		// The car gets back the 10 m/s it had before the hit.
		Assert.Equal(Z(10f), CarBody.velocity);
		// Running the enemy over pays 15.
		Assert.Equal(Before + 15, Cash);
		Assert.StartsWith("Tip: Hitting suspects", Message.text);
		CarBody.velocity = Vector3.zero;
		// On tier 2, ragdolled bodies stay for 20 s: still there at 19.9 s, gone by 20.1 s.
		Run(19.9f);
		Assert.True(A.gameObject.activeSelf);
		Run(0.2f);
		Assert.False(A.gameObject.activeSelf);
		// Tier 1 removes bodies after 5 s; the tip is not shown again
		GameManager.Instance.ActiveGraphicsTier = GraphicsTier.Tier1;
		Message.text = "";
		Collide(B.gameObject, B.transform.position, Scene.Car.Container);
		Assert.True(B.Data.IsRagdolled);
		Assert.Equal("", Message.text);
		Run(4.9f);
		Assert.True(B.gameObject.activeSelf);
		Run(0.2f);
		Assert.False(B.gameObject.activeSelf);
	}
}
