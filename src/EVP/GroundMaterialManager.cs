/*
 * Finds the GroundMaterial whose PhysicMaterial matches the one given, scanning the array in order
 * and returning the first match.
 */
using UnityEngine;

namespace EVP
{
	public class GroundMaterialManager : MonoBehaviour
	{
		public GroundMaterial[] groundMaterials = new GroundMaterial[0];

		public GroundMaterial GetGroundMaterial( PhysicMaterial physicMaterial )
		{
			for( int i = 0, l = groundMaterials.Length; i < l; i++ )
			{
				if( groundMaterials[i].physicMaterial == physicMaterial )
				{
					return groundMaterials[i];
				}
			}
			// Reached when nothing matches, including an empty array, so callers must handle null.
			return null;
		}
	}
}
