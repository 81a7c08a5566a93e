// Stand-in for the Google Play expansion-file downloader plugin (the plugin is not on these machines):
// the device's storage is the folder "obb" under Application.persistentDataPath, always available;
// the main expansion file is there once FetchOBB has written it.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	private const string MainFile = "main.obb";

	public static string GetExpansionFilePath()
	{
		return Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "obb")).FullName;
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		string path = Path.Combine(expansionFilePath, MainFile);
		return File.Exists(path) ? path : null;
	}

	public static void FetchOBB()
	{
		File.WriteAllBytes(Path.Combine(GetExpansionFilePath(), MainFile), new byte[0]);
	}
}
