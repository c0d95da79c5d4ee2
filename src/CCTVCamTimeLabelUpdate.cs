/*
 * Shows a ticking CCTV timestamp with hundredths of a second. OnEnable reads the clock once to
 * seed a seconds counter and a fixed day/month/year prefix. After that, Update advances the
 * counter by unscaled frame time, so the clock keeps running during pauses. Work alternates by
 * frame: even frames rebuild the string and odd frames assign it to the label.
 */
using UnityEngine;

public class CCTVCamTimeLabelUpdate : MonoBehaviour
{
	UILabel SelfLabel;

	string CachedStringStart;
	string CachedFullString;

	int CachedHour = 0;
	string CachedHourString; // "04"
	int CachedMinute = 0;
	string CachedMinuteString; // "18"
	int CachedSecond = 0;
	string CachedSecondString; // "32"

	int UnixTime = 0;
	float SecondsSinceUnixUpdate = 0f;
	string FullString;

	void Awake ()
	{
		SelfLabel = GetComponent<UILabel>();
	}

	void OnEnable ()
	{
		UnixTime = (int)((System.DateTime.Now - GameManager.Instance.EpochStart).TotalSeconds);

		System.DateTime Cached = System.DateTime.Now;
		CachedHour = Cached.Hour;
		CachedHourString = CachedHour.ToString ("00");
		CachedMinute = Cached.Minute;
		CachedMinuteString = CachedMinute.ToString ("00");
		CachedSecond = Cached.Second;
		CachedSecondString = CachedSecond.ToString ("00");
		CachedStringStart = Cached.Day.ToString ("00") + "/" + Cached.Month.ToString ("00") + "/" + Cached.Year.ToString ("0000") + " ";

		CachedFullString = CachedStringStart + CachedHourString + ":" + CachedMinuteString + ":" + CachedSecondString + ":";
		FullString = CachedFullString + (SecondsSinceUnixUpdate * 100f).ToString ("00") + "\n[FFFF00]CCTV CAM 07[-]";
	}

	void Update ()
	{
		SecondsSinceUnixUpdate += Time.unscaledDeltaTime;

		if (Time.frameCount % 2 == 0)
		{
			// The loop consumes whole seconds, so a long frame can advance several; hour, minute
			// and second are re-formatted only when they change.
			while (SecondsSinceUnixUpdate >= 1f)
			{
				SecondsSinceUnixUpdate--;
				UnixTime += 1;

				// Hour
				int NewHour = (UnixTime / 3600) % 24;
				if (CachedHour != NewHour)
				{
					CachedHour = NewHour;
					CachedHourString = CachedHour.ToString ("00");
				}

				// Minute
				int NewMinute = (UnixTime / 60) % 60;
				if (CachedMinute != NewMinute)
				{
					CachedMinute = NewMinute;
					CachedMinuteString = CachedMinute.ToString ("00");
				}

				// Second
				int NewSecond = UnixTime % 60;
				if (CachedSecond != NewSecond)
				{
					CachedSecond = NewSecond;
					CachedSecondString = CachedSecond.ToString ("00");
				}

				CachedFullString = CachedStringStart + CachedHourString + ":" + CachedMinuteString + ":" + CachedSecondString + ":";
			}

			// Hundredths are the floored leftover fraction, so 0.437 shows 43.
			FullString = CachedFullString + (Mathf.FloorToInt (SecondsSinceUnixUpdate * 100f)).ToString ("00") + "\n[FFFF00]CCTV CAM 07[-]";
		}
		else
		{
			SelfLabel.text = FullString;
		}
	}
}
