using UnityEngine;

public class CrashCollisionHandler : MonoBehaviour
{
	// Public
	public BikeControl SelfBikeControl;
	public BikeAnimation SelfBikeAnimation;

	private int TotalWorldCollisions = 0;

	void OnCollisionEnter( Collision CollisionData )
	{
		// Determine the damage and send it over to the vehicle damage manager
		Vector3 ContactPoint = CollisionData.contacts[0].point;

		Vector3 ToContact = transform.InverseTransformPoint( ContactPoint );
		// Contacts on the bike's left are mapped into the 180 to 360 range.
		bool isLeftContact = (ToContact.x < 0.0f);

		ToContact.y = 0.0f;

		float Angle = Vector3.Angle( Vector3.forward, ToContact );
		if( isLeftContact )
		{
			// For example, an angle of 30 becomes 330.
			Angle = 180.0f + (180.0f - Angle);
		}

		// For example, speed 10 and dt 0.02 give 0.3, which clamps to 0.15.
		VehicleManager.Instance.DamageVehicle( Angle, Mathf.Clamp( (SelfBikeAnimation.BikeRigidbody.velocity.magnitude * 1.5f * Time.deltaTime), 0.0f, 0.15f ), true );

		// PlayerWontFallOff surfaces cause damage but never a crash. PlayerEasierFallOff is passed
		// on as a flag.
		if( !CollisionData.collider.CompareTag( "PlayerWontFallOff" ) )
		{
			SelfBikeAnimation.OnBikeCrash( CollisionData, CollisionData.collider.CompareTag( "PlayerEasierFallOff" ) );
		}
	}

	void OnTriggerEnter( Collider CollisionData )
	{
		Collider PotentialCollider = CollisionData.GetComponent<Collider>();
		string colliderLayerName = LayerMask.LayerToName( PotentialCollider.gameObject.layer );
		// Same filter as OnTriggerExit, so every counted contact is also uncounted.
		if( ( colliderLayerName != "Player" ) && ( colliderLayerName != "Bike" ) )
		{
			TotalWorldCollisions++;
		}
	}

	void OnTriggerExit( Collider CollisionData )
	{
		Collider PotentialCollider = CollisionData.GetComponent<Collider>();
		string colliderLayerName = LayerMask.LayerToName( PotentialCollider.gameObject.layer );
		// Contacts with the rider's or bike's own layers do not count as world contacts.
		if( ( colliderLayerName != "Player" ) && ( colliderLayerName != "Bike" ) )
		{
			TotalWorldCollisions--;
		}
	}

	void Update()
	{
		// The bike counts as grounded only while the counter is above zero.
		SelfBikeControl.BikeTouchingGround = ( TotalWorldCollisions > 0 );
	}
}
