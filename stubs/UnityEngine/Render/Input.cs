// Stand-in for UnityEngine.Input and Handheld: no keyboard; one simulated finger that the player's taps put down and lift.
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
		static Vector2 tapAt;
		internal static int tapFrame = -9;
		// A quick tap at a screen position: the finger is down (Began) on the next frame and lifted (Ended) on the one after.
		public static void Tap(Vector2 position) { tapAt = position; tapFrame = Time.frameCount + 1; }
		static int tapPhase => Time.frameCount - tapFrame;
		public static int touchCount => tapPhase == 0 || tapPhase == 1 ? 1 : 0;
		public static Touch[] touches => touchCount == 0 ? new Touch[0] : new[] { new Touch { position = tapAt, phase = tapPhase == 0 ? TouchPhase.Began : TouchPhase.Ended } };
		public static Touch GetTouch(int i) => touches[i];
		public static Vector3 mousePosition => tapAt;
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
