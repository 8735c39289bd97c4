/*
 * Carries the end-of-game result: the winner's Steam id, an advantage value and five integer
 * stats. The reader constructor must read fields in exactly the order Write emits them: type byte,
 * ulong id, float advantage, then score, stars, accuracy, comboAmount and notesCatched, 33 bytes
 * in all (1 + 8 + 4 + 5×4).
 */
using System.IO;
using Steamworks;

public class EndGameMessage : BaseServerMessage
{
	public ulong winnerSteamID;

    public int score;
    public int stars;
    public int accuracy;
    public int comboAmount;
    public int notesCatched;
    public float advantage;

	public EndGameMessage(ulong steamId, float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched) : base (GameNetworkMessage.EndGame)
	{
		winnerSteamID = steamId;

        this.score = score;
        this.stars = stars;
        this.accuracy = accuracy;
        this.comboAmount = comboAmount;
        this.notesCatched = notesCatched;

        this.advantage = advantage;
    }

    public EndGameMessage(BinaryReader reader) : base(reader)
    {
        winnerSteamID = reader.ReadUInt64();

        advantage = reader.ReadSingle();

        score = reader.ReadInt32();
        stars = reader.ReadInt32();
        accuracy = reader.ReadInt32();
        comboAmount = reader.ReadInt32();
        notesCatched = reader.ReadInt32();
    }

    /// <summary>
    /// The base writes the type byte first, so the base reader constructor consumes it before these
    /// fields.
    /// </summary>
    public override void Write(BinaryWriter writer)
    {
        base.Write(writer);
        writer.Write(winnerSteamID);

        writer.Write(advantage);

        writer.Write(score);
        writer.Write(stars);
        writer.Write(accuracy);
        writer.Write(comboAmount);
        writer.Write(notesCatched);
    }
}
