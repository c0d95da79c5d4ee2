[System.Serializable]
public class EnemyData
{
	// State
	public bool IsAlive = true;
	public bool HasSpawned;
	public bool IsHostage;
	public bool IsVehicle;
	public bool CanMove;
	public bool IsRagdolled;
	public bool IsCrouched;
	public bool IsProne;
	public bool IsHiding;
	public float TimeSinceEnemyToggleHide;
	public float CurrentMovementSpeed;

	// Health
	public int TotalHealth = 10;
	public int RemainingHealth = 10;

	// Weapon (Tier picks the weapon sounds and raises accuracy and damage)
	public int Tier;
	public int RandomPistolID;
	public bool IsUsingPistol;
	public MuzzleFlash WeaponMuzzleFlash;
	public bool HasDoneInitialWeaponPullOut;
	public bool IsSwitchingWeapon;
	public bool IsReloading;
	public bool IsWaitingOnWeaponCooldown;
	public int AmmoPerClip = 10;
	public int AmmoRemaining = 10;
	public float TimeSinceBulletFire;

	// Fire cooldown in seconds, also the firing animation speed
	public float FireSpeed = 1f;
	public float ReloadSpeed = 1f;
	public float WeaponSwitchSpeed = 1f;
}
