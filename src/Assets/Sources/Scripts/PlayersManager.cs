/*
 * Tracks each player's elimination and score for a round, plus win counts across rounds.
 * CreateNewPlayers builds the roster, OnPlayerDied and UpdatePlayerScore change entries, and
 * IsGameOver and GetWinnerId read them. OnMultiplayerGameEnded credits the first surviving player
 * with a win. Player ids double as list indexes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayersManager : MonoBehaviour
{
    public List<PlayerInfo> playersInfo;

    private static PlayersManager instance;

    List<int> playerWins = new List<int>();

    public void OnNewMultiplayerGame(bool isRestart)
    {
    }

    public void ResetWins()
    {
        playerWins = new List<int>();
    }

    public void CreateNewPlayers(int count)
    {
        playersInfo = new List<PlayerInfo>();
        for (int i = 0; i < count; i++)
        {
            playersInfo.Add(new PlayerInfo((PlayerID)i));
            // Wins are appended rather than reset here, so counts carry over between rounds until
            // ResetWins clears them.
            playerWins.Add(0);
        }
    }

    public void OnMultiplayerGameEnded()
    {
        if (playerWins != null)
        {
            var winner = this.GetWinnerId();
            // A round in which every player is dead gives a winner of -1 and awards nothing.
            if (winner >= 0 && playerWins.Count > winner)
            {
                playerWins[winner] += 1;
            }
        }
    }

    public bool IsPlayerExist(int playerId)
    {
        return playerId >= 0 && playerId < playersInfo.Count;
    }

    public bool IsPlayerDead(int playerId)
    {
        return IsPlayerExist(playerId) && playersInfo[playerId].isDead;
    }

    public int GetPlayerScore(int playerId)
    {
        if (IsPlayerExist(playerId))
        {
            return playersInfo[playerId].score;
        }
        return 0;
    }

    public int GetPlayerWins(int playerId)
    {
        if (IsPlayerExist(playerId))
        {
            return playerWins[playerId];
        }
        return 0;
    }

    public bool IsGameOver()
    {
        int deadPlayers = 0;

        for (int i = 0; i < playersInfo.Count; i++)
        {
            if (playersInfo[i].isDead) { deadPlayers++; }
        }
        // With two players, the round ends once one is dead; an empty roster counts as over
        // because 0 >= -1.
        return deadPlayers >= (playersInfo.Count - 1);
    }

    public int GetWinnerId()
    {
        for (int i = 0; i < playersInfo.Count; i++)
        {
            // Returns the lowest-indexed living player, so when several survive, the first one
            // wins.
            if (!playersInfo[i].isDead) { return i; }
        }
        return -1;
    }

    public void OnPlayerDied(int playerId)
    {
        if (IsPlayerExist(playerId))
        {
            playersInfo[playerId].isDead = true;
        }
    }

    public void UpdatePlayerScore(int playerId, int score)
    {
        if (IsPlayerExist(playerId))
        {
            playersInfo[playerId].score = score;
        }
    }
}
