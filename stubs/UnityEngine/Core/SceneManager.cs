// Stand-in for the Unity engine (UnityEngine.dll): UnityEngine.SceneManagement, scenes handed by name to the player's scene builder.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static Action<string> sceneBuilder;
		public static string[] buildScenes = new string[0];
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		static Scene active = new Scene { name = "", buildIndex = -1 };
		static (string name, LoadSceneMode mode, AsyncOperation op, int frame)? pending;

		public static Scene GetActiveScene() => active;

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(buildScenes[sceneBuildIndex], mode);
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => pending = (sceneName, mode, null, Time.frameCount);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			pending = (sceneName, mode, op, Time.frameCount + 2);
			return op;
		}

		// Called by the frame loop after the frame's deferred destroys.
		internal static void EndOfFrame()
		{
			if (pending == null || pending.Value.frame > Time.frameCount) return;
			var p = pending.Value;
			pending = null;
			if (p.mode == LoadSceneMode.Single)
			{
				foreach (var g in PlayerLoop.roots.ToArray()) if (!g.dontDestroy) g.Kill();
				active = new Scene { name = p.name, buildIndex = Array.IndexOf(buildScenes, p.name) };
				Time.levelStart = Time.timeD;
			}
			sceneBuilder?.Invoke(p.name);
			if (p.op != null) p.op.isDone = true;
			var scene = active.name == p.name ? active : new Scene { name = p.name, buildIndex = Array.IndexOf(buildScenes, p.name) };
			// Each handler runs on its own: one that throws is logged and the others still run, as in Unity.
			foreach (var h in sceneLoaded?.GetInvocationList() ?? new Delegate[0]) MonoBehaviour.Run(() => ((Action<Scene, LoadSceneMode>)h)(scene, p.mode));
		}

		internal static void Reset()
		{
			pending = null;
			active = new Scene { name = "", buildIndex = -1 };
			sceneLoaded = null;
		}
	}
}
