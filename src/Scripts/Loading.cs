using UnityEngine;
using System.Collections;
using Ionic.Zlib;

/// <summary>
/// Boot scene that makes sure the expansion file is in place before starting the game.
/// </summary>
public class Loading : MonoBehaviour
{
    /// <summary>
    /// Load steam error prefab to show if no lobby is found or an error occur
    /// </summary>
    private const string STEAM_ERROR_PREFAB = "Prefabs/SteamErrorText";
    
    /// <summary>
    /// Flag to know if the function has already being called
    /// </summary>
    static bool multiplayerExecutedOnDemand;

    /// <summary>
    /// Checks the expansion file and starts the game
    /// </summary>
    void Start()
    {
        StartCoroutine(MakeSureObbPresent());
    }

    /// <summary>
    /// Static, so it is true only for the first Loading start in the process.
    /// </summary>
    static bool isFirstRun = true;

    //At Boot
    IEnumerator MakeSureObbPresent()
    {
        //Make sure time is running
        Time.timeScale=1;
        // The loop below retries every 3 seconds for as long as the internal check throws.
        bool javaCheck;

        //While we cant download the obb
        while (!DownloadObb(out javaCheck))
        {
            //Wait 3 seconds and try again
            yield return new WaitForSeconds(3);

            if (DebuggerLog.GlobalLog)
                Debug.LogWarning("Restarting download request");
        }

        //Reset the Timescale
        Time.timeScale = 1;
        //Wait half a second
        yield return new WaitForSeconds(0.5f);
        //Start the game
        StartGame();
    }
    /// <summary>
    /// Flag to know if setup has already being done
    /// </summary>
    static bool obbChecked = false;
    /// <summary>
    /// OBB start internal function
    /// </summary>
    /// <param name="javaCheck"></param>
    void DownloadOBB_Internal(out bool javaCheck)
    {
        // obbChecked is static, so the Android check runs once per process. On other platforms the
        // flag is never set and this returns at once.
        javaCheck = false;

        //If already setup don't ...
        if (obbChecked)
        {
            return;
        }

        if (GooglePlayDownloader.RunningOnAndroid())
        {
            //Running on Android
            javaCheck = true;
            //Expansion files location
            string expPath = GooglePlayDownloader.GetExpansionFilePath();
            if (DebuggerLog.GlobalLog)
                Debug.Log("Expansion path is " + expPath);
            //Fail if not found
            if (expPath == null)
            {
                // Throwing makes DownloadObb return false, which triggers a retry.
                throw new UnityException("External storage is not available!");
            }

            //Main OBB path
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            if (DebuggerLog.GlobalLog)
                Debug.Log("Main = ..." + (mainPath == null ? " NOT AVAILABLE" : mainPath.Substring(expPath.Length)));

            // A missing main file starts a fetch. obbChecked is still set, so the fetch is
            // requested only once and the game proceeds.
            if (mainPath == null)
            {
                //Download the file !!!
                GooglePlayDownloader.FetchOBB();
            }

            obbChecked = true;
        }
    }
    /// <summary>
    /// Download and try to setup OBB
    /// </summary>
    /// <param name="javaCheck">OUT Flag for telling if it is an Android Device</param>
    /// <returns></returns>
    public bool DownloadObb(out bool javaCheck)
    {
        javaCheck = false;
        bool success;
        try
        {
            DownloadOBB_Internal(out javaCheck);
            success = true;
        }
        catch (System.Exception ex)
        {
            success = false;

            if (DebuggerLog.GlobalLog)
                Debug.LogException(ex);
            if (DebuggerLog.GlobalLog)
                Debug.LogWarning(ex.ToString());
        }
        return success;
    }

    /// <summary>
    /// Very simple trigger function to start the game
    /// </summary>
    private void StartGame()
    {
        Saver.Instance.Init();
        Saver.Instance.CursorAutoHide = true;
        Saver.Instance.HideCursor();

        if (isFirstRun)
        {
            isFirstRun = false;

            // On the first run the lobby scene is loaded only when it exists in the build and
            // Saver was not initialised elsewhere. If neither branch applies, nothing is loaded
            // from here.
            if (!Saver.isOutsideInitialized && (int)Enums.LevelIndex.WiiUDrcLobby < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings)
            {
                UnityEngine.SceneManagement.SceneManager.LoadSceneAsync((int)Enums.LevelIndex.WiiUDrcLobby);
            }
            else if (Saver.isOutsideInitialized)
            {
                // A launch invitation is consumed once per process and redirects the next scene to
                // the multiplayer menu.
                if (LaunchOptions.Instance.inviteLobbyID > 0 && !multiplayerExecutedOnDemand)
                {
                    multiplayerExecutedOnDemand = true;
                    Saver.multiManager.InviteLobbyID = LaunchOptions.Instance.inviteLobbyID;
                    Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
                }

                SceneLoader.Instance.Show();
            }
        }
        else
        {
            // Later runs handle a pending invitation the same way, then show the scene loader.
            if (LaunchOptions.Instance.inviteLobbyID > 0 && !multiplayerExecutedOnDemand)
            {
                multiplayerExecutedOnDemand = true;
                Saver.multiManager.InviteLobbyID = LaunchOptions.Instance.inviteLobbyID;
                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
            }

            SceneLoader.Instance.Show();
        }
    }

    private bool _downloadStarted;

    private string _expPath;

    private string mainPath = null;
}
