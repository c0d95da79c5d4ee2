using UnityEngine;

public class IngameMessageManager : MonoBehaviour
{
	public static IngameMessageManager Instance;

	// The HUD label the messages are shown on
	public UILabel MessageLabel;

	// Unscaled seconds left before the shown message is hidden
	float RemainingTime;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	/// <summary>
	/// Shows the text for Duration seconds (unscaled, so also while paused), replacing any shown
	/// message. FadeTime and Important are accepted for the callers; the plain label neither
	/// fades nor queues.
	/// </summary>
	public void ShowMessage (string Text, float Duration, float FadeTime = 0.5f, bool Important = false)
	{
		MessageLabel.text = Text;
		MessageLabel.gameObject.SetActive (true);
		RemainingTime = Duration;
	}

	void Update ()
	{
		if (RemainingTime <= 0f)
		{
			return;
		}
		// Hide the message when its time is up
		RemainingTime -= Time.unscaledDeltaTime;
		if (RemainingTime <= 0f)
		{
			MessageLabel.gameObject.SetActive (false);
		}
	}
}
