/*
 * Holds RenewShaders, a static method that takes a GameObject and performs no work on it.
 */
using UnityEngine;

public static class ShaderHelper
{
	public static void RenewShaders(GameObject o)
	{}
}
