using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car's state as other scripts read it: speed from its rigidbody and ground contact from
/// its driven wheels (the physics side moves them), plus its settings, sounds, damage and tire
/// effects.
/// </summary>
public class VehicleHandler : MonoBehaviour
{
	// Private
	private Rigidbody SelfRigidbody;
	private const float MetresPerSecondToMph = 2.23694f;

	// Public
	// Top speed in mph
	public float MaxSpeed = 100f;
	public List<WheelCollider> DrivenWheels = new List<WheelCollider>();

	public VehicleAudio SelfVehicleAudio = new VehicleAudio();
	public VehicleDamage SelfVehicleDamage;
	public BikeTireEffects SelfVehicleTireEffects;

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

	// Damages the car on the side of the first contact, as CrashCollisionHandler does for the bike
	void OnCollisionEnter(Collision CollisionData)
	{
		Vector3 ToContact = transform.InverseTransformPoint(CollisionData.contacts[0].point);
		ToContact.y = 0f;

		// Contacts on the car's left are mapped into the 180 to 360 range
		float Angle = Vector3.Angle(Vector3.forward, ToContact);
		if (ToContact.x < 0f)
		{
			Angle = 360f - Angle;
		}

		VehicleManager.Instance.DamageVehicle(Angle, Mathf.Clamp(SelfRigidbody.velocity.magnitude * 1.5f * Time.deltaTime, 0f, 0.15f), true);
	}

	// Speed in mph, whichever way the car moves
	public float GetSpeed()
	{
		return SelfRigidbody.velocity.magnitude * MetresPerSecondToMph;
	}

	public float GetMaxSpeed()
	{
		return MaxSpeed;
	}

	public float GetRawMaxSpeed()
	{
		return MaxSpeed;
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

	// Any driven wheel on the ground
	public bool IsAnyDrivableWheelsGrounded()
	{
		for (int i = 0; i < DrivenWheels.Count; i++)
		{
			WheelHit Hit;
			if (DrivenWheels[i] != null && DrivenWheels[i].GetGroundHit(out Hit))
			{
				return true;
			}
		}
		return false;
	}

	// Undoes the body's dents
	public void RepairVehicle()
	{
		if (SelfVehicleDamage != null)
		{
			SelfVehicleDamage.Repair();
		}
	}
}

[System.Serializable]
public class VehicleAudio
{
	public AudioSource WarningTone;
	public AudioSource BurningSound;
	public AudioSource StingerSiren;
	public AudioSource WailSiren;
	public AudioSource YelpSiren;
}
