using UnityEngine;

public class TimeCheck : MonoBehaviour
{
    public void CheckCurrentTime(string testName)
    {
        CutsceneController c = FindObjectOfType(typeof(CutsceneController)) as CutsceneController;
        float time = c.currentTime;
        if (c.state != null && c.state.enabled)
        {
            time = c.globalTime + c.state.time;
        }

		if (DebuggerLog.GlobalLog)
		{
		  Debug.Log(testName + ": " + time);
		}
    }
}
