// Stand-in for UnityEngine's immediate-mode GUI: no screen draws it and no click reaches it.
namespace UnityEngine
{
	public class GUISkin : Object { }

	public static class GUI
	{
		public static bool Button(Rect r, string text) => false;
		public static void Label(Rect r, string text) { }
		public static string TextField(Rect r, string text) => text;
		public static bool Toggle(Rect r, bool value, string text) => value;
		public static void DragWindow() { }
	}
}
