/*
 * Manages the score popups for hit notes and a streak bonus. ReleaseSingleScore takes a free
 * SingleScore from the pool, maps it to the note and shows the zone's points with the current
 * multiplier, then updates the combo and the streak queue. RemoveSingleScore plays the popup's
 * scale-down, after which SingleScore feeds its points back through IncreaseTotalScore. The streak
 * queue fills with consecutive Excellent or Perfect hits; at ten it becomes a delayed bonus,
 * doubled when all ten are Perfect. Start publishes the instance to the static fields of Note,
 * SingleScore and Piano.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScoreEmitter : MonoBehaviour, ISaveGameSupport {
	
    public delegate void BonusScoreEventHandler();
    /// <summary>
    /// Static, so it outlives scenes; Awake drops every subscriber left from before.
    /// </summary>
    public static event BonusScoreEventHandler BonusScore;

    public delegate void ReleaseBonusNoteEventHandler(Note note, int score);
    public static event ReleaseBonusNoteEventHandler ReleaseBonusNote;

    private static ScoreEmitter instance = null;
	
	private bool initialized = false;
	
	public SingleScore[] singleScores;
    
    private Dictionary<Note, SingleScore> noteSingleScoreDict = new Dictionary<Note, SingleScore>();
    
    /// <summary>
    /// Streak bonus points per hit. Good is absent, so a Good hit breaks the streak.
    /// </summary>
    private readonly int queueScoreZoneLimit = 10;
    private int queueScoreZoneScore = 0;
    private readonly Dictionary<Enums.ScoreZone, int> queueScoreZonePointDict = new Dictionary<Enums.ScoreZone, int>()
    {
        {Enums.ScoreZone.Excellent, 80},
        {Enums.ScoreZone.Perfect, 100}
    };

    public readonly int oneTenthSecondValue = 1;
    public readonly int oneKeyValue = 1;
    /// <summary>
    /// Points per hit before the multiplier.
    /// </summary>
    public readonly Dictionary<Enums.ScoreZone, int> scoreZonePointsDict = new Dictionary<Enums.ScoreZone, int>()
	{
        {Enums.ScoreZone.Good, 3},
        {Enums.ScoreZone.Excellent, 6},
        {Enums.ScoreZone.Perfect, 9}
    };

    private List<Enums.ScoreZone> queueScoreZone = new List<Enums.ScoreZone>();

    #region ISaveGameSupport

    /// <summary>
    /// True only if every pooled popup can be written; an empty pool gives true.
    /// </summary>
    public bool CanWrite()
    {
        for (int i = 0; i < singleScores.Length; i++)
        {
            if (!singleScores[i].CanWrite())
            {
                return false;
            }

        }
        return true;
    }

    /// <summary>
    /// For each mapped note it writes the note ID, the popup's pool index and then the popup's own
    /// data. Read consumes these in exactly this order.
    /// </summary>
    public void Write(GameBinaryWriter writer)
    {
        writer.Write(noteSingleScoreDict.Count);
        foreach (var item in noteSingleScoreDict)
        {
            writer.Write(NoteEmitter.Instance.GetNoteID(item.Key));
            writer.Write(System.Array.IndexOf(singleScores, item.Value));
            item.Value.Write(writer);
        }
    }

    /// <summary>
    /// Dictionary.Add throws if a restored note is already mapped, so this expects an empty map.
    /// </summary>
    public void Read(GameBinaryReader reader)
    {
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            Note note = NoteEmitter.Instance.GetNote(reader.ReadInt32());
            SingleScore score = singleScores[reader.ReadInt32()];
            noteSingleScoreDict.Add(note, score);
            score.Read(reader);
        }
    }

    public void InitializeAfterLoad()
    {
        for (int i = 0; i < singleScores.Length; i++)
        {
            singleScores[i].InitializeAfterLoad();
        }
    }

    #endregion

    public static ScoreEmitter Instance
    {
		get
        {
            return instance;
        }
    }
	
	/// <summary>
	/// The first instance wins; a later one returns here without becoming the instance and stays
	/// uninitialized.
	/// </summary>
	public void Initialize()
    {
        if (initialized) {
            return;
        }
		
		if (Instance != null) {
			return;
		}
		
        instance = this;
		
		if (instance != null) {
			initialized = true;
		}
    }

    private void Awake()
    {
        if (BonusScore != null)
        {
            BonusScore = null;
        }
    }

    /// <summary>
    /// Initialize must run before the Fill calls, because they copy the current instance into the
    /// static fields.
    /// </summary>
    private void Start()
    {
		Initialize();
        FillNoteStaticFields();
        FillSingleScoreStaticFields();
        FillPianoStaticFields();
    }
    
    private void FillNoteStaticFields()
    {
        Note.scoreEmitterInstance = instance;
    }
    
    private void FillSingleScoreStaticFields()
    {
        SingleScore.scoreEmitterInstance = instance;
    }
    
    private void FillPianoStaticFields()
    {
        Piano.scoreEmitterInstance = instance;
    }

    /// <summary>
    /// Uses the first free popup. A note that already has a popup returns early and skips the combo
    /// and queue updates. If no popup is free, none is shown, but the combo and queue still update.
    /// </summary>
    public void ReleaseSingleScore(Note note, Vector3 position, Enums.ScoreZone scoreZone)
	{
        for (int i = 0; i < singleScores.Length; i++)
		{
            if (!singleScores[i].InUse) {

                if (noteSingleScoreDict.ContainsKey(note)){
                    return;
                }

                noteSingleScoreDict.Add(note, singleScores[i]);

                // Multiplier must be set before Score, because the Score setter formats the text
                // with the current multiplier. For example, Perfect at ×3 shows 27.
                singleScores[i].Multiplier = GameGUI.Instance.multiplierValue;
                singleScores[i].Score = scoreZonePointsDict[scoreZone];
                singleScores[i].Position = position;
                singleScores[i].includeInCombo = true;

                singleScores[i].PlayScaleUpAnimation();
                
                break;
            }
            else if (i == singleScores.Length-1)
            {
                break;
            }
        }
        GameGUI.Instance.IncreaseQueueNoteCount();
        GatherQueueScoreZone(note, scoreZone);
    }

    /// <summary>
    /// Uses multiplier 1, stays out of the combo, and does not touch the combo or the streak queue.
    /// </summary>
    public void ReleaseBonusSingleScore(Note note, Vector3 position, int score)
	{
		for (int i = 0; i < singleScores.Length; i++)
		{
			if (!singleScores[i].InUse) {
				
				if (noteSingleScoreDict.ContainsKey(note)){
					return;
				}
				
				noteSingleScoreDict.Add(note, singleScores[i]);
				
				singleScores[i].Multiplier = 1;
				singleScores[i].Score = score;
				singleScores[i].Position = position;
				singleScores[i].includeInCombo = false;

				singleScores[i].PlayScaleUpAnimation();
				
				break;
			}
			else if (i == singleScores.Length-1)
			{
				break;
			}
		}
	}

    /// <summary>
    /// A note without a popup is ignored. The popup remains in use until its scale-down finishes.
    /// </summary>
    public void RemoveSingleScore(Note note)
    {    
        if (!noteSingleScoreDict.ContainsKey(note)){
            return;
        }

        noteSingleScoreDict[note].PlayScaleDownAnimation();
        noteSingleScoreDict.Remove(note);
    }
    
    public SingleScore GetNoteSingleScore(Note note)
    {
        // The indexer throws KeyNotFoundException for a note that has no popup.
        return noteSingleScoreDict[note];
    }

    private void GatherQueueScoreZone(Note note, Enums.ScoreZone scoreZone)
    {
        // A miss (None) resets both the streak and the combo.
        if (scoreZone == Enums.ScoreZone.None) {
            ResetQueueScoreZone();
            GameGUI.Instance.resetCombo();
            return;
        }

        GameGUI.Instance.addToCombo();
        if (scoreZone == Enums.ScoreZone.Perfect) {
            GameGUI.Instance.IncreasePerfectNoteCount();
        }

        // Any zone without streak points, such as Good, keeps the combo but restarts the streak.
        if (!queueScoreZonePointDict.ContainsKey(scoreZone)) {
            ResetQueueScoreZone();
            return;
        }

        queueScoreZone.Add(scoreZone);
        
        // For example, ten Perfect hits give 1000, doubled to 2000, while nine Perfect and one
        // Excellent give 980 with no doubling. The value GameGUI returns becomes the delay before
        // the score is added.
        if (queueScoreZone.Count == queueScoreZoneLimit)
        {
            queueScoreZoneScore = 0;
            
            for (int i = 0; i < queueScoreZone.Count; i++)
            {
                queueScoreZoneScore += queueScoreZonePointDict[queueScoreZone[i]];
            }
            
            if (queueScoreZone.Contains(Enums.ScoreZone.Excellent))
            {
                StartCoroutine(QueueScoreZoneCoroutine(GameGUI.Instance.ReleaseExcellentBonusScore(queueScoreZoneScore), queueScoreZoneScore));
            }
            else
            {
                queueScoreZoneScore *= 2;
                StartCoroutine(QueueScoreZoneCoroutine(GameGUI.Instance.ReleasePerfectBonusScore(queueScoreZoneScore), queueScoreZoneScore));
            }

            ResetQueueScoreZone();

            if (BonusScore != null)
            {
                BonusScore();
            }

            // Listeners get the final bonus value, including any doubling.
            if (ReleaseBonusNote != null)
            {
                ReleaseBonusNote(note, queueScoreZoneScore);
            }
        }
    }

    private IEnumerator QueueScoreZoneCoroutine(float waitTime, int score)
    {
        yield return new WaitForSeconds(waitTime);
        IncreaseTotalScore(score);
    }

    private void ResetQueueScoreZone()
    {
        if (queueScoreZone.Count > 0)
        {
            queueScoreZone.Clear();
        }
    }
	
	/// <summary>
	/// Resetting the multiplier also restarts the streak.
	/// </summary>
	public void ResetMultiplier()
	{
        GameGUI.Instance.ResetMultiplier();
        ResetQueueScoreZone();
    }
	
	public void IncreaseTotalScore(int additionalScore, bool combo = true)
	{
		GameGUI.Instance.IncreaseTotalScore(additionalScore, combo);
	}
}
