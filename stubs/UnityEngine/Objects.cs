// Stand-in for the Unity engine (not the real engine): the object model (Object, GameObject,
// Component, Behaviour, MonoBehaviour, Transform) and the inspector attributes. The life cycle
// itself (Awake, OnEnable, Start, frames, destroys) is run by Engine in Engine.cs.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string ObjectName = string.Empty;
		internal bool Destroyed;

		public string name
		{
			get { return (this is Component) ? ((Component)this).gameObject.name : ObjectName; }
			set
			{
				if (this is Component) ((Component)this).gameObject.name = value;
				else ObjectName = value;
			}
		}

		// A destroyed object counts as null, as in Unity
		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;

		public static bool operator ==(Object x, Object y)
		{
			bool XNull = IsNull(x), YNull = IsNull(y);
			return (XNull || YNull) ? (XNull && YNull) : ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) => !(x == y);
		public static implicit operator bool(Object exists) => !IsNull(exists);

		public override bool Equals(object other) => (other == null || other is Object) && this == (Object)other;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

		/// <summary>
		/// Destroys the object at the end of the frame in which t (scaled) seconds have passed.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsNull(obj)) Engine.DestroyLater(obj, t);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)(Object)Engine.Clone((GameObject)(Object)original, position, rotation);
		}

		internal Object CloneRaw() => (Object)MemberwiseClone();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> Components = new List<Component>();
		internal bool ActiveSelf = true;
		Transform SelfTransform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			SelfTransform = new Transform();
			SelfTransform.Owner = this;
			Components.Add(SelfTransform);
			Engine.Objects.Add(this);
		}

		public Transform transform => SelfTransform;
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string tag) => this.tag == tag;

		public bool activeSelf => ActiveSelf;
		public bool activeInHierarchy
		{
			get { return ActiveSelf && !Destroyed && (SelfTransform.Parent == null || SelfTransform.Parent.Owner.activeInHierarchy); }
		}

		// Activation runs Awake and OnEnable of the newly active hierarchy; deactivation OnDisable
		public void SetActive(bool value)
		{
			if (ActiveSelf != value && !Destroyed)
			{
				ActiveSelf = value;
				Engine.Refresh(this);
			}
		}

		public T GetComponent<T>()
		{
			foreach (Component C in Components) if (C is T) return (T)(object)C;
			return default(T);
		}

		public Component GetComponent(System.Type type)
		{
			foreach (Component C in Components) if (type.IsInstanceOfType(C)) return C;
			return null;
		}

		// This object and all below it, depth first; inactive objects only when asked
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> Found = new List<T>();
			foreach (GameObject Go in Engine.Hierarchy(this))
			{
				if (!includeInactive && !Go.activeInHierarchy) continue;
				foreach (Component C in Go.Components) if (C is T) Found.Add((T)(object)C);
			}
			return Found.ToArray();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Also adds what [RequireComponent] asks for; on an active object Awake and OnEnable run at once
		internal Component AddComponent(System.Type type)
		{
			foreach (RequireComponent Required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (Required.m_Type0 != null && GetComponent(Required.m_Type0) == null) AddComponent(Required.m_Type0);
			}
			Component Added = (Component)System.Activator.CreateInstance(type, true);
			Added.Owner = this;
			Components.Add(Added);
			Engine.Refresh(this);
			return Added;
		}

		/// <summary>
		/// Calls the named method (public or not, 0 or 1 parameter) on every MonoBehaviour of this
		/// object that has it. Inactive objects get no messages.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (Component C in Components.ToArray())
			{
				if (C is MonoBehaviour && !C.Destroyed) Engine.Call((MonoBehaviour)C, methodName, value);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject Owner;
		// Life-cycle state kept by Engine
		internal bool Awoken;
		internal bool Started;
		internal bool IsOn;

		public GameObject gameObject => Owner;
		public Transform transform => Owner.transform;
		public string tag { get { return Owner.tag; } set { Owner.tag = value; } }
		public bool CompareTag(string tag) => Owner.CompareTag(tag);

		public T GetComponent<T>() => Owner.GetComponent<T>();
		public Component GetComponent(System.Type type) => Owner.GetComponent(type);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Owner.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName, object value = null) => Owner.SendMessage(methodName, value);

		// Engine components copy their own arrays here so a clone does not share them
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		bool Enabled = true;

		public bool enabled
		{
			get { return Enabled; }
			set
			{
				if (Enabled != value)
				{
					Enabled = value;
					Engine.UpdateEnabled(this);
				}
			}
		}

		// True between OnEnable and OnDisable
		public bool isActiveAndEnabled => IsOn;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// Runs the routine up to its first yield at once; the frame loop resumes it. Stops when
		/// the object is deactivated or destroyed (not when the behaviour is disabled).
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine Routine = new Coroutine(this, routine);
			Engine.Coroutines.Add(Routine);
			Engine.Step(Routine);
			return Routine;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) Engine.Stop(routine);
		}

	}

	public class Transform : Component
	{
		internal Transform Parent;
		internal List<Transform> Children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = (Parent == null) ? value : Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return (Parent == null) ? localRotation : Parent.rotation * localRotation; }
			set { localRotation = (Parent == null) ? value : Quaternion.Inverse(Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		// Product of the scales up the hierarchy (approximate under rotation, as in Unity)
		public Vector3 lossyScale
		{
			get { return (Parent == null) ? localScale : Scale(Parent.lossyScale, localScale); }
		}

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		public Transform parent { get { return Parent; } set { SetParent(value); } }
		public int childCount => Children.Count;
		public Transform GetChild(int index) => Children[index];

		// True for parent itself and anything below it
		public bool IsChildOf(Transform parent)
		{
			for (Transform T = this; T != null; T = T.Parent) if (ReferenceEquals(T, parent)) return true;
			return false;
		}

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>
		/// Moves this transform under parent (null: to the root). With worldPositionStays the
		/// world position, rotation and scale are kept, otherwise the local values.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, Parent)) return;
			Vector3 WorldPosition = position;
			Quaternion WorldRotation = rotation;
			Vector3 WorldScale = lossyScale;
			if (Parent != null) Parent.Children.Remove(this);
			Parent = parent;
			if (parent != null) parent.Children.Add(this);
			if (worldPositionStays)
			{
				position = WorldPosition;
				rotation = WorldRotation;
				Vector3 ParentScale = (parent == null) ? Vector3.one : parent.lossyScale;
				localScale = new Vector3(Divide(WorldScale.x, ParentScale.x), Divide(WorldScale.y, ParentScale.y), Divide(WorldScale.z, ParentScale.z));
			}
			Engine.Refresh(gameObject);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 InParent = localPosition + localRotation * Scale(localScale, position);
			return (Parent == null) ? InParent : Parent.TransformPoint(InParent);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 InParent = (Parent == null) ? position : Parent.InverseTransformPoint(position);
			Vector3 Unrotated = Quaternion.Inverse(localRotation) * (InParent - localPosition);
			return new Vector3(Divide(Unrotated.x, localScale.x), Divide(Unrotated.y, localScale.y), Divide(Unrotated.z, localScale.z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

		static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static float Divide(float a, float b) => b == 0f ? 0f : a / b;
	}

	[System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : System.Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) => this.header = header;
	}

	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class RangeAttribute : System.Attribute
	{
		public readonly float min;
		public readonly float max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}

	// AddComponent adds the required component first when the object lacks it
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : System.Attribute
	{
		public System.Type m_Type0;
		public RequireComponent(System.Type requiredComponent) => m_Type0 = requiredComponent;
	}
}
