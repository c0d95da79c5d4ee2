/*
 * Sets HUD label text, choosing the label for each LabelType through a switch.
 */
using UnityEngine;

public class IngameLabelManager : MonoBehaviour
{
	public static IngameLabelManager Instance;

	public enum LabelType { Siren }

	// The HUD label for each LabelType
	public UILabel SirenLabel;

	void Awake ()
	{
		// The first instance to wake keeps Instance.
		Instance = (Instance == null) ? this : Instance;
	}

	public void UpdateLabel (LabelType Type, string Text)
	{
		switch (Type)
		{
		case LabelType.Siren:
			SirenLabel.text = Text;
			break;
		}
	}
}
