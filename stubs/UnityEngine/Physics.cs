// Stand-in for the Unity engine (not the real engine): physics components and queries. Nothing
// is simulated: velocities move nothing, and tests or the example play the physics engine by
// setting velocities, wheel hits and sending collision messages. Linecast tests BoxColliders.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float maxDepenetrationVelocity { get; set; } = 1E+32f;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		// Both move the transform at once
		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rot) => transform.rotation = rot;

		/// <summary>
		/// Adds a velocity away from the explosion: force × (1 − distance / radius) × 0.02, that is
		/// one default physics step for a body of mass 1. Kinematic bodies and bodies beyond the
		/// radius are not moved.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			Vector3 Away = position - explosionPosition;
			float Distance = Away.magnitude;
			if (isKinematic || (explosionRadius > 0f && Distance > explosionRadius)) return;
			float Falloff = explosionRadius > 0f ? 1f - Distance / explosionRadius : 1f;
			Vector3 Direction = Distance > 1E-05f ? Away / Distance : Vector3.up;
			velocity += Direction * (explosionForce * Falloff * 0.02f);
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) => this.name = name;
	}

	public struct WheelHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float force { get; set; }
		public float sidewaysSlip { get; set; }
	}

	public class WheelCollider : Collider
	{
		// Set by the physics side (not in Unity: there the simulation fills them)
		public bool isGrounded { get; set; }
		public WheelHit groundHit { get; set; }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = groundHit;
			return isGrounded;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
	}

	// Settable so the physics side can build one and send it with OnCollisionEnter
	public class Collision
	{
		GameObject OtherObject;

		public Collider collider { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

		// The collider's object unless set
		public GameObject gameObject
		{
			get { return !ReferenceEquals(OtherObject, null) ? OtherObject : (ReferenceEquals(collider, null) ? null : collider.gameObject); }
			set { OtherObject = value; }
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider == null ? null : collider.transform;
	}

	public class Physics
	{
		/// <summary>
		/// True when the segment from start to end enters an enabled BoxCollider of an active
		/// object (outside the Ignore Raycast layer); hitInfo is the nearest such hit. Boxes that
		/// contain start are not hit, as in Unity.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float Nearest = float.MaxValue;
			foreach (BoxCollider Box in Engine.All<BoxCollider>())
			{
				if (!Box.enabled || !Box.gameObject.activeInHierarchy || Box.gameObject.layer == 2) continue;
				Transform T = Box.transform;
				Vector3 A = T.InverseTransformPoint(start) - Box.center;
				Vector3 B = T.InverseTransformPoint(end) - Box.center;
				Vector3 Normal;
				float Enter;
				if (SlabTest(A, B, Box.size * 0.5f, out Enter, out Normal) && Enter < Nearest)
				{
					Nearest = Enter;
					hitInfo.point = start + (end - start) * Enter;
					hitInfo.normal = (T.rotation * Normal).normalized;
					hitInfo.collider = Box;
				}
			}
			return Nearest <= 1f;
		}

		// Where the segment A..B (0..1) enters the box of half size H around the origin, and the
		// face normal there
		static bool SlabTest(Vector3 A, Vector3 B, Vector3 H, out float Enter, out Vector3 Normal)
		{
			float[] From = { A.x, A.y, A.z }, To = { B.x, B.y, B.z }, Half = { System.Math.Abs(H.x), System.Math.Abs(H.y), System.Math.Abs(H.z) };
			float Exit = 1f;
			int Axis = -1;
			float Side = 0f;
			Enter = 0f;
			Normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float Delta = To[i] - From[i];
				if (System.Math.Abs(Delta) < 1e-9f)
				{
					if (System.Math.Abs(From[i]) > Half[i]) return false;
					continue;
				}
				float T1 = (-Half[i] - From[i]) / Delta, T2 = (Half[i] - From[i]) / Delta, FaceSide = -1f;
				if (T1 > T2)
				{
					float Swap = T1; T1 = T2; T2 = Swap;
					FaceSide = 1f;
				}
				if (T1 > Enter)
				{
					Enter = T1;
					Axis = i;
					Side = FaceSide;
				}
				Exit = System.Math.Min(Exit, T2);
				if (Enter > Exit) return false;
			}
			// Axis -1: the segment starts inside the box
			if (Axis < 0) return false;
			Normal = new Vector3(Axis == 0 ? Side : 0f, Axis == 1 ? Side : 0f, Axis == 2 ? Side : 0f);
			return true;
		}
	}
}
