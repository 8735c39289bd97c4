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
        byte[] array = null;
        using (MemoryStream stream = new MemoryStream())
        {
            using (BinaryWriter writeMessage = new BinaryWriter(stream))
            {
                this.Write(writeMessage);
            }
            array = stream.ToArray();
        }
		return array;
	}

	public static T ReadMessage<T>(byte[] buffer) where T : BaseServerMessage
	{
		T serverMessage = null;
		using (BinaryReader message = new BinaryReader (new MemoryStream (buffer)))
		{
			serverMessage = (T) System.Activator.CreateInstance (typeof(T), message);
        }
        return serverMessage;
	}
}
