using UnityEngine;

public class MessagePopupManager : MonoBehaviour
{
	public static MessagePopupManager Instance;

	// The popup object (not the manager's own object, so Update keeps running while hidden)
	public GameObject Popup;
	public UILabel TitleLabel;
	public UILabel BodyLabel;
	public UILabel ConfirmLabel;
	public UILabel CancelLabel;
	// Hidden for plain messages, which only have the confirm (OK) button
	public GameObject CancelButton;

	System.Action ConfirmHandler;
	System.Action CancelHandler;
	// The buttons react once TimeSinceShown (unscaled) reaches ButtonDelay
	float ButtonDelay;
	float TimeSinceShown;

	void Awake ()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	// A plain message with an OK button
	public void ShowMessage (string Title, string Body)
	{
		ShowMessage (Title, Body, null, null, "OK", string.Empty, 0f);
		CancelButton.SetActive (false);
	}

	/// <summary>
	/// A question with confirm and cancel buttons calling the handlers. The buttons react only
	/// after Delay unscaled seconds.
	/// </summary>
	public void ShowMessage (string Title, string Body, System.Action OnConfirm, System.Action OnCancel, string ConfirmText, string CancelText, float Delay)
	{
		TitleLabel.text = Title;
		BodyLabel.text = Body;
		ConfirmLabel.text = ConfirmText;
		CancelLabel.text = CancelText;
		CancelButton.SetActive (true);
		ConfirmHandler = OnConfirm;
		CancelHandler = OnCancel;
		ButtonDelay = Delay;
		TimeSinceShown = 0f;
		Popup.SetActive (true);
	}

	void Update ()
	{
		TimeSinceShown += Time.unscaledDeltaTime;
	}

	// The confirm button's OnClick
	public void OnConfirmClicked ()
	{
		System.Action Handler = ConfirmHandler;
		if (Close())
		{
			if (Handler != null)
			{
				Handler();
			}
		}
	}

	// The cancel button's OnClick
	public void OnCancelClicked ()
	{
		System.Action Handler = CancelHandler;
		if (Close())
		{
			if (Handler != null)
			{
				Handler();
			}
		}
	}

	/// <summary>
	/// Hides the popup and forgets its handlers (before they run, as a handler may show a new
	/// popup). False when the popup is hidden or its buttons are not ready yet.
	/// </summary>
	bool Close ()
	{
		if (!Popup.activeSelf || TimeSinceShown < ButtonDelay)
		{
			return false;
		}
		Popup.SetActive (false);
		ConfirmHandler = null;
		CancelHandler = null;
		return true;
	}
}
