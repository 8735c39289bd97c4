using System;
using UnityEngine;

public class AndroidShowToast
{
    private String _toastMessage;
    private int _toastLength;

    private AndroidJavaObject _currentActivity;
    private AndroidJavaClass _unityPlayer;
    private AndroidJavaObject _context = null;


    public void CreateToast(string toast, int length)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            _currentActivity = _unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            _unityPlayer.Dispose();
            _context = _currentActivity.Call<AndroidJavaObject>("getApplicationContext");

            _toastMessage = toast;
            _toastLength = length;

            _currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(ShowToast));
        }
    }


    private void ShowToast()
    {
        string lengthToast = "LENGTH_SHORT";
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", _toastMessage);

        switch (_toastLength)
        {
            case 0: lengthToast = "LENGTH_SHORT";
                    break;
            case 1: lengthToast = "LENGTH_LONG";
                    break;
        }

        AndroidJavaObject toast = Toast.CallStatic<AndroidJavaObject>("makeText", _context, javaString, Toast.GetStatic<int>(lengthToast));
        toast.Call("show");
        toast.Dispose();
        javaString.Dispose();
        Toast.Dispose();
    }
}
