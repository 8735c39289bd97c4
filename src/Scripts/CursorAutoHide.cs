/*
 * Hides the mouse cursor after it has been still for autoHideInterval seconds, and shows it again
 * on movement. It uses unscaled time, so this still works when the time scale is zero.
 */
using UnityEngine;

public class CursorAutoHide : MonoBehaviour
{
  public bool isEnabled;

  public float autoHideInterval = 2.0f;
  public float nextHideTime;

  protected Vector3 prevMousePosition;

  public void SetAutoHideEnabled(bool state)
  {
    if( state )
    {
      nextHideTime = Time.unscaledTime + autoHideInterval;
      prevMousePosition = Input.mousePosition;
    }
    else
    {
      Cursor.visible = true;
    }

    // Disabling the component stops Update, and the cursor stays visible.
    enabled = state;
  }

  public void ShowCursor()
  {
    Cursor.visible = true;
  }

  public void HideCursor()
  {
    Cursor.visible = false;
  }

  void Update()
  {
    // A squared distance of 0.1 is about 0.32 pixels of movement.
    if( (Input.mousePosition - prevMousePosition).sqrMagnitude > 0.1f )
    {
      nextHideTime = Time.unscaledTime + autoHideInterval;
      prevMousePosition = Input.mousePosition;

      if( !Cursor.visible )
      {
        Cursor.visible = true;
      }
    }

    if( Cursor.visible && Time.unscaledTime > nextHideTime )
    {
      Cursor.visible = false;
    }
  }

  /// <summary>
  /// Applies the inspector's isEnabled value.
  /// </summary>
  public void Init()
  {
    SetAutoHideEnabled(isEnabled);
  }
}
