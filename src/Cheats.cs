/*
 * Holds fixed key bindings that Scene.LateUpdate polls only when LaunchOptions reports a developer
 * launch. F5 to F8 step each player's figure forward or back, and holding F9 runs time ten times
 * faster. F10 toggles pause, and F1 to F4 call NoteEmitter's finish and special shortcuts with a
 * success or failure value.
 */
using UnityEngine;

public static class Cheats {
	
	#region VARIABLES

	#region Swap Char
	
	public static readonly KeyCode player_1_Next = KeyCode.F5;
	public static readonly KeyCode player_1_Prev = KeyCode.F6;
	public static readonly KeyCode player_2_Next = KeyCode.F7;
	public static readonly KeyCode player_2_Prev = KeyCode.F8;

	#endregion

	#region Speed

	public static readonly KeyCode Speed = KeyCode.F9;
	public static readonly KeyCode Pause = KeyCode.F10;
	
	#endregion
	
	#region Debug

	public static readonly KeyCode Win = KeyCode.F1;
	public static readonly KeyCode Lose = KeyCode.F2;
	public static readonly KeyCode WinSpecial = KeyCode.F3;
	public static readonly KeyCode LoseSpecial = KeyCode.F4;

	#endregion
	
	#region Cutscenes
	
	// Go to next take
	public static readonly KeyCode CutsceneNextTake = KeyCode.Tab;
	
	// Toggle fast forward
	public static readonly KeyCode CutsceneSpeedToggle = KeyCode.S;
	
	public static readonly KeyCode CutsceneSpeed = KeyCode.Space;
	#endregion
	#endregion
}
