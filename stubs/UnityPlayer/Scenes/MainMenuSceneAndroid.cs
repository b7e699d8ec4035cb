// Stand-in for the scene file MainMenuSceneAndroid: the base, with its building buttons, bars and top bar.
namespace UnityPlayer
{
	public static class MainMenuSceneAndroid
	{
		public static readonly string[][] Objects =
		{
			new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem" },
			new[] { "Canvas/MainMenu", "MainMenuController" },
		};
	}
}
