/// <summary>
/// Match events of the older packet format GameGUI.DataReceived reads: a little-endian Int32 at the packet's start.
/// Same order as PlayerUpdateCommand.
/// </summary>
public enum NetworkEvents
{
    DECREASE_ADVANTAGE,
    INCREASE_ADVANTAGE,
    SEND_EVENT,
    SHOW_PAUSE_POPUP,
    NEXT_BUTTON_PRESSED,
    PLAY_AGAIN_BUTTON_PRESSED,
    WON_SPECIAL,
    LOST_SPECIAL
}
