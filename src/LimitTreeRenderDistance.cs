using UnityEngine;

public class LimitTreeRenderDistance : MonoBehaviour
{
	// Private
	private Camera SelfCamera;

	// Public
	public string TreeLayerName = "Trees";
	public float RenderDistance = 200.0f;

	// Initialization
	void Awake()
	{
		SelfCamera = GetComponent<Camera>();
		if( SelfCamera != null )
		{
			float[] LayerCullDistances = new float[32];
			// The layer named by TreeLayerName must exist. Otherwise NameToLayer returns -1 and the
			// index throws.
			LayerCullDistances[ LayerMask.NameToLayer( TreeLayerName ) ] = RenderDistance;

			SelfCamera.layerCullDistances = LayerCullDistances;
		}
	}
}
