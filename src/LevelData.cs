/// <summary>
/// Result of a level at one difficulty.
/// </summary>
public class LevelResults
{
    public bool finished;
    public int score;
    public int starsCount;
}

/// <summary>
/// Results of a level, one per difficulty, for the single player game and for multiplayer matches.
/// </summary>
public class LevelData
{
    public const int DIFFICULTY_COUNT = 4;

    public LevelResults[] results;
    public LevelResults[] multiplayerResults;

    public LevelData()
    {
        results = new LevelResults[DIFFICULTY_COUNT];
        multiplayerResults = new LevelResults[DIFFICULTY_COUNT];
        for (int i = 0; i < DIFFICULTY_COUNT; i++)
        {
            results[i] = new LevelResults();
            multiplayerResults[i] = new LevelResults();
        }
    }

    public LevelData(GameBinaryReader reader) : this()
    {
        Read(reader, results);
        Read(reader, multiplayerResults);
    }

    public void Write(GameBinaryWriter writer)
    {
        Write(writer, results);
        Write(writer, multiplayerResults);
    }

    private static void Read(GameBinaryReader reader, LevelResults[] list)
    {
        for (int i = 0; i < list.Length; i++)
        {
            list[i].finished = reader.ReadBoolean();
            list[i].score = reader.ReadInt32();
            list[i].starsCount = reader.ReadInt32();
        }
    }

    private static void Write(GameBinaryWriter writer, LevelResults[] list)
    {
        for (int i = 0; i < list.Length; i++)
        {
            writer.Write(list[i].finished);
            writer.Write(list[i].score);
            writer.Write(list[i].starsCount);
        }
    }

    public bool IsCompleted(Enums.Difficulty difficulty)
    {
        return results[(int)difficulty].finished;
    }

    /// <summary>
    /// Completed at this difficulty or a harder one.
    /// </summary>
    public bool IsCompletedThisOrBetter(Enums.Difficulty difficulty)
    {
        for (int i = (int)difficulty; i < results.Length; i++)
        {
            if (results[i].finished)
                return true;
        }
        return false;
    }

    public bool IsAnyCompleted()
    {
        int difficulty;
        return IsAnyCompleted(out difficulty);
    }

    /// <summary>
    /// Completed at any difficulty; <paramref name="difficulty"/> is the hardest one completed, -1 if none.
    /// </summary>
    public bool IsAnyCompleted(out int difficulty)
    {
        difficulty = -1;
        for (int i = 0; i < results.Length; i++)
        {
            if (results[i].finished)
                difficulty = i;
        }
        return difficulty >= 0;
    }

    /// <summary>
    /// Records a finished level: it stays completed and keeps its best score and stars. True when anything changed.
    /// </summary>
    public bool SetScore(Enums.Difficulty difficulty, bool finished, int score, int stars)
    {
        if (!finished)
            return false;

        LevelResults result = results[(int)difficulty];
        bool changed = !result.finished || score > result.score || stars > result.starsCount;
        result.finished = true;
        if (score > result.score)
            result.score = score;
        if (stars > result.starsCount)
            result.starsCount = stars;
        return changed;
    }

    public int GetScore(Enums.Difficulty difficulty)
    {
        return results[(int)difficulty].score;
    }

    /// <summary>
    /// The result with the highest score.
    /// </summary>
    public LevelResults GetBestResult()
    {
        LevelResults best = results[0];
        for (int i = 1; i < results.Length; i++)
        {
            if (results[i].score > best.score)
                best = results[i];
        }
        return best;
    }

    /// <summary>
    /// Records a multiplayer match: a win stays won, and the most stars are kept.
    /// </summary>
    public void SetMultiplayerResults(Enums.Difficulty difficulty, bool haveWon, int stars)
    {
        LevelResults result = multiplayerResults[(int)difficulty];
        result.finished |= haveWon;
        if (stars > result.starsCount)
            result.starsCount = stars;
    }

    public bool HasWonAtAnyDifficulty()
    {
        for (int i = 0; i < multiplayerResults.Length; i++)
        {
            if (multiplayerResults[i].finished)
                return true;
        }
        return false;
    }

    public bool HasAtLeastMultiplayerStars(int minStars)
    {
        for (int i = 0; i < multiplayerResults.Length; i++)
        {
            if (multiplayerResults[i].starsCount >= minStars)
                return true;
        }
        return false;
    }
}
