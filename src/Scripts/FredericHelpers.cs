using UnityEngine;

public static class FredericHelpers
{

  /// <summary>
  /// Equivalent to Input.AnyKeyDown, but ignored while F3 key or right mouse button is held.
  /// </summary>
  public static bool AnyKeyDown
  {
    get
    {
      // Holding F3 or the right mouse button suppresses everything. Only the first touch is
      // checked.
      return  !Input.GetKey(KeyCode.F3) && !Input.GetMouseButton(1) && 
              ( Input.anyKeyDown || Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == UnityEngine.TouchPhase.Began) );
    }
  }

}
