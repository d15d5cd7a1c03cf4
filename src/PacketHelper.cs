using System.Text;
using UnityEngine;

/// <summary>
/// Static copy of the Packet converters. It has no instance behaviour, even though it derives from
/// MonoBehaviour.
/// </summary>
public class PacketHelper : MonoBehaviour
{
    public static byte[] ByteConverter(object obj)
    {
        string internalData = JsonUtility.ToJson(obj);
        byte[] data = Encoding.UTF8.GetBytes(internalData);
        return data;
    }

    public static string JsonConverter(byte[] data)
    {
        string jsonString = Encoding.UTF8.GetString(data);
        return jsonString;
    }
}
