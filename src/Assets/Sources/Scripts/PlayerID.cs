/// <summary>
/// A player's slot: 0 is the local player, 1 the opponent (player selectors, avatar panels and
/// MultiplayerManager's player ids are indexed by it).
/// </summary>
public enum PlayerID
{
    Player,
    Opponent
}
