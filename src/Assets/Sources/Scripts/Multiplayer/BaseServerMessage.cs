/*
 * Serializes network messages as a leading type byte followed by fields that subclasses add in
 * Write, and rebuilds them from byte arrays. ToBytes runs the virtual Write chain, and ReadMessage
 * calls the subclass's BinaryReader constructor, which reads the type byte through this base
 * constructor before its own fields.
 */
using UnityEngine;
using System.IO;

public class BaseServerMessage
{
	protected GameNetworkMessage message;
	public BaseServerMessage(GameNetworkMessage msg) { message = msg; }
	
	public BaseServerMessage(BinaryReader reader) { message = (GameNetworkMessage)reader.ReadByte(); }

	public GameNetworkMessage GetMessageType() { return message; }

	public virtual void Write (BinaryWriter writer) { writer.Write((byte)message); }

	public byte[] ToBytes()
	{
        byte[] bytes = null;
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                this.Write(writer);
            }
            bytes = stream.ToArray();
        }
		return bytes;
	}

	public static T ReadMessage<T>(byte[] buffer) where T : BaseServerMessage
	{
		T serverMessage = null;
		using (BinaryReader reader = new BinaryReader (new MemoryStream (buffer)))
		{
			// T needs a public constructor taking a BinaryReader, or CreateInstance throws.
			serverMessage = (T) System.Activator.CreateInstance (typeof(T), reader);
        }
        return serverMessage;
	}
}
