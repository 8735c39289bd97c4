/*
 * Copies both players' names, ranks, skills and avatars from MultiplayerManager into two avatar
 * panels, repeating every two seconds while the component runs. Refresh stops the running loop by
 * name and starts a fresh one, so repeated calls keep a single loop.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles player display when in Multiplayer Game Mode.
/// </summary>
public class PlayerDataDisplay : MonoBehaviour {

    public MultiplayerAvatarPanel Player1AvatarPanel;
    public MultiplayerAvatarPanel Player2AvatarPanel;
    
    void Start()
    {
        this.Refresh();
    }

    public void Refresh()
    {
        StopCoroutine("RefreshPlayers");
        StartCoroutine("RefreshPlayers");
    }

    IEnumerator RefreshPlayers()
    {
        // Player 1's name being set gates both panels. An avatar is replaced only when the manager
        // has one; otherwise the panel keeps its previous image.
        if (MultiplayerManager.Instance.player1Name != null)
        {
            Player1AvatarPanel.avatarName.text = MultiplayerManager.Instance.player1Name;
            Player1AvatarPanel.avatarRank.text = MultiplayerManager.Instance.player1Rank;
            Player1AvatarPanel.avatarSkill.text = MultiplayerManager.Instance.player1Skill;
            if (MultiplayerManager.Instance.player1Avatar != null)
            {
                Player1AvatarPanel.ShowAvatar(MultiplayerManager.Instance.player1Avatar);
            }

            Player2AvatarPanel.avatarName.text = MultiplayerManager.Instance.player2Name;
            Player2AvatarPanel.avatarRank.text = MultiplayerManager.Instance.player2Rank;
            Player2AvatarPanel.avatarSkill.text = MultiplayerManager.Instance.player2Skill;
            if (MultiplayerManager.Instance.player2Avatar != null)
            {
                Player2AvatarPanel.ShowAvatar(MultiplayerManager.Instance.player2Avatar);
            }
        }

        yield return new WaitForSeconds(2.0f);

        // Each pass starts the next one by name, which keeps the loop stoppable through
        // StopCoroutine("RefreshPlayers").
        StartCoroutine("RefreshPlayers");
    }
}
