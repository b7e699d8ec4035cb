/*
 * Returns true when a world point lies in front of the main camera and inside its 0..1 viewport;
 * returns false without a main camera.
 */
using UnityEngine;

public static class MathHelper
{
	public static bool IsInViewport(Vector3 worldPosition)
	{
		Camera cam = Camera.main;
		if (cam == null)
			return false;
		Vector3 p = cam.WorldToViewportPoint(worldPosition);
		return p.z > 0f && p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f;
	}
}
