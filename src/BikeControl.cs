using UnityEngine;

/// <summary>
/// The bike's state as other scripts read it: speed, direction, gear and ground contact come
/// from its rigidbody and wheel colliders (the physics side moves them), steering from the input.
/// </summary>
public class BikeControl : MonoBehaviour
{
	// Private
	private Rigidbody SelfRigidbody;
	private const float MetresPerSecondToMph = 2.23694f;
	private const int GearCount = 5;

	// Public
	public WheelCollider FrontWheel;
	public WheelCollider RearWheel;

	public BikeSettingsClass BikeSettings = new BikeSettingsClass();
	public BikeSoundsClass BikeSounds = new BikeSoundsClass();
	public BikeTireEffects BikeSkidmarks;
	public BikeAnimation SelfBikeAnimation;

	// Set by BikeAnimation and CrashCollisionHandler
	public bool Crashed;
	public bool BikeTouchingGround;

	// Ratings shown on the vehicle selection screen
	public int MaxSpeedRating;
	public int AccelerationRating;
	public int HandlingRating;
	public int StrengthRating;

	// Initialization
	void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	// Speed in mph, whichever way the bike moves
	public float Speed
	{
		get { return SelfRigidbody.velocity.magnitude * MetresPerSecondToMph; }
	}

	// Moving against the bike's forward direction
	public bool Backwards
	{
		get { return ForwardSpeed() < 0; }
	}

	/// <summary>
	/// 0 when standing or reversing, else 1 up to the top gear as the forward speed rises to
	/// BikeSettings.LimitForwardSpeed.
	/// </summary>
	public int CurrentGear
	{
		get
		{
			float Forward = ForwardSpeed();
			if (Forward <= 0)
			{
				return 0;
			}
			float Fraction = Mathf.Clamp01(Forward / BikeSettings.LimitForwardSpeed);
			return Mathf.Clamp(1 + Mathf.FloorToInt(Fraction * GearCount), 1, GearCount);
		}
	}

	// Any wheel on the ground
	public bool Grounded
	{
		get { return IsWheelGrounded(FrontWheel) || IsWheelGrounded(RearWheel); }
	}

	// Steering input, -1 (left) to 1 (right)
	public float Steer
	{
		get { return Input.GetAxis("Horizontal"); }
	}

	// The driven rear wheel on the ground
	public bool IsAnyDrivableWheelsGrounded()
	{
		return IsWheelGrounded(RearWheel);
	}

	public int GetMaxSpeedRating()
	{
		return MaxSpeedRating;
	}

	public int GetAccelerationRating()
	{
		return AccelerationRating;
	}

	public int GetHandlingRating()
	{
		return HandlingRating;
	}

	public int GetStrengthRating()
	{
		return StrengthRating;
	}

	// Speed along the bike's forward direction in mph, negative when reversing
	float ForwardSpeed()
	{
		return transform.InverseTransformDirection(SelfRigidbody.velocity).z * MetresPerSecondToMph;
	}

	bool IsWheelGrounded(WheelCollider Wheel)
	{
		WheelHit Hit;
		return Wheel != null && Wheel.GetGroundHit(out Hit);
	}

	[System.Serializable]
	public class BikeSettingsClass
	{
		// Top forward speed in mph
		public float LimitForwardSpeed = 100f;
		// The body the rider sits on
		public Transform MainBody;
	}

	[System.Serializable]
	public class BikeSoundsClass
	{
		public AudioSource BurningSound;
		public AudioSource StingerSiren;
		public AudioSource WailSiren;
		public AudioSource YelpSiren;
	}
}
