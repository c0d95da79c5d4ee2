using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static InputManager Instance;

	// The horizontal direction held at the last GetMenuNavigation call
	int LastNavigation;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	/// <summary>
	/// -1 or 1 on the call where the horizontal axis is first pushed that way, 0 while it is held
	/// or released.
	/// </summary>
	public int GetMenuNavigation ()
	{
		float Axis = Input.GetAxisRaw ("Horizontal");
		int Direction = (Axis > 0.5f) ? 1 : ((Axis < -0.5f) ? -1 : 0);
		int Result = (Direction != LastNavigation) ? Direction : 0;
		LastNavigation = Direction;
		return Result;
	}

	// How far the wheelie is pulled, 0..1
	public float GetWheelie ()
	{
		return Mathf.Clamp01 (Input.GetAxis ("Vertical"));
	}
}
