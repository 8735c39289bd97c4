// Stand-in for the Google Play OBB downloader plugin: the expansion file is looked for in the data folder.
using System;
using System.IO;
using UnityEngine;

/// <summary>The data folder (Application.persistentDataPath) stands for the device's expansion-file storage. The
/// main expansion file is "main.1.PACKAGE.obb" there, PACKAGE from the environment variable OBB_PACKAGE
/// (default "com.frederic.game"). There is no store to download from.</summary>
public static class GooglePlayDownloader {
    public const string DefaultPackage = "com.frederic.game";

    public static string PackageName {
        get {
            string package = Environment.GetEnvironmentVariable("OBB_PACKAGE");
            return string.IsNullOrEmpty(package) ? DefaultPackage : package;
        }
    }

    public static bool RunningOnAndroid() {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath() {
        return Application.persistentDataPath;
    }

    public static string GetMainOBBPath(string expansionFilePath) {
        if (expansionFilePath == null) return null;
        string path = Path.Combine(expansionFilePath, MainFileName());
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB() {
        Debug.Log("OBB download requested for " + MainFileName() + ": there is no store here to download it from");
    }

    static string MainFileName() {
        return "main.1." + PackageName + ".obb";
    }
}
