// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, RectOffset and TextAnchor (UnityEngine namespace).
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class Canvas : Behaviour
	{
		public int sortingOrder;
		public RenderMode renderMode;
		public Camera worldCamera;
		public float scaleFactor = 1;
		/// <summary>
		/// Empty here, so nothing is rebuilt; in Unity this brings the layout and geometry of every
		/// canvas up to date at once.
		/// </summary>
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1;
		public bool interactable = true, ignoreParentGroups;
	}

	public sealed class CanvasRenderer : Component
	{
		float alpha = 1;
		public void SetAlpha(float alpha) => this.alpha = alpha;
		public float GetAlpha() => alpha;
	}

	[System.Serializable]
	public class RectOffset
	{
		public int left, right, top, bottom;
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = screenPoint;
			if (cam == null) return true;
			Ray ray = cam.ScreenPointToRay(screenPoint);
			if (!new Plane(rect.rotation * Vector3.back, rect.position).Raycast(ray, out float d)) return false;
			worldPoint = ray.GetPoint(d);
			return true;
		}
	}
}
