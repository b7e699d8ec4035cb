/*
 * Loads a holder's object through the caching loader, parents it with its local layout kept, sets
 * whether it is active and returns one component; destroying also goes through the loader.
 */
using UnityEngine;

public static class HoldersHelper
{
	public static T LoadObjectAndGetComponent<T>(GameObjectHolder holder, Transform parent, bool active) where T : Component
	{
		GameObject go = GenericSingleton<CachingLoader>.Instance.Load(holder);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go.GetComponent<T>();
	}

	public static void DestroyObject(GameObjectHolder holder)
	{
		GenericSingleton<CachingLoader>.Instance.Destroy(holder);
	}
}
