using UnityEngine;

public class TimeCheck : MonoBehaviour
{
    public void CheckCurrentTime(string testName)
    {
        CutsceneController controller = FindObjectOfType(typeof(CutsceneController)) as CutsceneController;
        float time = controller.currentTime;
        if (controller.state != null && controller.state.enabled)
        {
            time = controller.globalTime + controller.state.time;
        }

		if (DebuggerLog.GlobalLog)
		{
		  Debug.Log(testName + ": " + time);
		}
    }
}
