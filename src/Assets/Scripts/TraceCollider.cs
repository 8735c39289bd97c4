using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Traces touches and mouse clicks from its camera onto BroadcastColliders: a finger or the mouse button going down
/// on a collider begins input there, moving onto another collider shifts the focus, lifting it ends the input.
/// </summary>
[RequireComponent(typeof(Camera))]
public class TraceCollider : MonoBehaviour
{
    private const int MouseFinger = -1;

    private static TraceCollider instance;

    private Camera cam;
    private bool inputEnabled = true;
    private readonly Dictionary<int, BroadcastCollider> tracked = new Dictionary<int, BroadcastCollider>();

    public static TraceCollider Instance
    {
        get
        {
            if (instance == null && Camera.main != null)
                instance = Camera.main.GetComponent<TraceCollider>();
            return instance;
        }
    }

    public bool IsEnabled
    {
        get { return inputEnabled; }
    }

    public bool IsDisabled()
    {
        return !inputEnabled;
    }

    public void EnableInput()
    {
        inputEnabled = true;
    }

    public void DisableInput()
    {
        inputEnabled = false;
        tracked.Clear();
    }

    void Awake()
    {
        instance = this;
        cam = GetComponent<Camera>();
    }

    void Update()
    {
        if (!inputEnabled)
            return;

        if (Input.touchCount > 0)
        {
            Touch[] touches = Input.touches;
            for (int i = 0; i < touches.Length; i++)
            {
                switch (touches[i].phase)
                {
                    case TouchPhase.Began:
                        Begin(touches[i].fingerId, touches[i].position);
                        break;
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        Move(touches[i].fingerId, touches[i].position);
                        break;
                    default:
                        End(touches[i].fingerId);
                        break;
                }
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            Begin(MouseFinger, Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            Move(MouseFinger, Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            End(MouseFinger);
        }
    }

    private BroadcastCollider Trace(Vector2 screenPoint)
    {
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(screenPoint), out hit, cam.farClipPlane, cam.cullingMask))
            return hit.collider.GetComponent<BroadcastCollider>();
        return null;
    }

    private void Begin(int finger, Vector2 screenPoint)
    {
        BroadcastCollider target = Trace(screenPoint);
        tracked[finger] = target;
        if (target != null)
            target.Broadcast(InputPhase.InputBegan);
    }

    private void Move(int finger, Vector2 screenPoint)
    {
        BroadcastCollider previous;
        tracked.TryGetValue(finger, out previous);
        BroadcastCollider target = Trace(screenPoint);
        if (target == previous)
            return;

        tracked[finger] = target;
        if (previous != null)
            previous.Broadcast(InputPhase.InputFocusOff);
        if (target != null)
            target.Broadcast(InputPhase.InputFocusOn);
    }

    private void End(int finger)
    {
        BroadcastCollider previous;
        if (tracked.TryGetValue(finger, out previous) && previous != null)
            previous.Broadcast(InputPhase.InputEnded);
        tracked.Remove(finger);
    }
}
