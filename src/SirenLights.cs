using System.Collections.Generic;
using UnityEngine;

public class SirenLights : MonoBehaviour
{
	// Public
	public List<GameObject> Lights = new List<GameObject>();

	// Turns every siren light on or off
	public void SetSirenState(bool State)
	{
		for (int i = 0; i < Lights.Count; i++)
		{
			Lights[i].SetActive(State);
		}
	}
}
