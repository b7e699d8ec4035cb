/*
 * The map file is parsed into a GUID-keyed cache on the first lookup only. Lookups return the
 * atlas and sprite names along with the current lod index, or report a miss through the optional
 * error sender.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Finds the atlas of a sprite by its asset GUID, from Resources/Atlases/AtlasMap ("guid;atlas;sprite" a line).
public static class AtlasResolver
{
	private static Action<string> _errorSender;
	private static Dictionary<string, string[]> _map;

	public static void SetErrorSender(Action<string> errorSender)
	{
		_errorSender = errorSender;
	}

	public static bool TryGetAtlasAndTextureByGUID(string guid, string name, out string atlas, out string spriteName, out int lodIndex)
	{
		if (_map == null) {
			_map = new Dictionary<string, string[]>();
			TextAsset map = Resources.Load<TextAsset>("Atlases/AtlasMap");
			// If the file is missing, the cache stays empty and every lookup misses without the
			// load being retried.
			if (map != null) {
				foreach (string line in map.text.Split('\n')) {
					// Lines without exactly three fields are skipped, and a repeated GUID keeps
					// its last line.
					string[] parts = line.Trim().Split(';');
					if (parts.Length == 3)
						_map[parts[0]] = parts;
				}
			}
		}
		string[] entry;
		// lodIndex is set even when the lookup misses.
		lodIndex = AtlasConfig.LodIndex;
		if (_map.TryGetValue(guid, out entry)) {
			atlas = entry[1];
			spriteName = entry[2];
			return true;
		}
		atlas = spriteName = null;
		if (_errorSender != null)
			_errorSender(string.Format("AtlasResolver: no atlas for sprite {0} ({1})", name, guid));
		return false;
	}
}
