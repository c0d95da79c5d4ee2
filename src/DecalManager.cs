using System.Collections.Generic;
using UnityEngine;

public static class DecalManager
{
	// Every decal created and not yet cleaned up (destroyed ones are dropped as they are found)
	static List<GameObject> Decals = new List<GameObject>();

	/// <summary>
	/// Creates a blank decal object with that name at the world position and rotation, under the
	/// parent. Persistent is accepted for the callers; plain decals never fade.
	/// </summary>
	public static GameObject CreateDecal (string Name, Vector3 Position, Quaternion Rotation, Transform Parent, bool Persistent)
	{
		Decals.RemoveAll (Decal => Decal == null);
		GameObject NewDecal = new GameObject (Name);
		NewDecal.transform.SetParent (Parent);
		NewDecal.transform.position = Position;
		NewDecal.transform.rotation = Rotation;
		Decals.Add (NewDecal);
		return NewDecal;
	}

	// Destroys the decals with that name anywhere under the parent
	public static void CleanupDecalsWithParent (string Name, Transform Parent)
	{
		Cleanup (Name, Parent);
	}

	// Destroys every decal anywhere under the parent
	public static void CleanupDecalsWithParent (Transform Parent)
	{
		Cleanup (null, Parent);
	}

	static void Cleanup (string Name, Transform Parent)
	{
		for (int i = Decals.Count - 1; i >= 0; i--)
		{
			if (Decals[i] == null)
			{
				Decals.RemoveAt (i);
			}
			else if ((Name == null || Decals[i].name == Name) && IsUnder (Decals[i].transform, Parent))
			{
				Object.Destroy (Decals[i]);
				Decals.RemoveAt (i);
			}
		}
	}

	static bool IsUnder (Transform Child, Transform Parent)
	{
		for (Transform Current = Child.parent; Current != null; Current = Current.parent)
		{
			if (Current == Parent)
			{
				return true;
			}
		}
		return false;
	}
}
