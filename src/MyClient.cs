/*
 * Wraps an IPv4 TCP socket in the .NET begin/end asynchronous pattern and reports results through
 * delegate fields. Connect starts the connection, AcceptConnect finishes it and starts the first
 * receive, and ReceiveData starts the next receive after each chunk, so only one receive is
 * outstanding at a time. These callbacks run on the threads the socket completions use, so
 * onConnected, onReceive and the others may fire off Unity's main thread. Close raises
 * onDisconnected, then shuts down and closes the socket.
 */
using System.Net;
using System.Net.Sockets;

public class MyClient
{

    public delegate void OnConnected(bool result);
    public delegate void OnDisconnected();
    public delegate void OnReceive(byte[] Data);
    public delegate void OnErrorHandler(int level, string ErrorMessage, System.Exception Error);

    private IPEndPoint _endPoint;
    private Socket _socket;

    public OnConnected onConnected;
    public OnDisconnected onDisconnected;
    public OnErrorHandler onErrorHandler;
    public OnReceive onReceive;

    public MyClient(string Host, int Port)
    {        
        // IPAddress.Parse accepts only a numeric address literal; a host name throws
        // FormatException here.
        IPAddress serverAddr = IPAddress.Parse(Host);
        _endPoint = new IPEndPoint(serverAddr, Port);     
    }

    private void AcceptConnect(System.IAsyncResult result) {
        try {
            // Connect passes the socket as the async state, which is how this callback gets it
            // back.
            Socket connectsocket = (Socket)result.AsyncState;
            connectsocket.EndConnect(result);
            StatOjbect Stat = new StatOjbect(connectsocket);
            if(onConnected != null) {
                onConnected(true);
            }
            // The same StatOjbect is passed as state, so ReceiveData keeps reading into its
            // ReceiveByte buffer.
            Stat.WorkSocket.BeginReceive(Stat.ReceiveByte, 0, Stat.ReceiveByte.Length, SocketFlags.None, ReceiveData, Stat);
        }
        catch (SocketException ex) {
            if(onConnected != null) {
                onConnected(false);
            }

            // Every connect failure reports false; only a refused connection also raises
            // onDisconnected.
            if (ex.ErrorCode == (int)SocketError.ConnectionRefused)
            {
                if(onDisconnected != null) {
                    onDisconnected();
                }
            }
        }
        catch (System.Exception ex) {
            if (onConnected != null) {
                onConnected(false);
            }

            if (onErrorHandler != null) {
                onErrorHandler(1, "AcceptConnect Error", ex);
            }
        }                
    }

    public void Close()
    {
        
        try
        {
            UnityEngine.Debug.Log("Close socket");
            if(_socket != null)
            {
                if(onDisconnected != null)
                {
                    onDisconnected();
                }
                
                // Shutdown runs only on a connected socket, so Close runs either way.
                if (_socket.Connected)
                {
                    _socket.Shutdown(SocketShutdown.Both);
                }

                _socket.Close();
            }                    
        }
        catch (System.Exception ex)
        {
            if (onErrorHandler != null)
            {
                onErrorHandler(1, "Close Error", ex);
            }
        }

    }
        
    public void Connect() {
        // Each call makes a new socket and replaces _socket, which Close and SendData then act on.
        _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        _socket.BeginConnect(_endPoint, AcceptConnect, _socket);       
        UnityEngine.Debug.Log("Connected");
    }

    private void ReceiveData(System.IAsyncResult result)
    {
        StatOjbect state = (StatOjbect)result.AsyncState;
        try
        {
            int length = state.WorkSocket.EndReceive(result);
            // A zero-byte read means the peer closed its side, so the else branch closes.
            if (length > 0)
            {               
                state.ReceiveData(length);
                if (onReceive != null)
                {
                    onReceive(state.OnData);
                }

                // The next receive starts only after onReceive returns, so chunks are delivered
                // one at a time and in order.
                state.WorkSocket.BeginReceive(state.ReceiveByte, 0, state.ReceiveByte.Length, SocketFlags.None, ReceiveData, state);
            }
            else
            {
                Close();
            }
        }
        catch (SocketException ex)
        {
            // Only a reset closes; other socket errors end here without a new BeginReceive, so
            // reading stops.
            if (ex.ErrorCode == (int)SocketError.ConnectionReset)
            {
                Close();
            }
        }
        catch (System.Exception ex)
        {
            if (onErrorHandler != null)
            {
                onErrorHandler(1, "ReceiveData Error", ex);
            }
        }
        
    }

    public void SendData(byte[] sendData)
    {        
        try
        {   
            if (!_socket.Connected) {
                UnityEngine.Debug.Log("Connect to server : " + _socket.Connected);
            }

            if (_socket != null && _socket.Connected) {
                // BeginSend queues the whole buffer; completion is handled in SendDataCallBack.
                _socket.BeginSend(sendData, 0, sendData.Length, SocketFlags.None, SendDataCallBack, _socket);
            }            
        }
        catch(System.Exception)
        {
            UnityEngine.Debug.Log("SendData Error");
        }
    }

    private void SendDataCallBack(System.IAsyncResult result)
    {
        int sendLength = 0;
        try
        {
            Socket handler = result.AsyncState as Socket;
            if (handler != null)
            {
                // EndSend finishes the send and returns the byte count; failures are written to
                // the console and not reported through onErrorHandler.
                sendLength = handler.EndSend(result);
            }
            else
            {
                System.Console.WriteLine("Send Failed Error");
            }
        }
        catch (System.Exception)
        {
            System.Console.WriteLine("SendDataCallBack Error");
        }
    }


}
