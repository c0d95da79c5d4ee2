/*
 * Manages the player's vehicles as a scene singleton: purchase and repair, per-part damage, engine
 * heat, fire and water intake, and the speed, distance and warning HUD. Update runs the active
 * vehicle's status pass each in-game frame, and every tenth frame folds summed speed into miles,
 * fuel use and stuck checks. DamageVehicle routes hits by angle to DamageCar or DamageBike, which
 * lower part health in the save record. ActiveVehicleId indexes both Vehicles and the save list,
 * so Start orders the list before its own lookups. Car dents are queued, byte-packed by a
 * coroutine and unpacked by RestoreVehicleDamage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleManager : MonoBehaviour
{
    /// <summary>
    /// Selects which status pass, damage model, status UI container and audio components apply to a
    /// vehicle.
    /// </summary>
    public enum VehicleTypes
    {
        Car,
        Bike
    }
    /// <summary>
    /// Assigned in Awake to the first instance that wakes; a later instance leaves it unchanged.
    /// </summary>
    public static VehicleManager Instance;
    public UILabel IngameSpeedometerLabel;
    public UILabel IngameTotalDriveDistanceLabel;
    public UIWidget IngameSpeedometerInnerBar;
    public GameObject AngryComment;
    public UILabel AngryCommentLabel;
    public UISpriteAnimation AngryCommentAnimation;
    public GameObject RepairButtonWrench;
    /// <summary>
    /// Seconds accumulated only while PlayWarningTone is being called; reaching 0.5 plays one beep
    /// and resets it, so the tone repeats twice a second while the engine burns.
    /// </summary>
    private float TimeSinceLastWarningTone = 0;
    /// <summary>
    /// Seconds left before another cooldown-gated hit can register. DamageVehicle sets it to 1 and
    /// Update counts it down to 0; hits passed without UseCooldown neither check nor set it.
    /// </summary>
    private float DamageCooldown = 0;
    private int LastSpeed = -1;
    private string LastDriveDistance;

    /// <summary>
    /// Last rigid-body state, captured each FixedUpdate while in game and used by
    /// RestoreLastPlayerVelocities to put the vehicle back on its previous course.
    /// </summary>
    private Vector3 LastVelocity;
    private Vector3 LastAngularVelocity;
    private Vector3 LastPosition;
    /// <summary>
    /// Starts at 20 so the first collision alert can appear straight away, since
    /// PlayerCollisionRegistered requires at least 20 seconds here.
    /// </summary>
    private float TimeSinceAngryOnScreen = 20;
    /// <summary>
    /// Sum of the raw speed readings of each frame since the last flush, not yet a distance;
    /// UpdateCar and UpdateBike turn it into miles every tenth frame and zero it.
    /// </summary>
    private float DriveDistanceSinceLastFlush = 0;
    /// <summary>
    /// Frame counter shared by Update's on-foot proximity check and the in-vehicle flush. Update
    /// increments it after either path and each path resets it on reaching 10, so each runs every
    /// tenth frame, while the speed HUD refreshes on even values.
    /// </summary>
    private int FramesSinceLastFlush = 0;
    /// <summary>
    /// Whether the return-to-vehicle tween group was last switched on, so the group is toggled only
    /// when the player crosses the 5-unit radius.
    /// </summary>
    private bool IsNearVehicle = false;
    /// <summary>
    /// Seconds the collision alert has been visible; the flush hides the alert once this reaches 5.
    /// IsAngryOnScreen mirrors the alert's active state.
    /// </summary>
    private float AngryOnScreenTime = 0;
    private bool IsAngryOnScreen = false;
    /// <summary>
    /// Vehicle id carried from PromptPurchaseVehicle to the confirm or cancel callback of its
    /// popup, which receive no arguments.
    /// </summary>
    private int LastPromptedVehiclePurchaseId = 0;
    public GameObject WalkingReturnToVehicleButton;
    public GameObject WalkingReturnToVehicleSelectionButton;
    /// <summary>
    /// Bullet collider state: whether Update keeps the collider on the active body, and which
    /// vehicle id its mesh was taken from; the starting -1 makes the first SetBulletCollider call
    /// assign a mesh.
    /// </summary>
    private bool VehicleBulletColliderFollowVehicle = false;
    private int BulletColliderVehicleId = -1;

    /// <summary>
    /// Vehicle definitions in selection order. A list index is the vehicle id used for
    /// PlayerVehicleData, LastSelectedVehicleID and ActiveVehicleId, so reordering the list changes
    /// which save record each vehicle reads.
    /// </summary>
    public List<VehicleData> Vehicles = new List<VehicleData>();
    /// <summary>
    /// Sprite and tween references recoloured by UpdateVehicleDamageUI; OnVehicleChanged shows only
    /// the container matching the active vehicle's type.
    /// </summary>
    public CarStatusUIParts CarStatusUI = new CarStatusUIParts();
    public BikeStatusUIParts BikeStatusUI = new BikeStatusUIParts();
    /// <summary>
    /// Candidate rider skins; Start picks one at random per session and applies it to every car's
    /// player model. With an empty list the index lookup in Start throws.
    /// </summary>
    public List<Material> PlayerSkinMaterials = new List<Material>();

    /// <summary>
    /// Mesh collider kept apart from the vehicle; SetBulletCollider gives it the active body's mesh
    /// and Update moves it onto the body each frame while following is on.
    /// </summary>
    public MeshCollider VehicleBulletCollider;
    /// <summary>
    /// Parallel queues of vertex ids and their displacements; entry i of one belongs with entry i
    /// of the other. The recording coroutine works on these same lists and removes only the prefix
    /// it processed, so hits added meanwhile wait for the next run.
    /// </summary>
    private List<int> PendingVertIds = new List<int>();
    private List<Vector3> PendingMeshDamage = new List<Vector3>();
    /// <summary>
    /// Bit weights from the high end down, used by FloatToByte and ByteToFloat; only the first
    /// seven are read, so the final weight of 1 never takes part.
    /// </summary>
    private int[] BinaryMultiTable = new int[] { 128, 64, 32, 16, 8, 4, 2, 1 };
    /// <summary>
    /// Displacement magnitude that packs to 254, the largest value the seven weights 128 down to 2
    /// can sum to; larger magnitudes saturate there.
    /// </summary>
    private float MaxValue = 5.0f;
    /// <summary>
    /// True from when a recording coroutine starts until it finishes or is cancelled;
    /// AttemptRecordVehicleDamage will not start a second one meanwhile.
    /// </summary>
    private bool IsDamageCalculationRunning = false;
    private Coroutine DamageRoutine;

    #region "Properties"
    /// <summary>
    /// Index of the vehicle the player uses, into both Vehicles and PlayerVehicleData; it starts at
    /// 0 and is changed by OnVehicleChanged.
    /// </summary>
    public int ActiveVehicleId { get; set; }
    /// <summary>
    /// Lifetime miles, loaded from and saved to the DriveDistance PlayerPrefs key, and checked by
    /// HasEnoughMiles. TotalDriveDistanceSession receives the same amounts but starts from zero.
    /// </summary>
    public float TotalDriveDistance { get; set; }
    public float TotalDriveDistanceSession { get; set; }
    /// <summary>
    /// Seconds without any driven wheel on the ground, summed in ten-frame steps; three seconds
    /// raise the reset-vehicle button and a grounded flush clears it.
    /// </summary>
    public float TotalTimeNotGrounded { get; set; }
    #endregion

    /// <summary>
    /// Called every frame while the engine burns, so the timer only advances during those calls.
    /// </summary>
    public void PlayWarningTone()
    {
        TimeSinceLastWarningTone += UnityEngine.Time.deltaTime;
        if (TimeSinceLastWarningTone >= 0.5f)
        {
            TimeSinceLastWarningTone = 0;

            AudioSource WarningToneEmitter = null;
            VehicleData ActiveVehicle = GetActiveVehicle();

            switch (ActiveVehicle.VehicleType)
            {
                case VehicleTypes.Car:
                    WarningToneEmitter = ActiveVehicle.CarScript.SelfVehicleAudio.WarningTone;
                    break;
                // Bikes have no warning tone source, so the emitter stays null and only the timer
                // cycles.
                case VehicleTypes.Bike:
                    break;
            }

            if (WarningToneEmitter != null)
            {
                WarningToneEmitter.Play();
            }
        }
    }

    /// <summary>
    /// Recolours just the status parts a hit on Section can change, reading health from the active
    /// vehicle's save record; wheels belong to two sections, so either neighbouring section
    /// refreshes them.
    /// </summary>
    public void UpdateVehicleDamageUI(DamageSections Section)
    {
        VehicleTypes ActiveVehicleType = GetActiveVehicle().VehicleType;

        switch (ActiveVehicleType)
        {
            case VehicleTypes.Car:
                CarStatusData Stats = GetActiveVehicleSaveData().CarDamage;
                switch (Section)
                {
                    case DamageSections.Front:
                        CarStatusUI.FrontBumper.color = CalculateDamageColour(Stats.FrontBumper);
                        CarStatusUI.Radiator.color = CalculateDamageColour(Stats.Radiator);
                        CarStatusUI.Engine.color = CalculateDamageColour(Stats.Engine);
                        CarStatusUI.FLWheel.color = CalculateDamageColour(Stats.FLWheel);
                        CarStatusUI.FRWheel.color = CalculateDamageColour(Stats.FRWheel);
                        break;
                    case DamageSections.Left:
                        CarStatusUI.FLWheel.color = CalculateDamageColour(Stats.FLWheel);
                        CarStatusUI.LeftDoor.color = CalculateDamageColour(Stats.LeftDoor);
                        CarStatusUI.RLWheel.color = CalculateDamageColour(Stats.RLWheel);
                        break;
                    case DamageSections.Rear:
                        CarStatusUI.RLWheel.color = CalculateDamageColour(Stats.RLWheel);
                        CarStatusUI.LeftBumper.color = CalculateDamageColour(Stats.LeftBumper);
                        CarStatusUI.Exhaust.color = CalculateDamageColour(Stats.Exhaust);
                        CarStatusUI.FuelTank.color = CalculateDamageColour(Stats.FuelTank);
                        CarStatusUI.RightBumper.color = CalculateDamageColour(Stats.RightBumper);
                        CarStatusUI.RRWheel.color = CalculateDamageColour(Stats.RRWheel);
                        break;
                    case DamageSections.Right:
                        CarStatusUI.FRWheel.color = CalculateDamageColour(Stats.FRWheel);
                        CarStatusUI.RightDoor.color = CalculateDamageColour(Stats.RightDoor);
                        CarStatusUI.RRWheel.color = CalculateDamageColour(Stats.RRWheel);
                        break;
                }
                break;
            case VehicleTypes.Bike:
                BikeStatusData BikeStats = GetActiveVehicleSaveData().BikeDamage;
                // The bike panel shows one side view, so a hit from either side refreshes the same
                // parts.
                switch (Section)
                {
                    case DamageSections.Front:
                        BikeStatusUI.FrontWheel.color = CalculateDamageColour(BikeStats.FrontWheel);
                        BikeStatusUI.Handlebars.color =  CalculateDamageColour(BikeStats.Handlebars);
                        BikeStatusUI.Engine.color = CalculateDamageColour(BikeStats.Engine);
                        break;
                    case DamageSections.Left:
                    case DamageSections.Right:
                        BikeStatusUI.Handlebars.color =  CalculateDamageColour(BikeStats.Handlebars);
                        BikeStatusUI.Engine.color = CalculateDamageColour(BikeStats.Engine);
                        BikeStatusUI.CoolingFan.color = CalculateDamageColour(BikeStats.CoolingFan);
                        BikeStatusUI.RearBody.color = CalculateDamageColour(BikeStats.RearBike);
                        BikeStatusUI.Exhaust.color = CalculateDamageColour(BikeStats.Exhaust);
                        break;
                    case DamageSections.Rear:
                        BikeStatusUI.RearWheel.color = CalculateDamageColour(BikeStats.RearWheel);
                        BikeStatusUI.Exhaust.color = CalculateDamageColour(BikeStats.Exhaust);
                        BikeStatusUI.RearBody.color = CalculateDamageColour(BikeStats.RearBike);
                        BikeStatusUI.CoolingFan.color = CalculateDamageColour(BikeStats.CoolingFan);
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// Per-frame bike simulation, using the cooling fan to shed heat and the bike's forward speed
    /// limit as full speed. Nothing runs once the save record is marked destroyed, which is how an
    /// explosion or hydrolock stops further updates.
    /// </summary>
    private void UpdateBikeStatus()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        VehicleStore VehicleSaveData = GetActiveVehicleSaveData();
        BikeStatusData Stats = VehicleSaveData.BikeDamage;

        if (!VehicleSaveData.IsDestroyed)
        {
            // Cooling: the fan removes 10 degrees per second at health 1, and any hydrolock adds a
            // flat 0.5 per frame that is not scaled by frame time.
            Stats.EngineTemperature -= Stats.CoolingFan * 10.0f * UnityEngine.Time.deltaTime + (Stats.Hydrolock > 0.0f ? 0.5f : 0.0f);
            // Heating follows the speed ratio, from -7 per second at rest to +5 at the limit,
            // since Lerp clamps the ratio to 0..1. At full speed with the fan at 0.2 the net is 5
            // - 2 = +3 per second, passing 100 from 0 in about 33 seconds; with the fan at 1 the
            // net stays negative.
            Stats.EngineTemperature += Mathf.Lerp(-7, 5, ActiveVehicle.BikeScript.Speed / ActiveVehicle.BikeScript.BikeSettings.LimitForwardSpeed) * UnityEngine.Time.deltaTime;
            // Held between 0 and 150 so a long cool-down or overheat cannot run past those bounds.
            Stats.EngineTemperature = Mathf.Clamp(Stats.EngineTemperature, 0.0f, 150);

            // Overheating costs one engine point per minute and refreshes the front section, where
            // the engine is shown.
            if (Stats.EngineTemperature >= 100.0f)
            {
                //First time overheating, inform the user
                if (!SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint)
                {
                    // The hint flag is saved at once, so the tip appears only once per saved
                    // profile, even across restarts.
                    IngameMessageManager.Instance.ShowMessage("Tip: [c]The engine is overheating![/c] The radiator is badly damaged and you've drove at full speed for a while! Stop the bike and let it cool down!", 7.0f, 0.5f, true);
                    SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint = true;
                    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                }

                // Warning lights share one pattern: start the tween when the condition appears,
                // and when it clears, disable the tween and reset the icon to its dim alpha of
                // 0.196.
                if (!BikeStatusUI.TemperatureWarningTween.enabled)
                {
                    BikeStatusUI.TemperatureWarningTween.PlayForward();
                }

                Stats.Engine -= (UnityEngine.Time.deltaTime / 60);
                UpdateVehicleDamageUI(DamageSections.Front);

            }
            else if (BikeStatusUI.TemperatureWarningTween.enabled)
            {
                BikeStatusUI.TemperatureWarningTween.enabled = false;
                BikeStatusUI.TemperatureWarning.color = new Color(1.0f,1.0f,1.0f,0.196f);
            }

            // Below zero the engine loses a further point every 30 seconds on its own, so a
            // burning engine heads for explosion without more hits; engine health is never clamped
            // in the status pass and can go negative.
            if (Stats.Engine <= 0)
            {
                Stats.Engine -= UnityEngine.Time.deltaTime / 30;
            }

            if (ActiveVehicle.DamageSmoke != null)
            {
                // Smoke starts at 0.75 engine health with EmitRate = clamp01(1 - Engine): at
                // Engine 0.5 it emits 1 particle per second, coloured halfway from white to gray.
                const float CutOffPoint = 0.75f;
                if (Stats.Engine <= CutOffPoint)
                {
                    float EmitRate = Mathf.Clamp01(1 - Stats.Engine);
                    ActiveVehicle.DamageSmokeEmission.rateOverTime = new ParticleSystem.MinMaxCurve(EmitRate * 2.0f);
                    ActiveVehicle.DamageSmokeMain.startColor = new ParticleSystem.MinMaxGradient { color = Color.Lerp(Color.white, Color.gray, EmitRate) };
                }
            }

            if (ActiveVehicle.DamageFire != null)
            {
                if (Stats.Engine <= 0)
                {
                    // Fire scales from 0 at Engine 0 to full at -0.5: at Engine -0.25 InverseLerp
                    // gives 0.5, so the burning sound plays at volume 0.5 and fire emits 2.5
                    // particles per second.
                    float EmitRate = Mathf.InverseLerp(0, -0.5f, Stats.Engine);
                    if (ActiveVehicle.BikeScript.BikeSounds.BurningSound != null)
                    {
                        if (!ActiveVehicle.BikeScript.BikeSounds.BurningSound.isPlaying)
                        {
                            ActiveVehicle.BikeScript.BikeSounds.BurningSound.Play();
                        }
                        ActiveVehicle.BikeScript.BikeSounds.BurningSound.volume = EmitRate;
                    }
                    PlayWarningTone();
                    ActiveVehicle.DamageFireEmission.rateOverTime = new ParticleSystem.MinMaxCurve(EmitRate * 5.0f);
                }
            }

            if (ActiveVehicle.DamageExplosion != null)
            {
                // Engine -0.5 is the explosion point. From 0 it takes 15 seconds at 1/30 per
                // second, or 10 seconds if the engine is also overheating (1/30 + 1/60 per
                // second). A vehicle without a DamageExplosion object skips this and keeps
                // burning.
                if (Stats.Engine <= -0.5f)
                {
                    OnVehicleDestroyed(ActiveVehicle, true);
                }
            }

            if (Stats.Engine <= 0)
            {
                if (!BikeStatusUI.EngineWarningTween.enabled)
                {
                    BikeStatusUI.EngineWarningTween.PlayForward();
                }
            }
            else if (BikeStatusUI.EngineWarningTween.enabled)
            {
                BikeStatusUI.EngineWarningTween.enabled = false;
                BikeStatusUI.EngineWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            // The fuel light comes on when FuelManager reports 0.1 or less remaining.
            if (FuelManager.Instance.RemainingFuel <= 0.1f)
            {
                if (!BikeStatusUI.FuelWarningTween.enabled)
                {
                    BikeStatusUI.FuelWarningTween.PlayForward();
                }
            }
            else if (BikeStatusUI.FuelWarningTween.enabled)
            {
                BikeStatusUI.FuelWarningTween.enabled = false;
                BikeStatusUI.FuelWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            // The traction light uses a skid threshold of 0.1, while the drift camera in
            // UpdateBike reacts at 0.
            if (ActiveVehicle.BikeScript.BikeSkidmarks.IsTiresSkidding(0.1f))
            {
                if (!BikeStatusUI.TractionControlWarningTween.enabled)
                {
                    BikeStatusUI.TractionControlWarningTween.PlayForward();
                }
            }
            else if (BikeStatusUI.TractionControlWarningTween.enabled)
            {
                BikeStatusUI.TractionControlWarningTween.enabled = false;
                BikeStatusUI.TractionControlWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            // The quick-repair wrench is offered only outside police missions once the engine is
            // at 0.75 or below, and is hidden as soon as a mission starts or health rises above
            // that.
            if (!PoliceMissionManager.Instance.IsInMission)
            {
                if (Stats.Engine <= 0.75f)
                {
                    if (!SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint)
                    {
                        IngameMessageManager.Instance.ShowMessage("Tip: [c]Your bike is badly damaged![/c] Quick repair by tapping the flashing wrench on the bike damage status! (Not available during missions!)", 7.0f, 0.5f, true);
                        SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint = true;
                        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                    }

                    if (!RepairButtonWrench.activeSelf)
                    {
                        RepairButtonWrench.SetActive(true);
                    }
                }
                else if (RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(false);
                }
            }
            else
            {
                if (RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(false);
                }
            }

            // At full hydrolock the vehicle is destroyed without an explosion. Below that the
            // level drains by 0.25 per second, floored at 0: a reading of 0.6 shows 60% and clears
            // in 2.4 seconds if no more water is added.
            if (Stats.Hydrolock >= 1.0f)
            {
                IngameMessageManager.Instance.ShowMessage("Vehicle hydrolocked!\n[c]Engine destroyed by water![/c]", 3);
                OnVehicleDestroyed(ActiveVehicle, false);
            }
            else if (Stats.Hydrolock > 0.0f)
            {
                IngameMessageManager.Instance.ShowMessage("Vehicle hydrolocking! (" + Mathf.RoundToInt(Stats.Hydrolock * 100) + "%)\n[c]Exit the water immediately![/c]", 0.5f);
                Stats.Hydrolock = (Stats.Hydrolock - UnityEngine.Time.deltaTime * 0.25f) <= 0.0f ? 0.0f : Stats.Hydrolock - UnityEngine.Time.deltaTime * 0.25f;
            }
        }
    }

    /// <summary>
    /// Car counterpart of UpdateBikeStatus: the radiator takes the cooling role and speed is
    /// measured against the car's raw max speed, while the thresholds, lights, fire, explosion and
    /// hydrolock steps run in the same order.
    /// </summary>
    private void UpdateCarStatus()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        VehicleStore VehicleSaveData = GetActiveVehicleSaveData();
        CarStatusData Stats = VehicleSaveData.CarDamage;
        
        if (!VehicleSaveData.IsDestroyed)
        {
            Stats.EngineTemperature -= Stats.Radiator * 10.0f * UnityEngine.Time.deltaTime + (Stats.Hydrolock > 0.0f ? 0.5f : 0.0f);
            // If GetSpeed reports a negative value, Lerp clamps the ratio to 0 and the engine
            // cools as if at rest.
            Stats.EngineTemperature += Mathf.Lerp(-7,5,ActiveVehicle.CarScript.GetSpeed() / ActiveVehicle.CarScript.GetRawMaxSpeed()) * UnityEngine.Time.deltaTime;
            Stats.EngineTemperature = Mathf.Clamp(Stats.EngineTemperature, 0.0f, 150);

            if (Stats.EngineTemperature >= 100.0f)
            {
                //First time overheating, inform the user
                if (!SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint)
                {
                    IngameMessageManager.Instance.ShowMessage("Tip: [c]The engine is overheating![/c] The radiator is badly damaged and you've drove at full speed for a while! Stop the vehicle and let it cool down!", 7.0f, 0.5f, true);
                    SaveDataManager.Instance.PlayerAnalytics.HasHadEngineTemperatureHint = true;
                    SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                }

                if (!CarStatusUI.TemperatureWarningTween.enabled)
                {
                    CarStatusUI.TemperatureWarningTween.PlayForward();
                }

                Stats.Engine -= (UnityEngine.Time.deltaTime / 60);
                UpdateVehicleDamageUI(DamageSections.Front);

            }
            else if (CarStatusUI.TemperatureWarningTween.enabled)
            {
                CarStatusUI.TemperatureWarningTween.enabled = false;
                CarStatusUI.TemperatureWarning.color = new Color(1.0f,1.0f,1.0f,0.196f);
            }

            if (Stats.Engine <= 0)
            {
                Stats.Engine -= UnityEngine.Time.deltaTime / 30;
            }

            if (ActiveVehicle.DamageSmoke != null)
            {
                const float CutOffPoint = 0.75f;
                if (Stats.Engine <= CutOffPoint)
                {
                    float EmitRate = Mathf.Clamp01(1 - Stats.Engine);
                    ActiveVehicle.DamageSmokeEmission.rateOverTime = new ParticleSystem.MinMaxCurve(EmitRate * 2.0f);
                    ActiveVehicle.DamageSmokeMain.startColor = new ParticleSystem.MinMaxGradient { color = Color.Lerp(Color.white, Color.gray, EmitRate) };
                }
            }

            if (ActiveVehicle.DamageFire != null)
            {
                if (Stats.Engine <= 0)
                {
                    float EmitRate = Mathf.InverseLerp(0, -0.5f, Stats.Engine);
                    if (ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound != null)
                    {
                        if (!ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.isPlaying)
                        {
                            ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.Play();
                        }
                        ActiveVehicle.CarScript.SelfVehicleAudio.BurningSound.volume = EmitRate;
                    }
                    PlayWarningTone();
                    ActiveVehicle.DamageFireEmission.rateOverTime = new ParticleSystem.MinMaxCurve(EmitRate * 5.0f);
                }
            }

            if (ActiveVehicle.DamageExplosion != null)
            {
                if (Stats.Engine <= -0.5f)
                {
                    OnVehicleDestroyed(ActiveVehicle, true);
                }
            }

            if (Stats.Engine <= 0)
            {
                if (!CarStatusUI.EngineWarningTween.enabled)
                {
                    CarStatusUI.EngineWarningTween.PlayForward();
                }
            }
            else if (CarStatusUI.EngineWarningTween.enabled)
            {
                CarStatusUI.EngineWarningTween.enabled = false;
                CarStatusUI.EngineWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            if (FuelManager.Instance.RemainingFuel <= 0.1f)
            {
                if (!CarStatusUI.FuelWarningTween.enabled)
                {
                    CarStatusUI.FuelWarningTween.PlayForward();
                }
            }
            else if (CarStatusUI.FuelWarningTween.enabled)
            {
                CarStatusUI.FuelWarningTween.enabled = false;
                CarStatusUI.FuelWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            if (ActiveVehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0.1f))
            {
                if (!CarStatusUI.TractionControlWarningTween.enabled)
                {
                    CarStatusUI.TractionControlWarningTween.PlayForward();
                }
            }
            else if (CarStatusUI.TractionControlWarningTween.enabled)
            {
                CarStatusUI.TractionControlWarningTween.enabled = false;
                CarStatusUI.TractionControlWarning.color = new Color(1.0f, 1.0f, 1.0f, 0.196f);
            }

            if (!PoliceMissionManager.Instance.IsInMission)
            {
                if (Stats.Engine <= 0.75f)
                {
                    if (!SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint)
                    {
                        IngameMessageManager.Instance.ShowMessage("Tip: [c]Your vehicle is badly damaged![/c] Quick repair by tapping the flashing wrench on the vehicle status! (Not available during missions!)", 7.0f, 0.5f, true);
                        SaveDataManager.Instance.PlayerAnalytics.HasHadIngameRepairHint = true;
                        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                    }

                    if (!RepairButtonWrench.activeSelf)
                    {
                        RepairButtonWrench.SetActive(true);
                    }
                }
                else if (RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(false);
                }
            }
            else
            {
                if (RepairButtonWrench.activeSelf)
                {
                    RepairButtonWrench.SetActive(false);
                }
            }

            if (Stats.Hydrolock >= 1.0f)
            {
                IngameMessageManager.Instance.ShowMessage("Vehicle hydrolocked!\n[c]Engine destroyed by water![/c]", 3);
                OnVehicleDestroyed(ActiveVehicle, false);
            }
            else if (Stats.Hydrolock > 0.0f)
            {
                IngameMessageManager.Instance.ShowMessage("Vehicle hydrolocking! (" + Mathf.RoundToInt(Stats.Hydrolock * 100) + "%)\n[c]Exit the water immediately![/c]", 0.5f);
                Stats.Hydrolock = (Stats.Hydrolock - UnityEngine.Time.deltaTime * 0.25f) <= 0.0f ? 0.0f : Stats.Hydrolock - UnityEngine.Time.deltaTime * 0.25f;
            }
        }
    }

    /// <summary>
    /// Adds water to the active vehicle's hydrolock level, capped at 1; the status pass then drains
    /// it, or destroys the vehicle once it reaches 1. A negative Amount lowers the level with no
    /// floor here.
    /// </summary>
    public void HydrolockVehicle(float Amount)
    {
        VehicleStore VehicleSaveData = GetActiveVehicleSaveData();

        switch (GetActiveVehicle().VehicleType)
        {
            case VehicleTypes.Car:
                CarStatusData Stats = VehicleSaveData.CarDamage;
                Stats.Hydrolock = (Stats.Hydrolock + Amount) >= 1.0f ? 1.0f : Stats.Hydrolock + Amount;
                break;
            case VehicleTypes.Bike:
                BikeStatusData BikeStats = VehicleSaveData.BikeDamage;
                BikeStats.Hydrolock = (BikeStats.Hydrolock + Amount) >= 1.0f ? 1.0f : BikeStats.Hydrolock + Amount;
                break;
        }
    }

    /// <summary>
    /// Entry point for impacts. DamageAngle is in degrees around the vehicle, with 0 or 360 at the
    /// front, 90 at the right door and 270 at the left door in DamageCar; DamageAmount is scaled
    /// down by the vehicle's armour before being routed by type.
    /// </summary>
    public void DamageVehicle(float DamageAngle, float DamageAmount, bool UseCooldown = false)
    {
        // With UseCooldown, at most one hit per second registers and a blocked hit returns before
        // any damage.
        if (UseCooldown)
        {
            if (DamageCooldown > 0)
            {
                return;
            }
            DamageCooldown = 1.0f;
        }

        VehicleData ActiveVehicle = GetActiveVehicle();
        // Armour divides the hit: with Strength 2 an incoming 0.9 becomes 0.9 / 3 = 0.3. A
        // Strength of 0 yields an infinite amount for any non-zero hit.
        DamageAmount = DamageAmount / (ActiveVehicle.Strength * 1.5f);

        // One wrap each way: -30 becomes 330 and 400 becomes 40, but an angle below -360 or above
        // 720 stays outside 0..360 and then matches no branch in either damage method.
        if (DamageAngle < 0)
        {
            DamageAngle += 360;
        }

        if (DamageAngle > 360)
        {
            DamageAngle -= 360;
        }

        switch (GetActiveVehicle().VehicleType)
        {
            case VehicleTypes.Car:
                DamageCar(ActiveVehicle, DamageAngle, DamageAmount);
                break;
            case VehicleTypes.Bike:
                DamageBike(ActiveVehicle, DamageAngle, DamageAmount);
                break;

        }
    }

    /// <summary>
    /// Bike damage works in layers: the part facing the hit absorbs the full amount and shields the
    /// parts behind it by its own health, so an outer part at health 1 passes nothing inward.
    /// </summary>
    private void DamageBike(VehicleData ActiveVehicle, float DamageAngle, float DamageAmount)
    {
        BikeStatusData Stats = GetActiveVehicleSaveData().BikeDamage;

        // Front arc 290..360 and 0..70. With FrontWheel 0.5, Handlebars 0.5 and amount 0.4, Engine
        // loses 0.25 × 0.4 / 1.75 ≈ 0.057, Handlebars lose 0.2 to reach 0.3, and FrontWheel falls
        // to 0.1; inner parts are hit first, so they use the wheel's health from before this hit.
        if (DamageAngle >= 290 && DamageAngle <= 360 || DamageAngle >= 0 && DamageAngle <= 70)
        {
            Stats.Engine -= ((1f - Stats.FrontWheel) * (1f - Stats.Handlebars) * DamageAmount / 1.75f);
            Stats.Handlebars -= ( (1 - Stats.FrontWheel) * DamageAmount);
            Stats.FrontWheel -= DamageAmount;

            // Engine is left unclamped so damage can push it below zero toward fire and explosion;
            // the parts just changed are held in 0..1.
            Stats.Handlebars = Mathf.Clamp01(Stats.Handlebars);
            Stats.FrontWheel = Mathf.Clamp01(Stats.FrontWheel);
            UpdateVehicleDamageUI(DamageSections.Front);
        }
        else if ((DamageAngle > 250 && DamageAngle < 290) || (DamageAngle > 70 && DamageAngle < 110))
        {
            // Both sides of the bike share one branch and refresh as Left, which also updates the
            // right-hand UI parts. Example: at 260 degrees, RotationLeft is 0 and RotationRight
            // is 0.5.
            float RotationLeft = DamageAngle > 250 && DamageAngle < 290 ? Mathf.InverseLerp(270,290,DamageAngle) : Mathf.InverseLerp(90,70, DamageAngle);
            // Each side is weighted by closeness to the branch edges: the front-facing weight
            // rises toward 70 or 290, the rear-facing one toward 110 or 250, and both are 0 at
            // exactly 90 or 270.
            float RotationRight = DamageAngle > 250 && DamageAngle < 290 ? Mathf.InverseLerp(270,250,DamageAngle) : Mathf.InverseLerp(90,110, DamageAngle);
            Stats.Engine -= ((1f - Stats.FrontWheel) * (1f - Stats.Handlebars) * DamageAmount * RotationLeft / 1.75f);
            Stats.Handlebars -= ( (1 - Stats.FrontWheel) * DamageAmount * RotationLeft);
            Stats.CoolingFan -=  ((1 - Stats.RearWheel) * (1 - Stats.Exhaust) * (1 - Stats.RearBike) * DamageAmount * RotationRight);
            Stats.RearBike -= ((1 - Stats.RearWheel) * (1 - Stats.Exhaust) * DamageAmount * RotationRight);
            Stats.Exhaust -= ( (1 - Stats.RearWheel) * DamageAmount * RotationRight);

            Stats.Handlebars = Mathf.Clamp01(Stats.Handlebars);
            Stats.CoolingFan = Mathf.Clamp01(Stats.CoolingFan);
            Stats.RearBike = Mathf.Clamp01(Stats.RearBike);
            Stats.Exhaust = Mathf.Clamp01(Stats.Exhaust);

            UpdateVehicleDamageUI(DamageSections.Left);
        }
        else if (DamageAngle >= 110 && DamageAngle <= 350)
        {
            Stats.CoolingFan -=  ((1 - Stats.RearWheel) * (1 - Stats.Exhaust) * (1 - Stats.RearBike) * DamageAmount);
            Stats.RearBike -= ((1 - Stats.RearWheel) * (1 - Stats.Exhaust) * DamageAmount);
            Stats.Exhaust -= ((1 - Stats.RearWheel) * DamageAmount);
            Stats.RearWheel -= DamageAmount;

            Stats.CoolingFan = Mathf.Clamp01(Stats.CoolingFan);
            Stats.RearBike = Mathf.Clamp01(Stats.RearBike);
            Stats.Exhaust = Mathf.Clamp01(Stats.Exhaust);
            Stats.RearWheel = Mathf.Clamp01(Stats.RearWheel);
            UpdateVehicleDamageUI(DamageSections.Rear);
        }

    }

    /// <summary>
    /// Car damage splits the body into four arcs. Parts facing the hit take the full amount and
    /// shield the parts behind them, and on the side and rear arcs any health pushed below zero
    /// reaches the engine at one thirtieth.
    /// </summary>
    private void DamageCar(VehicleData ActiveVehicle, float DamageAngle, float DamageAmount)
    {
        CarStatusData Stats = GetActiveVehicleSaveData().CarDamage;
       
        // Front arc: the bumper shields the radiator, and both shield the engine, as on the bike.
        if (DamageAngle >= 290 && DamageAngle <= 360 || DamageAngle >= 0 && DamageAngle <= 70)
        {
            Stats.Engine -= ((1f - Stats.FrontBumper) * (1f - Stats.Radiator) * DamageAmount / 1.75f);
            Stats.Radiator -= ((1f - Stats.FrontBumper) * DamageAmount);          

            // Wheel weights grow toward the arc's edges: 0 head-on at 0 or 360, and 1 at 290 for
            // the front-left and at 70 for the front-right. At 325, with the bumper at 1 and
            // amount 0.2, FLWheel loses (1 - 0.5) × 0.2 × 0.5 = 0.05; the bumper is lowered only
            // after the wheels have read it.
            float DamageModifierLeft = DamageAngle >= 290 ? Mathf.InverseLerp(360,290, DamageAngle) : 0;
            float DamageModifierRight = DamageAngle <= 70 ? Mathf.InverseLerp(0,70, DamageAngle) : 0;

            Stats.FLWheel -= ((1f - (Stats.FrontBumper / 2f)) * DamageAmount * DamageModifierLeft);
            Stats.FRWheel -= ((1f - (Stats.FrontBumper / 2f)) * DamageAmount * DamageModifierRight);
            Stats.FrontBumper -= DamageAmount;

            Stats.Radiator = Mathf.Clamp01(Stats.Radiator);
            Stats.FLWheel  = Mathf.Clamp01(Stats.FLWheel);
            Stats.FRWheel  = Mathf.Clamp01(Stats.FRWheel);
            Stats.FrontBumper = Mathf.Clamp01(Stats.FrontBumper);

            UpdateVehicleDamageUI(DamageSections.Front);
        }
        else if (DamageAngle > 250 && DamageAngle < 290)
        {
            float DamageModifierLeft = Mathf.InverseLerp(270, 290, DamageAngle);
            float DamageModifierRight = Mathf.InverseLerp(270, 250, DamageAngle);
            Stats.FLWheel -= ((1f - (Stats.FrontBumper / 2f)) * DamageAmount * DamageModifierLeft);
            Stats.RLWheel -= ((1f - (Stats.LeftBumper / 2f)) * DamageAmount * DamageModifierRight);
            Stats.LeftDoor -= DamageAmount;

            // Overflow below zero is collected before clamping, since clamping would erase it.
            // With LeftDoor at 0.1 and amount 0.4 the door reaches -0.3, so the engine loses 0.3 /
            // 30 = 0.01.
            float Deficit = 0;
            if (Stats.FLWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.FLWheel);
            }
            if (Stats.RLWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.RLWheel);
            }
            if (Stats.LeftDoor < 0)
            {
                Deficit += Mathf.Abs(Stats.LeftDoor);
            }

            Stats.FLWheel  = Mathf.Clamp01(Stats.FLWheel);
            Stats.RLWheel  = Mathf.Clamp01(Stats.RLWheel);
            Stats.LeftDoor = Mathf.Clamp01(Stats.LeftDoor);

            UpdateVehicleDamageUI(DamageSections.Left);
            // The front section is refreshed only when overflow reached the engine, whose
            // indicator lives there.
            if (Deficit != 0)
            {
                Stats.Engine -= Deficit / 30;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
        else if (DamageAngle >= 110 && DamageAngle <= 250)
        {
            // The fuel tank reads the exhaust's health from before this hit, since the exhaust is
            // lowered further down.
            Stats.FuelTank -= ((1f - Stats.Exhaust) * DamageAmount);
            float DamageModifierLeft = Mathf.InverseLerp(180, 250, DamageAngle);
            float DamageModifierRight = Mathf.InverseLerp(180, 110, DamageAngle);

            Stats.LeftBumper -= DamageAmount * DamageModifierLeft;
            Stats.RightBumper -= DamageAmount * DamageModifierRight;
            // The rear wheels read the bumpers after this hit has already lowered them, so a
            // bumper struck in the same call shields its wheel less.
            Stats.RLWheel -= ((1f - (Stats.LeftBumper / 2f)) * DamageAmount * DamageModifierLeft);
            Stats.RRWheel -= ((1f - (Stats.RightBumper / 2f)) * DamageAmount * DamageModifierRight);
            // Exhaust takes full damage at 180 degrees, and less toward either side.
            Stats.Exhaust -= DamageAmount * (1f - DamageModifierLeft) * (1f - DamageModifierRight);

            float Deficit = 0;
            if (Stats.FuelTank < 0)
            {
                Deficit += Mathf.Abs(Stats.FuelTank);
            }
            if (Stats.LeftBumper < 0)
            {
                Deficit += Mathf.Abs(Stats.LeftBumper);
            }
            if (Stats.RightBumper < 0)
            {
                Deficit += Mathf.Abs(Stats.RightBumper);
            }
            if (Stats.RLWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.RLWheel);
            }
            if (Stats.RRWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.RRWheel);
            }
            if (Stats.Exhaust < 0)
            {
                Deficit += Mathf.Abs(Stats.Exhaust);
            }

            Stats.FuelTank    = Mathf.Clamp01(Stats.FuelTank);
            Stats.LeftBumper  = Mathf.Clamp01(Stats.LeftBumper);
            Stats.RightBumper = Mathf.Clamp01(Stats.RightBumper);
            Stats.RLWheel     = Mathf.Clamp01(Stats.RLWheel);
            Stats.RRWheel     = Mathf.Clamp01(Stats.RRWheel);
            Stats.Exhaust     = Mathf.Clamp01(Stats.Exhaust);

            UpdateVehicleDamageUI(DamageSections.Rear);
            if (Deficit != 0)
            {
                Stats.Engine -= Deficit / 30;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
        else if (DamageAngle > 70 && DamageAngle < 110)
        {
            float DamageModifierLeft = Mathf.InverseLerp(90, 70, DamageAngle);
            float DamageModifierRight = Mathf.InverseLerp(90, 110, DamageAngle);
            Stats.FRWheel -= ((1f - (Stats.FrontBumper / 2f)) * DamageAmount * DamageModifierLeft);
            Stats.RRWheel -= ((1f - (Stats.RightBumper / 2f)) * DamageAmount * DamageModifierRight);
            Stats.RightDoor -= DamageAmount;

            float Deficit = 0;
            if (Stats.FRWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.FRWheel);
            }
            if (Stats.RRWheel < 0)
            {
                Deficit += Mathf.Abs(Stats.RRWheel);
            }
            if (Stats.RightDoor < 0)
            {
                Deficit += Mathf.Abs(Stats.RightDoor);
            }

            Stats.FRWheel  = Mathf.Clamp01(Stats.FRWheel);
            Stats.RRWheel  = Mathf.Clamp01(Stats.RRWheel);
            Stats.RightDoor = Mathf.Clamp01(Stats.RightDoor);

            UpdateVehicleDamageUI(DamageSections.Right);
            if (Deficit != 0)
            {
                Stats.Engine -= Deficit / 30;
                UpdateVehicleDamageUI(DamageSections.Front);
            }
        }
    }

    /// <summary>
    /// Maps health to a white-yellow-red tint. The inner Lerp reduces to plain damage (1 - health),
    /// so green equals health, while blue falls to 0 over the first quarter of damage: health 1
    /// gives white, 0.75 gives (1, 0.75, 0), 0.5 gives (1, 0.5, 0) and 0 gives red. Lerp clamping
    /// holds values outside 0..1 at the ends.
    /// </summary>
    private Color CalculateDamageColour(float HealthAmount)
    {
        float Green = Mathf.Lerp(1,0,Mathf.Lerp(0.25f, 1.25f, 1 - HealthAmount) - 0.25f);
        float Blue = Mathf.Lerp(1,0,Mathf.InverseLerp(0,0.25f, 1 - HealthAmount));
        return new Color(1,Green,Blue);
    }

    void Awake()
    {
        // Keeps the first instance; an extra manager leaves Instance pointing at the earlier one.
        Instance = (Instance == null) ? this : Instance;
    }

    /// <summary>
    /// Applies a per-player ordering of the selection list, chosen once at random and stored in
    /// analytics so it stays the same across sessions.
    /// </summary>
    private void SetVehicleOrder()
    {
        int OrderId = SaveDataManager.Instance.PlayerAnalytics.VehicleOrdering;
        // A value of 0 or less means no order was chosen yet: 1 or 2 is picked at roughly even
        // odds and saved at once.
        if (OrderId <= 0)
        {
            OrderId = UnityEngine.Random.value > 0.5f ? 1 : 2;
            SaveDataManager.Instance.PlayerAnalytics.VehicleOrdering = OrderId;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }

        switch (OrderId)
        {
            // Any id other than 2 keeps the authored order.
            default:
            case 1:
                break;
            case 2:
                //Swap each vehicle
                for (int i = 0; i < Vehicles.Count; i+=2)
                {
                    // Order 2 swaps neighbours in pairs: [A, B, C, D, E] becomes [B, A, D, C, E],
                    // and an odd last vehicle stays put.
                    if (Vehicles.Count > i + 1)
                    {
                        VehicleData TempData = Vehicles[i];
                        Vehicles[i] = Vehicles[i+1];
                        Vehicles[i+1] = TempData;
                    }
                }
                break;
        }

        // Lays out the selection dummies and lock overlays at x = list index, so the screen
        // matches the final order.
        for (int i = 0; i < Vehicles.Count; i++)
        {
            Vector3 PosA = Vehicles[i].VehicleSelectUIDummy.transform.localPosition;
            Vector3 PosB = Vehicles[i].VehicleSelectLockOverlay.transform.localPosition;
            PosA.x = i;
            PosB.x = i;
            Vehicles[i].VehicleSelectUIDummy.transform.localPosition = PosA;
            Vehicles[i].VehicleSelectLockOverlay.transform.localPosition = PosB;
        }
    }

    //Retrieve the players last vehicle/driving distance
    void Start()
    {
        // Lifetime mileage comes from PlayerPrefs rather than the save file, defaulting to 0 on
        // first run.
        TotalDriveDistance = PlayerPrefs.GetFloat("DriveDistance", 0);

        //Order vehicles list first: the save data and the saved vehicle id follow this order
        SetVehicleOrder();

        //Unlock today/just unlocekd vehicles
        Material ChosenPlayerSkinMaterial = PlayerSkinMaterials[UnityEngine.Random.Range(0,PlayerSkinMaterials.Count)];
        // A vehicle that now passes CanUseVehicle is marked unlocked; an already unlocked one is
        // not locked again here.
        for (int i = 0; i < Vehicles.Count; i++)
        {
            if (!Vehicles[i].IsUnlocked && CanUseVehicle(i))
            {
                Vehicles[i].IsUnlocked = true;
            }

            // The vehicle the game starts with runs its damage effects before any spawn
            if (Vehicles[i].DamageSmoke != null)
            {
                Vehicles[i].DamageSmokeEmission = Vehicles[i].DamageSmoke.emission;
                Vehicles[i].DamageSmokeMain = Vehicles[i].DamageSmoke.main;
            }
            if (Vehicles[i].DamageFire != null)
            {
                Vehicles[i].DamageFireEmission = Vehicles[i].DamageFire.emission;
            }

            // One skin per session, applied to cars only; bike rider models keep their own.
            if (ChosenPlayerSkinMaterial != null)
            {
                if (Vehicles[i].PlayerModelRenderer != null)
                {
                    if (Vehicles[i].VehicleType == VehicleTypes.Car)
                    {
                        Vehicles[i].PlayerModelRenderer.material = ChosenPlayerSkinMaterial;
                    }
                }
            }
        }

        //Load last vehicle
        LoadSavedVehicleSelection();
    }

    /// <summary>
    /// Linear search of the store product ids, returning -1 when none matches. The id returned is
    /// the index in the current, per-player order, and with duplicate ids the first match wins.
    /// </summary>
    public int GetVehicleIDFromProductID(string ProductID)
    {
        for (int i = 0; i < Vehicles.Count; i++)
        {
            if (Vehicles[i].InAppPurchaseProductId == ProductID)
            {
                return i;
            }
        }
        return -1;
    }

    //Just before quitting in Editor or on the phone
    void OnApplicationQuit()
    {
        SaveDriveDistance();
    }

    void OnApplicationPause(bool isPaused)
    {
        // Runs on both pause and resume, since isPaused is not read; only a mileage above 0
        // triggers a save.
        if (TotalDriveDistance > 0.0f)
        {
            SaveDriveDistance();
        }
    }

    /// <summary>
    /// Persists mileage to PlayerPrefs, then writes the vehicle save, asynchronously when asked,
    /// and the analytics save. Nothing is written while mileage is 0 or less, so a fresh profile
    /// saves nothing here.
    /// </summary>
    public void SaveDriveDistance(bool DoAsyncSave = false)
    {
        if (TotalDriveDistance <= 0.0f)
        {
            return;
        }

        PlayerPrefs.SetFloat("DriveDistance", TotalDriveDistance);
        PlayerPrefs.Save();
        if (DoAsyncSave)
        {
            SaveDataManager.Instance.SaveSingleAsync(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
        }
        else
        {
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
        }
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
    }

    //Update speed label
    public void UpdateSpeedLabel(string Speed)
    {
        if (IngameSpeedometerLabel == null)
            return;

        // Speed arrives already formatted; only the unit is appended.
        IngameSpeedometerLabel.text = Speed + " mph";
    }

    public void UpdateSpeedBar(float Speed, float MaxSpeed)
    {
        if (IngameSpeedometerInnerBar == null)
            return;

        // The bar's right anchor is set to the clamped speed fraction: 45 of a 90 maximum gives
        // 0.5, and anything above the maximum stays at 1.
        IngameSpeedometerInnerBar.rightAnchor.Set(Mathf.Clamp01(Speed / MaxSpeed), 0.0f);
        IngameSpeedometerInnerBar.ResetAndUpdateAnchors();

    }

    //Update Drive distance label
    public void UpdateDriveDistanceLabel(string Distance)
    {
        if (IngameTotalDriveDistanceLabel == null)
            return;

        IngameTotalDriveDistanceLabel.text = Distance + "mi";
    }

    //Velocities
    public void RestoreLastPlayerVelocities()
    {
        // Restores the velocities recorded in the last FixedUpdate and places the vehicle one
        // frame of that velocity past its recorded position.
        Rigidbody SelfRigidbody = GetActiveVehicle().SelfRigidbody;
        SelfRigidbody.velocity = LastVelocity;
        SelfRigidbody.angularVelocity = LastAngularVelocity;

        SelfRigidbody.transform.position = LastPosition + LastVelocity * UnityEngine.Time.deltaTime;
    }

    void FixedUpdate()
    {
        // Outside gameplay no snapshot is taken, so the last in-game values are kept.
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        Rigidbody SelfRigidbody = GetActiveVehicle().SelfRigidbody;
        if (SelfRigidbody != null)
        {
            LastVelocity = SelfRigidbody.velocity;
            LastAngularVelocity = SelfRigidbody.angularVelocity;
            LastPosition = SelfRigidbody.transform.position;
        }
    }

    //Update speed and drive distance
    void Update()
    {
        if (!ScreenManager.Instance.IsIngame())
        {
            return;
        }

        VehicleData ActiveVehicle = GetActiveVehicle();

        // While following is on, the bullet collider is snapped to the body renderer's pose every
        // frame.
        if (VehicleBulletColliderFollowVehicle)
        {
            VehicleBulletCollider.transform.position = ActiveVehicle.VehicleBodyRenderer.transform.position;
			VehicleBulletCollider.transform.rotation = ActiveVehicle.VehicleBodyRenderer.transform.rotation;
        }

        // The status pass runs every in-game frame, whether the player is driving or on foot.
        switch (ActiveVehicle.VehicleType)
        {
            case VehicleTypes.Car:
                UpdateCarStatus();
                break;
            case VehicleTypes.Bike:
                UpdateBikeStatus();
                break;
        }

        // The cooldown counts down in frame time and stops at 0.
        if (DamageCooldown > 0.0f)
        {
            DamageCooldown = (DamageCooldown - UnityEngine.Time.deltaTime <= 0) ? 0 : DamageCooldown - UnityEngine.Time.deltaTime;
        }

        // On foot, the proximity check runs every tenth frame: within 5 units of an intact vehicle
        // the return prompt is raised once, and leaving the radius removes it; a destroyed vehicle
        // instead keeps the vehicle-select group shown.
        if (!GameManager.Instance.IsInVehicleMode)
        {
            if (FramesSinceLastFlush >= 10)
            {
                if (!GetActiveVehicleSaveData().IsDestroyed)
                {
                    if (Vector3.Distance(PlayerHandler.Instance.GetPosition(), ActiveVehicle.Container.transform.position) <= 5.0f)
                    {
                        if (!IsNearVehicle)
                        {
                            if (!UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                            {
                                UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", true);
                            }
                            IsNearVehicle = true;
                        }
                    }
                    else
                    {
                        if (IsNearVehicle)
                        {
                            if(UITweenManager.Instance.IsTweenGroupActive("ReturnVehicle"))
                            {
                                UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle",false);
                            }
                        }
                        IsNearVehicle = false;
                    }
                }
                else
                {
                    if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                    {
                        UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                    }
                }
                FramesSinceLastFlush = 0;
            }
        }
        else
        {
            switch (ActiveVehicle.VehicleType)
            {
                case VehicleTypes.Car:
                    UpdateCar(ActiveVehicle);
                    break;
                case VehicleTypes.Bike:
                    UpdateBike(ActiveVehicle);
                    break;
            }
        }

        // The counter increments after both paths, so the in-vehicle flush sees values 1 to 10 and
        // runs once every ten frames.
        FramesSinceLastFlush++;
    }

    /// <summary>
    /// Per-frame bike bookkeeping: adds this frame's speed to the batch, steers the drift camera,
    /// refreshes the HUD on even frames and flushes every tenth frame.
    /// </summary>
    private void UpdateBike(VehicleData ActiveVehicle)
    {
        if (ActiveVehicle.BikeScript != null)
        {
            // Absolute speed, so reversing still counts toward distance.
            float Speed = Mathf.Abs(GetSpeed());
            DriveDistanceSinceLastFlush += Speed;

            //Drifting camera
            if (ActiveVehicle.BikeScript.BikeSkidmarks.IsTiresSkidding(0))
            {
                // While the tyres skid at all, the camera gets the third-person transform's
                // forward direction as an override velocity; otherwise the override is released.
                CameraManager.Instance.EnableOverrideVelocity(ActiveVehicle.Camera3rdPersonTransform.forward, true);
            }
            else
            {
                CameraManager.Instance.DisableOverrideVelocity(true);
            }

            //Speed HUD
            if (FramesSinceLastFlush % 2 == 0)
            {
                UpdateSpeedLabel(Speed.ToString("F0"));
                UpdateSpeedBar(Speed, ActiveVehicle.BikeScript.BikeSettings.LimitForwardSpeed);
            }

            if (FramesSinceLastFlush >= 10)
            {
                // Turns the batch into miles assuming equal frame times: the ten summed speeds are
                // divided by 3600 and multiplied by one frame's seconds. Ten frames at a reading
                // of 60 with 1/60 s frames give 600 / 3600 / 60 ≈ 0.00278, the distance covered in
                // 1/6 s at 60 per hour.
                DriveDistanceSinceLastFlush = (DriveDistanceSinceLastFlush / 60 / 60) * UnityEngine.Time.deltaTime;
                TotalDriveDistance += DriveDistanceSinceLastFlush;
                TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
                // Mileage is also credited to the vehicle's own save record, which
                // SaveDriveDistance writes out.
                SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId].MilesDriven += DriveDistanceSinceLastFlush;
                UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));

                // Fuel drains with distance only for players on neither the Android TV nor the
                // premium build who have bought nothing.
                if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything && !GameManager.Instance.IsPremiumBuild)
                {
                    FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
                }

                if (!ActiveVehicle.BikeScript.IsAnyDrivableWheelsGrounded())
                {
                    // Elapsed time is approximated as the current frame time multiplied by the
                    // frames in the batch.
                    TotalTimeNotGrounded += UnityEngine.Time.deltaTime * FramesSinceLastFlush;

                    // After 3 seconds without a grounded wheel the reset button group is raised
                    // once, and the first time also shows a one-off hint that is saved at once.
                    if (TotalTimeNotGrounded >= 3)
                    {
                        if (!UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                        {
                            UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", true);
                            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint)
                            {
                                IngameMessageManager.Instance.ShowMessage("Stuck? Tap the reset vehicle button to respawn!\n[c]Resetting will fail any active jobs!", 4.0f, 0.5f, true);
                                SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint = true;
                                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                            }
                        }
                    }
                }
                else
                {
                    // Any grounded flush clears the timer and lowers the reset group.
                    if (TotalTimeNotGrounded > 0)
                    {
                        TotalTimeNotGrounded = 0; 
                        if (UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                        {
                            UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", false);
                        }
                    }
                }

                // The alert closes after 5 seconds on screen. The gap timer grows only while no
                // alert is shown, and both timers advance only on these flushes, that is, while
                // driving.
                if (IsAngryOnScreen)
                {
                    AngryOnScreenTime += UnityEngine.Time.deltaTime * FramesSinceLastFlush;
                    if (AngryOnScreenTime >= 5)
                    {
                        SetAngryComment(false, string.Empty, string.Empty);
                    }
                }
                else
                {
                    TimeSinceAngryOnScreen += UnityEngine.Time.deltaTime * FramesSinceLastFlush;
                }

                DriveDistanceSinceLastFlush = 0;
                FramesSinceLastFlush = 0;
            }
        }
    }

    /// <summary>
    /// Car counterpart of UpdateBike, reading skids from the tire-effects component and using the
    /// car's raw max speed for the bar.
    /// </summary>
    private void UpdateCar(VehicleData ActiveVehicle)
    {
        if (ActiveVehicle.CarScript != null)
        {
            float Speed = Mathf.Abs(GetSpeed());
            DriveDistanceSinceLastFlush += Speed;

            //Drifting camera
            if (ActiveVehicle.CarScript.SelfVehicleTireEffects.IsTiresSkidding(0))
            {
                CameraManager.Instance.EnableOverrideVelocity(ActiveVehicle.Camera3rdPersonTransform.forward, true);
            }
            else
            {
                CameraManager.Instance.DisableOverrideVelocity(true);
            }

            //Speed HUD
            if (FramesSinceLastFlush % 2 == 0)
            {
                if (GameManager.Instance.IsInVehicleMode)
                {
                    float MaxSpeed = ActiveVehicle.CarScript.GetRawMaxSpeed();
                    UpdateSpeedLabel(Speed.ToString("F0"));
                    UpdateSpeedBar(Speed, MaxSpeed);
                }
            }

            if (FramesSinceLastFlush >= 10)
            {
                DriveDistanceSinceLastFlush = (DriveDistanceSinceLastFlush / 60 / 60) * UnityEngine.Time.deltaTime;
                TotalDriveDistance += DriveDistanceSinceLastFlush;
                TotalDriveDistanceSession += DriveDistanceSinceLastFlush;
                SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId].MilesDriven += DriveDistanceSinceLastFlush;
                UpdateDriveDistanceLabel(TotalDriveDistance.ToString("F2"));
    
                if (!GameManager.Instance.IsAndroidTVBuild && !SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything && !GameManager.Instance.IsPremiumBuild)
                {
                    FuelManager.Instance.DrainFuel(DriveDistanceSinceLastFlush);
                }

                if (!ActiveVehicle.CarScript.IsAnyDrivableWheelsGrounded())
                {
                    TotalTimeNotGrounded += UnityEngine.Time.deltaTime * FramesSinceLastFlush;

                    if (TotalTimeNotGrounded >= 3)
                    {
                        if (!UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                        {
                            UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", true);
                            if (!SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint)
                            {
                                IngameMessageManager.Instance.ShowMessage("Stuck? Tap the reset vehicle button to respawn!\n[c]Resetting will fail any active jobs!", 4.0f, 0.5f, true);
                                SaveDataManager.Instance.PlayerAnalytics.HasHadResetVehicleHint = true;
                                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                            }
                        }
                    }
                }
                else
                {
                    if (TotalTimeNotGrounded > 0)
                    {
                        TotalTimeNotGrounded = 0; 
                        if (UITweenManager.Instance.IsTweenGroupActive("ResetVehicle"))
                        {
                            UITweenManager.Instance.SetTweenGroupActive("ResetVehicle", false);
                        }
                    }
                }

                if (IsAngryOnScreen)
                {
                    AngryOnScreenTime += UnityEngine.Time.deltaTime * FramesSinceLastFlush;
                    if (AngryOnScreenTime >= 5)
                    {
                        SetAngryComment(false, string.Empty, string.Empty);
                    }
                }
                else
                {
                    TimeSinceAngryOnScreen += UnityEngine.Time.deltaTime * FramesSinceLastFlush;
                }

                DriveDistanceSinceLastFlush = 0;
                FramesSinceLastFlush = 0;
            }
        }
    }

    /// <summary>
    /// Shows the hazard alert at most once per 20 seconds of driving, counted from when the last
    /// one closed, since SetAngryComment zeroes the gap timer on hide as well as show. Shown at t =
    /// 0 and closed at 5, the next can appear from about t = 25.
    /// </summary>
    public void PlayerCollisionRegistered()
    {
        if (TimeSinceAngryOnScreen >= 20 && !IsAngryOnScreen)
        {
            SetAngryComment(true, "[b]Alert![/b]\n[sup][c]Avoid hitting cars![/c][/sup]", "CarHazard_");
        }
        return;
    }

    /// <summary>
    /// Both timers reset on every call, showing or hiding. Label text and animation prefix are set
    /// only when showing; hiding leaves the previous ones in place.
    /// </summary>
    public void SetAngryComment(bool WantActive, string CommentLabel = "", string SpriteAnimationNamePrefix = "")
    {
        IsAngryOnScreen = WantActive;
        AngryOnScreenTime = 0;
        TimeSinceAngryOnScreen = 0;
        if (WantActive)
        {
            AngryCommentLabel.text = CommentLabel;
            AngryCommentAnimation.namePrefix = SpriteAnimationNamePrefix;
            AngryCommentAnimation.Play();
        }
        AngryComment.SetActive(WantActive);
    }

    /// <summary>
    /// Usable when free (price 0 or less), bought, covered by the unlock-everything purchase, or on
    /// a premium build. Mileage, job and pro requirements are separate checks in HasEnoughMiles,
    /// HasEnoughJobs and HasNeededProStatus.
    /// </summary>
    public bool CanUseVehicle(int VehicleId)
    {
        return (Vehicles[VehicleId].Price <= 0 || SaveDataManager.Instance.PlayerVehicleData[VehicleId].VehiclePurchased || SaveDataManager.Instance.PlayerAnalytics.HasPurchasedUnlockEverything) || GameManager.Instance.IsPremiumBuild;
    }

    /// <summary>
    /// For a locked vehicle, opens a confirm popup and remembers the id for its callbacks, or when
    /// cash is short shows the coins screen with the shortfall: a price of 5000 against 3200 cash
    /// asks for 1800 more, grouped per the current culture. An already usable vehicle does nothing.
    /// </summary>
    public void PromptPurchaseVehicle(int VehicleId)
    {
        if (!CanUseVehicle(VehicleId))
        {
            if (PlayerManager.Instance.GetPlayerCash() >= Vehicles[VehicleId].Price)
            {
                LastPromptedVehiclePurchaseId = VehicleId;
                MessagePopupManager.Instance.ShowMessage("Purchase vehicle?", "Do you want to purchase the [b]" + Vehicles[VehicleId].BikeName + "[/b] for " + Vehicles[VehicleId].Price.ToString("N0") + "?", ConfirmPurchaseVehicle, CancelPurchaseVehicle, "Purchase Vehicle", "Cancel", 0.5f);
            }
            else
            {
                MoreCoinsScreenManager.Instance.ShowMessage("[b]NOT ENOUGH MONEY TO PURCHASE[/b]\n" + Vehicles[VehicleId].BikeName.ToUpperInvariant() + " [b][FFAA00](NEED " + (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + " MORE)[-][/b]");
            }
        }
    }

    /// <summary>
    /// Confirm callback for LastPromptedVehiclePurchaseId. Cash was checked when the prompt opened;
    /// here the vehicle is unlocked and saved, the price deducted, the event logged and the
    /// selection screen refreshed before the success popup.
    /// </summary>
    public void ConfirmPurchaseVehicle()
    {
        if (!SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect)
        {
            SaveDataManager.Instance.PlayerAnalytics.HasBeenNotifiedAboutBikeSelect = true;
            SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
        }
        Vehicles[LastPromptedVehiclePurchaseId].IsUnlocked = true;
        SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].VehiclePurchased = true;
        // Unlock time is stored as whole seconds since the game's epoch start, truncated to int.
        SaveDataManager.Instance.PlayerVehicleData[LastPromptedVehiclePurchaseId].UnlockTimestamp =  (int)(DateTime.UtcNow - GameManager.Instance.EpochStart).TotalSeconds;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
        SoundManager.Instance.PlaySound(SoundManager.SoundList.BikeUnlock);
        PlayerManager.Instance.AdjustPlayerCash(-Vehicles[LastPromptedVehiclePurchaseId].Price);
        GoogleAnalytics.Instance.LogEvent("Vehicle Purchases", "Success", "Vehicle ID: " + LastPromptedVehiclePurchaseId, 0);
        BikeSelectionHandler.Instance.ChangeSelection(0);
        BikeSelectionHandler.Instance.UpdateLockOverlays();
        MessagePopupManager.Instance.ShowMessage("Vehicle Purchase Successful!", "Successfully purchased [b]" + Vehicles[LastPromptedVehiclePurchaseId].BikeName + "[/b] for " + Vehicles[LastPromptedVehiclePurchaseId].Price.ToString("N0") + "!");
        return;
    }

    public void CancelPurchaseVehicle()
    {
        GoogleAnalytics.Instance.LogEvent("Vehicle Purchases", "Cancelled", "Vehicle ID: " + LastPromptedVehiclePurchaseId, 0);
        return;
    }

    /// <summary>
    /// Returns selection-screen text: already owned when CanUseVehicle passes, otherwise either the
    /// money still needed or the price.
    /// </summary>
    public string GetLockedReason(int VehicleId)
    {
        string RetVal = string.Empty;
        if (!CanUseVehicle(VehicleId))
        {
            if (PlayerManager.Instance.GetPlayerCash() < Vehicles[VehicleId].Price)
            {
                RetVal = "You need [FFFF00]" + (Vehicles[VehicleId].Price - PlayerManager.Instance.GetPlayerCash()).ToString("N0") + "[-] more money to purchase this vehicle!";
            }
            else
            {
                RetVal = "Purchase this vehicle for [FFFF00]" + Vehicles[VehicleId].Price.ToString("N0") + " money[-] to drive it now!";
            }
        }
        else
        {
            RetVal = "You already own this vehicle!";
        }
        return RetVal;
    }

    public bool HasEnoughMiles(int VehicleId)
    {
        return TotalDriveDistance >= Vehicles[VehicleId].MilageNeededToUse;
    }

    public bool HasEnoughJobs(int VehicleId)
    {
        return PoliceMissionManager.Instance.TotalJobsCompleted >= Vehicles[VehicleId].JobsNeededToUse;
    }

    public bool HasNeededProStatus(int VehicleId)
    {
        // Pro-only vehicles need any purchase or a premium build; all others pass.
        return Vehicles[VehicleId].ProNeededToUse ? (SaveDataManager.Instance.PlayerAnalytics.HasPurchasedAnything || GameManager.Instance.IsPremiumBuild) : true;
    }

    /// <summary>
    /// Goes negative once the requirement is met; HasEnoughMiles is the yes-or-no form.
    /// </summary>
    public float MilesNeededVehicle(int VehicleId)
    {
        return Vehicles[VehicleId].MilageNeededToUse - TotalDriveDistance;
    }

    /// <summary>
    /// Goes negative once enough jobs are done; HasEnoughJobs is the yes-or-no form.
    /// </summary>
    public int JobsNeededVehicle(int VehicleId)
    {
        return Vehicles[VehicleId].JobsNeededToUse - PoliceMissionManager.Instance.TotalJobsCompleted;
    }

    /// <summary>
    /// Restores the saved selection at start without moving the vehicle or re-saving the id; an id
    /// at or past the vehicle count only logs a warning in OnVehicleChanged.
    /// </summary>
    public void LoadSavedVehicleSelection()
    {
        int SelectedVehicleId = SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID;
        OnVehicleChanged(SelectedVehicleId, false, false);
        return;
    }

    // The return-to-vehicle button, shown on foot near the active vehicle
    public void ReturnToVehicle()
    {
        // A destroyed vehicle cannot be re-entered, so the button does nothing then.
        if (!GetActiveVehicleSaveData().IsDestroyed)
        {
            GameManager.Instance.SetVehicleMode(true, GetActiveVehicle().Container.transform);
            UITweenManager.Instance.SetTweenGroupActive("ReturnVehicle", false);
            IsNearVehicle = false;
        }
    }

    /// <summary>
    /// Deactivates every vehicle container; SpawnVehicle calls this first so only the spawned one
    /// is shown.
    /// </summary>
    public void HideAllVehicles()
    {
        for (int i = 0; i < Vehicles.Count; i++)
        {
            Vehicles[i].Container.SetActive(false);
        }
    }

    /// <summary>
    /// Places a vehicle, or the active one when null, at a pose as the only visible vehicle, then
    /// hooks it into traffic monitoring and the follow camera.
    /// </summary>
    public void SpawnVehicle(VehicleData Vehicle, Vector3 Position, Quaternion Rotation)
    {
        //Hide other vehicles
        HideAllVehicles();

        //Spawn Vehics
        if (Vehicle == null)
        {
            Vehicle = GetActiveVehicle();
        }
        // Velocity is zeroed and the body made kinematic while it is moved and activated, then
        // zeroed again once physics resumes, so no momentum from before the move carries over.
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;
        Vehicle.SelfRigidbody.isKinematic = true;
        Vehicle.Container.transform.position = Position;
        Vehicle.Container.transform.rotation = Rotation;
        Vehicle.Container.SetActive(true);
        Vehicle.SelfRigidbody.isKinematic = false;
        Vehicle.SelfRigidbody.velocity = Vector3.zero;
        Vehicle.SelfRigidbody.angularVelocity = Vector3.zero;

		if (Vehicle.DamageSmoke != null)
		{
			// ParticleSystem module structs are cached here and at start. Status updates write
			// through these cached copies.
			Vehicle.DamageSmokeEmission = Vehicle.DamageSmoke.emission;
			Vehicle.DamageSmokeMain = Vehicle.DamageSmoke.main;
		}

		if (Vehicle.DamageFire != null)
		{
			Vehicle.DamageFireEmission = Vehicle.DamageFire.emission;
		}

        if (Vehicle.VehicleBodyRenderer != null)
        {
            // The body materials are captured once, on first spawn. Renderer.materials hands back
            // per-renderer instances, and these are what RepairVehicle puts back after
            // OnVehicleDestroyed swaps in burnt ones.
            if (Vehicle.VehicleBodyMaterials == null || Vehicle.VehicleBodyMaterials.Count <= 0)
            {
                Vehicle.VehicleBodyMaterials = new List<Material>();
                for (int i = 0; i < Vehicle.VehicleBodyRenderer.materials.Length; i++)
                {
                    Vehicle.VehicleBodyMaterials.Add(Vehicle.VehicleBodyRenderer.materials[i]);
                }
            }
        }

		TrafficLaneManager.Instance.AddMonitoredTransform(Vehicle.Container.transform);
		CameraManager.Instance.SetFollowTarget(Vehicle.Camera3rdPersonTransform);
    }

    /// <summary>
    /// Marks the active vehicle's save record destroyed, which stops its status pass, and
    /// optionally explodes and chars it. In vehicle mode it then fails any mission and returns to
    /// selection after 6 seconds; on foot it swaps the walking buttons to the selection one.
    /// </summary>
    public void OnVehicleDestroyed(VehicleData ActiveVehicle, bool DoExplosion = true)
    {
        if (DoExplosion)
        {
            GameManager.Instance.DoExplosionAtPosition(GetActiveVehicle().Container.transform.position, ActiveVehicle.DamageExplosion, 15, 5);
            // The bike crash animation plays only while the player is riding.
            if (GameManager.Instance.IsInVehicleMode)
            {
                if (ActiveVehicle.VehicleType == VehicleTypes.Bike)
                {
                    ActiveVehicle.BikeScript.SelfBikeAnimation.DoCrash();
                }
            }
        }

        // The destroyed flag is saved at once, so the wreck persists across a restart.
        GetActiveVehicleSaveData().IsDestroyed = true;
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);

        if (DoExplosion)
        {
            if (ActiveVehicle.VehicleBodyRenderer != null)
            {
                // Burnt materials are applied only if SpawnVehicle captured the originals, and
                // every slot gets the same burnt material.
                if (ActiveVehicle.VehicleBodyMaterials.Count > 0)
                {
                    //Set burnt materials
                    Material[] BurntMaterials = new Material[ActiveVehicle.VehicleBodyRenderer.materials.Length];
                    for (int i = 0; i < ActiveVehicle.VehicleBodyRenderer.materials.Length; i++)
                    {
                        BurntMaterials[i] = TrafficLaneManager.Instance.BurntMaterial;
                    }
                    ActiveVehicle.VehicleBodyRenderer.materials = BurntMaterials;
                }
            }
        }

        if (GameManager.Instance.IsInVehicleMode)
        {
            // Only while driving: the next play starts at the hospital, health resets and an
            // active mission fails.
            GameManager.Instance.RespawnHospitalNextPlay = true;
            FuelManager.Instance.ResetHealth();
            if (PoliceMissionManager.Instance.IsInMission)
            {
                PoliceMissionManager.Instance.MissionFailed(PoliceMissionManager.FailReason.VehicleDestroyed, true);
                PoliceMissionManager.Instance.Cleanup();
            }
        }

        if (DoExplosion)
        {
            if (!SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip)
            {
                IngameMessageManager.Instance.ShowMessage("Tip: Different vehicles have different armor ratings allowing them to take more damage!", 4, 0.5f, true);
                SaveDataManager.Instance.PlayerAnalytics.HasShownVehicleArmorTip = true;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
            }
        }

        if (GameManager.Instance.IsInVehicleMode)
        {
            StartCoroutine(VehicleDestroyedMenuReturn());
        }
        else
        {
            WalkingReturnToVehicleButton.SetActive(false);
            WalkingReturnToVehicleSelectionButton.SetActive(true);
        }
    }

    /// <summary>
    /// After a 6-second wait in scaled time, clears ReturnToGameFromBikeSelect, opens the vehicle
    /// selection screen and pauses.
    /// </summary>
    IEnumerator VehicleDestroyedMenuReturn()
    {
        yield return new WaitForSeconds(6);
        GameManager.Instance.ReturnToGameFromBikeSelect = false;
        ScreenManager.Instance.SetScreen(ScreenManager.ScreenType.BikeSelect, true);
        GameManager.Instance.SetPausedState(true);
    }
    
    /// <summary>
    /// Switches the active vehicle: saves mileage, silences sirens, moves the new vehicle to the
    /// old one's pose when ChangePos is set, swaps the status UI, and sets the walking buttons from
    /// the new vehicle's destroyed flag.
    /// </summary>
    public void OnVehicleChanged(int NewVehicleId, bool ChangePos = true, bool UpdateSaveData = true)
    {
        SaveDriveDistance(true);
        int LastVehicleId = ActiveVehicleId;
        // Called before ActiveVehicleId changes, so it is the outgoing vehicle whose siren state
        // is set to None, with no notification.
        ChangeSirenType(SirenTypes.None, false);

        // An id at or past the list end only logs a warning; nothing else changes.
        if (Vehicles.Count > NewVehicleId)
        {
            ActiveVehicleId = NewVehicleId;

            //Toggle last vehicle
            
            if (LastVehicleId >= 0)
            {
                VehicleData NewVehicle = GetActiveVehicle();
                VehicleData LastVehicle = Vehicles[LastVehicleId];
                // The outgoing container is hidden even if it is also the new vehicle, and without
                // ChangePos nothing re-shows it here.
                LastVehicle.Container.SetActive(false);

                if (ChangePos)
                {
                    SpawnVehicle(NewVehicle, LastVehicle.Container.transform.position, LastVehicle.Container.transform.rotation);
                    // Saved dents are reapplied after the spawn; RestoreVehicleDamage ignores
                    // bikes.
                    RestoreVehicleDamage(NewVehicleId);
                }
            }

            switch (Vehicles[NewVehicleId].VehicleType)
            {
                case VehicleTypes.Car:
                    NGUITools.SetActive(CarStatusUI.Container.cachedGameObject, true);
                    NGUITools.SetActive(BikeStatusUI.Container.cachedGameObject, false);
                    break;
                case VehicleTypes.Bike:
                    NGUITools.SetActive(BikeStatusUI.Container.cachedGameObject, true);
                    NGUITools.SetActive(CarStatusUI.Container.cachedGameObject, false);
                    break;
            }

            // Skipped on load, so the startup restore does not write the same id back.
            if (UpdateSaveData)
            {
                SaveDataManager.Instance.PlayerAnalytics.LastSelectedVehicleID = NewVehicleId;
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_Analytics);
                SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
            }

            UpdateAllVehicleDamageUI();
            // Walking HUD: an intact vehicle offers the return button, while a destroyed one
            // offers the selection screen and raises its tween group.
            if (!GetActiveVehicleSaveData().IsDestroyed)
            {
                WalkingReturnToVehicleButton.SetActive(true);
                WalkingReturnToVehicleSelectionButton.SetActive(false);
                if (UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                {
                    UITweenManager.Instance.SetTweenGroupActive("VehicleSelect",false);
                }
            }
            else
            {
                WalkingReturnToVehicleButton.SetActive(false);
                WalkingReturnToVehicleSelectionButton.SetActive(true);
                if (!UITweenManager.Instance.IsTweenGroupActive("VehicleSelect"))
                {
                    UITweenManager.Instance.SetTweenGroupActive("VehicleSelect", true);
                }
            }
        }
        else
        {
            Debug.LogWarning("Selected player vehicle does not exist in the PlayerVehicles list!");
        }
        return;
    }

    /// <summary>
    /// Front, Left, Rear and Right together cover every status part, so this repaints the whole
    /// panel of the active vehicle.
    /// </summary>
    public void UpdateAllVehicleDamageUI()
    {
        UpdateVehicleDamageUI(DamageSections.Front);
        UpdateVehicleDamageUI(DamageSections.Left);
        UpdateVehicleDamageUI(DamageSections.Rear);
        UpdateVehicleDamageUI(DamageSections.Right);
    }

    public VehicleData GetActiveVehicle()
    {
        return Vehicles[ActiveVehicleId];
    }

    public VehicleStore GetActiveVehicleSaveData()
    {
        // Returns null when no save manager exists or the save list is shorter than the active id.
        if (SaveDataManager.Instance != null && SaveDataManager.Instance.PlayerVehicleData.Count > ActiveVehicleId)
        {
            return SaveDataManager.Instance.PlayerVehicleData[ActiveVehicleId];
        }
        return null;
    }

    #region "Siren Type"
    //Get and set the current siren type
    public enum SirenTypes
    {
        None,
        Stinger,
        Wail,
        Yelp
    }

    /// <summary>
    /// NextSiren and CycleNextSirenType step through the same cycle, None, Stinger, Wail, Yelp and
    /// back to None, announcing each step.
    /// </summary>
    public void NextSiren()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        switch (ActiveVehicle.ActiveSirenType)
        {
            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail, true);
                break;
            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp, true);
                break;
            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None, true);
                break;
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger, true);
                break;
        }
    }

    public bool IsActiveVehicleSirenOn()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        return ActiveVehicle.ActiveSirenType != SirenTypes.None;
    }

    /// <summary>
    /// A vehicle counts as siren-equipped by its stinger source alone; wail and yelp sources are
    /// not consulted.
    /// </summary>
    public bool HasActiveVehicleGotSiren()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        switch (ActiveVehicle.VehicleType)
        {
            case VehicleTypes.Car:
                return ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren != null;
            case VehicleTypes.Bike:
                return ActiveVehicle.BikeScript.BikeSounds.StingerSiren != null;
        }
        return false;
    }

    public void CycleNextSirenType()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        switch (ActiveVehicle.ActiveSirenType)
        {
            case SirenTypes.None:
                ChangeSirenType(SirenTypes.Stinger, true);
                break;
            case SirenTypes.Stinger:
                ChangeSirenType(SirenTypes.Wail, true);
                break;
            case SirenTypes.Wail:
                ChangeSirenType(SirenTypes.Yelp, true);
                break;
            case SirenTypes.Yelp:
                ChangeSirenType(SirenTypes.None, true);
                break;
        }
    }

    /// <summary>
    /// Sets the active vehicle's siren mode, forcing None on a vehicle without a stinger source,
    /// then stops every siren source on every vehicle before starting the one wanted, so at most
    /// one of these sources sounds afterwards.
    /// </summary>
    public void ChangeSirenType(SirenTypes Type, bool ShowNotification = true)
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        if (!HasActiveVehicleGotSiren())
        {
            Type = SirenTypes.None;
        }
        ActiveVehicle.ActiveSirenType = Type;

        // Stinger is only a starting value: each non-None case sets its own sound, and None never
        // reads it.
        SoundManager.SoundList SirenSound = SoundManager.SoundList.SirenStinger;
        switch(Type)
        {
            case SirenTypes.Stinger:
                SirenSound = SoundManager.SoundList.SirenStinger;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to stinger mode", 1.0f, 0.5f, true);
                }
                break;
            case SirenTypes.Wail:
                SirenSound = SoundManager.SoundList.SirenWail;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to wail mode", 1.0f, 0.5f, true);
                }
                break;
            case SirenTypes.Yelp:
                SirenSound = SoundManager.SoundList.SirenYelp;
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Siren set to yelp mode", 1.0f, 0.5f, true);
                }
                break;
            case SirenTypes.None:
                if (ShowNotification)
                {
                    IngameMessageManager.Instance.ShowMessage("Police siren disabled", 1.0f, 0.5f, true);
                }
                break;
        }

        // The siren HUD label is refreshed with empty text on every mode change; the label manager
        // may be absent.
        if (IngameLabelManager.Instance != null)
		{
			IngameLabelManager.Instance.UpdateLabel(IngameLabelManager.LabelType.Siren, string.Empty);
		}

        //Stop all sirens in all vehicles
		for (int i = 0; i < Vehicles.Count; i++)
        {
            switch (Vehicles[i].VehicleType)
            {
                case VehicleTypes.Car:
                    if (Vehicles[i].CarScript != null)
                    {
                        VehicleHandler CarScript = Vehicles[i].CarScript;
                        if (CarScript.SelfVehicleAudio != null)
                        {
                            if (CarScript.SelfVehicleAudio.StingerSiren != null)
                            {
                                CarScript.SelfVehicleAudio.StingerSiren.Stop();
                            }
                            if (CarScript.SelfVehicleAudio.WailSiren != null)
                            {
                                CarScript.SelfVehicleAudio.WailSiren.Stop();
                            }
                            if (CarScript.SelfVehicleAudio.YelpSiren != null)
                            {
                                CarScript.SelfVehicleAudio.YelpSiren.Stop();
                            }
                        }
                    }
                    break;
                case VehicleTypes.Bike:
                    if (Vehicles[i].BikeScript != null)
                    {
                        BikeControl BikeScript = Vehicles[i].BikeScript;
                        if (BikeScript.BikeSounds != null) 
						{
	                        if (BikeScript.BikeSounds.StingerSiren != null)
	                        {
	                            BikeScript.BikeSounds.StingerSiren.Stop();
	                        }
	                        if (BikeScript.BikeSounds.WailSiren != null)
	                        {
	                            BikeScript.BikeSounds.WailSiren.Stop();
	                        }
	                        if (BikeScript.BikeSounds.YelpSiren != null)
	                        {
	                            BikeScript.BikeSounds.YelpSiren.Stop();
	                        }
						}
                    }
                    break;
            }
        }

        //Play the active siren
        if (Type != SirenTypes.None)
        {
            switch (SirenSound)
            {
                case SoundManager.SoundList.SirenStinger:
                    switch (ActiveVehicle.VehicleType)
                    {
                        case VehicleTypes.Car:
                            if (ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren != null)
                            {
                                ActiveVehicle.CarScript.SelfVehicleAudio.StingerSiren.Play();
                            }
                            break;
                        case VehicleTypes.Bike:
                            if (ActiveVehicle.BikeScript.BikeSounds.StingerSiren != null)
                            {
                                ActiveVehicle.BikeScript.BikeSounds.StingerSiren.Play();
                            }
                            break;
                    }
                    // Siren.SetSirenState(true) runs whether or not a matching audio source
                    // exists.
                    ActiveVehicle.Siren.SetSirenState(true);
                    break;
                case SoundManager.SoundList.SirenWail:
                    switch (ActiveVehicle.VehicleType)
                    {
                        case VehicleTypes.Car:
                            if (ActiveVehicle.CarScript.SelfVehicleAudio.WailSiren != null)
                            {
                                ActiveVehicle.CarScript.SelfVehicleAudio.WailSiren.Play();
                            }
                            break;
                        case VehicleTypes.Bike:
                            if (ActiveVehicle.BikeScript.BikeSounds.WailSiren != null)
                            {
                                ActiveVehicle.BikeScript.BikeSounds.WailSiren.Play();
                            }
                            break;
                    }
                    ActiveVehicle.Siren.SetSirenState(true);
                    break;
                case SoundManager.SoundList.SirenYelp:
                    switch (ActiveVehicle.VehicleType)
                    {
                        case VehicleTypes.Car:
                            if (ActiveVehicle.CarScript.SelfVehicleAudio.YelpSiren != null)
                            {
                                ActiveVehicle.CarScript.SelfVehicleAudio.YelpSiren.Play();
                            }
                            break;
                        case VehicleTypes.Bike:
                            if (ActiveVehicle.BikeScript.BikeSounds.YelpSiren != null)
                            {
                                ActiveVehicle.BikeScript.BikeSounds.YelpSiren.Play();
                            }
                            break;
                    }
                    ActiveVehicle.Siren.SetSirenState(true);
                    break;
            }
        }
        else
        {
            ActiveVehicle.Siren.SetSirenState(false);
        }
    }
    #endregion

    /// <summary>
    /// Raw speed from the active car or bike script, 0 when the script is missing; callers take the
    /// absolute value for distance and the HUD.
    /// </summary>
    public float GetSpeed()
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        float Speed = 0;

        switch (ActiveVehicle.VehicleType)
        {
            case VehicleTypes.Car:
                if (ActiveVehicle.CarScript != null)
                {
                    Speed = ActiveVehicle.CarScript.GetSpeed();
                }
                break;
            case VehicleTypes.Bike:
                if (ActiveVehicle.BikeScript != null)
                {
                    Speed = ActiveVehicle.BikeScript.Speed;
                }
                break;
        }
        return Speed;
    }

    /// <summary>
    /// Rights the vehicle by cleaning up the level and re-entering the game.
    /// </summary>
    public void FlipVehicle()
    {
        GameManager.Instance.CleanupLevel(GameManager.CleanupReason.FlipVehicle);
        GameManager.Instance.EnterGame();
    }

    /// <summary>
    /// Parameterless overload for the HUD wrench button, which always charges.
    /// </summary>
    public void IngameRepairVehicle()
    {
        IngameRepairVehicle(true);
    }

    /// <summary>
    /// Repairs the active vehicle, repaints the status panel and unpauses, then shows an
    /// interstitial when enough time has passed since the last one and one is ready.
    /// </summary>
    public void IngameRepairVehicle(bool ChargeMoney)
    {
        RepairVehicle(ActiveVehicleId, ChargeMoney);
        UpdateAllVehicleDamageUI();
        GameManager.Instance.SetPausedState(false);
        if (GameManager.Instance.TimeSinceLastInterstitial >= GameManager.Instance.MinTimeBetweenInterstitials && AdMob_Manager.Instance.IntIsReady)
        {
            AdMob_Manager.Instance.ShowInterstitial(true);
        }
    }

    public void RepairSelectedVehicleAndPlay()
    {
        // Repairs the vehicle highlighted on the selection screen, charging money, before starting
        // play with it.
        RepairVehicle(BikeSelectionHandler.Instance.ActiveSelectedID);
        GameManager.Instance.OnVehicleSelected();
    }

    /// <summary>
    /// Resets a vehicle to full: hides its explosion object, stops fire and smoke, restores the
    /// original body materials, clears the destroyed flag and bullet holes, refuels, then resets
    /// the type-specific damage and saves.
    /// </summary>
    public void RepairVehicle(int VehicleId, bool ChargeMoney = true)
    {
        VehicleData Vehicle = Vehicles[VehicleId];
        VehicleStore VehicleSaveData = SaveDataManager.Instance.PlayerVehicleData[VehicleId];
        if (Vehicle.DamageExplosion != null)
        {
            Vehicle.DamageExplosion.SetActive(false);
        }

        // Fire and smoke rates are zeroed only when a spawn has captured the body materials.
        if (Vehicle.VehicleBodyMaterials != null)
        {
            if (Vehicle.DamageFire != null)
            {
                Vehicle.DamageFireEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
            }

            if (Vehicle.DamageSmoke != null)
            {
                Vehicle.DamageSmokeEmission.rateOverTime = new ParticleSystem.MinMaxCurve(0);
                Vehicle.DamageSmokeMain.startColor = new ParticleSystem.MinMaxGradient { color = Color.white };
            }
        }

        if (Vehicle.VehicleBodyRenderer != null)
        {
            if (Vehicle.VehicleBodyMaterials != null)
            {
                if (Vehicle.VehicleBodyMaterials.Count > 0)
                {
                    Vehicle.VehicleBodyRenderer.materials = Vehicle.VehicleBodyMaterials.ToArray();
                }
            }
        }

        VehicleSaveData.IsDestroyed = false;
        DecalManager.CleanupDecalsWithParent("BulletHole", Vehicle.Container.transform);
        FuelManager.Instance.ResetFuel();

        switch (Vehicle.VehicleType)
        {
            case VehicleTypes.Car:
                CarRepair(ChargeMoney, Vehicle, VehicleSaveData);
                break;
            case VehicleTypes.Bike:
                BikeRepair(ChargeMoney, Vehicle, VehicleSaveData);
                break;
        }

        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
    }

    /// <summary>
    /// Charges RepairCost scaled by engine damage: InverseLerp(1, -0.5, Engine) is 0 at full health
    /// and 1 at the explosion point. With RepairCost 1000 and Engine 0.4 the factor is 0.4 and the
    /// charge 400. A player who cannot pay is repaired without being charged.
    /// </summary>
    private void CarRepair(bool ChargeMoney, VehicleData Vehicle, VehicleStore VehicleSaveData)
    {
        if (ChargeMoney)
        {
            int VehicleRepairCost = Mathf.RoundToInt(Vehicle.RepairCost * Mathf.InverseLerp(1.0f, -0.5f, VehicleSaveData.CarDamage.Engine));
            if (PlayerManager.Instance.GetPlayerCash() >= VehicleRepairCost)
            {
                PlayerManager.Instance.AdjustPlayerCash(-VehicleRepairCost);
            }
        }
        // A fresh CarStatusData replaces the whole damage record.
        VehicleSaveData.CarDamage = new CarStatusData();

        //Stop burning sound
        if (Vehicle.CarScript.SelfVehicleAudio.BurningSound != null)
        {
            Vehicle.CarScript.SelfVehicleAudio.BurningSound.Stop();
            Vehicle.CarScript.SelfVehicleAudio.BurningSound.volume = 0;
        }

        //Repair mesh
        Vehicle.CarScript.RepairVehicle();
        // Saved deformation has to be cleared along with the mesh, or RestoreVehicleDamage would
        // re-apply the dents. Another car's record is already empty in its fresh CarStatusData,
        // and clearing would wipe the active car's dents.
        if (Vehicle == GetActiveVehicle())
        {
            ClearVehicleDamage();
        }
    }

    /// <summary>
    /// Same cost rule as CarRepair, read from the bike engine. Dents are restored for cars only, so
    /// nothing is cleared here.
    /// </summary>
    private void BikeRepair(bool ChargeMoney, VehicleData Vehicle, VehicleStore VehicleSaveData)
    {
        if (ChargeMoney)
        {
            int VehicleRepairCost = Mathf.RoundToInt(Vehicle.RepairCost * Mathf.InverseLerp(1.0f, -0.5f, VehicleSaveData.BikeDamage.Engine));
            if (PlayerManager.Instance.GetPlayerCash() >= VehicleRepairCost)
            {
                PlayerManager.Instance.AdjustPlayerCash(-VehicleRepairCost);
            }
        }
        VehicleSaveData.BikeDamage = new BikeStatusData();

        //Stop burning sound
        if (Vehicle.BikeScript.BikeSounds.BurningSound != null)
        {
            Vehicle.BikeScript.BikeSounds.BurningSound.Stop();
            Vehicle.BikeScript.BikeSounds.BurningSound.volume = 0;
        }
    }

    /// <summary>
    /// The collider mesh is only swapped when the active vehicle or the wanted state changes. A
    /// repeat call only moves the collider or cleans up its decals.
    /// </summary>
    public void SetBulletCollider(bool WantActive)
    {
        VehicleData ActiveVehicle = GetActiveVehicle();
        if (BulletColliderVehicleId != ActiveVehicleId || VehicleBulletColliderFollowVehicle != WantActive)
        {
            // The collider borrows the body's shared mesh; switching off leaves it with no mesh at
            // all.
            VehicleBulletCollider.sharedMesh = WantActive ? ActiveVehicle.VehicleBodyRenderer.GetComponent<MeshFilter>().sharedMesh : null;
            VehicleBulletColliderFollowVehicle = WantActive;
            BulletColliderVehicleId = ActiveVehicleId;
        }

        // Even without a change, an active call re-snaps position, rotation and world scale,
        // copying lossyScale from the body renderer.
        if (WantActive)
        {
            VehicleBulletCollider.transform.position = ActiveVehicle.VehicleBodyRenderer.transform.position;
			VehicleBulletCollider.transform.rotation = ActiveVehicle.VehicleBodyRenderer.transform.rotation;
			VehicleBulletCollider.transform.localScale = ActiveVehicle.VehicleBodyRenderer.transform.lossyScale;
        }
        else
        {
            // Switching off removes decals parented to the collider.
            DecalManager.CleanupDecalsWithParent(VehicleBulletCollider.transform);
        }
    }

    /// <summary>
    /// Queues a batch of vertex ids with their displacements and starts the recorder if it is idle;
    /// both lists must have the same length.
    /// </summary>
    public void RecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
    {
        PendingVertIds.AddRange(VertIds);
        PendingMeshDamage.AddRange(MeshDamage);
        AttemptRecordVehicleDamage();
    }

    /// <summary>
    /// Starts the recorder only when none is running and work is queued, handing it the shared
    /// queues themselves rather than copies.
    /// </summary>
    private void AttemptRecordVehicleDamage()
    {
        if (!IsDamageCalculationRunning && PendingVertIds.Count > 0)
        {
            IsDamageCalculationRunning = true;
            DamageRoutine = StartCoroutine(AsyncRecordVehicleDamage(PendingVertIds,PendingMeshDamage));
        }
    }

    /// <summary>
    /// Stops the recorder mid-run and drops everything queued, so nothing is written after a clear;
    /// nothing is cleared if no routine handle was stored.
    /// </summary>
    private void ForceCancelVehicleDamageRecord()
    {
        if (IsDamageCalculationRunning)
        {
            if(DamageRoutine != null)
            {
                StopCoroutine(DamageRoutine);
                IsDamageCalculationRunning = false;
                PendingVertIds.Clear();
                PendingMeshDamage.Clear();
            }
        }
    }

    /// <summary>
    /// Packs a displacement into one byte: bit 0 holds the sign, set for zero and positive values
    /// since Mathf.Sign(0) is 1, and bits 1 to 7 hold the magnitude scaled to 0..254 against
    /// MaxValue, filled greedily with weights 128 down to 2. A remainder of 1 is dropped, so 1.0
    /// scales to round(50.8) = 51 and is stored as 32 + 16 + 2 = 50.
    /// </summary>
    private byte FloatToByte(float InFloat)
    {
        System.Collections.BitArray BitArray = new System.Collections.BitArray(8);
        byte[] NewByte = new byte[1];

        BitArray.Set(0, Mathf.Sign(InFloat) == 1.0f);
        int InValue = Mathf.RoundToInt(254 * (Mathf.Abs(InFloat) / MaxValue));

        for (int i = 1; i < 8; i++)
        {
            bool Compare = InValue >= BinaryMultiTable[i - 1];
            BitArray.Set(i, Compare);

            if (Compare)
            {
                InValue -= BinaryMultiTable[i - 1];
            }
        }
        BitArray.CopyTo(NewByte, 0);
        return NewByte[0];
    }

    /// <summary>
    /// Reverses FloatToByte: sums the weights of bits 1 to 7, scales by MaxValue / 254 and applies
    /// the sign from bit 0. The stored 50 decodes to 50 / 254 × 5 ≈ 0.984, and a saturated 254 to
    /// exactly 5.
    /// </summary>
    private float ByteToFloat(byte InByte)
    {
        System.Collections.BitArray BitArray = new System.Collections.BitArray(new byte[] {InByte});

        int ShiftValue = 0;
        for (int i = 1; i < 8; i++)
        {
            ShiftValue += BitArray.Get(i) ? BinaryMultiTable[i - 1] : 0;
        }

        float InValue = (ShiftValue / 254.0f) * MaxValue;
        InValue *= BitArray.Get(0) ? 1.0f : -1.0f;
        return InValue;
    }

    /// <summary>
    /// Writes queued displacements into the active vehicle's car save record, spread over frames.
    /// EVPMainMeshId maps a vertex id to a slot, and the three byte lists hold that slot's packed
    /// x, y and z. A stored vertex is overwritten in place; a new one gets the next slot, keeping
    /// slots dense from 0 for DictionaryToArray.
    /// </summary>
    public IEnumerator AsyncRecordVehicleDamage(List<int> VertIds, List<Vector3> MeshDamage)
    {
        // The first yield defers the work to the next frame, and the save record is read only
        // after it.
        yield return null;
        CarStatusData StatusData = GetActiveVehicleSaveData().CarDamage;
        int CachedMeshIdCount = StatusData.EVPMainMeshId.Count;
        // Only the entries present now are processed; entries queued during the run sit past this
        // count and are left for the next run.
        int VectorLength = VertIds.Count;
        Dictionary<int,int> CachedMainMeshDictionary  = StatusData.EVPMainMeshId;

        int Key = -1;
        Vector3 CurMeshDamage = Vector3.zero;

        for (int i = 0; i < VectorLength; i++)
        {
            try
            {
                Key = GetKeyByVertId(CachedMainMeshDictionary,VertIds[i]);

                CurMeshDamage = MeshDamage[i];
                if (Key >= 0)
                {
                    StatusData.EVPMainMeshDamageX[Key] = FloatToByte(CurMeshDamage.x);
                    StatusData.EVPMainMeshDamageY[Key] = FloatToByte(CurMeshDamage.y);
                    StatusData.EVPMainMeshDamageZ[Key] = FloatToByte(CurMeshDamage.z);
                }
                else
                {
                    CachedMainMeshDictionary.Add(VertIds[i],CachedMeshIdCount);
                    StatusData.EVPMainMeshDamageX.Add(FloatToByte(CurMeshDamage.x));
                    StatusData.EVPMainMeshDamageY.Add(FloatToByte(CurMeshDamage.y));
                    StatusData.EVPMainMeshDamageZ.Add(FloatToByte(CurMeshDamage.z));
                    CachedMeshIdCount++;
                }
            }
            catch(ArgumentOutOfRangeException e)
            {
                // An index error on one entry is logged and the loop carries on with the next.
                Debug.LogError("Argument out of range! " + e.Message);
            }
            // Yields after entry 0 and after every 300th entry, capping the work done per frame.
            if (i % 300 == 0)
            {
                yield return null;
            }
        }

        // Removes just the processed prefix, then restarts if more was queued meanwhile.
        PendingVertIds.RemoveRange(0,VectorLength);
        PendingMeshDamage.RemoveRange(0,VectorLength);
        yield return null;
        IsDamageCalculationRunning = false;
        AttemptRecordVehicleDamage();
    }

    /// <summary>
    /// Returns the stored slot, or -1 when the vertex has none; slots start at 0.
    /// </summary>
    private int GetKeyByVertId(Dictionary<int,int> VertIds, int VertId)
    {
        if(VertIds.ContainsKey(VertId))
        {
            return VertIds[VertId];
        }
        return -1;
    }

    /// <summary>
    /// Inverts the vertex-to-slot map into an array indexed by slot holding vertex ids. It relies
    /// on slots being exactly 0 to CachedLength - 1, as AsyncRecordVehicleDamage assigns them; a
    /// slot outside that range would throw.
    /// </summary>
    private int[] DictionaryToArray(Dictionary<int,int> VertDictionary,int CachedLength)
    {
        int[] NewArray = new int[CachedLength];
        foreach (KeyValuePair<int,int> KeyValue in VertDictionary)
        {
            NewArray[KeyValue.Value] = KeyValue.Key;
        }
        return NewArray;
    }

    /// <summary>
    /// Rebuilds a car's saved dents and hands the vertex ids and decoded displacements, aligned by
    /// slot, to its damage component. Bikes, a missing save manager, a short save list and an empty
    /// record all return without change.
    /// </summary>
    public void RestoreVehicleDamage(int VehicleId)
    {
        if (Vehicles[VehicleId].VehicleType != VehicleTypes.Car)
        {
            return;
        }

        if (SaveDataManager.Instance != null && SaveDataManager.Instance.PlayerVehicleData.Count > VehicleId)
        {
            CarStatusData VehicleDamage = SaveDataManager.Instance.PlayerVehicleData[VehicleId].CarDamage;
            int CachedMeshIdCount = VehicleDamage.EVPMainMeshId.Count;
            if (CachedMeshIdCount > 0)
            {
                
                int[] MeshIds = DictionaryToArray (VehicleDamage.EVPMainMeshId,CachedMeshIdCount);
                Vector3[] Damages = new Vector3[CachedMeshIdCount];

                for (int i = 0; i < CachedMeshIdCount; i++)
                {
                    Damages[i] = new Vector3(
                        ByteToFloat(VehicleDamage.EVPMainMeshDamageX[i]),
                        ByteToFloat(VehicleDamage.EVPMainMeshDamageY[i]),
                        ByteToFloat(VehicleDamage.EVPMainMeshDamageZ[i])
                        );
                }
                Vehicles[VehicleId].CarScript.SelfVehicleDamage.RestoreDamage(MeshIds,Damages);
            }
        }
        return;
    }

    /// <summary>
    /// Cancels any in-flight recording first so it cannot refill the lists after they are cleared,
    /// then empties the active car's dent record and saves.
    /// </summary>
    public void ClearVehicleDamage()
    {
        ForceCancelVehicleDamageRecord();
        CarStatusData VehicleDamage = GetActiveVehicleSaveData().CarDamage;
        VehicleDamage.EVPMainMeshId.Clear();
        VehicleDamage.EVPMainMeshDamageX.Clear();
        VehicleDamage.EVPMainMeshDamageY.Clear();
        VehicleDamage.EVPMainMeshDamageZ.Clear();
        SaveDataManager.Instance.SaveSingle(SaveDataManager.SaveDataTypes.SavedData_VehicleData);
    }

    /// <summary>
    /// Status-panel regions named by impact direction; DamageCar and DamageBike refresh the one
    /// matching each hit, and UpdateAllVehicleDamageUI visits all four.
    /// </summary>
    public enum DamageSections
    {
        Front,
        Left,
        Rear,
        Right,
    }
}
