/*
 * Keeps a static reference to the last instance that woke, and assigns a no-op to voidCallBack so
 * it is non-null from Awake until OnDestroy.
 */
using UnityEngine;

public class ConsoleCustomFunctions : MonoBehaviour
{
	public ConsoleManager.CallBackFunction voidCallBack;
	
	public static ConsoleCustomFunctions instance;

	void OnDestroy()
	{
		voidCallBack = null;
		if (instance == this)
		{
			instance = null;
		}
	}

	void Awake()
	{
		instance = this;
		voidCallBack = empty;
	}

	public void empty() // cuz default = null
 	{
     
 	}

}
