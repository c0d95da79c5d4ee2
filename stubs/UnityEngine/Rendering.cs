// Stand-in for the Unity engine (not the real engine): renderers, meshes, materials, line and
// text renderers, cameras and particle systems. Nothing is drawn; they only keep their state.
namespace UnityEngine
{
	public class Material : Object
	{
		// The renderer that made this copy with its material/materials getter
		internal Renderer InstanceOf;

		// Not in Unity (there a Material needs a shader)
		public Material(string name) => this.name = name;
		public Material(Material source) => name = source.name;
	}

	public class Mesh : Object
	{
		Vector3[] Vertices = new Vector3[0];

		public Mesh() { }

		// Copies in both directions, as in Unity
		public Vector3[] vertices
		{
			get { return (Vector3[])Vertices.Clone(); }
			set { Vertices = (Vector3[])value.Clone(); }
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public class Renderer : Component
	{
		Material[] Materials = new Material[0];

		public bool enabled { get; set; } = true;

		/// <summary>
		/// Like Unity, the getters hand out this renderer's own copies: a material that the
		/// renderer did not copy itself is replaced by a copy named "... (Instance)" on first get.
		/// </summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < Materials.Length; i++) Own(i);
				return (Material[])Materials.Clone();
			}
			set { Materials = (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return Materials.Length > 0 ? Own(0) : null; }
			set
			{
				if (Materials.Length == 0) Materials = new Material[1];
				Materials[0] = value;
			}
		}

		Material Own(int Index)
		{
			Material M = Materials[Index];
			if (M != null && !ReferenceEquals(M.InstanceOf, this))
			{
				Materials[Index] = new Material(M) { name = M.name + " (Instance)", InstanceOf = this };
			}
			return Materials[Index];
		}

		internal override void OnCloned() => Materials = (Material[])Materials.Clone();
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] Positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) => Positions[index] = position;
		public Vector3 GetPosition(int index) => Positions[index];

		internal override void OnCloned()
		{
			base.OnCloned();
			Positions = (Vector3[])Positions.Clone();
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
	}

	public class Camera : Behaviour
	{
		float[] CullDistances = new float[32];

		// Copies in both directions, as in Unity
		public float[] layerCullDistances
		{
			get { return (float[])CullDistances.Clone(); }
			set { CullDistances = (float[])value.Clone(); }
		}
	}

	public class ParticleSystem : Component
	{
		// What the modules write through to
		MinMaxCurve RateOverTime = new MinMaxCurve(10f);
		MinMaxGradient StartColor = new MinMaxGradient { color = Color.white };

		public EmissionModule emission => new EmissionModule(this);
		public MainModule main => new MainModule(this);

		// A view of its system: setting a property changes the system, as in Unity
		public struct EmissionModule
		{
			readonly ParticleSystem Owner;
			internal EmissionModule(ParticleSystem system) => Owner = system;

			public MinMaxCurve rateOverTime { get { return Owner.RateOverTime; } set { Owner.RateOverTime = value; } }
		}

		public struct MainModule
		{
			readonly ParticleSystem Owner;
			internal MainModule(ParticleSystem system) => Owner = system;

			public MinMaxGradient startColor { get { return Owner.StartColor; } set { Owner.StartColor = value; } }
		}

		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant) => this.constant = constant;
			public float constant { get; set; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct MinMaxGradient
		{
			public Color color { get; set; }
		}
	}
}
