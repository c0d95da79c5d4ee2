/*
 * Animates a barrier arm that opens when the player, or the active vehicle in vehicle mode, comes
 * within 15 units of the barrier and closes otherwise. A 0 to 1 progress value is stepped each
 * frame and mapped to the arm's rotation. The movement sound plays at a lower pitch while opening
 * and a higher one while closing, and stops once the arm is at rest.
 */
using UnityEngine;

public class BarrierHandler : MonoBehaviour
{
    public Transform BarrierArm;
    public AudioSource BarrierMovementAudio;
    
    float ArmStatusValue = 0f;
    Vector3 CachedSelfPos;
    bool ArmWantedOpen = false;

    void Awake ()
    {
        // The position is cached once, so a barrier moved after Awake still measures from its
        // original spot.
        CachedSelfPos = transform.position;
    }

    void Update ()
    {
        // Stuff is visible
        if (ScreenManager.Instance.IsIngame())
        {
            // Update arm position
            Vector3 WantedCheckPos = GameManager.Instance.IsInVehicleMode ? VehicleManager.Instance.GetActiveVehicle().Container.transform.position : PlayerHandler.Instance.GetPosition();
            ArmWantedOpen = Vector3.Distance (WantedCheckPos, CachedSelfPos) <= 15f;

            if ((ArmStatusValue < 1f && ArmWantedOpen) || (ArmStatusValue > 0f && !ArmWantedOpen))
            {
                // Full travel from 0 to 1 takes 0.75 seconds, and each step is clamped at the end
                // it is heading for.
                float ArmMoveAmount = Time.deltaTime / 0.75f;
                ArmStatusValue = ArmWantedOpen ? ((ArmStatusValue + ArmMoveAmount >= 1f) ? 1f : (ArmStatusValue + ArmMoveAmount)) : ((ArmStatusValue - ArmMoveAmount <= 0f) ? 0f : (ArmStatusValue - ArmMoveAmount));

                if (BarrierMovementAudio.isPlaying == false)
                {
                    BarrierMovementAudio.Play();
                }
                BarrierMovementAudio.pitch = (ArmWantedOpen ? 0.8f : 1.2f);
                
                BarrierArm.localEulerAngles = new Vector3(Mathf.Lerp (-90f, -160f, ArmStatusValue), 0f, 0f);
            }
            else
            {
                // Done moving!
                if (BarrierMovementAudio.isPlaying)
                {
                    BarrierMovementAudio.Stop();
                }
            }
        }
    }
}
