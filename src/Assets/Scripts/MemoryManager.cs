/*
 * Handles low-memory messages by unloading unused assets and reporting the warning, at most once
 * per 10 timestamp units.
 */
using UnityEngine;

public class MemoryManager: MonoBehaviour
{
	private int lastTs;

	public void ReceivedMemoryWarning(string message)
	{
		Debug.Log("Memory Manager RECEIVED LOW MEMORY WARNING!");
		int currentTs = Utils.GetTimestamp();
		// lastTs starts at zero, so the first warning passes; later ones within 10 of the last
		// handled one are only logged.
		if (currentTs - lastTs > 10)
		{
			lastTs = currentTs;
			Resources.UnloadUnusedAssets();
			ConnectionManager.Instance.SendMemoryWarning(message);
		}
	}
}
