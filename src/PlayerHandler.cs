/*
 * Gives GameManager and PoliceMissionManager the player object through a static Instance.
 */
using UnityEngine;

// Sits on the player-on-foot object
public class PlayerHandler : MonoBehaviour
{
	public static PlayerHandler Instance;

	void Awake()
	{
		// A later copy waking leaves the first Instance in place.
		Instance = (Instance == null) ? this : Instance;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}
}
