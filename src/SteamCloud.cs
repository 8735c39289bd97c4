using System.IO;
using UnityEngine;

/// <summary>
/// The game's files in Steam remote storage: a remote-storage file name is a file of the data folder
/// (Application.persistentDataPath); a full path, as Platform gives it, is taken as it is.
/// </summary>
public class SteamCloud
{
	public void DeleteFile(string filePath)
	{
		File.Delete(GetFullPath(filePath));
	}

	public void MoveFile(string srcFilePath, string dstFilePath)
	{
		File.Move(GetFullPath(srcFilePath), GetFullPath(dstFilePath), true);
	}

	public void CopyFile(string srcFilePath, string dstFilePath)
	{
		File.Copy(GetFullPath(srcFilePath), GetFullPath(dstFilePath), true);
	}

	private static string GetFullPath(string filePath)
	{
		return Path.Combine(Application.persistentDataPath, filePath);
	}
}
