/*
 * Creates, deletes and checks an empty flag file in the Resources folder under the data path.
 * Create and delete do nothing when the file is already present or already absent.
 */
using System.IO;
using UnityEngine;

public static class LodsHelper {
	private const string ResourcesPath				= "Resources";
	private const string LodsFlagFileInResourcesPath= "Atlases/LodsAreAssigned";
	private const string LodsFlagFileExt			= ".txt";
	private const string FlagFileFullPathFormat		= "{0}/{1}/{2}{3}";

	public static void CreateFlagFile() {
		string flagFileFullPath = string.Format(FlagFileFullPathFormat, Application.dataPath, ResourcesPath, LodsFlagFileInResourcesPath, LodsFlagFileExt);
		if (!File.Exists(flagFileFullPath)) {
			// Close releases the handle that File.Create leaves open.
			File.Create(flagFileFullPath).Close();
		}
	}

	public static void DeleteFlagFile() {
		string flagFileFullPath = string.Format(FlagFileFullPathFormat, Application.dataPath, ResourcesPath, LodsFlagFileInResourcesPath, LodsFlagFileExt);
		if (File.Exists(flagFileFullPath)) {
			File.Delete(flagFileFullPath);
		}
	}

	public static bool DoesLodsFlagFileExist() {
		// Looks up the resource path without an extension, unlike the disk paths above.
		return null != Resources.Load(LodsFlagFileInResourcesPath);
	}
}
