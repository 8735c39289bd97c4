/*
 * Receives Google Play real-time room callbacks and turns them into calls on MultiplayerManager
 * and on the CharacterSelectScene found in the loaded scene. Each incoming message is routed by
 * its first byte. A letter byte is a command, and its argument, if it has one, is in data[1]; any
 * other byte is read as a GameNetworkMessage. The CharacterSelectScene is looked up when first
 * needed and cached in _characterSelect, which the leave, disconnect and message handlers share.
 * Every received message refreshes MultiplayerManager.LastMessageTime.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

public class GoogleGameListener : RealTimeMultiplayerListener
{
    private CharacterSelectScene _characterSelect;
    private GameNetworkMessage _message;
    private AndroidShowToast _toast = new AndroidShowToast();

    public bool Connected = false;
    public char DataType = ' ';
    public int CharNr, StageNr, DiffNr;

    public void OnRoomSetupProgress(float percent)
    {
    }

    public void OnRoomConnected(bool success)
    {
        // Connected is cleared first, so it is true only after a successful connection; a failure
        // also stops the game search.
        Connected = false;
        if (success)
        {
            _toast.CreateToast("Connected!",0);
            Connected = true;
        }
        else
        {
            _toast.CreateToast("Failed to connect!", 0);
            MultiplayerManager.Instance.StopSearchingGames();
            Connected = false;
        }
    }

    public void OnLeftRoom()
    {
        // The scene is looked up here as well, because leaving can happen before any message has
        // filled the cache.
        if (_characterSelect == null)
        {
            _characterSelect = UnityEngine.Object.FindObjectOfType(typeof(CharacterSelectScene)) as CharacterSelectScene;
        }

        // Leaving while the lobby screen is shown clears the client state and returns to the menu;
        // on other screens only the two flags below are reset.
        if (_characterSelect.currentScreen == CharacterSelectScene.MultiplayerScreen.Lobby)
        {
            _characterSelect.multiManager.setClientState(ClientState.None);
            _characterSelect.SetScreen(CharacterSelectScene.MultiplayerScreen.Menu);
        }
        Connected = false;
        MultiplayerManager.Instance.ChickenOut = false;
    }

    public void OnParticipantLeft(Participant participant) { }
    public void OnPeersConnected(string[] participantIds) { }

    public void OnPeersDisconnected(string[] participantIds)
    {
        try
        {
            // _characterSelect may still be null if no message or leave has arrived yet; the catch
            // keeps that from skipping the cleanup below.
            if (_characterSelect.currentScreen == CharacterSelectScene.MultiplayerScreen.Lobby)
                _toast.CreateToast("Opponent Left",0);
        }
        catch (System.Exception ex)
        {
                if (DebuggerLog.GlobalLog)
                    Debug.LogWarning("CharacterSelectScene is not present!: "+ex);
        }
        MultiplayerManager.Instance.ChickenOut = true;
        MultiplayerManager.Instance.PlayerLeft();
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        DataType = ' ';

        if (_characterSelect == null)
            _characterSelect = UnityEngine.Object.FindObjectOfType(typeof(CharacterSelectScene)) as CharacterSelectScene;

        // A byte that is a letter code, such as 'S' (83), is a command. A GameNetworkMessage value
        // sent raw must not fall on a letter code, or it would take the command path.
        if (char.IsLetter((char)data[0])) DataType = (char)data[0];
        else
        {
            _message = (GameNetworkMessage)data[0];

            if(_message == GameNetworkMessage.EndGame)
            {
                // EndGame is parsed only while a game is running. Outside play it is dropped, but
                // it still refreshes LastMessageTime below.
                if (MultiplayerManager.Instance.IsPlaying)
                {
                    EndGameMessage endGameMsg = BaseServerMessage.ReadMessage<EndGameMessage>(data);
                    MultiplayerManager.Instance.OnGameEnd(endGameMsg.winnerSteamID, endGameMsg, true);
                }
            }
            else _characterSelect.playerSelectors[0].RefreshPlayers(data);
            
            MultiplayerManager.Instance.LastMessageTime = Time.unscaledTime;
            
            return;
        }
        
        switch (DataType)

       {
            // For 'I', 'S' and 'D' the value is a single byte, so it ranges from 0 to 255. For
            // example, the message [73, 4] shows opponent character 4.
            case 'I':
                CharNr = data[1];
                _characterSelect.UpdateOpponent(CharNr);
                break;
            case 'S':
                StageNr = data[1];
                _characterSelect.stageSelect.SelectStage(StageNr);
                break;
            case 'D':
                DiffNr = data[1];
                _characterSelect.difficultySelect.SelectDifficulty(DiffNr);
                break;
            case 'R':
                MultiplayerManager.Instance.OpponentReady = true;
                break;
            // 'N' marks the opponent ready and also starts the lobby timer at 0, while 'R' only
            // sets the ready flag.
            case 'N':
                MultiplayerManager.Instance.OpponentReady = true;
                _characterSelect.SetOpponentReady = true;
                _characterSelect.StartLobbyTimer(0);
                break;
            case 'P':
                PlayerUpdateCommand cmd = (PlayerUpdateCommand)data[1];
                PlayerUpdateMessage message = new PlayerUpdateMessage(cmd);
                MultiplayerManager.Instance.OnPlayerUpdate(message, 1);
                break;
            case 'M':
                MultiplayerManager.Instance.OnGameNetworkMessage((GameNetworkMessage)data[1]);
                break;
            // 'C' is a keepalive. Only the non-owner echoes a one-byte 'C', so the owner gets a
            // reply, and because the owner never echoes, the exchange does not loop.
            case 'C':
                MultiplayerManager.Instance.LastMessageTime = Time.unscaledTime;
                if (!MultiplayerManager.Instance.ImLobbyOwner)
                    PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, new byte[1] { (int)('C') } );
                break;
        }

        MultiplayerManager.Instance.LastMessageTime = Time.unscaledTime;
    }
}
