using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class VehicleData
{
	// Shop and selection screen
	public VehicleManager.VehicleTypes VehicleType;
	public string BikeName;
	public string SkinName;
	public string FunFact;
	public int Price;
	public int RepairCost;
	public float Strength;
	public bool IsUnlocked;
	public float MilageNeededToUse;
	public int JobsNeededToUse;
	public bool ProNeededToUse;
	public string InAppPurchaseProductId = string.Empty;
	public string InAppPurchaseDiscountedId = string.Empty;

	// Scene objects
	public GameObject Container;
	public Rigidbody SelfRigidbody;
	public Transform Camera3rdPersonTransform;
	public Transform VehicleSelectUIDummy;
	public Transform VehicleSelectLockOverlay;
	public Renderer PlayerModelRenderer;
	public Renderer VehicleBodyRenderer;
	// Unset until SpawnVehicle captures the original materials
	public List<Material> VehicleBodyMaterials;

	// Damage effects (the modules are cached at start and when the vehicle is spawned)
	public ParticleSystem DamageSmoke;
	public ParticleSystem DamageFire;
	public GameObject DamageExplosion;
	public ParticleSystem.EmissionModule DamageSmokeEmission;
	public ParticleSystem.MainModule DamageSmokeMain;
	public ParticleSystem.EmissionModule DamageFireEmission;

	// Siren
	public VehicleManager.SirenTypes ActiveSirenType;
	public SirenLights Siren;

	// Driving script, one of the two depending on VehicleType
	public VehicleHandler CarScript;
	public BikeControl BikeScript;
}
