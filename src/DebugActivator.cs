using UnityEngine;

/// <summary>
/// Hidden developer-mode unlock after repeated taps, or a bug-report prompt when IsBugReportButton
/// is set.
/// </summary>
public class DebugActivator : MonoBehaviour
{
	// Private
	private int TotalTaps = 0;
	private int PasswordAttempts = 0;
	private TouchScreenKeyboard Keyboard = null;

	// Public
	public GameObject DebugModeButton;
	public bool IsBugReportButton = false;

	public int TapsToPrompt = 20;
	public int PasswordAttemptsPerSession = 3;

	// Method used when clicked on the UI element
	public void OnClick()
	{
		if( !IsBugReportButton )
		{
			// Declare a new tap
			TotalTaps++;

			// Check if it reached the quota
			if( TotalTaps >= TapsToPrompt )
			{
				// Log in GA
				GoogleAnalytics.Instance.LogEvent( "Tracked Buttons", "Developer Mode", "Password prompt triggered", 0 );

				// Check if the user can submit additional passwords
				if (PasswordAttempts <= PasswordAttemptsPerSession)
                {
					// Open the keyboard
					Keyboard = TouchScreenKeyboard.Open( "", TouchScreenKeyboardType.Default, false, false, false, true, "Enter developer mode password.." );
				}
				// Show a warning because the user attempted too many times to log in
				else {
					MessagePopupManager.Instance.ShowMessage("Too many incorrect passwords!", "Bruteforce prevention activated! Restart the app to try again");
                }

                // Taps reset even when blocked, so another full run of taps is needed before the
                // next prompt or warning.
                TotalTaps = 0;
			}
		}
		else
		{
			// Log in GA
			GoogleAnalytics.Instance.LogEvent( "Tracked Buttons", "Report Bug", "Pressed", 0 );

			// Open the keyboard
			Keyboard = TouchScreenKeyboard.Open( "", TouchScreenKeyboardType.Default, false, false, false, true, "Enter bug report message" );
		}
	}

	void Update()
	{
		// Once attempts pass the limit, open keyboards are ignored until the app restarts.
		// Bug-report instances never increment this.
		if( PasswordAttempts <= PasswordAttemptsPerSession )
		{
			if( Keyboard != null )
			{
				if( Keyboard.status == TouchScreenKeyboard.Status.Done )
				{
					if( IsBugReportButton )
					{
						// Mission state is flattened into one comma-separated string for the
						// analytics event label.
						string LogString = PoliceMissionManager.Instance.TimeSinceLastMission.ToString( "F2" ) + ", " + PoliceMissionManager.Instance.IsMissionPrompted + ", " + PoliceMissionManager.Instance.TimeSinceLastMissionPrompt.ToString( "F2" ) + ", " + PoliceMissionManager.Instance.JobState.ToString() + ", " + ( PoliceMissionManager.Instance.IsInMission ? "true" : "false" ) + ", " + ( PoliceMissionManager.Instance.IsInMissionEndStage ? "true" : "false" ) + ", " + ( PoliceMissionManager.Instance.IsMissionReady ? "true" : "false" );
						GoogleAnalytics.Instance.LogEvent( "Debug Report", Keyboard.text, LogString, 0 );

						MessagePopupManager.Instance.ShowMessage( "Debug Report Sent!", "Thanks! Your report has been sent to the development team along with data to help us track down the issue!" );
					}
					// Check if it's the correct password
					else if( Keyboard.text == "23apples" )
					{
						// Log in GA
						GoogleAnalytics.Instance.LogEvent( "Tracked Buttons", "Developer Mode", "Activated", 0 );

						// Disable ads
						AdMob_Manager.Instance.DestroyBanner();

						MessagePopupManager.Instance.ShowMessage( "Developer mode activated!", "The debug mode checkbox is now available" );
						DebugModeButton.SetActive( true );
					}
					else
					{
						// Log in GA
						GoogleAnalytics.Instance.LogEvent( "Tracked Buttons", "Developer Mode", "Incorrect password", 0 );

						PasswordAttempts++;
					}

					// Clearing the keyboard makes each Done result handled only once.
					Keyboard = null;
				}
			}
		}
	}
}
