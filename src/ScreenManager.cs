using UnityEngine;

public class ScreenManager : MonoBehaviour
{
	public enum ScreenType
	{
		Ingame,
		BikeSelect
	}

	public static ScreenManager Instance;

	// The root object of each screen
	public GameObject IngameScreen;
	public GameObject BikeSelectScreen;

	public ScreenType ActiveScreen { get; private set; }

	void Awake()
	{
		Instance = (Instance == null) ? this : Instance;
	}

	/// <summary>
	/// Shows the chosen screen's object, hiding the others first when HideOthers is set, so the
	/// chosen screen's OnEnable handlers run once it opens.
	/// </summary>
	public void SetScreen(ScreenType Screen, bool HideOthers)
	{
		ActiveScreen = Screen;

		if (HideOthers)
		{
			if (Screen != ScreenType.Ingame)
			{
				SetScreenObjectActive(IngameScreen, false);
			}
			if (Screen != ScreenType.BikeSelect)
			{
				SetScreenObjectActive(BikeSelectScreen, false);
			}
		}

		SetScreenObjectActive(Screen == ScreenType.Ingame ? IngameScreen : BikeSelectScreen, true);
	}

	public bool IsIngame()
	{
		return ActiveScreen == ScreenType.Ingame;
	}

	private void SetScreenObjectActive(GameObject ScreenObject, bool WantActive)
	{
		if (ScreenObject != null)
		{
			ScreenObject.SetActive(WantActive);
		}
	}
}
