// Stand-in for the scene file ReloadingScene: empty; ConnectionManager reloads scene 0 from it.
namespace UnityPlayer
{
	public static class ReloadingScene
	{
		public static readonly string[][] Objects = new string[0][];
	}
}
