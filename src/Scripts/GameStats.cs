using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

/// <summary>
/// Stats panel rendered by its own camera. Every counter is pushed through SetValue into the
/// scoreInfo label whose index is the GameStatsItem value.
/// </summary>
public class GameStats : BaseCamerasConfig
{
    /// <summary>
    /// Values of score items
    /// </summary>
    protected int[] currentValues;
    /// <summary>
    /// Values of current star scores
    /// </summary>
    protected int[] currentStarScoreValues;

    /// <summary>
    /// Stats camera component
    /// </summary>
    public Camera statsCamera;
    /// <summary>
    /// Note indicator prefab
    /// </summary>
    public VisualNoteStats visualIndicator;
    /// <summary>
    /// Keyboard transform
    /// </summary>
    public Transform keyboard;
    /// <summary>
    /// Score info components
    /// </summary>
    public SpriteText[] scoreInfo;
    /// <summary>
    /// Gradient for note indicator colors
    /// </summary>
    public Gradient gradient;

    /// <summary>
    /// List of the status of the objects in ZPos used
    /// </summary>
    public List<float> ZPosList;

    /// <summary>
    /// Golden notes catched
    /// </summary>
    protected int goldenCatched;
    /// <summary>
    /// Total of golden notes spawned 
    /// </summary>
    protected int goldenTotal;
    /// <summary>
    /// Notes emitted
    /// </summary>
    private int notesEmitted;
    /// <summary>
    /// Notes caught and missed
    /// </summary>
    private int totalNotes;
    /// <summary>
    /// Notes missed
    /// </summary>
    private int missedNotes;
    /// <summary>
    /// Instance of the GameStats
    /// </summary>
    private static GameStats _instance = null;

    /// <summary>
    /// Instance of the GameStats
    /// </summary>
    public static GameStats Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene search runs only when Awake has not yet set _instance.
                // FindObjectOfType returns null if no GameStats is in the scene.
                _instance = GameObject.FindObjectOfType(typeof(GameStats)) as GameStats;

