// Stand-in for the Unity engine (not the real engine): the host side that runs the scene
// (Engine.Frame, Engine.Broadcast, Engine.ClearScene, the life cycle, messages, coroutines,
// destroys) plus Time, Debug, LayerMask, PlayerPrefs, Application and Screen.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Not part of Unity: plays the engine's part. Objects built under an inactive root get Awake
	/// and OnEnable when the root is activated; Frame runs one frame of the scene.
	/// </summary>
	public static class Engine
	{
		// Every live GameObject, in creation order (roots keep this order)
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static List<Coroutine> Coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, double>> PendingDestroys = new List<KeyValuePair<Object, double>>();
		static Dictionary<(System.Type, string), MethodInfo> Methods = new Dictionary<(System.Type, string), MethodInfo>();

		/// <summary>
		/// One frame: pending Start calls, FixedUpdate (while timeScale > 0), Update, coroutines,
		/// animators and OnAnimatorIK, audio, LateUpdate, WaitForEndOfFrame coroutines, destroys.
		/// </summary>
		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = deltaTime;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.Now += Time.deltaTime;

			Pass("Start");
			if (Time.timeScale > 0f) Pass("FixedUpdate");
			Pass("Update");
			RunCoroutines(false);
			foreach (Animator A in All<Animator>())
			{
				if (!A.IsOn || A.Destroyed) continue;
				A.Step(Time.deltaTime);
				foreach (Component C in A.gameObject.Components.ToArray())
				{
					if (C is MonoBehaviour && C.IsOn) Call((MonoBehaviour)C, "OnAnimatorIK", 0);
				}
			}
			foreach (AudioSource S in All<AudioSource>()) S.Step(Time.unscaledDeltaTime);
			Pass("LateUpdate");
			RunCoroutines(true);

			// Destroys asked for before this point whose delay has passed
			List<KeyValuePair<Object, double>> Due = PendingDestroys.FindAll(Pending => Pending.Value <= Time.Now);
			PendingDestroys.RemoveAll(Pending => Pending.Value <= Time.Now);
			foreach (KeyValuePair<Object, double> Pending in Due) DestroyNow(Pending.Key);
		}

		// Sends a message (e.g. OnApplicationPause, OnApplicationQuit) to every active behaviour
		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour B in All<MonoBehaviour>()) if (B.IsOn && !B.Destroyed) Call(B, message, arg);
		}

		/// <summary>
		/// Destroys every object at once (with OnDisable and OnDestroy), stops all coroutines and
		/// resets Time, the Input axes and the last opened TouchScreenKeyboard.
		/// </summary>
		public static void ClearScene()
		{
			while (Objects.Count > 0)
			{
				Transform Root = Objects[0].transform;
				while (Root.Parent != null) Root = Root.Parent;
				DestroyNow(Root.gameObject);
			}
			Coroutines.Clear();
			PendingDestroys.Clear();
			Time.Reset();
			Input.Axes.Clear();
			TouchScreenKeyboard.LastOpened = null;
		}

		// The object and everything below it, depth first
		internal static List<GameObject> Hierarchy(GameObject Top)
		{
			List<GameObject> Found = new List<GameObject>();
			AddHierarchy(Top, Found);
			return Found;
		}

		static void AddHierarchy(GameObject Go, List<GameObject> Found)
		{
			Found.Add(Go);
			foreach (Transform Child in Go.transform.Children.ToArray()) AddHierarchy(Child.gameObject, Found);
		}

		// Components of a type in the whole scene, in hierarchy order
		internal static List<T> All<T>() where T : Component
		{
			List<T> Found = new List<T>();
			foreach (GameObject Root in Objects.ToArray())
			{
				if (Root.transform.Parent != null) continue;
				foreach (GameObject Go in Hierarchy(Root))
				{
					foreach (Component C in Go.Components) if (C is T) Found.Add((T)C);
				}
			}
			return Found;
		}

		// Start goes to the behaviours not yet started, the other messages to the started ones
		static void Pass(string Message)
		{
			bool Starting = Message == "Start";
			foreach (MonoBehaviour B in All<MonoBehaviour>())
			{
				if (!B.IsOn || B.Destroyed || B.Started != !Starting) continue;
				B.Started = true;
				Call(B, Message);
			}
		}

		/// <summary>
		/// Brings a hierarchy in line with its activation: Awake for every not-yet-awake component
		/// of the active objects (hierarchy order), then OnEnable or OnDisable where the enabled
		/// state changed. Coroutines of inactive objects stop.
		/// </summary>
		internal static void Refresh(GameObject Top)
		{
			List<GameObject> Gos = Hierarchy(Top);
			foreach (GameObject Go in Gos)
			{
				foreach (Component C in Go.Components.ToArray())
				{
					if (!C.Awoken && !C.Destroyed && Go.activeInHierarchy)
					{
						C.Awoken = true;
						if (C is MonoBehaviour) Call((MonoBehaviour)C, "Awake");
					}
				}
			}
			foreach (GameObject Go in Gos)
			{
				foreach (Component C in Go.Components.ToArray()) if (C is Behaviour) UpdateEnabled((Behaviour)C);
				if (Go.activeInHierarchy) continue;
				foreach (Component C in Go.Components) if (C is MonoBehaviour) StopAll((MonoBehaviour)C);
			}
		}

		internal static void UpdateEnabled(Behaviour B)
		{
			bool On = B.Awoken && B.enabled && !B.Destroyed && B.gameObject.activeInHierarchy;
			if (On == B.IsOn) return;
			B.IsOn = On;
			if (!On && B is AudioSource) ((AudioSource)B).Stop();
			if (B is MonoBehaviour) Call((MonoBehaviour)B, On ? "OnEnable" : "OnDisable");
		}

		// The named method of the behaviour's class or its bases (public or not, 0 or 1 parameter)
		static MethodInfo Find(System.Type Type, string Name)
		{
			MethodInfo Found;
			if (Methods.TryGetValue((Type, Name), out Found)) return Found;
			for (System.Type T = Type; T != null && T != typeof(MonoBehaviour) && Found == null; T = T.BaseType)
			{
				foreach (MethodInfo M in T.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (M.Name == Name && M.GetParameters().Length <= 1)
					{
						Found = M;
						break;
					}
				}
			}
			Methods[(Type, Name)] = Found;
			return Found;
		}

		/// <summary>
		/// Calls a message if the behaviour has it; a returned IEnumerator runs as a coroutine.
		/// Exceptions thrown by game code come out unchanged.
		/// </summary>
		internal static void Call(MonoBehaviour Target, string Name, object Arg = null)
		{
			MethodInfo M = Find(Target.GetType(), Name);
			if (M == null) return;
			object Result;
			try
			{
				Result = M.Invoke(Target, M.GetParameters().Length == 0 ? null : new object[] { Arg });
			}
			catch (TargetInvocationException E)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(E.InnerException).Throw();
				throw;
			}
			if (Result is IEnumerator && Target.gameObject.activeInHierarchy) Target.StartCoroutine((IEnumerator)Result);
		}

		// Runs a coroutine to its next yield and records what it waits for
		internal static void Step(Coroutine Routine)
		{
			if (Routine.Done) return;
			bool More;
			try
			{
				More = Routine.Routine.MoveNext();
			}
			catch
			{
				Stop(Routine);
				throw;
			}
			if (!More)
			{
				Stop(Routine);
				return;
			}
			Routine.Wait = Routine.Routine.Current;
			Routine.YieldFrame = Time.frameCount;
			if (Routine.Wait is WaitForSeconds) Routine.ResumeTime = Time.Now + ((WaitForSeconds)Routine.Wait).Seconds;
			if (Routine.Wait is IEnumerator) Routine.Wait = Routine.Owner.StartCoroutine((IEnumerator)Routine.Wait);
		}

		static void RunCoroutines(bool EndOfFrame)
		{
			foreach (Coroutine Routine in Coroutines.ToArray())
			{
				if (Routine.Done || (Routine.Wait is WaitForEndOfFrame) != EndOfFrame) continue;
				bool Ready = EndOfFrame || Time.frameCount > Routine.YieldFrame;
				if (Routine.Wait is WaitForSeconds) Ready = Ready && Time.Now >= Routine.ResumeTime;
				if (Routine.Wait is Coroutine) Ready = ((Coroutine)Routine.Wait).Done;
				if (Ready) Step(Routine);
			}
		}

		internal static void Stop(Coroutine Routine)
		{
			Routine.Done = true;
			Coroutines.Remove(Routine);
		}

		internal static void StopAll(MonoBehaviour Owner)
		{
			foreach (Coroutine Routine in Coroutines.ToArray()) if (ReferenceEquals(Routine.Owner, Owner)) Stop(Routine);
		}

		internal static void DestroyLater(Object Obj, float Delay)
		{
			PendingDestroys.Add(new KeyValuePair<Object, double>(Obj, Time.Now + Delay));
		}

		/// <summary>
		/// A GameObject goes with its whole hierarchy: OnDisable for the enabled behaviours, then
		/// OnDestroy for the awoken ones. A component is removed from its GameObject.
		/// </summary>
		static void DestroyNow(Object Obj)
		{
			if (Obj.Destroyed || Obj is Transform) return;
			List<GameObject> Gos = (Obj is GameObject) ? Hierarchy((GameObject)Obj) : new List<GameObject>();
			List<Component> Gone = new List<Component>();
			foreach (GameObject Go in Gos) Gone.AddRange(Go.Components);
			if (Obj is Component) Gone.Add((Component)Obj);
			foreach (Component C in Gone)
			{
				if (C is Behaviour && C.IsOn)
				{
					C.IsOn = false;
					if (C is MonoBehaviour) Call((MonoBehaviour)C, "OnDisable");
				}
			}
			foreach (Component C in Gone) if (C is MonoBehaviour && C.Awoken) Call((MonoBehaviour)C, "OnDestroy");
			foreach (Component C in Gone)
			{
				if (C is MonoBehaviour) StopAll((MonoBehaviour)C);
				C.Destroyed = true;
			}
			if (Obj is Component) ((Component)Obj).gameObject.Components.Remove((Component)Obj);
			foreach (GameObject Go in Gos)
			{
				Go.Destroyed = true;
				Objects.Remove(Go);
			}
			Transform Parent = (Gos.Count > 0) ? Gos[0].transform.Parent : null;
			if (Parent != null) Parent.Children.Remove(Gos[0].transform);
			Obj.Destroyed = true;
		}

		/// <summary>
		/// Instantiate: a GameObject is copied with its hierarchy; components are copied field by
		/// field, with their own gameObject set to the copy. The copy's root is named "(Clone)" and
		/// goes through Awake/OnEnable like an added object.
		/// </summary>
		internal static GameObject Clone(GameObject Source, Vector3 Position, Quaternion Rotation)
		{
			GameObject Root = CloneHierarchy(Source, null);
			Root.name = Source.name + "(Clone)";
			Root.transform.position = Position;
			Root.transform.rotation = Rotation;
			Refresh(Root);
			return Root;
		}

		static GameObject CloneHierarchy(GameObject Source, Transform Parent)
		{
			GameObject Copy = new GameObject(Source.name);
			Copy.ActiveSelf = Source.ActiveSelf;
			Copy.layer = Source.layer;
			Copy.tag = Source.tag;
			Transform T = Copy.transform;
			T.localPosition = Source.transform.localPosition;
			T.localRotation = Source.transform.localRotation;
			T.localScale = Source.transform.localScale;
			T.Parent = Parent;
			if (Parent != null) Parent.Children.Add(T);
			foreach (Component C in Source.Components)
			{
				if (C is Transform) continue;
				Component CopyC = (Component)C.CloneRaw();
				CopyC.Owner = Copy;
				CopyC.Awoken = CopyC.Started = CopyC.IsOn = false;
				CopyC.OnCloned();
				Copy.Components.Add(CopyC);
			}
			foreach (Transform Child in Source.transform.Children) CloneHierarchy(Child.gameObject, T);
			return Copy;
		}
	}

	public class YieldInstruction { }

	// Returned by StartCoroutine; yield it to wait for that coroutine
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal bool Done;
		internal object Wait;
		internal int YieldFrame;
		internal double ResumeTime;

		internal Coroutine(MonoBehaviour Owner, IEnumerator Routine) { this.Owner = Owner; this.Routine = Routine; }
	}

	// Waits the given seconds of scaled time
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float Seconds;
		public WaitForSeconds(float seconds) => Seconds = seconds;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class Time
	{
		// Scaled seconds since the scene started, kept in double so long runs stay exact
		internal static double Now;

		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			Now = deltaTime = unscaledDeltaTime = frameCount = 0;
			timeScale = 1f;
		}
	}

	// Each message is one line on standard error
	public class Debug
	{
		public static void Log(object message) => System.Console.Error.WriteLine(message);
		public static void LogWarning(object message) => System.Console.Error.WriteLine("Warning: " + message);
		public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + message);
	}

	public struct LayerMask
	{
		// This project's layer settings: Unity's built-in layers, then the game's
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Bike", "Trees", "Enemy", "EnemyRagdoll" };

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(Names, layerName);

		public static string LayerToName(int layer) => (layer >= 0 && layer < Names.Length) ? Names[layer] : "";
	}

	// Kept in memory; Save writes "key TAB f:value" lines to PlayerPrefs.txt under
	// Application.persistentDataPath, which is read again whenever that path changes
	public class PlayerPrefs
	{
		static Dictionary<string, string> Values;
		static string LoadedPath;
		static System.Globalization.CultureInfo Invariant = System.Globalization.CultureInfo.InvariantCulture;

		static Dictionary<string, string> Prefs
		{
			get
			{
				if (LoadedPath != Application.persistentDataPath)
				{
					LoadedPath = Application.persistentDataPath;
					Values = new Dictionary<string, string>();
					string FilePath = Path.Combine(LoadedPath, "PlayerPrefs.txt");
					foreach (string Line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
					{
						string[] Parts = Line.Split('\t');
						if (Parts.Length == 2) Values[Parts[0]] = Parts[1];
					}
				}
				return Values;
			}
		}

		// The stored text after its kind ("f:" or "i:"), or null
		static string Get(string Key, string Kind)
		{
			string Value;
			return (Prefs.TryGetValue(Key, out Value) && Value.StartsWith(Kind)) ? Value.Substring(2) : null;
		}

		public static float GetFloat(string key, float defaultValue = 0f) { string V = Get(key, "f:"); return V == null ? defaultValue : float.Parse(V, Invariant); }
		public static int GetInt(string key, int defaultValue = 0) { string V = Get(key, "i:"); return V == null ? defaultValue : int.Parse(V, Invariant); }
		public static void SetFloat(string key, float value) => Prefs[key] = "f:" + value.ToString("R", Invariant);
		public static void SetInt(string key, int value) => Prefs[key] = "i:" + value.ToString(Invariant);

		public static void Save()
		{
			List<string> Lines = new List<string>();
			foreach (KeyValuePair<string, string> Pair in Prefs) Lines.Add(Pair.Key + "\t" + Pair.Value);
			File.WriteAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), Lines);
		}
	}

	public class Application
	{
		static string DataPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Game");

		// Settable (not in Unity) so tests can point it at a temporary folder; the folder exists once read
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(DataPath);
				return DataPath;
			}
			set { DataPath = value; }
		}
	}

	public class Screen
	{
		// Settable (not in Unity)
		public static int width { get; set; } = 1280;
	}
}
