/*
 * Holds the main menu flag sprites and exposes them through a static instance set in Awake and
 * cleared on destroy.
 */
using UnityEngine;

public class MainMenuImagesManagerEx : MonoBehaviour {
	
	public SpriteHolder[] flags;

	private static MainMenuImagesManagerEx _instance = null;
	public static MainMenuImagesManagerEx Instance
	{
		get  {
			return _instance;
		}
	}

	void OnDestroy()
	{
		CleanUpUtils.CleanUp(ref flags);
		if (_instance == this)
		{
			_instance = null;
		}
	}

	void Awake()
	{
		_instance = this;
	}
	
	public Sprite GetFlag(int id) {
		// Ids are 1-based: id 1 returns flags[0].
		return flags[id - 1].Sprite;
	}
}
