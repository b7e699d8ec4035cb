/*
 * Relays a UI press to whatever Action is assigned to callback.
 */
using System;
using UnityEngine;

public class AdminPanelButton : MonoBehaviour
{
	public Action callback;

	public void OnPressed()
	{
		// Throws NullReferenceException if no callback is assigned.
		this.callback();
	}
}
