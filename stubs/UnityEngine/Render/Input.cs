// Stand-in for UnityEngine.Input and Handheld: no touch screen, mouse or keyboard is attached, so nothing is ever pressed.
namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Return = 13, Escape = 27, S = 115, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static bool multiTouchEnabled = true;
		public static Touch[] touches => new Touch[0];
		public static int touchCount => 0;
		public static Touch GetTouch(int i) => touches[i];
		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetKey(KeyCode k) => false;
		public static bool GetKeyDown(KeyCode k) => false;
		public static bool GetButtonDown(string name) => false;
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large, InversedLarge, Small, InversedSmall }

	public static class Handheld
	{
		public static bool activityIndicatorShown { get; private set; }
		public static AndroidActivityIndicatorStyle activityIndicatorStyle { get; private set; }
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) => activityIndicatorStyle = s;
		public static void StartActivityIndicator() => activityIndicatorShown = true;
		public static void StopActivityIndicator() => activityIndicatorShown = false;
		public static void Vibrate() { }
	}
}
