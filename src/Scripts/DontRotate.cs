/*
 * Resets the world rotation every LateUpdate, so the object stays upright whatever its parent
 * does.
 */
using UnityEngine;

public class DontRotate : MonoBehaviour {
	void LateUpdate () {
      transform.rotation = Quaternion.identity;
	}
}
