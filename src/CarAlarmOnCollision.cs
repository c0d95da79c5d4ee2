/*
 * Sounds an alarm and flashes the hazard lights for 10 seconds when something on the Player layer
 * hits the car, toggling the lights every 0.25 seconds. A new hit during an alarm does not restart
 * it.
 */
using UnityEngine;

public class CarAlarmOnCollision : MonoBehaviour
{
	bool IsTriggered = false;
	float TimeSinceTriggered = 0f;
	public AudioSource AlarmAudio;

	float TimeSinceHazardsChanged = 0f;
	bool ShowingHazards = false;
	public GameObject HazardsOn;
	public GameObject HazardsOff;

	void OnCollisionEnter (Collision Obj)
	{
		if (IsTriggered == false && Obj.gameObject.layer == LayerMask.NameToLayer ("Player"))
		{
			IsTriggered = true;
			TimeSinceTriggered = 0f;
			AlarmAudio.Play();
			SetHazards (true);
		}
	}

	void Update ()
	{
		if (IsTriggered)
		{
			TimeSinceTriggered += Time.deltaTime;
			TimeSinceHazardsChanged += Time.deltaTime;

			if (TimeSinceTriggered >= 10f)
			{
				IsTriggered = false;
				AlarmAudio.Stop();
				SetHazards (false);
			}
			else if (TimeSinceHazardsChanged >= 0.25f)
			{
				SetHazards (!ShowingHazards);
			}
		}
	}

	public void SetHazards (bool ShowHazards)
	{
		// The objects are swapped only on a real change, but the flash timer always resets, so
		// each call starts a new 0.25 second interval.
		if (ShowingHazards != ShowHazards)
		{
			HazardsOn.SetActive (ShowHazards);
			HazardsOff.SetActive (!ShowHazards);
		}
		TimeSinceHazardsChanged = 0f;
		ShowingHazards = ShowHazards;
	}
}
