// Stand-in for the EVP (Edy's Vehicle Physics) plug-in's tire particle emitter: only used as a
// field type, so it is an empty component.
using UnityEngine;

namespace EVP
{
	public class TireParticleEmitter : MonoBehaviour { }
}
