/*
 * Drives one enemy or hostage character during a police mission: it dresses the character from
 * part lists, moves its rigidbody, plays clips on two Animator layers, fires at the player or an
 * escorted vehicle, and takes damage until it dies or becomes a ragdoll. Update advances timers
 * and picks lower-body walk or run clips from the rigidbody's local velocity. The public movement,
 * firing, reload and weapon-change methods change the shared Data record and request clips.
 * SetAnimation routes every clip request through per-layer bookkeeping arrays, and coroutines
 * watch each clip until it ends, after which OnAnimationComplete dispatches to handlers that reset
 * the upper-body state. Start has to cache the animator's clips before any clip is requested,
 * because positions in that cache serve as animation IDs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyCharacterHandler : MonoBehaviour
{
	/// <summary>
	/// Root rigidbody; Update reads its velocity to choose movement clips, and the move methods
	/// drive it with MovePosition and MoveRotation.
	/// </summary>
	private Rigidbody SelfRigidbody;

	private Animator SelfAnimation;

	/// <summary>
	/// Leg-layer state, set by Update to Walking or Running whenever the character is moving.
	/// </summary>
	public EnemyCharacterHandler.AIStates CurrentLowerState;

	/// <summary>
	/// Arm-layer state, set by the fire, reload and weapon-change paths and returned to Idle by
	/// their completion handlers.
	/// </summary>
	public EnemyCharacterHandler.AIStates CurrentUpperState;

	public MuzzleFlash NormalMuzzleFlash;

	public MuzzleFlash MiniMuzzleFlash;

	public EnemyHandlerParts PartList = new EnemyHandlerParts();

	public EnemyData Data = new EnemyData();

	public List<GameObject> FilledHPBars = new List<GameObject>();

	public List<GameObject> EmptyHPBars = new List<GameObject>();

	/// <summary>
	/// The kept weapon copy found in PartList.Weapon; it stays hidden until the change_weapon clip
	/// finishes.
	/// </summary>
	private GameObject ActiveWeapon;

	/// <summary>
	/// Clips taken from the animator controller in Start; a clip's index in this array is its
	/// animation ID.
	/// </summary>
	public AnimationClip[] CachedAnimatorClips;

	private float SpawnYPos;

	public TextMesh DebugTierText;

	private float TimeSinceWalkieTalkie;

	private float TimeSinceDeath;

	/// <summary>
	/// Consecutive misses; each one widens the hit-chance falloff range by 2 units, and a hit
	/// resets it to 0.
	/// </summary>
	private int MissedShotsCombo;

	private float TimeSinceLastStep;

	public Rigidbody[] RagdollRigidbodies;

	public string EnemyRagdollLayer;

	public string EnemyLayer;

	/// <summary>
	/// Makes a hostage shout for help only once, on its first update after spawning.
	/// </summary>
	private bool HasShoutedForHelp;

	public EnemyCharacterHandler.Gender CharacterGender;

	/// <summary>
	/// Per-layer flags indexed by the BodySection value, so entries 0 and 1 stand for the Lower and
	/// Upper animator layers.
	/// </summary>
	public bool[] IsAnimationPlaying = new bool[]
	{
		false,
		false
	};

	/// <summary>
	/// Animation ID now on each layer, or -1 when the layer is free; SetAnimation compares against
	/// it to avoid restarting the same clip.
	/// </summary>
	public int[] AnimationIdPlaying = new int[2];

	/// <summary>
	/// Tag of the clip on each layer; a later request with the same non-empty tag only changes
	/// playback speed instead of switching clips.
	/// </summary>
	public string[] AnimationTagPlaying = new string[2];

	/// <summary>
	/// True while WaitForCrossFade is blending a layer; SetAnimation ignores new requests on that
	/// layer until the blend ends or an override clears the flag.
	/// </summary>
	public bool[] IsLayerCrossFading = new bool[]
	{
		false,
		false,
		false
	};

	/// <summary>
	/// Switches between animated and physics-driven modes. Ragdoll mode gives the root body gravity
	/// and makes it non-kinematic, disables the Animator so it stops posing the bones, and makes
	/// every limb body non-kinematic. It also moves the object to the ragdoll layer. Leaving
	/// ragdoll mode reverses each of these steps.
	/// </summary>
	public void SetRagdollMode(bool WantRagdoll)
	{
		this.Data.IsRagdolled = WantRagdoll;
		if (this.SelfRigidbody != null)
		{
			this.SelfRigidbody.useGravity = WantRagdoll;
			this.SelfRigidbody.isKinematic = !WantRagdoll;
		}
		if (this.SelfAnimation != null)
		{
			this.SelfAnimation.enabled = !WantRagdoll;
		}
		foreach (Rigidbody rigidbody in this.RagdollRigidbodies)
		{
			rigidbody.isKinematic = !WantRagdoll;
		}
		// The layer names come from the inspector strings, so the two physics layers can be set up
		// differently for live and ragdolled enemies.
		NGUITools.SetLayer(base.gameObject, (!WantRagdoll) ? LayerMask.NameToLayer(this.EnemyLayer) : LayerMask.NameToLayer(this.EnemyRagdollLayer));
	}

	/// <summary>
	/// Starts each character animated, with kinematic limbs and movement allowed, before any other
	/// component moves it.
	/// </summary>
	private void Awake()
	{
		this.SelfRigidbody = base.GetComponent<Rigidbody>();
		this.SelfAnimation = base.GetComponent<Animator>();
		this.SetRagdollMode(false);
		this.Data.CanMove = true;
	}

	private void Start()
	{
		// Vehicle enemies skip the clip cache, so their SetAnimation calls return before any ID
		// lookup.
		if (this.SelfAnimation != null && !this.Data.IsVehicle)
		{
			this.CachedAnimatorClips = this.SelfAnimation.runtimeAnimatorController.animationClips;
		}
	}

	/// <summary>
	/// Destroys every part whose name differs from OtherPart's, leaving only the copy with the same
	/// name; a null OtherPart destroys the whole list.
	/// </summary>
	public void DestroyOthers(List<GameObject> Parts, GameObject OtherPart)
	{
		for (int i = 0; i < Parts.Count; i++)
		{
			if (OtherPart == null || Parts[i].name != OtherPart.name)
			{
				UnityEngine.Object.Destroy(Parts[i]);
			}
		}
	}

	/// <summary>
	/// Finds the list entry whose name matches OtherPart, so callers get the character's own
	/// instance rather than the template passed in; returns null when no name matches.
	/// </summary>
	public GameObject GetLocalPart(List<GameObject> Parts, GameObject OtherPart)
	{
		for (int i = 0; i < Parts.Count; i++)
		{
			if (Parts[i].name == OtherPart.name)
			{
				return Parts[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Keeps only the weapon named like InPart. The name "Pistol" selects the small muzzle flash,
	/// and any other weapon uses the normal one. The kept copy is hidden here and shown later by
	/// the change_weapon clip. InMat is not used.
	/// </summary>
	public void SetWeapon(GameObject InPart, Material InMat = null)
	{
		this.Data.IsUsingPistol = (InPart.name == "Pistol");
		this.DestroyOthers(this.PartList.Weapon, InPart);
		this.Data.WeaponMuzzleFlash = ((!this.Data.IsUsingPistol) ? this.NormalMuzzleFlash : this.MiniMuzzleFlash);
		this.ActiveWeapon = this.GetLocalPart(this.PartList.Weapon, InPart);
		this.ActiveWeapon.SetActive(false);
	}

	/// <summary>
	/// Each Set method below keeps one part from its list by name and, when both are given, puts
	/// InMat on the renderer of the InPart object passed in.
	/// </summary>
	public void SetAmmo(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Ammo, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	public void SetBody(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Body, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	public void SetHand(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Hand, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	public void SetHead(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Head, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	public void SetPant(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Pants, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	public void SetShoe(GameObject InPart, Material InMat = null)
	{
		this.DestroyOthers(this.PartList.Shoes, InPart);
		if (InPart != null && InMat != null)
		{
			Renderer PartRenderer = InPart.GetComponent<Renderer>();
			if (PartRenderer != null)
			{
				PartRenderer.material = InMat;
			}
		}
	}

	/// <summary>
	/// Writes the current pose back through SetPosition; LeaveCover calls this after clearing the
	/// hiding flags.
	/// </summary>
	public void UpdatePosition()
	{
		this.SetPosition(base.transform.position, base.transform.rotation);
	}

	public void SetSpawnPositions(Vector3 Position, Quaternion Rotation)
	{
		base.transform.position = Position;
		base.transform.rotation = Rotation;
	}

	public void SetPosition(Vector3 Position, Quaternion Rotation)
	{
		base.transform.position = Position;
		base.transform.rotation = Rotation;
	}

	/// <summary>
	/// Walks toward a target at Speed units per second. Crouching halves that speed, and it also
	/// scales down within 1 unit of the target: at 0.5 units away, crouched at Speed 3, a step is
	/// deltaTime × 3 × 0.5 × 0.5. The body is then turned to face its current target on the
	/// horizontal plane only.
	/// </summary>
	public void MoveTowardPosition(Vector3 TargetPosition, float Speed = 3f)
	{
		if (!this.Data.CanMove)
		{
			return;
		}
		float DistanceFactor = Mathf.Clamp01(Vector3.Distance(TargetPosition, base.transform.position) / 1f);
		// Snaps height to the target first so MovePosition only covers horizontal distance.
		this.SelfRigidbody.transform.position = new Vector3(base.transform.position.x, TargetPosition.y, base.transform.position.z);
		this.SelfRigidbody.MovePosition(Vector3.MoveTowards(base.transform.position, TargetPosition, Time.deltaTime * Speed * ((!this.Data.IsCrouched) ? 1f : 0.5f) * DistanceFactor));
		Vector3 LookDirection = Vector3.zero;
		// During a calm escort mission the enemy faces the escorted vehicle. Otherwise it faces
		// the player on foot, or the player's vehicle in vehicle mode.
		if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car && !PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer)
		{
			LookDirection = (PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position - base.transform.position);
		}
		else
		{
			LookDirection = ((!GameManager.Instance.IsInVehicleMode) ? (PlayerHandler.Instance.GetPosition() - base.transform.position) : (VehicleManager.Instance.GetActiveVehicle().Container.transform.position - base.transform.position));
		}
		Vector3 eulerAngles = Quaternion.LookRotation(LookDirection).eulerAngles;
		// Pitch and roll are zeroed so the character stays upright even when the target is above
		// or below it.
		eulerAngles.x = 0f;
		eulerAngles.z = 0f;
		this.SelfRigidbody.MoveRotation(Quaternion.Euler(eulerAngles));
	}

	/// <summary>
	/// With UseLerp the body covers 10 × deltaTime of the remaining gap each frame, after its
	/// height is snapped to the target; without it the body moves straight to the position.
	/// </summary>
	public void MoveRigidbody(Vector3 Position, Quaternion Rotation, bool UseLerp = true)
	{
		if (!this.Data.CanMove)
		{
			return;
		}
		if (UseLerp)
		{
			this.SelfRigidbody.transform.position = new Vector3(base.transform.position.x, Position.y, base.transform.position.z);
			this.SelfRigidbody.MovePosition(Vector3.Lerp(base.transform.position, Position, Time.deltaTime * 10f));
		}
		else
		{
			this.SelfRigidbody.MovePosition(Position);
		}
		this.SelfRigidbody.MoveRotation(Rotation);
	}

	/// <summary>
	/// Applies one hit and returns true only when this hit takes the enemy out, by arrest or death.
	/// Dead enemies return false at once. Any hit, even a failed arrest, makes escort enemies
	/// hostile to the player.
	/// </summary>
	public bool HitEnemy(int Damage = 1, GameObject PartHit = null)
	{
		if (!this.Data.IsAlive)
		{
			return false;
		}
		PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer = true;
		// Zero damage is an arrest attempt: it succeeds only at 3 health or less, awarding 100
		// cash and playing sit_down, which SetAnimation still allows after IsAlive turns false.
		if (Damage == 0)
		{
			if (this.Data.RemainingHealth <= 3)
			{
				this.Data.IsAlive = false;
				this.SetAnimation("sit_down", 1f, EnemyCharacterHandler.BodySection.AllOverride, string.Empty);
				PlayerManager.Instance.AdjustPlayerCash(100);
				PoliceMissionManager.Instance.OnEnemyKilled();
				IngameMessageManager.Instance.ShowMessage("Suspect arrested without lethal force! (100 bonus money rewarded!)", 1f, 0.5f, true);
				return true;
			}
			IngameMessageManager.Instance.ShowMessage("Suspect avoided the arrest! Weaken them first!", 2f, 0.5f, true);
			return false;
		}
		else
		{
			// Head hits count double and pay 25 cash: 2 damage on a head hit takes 4 health.
			if (PartHit != null && PartHit.name == "Bip01_Head")
			{
				this.Data.RemainingHealth -= Damage * 2;
				PlayerManager.Instance.AdjustPlayerCash(25);
			}
			else
			{
				this.Data.RemainingHealth -= Damage;
			}
			// Health fraction for the shared HP bar, e.g. 6 of 10 remaining gives 0.6.
			EnemyCharacterManager.Instance.SetEnemyHPBar((float)this.Data.RemainingHealth / this.Data.TotalHealth);
			SoundManager.Instance.PlayOneShot("SoldierHit" + (UnityEngine.Random.Range(0, 3) + 1), base.transform, Vector3.zero, 1f, 1f);
			if (this.Data.RemainingHealth <= 0)
			{
				this.KillEnemy(false);
				return true;
			}
			// Flinch clips play only after the first weapon pull-out, so a hit does not interrupt
			// the initial draw.
			if (this.Data.HasDoneInitialWeaponPullOut)
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:
					this.SetAnimation("hit_01", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
					return false;
				case 1:
					this.SetAnimation("hit_02", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
					return false;
				case 2:
					this.SetAnimation("hit_03", 1f, EnemyCharacterHandler.BodySection.AllOverride, "hit");
					return false;
				default:
					return false;
				}
			}
			return false;
		}
	}

	private void OnCollisionEnter(Collision Obj)
	{
		this.OnCollision(Obj);
	}

	public void OnChildCollisionEnter(Collision Obj)
	{
		this.OnCollision(Obj);
	}

	/// <summary>
	/// Handles contacts from the root collider and from child colliders that forward them. While
	/// not ragdolled, contact with the Player layer kills the enemy as a ragdoll, angers escort
	/// enemies, and restores the player vehicle's previous velocities so the impact does not stop
	/// it.
	/// </summary>
	private void OnCollision(Collision Obj)
	{
		if (!this.Data.IsRagdolled)
		{
			if (Obj.gameObject.layer == LayerMask.NameToLayer("Player"))
			{
				this.KillEnemy(true);
				PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer = true;
				VehicleManager.Instance.RestoreLastPlayerVelocities();
				// The car-damage tip is shown once per save, and the analytics flag is saved at
				// once so it stays off in later sessions.
				if (!SaveDataManager.Instance.PlayerAnalytics.HasShownCarHitDamageTip)
				{
					IngameMessageManager.Instance.ShowMessage("Tip: Hitting suspects with your car heavily damages the vehicle! Make sure not to destroy your car during a mission!", 5f, 0.5f, true);
					SaveDataManager.Instance.PlayerAnalytics.HasShownCarHitDamageTip = true;
					SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
				}
			}
		}
	}

	/// <summary>
	/// A dead, ragdolled enemy is ignored. A living enemy pays 15 cash, plays a death sound and
	/// reports the kill. It plays one of three death clips unless ForceRagdoll asks for physics. A
	/// dead enemy that is not yet ragdolled can still be ragdolled later without another reward.
	/// </summary>
	public void KillEnemy(bool ForceRagdoll = false)
	{
		if (this.Data.IsRagdolled && !this.Data.IsAlive)
		{
			return;
		}
		if (!this.Data.IsHostage)
		{
			if (this.Data.IsAlive)
			{
				int DeathAnimationId = UnityEngine.Random.Range(0, 3);
				int DeathSoundId = UnityEngine.Random.Range(1, 6);
				PlayerManager.Instance.AdjustPlayerCash(15);
				SoundManager.Instance.PlayOneShot("Death" + DeathSoundId, base.transform, Vector3.zero, 1f, 1f);
				if (!ForceRagdoll)
				{
					switch (DeathAnimationId)
					{
					case 0:
						this.SetAnimation("death_01", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					case 1:
						this.SetAnimation("death_02", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					case 2:
						this.SetAnimation("death_03", 1f, EnemyCharacterHandler.BodySection.AllOverride, "death");
						break;
					}
				}
				PoliceMissionManager.Instance.OnEnemyKilled();
			}
			// This check sits outside the IsAlive branch, so a second call with ForceRagdoll can
			// ragdoll a body that already played a death clip.
			if (ForceRagdoll)
			{
				this.SetRagdollMode(true);
			}
		}
		else
		{
			int DeathSoundId = UnityEngine.Random.Range(1, 6);
			SoundManager.Instance.PlayOneShot("Death" + DeathSoundId, base.transform.position, 1f, 1f);
			this.SetRagdollMode(true);
			PoliceMissionManager.Instance.OnHostageKilled();
		}
		this.Data.IsAlive = false;
	}

	/// <summary>
	/// True while the layer's current state has a length above its normalized time. An Animator
	/// that is not yet initialized always returns false.
	/// </summary>
	public bool AnimatorIsPlaying(int Layer)
	{
		return this.SelfAnimation.isInitialized && this.SelfAnimation.GetCurrentAnimatorStateInfo(Layer).length > this.SelfAnimation.GetCurrentAnimatorStateInfo(Layer).normalizedTime;
	}

	/// <summary>
	/// Per-frame driver. Dead characters count up and then hide, and hostages shout once and do
	/// nothing else. Armed enemies tick the fire cooldown, sometimes play radio chatter, and choose
	/// a movement clip from velocity.
	/// </summary>
	public void Update()
	{
		if (!this.Data.IsAlive)
		{
			this.TimeSinceDeath += Time.deltaTime;
			// Dead bodies are hidden after 5 seconds on the Tier1 graphics setting and after 20
			// seconds on any other tier.
			switch (GameManager.Instance.ActiveGraphicsTier)
			{
			case GraphicsTier.Tier1:
				if (this.TimeSinceDeath >= 5f)
				{
					base.gameObject.SetActive(false);
				}
				break;
			case GraphicsTier.Tier2:
			default:
				if (this.TimeSinceDeath >= 20f)
				{
					base.gameObject.SetActive(false);
				}
				break;
			}
			return;
		}
		if (this.Data.IsHostage && this.Data.HasSpawned && !this.HasShoutedForHelp)
		{
			this.HasShoutedForHelp = true;
			if (this.CharacterGender == EnemyCharacterHandler.Gender.Male)
			{
				SoundManager.Instance.PlayOneShot("MaleShoutHelp" + UnityEngine.Random.Range(1, 4), base.transform.position, 1f, 1f);
			}
			else
			{
				SoundManager.Instance.PlayOneShot("FemaleShoutHelp" + UnityEngine.Random.Range(1, 4), base.transform.position, 1f, 1f);
			}
		}
		if (this.Data.IsHostage || this.SelfRigidbody == null)
		{
			return;
		}
		this.TimeSinceLastStep += Time.deltaTime;
		// FireWeapon resets the timer to 0. It then counts up until it reaches FireSpeed, which
		// ends the weapon cooldown.
		if (this.Data.TimeSinceBulletFire < this.Data.FireSpeed)
		{
			this.Data.TimeSinceBulletFire += Time.deltaTime;
			if (this.Data.TimeSinceBulletFire >= this.Data.FireSpeed)
			{
				this.Data.IsWaitingOnWeaponCooldown = false;
			}
		}
		this.TimeSinceWalkieTalkie += Time.deltaTime;
		// Chatter needs at least 10 seconds since the last one plus a 1-in-250 roll each frame, so
		// the exact gap varies with frame rate.
		if (UnityEngine.Random.Range(0, 250) == 0 && this.TimeSinceWalkieTalkie >= 10f)
		{
			this.TimeSinceWalkieTalkie = 0f;
			int ChatterId = UnityEngine.Random.Range(0, 6) + 1;
			SoundManager.Instance.PlayOneShot("WalkieTalkieChatter" + ChatterId, base.transform, new Vector3(0f, -0.5f, 0f), 1f, 0.5f);
		}
		// Velocity in the character's own space, where z is forward and x is right, so clips match
		// the direction relative to facing.
		Vector3 LocalVelocity = base.transform.InverseTransformDirection(this.SelfRigidbody.velocity);
		this.Data.CurrentMovementSpeed = this.SelfRigidbody.velocity.magnitude;
		float Speed = this.SelfRigidbody.velocity.magnitude;
		if (Mathf.Approximately(Speed, 0f))
		{
			this.Data.CurrentMovementSpeed = Mathf.Lerp(this.Data.CurrentMovementSpeed, Speed, 10f * Time.deltaTime);
		}
		else
		{
			this.Data.CurrentMovementSpeed = Speed;
		}
		// A still body changes no leg clip here, so the current clip plays on.
		if (this.Data.CurrentMovementSpeed <= 0f)
		{
			return;
		}
		// Below 3.5 units per second the legs walk, with playback speed / 1.25: speed 2.5 plays at
		// 2.0. Whichever of sideways or forward motion is larger picks a strafe or a forward or
		// back clip.
		if (this.Data.CurrentMovementSpeed < 3.5f)
		{
			if (Mathf.Abs(LocalVelocity.x) >= Mathf.Abs(LocalVelocity.z))
			{
				if (LocalVelocity.x > 0f)
				{
					this.SetAnimation((!this.Data.IsCrouched) ? "walk_right" : "crouch_right", this.Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower, string.Empty);
				}
				else if (LocalVelocity.x < 0f)
				{
					this.SetAnimation((!this.Data.IsCrouched) ? "walk_left" : "crouch_left", this.Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower, string.Empty);
				}
			}
			else if (LocalVelocity.z > 0f)
			{
				// Before the first weapon pull-out, a forward walk uses walk_03 and later uses
				// walk_01; crouching overrides both.
				this.SetAnimation((!this.Data.IsCrouched) ? ((!this.Data.HasDoneInitialWeaponPullOut) ? "walk_03" : "walk_01") : "crouch_walk_01", this.Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower, string.Empty);
			}
			else if (LocalVelocity.z < 0f)
			{
				this.SetAnimation((!this.Data.IsCrouched) ? "walk_back" : "crouch_back", this.Data.CurrentMovementSpeed / 1.25f, EnemyCharacterHandler.BodySection.Lower, string.Empty);
			}
			this.CurrentLowerState = EnemyCharacterHandler.AIStates.Walking;
		}
		else
		{
			// At 3.5 or more, run clips play on both layers at speed / 8, so 6 units per second
			// plays at 0.75. Forward, back, right and left are tried in that order with a 0.1 dead
			// zone.
			if (LocalVelocity.z >= 0.1f)
			{
				this.SetAnimation((!this.Data.IsCrouched) ? ((!this.Data.HasDoneInitialWeaponPullOut) ? "run_03" : "run_02") : "crouch_walk_02", this.Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All, string.Empty);
			}
			else if (LocalVelocity.z <= -0.1f)
			{
				this.SetAnimation((!this.Data.IsCrouched) ? "run_back" : "crouch_back", this.Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All, string.Empty);
			}
			else if (LocalVelocity.x >= 0.1f)
			{
				this.SetAnimation((!this.Data.IsCrouched) ? "run_right" : "crouch_right", this.Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All, string.Empty);
			}
			else if (LocalVelocity.x <= -0.1f)
			{
				this.SetAnimation((!this.Data.IsCrouched) ? "run_left" : "crouch_left", this.Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All, string.Empty);
			}
			else if (LocalVelocity.y >= 0.1f || LocalVelocity.y <= -0.02f)
			{
				this.SetAnimation("jump_loop", 1f, EnemyCharacterHandler.BodySection.Lower, string.Empty);
			}
			else
			{
				this.SetAnimation((!this.Data.IsCrouched) ? "run_03" : "crouch_walk_02", this.Data.CurrentMovementSpeed / 8f, EnemyCharacterHandler.BodySection.All, string.Empty);
			}
			this.CurrentLowerState = EnemyCharacterHandler.AIStates.Running;
		}
	}

	/// <summary>
	/// Starts the weapon draw over the whole body and rolls which pistol sounds a tier 0 enemy will
	/// use. Completion arrives through OnAnimationComplete when change_weapon ends.
	/// </summary>
	public void ChangeWeapon()
	{
		this.Data.IsSwitchingWeapon = true;
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.SwitchingWeapon;
		this.Data.RandomPistolID = UnityEngine.Random.Range(0, 2);
		this.SetAnimation("change_weapon", this.Data.WeaponSwitchSpeed, EnemyCharacterHandler.BodySection.AllOverride, "change_weapon");
	}

	/// <summary>
	/// Takes cover and refills the clip at once, then plays the reload on the arms;
	/// OnReloadComplete clears the flag once reload_rifle finishes.
	/// </summary>
	public void ReloadWeapon()
	{
		this.Data.IsReloading = true;
		this.EnterCover();
		// Tier 0 and any tier not listed use the pistol sound chosen by RandomPistolID; tier 1
		// uses rifle sounds and tiers 2 to 4 use submachine gun sounds.
		switch (this.Data.Tier)
		{
		case 0:
		default:
			switch (this.Data.RandomPistolID)
			{
			case 0:
				SoundManager.Instance.PlayOneShot("DeagleReload", base.transform, Vector3.zero, 1f, 1f);
				break;
			case 1:
				SoundManager.Instance.PlayOneShot("USPReload", base.transform, Vector3.zero, 1f, 1f);
				break;
			}
			break;
		case 1:
			SoundManager.Instance.PlayOneShot("AK47Reload", base.transform, Vector3.zero, 1f, 1f);
			break;
		case 2:
		case 3:
		case 4:
			SoundManager.Instance.PlayOneShot("MP5Reload", base.transform, Vector3.zero, 1f, 1f);
			break;
		}
		this.Data.AmmoRemaining = this.Data.AmmoPerClip;
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.Reloading;
		this.SetAnimation("reload_rifle", this.Data.ReloadSpeed, EnemyCharacterHandler.BodySection.Upper, "reload_weapon");
	}

	public void EnterCover()
	{
		this.Data.IsHiding = true;
		this.Data.TimeSinceEnemyToggleHide = 0f;
	}

	/// <summary>
	/// Standing up also writes the pose back through UpdatePosition and restarts the hide timer.
	/// </summary>
	public void LeaveCover()
	{
		this.Data.IsHiding = false;
		this.Data.IsCrouched = false;
		this.UpdatePosition();
		this.Data.TimeSinceEnemyToggleHide = 0f;
	}

	/// <summary>
	/// Fires one shot when not a vehicle and ammo is left. It starts the cooldown, plays a
	/// tier-based sound with random pitch, and draws a tracer from the normal muzzle point. The
	/// shot resolves against the escorted vehicle or the player, then an arm clip plays at
	/// FireSpeed. UseRandomAnimation is not used.
	/// </summary>
	public void FireWeapon(bool UseRandomAnimation = false)
	{
		if (this.Data.IsVehicle)
		{
			return;
		}
		if (this.Data.AmmoRemaining <= 0)
		{
			return;
		}
		this.Data.TimeSinceBulletFire = 0f;
		this.Data.IsWaitingOnWeaponCooldown = true;
		this.Data.AmmoRemaining--;
		float pitch = UnityEngine.Random.Range(0.95f, 1.05f);
		switch (this.Data.Tier)
		{
		case 0:
		default:
			switch (this.Data.RandomPistolID)
			{
			case 0:
				SoundManager.Instance.PlayOneShot("DeagleFire", base.transform, Vector3.zero, pitch, 1f);
				break;
			case 1:
				SoundManager.Instance.PlayOneShot("USPFire1", base.transform, Vector3.zero, pitch, 1f);
				break;
			}
			break;
		case 1:
			SoundManager.Instance.PlayOneShot("AK47Fire" + UnityEngine.Random.Range(1, 3), base.transform, Vector3.zero, pitch, 1f);
			break;
		case 2:
		case 3:
		case 4:
			SoundManager.Instance.PlayOneShot("MP5Fire" + UnityEngine.Random.Range(1, 3), base.transform, Vector3.zero, pitch, 1f);
			break;
		}
		this.Data.WeaponMuzzleFlash.Shoot();
		GameObject Tracer = UnityEngine.Object.Instantiate<GameObject>(EnemyCharacterManager.Instance.TracerPrefab, Vector3.zero, Quaternion.identity);
		LineRenderer TracerLineRenderer = Tracer.GetComponent<LineRenderer>();
		TracerLineRenderer.SetPosition(0, this.NormalMuzzleFlash.transform.position);
		// Escort enemies aim at the escorted vehicle until something angers them, for example a
		// hit from the player; then they shoot the player.
		if (PoliceMissionManager.Instance.ActiveMissionType == PoliceMissionManager.MissionTypes.Escort_Car && !PoliceMissionManager.Instance.IsEscortEnemiesAngryAtPlayer)
		{
			this.ShootAtEscortedVehicle(TracerLineRenderer);
		}
		else
		{
			this.ShootAtPlayer(TracerLineRenderer);
		}
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.Shooting;
		// Rifles choose squat, prone or standing clips from posture, crouch taking priority over
		// prone; pistols use one of two clips.
		if (!this.Data.IsUsingPistol)
		{
			if (this.Data.IsCrouched)
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:
					this.SetAnimation("firing_01_squat", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				case 1:
					this.SetAnimation("firing_02_squat", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				case 2:
					this.SetAnimation("firing_03_squat", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "squat_fire_weapon");
					break;
				}
			}
			else if (this.Data.IsProne)
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:
					this.SetAnimation("prone_firing_01", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				case 1:
					this.SetAnimation("prone_firing_02", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				case 2:
					this.SetAnimation("prone_firing_03", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "prone_fire_weapon");
					break;
				}
			}
			else
			{
				switch (UnityEngine.Random.Range(0, 3))
				{
				case 0:
					this.SetAnimation("firing_01_standing", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				case 1:
					this.SetAnimation("firing_02_standing", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				case 2:
					this.SetAnimation("firing_03_standing", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
					break;
				}
			}
		}
		else
		{
			switch (UnityEngine.Random.Range(0, 2))
			{
			case 0:
				this.SetAnimation("firing_pistol_01", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
				break;
			case 1:
				this.SetAnimation("firing_pistol_02", this.Data.FireSpeed, EnemyCharacterHandler.BodySection.Upper, "fire_weapon");
				break;
			}
		}
	}

	/// <summary>
	/// Resolves a shot at the escorted vehicle. Hit chance is 1 at 5 units or closer and falls
	/// linearly to 0 at 5 + FalloffRange. For tier 1 with no misses the range is 70, so at 40 units
	/// the chance is 1 − 35/70 = 0.5, then tripled to 0.75 by the 1.5 factor.
	/// </summary>
	private void ShootAtEscortedVehicle(LineRenderer TracerLineRenderer)
	{
		RaycastHit raycastHit;
		bool HasLineOfSight = PoliceMissionManager.Instance.HasLineOfSightWithEscortedVehicle(this.NormalMuzzleFlash.transform.position, out raycastHit);
		float TargetDistance = Vector3.Distance(base.transform.position, PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position);
		float FalloffRange = 50f + this.Data.Tier * 20f + this.MissedShotsCombo * 2f;
		float HitChance = 1f - Mathf.Clamp(TargetDistance - 5f, 0f, FalloffRange) / FalloffRange;
		// Player progress is completed minus failed jobs, clamped to 0–40; it raises the damage of
		// every hit.
		int PlayerProgress = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, 40);
		if (HasLineOfSight)
		{
			if (UnityEngine.Random.value <= HitChance * 1.5f)
			{
				TracerLineRenderer.SetPosition(1, raycastHit.point);
				// Damage to the escorted car: tier 1 with progress 8 gives 0.5 + 0.5 + 0.4 = 1.4.
				PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].CarAnimation.AgentScript.OnWeaponAttack(0.5f + this.Data.Tier * 0.5f + PlayerProgress * 0.05f);
				this.MissedShotsCombo = 0;
				return;
			}
			this.MissedShotsCombo++;
			// Misses land 0.5 units behind the hit surface, pushed a random 0.5–1 units in any
			// direction, so the tracer visibly goes wide.
			Vector3 MissPoint = raycastHit.point - 0.5f * raycastHit.normal + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);
			TracerLineRenderer.SetPosition(1, MissPoint);
			int RicochetId = UnityEngine.Random.Range(0, 5) + 1;
			SoundManager.Instance.PlayOneShot("Ricochet" + RicochetId, PoliceMissionManager.Instance.EscortMissionData[PoliceMissionManager.Instance.ActiveMissionId].SpawnedAIVehicle.transform.position, 1f, 1f);
		}
		else
		{
			this.MissedShotsCombo++;
			// A blocked line whose hit collider is tagged Player becomes a shot at the player
			// using the same tracer.
			if (raycastHit.collider != null)
			{
				if (raycastHit.collider.CompareTag("Player"))
				{
					this.ShootAtPlayer(TracerLineRenderer);
					return;
				}
				TracerLineRenderer.SetPosition(1, raycastHit.point);
				// A blocked shot that strikes a prop carrying UnfreezeOnCollision pushes it with
				// force 100.
				UnfreezeOnCollision Prop = raycastHit.collider.GetComponent<UnfreezeOnCollision>();
				if (Prop != null)
				{
					Prop.OnWeaponAttack(raycastHit.point, 100f, 2f);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Resolves a shot at the player, using the same distance falloff as the escort path. On foot,
	/// a hit costs the player 1–3 plus 0.75 per progress point plus 1 per tier; e.g. tier 2 with
	/// progress 4 deals 6–8. In vehicle mode the hit chance is tripled to 1.5 times and damage goes
	/// to the car.
	/// </summary>
	private void ShootAtPlayer(LineRenderer TracerLineRenderer)
	{
		RaycastHit raycastHit;
		bool HasLineOfSight = PoliceMissionManager.Instance.HasLineOfSightWithPlayer(this.NormalMuzzleFlash.transform.position, out raycastHit);
		float TargetDistance;
		if (!GameManager.Instance.IsInVehicleMode)
		{
			TargetDistance = Vector3.Distance(base.transform.position, PlayerHandler.Instance.GetPosition());
		}
		else
		{
			TargetDistance = Vector3.Distance(base.transform.position, VehicleManager.Instance.GetActiveVehicle().Container.transform.position);
		}
		float FalloffRange = 50f + this.Data.Tier * 20f + this.MissedShotsCombo * 2f;
		float HitChance = 1f - Mathf.Clamp(TargetDistance - 5f, 0f, FalloffRange) / FalloffRange;
		int PlayerProgress = Mathf.Clamp(PoliceMissionManager.Instance.TotalJobsCompleted - PoliceMissionManager.Instance.TotalJobsFailed, 0, 40);
		if (!GameManager.Instance.IsInVehicleMode)
		{
			if (HasLineOfSight)
			{
				if (UnityEngine.Random.value <= HitChance)
				{
					TracerLineRenderer.SetPosition(1, raycastHit.point);
					PlayerManager.Instance.DamagePlayer(UnityEngine.Random.Range(1f, 3f) + PlayerProgress * 0.75f + this.Data.Tier * 1f, false, FuelManager.DamageReasons.ShotByAI);
					this.MissedShotsCombo = 0;
					return;
				}
				this.MissedShotsCombo++;
				Vector3 MissPoint = raycastHit.point - 0.5f * raycastHit.normal + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);
				TracerLineRenderer.SetPosition(1, MissPoint);
				int RicochetId = UnityEngine.Random.Range(0, 5) + 1;
				SoundManager.Instance.PlayOneShot("Ricochet" + RicochetId, PlayerHandler.Instance.GetPosition(), 1f, 1f);
			}
			else
			{
				this.MissedShotsCombo++;
				if (raycastHit.collider != null)
				{
					TracerLineRenderer.SetPosition(1, raycastHit.point);
					UnfreezeOnCollision Prop = raycastHit.collider.GetComponent<UnfreezeOnCollision>();
					if (Prop != null)
					{
						Prop.OnWeaponAttack(raycastHit.point, 100f, 2f);
						return;
					}
				}
			}
		}
		else if (HasLineOfSight)
		{
			if (UnityEngine.Random.value <= HitChance * 1.5f)
			{
				TracerLineRenderer.SetPosition(1, raycastHit.point);
				// The bullet-hole decal sits 0.05 units out along the normal and is parented to
				// the hit transform, so it moves with the car.
				DecalManager.CreateDecal("BulletHole", raycastHit.point + raycastHit.normal * 0.05f, Quaternion.LookRotation(raycastHit.normal), raycastHit.transform, false);
				Transform VehicleTransform = VehicleManager.Instance.GetActiveVehicle().Container.transform;
				Vector3 LocalHitPoint = VehicleTransform.InverseTransformPoint(raycastHit.point);
				// Angle from the car's forward axis around a full circle: Vector3.Angle gives
				// 0–180, and a left-side hit maps to 360 minus it, so a hit at 90° on the left
				// becomes 270.
				float HitAngle = Vector3.Angle(Vector3.forward, LocalHitPoint);
				if (LocalHitPoint.x < 0f)
				{
					HitAngle -= 360f;
					HitAngle = Mathf.Abs(HitAngle);
				}
				// Vehicle damage is 0.025 per tier step plus 0.01 per progress point: tier 1 with
				// progress 10 gives 0.05 + 0.1 = 0.15.
				VehicleManager.Instance.DamageVehicle(HitAngle, 0.025f * (1 + this.Data.Tier) + PlayerProgress * 0.01f, false);
				this.MissedShotsCombo = 0;
			}
			else
			{
				this.MissedShotsCombo++;
				Vector3 MissPoint = raycastHit.point - 0.5f * raycastHit.normal + UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(0.5f, 1f);
				TracerLineRenderer.SetPosition(1, MissPoint);
				int RicochetId = UnityEngine.Random.Range(0, 5) + 1;
				SoundManager.Instance.PlayOneShot("Ricochet" + RicochetId, MissPoint, 1f, 1f);
			}
		}
		else
		{
			// In vehicle mode a blocked shot still leaves a decal on whatever it struck.
			this.MissedShotsCombo++;
			if (raycastHit.collider != null)
			{
				TracerLineRenderer.SetPosition(1, raycastHit.point);
				DecalManager.CreateDecal("BulletHole", raycastHit.point + raycastHit.normal * 0.05f, Quaternion.LookRotation(raycastHit.normal), raycastHit.transform, false);
				UnfreezeOnCollision Prop = raycastHit.collider.GetComponent<UnfreezeOnCollision>();
				if (Prop != null)
				{
					Prop.OnWeaponAttack(raycastHit.point, 100f, 2f);
					return;
				}
			}
		}
	}

	public void OnReloadComplete()
	{
		this.Data.IsReloading = false;
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	public void OnEnterProne()
	{
	}

	public void OnExitProne()
	{
	}

	public void OnDeathComplete()
	{
	}

	/// <summary>
	/// Called when any firing clip ends, so the arms count as free for the next shot.
	/// </summary>
	public void OnBulletFireComplete()
	{
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	/// <summary>
	/// Shows the kept weapon when the draw clip finishes, just before the weapon change is marked
	/// complete.
	/// </summary>
	public void OnChangeWeaponNewWeaponGrab()
	{
		this.ActiveWeapon.SetActive(true);
	}

	public void OnChangeWeaponComplete()
	{
		this.Data.HasDoneInitialWeaponPullOut = true;
		this.Data.IsSwitchingWeapon = false;
		this.CurrentUpperState = EnemyCharacterHandler.AIStates.Idle;
	}

	public void OnGrenadeThrowComplete()
	{
	}

	/// <summary>
	/// Clears the step timer when a movement clip ends, provided at least 0.1 seconds have passed
	/// since the last clear.
	/// </summary>
	public void OnMovementStepComplete()
	{
		if (this.TimeSinceLastStep >= 0.1f)
		{
			this.TimeSinceLastStep = 0f;
		}
	}

	/// <summary>
	/// Central clip request. Dead characters only accept death or sit_down clips, and vehicles and
	/// uninitialized animators accept none. Lower and Upper requests go to their own layer. All
	/// sends the clip to both layers, and AllOverride does the same after clearing each layer's
	/// record so the clip cannot be skipped.
	/// </summary>
	public void SetAnimation(string AnimationName, float AnimationSpeed = 1f, EnemyCharacterHandler.BodySection BodyAnimationPart = EnemyCharacterHandler.BodySection.Lower, string AnimationTag = "")
	{
		if (!this.Data.IsAlive && !AnimationName.Contains("death") && !AnimationName.Contains("sit_down"))
		{
			return;
		}
		if (this.Data.IsVehicle)
		{
			return;
		}
		int Layer = (int)BodyAnimationPart;
		if (this.SelfAnimation == null || !this.SelfAnimation.isInitialized)
		{
			return;
		}
		if (BodyAnimationPart != EnemyCharacterHandler.BodySection.AllOverride && BodyAnimationPart != EnemyCharacterHandler.BodySection.All)
		{
			// Asking for the clip already on the layer, or one with the same non-empty tag, only
			// updates the layer's PlaybackSpeed parameter; this keeps per-frame walk requests from
			// restarting the clip.
			if (this.AnimationIdPlaying[Layer] == this.GetAnimationID(AnimationName))
			{
				this.SelfAnimation.SetFloat("PlaybackSpeed_Layer" + Layer, AnimationSpeed);
				return;
			}
			if (AnimationTag != string.Empty && this.AnimationTagPlaying[Layer] == AnimationTag)
			{
				this.SelfAnimation.SetFloat("PlaybackSpeed_Layer" + Layer, AnimationSpeed);
				return;
			}
			// Requests that arrive mid-blend are dropped, so a layer finishes one cross-fade
			// before it starts another.
			if (this.IsLayerCrossFading[Layer])
			{
				return;
			}
		}
		else
		{
			// Loops over layers 0 and 1 only, calling this method again with Lower and then Upper.
			for (int i = 0; i < 2; i++)
			{
				if (BodyAnimationPart == EnemyCharacterHandler.BodySection.AllOverride)
				{
					this.AnimationIdPlaying[i] = -1;
					this.AnimationTagPlaying[i] = string.Empty;
					this.IsAnimationPlaying[i] = false;
					this.IsLayerCrossFading[i] = false;
				}
				this.SetAnimation(AnimationName, AnimationSpeed, (EnemyCharacterHandler.BodySection)i, AnimationTag);
			}
			return;
		}
		// Speed is held to 0.1–10, so a walk at speed 0.05 still plays at 0.1 rather than
		// freezing.
		AnimationSpeed = Mathf.Clamp(AnimationSpeed, 0.1f, 10f);
		this.SelfAnimation.SetFloat("PlaybackSpeed_Layer" + Layer, AnimationSpeed);
		this.AnimationIdPlaying[Layer] = this.GetAnimationID(AnimationName);
		this.AnimationTagPlaying[Layer] = AnimationTag;
		// A layer that is already busy blends over 0.1 seconds, while an idle layer starts the
		// clip at once and begins watching for its end.
		if (this.IsAnimationPlaying[Layer])
		{
			this.IsAnimationPlaying[Layer] = true;
			this.IsLayerCrossFading[Layer] = true;
			base.StartCoroutine(this.WaitForCrossFade(Layer));
		}
		else
		{
			this.IsAnimationPlaying[Layer] = true;
			this.IsLayerCrossFading[Layer] = false;
			this.SelfAnimation.Play(AnimationName, Layer);
			base.StartCoroutine(this.WaitForAnimationToEnd(Layer));
		}
	}

	/// <summary>
	/// Cross-fades the layer to its recorded clip over 0.1 seconds, then plays that clip outright.
	/// It stops early if an override clears the cross-fade flag. The end watcher starts only if no
	/// other clip took the layer meanwhile.
	/// </summary>
	private IEnumerator WaitForCrossFade(int AnimationLayer)
	{
		int animationId = this.AnimationIdPlaying[AnimationLayer];
		string animationName = this.GetAnimationName(animationId);
		float totalWaitTime = 0f;
		this.SelfAnimation.CrossFade(animationName, 0.1f, AnimationLayer, 0f);
		while (totalWaitTime < 0.1f)
		{
			totalWaitTime += Time.deltaTime;
			if (!this.IsLayerCrossFading[AnimationLayer])
			{
				yield break;
			}
			yield return null;
		}
		this.SelfAnimation.Play(animationName, AnimationLayer);
		this.IsLayerCrossFading[AnimationLayer] = false;
		if (this.AnimationIdPlaying[AnimationLayer] == animationId)
		{
			base.StartCoroutine(this.WaitForAnimationToEnd(AnimationLayer));
		}
	}

	/// <summary>
	/// Watches one clip on a layer. It waits a frame so the Animator has entered the new state,
	/// then polls while that state still plays. A clip that ends naturally fires
	/// OnAnimationComplete and frees the layer. A replaced clip exits silently so its handler never
	/// runs.
	/// </summary>
	private IEnumerator WaitForAnimationToEnd(int AnimationLayer)
	{
		int animationId = this.AnimationIdPlaying[AnimationLayer];
		string animationName = this.GetAnimationName(animationId);
		yield return new WaitForEndOfFrame();
		while (this.SelfAnimation.GetCurrentAnimatorStateInfo(AnimationLayer).IsName(animationName) && this.AnimatorIsPlaying(AnimationLayer))
		{
			if (!this.IsAnimationPlaying[AnimationLayer] || this.AnimationIdPlaying[AnimationLayer] != animationId)
			{
				yield break;
			}
			yield return null;
		}
		this.OnAnimationComplete(animationName);
		this.IsAnimationPlaying[AnimationLayer] = false;
		this.AnimationIdPlaying[AnimationLayer] = -1;
	}

	/// <summary>
	/// Linear search of the cached clips by name; returns -1 for a name not in the controller.
	/// </summary>
	public int GetAnimationID(string AnimationName)
	{
		for (int i = 0; i < this.CachedAnimatorClips.Length; i++)
		{
			if (this.CachedAnimatorClips[i].name == AnimationName)
			{
				return i;
			}
		}
		return -1;
	}

	public string GetAnimationName(int ID)
	{
		return this.CachedAnimatorClips[ID].name;
	}

	/// <summary>
	/// Maps a finished clip to its handler: firing clips free the arms, movement clips reset the
	/// step timer, reload and weapon-change clips clear their flags, and other names do nothing.
	/// </summary>
	public void OnAnimationComplete(string AnimationName)
	{
		switch (AnimationName)
		{
		case "crouch_shooting":
		case "firing_01_squat":
		case "firing_01_standing":
		case "firing_02_squat":
		case "firing_02_standing":
		case "firing_03_squat":
		case "firing_03_standing":
		case "firing_pistol_01":
		case "firing_pistol_02":
		case "prone_firing_01":
		case "prone_firing_02":
		case "prone_firing_03":
		case "run_shooting":
		case "squat_walk_shoot":
		case "walk_shooting":
			this.OnBulletFireComplete();
			return;
		case "crouch_right":
		case "walk_right":
		case "crouch_left":
		case "walk_left":
		case "crouch_walk_01":
		case "crouch_back":
		case "walk_back":
		case "walk_01":
		case "walk_03":
		case "crouch_walk_02":
		case "run_02":
		case "run_03":
		case "run_back":
		case "run_right":
		case "run_left":
			this.OnMovementStepComplete();
			return;
		case "reload_rifle":
			this.OnReloadComplete();
			return;
		case "lie_down":
			this.OnEnterProne();
			return;
		case "prone_stand_up":
			this.OnExitProne();
			return;
		case "change_weapon":
			this.OnChangeWeaponNewWeaponGrab();
			this.OnChangeWeaponComplete();
			return;
		case "throw_grenade_01":
		case "throw_grenade_02":
			this.OnGrenadeThrowComplete();
			return;
		case "death_01":
		case "death_02":
		case "death_03":
			this.OnDeathComplete();
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Shared by both layer state fields; Running and Walking come from Update, the rest from the
	/// arm actions.
	/// </summary>
	public enum AIStates
	{
		Running,
		Walking,
		Idle,
		Shooting,
		Reloading,
		SwitchingWeapon
	}

	/// <summary>
	/// Lower (0) and Upper (1) double as Animator layer indices. All plays a clip on both layers,
	/// and AllOverride also clears each layer's record first.
	/// </summary>
	public enum BodySection
	{
		Lower,
		Upper,
		All,
		AllOverride
	}

	public enum Gender
	{
		Male,
		Female
	}
}
