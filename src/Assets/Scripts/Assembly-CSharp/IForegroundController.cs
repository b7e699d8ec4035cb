/*
 * Pair of hooks for moving to the foreground or the background.
 */
using UnityEngine;

public interface IForegroundController
{
	void OnForeground();
	void OnBackground();
}
