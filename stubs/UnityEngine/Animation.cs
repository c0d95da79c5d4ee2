// Stand-in for the Unity engine (not the real engine): the Animator and its clips. Nothing is
// animated: each layer only keeps its current state (named like its clip) and that state's
// time, which the frame loop advances while the Animator is enabled.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

	public class AnimationClip : Object
	{
		public AnimationClip() { }

		// Settable (read-only in Unity, where it comes from the clip's keys)
		public float length { get; set; }
	}

	public class RuntimeAnimatorController : Object
	{
		// Settable (read-only in Unity, where it comes from the controller asset)
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public struct AnimatorStateInfo
	{
		internal string Name;

		public float length { get; internal set; }
		public float normalizedTime { get; internal set; }
		public bool IsName(string name) => Name != null && Name == name;
	}

	public class Animator : Behaviour
	{
		class LayerState
		{
			public string Name;
			public float Time;
		}

		Dictionary<string, float> Floats = new Dictionary<string, float>();
		Dictionary<string, bool> Bools = new Dictionary<string, bool>();
		Dictionary<int, LayerState> Layers = new Dictionary<int, LayerState>();
		Vector3[] IKPositions = new Vector3[4];
		Quaternion[] IKRotations = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
		float[] IKPositionWeights = new float[4];
		float[] IKRotationWeights = new float[4];

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// True once it has a controller
		public bool isInitialized => runtimeAnimatorController != null;

		public void SetFloat(string name, float value) => Floats[name] = value;
		public float GetFloat(string name) { float Value; return Floats.TryGetValue(name, out Value) ? Value : 0f; }
		public void SetBool(string name, bool value) => Bools[name] = value;
		public bool GetBool(string name) { bool Value; return Bools.TryGetValue(name, out Value) && Value; }

		/// <summary>
		/// Makes the state (a clip of the controller with that name) current on the layer (-1:
		/// layer 0), from normalizedTime; by default a state already playing goes on. Unknown
		/// states are ignored, as in Unity.
		/// </summary>
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			AnimationClip Clip = FindClip(stateName);
			if (Clip == null) return;
			LayerState State = GetLayer(layer < 0 ? 0 : layer);
			if (State.Name == stateName && float.IsNegativeInfinity(normalizedTime)) return;
			State.Name = stateName;
			State.Time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * Clip.length;
		}

		// The transition is instant here: the state becomes current at once
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			Play(stateName, layer, normalizedTimeOffset);
		}

		// Length is the clip's; normalizedTime is time / length and keeps growing past 1
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			LayerState State = GetLayer(layerIndex);
			AnimationClip Clip = FindClip(State.Name);
			AnimatorStateInfo Info = new AnimatorStateInfo();
			Info.Name = State.Name;
			Info.length = Clip == null ? 0f : Clip.length;
			Info.normalizedTime = (Clip == null || Clip.length <= 0f) ? 0f : State.Time / Clip.length;
			return Info;
		}

		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => IKPositions[(int)goal] = goalPosition;
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => IKRotations[(int)goal] = goalRotation;
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) => IKPositionWeights[(int)goal] = value;
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) => IKRotationWeights[(int)goal] = value;
		public Vector3 GetIKPosition(AvatarIKGoal goal) => IKPositions[(int)goal];
		public float GetIKPositionWeight(AvatarIKGoal goal) => IKPositionWeights[(int)goal];

		internal void Step(float DeltaTime)
		{
			foreach (LayerState State in Layers.Values) if (State.Name != null) State.Time += DeltaTime;
		}

		LayerState GetLayer(int Layer)
		{
			LayerState State;
			if (!Layers.TryGetValue(Layer, out State))
			{
				State = new LayerState();
				Layers[Layer] = State;
			}
			return State;
		}

		AnimationClip FindClip(string Name)
		{
			if (runtimeAnimatorController == null || Name == null) return null;
			foreach (AnimationClip Clip in runtimeAnimatorController.animationClips) if (Clip != null && Clip.name == Name) return Clip;
			return null;
		}

		internal override void OnCloned()
		{
			Floats = new Dictionary<string, float>(Floats);
			Bools = new Dictionary<string, bool>(Bools);
			Layers = new Dictionary<int, LayerState>();
			IKPositions = (Vector3[])IKPositions.Clone();
			IKRotations = (Quaternion[])IKRotations.Clone();
			IKPositionWeights = (float[])IKPositionWeights.Clone();
			IKRotationWeights = (float[])IKRotationWeights.Clone();
		}
	}
}
