/*
 * Per-player record of id, elimination flag and score; each player starts alive with zero score.
 */
using UnityEngine;

public class PlayerInfo
{
    public PlayerID playerId;
    public bool isDead;
    public int score;

    public PlayerInfo(PlayerID playerId)
    {
        this.playerId = playerId;
        this.isDead = false;
        this.score = 0;
    }
}
