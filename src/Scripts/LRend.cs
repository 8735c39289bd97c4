using UnityEngine;

//Draws a dotted line following this object's path
public class LRend : MonoBehaviour
{
    //Transform reference for the line
    private Transform thisTransform;
    //Object the dots face
    public Transform lookAtObj;
    //Current segment index
    private int currentIndex;
    //Dot prefab to copy
    public GameObject example;
    //Object to contain the dots
    public GameObject lineSegmentContainer;
    //Position of the last dot
    private Vector3 posZero = Vector3.one;

    //Start drawing the line
    public void StartLine()
    {
        thisTransform = transform;
        // The first distance check is measured from where the line starts.
        posZero = transform.position;
    }

    //Spawn a dot
    private void AddSegment(int index, Vector3 position)
    {
        // The first dot is placed at the start position.
        if (index == 0)
            position = posZero;

        //Spawn one of the objects
        GameObject dot = GameObject.Instantiate(example);
        //Set the parent and position
        dot.transform.parent = lineSegmentContainer.transform;
        dot.transform.position = position;
        currentIndex++;
        //Face the look at object
        dot.transform.LookAt(lookAtObj);
    }

    void Update()
    {
        //Line not started yet
        if (thisTransform == null)
            return;

        //Distance moved since the last dot
        float diff = Vector3.Distance(posZero, thisTransform.position);

        //Add a new segment
        if (diff >= 0.03f)
        {
            // A dot is added whenever the object has moved at least 0.03 since the last dot, so
            // faster motion still adds at most one dot per frame.
            AddSegment(currentIndex, posZero);
            posZero = thisTransform.position;
            currentIndex++;
        }
    }
}
