using UnityEngine;

public class PlayerManager : MonoBehaviour
{
	public static PlayerManager Instance;

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public int GetPlayerCash()
	{
		return PlayerPrefs.GetInt("PlayerCash", 0);
	}

	public void AdjustPlayerCash(int Amount)
	{
		PlayerPrefs.SetInt("PlayerCash", GetPlayerCash() + Amount);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Lowers the player's health, floored at 0. Silent and Reason are accepted for the callers;
	/// there is no hit effect or per-reason handling.
	/// </summary>
	public void DamagePlayer(float Amount, bool Silent, FuelManager.DamageReasons Reason)
	{
		FuelManager.Instance.RemainingHealth = Mathf.Max(0f, FuelManager.Instance.RemainingHealth - Amount);
	}
}
