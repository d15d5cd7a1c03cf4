/*
 * Defines request, response and target enums and a serializable Packet message, with helpers that
 * turn any object into UTF-8 JSON bytes through JsonUtility and back.
 */
using System;
using UnityEngine;
using System.Text;

public enum NetworTarget
{
    Server,
    Client
}

public enum MessageRequest
{
    Ping,
    Close,
    Create,
    Join,
    Exit,
    Move
}

public enum MessageRespone
{
    Success,
    Error
}
[Serializable]
public class Packet
{
    public string Id;
    public NetworTarget TargetType;
    public MessageRequest RequestType;
    public MessageRespone ResponeType;
    public string Message;
    
    public static byte[] ByteConverter(object obj)
    {
        string internalData = JsonUtility.ToJson(obj);
        return Encoding.UTF8.GetBytes(internalData);

    }

    /// <summary>
    /// Reverses ByteConverter: the bytes are read as UTF-8, then JsonUtility fills a new T from the
    /// JSON.
    /// </summary>
    public static T ObjectConverter<T>(byte[] data)
    {
        string jsonString = JsonConverter(data);
        return JsonUtility.FromJson<T>(jsonString);
    }

    public static string JsonConverter(byte[] data)
    {
        return Encoding.UTF8.GetString(data);
    }
}
