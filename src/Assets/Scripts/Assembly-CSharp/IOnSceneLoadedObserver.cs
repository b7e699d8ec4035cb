/*
 * Receives the loaded level's name after a scene load.
 */
using UnityEngine;

public interface IOnSceneLoadedObserver
{
	void OnLevelWasLoadedEx(string loadedLevelName);
}
