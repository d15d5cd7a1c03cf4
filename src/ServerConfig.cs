/*
 * Asset holding the server port and address NetworkController connects with; they are set in the
 * inspector and only read from code.
 */
using UnityEngine;

public class ServerConfig  : ScriptableObject
{
    [SerializeField]
    protected int m_Port = 8888;
    [SerializeField]
    protected string m_Address = "127.0.0.1";

    public int Port
    {
        get
        {
            return m_Port;
        }
    }

    public string Address
    {
        get
        {
            return m_Address;
        }
    }
}
