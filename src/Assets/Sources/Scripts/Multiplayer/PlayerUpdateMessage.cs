/*
 * Two-byte message: the type byte, then the command as one byte, so each command value must fit in
 * a byte to survive the round trip.
 */
using UnityEngine;
using System.IO;

public class PlayerUpdateMessage : BaseServerMessage
{
	public PlayerUpdateCommand command;

    public PlayerUpdateMessage(PlayerUpdateCommand cmd) : base(GameNetworkMessage.PlayerUpdate)
    {
		command = cmd;
	}

	public PlayerUpdateMessage (BinaryReader reader) : base(reader)
	{
		command = (PlayerUpdateCommand)reader.ReadByte ();
	}

	public override void Write (BinaryWriter writer)
	{
		base.Write (writer);
		writer.Write ((byte)command);
	}
}
