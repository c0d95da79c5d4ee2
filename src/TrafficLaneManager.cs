using System.Collections.Generic;
using UnityEngine;

public class TrafficLaneManager : MonoBehaviour
{
	public static TrafficLaneManager Instance;

	// The material burnt-out vehicles are drawn with
	public Material BurntMaterial;
	// Transforms the traffic keeps an eye on (the player's vehicles)
	public List<Transform> MonitoredTransforms = new List<Transform>();

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void AddMonitoredTransform (Transform Target)
	{
		if (!MonitoredTransforms.Contains (Target))
		{
			MonitoredTransforms.Add (Target);
		}
	}
}
