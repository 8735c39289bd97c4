/// <summary>
/// Type of a match message, written as one byte: the first byte of a BaseServerMessage packet
/// (EndGameMessage, PlayerUpdateMessage) or the second byte of an 'M' packet.
/// GoogleGameListener tells packets apart by their first byte: a letter is a command ('I', 'S', 'D',
/// 'R', 'N', 'P', 'M', 'C'), anything else is a message of this type or, when it is not EndGame, the
/// opponent's profile (GoogleMultiplayerPlayerSelector.Serialize, which starts with the byte length
/// of the player's name). So the values are neither letters (char.IsLetter) nor the length of a name
/// shorter than 128 bytes: they start at 0x80, below the Latin-1 letters (0xAA and up).
/// </summary>
public enum GameNetworkMessage : byte
{
    Ping = 0x80,
    StartGame,
    PlayerUpdate,
    PlayerDead,
    EndGame,
    PlayAgain,
    NextLevel,
    MultiplayerMenu
}
