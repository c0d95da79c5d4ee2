using UnityEngine;

namespace EVP
{
	public class MarkPoint
	{
		public Vector3 pos = Vector3.zero;
		public Vector3 normal = Vector3.zero;
		/// <summary>
		/// This is a Vector4 like Unity mesh tangents, whose w holds handedness.
		/// </summary>
		public Vector4 tangent = Vector4.zero;
		public float intensity = 0;
		public int lastIndex;
		// for sleep update, data used for rendering
		public Vector3 posl = Vector3.zero;
		public Vector3 posr = Vector3.zero;
	}
}
