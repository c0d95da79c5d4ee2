// Stand-in for the Unity engine (not the real engine): the device side. The on-screen keyboard
// and the input axes are driven by tests or the example (the "device"), nothing is read from
// real hardware.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress, NintendoNetworkAccount, Social, Search, DecimalPad, OneTimeCode }

	public class TouchScreenKeyboard
	{
		public enum Status { Visible, Done, Canceled, LostFocus }

		// Not in Unity: the keyboard opened last, for the device side to answer
		public static TouchScreenKeyboard LastOpened { get; set; }

		// Settable by the device side (read-only status in Unity)
		public string text { get; set; }
		public Status status { get; set; }

		internal TouchScreenKeyboard() { }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			LastOpened = new TouchScreenKeyboard { text = text, status = Status.Visible };
			return LastOpened;
		}
	}

	public class Input
	{
		internal static Dictionary<string, float> Axes = new Dictionary<string, float>();

		// Not in Unity: the device side sets an axis, which stays until changed or the scene clears
		public static void SetAxis(string axisName, float value) => Axes[axisName] = value;

		// No smoothing here: both give the value that was set (0 if none)
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		public static float GetAxisRaw(string axisName)
		{
			float Value;
			return Axes.TryGetValue(axisName, out Value) ? Value : 0f;
		}
	}
}
