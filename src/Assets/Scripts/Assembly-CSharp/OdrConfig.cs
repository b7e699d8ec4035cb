using UnityEngine;

public static class OdrConfig
{
	/// <summary>
	/// Player Settings -> Publishing Settings -> Apple Developer Resource Tags -> Used As Development Assets
	/// </summary>
	public const string OdrIndexFullPath = "Resources/Odr/OdrIndex.prefab";
	/// <summary>
	/// OdrIndexFullPath equals OdrIndexFilePath plus IndexPrefabName plus FileExtension; keep these
	/// parts in step.
	/// </summary>
	public const string OdrIndexFilePath = "Resources/Odr/";
	public const string IndexPrefabName = "OdrIndex";
	public const string FileExtension = ".prefab";

	/// <summary>
	/// Resources.Load path: relative to a Resources folder, with no extension.
	/// </summary>
	public const string OdrIndexPathInResourcesFolder = "Odr/OdrIndex";

	public const string UploadDataPrefabName = "OdrUploadData";
	/// <summary>
	/// Built from Resources/Odr/ plus UploadDataPrefabName plus .prefab.
	/// </summary>
	public const string OdrUploadDataFileFullPath = "Resources/Odr/OdrUploadData.prefab";
	public const string OdrUploadDataPrefabInResourcesFolder = "Odr/OdrUploadData";
}
