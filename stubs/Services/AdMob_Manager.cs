// Stand-in for the AdMob ad manager (not the real AdMob plug-in): no ad is ever loaded, so
// IntIsReady stays false unless a test sets it; showing an interstitial only logs it.
using UnityEngine;

public class AdMob_Manager : MonoBehaviour
{
	public static AdMob_Manager Instance;

	// True when an interstitial is loaded and can be shown
	public bool IntIsReady = false;

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void DestroyBanner()
	{
		Debug.Log("[AdMob] Banner destroyed");
	}

	// A shown interstitial is used up
	public void ShowInterstitial(bool Force)
	{
		Debug.Log("[AdMob] Interstitial shown (ready: " + IntIsReady + ")");
		IntIsReady = false;
	}
}
