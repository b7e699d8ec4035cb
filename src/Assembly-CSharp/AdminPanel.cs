/*
 * Removes debug-only objects as soon as it wakes. Awake destroys every non-null entry of
 * toShowOnDebug and then the component itself. OnDestroy unsubscribes from scene-load
 * notifications. SetTitanEvolution writes a static value that other code can read.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AdminPanel : MonoBehaviour, IOnSceneLoadedObserver
{
	public RectTransform adminPanel;

	public GameObject fpsPanel;

	public UnityEngine.UI.Text lblIdentifier;

	public Text GodModeTxt;

	public Text VisualTapTxt;

	public GameObject[] toShowOnDebug;

	public static int TitanEvolution = -1;

	private VisualTapComponent _visualTap;

	private void Awake()
	{
		GameObject[] array = this.toShowOnDebug;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			if (gameObject != null)
			{
				// Null entries are skipped, so unassigned slots in the array are allowed.
				UnityEngine.Object.Destroy(gameObject);
			}
		}
		UnityEngine.Object.Destroy(this);
	}

	private void Start()
	{
		this.OnLevelWasLoadedEx(string.Empty);
	}

	private void OnDestroy()
	{
		OnSceneLoadedManager.UnSubscribe(this);
	}

	public void OnLevelWasLoadedEx(string levelName)
	{
	}

	public void SetTitanEvolution(int i)
	{
		AdminPanel.TitanEvolution = i;
	}
}
