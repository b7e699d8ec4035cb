/*
 * Receives the selected resources, namely t, u, artifacts and string-keyed titan parts, or a
 * cancel press.
 */
using System.Collections.Generic;

public interface IResourcesModuleHooked
{
	void SendSelectedResources(int t, int u, List<Artifact> artifacts, List<KeyValuePair<string, PlayerTitanPart>> pieces);

	void CancelResourcesPressed();
}
