using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Controll of multiplayer screen, where user can select difficulty level.
/// </summary>
public class DifficultySelect : MonoBehaviour
{
    /// <summary>
    /// Reference to character select scene component.
    /// </summary>
    public CharacterSelectScene multiplayerScene;

    /// <summary>
    /// Reference to manager class, car care of Steam multiplayer partner connection
    /// </summary>
    public MultiplayerManager multiManager;

    /// <summary>
    /// Next level button
    /// </summary>
    public UnityEngine.UI.Button next;

    /// <summary>
    /// Previous level button
    /// </summary>
    public UnityEngine.UI.Button prev;

    /// <summary>
    /// Array of level buttons
    /// </summary>
    public GameObject[] difficulties;

    /// <summary>
    /// Current selected level.
    /// </summary>
    public int difficulty;

    /// <summary>
    /// Initialize variables
    /// </summary>
    void Awake()
    {
        // Cached in Awake so that the button handlers can check lobby ownership without looking up
        // the singleton each time.
        multiManager = MultiplayerManager.Instance;
    }

    /// <summary>
    /// Point to current difficulty
    /// </summary>
    void Start()
    {

        // The saved enum value is used as an index into difficulties, so the enum order must match
        // the order of the buttons.
        difficulty = (int)Saver.Instance.difficulty;

        UpdateSelected();
    }

    /// <summary>
    /// Update status of level buttons.
    /// </summary>
    public void UpdateSelected()
    {
        // Exactly one button is shown, the one whose index equals difficulty. A value outside the
        // array shows none.
        for (int i = 0; i < difficulties.Length; i++)
            difficulties[i].SetActive(i == difficulty);
    }

    /// <summary>
    /// Requests level switching to next one.
    /// </summary>
    public void OnNextButtonPressed()
    {
        // only lobby owner can change the level.
        if (!multiManager.ImLobbyOwner)
            return;

        // Wraps around. With 3 buttons, index 2 goes to 0.
        if (difficulty == difficulties.Length - 1)
            difficulty = 0;
        else
            difficulty++;

        // The value is stored locally, then pushed to the lobby, and only then are the buttons
        // redrawn.
        Saver.Instance.difficulty = (Enums.Difficulty)difficulty;

        multiManager.UpdateLobbyDifficulty(difficulty);

        UpdateSelected();
    }

    /// <summary>
    /// Applies a difficulty received from the other side. There is no owner check and nothing is
    /// sent on, so a received value is not echoed back.
    /// </summary>
    public void SelectDifficulty(int diff)
    {
        Saver.Instance.difficulty = (Enums.Difficulty)diff;
        MultiplayerManager.Instance.difficulty = diff;

        if (DebuggerLog.Multiplayer)
            Debug.Log("SelectDifficulty: " + diff);

        difficulty = diff;
        
        UpdateSelected();
    }

    /// <summary>
    /// Requests level switching to previous one.
    /// </summary>
    public void OnPrevButtonPressed()
    {
        // only lobby owner can change the level.
        if (!multiManager.ImLobbyOwner)
            return;

        // Wraps around. With 3 buttons, index 0 goes to 2.
        if (difficulty == 0)
            difficulty = difficulties.Length - 1;
        else
            difficulty--;

        Saver.Instance.difficulty = (Enums.Difficulty)difficulty;

        multiManager.UpdateLobbyDifficulty(difficulty);
        
        UpdateSelected();
    }

    /// <summary>
    /// Turn on/off gameobject.
    /// </summary>
    /// <param name="state">true if turn on, false if turn off</param>
    public void SetVisible(bool state)
    {
        gameObject.SetActive(state);
    }
}
