/*
 * Maps scene names to their platform variants and loads them through Unity's SceneManager. Loading
 * by name passes through GetPlatformSceneName, which appends the Android suffix only to the three
 * names in _scenesToConvert and leaves every other name unchanged. Loading by build index skips
 * the mapping. The public default-scene constants for the main menu, defense editor and alliance
 * scene already hold the suffixed names, so they pass through the mapping untouched.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SceneLoaderHelper
{
	#region Non Android

	private const string DefenseEditorSceneDefault = "DefenseEditor";
	private const string AllianceSceneDefault = "AllianceScene";
	private const string MainMenuSceneDefault = "MainMenuScene";

	private const string DefenseEditorSceneAndroid = "DefenseEditorAndroid";
	private const string AllianceSceneAndroid = "AllianceSceneAndroid";
	private const string MainMenuSceneAndroid = "MainMenuSceneAndroid";
	private const string SuffixToAdd = "Android";

	/// <summary>
	/// AndroidScenes and NonAndroidScenes list the same three scenes in the same order (main menu,
	/// defense editor, alliance), so an index in one names the matching scene in the other.
	/// </summary>
	public static readonly string[] AndroidScenes = new [] { MainMenuSceneAndroid, DefenseEditorSceneAndroid, AllianceSceneAndroid };
	public static readonly string[] NonAndroidScenes = new [] { MainMenuSceneDefault, DefenseEditorSceneDefault, AllianceSceneDefault };

	public const string DefaultSceneExtension = ".unity";

	// Default scenes.
	public const string MainMenuScene = "MainMenuSceneAndroid";
	public const string DefenseEditorScene = "DefenseEditorAndroid";
	public const string AllianceScene = "AllianceSceneAndroid";
	public const string RadarScene = "RadarScene";
	public const string LoginScene = "LoginScene";
	public const string CollectionsScene = "Collections";
	public const string BattleEditorScene = "BattleEditor";
	public const string AllianceDefenseEditorScene = "AllianceDefenseEditor";
	public const string TutorialHangarScene = "TutorialHangarScene";
	public const string ReloadingScene = "ReloadingScene";

	// All platforms scenes.
	public const string ODRCheckerScene = "ODRCheckerScene";

	private static readonly string[] _scenesToConvert = new[] { MainMenuSceneDefault, DefenseEditorSceneDefault, AllianceSceneDefault };

	#endregion

	public static void LoadScene(string name)
	{
		SceneManager.LoadScene(GetPlatformSceneName(name));
	}

	public static void LoadScene(int id)
	{
		SceneManager.LoadScene(id);
	}

	public static AsyncOperation LoadSceneAsync(string name)
	{
		return SceneManager.LoadSceneAsync(GetPlatformSceneName(name));
	}

	public static string GetActiveSceneName()
	{
		Scene scene = SceneManager.GetActiveScene();
		return scene.name;
	}

	/// <summary>
	/// The match is exact and case-sensitive: "AllianceScene" becomes "AllianceSceneAndroid", while
	/// "alliancescene", "RadarScene" or an already suffixed name come back as given.
	/// </summary>
	public static string GetPlatformSceneName(string name)
	{
		for (int index = 0, count = _scenesToConvert.Length; index < count; ++index)
		{
			if (name == _scenesToConvert[index])
			{
				return name + SuffixToAdd;
			}
		}

		return name;
	}
}
