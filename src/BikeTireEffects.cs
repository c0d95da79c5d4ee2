using UnityEngine;
using System.Collections.Generic;

// this requires a TireMarksRenderer (Uses EVP asset to render the tire marks)

public class BikeWheelData
{
	// Public
	public WheelCollider collider;
	/// <summary>
	/// -1 means no open mark strip, so the next AddMark starts a new one.
	/// </summary>
	public int lastSkidIndex = -1;

	// Initialization
	public BikeWheelData( WheelCollider inCollider )
	{
		collider = inCollider;
	}
}

/// <summary>
/// Leaves tire marks where a wheel slides sideways, and tracks how long any wheel has been
/// skidding.
/// </summary>
public class BikeTireEffects : MonoBehaviour
{
	// Private
	private Rigidbody SelfRigidbody;
	private bool isAnyTiresSkidding = false;
	private float activeBikeSkidTime = 0.0f;

	// Public
	public EVP.TireMarksRenderer marksRenderer;

	public float tireWidth = 0.2f;
	public float minSlip = 0.4f;
	[Header("Tire marks")]
	[Range(0.0f, 2.0f)]
	public float intensity = 1.0f;

	[Header("Smoke")]
	public float minIntensityTime = 0.5f;
	public float maxIntensityTime = 6.0f;
	public float limitIntensityTime = 10.0f;

	public List<BikeWheelData> WheelSkidData = new List<BikeWheelData>();

	// Initialization
	void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
		if( !SelfRigidbody )
		{
			Debug.LogError( "BikeTireEffect could not find the bike rigidbody!" );
		}
	}

	// Method of accessing whether or not any of the bikes tires are skidding for a specific amount of time
	public bool IsTiresSkidding( float minTime = 0.0f )
	{
		// With the default minTime of 0, this is true in any frame where some wheel skidded.
		return (isAnyTiresSkidding && (activeBikeSkidTime >= minTime));
	}

	void LateUpdate()
	{
		isAnyTiresSkidding = false;
		var dt = Time.deltaTime;

		for( int i = 0; i < WheelSkidData.Count; i++ )
		{
			// a tyre that is not grounded only ends its mark strip
			WheelHit hit;
			if( WheelSkidData[i].collider.GetGroundHit( out hit ) )
			{
				// emit mark if the tyre is skidding
				var skidValue = Mathf.Abs( hit.sidewaysSlip );
				if( skidValue >= minSlip )
				{
					// Update the activate skid time
					isAnyTiresSkidding = true;

					// calculate the direction of the wheel according to bike rigidbody velocity
					// to compensate bike rigidbody "skidding"
					var newPoint = ( hit.point ) + ( SelfRigidbody.velocity * dt );
					// For example, intensity 1 and force 500 give 500, which clamps to 1.
					var skidTotal = Mathf.Clamp01( intensity * hit.force );
					WheelSkidData[i].lastSkidIndex = marksRenderer.AddMark( newPoint, hit.normal, skidTotal, skidValue / 2.0f, tireWidth, WheelSkidData[i].lastSkidIndex );
				}
				// end the current mark strip
				else
				{
					WheelSkidData[i].lastSkidIndex = -1;
				}
			}
			else
			{
				WheelSkidData[i].lastSkidIndex = -1;
			}
		}

		// Grow the active skid time once per frame in which any wheel skidded, else reset it
		activeBikeSkidTime = isAnyTiresSkidding ? activeBikeSkidTime + dt : 0.0f;
	}
}
