/*
 * Moves and optionally rescales a transform to suit the aspect ratio of a camera found by tag.
 * Align saves the target's local scale and position on its first pass, and a forced later pass
 * restores them before working again, so shifts and scaling never stack. Scaling lerps toward
 * maxScale by where the camera aspect falls between 4:3 and 16:9. Edge alignment adds an x offset
 * worked out from the orthographic size. If the object is inactive in the hierarchy, the call is
 * recorded and OnEnable replays it with force.
 */
using UnityEngine;

/*
 * Usage:
 * Attach this script to a parent of an object that should be aligned. 
 * Assign said object to objectToAlign. If parent itself should be 
 * aligned, then you could leave objectToAlign empty.
 * Requirement: Object should have a Camera with the cameraTag set
 */

public class AspectAlign : MonoBehaviour
{
	/// <summary>
	/// Upper limit on the camera aspect, used both for scaling and for the edge offset.
	/// </summary>
	public const float MAX_ASPECT = 16f/9f;

    public enum AlignTypes {LeftEdge, RightEdge, None};
	
	public string cameraTag = "SpecialCamera";
	public Transform objectToAlign = null;
	public AlignTypes screenEdgeAlign = AlignTypes.None;
	public bool scaled = false;
	public Vector3 maxScale = new Vector3(1f, 1f, 1f);
	
	/// <summary>
	/// Count of Align passes that got past the early checks; zero means the saved scale and
	/// position have not been captured yet.
	/// </summary>
	private int _aligned = 0;
	private Vector3 _saveScale;
	private Vector3 _saveLocalPos;
	/// <summary>
	/// Set when Align is called while the object is inactive in the hierarchy, and consumed by
	/// OnEnable.
	/// </summary>
	private bool _alignRequest = false;
	
    private void Awake()
    {
		if (objectToAlign == null)
		{
			objectToAlign = transform;
		}
    }

    private void Start()
    {
		Align();
    }

    private void OnEnable()
    {
		if(_alignRequest)
		{
			// Forced so that the deferred request still runs if Start has already aligned once.
			Align(true);
			_alignRequest = false;
		}
    }

	public void Align(bool force = false)
    {
		if(gameObject.activeInHierarchy == false)
		{
			_alignRequest = true;
		    return;
		}
		else
		{
			_alignRequest = false;
		}
		
		// Without force only the first pass does any work, so later plain calls keep the first
		// result.
		if (!force && _aligned > 0)
		{
			return;
		}
		
		if (objectToAlign == null)
		{
			objectToAlign = transform;
		}
		
		if(_aligned == 0)
		{
			_saveScale = objectToAlign.transform.localScale;
			_saveLocalPos = objectToAlign.transform.localPosition;
		}
		else
		{
			// A forced pass starts again from the saved state, so calling Align twice gives the
			// same result as calling it once.
			objectToAlign.transform.localScale = _saveScale;
			objectToAlign.transform.localPosition = _saveLocalPos;
		}
		_aligned++;

	    if (scaled)
		{
			var camObject = GameObject.FindWithTag(cameraTag);
			Camera cam = null;
			if (camObject != null)
				cam = camObject.GetComponent<Camera>();
			
			if (camObject == null || cam == null)
			{
				if(DebuggerLog.GlobalLog)
				{
					Debug.LogWarning(string.Format("No cam tagged {0} for AspectAlign", cameraTag), this);
				}
				return;
			}
			
			const float min = 4f/3f, max = MAX_ASPECT;
			var aspect = cam.aspect;
			aspect = aspect > max ? max : aspect;
			// Example: aspect 4/3 gives s = 0, 16/9 gives 1, and 1.5 gives (1.5 - 1.333) / (1.778
			// - 1.333) ≈ 0.375. Vector3.Lerp clamps t, so an aspect narrower than 4:3 keeps the
			// current scale.
			var s = (aspect - min)/(max - min);
			
			objectToAlign.localScale = Vector3.Lerp(objectToAlign.localScale, maxScale, s);
				
		}

		if (screenEdgeAlign != AlignTypes.None)
		{
			
			var camObject = GameObject.FindWithTag(cameraTag);
			Camera cam = null;
			if (camObject != null)
				cam = camObject.GetComponent<Camera>();
			
			if (camObject == null || cam == null)
			{
				if(DebuggerLog.GlobalLog)
				{
					Debug.LogWarning(string.Format("No cam tagged {0} for AspectAlign", cameraTag), this);
				}
				return;
			}
					
					
			//4:3
			var height = 2f * cam.orthographicSize;
			// Full visible width at the camera's aspect, capped at 16:9.
			var width43 = height * Mathf.Clamp(cam.aspect, 0, MAX_ASPECT);

			var leftEdge43 = -width43/2f; 
			var rightEdge43 = width43/2f; 

			//16:9
			height = 2f * cam.orthographicSize;
			// Width of a 4:3 area at the same height.
			var width169 = height * (4f / 3f); // 16:9 should be 16:9... but in this case it's stretched within the 4:3 area

			var leftEdge169 = width169/2f; 
			var rightEdge169 = -width169/2f; 
			
			//4:3 + 16:9 
			leftEdge169 = leftEdge169 + leftEdge43;
			// Each sum comes to half the difference between the 4:3 width and the visible width.
			// Example: size 5 at 16:9 gives width43 17.78 and width169 13.33, so LeftEdge shifts
			// by -2.22 and RightEdge by +2.22. At exactly 4:3 both offsets are 0.
			rightEdge169 = rightEdge169 + rightEdge43;
			
			if (screenEdgeAlign == AlignTypes.LeftEdge)
			{
				objectToAlign.localPosition += new Vector3(leftEdge169, 0, 0);
			}
			else
			{
				if (screenEdgeAlign == AlignTypes.RightEdge)
				{
					objectToAlign.localPosition += new Vector3(rightEdge169, 0, 0);
				}
			}

		}

    }
}
