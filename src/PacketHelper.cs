/*
 * Static UTF-8 JSON helpers matching Packet.ByteConverter and Packet.JsonConverter, placed on a
 * MonoBehaviour but using no instance state.
 */
using System.Text;
using UnityEngine;

public class PacketHelper : MonoBehaviour
{
    public static byte[] ByteConverter(object obj)
    {
        string internalData = JsonUtility.ToJson(obj);
        return Encoding.UTF8.GetBytes(internalData);
    }

    public static string JsonConverter(byte[] data)
    {
        return Encoding.UTF8.GetString(data);
    }
}
