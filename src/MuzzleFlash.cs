/*
 * Shows the mesh flash when Shoot is called, at a random uniform scale around its starting x
 * scale, then hides it after a short random delay counted down each frame.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	// Private
	private Renderer SelfRenderer;
	private float TimeUntilHide = 0.0f;
	private float BaseScale = 0.0f;

	// Initialization
	void Awake()
	{
		SelfRenderer = GetComponent<MeshRenderer>();
		BaseScale = transform.localScale.x;
	}

	// Triggers the flash
	public void Shoot()
	{
		SelfRenderer.enabled = true;
		// A BaseScale of 1.0 gives a scale between 0.7 and 1.3.
		float Scale = Random.Range( BaseScale - 0.3f, BaseScale + 0.3f );
		transform.localScale = new Vector3( Scale, Scale, Scale );
		TimeUntilHide = Random.Range( 0.05f, 0.2f );
	}

	void Update()
	{
		// Skips all work while hidden with no time left.
		if( TimeUntilHide <= 0.0f && !SelfRenderer.enabled )
		{
			return;
		}

		// Clamping at zero keeps the timer from going negative.
		TimeUntilHide = Mathf.Clamp( TimeUntilHide - Time.deltaTime, 0.0f, int.MaxValue );
		if( TimeUntilHide <= 0.0f )
		{
			SelfRenderer.enabled = false;
		}
	}
}
