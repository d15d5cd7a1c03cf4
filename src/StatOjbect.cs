/*
 * Holds per-connection receive state for a socket: an 8192-byte buffer, the remote endpoint text
 * and the last received bytes.
 */
using System.Net.Sockets;

public class StatOjbect
{
    string _clientIp;
    byte[] _onData;
    byte[] _receiveByte;
    Socket _workSocket;

    public StatOjbect(Socket workSocket)
    {
        _workSocket = workSocket;
        _receiveByte = new byte[8192];

        if (null != _workSocket)
        {
            _clientIp = _workSocket.RemoteEndPoint.ToString();
        }
    }

    /// <summary>
    /// Copies the first count bytes of the receive buffer into a fresh array, so count 5 gives a
    /// 5-byte OnData. count must not exceed the buffer length, or BlockCopy throws.
    /// </summary>
    public void ReceiveData(int count)
    {
        _onData = new byte[count];
        System.Buffer.BlockCopy(_receiveByte, 0, _onData, 0, count);
    }

    public string ClientIp { get { return _clientIp; } }

    public byte[] OnData { get { return _onData; } }

    public byte[] ReceiveByte
    {
        get { return _receiveByte; }
        set { _receiveByte = value; }
    }

    public Socket WorkSocket { get { return _workSocket; } }
}
