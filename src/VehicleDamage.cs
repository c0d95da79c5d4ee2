using UnityEngine;

/// <summary>
/// Dents in the car body's mesh. The mesh's undamaged vertices are kept on first use so that
/// saved dents are applied on top of them and a repair puts them back.
/// </summary>
public class VehicleDamage : MonoBehaviour
{
	// Private
	private Vector3[] OriginalVertices;

	// Public
	public MeshFilter BodyMesh;

	/// <summary>
	/// Moves each listed vertex to its undamaged position plus its offset (the saved dents).
	/// </summary>
	public void RestoreDamage(int[] VertexIds, Vector3[] Offsets)
	{
		CaptureOriginalVertices();
		Vector3[] Vertices = BodyMesh.sharedMesh.vertices;
		for (int i = 0; i < VertexIds.Length; i++)
		{
			Vertices[VertexIds[i]] = OriginalVertices[VertexIds[i]] + Offsets[i];
		}
		BodyMesh.sharedMesh.vertices = Vertices;
	}

	// Puts every vertex back where it was undamaged
	public void Repair()
	{
		CaptureOriginalVertices();
		BodyMesh.sharedMesh.vertices = OriginalVertices;
	}

	void CaptureOriginalVertices()
	{
		if (OriginalVertices == null)
		{
			OriginalVertices = BodyMesh.sharedMesh.vertices;
		}
	}
}
