using System;

[Serializable]
public class Message
{
    public int id;
    public string msg;
}
