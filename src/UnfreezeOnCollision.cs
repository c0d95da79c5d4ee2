using UnityEngine;

/// <summary>
/// A prop that rests frozen (kinematic) until something hits it.
/// </summary>
public class UnfreezeOnCollision : MonoBehaviour
{
	// Private
	private Rigidbody SelfRigidbody;

	// Initialization
	void Awake()
	{
		SelfRigidbody = GetComponent<Rigidbody>();
	}

	// Hit by a weapon: the prop comes loose and is pushed away from the hit point
	public void OnWeaponAttack(Vector3 Point, float Force, float Radius)
	{
		SelfRigidbody.isKinematic = false;
		SelfRigidbody.AddExplosionForce(Force, Point, Radius);
	}
}
