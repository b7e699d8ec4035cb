/*
 * Lazily created singleton that survives scene loads and forwards application pause and resume to
 * the registered controllers: OnBackground on pause, OnForeground on resume.
 */
using System.Collections.Generic;
using UnityEngine;

public class ApplicationPauseManager : MonoBehaviour
{
	private static ApplicationPauseManager _instance;
	private readonly List<IForegroundController> _controllers = new List<IForegroundController>();

	public static ApplicationPauseManager Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("ApplicationPauseManager");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<ApplicationPauseManager>();
			}
			return _instance;
		}
	}

	public void Register(IForegroundController controller)
	{
		if (!_controllers.Contains(controller))
			_controllers.Add(controller);
	}

	void OnApplicationPause(bool isPaused)
	{
		// The loop runs over a copy, so the list can shrink during it. Destroyed Unity objects
		// compare equal to null and are dropped instead of called.
		foreach (IForegroundController controller in _controllers.ToArray()) {
			if (controller is Object && (Object)controller == null)
				_controllers.Remove(controller);
			else if (isPaused)
				controller.OnBackground();
			else
				controller.OnForeground();
		}
	}
}
