/*
 * Writes downloaded config under Application.persistentDataPath, named after the given key: text
 * as a ".json" file and raw bytes as a ".gz" file. With overwrite false, an existing file is kept.
 * The format strings take the config name or hash as {0}.
 */
using System.IO;
using UnityEngine;

public static class ConnectionManagerUtils
{
	public const string PrimaryJsonUriFormat = "https://config.example/{0}.json{1}";
	public const string SecondaryJsonUriFormat = "https://config.example/{0}.json";

	public static void SaveJSON(string json, string res, bool overwrite = true)
	{
		string writeToPath = string.Format("{0}/{1}.json", Application.persistentDataPath, json);
		if (overwrite || !File.Exists(writeToPath))
		{
			StreamWriter writer = new StreamWriter(writeToPath);
			writer.Write(res);
			writer.Close();
		}
	}

	/// <summary>
	/// The path is returned even when an existing file was kept and nothing was written.
	/// </summary>
	public static string SaveGZip(string json, byte[] res, bool overwrite = true)
	{
		string writeToPath = string.Format("{0}/{1}.gz", Application.persistentDataPath, json);
		if (overwrite || !File.Exists(writeToPath))
		{
			File.WriteAllBytes(writeToPath, res);
		}

		return writeToPath;
	}
}
