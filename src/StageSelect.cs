/*
 * Shows and steps through the stage chosen for a multiplayer match, keeping the choice in
 * Saver.Instance.LastMultiLevelID. Start restores the saved level. Every change ends in
 * UpdateStage, which saves the level again and shows its sprite and song name. Only the lobby
 * owner can use the next and previous steps, and those steps also send the new stage to the lobby.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour
{
    public MultiplayerManager multiManager;
    public Enums.FredericLevel selectedLevel;
    public Image stageImage;
    public Text songName;
    public UnityEngine.Sprite[] stages;
    /// <summary>
    /// Indexed by the level's integer value, as stages is. With 14 entries, a level value outside 0
    /// to 13 throws IndexOutOfRangeException in UpdateStage.
    /// </summary>
    public static string[] SongNames = new string[]{
        "Preludium E-moll Op. 28 Nr 4",
        "Polonez A-dur Op. 40 Nr 1",
        "Sonata B-moll Nr 2",
        "Polonez As-dur Op. 53\nNokturn F-moll Op. 55 Nr 1",
        "Walc A-moll Op. Posth.",
        "Polonez A-dur Op. 40 Nr 1",
        "Polonez A-dur Op. 40 Nr 1",
        "Nokturn Es-dur Op. 9 Nr 2",
        "Etiuda Nr 9 Ges-dur, Op. 25",
        "Lithuanian song F-dur Op. 74 Nr 16",
        "Etiuda C-moll Op. 10 Nr 12",
        "Preludium A-Dur Op. 28 Nr 7\nPreludium C-Moll Op. 28 Nr 20",
        "Etiuda E-moll Op. 25 nr 5",
        "Mazurka F-dur Op. 68 nr 3",
    };

    void Awake()
    {
        multiManager = MultiplayerManager.Instance;
    }

    void Start()
    {
        selectedLevel = (Enums.FredericLevel)Saver.Instance.LastMultiLevelID;
        UpdateStage();
    }

    public void UpdateStage()
    {
        Saver.Instance.LastMultiLevelID = (int)selectedLevel;
        stageImage.sprite = stages[(int)selectedLevel];
        songName.text = SongNames[(int)selectedLevel];
    }

    /// <summary>
    /// Unlike the step methods, this neither checks lobby ownership nor sends the stage to the
    /// lobby.
    /// </summary>
    public void SelectStage(int stage)
    {
        Saver.Instance.LastMultiLevelID = stage;
        if (DebuggerLog.Multiplayer)
            Debug.Log("SelectStage: " + stage);
        selectedLevel =(Enums.FredericLevel) stage;
        UpdateStage();
    }

    public void OnNextStage()
    {
        if (!multiManager.ImLobbyOwner)
            return;

        // Wraps from the last bonus stage back to France, so the list cycles in both directions.
        if (selectedLevel == Enums.FredericLevel.JapanBonusWitchDoctor)
            selectedLevel = Enums.FredericLevel.France;
        else
            selectedLevel++;

        // Warsaw is skipped: stepping forward onto it lands on Warsaw2, and stepping back onto it
        // lands on Ireland.
        if (selectedLevel == Enums.FredericLevel.Warsaw)
            selectedLevel = Enums.FredericLevel.Warsaw2;
        Saver.Instance.LastMultiLevelID = (int)selectedLevel;
        MultiplayerManager.Instance.UpdateLobbyStageId((int)selectedLevel);
        UpdateStage();
    }

    public void OnPrevStage()
    {
        if (!multiManager.ImLobbyOwner)
            return;

        if (selectedLevel == Enums.FredericLevel.France)
            selectedLevel = Enums.FredericLevel.JapanBonusWitchDoctor;
        else
            selectedLevel--;

        if (selectedLevel == Enums.FredericLevel.Warsaw)
            selectedLevel = Enums.FredericLevel.Ireland;
        Saver.Instance.LastMultiLevelID = (int)selectedLevel;
        MultiplayerManager.Instance.UpdateLobbyStageId((int)selectedLevel);
        UpdateStage();
    }

    public void SetVisible(bool state)
    {
        gameObject.SetActive(state);
    }

}
