using System.Collections.Generic;
using UnityEngine;

public class UITweenManager : MonoBehaviour
{
	public static UITweenManager Instance;

	[System.Serializable]
	public class TweenGroup
	{
		public string Name;
		public List<GameObject> Objects = new List<GameObject>();
	}

	// Named groups of HUD objects (ReturnVehicle, VehicleSelect, ResetVehicle)
	public List<TweenGroup> TweenGroups = new List<TweenGroup>();

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	// A group is active while any of its objects is shown; unknown groups are not
	public bool IsTweenGroupActive (string Name)
	{
		TweenGroup Group = GetGroup (Name);
		if (Group == null)
		{
			return false;
		}
		for (int i = 0; i < Group.Objects.Count; i++)
		{
			if (Group.Objects[i] != null && Group.Objects[i].activeSelf)
			{
				return true;
			}
		}
		return false;
	}

	// Shows or hides every object of the group
	public void SetTweenGroupActive (string Name, bool Active)
	{
		TweenGroup Group = GetGroup (Name);
		if (Group == null)
		{
			return;
		}
		for (int i = 0; i < Group.Objects.Count; i++)
		{
			if (Group.Objects[i] != null)
			{
				Group.Objects[i].SetActive (Active);
			}
		}
	}

	TweenGroup GetGroup (string Name)
	{
		for (int i = 0; i < TweenGroups.Count; i++)
		{
			if (TweenGroups[i].Name == Name)
			{
				return TweenGroups[i];
			}
		}
		return null;
	}
}
