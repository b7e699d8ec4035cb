using UnityEngine;

public static class AtlasConfig
{
	// lod 0 holds full-size atlases, each next lod halves them (for small screens)
	public static readonly int LodIndex = Screen.height > 1080 ? 0 : 1;

	public static float GetLodImageMultiplier()
	{
		return 1 << LodIndex;
	}

	public static string GetAltasPathByNameWithLodIndexInResources(string atlas, int lodIndex)
	{
		return string.Format("Atlases/Lod{0}/{1}", lodIndex, atlas);
	}
}
