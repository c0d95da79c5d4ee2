/*
 * Serializable settings record that pairs a PhysicMaterial with a marks renderer, particle
 * emitter, hard or soft surface type, grip and drag.
 */
using UnityEngine;

namespace EVP
{
	[System.Serializable]
	public class GroundMaterial
	{
		public enum SurfaceType
		{
			Hard,
			Soft
		}

		public PhysicMaterial physicMaterial;
		public TireMarksRenderer marksRenderer;
		public TireParticleEmitter particleEmitter;
		public SurfaceType surfaceType;
		public float grip = 1f;
		public float drag = 0.1f;
	}
}
