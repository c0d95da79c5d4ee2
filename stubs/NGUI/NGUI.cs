// Stand-in for the NGUI plug-in (not the real NGUI): the few widgets, the tweener and
// NGUITools members that the game calls. Nothing is drawn; widgets only keep their state.
// NGUI's events (OnClick, OnDrag, ...) reach components through SendMessage.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	/// <summary>
	/// One side of a widget's anchor: relative is the fraction of the target, absolute the
	/// pixel offset.
	/// </summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public float relative;
		public float absolute;

		public AnchorPoint() { }
		public AnchorPoint(float Relative) { relative = Relative; }

		public void Set(float Relative, float Absolute)
		{
			relative = Relative;
			absolute = Absolute;
		}
	}

	public Color color = Color.white;
	public AnchorPoint rightAnchor = new AnchorPoint(1f);

	public GameObject cachedGameObject { get { return gameObject; } }

	// Nothing is laid out: the anchors only keep their values
	public void ResetAndUpdateAnchors() { }
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISpriteAnimation : MonoBehaviour
{
	public string namePrefix = string.Empty;
	public bool isPlaying { get { return Playing; } }

	private bool Playing = false;

	public void Play() { Playing = true; }
}

public class UITweener : MonoBehaviour
{
	// The tween runs while the component is enabled
	public void PlayForward() { enabled = true; }
}

public static class NGUITools
{
	public static void SetActive(GameObject Go, bool State)
	{
		if (Go != null) Go.SetActive(State);
	}

	/// <summary>
	/// Sets the layer of the object and of everything below it.
	/// </summary>
	public static void SetLayer(GameObject Go, int Layer)
	{
		Go.layer = Layer;
		Transform T = Go.transform;
		for (int i = 0; i < T.childCount; i++)
			SetLayer(T.GetChild(i).gameObject, Layer);
	}
}
