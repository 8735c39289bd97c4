/*
 * Each frame, after Update, copies sourceCam's orthographic size to this camera and sets its local
 * y in proportion.
 */
using UnityEngine;

public class CameraParamsApply : MonoBehaviour {

	public Camera sourceCam;
	protected Camera thisCam;
	
	void Awake()
	{
		thisCam = GetComponent<Camera>();
	}
	
	void LateUpdate () {
		thisCam.orthographicSize = sourceCam.orthographicSize;
		
        // Example: size 15 gives y 2.5, and size 6 gives 1.0.
        var camYPos = sourceCam.orthographicSize / 15.0f * 2.5f;

        Vector3 lPos = transform.localPosition;
        lPos.y = camYPos;
        transform.localPosition = lPos;
	}
}
