// Stand-in for UnityEngine.Camera and Screen: a camera that does the projection math and draws nothing.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5, fieldOfView = 60, nearClipPlane = 0.3f;
		public bool orthographic;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		// The enabled camera tagged MainCamera, else the first enabled one.
		public static Camera main
		{
			// Unity returns null when no enabled camera is tagged MainCamera, instead of falling
			// back to another camera.
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.CompareTag("MainCamera")) return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		float aspect => (float)Screen.width / Screen.height;
		float halfHeight(float z) => orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = halfHeight(l.z);
			return new Vector3(0.5f + l.x / (2 * h * aspect), 0.5f + l.y / (2 * h), l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Ray ViewportPointToRay(Vector3 v)
		{
			float h = halfHeight(1);
			Vector3 off = new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, 0);
			Quaternion q = transform.rotation;
			return orthographic ? new Ray(transform.position + q * (off + Vector3.forward * nearClipPlane), q * Vector3.forward)
				: new Ray(transform.position, q * (off + Vector3.forward));
		}
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed, settable fields here; Unity's width and height report the real display
		/// and are read-only.
		/// </summary>
		public static int width = 1280, height = 720, sleepTimeout = SleepTimeout.SystemSetting;
	}
}
