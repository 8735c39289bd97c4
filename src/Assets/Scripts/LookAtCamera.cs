/*
 * Each frame copies the camera's rotation onto every listed transform, so they all face the way
 * the camera faces.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour {

    public Transform[] objectArray;
    public Transform cam;

    void Start() {
        
    }
    
    void Update() {

        for (var i = 0; i < objectArray.Length; i++) {
            objectArray[i].rotation = cam.transform.rotation;
        }
    }
}
