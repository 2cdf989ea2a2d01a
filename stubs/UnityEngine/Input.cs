// Stand-in for Unity (UnityEngine): Input, the phone's touch screen and keys as the game reads them. The phone
// (StandIn/Phone.cs) sets the fingers on the screen; it has no keyboard, so no key is ever held.
namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public static class Input
	{
		public static int touchCount { get; internal set; }
		public static bool GetKey(KeyCode key) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyUp(KeyCode key) { return false; }
	}
}
