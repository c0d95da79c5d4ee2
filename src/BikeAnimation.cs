/*
 * Drives a bike rider's Animator from the bike's state each LateUpdate and pins hands and feet to
 * IK targets in OnAnimatorIK. Collisions reported through OnBikeCrash either crash at once when
 * the bike is tipped far over, or, at bike speed 30 and up, start a short FixedUpdate check that
 * crashes if the rider's speed changes enough from the captured value. DoCrash detaches the rider,
 * turns its child bodies into a ragdoll and points the camera at the pelvis. LateUpdate then
 * counts the rest time down and calls Respawn, which reattaches the rider to the bike's main body
 * at the pose saved in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BikeAnimation : MonoBehaviour
{
	Animator SelfAnimator;
	public bool IKActive;
	public IKPointsClass IKPoints;

	public Transform SelfBike;
	public Transform Player;
	public Transform EventPoint;
	public Transform Pelvis;
	public Rigidbody PelvisRigidbody;
	public AudioSource CrashSound;
	BikeControl BikeScript;
	Vector3 SelfPosition;
	Quaternion SelfRotation;
	float Timer;
	float Steer,Speed;
	float GroundedTime;
	bool Grounded;
	float CrashSpeed;

	public Rigidbody BikeRigidbody{ get; set; }

	void Awake()
	{
		BikeScript = SelfBike.GetComponent<BikeControl>();
		SelfAnimator = Player.GetComponent<Animator>();
		// The local pose recorded here is what Respawn and Cleanup restore, so the rider must
		// start seated on the bike.
		SelfPosition = Player.localPosition;
		SelfRotation = Player.localRotation;
		SetRagdollActive (false);
		BikeRigidbody = SelfBike.GetComponent<Rigidbody>();
	}

	public void OnBikeCrash(Collision CollisionData, bool HigherSensitivity = false){
		// Stored so DoCrash can give the same motion to the bike and pelvis; DoCrash clears them
		// after use.
		CrashVelocity = BikeRigidbody.velocity;
		CrashAngVelocity = BikeRigidbody.angularVelocity;

		// localEulerAngles lie in 0 to 360, so Abs changes nothing; for example z = 180 (upside
		// down) crashes immediately.
		if (Mathf.Abs (BikeScript.transform.localEulerAngles.x) >= 80 && Mathf.Abs (BikeScript.transform.localEulerAngles.x) <= 90 || Mathf.Abs (BikeScript.transform.localEulerAngles.z) >= 90 && Mathf.Abs (BikeScript.transform.localEulerAngles.z) <= 275) {
			DoCrash ();
			return;
		}

		if (BikeScript.Speed >= 30) {
			// Scaling raises the baseline, so smaller changes crash: at Speed 40 with
			// HigherSensitivity, CrashSpeed is 50 and the threshold 12.5, so speed dropping to
			// 37.5 is enough, against 30 without it.
			CrashSpeed = Speed * (HigherSensitivity ? 1.25f : 1);
			FramesSinceCrash = 0;
			IsEvaluatingCrash = true;
		}
	}

	void OnEnable()
	{
		Cleanup();
	}

	public float RestTime = 5f;

	public List<AudioClip> PainSources = new List<AudioClip>();
	public AudioSource PainAudioSource;

	public void PlayPainSound(){
		if (PainAudioSource != null && !PainAudioSource.isPlaying) {
			PainAudioSource.clip = PainSources [Random.Range (0, PainSources.Count)];
			PainAudioSource.Play ();
		}
	}

	public void DoCrash()
	{
		// Crashes are ignored within 3 of a vehicle mode switch and while already crashed.
		if (GameManager.Instance.TimeSinceSwitchedVehicleMode <= 3 || BikeScript.Crashed)
			return;

		PlayPainSound ();

		// Only a rider still parented to the bike plays the crash sound and is detached.
		if (Player.parent != null) {
			CrashSound.GetComponent<AudioSource> ().Play ();
			Player.SetParent (null);
		}

		SetRagdollActive(true);
		SelfAnimator.enabled = false;
		BikeScript.Crashed = true;
		Timer = RestTime;
		StillTimer = 0;

		// A zero value means no motion was captured, so no velocity is carried over and no upward
		// push is added.
		if (CrashVelocity != Vector3.zero) {
			BikeRigidbody.velocity = CrashVelocity;
			BikeRigidbody.angularVelocity = CrashAngVelocity;
			PelvisRigidbody.velocity = CrashVelocity;
			PelvisRigidbody.angularVelocity = CrashAngVelocity;
			BikeRigidbody.AddExplosionForce (1000, BikeRigidbody.position + Vector3.down * 2, 100);

			CrashVelocity = Vector3.zero;
			CrashAngVelocity = Vector3.zero;
		}

		CameraManager.Instance.SetFollowTarget (Pelvis);
	}

	public void Respawn(){
		if (SelfAnimator == null) return;

		// Ends the rest time, so LateUpdate respawns only once
		Timer = 0;

		SelfAnimator.enabled = true;
		SetRagdollActive(false);

		GameManager.Instance.SetVehicleMode (false, Player);

		Player.SetParent (BikeScript.BikeSettings.MainBody.transform);
		Player.localPosition = SelfPosition;
		Player.localRotation = SelfRotation;
	}

	/// <summary>
	/// Restores the riding state and the saved local pose. OnEnable calls it, and it returns early
	/// while no Animator has been found.
	/// </summary>
	public void Cleanup(){
		if (SelfAnimator == null) return;
		SelfAnimator.enabled = true;
		SetRagdollActive(false);

		if (Player.transform.parent != BikeScript.BikeSettings.MainBody.transform) {
			Player.SetParent (BikeScript.BikeSettings.MainBody.transform);
		}
		Player.localPosition = SelfPosition;
		Player.localRotation = SelfRotation;
	}

	float StillTimer;

	int FramesSinceCrash;
	bool IsEvaluatingCrash;

	void FixedUpdate(){
		if (IsEvaluatingCrash) {
			if (FramesSinceCrash <= 2) {
				// The threshold is CrashSpeed / 4 but never below 10, e.g. CrashSpeed 80 gives 20.
				// Both branches crash on the same test; after FramesSinceCrash passes 2, a failed
				// test ends the evaluation, so at most four fixed steps are checked.
				if (Mathf.Abs (CrashSpeed - Speed) >= Mathf.Clamp (10 * (CrashSpeed / 40), 10, float.MaxValue)) {
					DoCrash ();
					IsEvaluatingCrash = false;
					FramesSinceCrash = 0;
				}
			} else {
				if (Mathf.Abs (CrashSpeed - Speed) >= Mathf.Clamp (10 * (CrashSpeed / 40), 10, float.MaxValue)) {
					DoCrash ();
					IsEvaluatingCrash = false;
					FramesSinceCrash = 0;
				} else {
					IsEvaluatingCrash = false;
					FramesSinceCrash = 0;
				}
			}
			FramesSinceCrash++;
		}
	}

	void LateUpdate()
	{
		if (VehicleManager.Instance.GetActiveVehicleSaveData ().IsDestroyed == true) return;

		if (Timer > 0 && BikeScript.Crashed)
		{
			Timer -= Time.deltaTime;

			// Rest ends after RestTime seconds or once the pelvis has moved at 2 or less for a
			// full second.
			if (PelvisRigidbody.velocity.magnitude <= 2) {
				StillTimer += Time.deltaTime;
			} else {
				StillTimer = 0;
			}

			if (Timer <= 0 || StillTimer >= 1) {
				Respawn ();
			}
		}

		// The Animator is off while ragdolled, so parameters freeze until Respawn.
		if (!SelfAnimator.enabled) return;
		
		// Steering follows the bike only above 50 while grounded; otherwise it eases to 0 at 10
		// per second.
		if (BikeScript.Speed > 50 && Grounded)
		{
			Steer = BikeScript.Steer;
		}
		else
		{
			Steer = Mathf.MoveTowards(Steer, 0, Time.deltaTime * 10);
		}

		if (BikeScript.Grounded)
		{
			Grounded = true;
			GroundedTime = 2;
		}
		else
		{
			// GroundedTime falls from 2 at 10 per second, so Grounded stays true about 0.2 s after
			// leaving the ground.
			GroundedTime = Mathf.MoveTowards(GroundedTime, 0, Time.deltaTime * 10);

			if (GroundedTime == 0)
			{
				Grounded = false;
			}
		}

		// Speed is negative only when the gear is 0 or below and the bike is going backwards.
		if(BikeScript.CurrentGear > 0 || !BikeScript.Backwards)
		Speed = BikeScript.Speed;
		else
		Speed = -BikeScript.Speed;

		SelfAnimator.SetFloat("speed", Speed);
		SelfAnimator.SetFloat("right", Steer);
		SelfAnimator.SetBool("grounded", Grounded);
		SelfAnimator.SetFloat("wheelie", InputManager.Instance.GetWheelie());
	}

	public Vector3 CrashVelocity { get; set; }
	public Vector3 CrashAngVelocity { get; set; }

	void SetRagdollActive(bool Active)
	{
		Rigidbody[] Rigidbodies = Player.GetComponentsInChildren<Rigidbody>();

		foreach(Rigidbody RigidBody in Rigidbodies)
		{
			// Limits how fast overlapping ragdoll parts are pushed apart when they become active.
			RigidBody.maxDepenetrationVelocity = 1;
			RigidBody.isKinematic = !Active;
		}

		Collider[] Colliders = Player.GetComponentsInChildren<Collider>();

		foreach(Collider Collider in Colliders)
		{
			Collider.enabled = Active;
		}
	}

	void OnAnimatorIK()
	{
		if (SelfAnimator == null) return;

		if (!SelfAnimator.enabled) return;

		if (IKActive)
		{
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1);
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1);
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1);
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1);

			SelfAnimator.SetIKPosition(AvatarIKGoal.LeftHand, IKPoints.LeftHand.position);
			SelfAnimator.SetIKRotation(AvatarIKGoal.LeftHand, IKPoints.LeftHand.rotation);

			// The left hand is always pinned. The right hand, right foot and left foot are pinned
			// only when not reversing and their targets are set, and the left foot only above bike
			// speed 30.
			if (Speed > -1)
			{
				if (IKPoints.RightHand != null)
				{
					SelfAnimator.SetIKPosition(AvatarIKGoal.RightHand, IKPoints.RightHand.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.RightHand, IKPoints.RightHand.rotation);
				}
				if (IKPoints.RightFoot != null)
				{
					SelfAnimator.SetIKPosition(AvatarIKGoal.RightFoot, IKPoints.RightFoot.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.RightFoot, IKPoints.RightFoot.rotation);
				}
				if (IKPoints.LeftFoot != null && BikeScript.Speed > 30)
				{
					SelfAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, IKPoints.LeftFoot.position);
					SelfAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, IKPoints.LeftFoot.rotation);
				}
			}
		}
		else
		{
			SelfAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
			SelfAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
		}
	}

	[System.Serializable]
	public class IKPointsClass
	{
		public Transform RightHand;
		public Transform LeftHand;
		public Transform RightFoot;
		public Transform LeftFoot;
	}
}
