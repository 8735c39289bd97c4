using UnityEngine;

/// <summary>
/// Phase of a touch or a click on a collider, as TraceCollider reports it.
/// </summary>
public enum InputPhase
{
    InputBegan,
    InputEnded,
    InputFocusOn,
    InputFocusOff,

    Began = InputBegan
}

/// <summary>
/// Broadcasts the input that reaches its collider (touch, click, or a key mapped onto it) to every listener.
/// </summary>
[RequireComponent(typeof(Collider))]
public class BroadcastCollider : MonoBehaviour
{
    public delegate void InputEventHandler(InputPhase inputPhase, BroadcastCollider broadcastCollider);
    public delegate void InputBeganEventHandler();

    public event InputEventHandler Input;
    public event InputBeganEventHandler InputBegan;

    public void Broadcast(InputPhase inputPhase)
    {
        if (Input != null)
            Input(inputPhase, this);

        if (inputPhase == InputPhase.InputBegan && InputBegan != null)
            InputBegan();
    }
}