                if (DebuggerLog.GlobalLog)
                    Debug.LogWarning("GameStats sctipt not found");
            }

            return _instance;
        }
    }

    /// <summary>
    /// X position of spawned note indicator
    /// </summary>
    private float[] IndicatorPosX = new float[] { -7.3f, -4.89f, -2.53f, -0.06f, 2.32f, 4.74f, 7.1f };

    /// <summary>
    /// Range of note position in white keys
    /// </summary>
    private float[] whiteMinMax = new float[] { -5.1f, 5.1f };
    /// <summary>
    /// Range of note position in black keys
    /// </summary>
    private float[] blackMinMax = new float[] { -0.8f, 5.3f };     

    protected override void Awake()
    {
        // Both layers must exist in the project's layer settings, because the stats camera
        // switches between them.
        statsModePianoLayer = LayerMask.NameToLayer("GameStats");
        statsModeStatsLayer = LayerMask.NameToLayer("GameStatsExtra");

        // Each mask has a single bit set, so the stats camera renders exactly one of the two
        // layers at a time.
        statsModePianoMask = (1 << statsModePianoLayer);
        statsModeStatsMask = (1 << statsModeStatsLayer);

        // Assigning here means later Instance reads return this object without a scene search.
        _instance = this;
        ZPosList = new List<float>();
        // Seeding with 0 keeps the list non-empty, since SpawnIndicator always reads the last
        // entry. With only this entry, the first indicator gets an offset of 0.1.
        ZPosList.Add(0f); //Pos zero can't be used..

        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        // InitStats ends with SetStatsMode, so it runs after the base setup.
        InitStats();
    }
    /// <summary>
    /// Fill information gathered previously scene
    /// </summary>
    private void InitStats()
    {
        scoreInfo[(int)GameStatsItem.SceneName].Text = NoteEmitter.Instance.sceneName;
        scoreInfo[(int)GameStatsItem.VersusName].Text = NoteEmitter.Instance.versusName;
        scoreInfo[(int)GameStatsItem.TopScore].Text = Saver.Instance.GetCurrentHighscore().ToString();

        // Seeded with -1 so none of the SetValue(..., 0) calls below is skipped as unchanged, and
        // every label is written at least once. The 12 entries must cover every GameStatsItem used
        // as an index.
        currentValues = new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
        for (int i = 0; i < currentValues.Length; i++)
            SetValue((GameStatsItem)i, 0);

        SetValue(GameStatsItem.NotesLeft, NoteEmitter.Instance.noteAmount[(int)Saver.Instance.difficulty]);
        SetValue(GameStatsItem.TopScore, Saver.Instance.GetCurrentHighscore());

        currentStarScoreValues = new int[Saver.Instance.rankPercent.Length];
        
        for (int i = 0; i < Saver.Instance.rankPercent.Length; i++)
        {
            // Star threshold is the difficulty's max score times the rank percent, floored. For
            // example, 10000 * 75 / 100 gives 7500.
            currentStarScoreValues[i] = Mathf.FloorToInt((float)NoteEmitter.Instance.maxScoreValue[(int)Saver.Instance.difficulty] * (float)Saver.Instance.rankPercent[i] / 100f);
        }

        // This requires at least one rank percent, because the first threshold is read
        // unconditionally.
        SetValue(GameStatsItem.NextStarIn, currentStarScoreValues[0]);

        SetStatsMode(statsMode);
    }
    /// <summary>
    /// Turn on/off stats camera
    /// </summary>
    /// <param name="state"></param>
    public void SetGameStatsEnable(bool state)
    {
        statsCamera.enabled = state;
    }
    /// <summary>
    /// Adjust visibility of stats camera
    /// </summary>
    public void AdjustVisible(bool state)
    {
        statsCamera.enabled = state;
    }
    /// <summary>
    /// Configures stats camera to new display mode
    /// </summary>
    public override void ConfigureDisplay(WiiUDisplayMode mode)
    {
        base.ConfigureDisplay(mode);
        
        // The stats camera is shown only when both the TV and the GamePad are in use.
        AdjustVisible(mode == WiiUDisplayMode.GamePadAndTV);
    }
    /// <summary>
    /// All score sones notes catched
    /// </summary>
    protected int[] notesCatched = new int[3];

    /// <summary>
    /// This returns the live array, not a copy, indexed by ScoreZone. Changes made by callers alter
    /// the counts.
    /// </summary>
    public int[] NotesCatched { get { return notesCatched; } }

    /// <summary>
    /// Indicates a note has been caught successfuly, updates statistics
    /// </summary>
    /// <param name="note">Note type caught</param>
    /// <param name="zone">Zone of the score sone</param>
    public void NoteCatched(Enums.NoteType note, Enums.ScoreZone zone)
    {
        totalNotes++;
        // Only three zone slots exist, so zone must map to 0..2.
        notesCatched[(int)zone]++;

        SetNoteValues();
    }
    /// <summary>
    /// Change note's statictis text
    /// </summary>
    private void SetNoteValues()
    {
        int percent;

        // Each share is taken over all judged notes, caught plus missed. For example, 3 good out
        // of 8 is 37.5, which rounds to 38. The four values are rounded separately, so they need
        // not add up to 100. Both callers increment totalNotes first, so it is at least 1 here.
        percent = Mathf.RoundToInt(100 * (float)notesCatched[(int)Enums.ScoreZone._Good] / (float)totalNotes);
        SetValue(GameStatsItem.GoodNotes, percent);

        percent = Mathf.RoundToInt(100 * (float)notesCatched[(int)Enums.ScoreZone._Excelent] / (float)totalNotes);
        SetValue(GameStatsItem.ExcellentNotes, percent);

        percent = Mathf.RoundToInt(100 * (float)notesCatched[(int)Enums.ScoreZone._Perfect] / (float)totalNotes);
        SetValue(GameStatsItem.PerfectNotes, percent);

        percent = Mathf.RoundToInt(100 * (float)missedNotes / (float)totalNotes);
        SetValue(GameStatsItem.MissedNotes, percent);
    }
    /// <summary>
    /// Accepts a note golden notes
    /// </summary>
    public void GoldenCatched()
    {
        goldenCatched++;
        goldenTotal++;
        SetGoldenNote();
    }
    /// <summary>
    /// Missed a golden note
    /// </summary>
    public void GoldenMissed()
    {
        goldenTotal++;
        SetGoldenNote();
    }
    /// <summary>
    /// Change golden noets statictis text
    /// </summary>
    private void SetGoldenNote()
    {
        // Only the caught count is displayed. goldenTotal is reported through GetBonusCount.
        SetValue(GameStatsItem.GoldenNotes, goldenCatched);
    }
    /// <summary>
    /// Note emitted, updates how many notes are left
    /// </summary>
    public void NoteEmitted()
    {
        notesEmitted++;
        SetValue(GameStatsItem.NotesLeft, NoteEmitter.Instance.noteAmount[(int)Saver.Instance.difficulty] - notesEmitted);
    }
    /// <summary>
    /// Note missed, score zone equals as missed, updates statictics
    /// </summary>
    public void NoteMissed()
    {
        totalNotes++;
        missedNotes++;
        SetNoteValues();
    }
    /// <summary>
    /// Sets a specific value and update the text
    /// </summary>
    /// <param name="item"></param>
    /// <param name="val"></param>
    public void SetValue(GameStatsItem item, int val, bool force = false)
    {
        // Calls made before InitStats allocates currentValues are ignored. An unchanged value
        // skips the text update and the animation unless force is set.
        if (currentValues == null || (!force && currentValues[(int)item] == val))
            return;
        
        currentValues[(int)item] = val;

        string text = null;
        
        // The four note-share items display as percentages. All other items display as plain
        // numbers.
        switch (item)
        {
            case GameStatsItem.PerfectNotes:
            case GameStatsItem.ExcellentNotes:
            case GameStatsItem.GoodNotes:
            case GameStatsItem.MissedNotes:
                text = string.Format("{0} %", val);
                break;
            default:
                text = val.ToString();
                break;
        }
        
        scoreInfo[(int)item].Text = text;

        // Rewinding before Play restarts the pulse even when it is already playing.
        if (scoreInfo[(int)item].GetComponent<Animation>() != null)
        {
            scoreInfo[(int)item].GetComponent<Animation>().Rewind("StatsScore");
            scoreInfo[(int)item].GetComponent<Animation>().Play("StatsScore");
        }
    }
    /// <summary>
    /// Creates a soobject indicating a note were catched successfully
    /// </summary>
    /// <param name="line">Desired indicator line</param>
    /// <param name="percent">Percent of catched note</param>
    /// <param name="normTime">Normalized time indicating the key position</param>
    /// <param name="zone">Score zone catched</param>
    /// <returns></returns>
    public VisualNoteStats SpawnIndicator(int line, float percent, float normTime, Enums.ScoreZone zone)
    {
        bool _isBlackNote = line == 1 || line == 3 || line == 5;

        Vector3 _pos;
        if (_isBlackNote)
        {
            // normTime 0..1 is spread along the key in keyboard space, then converted to world
            // space. For example, 0.5 gives 0 on a white key and 2.25 on a black key.
            _pos = new Vector3(IndicatorPosX[line], Mathf.Lerp(blackMinMax[0], blackMinMax[1], normTime), -6f);
            _pos = keyboard.TransformPoint(_pos);
        }
        else
        {
            _pos = new Vector3(IndicatorPosX[line], Mathf.Lerp(whiteMinMax[0], whiteMinMax[1], normTime), -6f);
            _pos = keyboard.TransformPoint(_pos);
        }

        VisualNoteStats _indicator = Instantiate(visualIndicator.gameObject, _pos, Quaternion.identity).GetComponent<VisualNoteStats>();
        // Gradient.Evaluate samples over 0..1, so any percent of 1 or more gives the end colour.
        _indicator.Setup(_isBlackNote, percent, zone, gradient.Evaluate(percent));

        #region ZPosList
        // Each new indicator sits 0.1 behind the last listed one, which gives overlapping
        // indicators distinct depths. A value past 4 wraps to 0.1. For example, a last entry of
        // 0.3 gives 0.4.
        float _lastZ = ZPosList[ZPosList.Count - 1] + 0.1f;

        if (_lastZ > 4f)
            _lastZ = 0.1f;

        Vector3 _localPos = _indicator.transform.localPosition;
        // The offset is subtracted from the local z. The entry added to ZPosList stays until
        // RemoveObject is called with the same value.
        _localPos.z -= _lastZ;
        _indicator.transform.localPosition = _localPos;
        _indicator.maximumZ = _lastZ;

        ZPosList.Add(_lastZ);
        #endregion

        return _indicator;
    }
    /// <summary>
    /// Remove a object position from the ZPosList
    /// </summary>
    /// <param name="zpos">Z position to remove</param>
    public void RemoveObject(float zpos)
    {
        for (int i = 0; i < ZPosList.Count; i++)
        {
            // Approximately is used because the values are floats. Only the first match is
            // removed, so a value that is listed twice after a wrap needs one call per entry.
            if (Mathf.Approximately(ZPosList[i], zpos))
            {
                ZPosList.RemoveAt(i);
                return;
            }
        }

        if (DebuggerLog.GlobalLog)
            Debug.Log(string.Format("ZPOS {0} not found", zpos));
    }

    private StatsMode saveStatsMode;
    /// <summary>
    /// Save current state
    /// </summary>
    public void SaveStatsMode()
    {
        saveStatsMode = statsMode;
    }

    /// <summary>
    /// Restore a saved state
    /// </summary>
    public void RevertStatsMode()
    {
        // This only restores the field. The camera mask and layers change only on the next
        // SetStatsMode.
        statsMode = saveStatsMode;
    }
    /// <summary>
    /// PC only function, toggle stats mode
    /// </summary>
    public void ToggleStatsMode()
    {
        statsMode = statsMode == StatsMode.Piano ? StatsMode.Statistics : StatsMode.Piano;
        // Updating the saved value as well stops a later RevertStatsMode from undoing the toggle.
        saveStatsMode = statsMode;
        SetStatsMode(statsMode);
    }
    /// <summary>
    /// Change stats mode to a specific state
    /// </summary>
    /// <param name="mode"></param>
    public void SetStatsMode(StatsMode mode)
    {
        switch (mode)
        {
            case StatsMode.Piano:
                statsCamera.cullingMask = statsModePianoMask;
                SetLayerRecursively(goraObj.transform, statsModePianoLayer);
                break;
            case StatsMode.Statistics:
                statsCamera.cullingMask = statsModeStatsMask;
                SetLayerRecursively(goraObj.transform, statsModeStatsLayer);
                break;
        }
    }
    /// <summary>
    /// Change field layer culling to a specific value
    /// </summary>
    /// <param name="tr">Field object</param>
    /// <param name="layer">Layer index</param>
    private void SetLayerRecursively(Transform tr, int layer)
    {
        // The layer is applied to goraObj and every descendant, so the culling mask shows or hides
        // the whole hierarchy.
        tr.gameObject.layer = layer;

        foreach (Transform child in tr)
        {
            SetLayerRecursively(child, layer);
        }
    }
    private int statsModePianoLayer;
    private int statsModeStatsLayer;
    private int statsModePianoMask;
    private int statsModeStatsMask;

    /// <summary>
    /// Static, so the last chosen mode survives a scene reload and is reapplied by InitStats.
    /// </summary>
    private static StatsMode statsMode;

    public GameObject goraObj;

    /// <summary>
    /// Current comboscore
    /// </summary>
    private int currentComboScore;
    /// <summary>
    /// Highest comboscore
    /// </summary>
    private int highestComboScore;
    /// <summary>
    /// Current combo notes
    /// </summary>
    private int comboNotes;
    /// <summary>
    /// Highest combo notes
    /// </summary>
    private int longestComboNotes;

    /// <summary>
    /// Adds score to the comboscore
    /// </summary>
    /// <param name="additionalScore">Score to add</param>
    public void AddComboScore(int additionalScore)
    {
        currentComboScore += additionalScore;
        // The highest score keeps its maximum across combos. ResetCombo does not clear it.
        if (currentComboScore > highestComboScore)
            highestComboScore = currentComboScore;

        UpdateComboValues();
    }
    /// <summary>
    /// Reset current combo's elements
    /// </summary>
    public void ResetCombo()
    {
        // Only the current combo is cleared. The longest and highest records are kept.
        comboNotes = 0;
        currentComboScore = 0;
        UpdateComboValues();
    }
    /// <summary>
    /// Add note count to the combos
    /// </summary>
    public void AddToCombo()
    {
        comboNotes++;
        if (comboNotes > longestComboNotes)
            longestComboNotes = comboNotes;

        UpdateComboValues();
    }

    public void UpdateComboValues()
    {
        SetValue(GameStatsItem.CurrentCombo, comboNotes);
        SetValue(GameStatsItem.LongestCombo, longestComboNotes);
        SetValue(GameStatsItem.HighestComboScore, highestComboScore);
    }
    /// <summary>
    /// Deactivates the stats object
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Amount of bonus notes spawned
    /// </summary>
    /// <returns></returns>
    public int GetBonusCount()
    {
        return goldenTotal;
    }
    /// <summary>
    /// Notes left to be spawned
    /// </summary>
    /// <returns></returns>
    public int GetNotesLeft()
    {
        return NoteEmitter.Instance.noteAmount[(int)Saver.Instance.difficulty] - notesEmitted;
    }

    public void SetTotalScore(int totalScore)
    {
        Instance.SetValue(GameStatsItem.CurrentScore, totalScore);

        int actual = 0;
        int remaining = 0;
        // Finds the first star threshold still above the score. For example, with thresholds 5000
        // and 8000 and a score of 6200, remaining is 1800. Once every threshold is passed,
        // remaining stays 0.
        for (;actual < currentStarScoreValues.Length; actual++)
        {
            if (currentStarScoreValues[actual] > totalScore)
            {
                remaining = currentStarScoreValues[actual] - totalScore;
                break;
            }
        }

        Instance.SetValue(GameStatsItem.NextStarIn, remaining);
    }

}
