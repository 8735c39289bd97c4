using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's files in Steam remote storage: the files Platform reads and writes (Platform.ReadFile,
/// Platform.WriteFile, Platform.IsFileExists, such as Platform.SaveGameFileName), kept in the data folder
/// (Application.persistentDataPath). A path is taken as Platform gives it; a bare file name is a file of
/// the data folder, as a remote-storage file name is a file of the game's cloud folder.
/// Each operation answers whether it was done; a failure is logged and leaves the files as they were.
/// </summary>
public class SteamCloud
{
	public SteamCloud()
	{
	}

	public bool DeleteFile(string filePath)
	{
		string path = this.GetFullPath(filePath);
		if (path == null)
		{
			return false;
		}
		if (!File.Exists(path))
		{
			if (DebuggerLog.Platform)
			{
				Debug.LogWarning("SteamCloud.DeleteFile: no file " + path);
			}
			return false;
		}
		try
		{
			File.Delete(path);
		}
		catch (Exception ex)
		{
			return this.Failed("DeleteFile", path, ex);
		}
		if (DebuggerLog.Platform)
		{
			Debug.Log("SteamCloud: deleted " + path);
		}
		return true;
	}

	/// <summary>Moves the file, replacing the destination if there is one.</summary>
	public bool MoveFile(string srcFilePath, string dstFilePath)
	{
		string src;
		string dst;
		if (!this.GetSourceAndDestination("MoveFile", srcFilePath, dstFilePath, out src, out dst))
		{
			return false;
		}
		if (src == dst)
		{
			return true;
		}
		try
		{
			this.CreateFolderOf(dst);
			File.Move(src, dst, true);
		}
		catch (Exception ex)
		{
			return this.Failed("MoveFile", src, ex);
		}
		if (DebuggerLog.Platform)
		{
			Debug.Log("SteamCloud: moved " + src + " to " + dst);
		}
		return true;
	}

	/// <summary>Copies the file, replacing the destination if there is one.</summary>
	public bool CopyFile(string srcFilePath, string dstFilePath)
	{
		string src;
		string dst;
		if (!this.GetSourceAndDestination("CopyFile", srcFilePath, dstFilePath, out src, out dst))
		{
			return false;
		}
		if (src == dst)
		{
			return true;
		}
		try
		{
			this.CreateFolderOf(dst);
			File.Copy(src, dst, true);
		}
		catch (Exception ex)
		{
			return this.Failed("CopyFile", src, ex);
		}
		if (DebuggerLog.Platform)
		{
			Debug.Log("SteamCloud: copied " + src + " to " + dst);
		}
		return true;
	}

	private bool GetSourceAndDestination(string operation, string srcFilePath, string dstFilePath, out string src, out string dst)
	{
		src = this.GetFullPath(srcFilePath);
		dst = this.GetFullPath(dstFilePath);
		if (src == null || dst == null)
		{
			return false;
		}
		if (!File.Exists(src))
		{
			if (DebuggerLog.Platform)
			{
				Debug.LogWarning("SteamCloud." + operation + ": no file " + src);
			}
			return false;
		}
		return true;
	}

	private string GetFullPath(string filePath)
	{
		if (string.IsNullOrEmpty(filePath))
		{
			if (DebuggerLog.Platform)
			{
				Debug.LogWarning("SteamCloud: no file name");
			}
			return null;
		}
		try
		{
			return Path.GetFullPath(Path.Combine(Application.persistentDataPath, filePath));
		}
		catch (Exception ex)
		{
			this.Failed("GetFullPath", filePath, ex);
			return null;
		}
	}

	private void CreateFolderOf(string path)
	{
		string folder = Path.GetDirectoryName(path);
		if (!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
	}

	private bool Failed(string operation, string path, Exception ex)
	{
		if (DebuggerLog.Platform)
		{
			Debug.LogWarning("SteamCloud." + operation + " failed for " + path + ": " + ex.Message);
		}
		return false;
	}
}
