/*
 * Checks that the network answers, then activates and configures Google Play Games and starts
 * sign-in. Connect builds the sign-in callback before GooglePlusStart passes it to Authenticate,
 * so Connect has to run first. _mSigningIn is set when Authenticate is called and cleared in that
 * callback, and it keeps a second sign-in from starting while one is pending.
 */
using UnityEngine;
using System.Net;
using System.IO;
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class GoogleMultiplayerManager : MonoBehaviour
{
    private Action<bool> _mAuthCallback;
    private bool _mSigningIn = false;
    private AndroidShowToast _toast = new AndroidShowToast();
    
    public bool Connect()
    {
        string page = CheckInternetConnection("http://google.com");

        // The probe counts as online only if it returned text containing the expected page marker;
        // an empty result means a request error or a non-success status.
        if(page == string.Empty)
        {
            _toast.CreateToast("No internet connection!", 0);
            return false;
        }

        if(!page.Contains("schema.org/WebPage"))
        {
            _toast.CreateToast("No internet connection!", 0);
            return false;
        }

        PlayGamesPlatform.Activate();

        _mAuthCallback = delegate (bool success)
        {
            _mSigningIn = false;

            if (success)
            {
                if (DebuggerLog.GlobalLog)
                    Debug.Log("Auth ok");
            }
            else
            {
                _toast.CreateToast("Connection failed", 0);
            }
        };

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .WithInvitationDelegate(OnInvitationReceived)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        
        // Returns true as soon as sign-in has started; whether it succeeded is known only inside
        // _mAuthCallback.
        GooglePlusStart(false);

        return true;
    }

    public void GooglePlusStart(bool silent)
    {
        if (!_mSigningIn)
        {
            _mSigningIn = true;
            PlayGamesPlatform.Instance.Authenticate(_mAuthCallback, silent);
        }
        else if(DebuggerLog.GlobalLog)
        {
                Debug.Log("Already started signing in");
        }
    }

    public bool CheckIfLoggedIn()
    {
        return Social.localUser.authenticated;
    }

    public string CheckInternetConnection(string resource)
    {
        string retResource = string.Empty;
        HttpWebResponse webResponse;
        bool statusOk;

        var webRequest = (HttpWebRequest)WebRequest.Create(resource);

        try
        {
            using (webResponse = (HttpWebResponse)webRequest.GetResponse())
            {
                // Status codes from 200 through 298 are accepted; anything else leaves the result
                // empty.
                statusOk = (int)webResponse.StatusCode >= 200 && (int)webResponse.StatusCode < 299;

                if(statusOk)
                    using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                    {
                        // Only one read of at most 80 characters is kept, so the marker check in
                        // Connect sees just the start of the page. Slots the read does not fill
                        // stay '\0' and are appended too.
                        char[] content = new char[80];
                        reader.Read(content, 0, content.Length);
                        foreach(char c in content)
                        {
                            retResource += c;
                        }
                    }
            }
        }
        catch
        {
            // Any exception, such as having no network, becomes an empty string instead of
            // propagating.
            return string.Empty;
        }

        return retResource;
    }

    public void OnInvitationReceived(Invitation invitation, bool shouldAutoAccept)
    {
    }


}
