using UnityEngine;

// Puts the titan AI on a titan (once) and hands back its controller.
public static class TitanAIHelper
{
	public static IControllable AddTitanAI(string pilotName, GameObject titan)
	{
		TitanAI ai = titan.GetComponent<TitanAI>();
		if (ai == null)
		{
			ai = titan.AddComponent<TitanAI>();
			if (AutofightAIManager.instance != null)
				AutofightAIManager.instance.aiControllers.Add(ai);
		}
		return ai;
	}
}
