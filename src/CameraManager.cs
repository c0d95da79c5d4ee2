using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public static CameraManager Instance;

	// The camera moved each frame; the manager's own transform when not set
	public Transform CameraTransform;
	public Transform FollowTarget;
	public float FollowDistance = 6f;
	public float FollowHeight = 2f;

	// While set, the camera looks along OverrideDirection instead of the target's forward
	public bool IsOverridingVelocity;
	public Vector3 OverrideDirection;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
		if (CameraTransform == null)
		{
			CameraTransform = transform;
		}
	}

	public void SetFollowTarget (Transform Target)
	{
		FollowTarget = Target;
	}

	// The drift camera: keep looking along the given direction
	public void EnableOverrideVelocity (Vector3 Direction, bool Instant)
	{
		IsOverridingVelocity = true;
		OverrideDirection = Direction;
	}

	public void DisableOverrideVelocity (bool Instant)
	{
		IsOverridingVelocity = false;
	}

	void LateUpdate ()
	{
		if (FollowTarget == null)
		{
			return;
		}
		// Sit behind the target along the viewing direction, raised, looking at it
		Vector3 Direction = IsOverridingVelocity ? OverrideDirection.normalized : FollowTarget.forward;
		CameraTransform.position = FollowTarget.position - Direction * FollowDistance + Vector3.up * FollowHeight;
		CameraTransform.rotation = Quaternion.LookRotation (FollowTarget.position - CameraTransform.position);
	}
}
