/*
 * Shows the not-enough-money screen with a caller's message, setting the label text then
 * activating the screen.
 */
using UnityEngine;

public class MoreCoinsScreenManager : MonoBehaviour
{
	public static MoreCoinsScreenManager Instance;

	// The not-enough-money screen and its message label
	public GameObject MoreCoinsScreen;
	public UILabel MessageLabel;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	public void ShowMessage (string Text)
	{
		MessageLabel.text = Text;
		MoreCoinsScreen.SetActive (true);
	}
}
