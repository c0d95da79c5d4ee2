using UnityEngine;

/// <summary>
/// An AI vehicle's damage and crash state (AICarAnimation decides from them when it smokes and
/// crashes).
/// </summary>
public class AINavAgent : MonoBehaviour
{
	// Public
	public float DamageAmount;
	public bool Crashed;
	public GameObject Smoke;

	// Shows or hides the damage smoke
	public void SetSmoke(bool State)
	{
		Smoke.SetActive(State);
	}

	// Hit by a weapon
	public void OnWeaponAttack(float Damage)
	{
		DamageAmount += Damage;
	}
}
