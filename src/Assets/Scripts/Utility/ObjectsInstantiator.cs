using UnityEngine;

// Every runtime copy of a prefab or scene object goes through here.
public static class ObjectsInstantiator
{
	public static T LoadObject<T>(this T original) where T : Object
	{
		return Object.Instantiate(original);
	}

	public static T LoadObject<T>(this T original, Vector3 position, Quaternion rotation) where T : Object
	{
		return Object.Instantiate(original, position, rotation);
	}
}
