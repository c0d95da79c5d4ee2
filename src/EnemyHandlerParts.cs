using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EnemyHandlerParts
{
	// Candidate parts of the character model; the chosen one is kept, the others destroyed
	public List<GameObject> Weapon = new List<GameObject>();
	public List<GameObject> Ammo = new List<GameObject>();
	public List<GameObject> Body = new List<GameObject>();
	public List<GameObject> Hand = new List<GameObject>();
	public List<GameObject> Head = new List<GameObject>();
	public List<GameObject> Pants = new List<GameObject>();
	public List<GameObject> Shoes = new List<GameObject>();
}
