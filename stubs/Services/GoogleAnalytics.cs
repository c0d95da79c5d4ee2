// Stand-in for the Google Analytics plug-in (not the real one): events are written to the
// log and sent nowhere.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static GoogleAnalytics Instance;

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void LogEvent(string Category, string Action, string Label, long Value)
	{
		Debug.Log("[GoogleAnalytics] " + Category + " / " + Action + " / " + Label + " / " + Value);
	}
}
