/*
 * Keeps the game connection for the scene: it opens it through a Command at Start, turns each
 * incoming split message into a typed data object and raises the matching delegate. Messages
 * arrive through OnMessageCome, which may run off the main thread, and are only queued there.
 * Update drains the queue on the main thread and hands each message to ProcessMessageCome, so the
 * message handlers run from Update. Update also keeps one internet check running at a time and
 * reports changes through OnDisconnected and OnReconnected. OnDestroy sends LOGOUT and closes the
 * connection.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Net.Sockets;
using System;
using System.Collections;
using UnityEngine.Events;

/// <summary>
/// Gives a concrete, non-generic event type carrying a JoinTableData and an int.
/// </summary>
public class JoinRoomEvent : UnityEvent<JoinTableData, int>
{

}

public class NetworkController : Singleton<NetworkController>
{

    public delegate void OnErrorHandler(int errorCode, string messageError);
    public delegate void OnSendHandler();
    public delegate void OnReceiveHandler(string returnMessage);
    public delegate void OnJoinedRoomHandler(JoinTableData roomData);
    public delegate void OnPlayerJoinedRoomHandler(PlayerData data);
    public delegate void OnMineLeaveHandler(int seat, float userBalance);
    public delegate void OnPlayerLeaveHandler(int seat);
    public delegate void OnSholdemStartHandler();
    public delegate void OnSHCardHandler(SHCardData data);
    public delegate void OnSHStarHandler(SHStarData data);
    public delegate void OnSHCallHandler(SHCallData data);
    public delegate void OnSHDowtHandler(SHDowtData data);
    public delegate void OnSHAllcHandler(SHAllcData data);
    public delegate void OnShoverHandler(ShoverData data);
    public delegate void OnSHYOUPHandler(SHYOUPData data);
    public delegate void OnSSITDownHandler(SSitDownData data);

    public delegate void OnBalanceAddedHandler(int error, string errorInfo, float balance);
    public delegate void OnEmotionHandler(Emotion type, int seat);
    public delegate void OnSpinHandler(int index, float money, float userbalance);
    public delegate void OnCardCodeHandler(int cardCode);
    public delegate void OnChatHandler(string username, string message);

    [SerializeField]
    private ServerConfig _config;

    [SerializeField]
    private ErrorInfoData _errorData;

    private string username;

    private int _requestId;

    private int TransactionID;
    private bool IsDisconnected = false;

    public OnJoinedRoomHandler OnJoinedRoom;
    public OnPlayerJoinedRoomHandler OnPlayerJoinedRoom;
    public OnErrorHandler OnJoinRoomFailed;
    public OnMineLeaveHandler OnMineLeave;
    public OnPlayerLeaveHandler OnOtherLeave;
    public OnSholdemStartHandler OnSholdemStart;
    public OnSHCardHandler OnSHCard;
    public OnSHStarHandler OnSHStar;
    public OnSHCallHandler OnSHCall;
    public OnSHDowtHandler OnSHDowt;
    public OnSHAllcHandler OnSHAllc;
    public OnShoverHandler OnShover;
    public OnSHYOUPHandler OnSHYOUP;
    public OnSSITDownHandler OnSSitDown;
    public OnBalanceAddedHandler OnBalanceAdded;
    public Action<bool> OnConnected;
    public OnEmotionHandler OnEmotion;
    public Action OnDisconnected;
    public Action OnReconnected;
    public OnSpinHandler OnLuckSpin;
    public OnCardCodeHandler OnCardCode;
    public OnChatHandler OnChat;
    public bool IsConnected;
    protected bool _isCheckInternetConnection;
    /// <summary>
    /// Starts false, so the first check that succeeds counts as a change.
    /// </summary>
    protected bool _currentStatusConnect;
    protected bool _isReconnected;

    /// <summary>
    /// Owns the connection; Start subscribes to it and OnDestroy closes it.
    /// </summary>
    public Command cmd = new Command();
    /// <summary>
    /// Filled by OnMessageCome and emptied by Update; each entry is one message already split into
    /// fields, with the command at index 0.
    /// </summary>
    protected Queue<string[]> _queue = new Queue<string[]>();

    public void Start()
    {
        System.Random rd = new System.Random();
        // The random id in 10000..99998 is kept but not used.
        _requestId = rd.Next(10000, 99999);

        // Handlers are attached before CallConnectToserver runs, so they are in place by the time
        // the connection can report anything.
        cmd.onReceiveData += OnMessageCome;

        cmd.OnConnected += ConnectedToServer;
        CallConnectToserver();
    }

    private void ConnectedToServer(bool result)
    {
        // IsConnected takes the latest connect result, true or false, before listeners hear it.
        IsConnected = result;
        if (OnConnected != null)
        {
            OnConnected(result);
        }
    }

    public void CallConnectToserver()
    {
        // Init runs on every call, so a reconnect uses the current _config address and port.
        cmd.Init(_config.Address, _config.Port);
        cmd.ConnectToCommServer();
    }

    public void Send(string str)
    {
        cmd.SendString(str);
        Debug.Log("Send: " + str);
    }
   
    IEnumerator checkInternetConnection(Action<bool> action)
    {
        // Set before the first yield, so Update sees it on the same frame and does not start a
        // second check.
        _isCheckInternetConnection = true;
        WWW www = new WWW("http://google.com");
        yield return www;
        // Any request error, such as no network, counts as offline; the page content is not looked
        // at.
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
        www.Dispose();
        // Cleared only after the callback runs, so the next frame's Update starts a new check.
        _isCheckInternetConnection = false;
    }

    private void OnCompletedCheckInternet(bool status)
    {
        // Only changes are reported: with the stored status false, a failed check does nothing and
        // a successful one raises OnReconnected.
        if (_currentStatusConnect == status)
            return;

        _currentStatusConnect = status;

        // internet restored
        if (_currentStatusConnect)
        {
            if (OnReconnected != null)
            {
                OnReconnected();
            }
        }
        else
        {
            if (OnDisconnected != null)
            {
                OnDisconnected();
            }
        }
    }

    private void Update()
    {
        // Drains everything queued since the last frame. The socket thread also writes _queue, so
        // both sides take its lock.
        while (_queue.Count > 0)
        {
            string[] data;
            lock (_queue) data = _queue.Dequeue();
            ProcessMessageCome(data);
        }

        // Check Internet connection
        if (!_isCheckInternetConnection)
        {
            StartCoroutine(checkInternetConnection(OnCompletedCheckInternet));
        }
    }

    /// <summary>
    /// Dispatches one message by its command at index 0, and unknown commands fall to default and
    /// are ignored. For most commands the fields are parsed only when a handler is set; "l" and "L"
    /// parse before the check. A malformed number makes int.Parse or float.Parse throw out of
    /// Update, and any messages still queued wait for the next frame.
    /// </summary>
    protected void ProcessMessageCome(string[] strParse)
    {
        if (strParse.Length > 0)
        {
            Debug.Log("returnMessage: " + strParse);

            // Messages with only a command and no fields are dropped, except SHOLDEMSTART, which
            // reads none.
            if(strParse.Length <= 1 && strParse[0] != "SHOLDEMSTART")
            {
                return;
            }

            switch(strParse[0])
            {
                
            case "j":
                // Field 1 is the join result code: non-zero goes to OnJoinRoomFailed with text
                // looked up in _errorData, and zero builds JoinTableData from the whole array.
                var resultCode = int.Parse(strParse[1]);
                if (resultCode != 0)
                {
                    Debug.Log("Error...");
                    if (OnJoinRoomFailed != null)
                    {
    
                            OnJoinRoomFailed(resultCode, _errorData.GetError(resultCode));            
                    }
    
                    return;
                }
                if (OnJoinedRoom != null)
                {
                    var datas = new JoinTableData(strParse);
                    OnJoinedRoom(datas);                
                }            
                break;
            case "J":
                if (OnPlayerJoinedRoom != null)
                {
                    var data = new PlayerData();
                    // J adds one player from fields 1 to 4: seat, buy money, nickname, avatar id.
                    data.num_seat = int.Parse(strParse[1]);
                    data.user_buy_money = float.Parse(strParse[2]);
                    data.user_nick_name = strParse[3];
                    data.user_avatar_id = strParse[4];
                    
                    OnPlayerJoinedRoom(data);
                }
    
                break;
            case "l":
                Debug.Log("MINE_LEAVE strParse:" + strParse);
                // Field 1 is skipped here; seat is field 2 and the returned balance field 3.
                var seat = int.Parse(strParse[2]);
                var userBalance = float.Parse(strParse[3]);
                if (OnMineLeave != null)
                {
                    OnMineLeave(seat, userBalance);
                }
                break;
            case "L":
                Debug.Log("OTHER_LEAVE strParse:" + strParse);
                var otherSeat = int.Parse(strParse[2]);
                if (OnOtherLeave != null)
                {
                    OnOtherLeave(otherSeat);
                }
                break;
            case "SHOLDEMSTART":
                if (OnSholdemStart != null)
                {
                    OnSholdemStart();
                }
                break;
            case "SHCARD":
                if (OnSHCard != null)
                {
                    var data = new SHCardData(strParse);
                    OnSHCard(data);
                }
                break;
            case "SHSTAR":
                if (OnSHStar != null)
                {
                    var data = new SHStarData(strParse);
                    OnSHStar(data);
                }
                break;
            case "SHCALL":
                if (OnSHCall != null)
                {
                    var data = new SHCallData(strParse);
                    OnSHCall(data);
    
                }
                break;
            case "SHDOWT":
                if (OnSHDowt != null)
                {
                    var data = new SHDowtData(strParse);
                    OnSHDowt(data);
    
                }
                break;
            case "SHALLC":
                if (OnSHAllc != null)
                {
                    var data = new SHAllcData(strParse);
                    OnSHAllc(data);
    
                }
                break;
            case "SHOVER":
                if (OnShover != null)
                {
                    var data = new ShoverData(strParse);
                    OnShover(data);
    
                }
                break;
            case "SCHAT":
                if (OnChat != null)
                {
                    // Field 1 is the user name and field 2 the chat text.
                    OnChat(strParse[1], strParse[2]);
                }
                break;
            case "SHYOUP":
                if (OnSHYOUP != null)
                {
                    var data = new SHYOUPData(strParse);
                    OnSHYOUP(data);
                }
                break;
            case "SSITDOWN":
                if (OnSSitDown != null)
                {
                    var data = new SSitDownData(strParse);
                    OnSSitDown(data);
                }
    
                break;
            case "SEMOTION":
                if (OnEmotion != null)
                {
                    var seatEmo = int.Parse(strParse[1]);
                    // The message carries seat before the emotion code, but the handler takes type
                    // first.
                    var type = (Emotion)int.Parse(strParse[2]);
                    OnEmotion(type, seatEmo);
                }
                break;
            case "SBALANCEPLUS":
                if (OnBalanceAdded != null)
                {
                    // Field 1 is an error code and field 2 its text, both passed on unchanged with
                    // the new balance.
                    var error = int.Parse(strParse[1]);
                    var infoError = strParse[2];
                    var balance = float.Parse(strParse[3]);
                    OnBalanceAdded(error, infoError, balance);
                }
                break;
            case "SSPINWIN":
                if (OnLuckSpin != null)
                {
                    // Fields 1 to 3 map to the handler's index, money and userbalance.
                    var index = int.Parse(strParse[1]);
                    var money = float.Parse(strParse[2]);
                    var balance = float.Parse(strParse[3]);
                    OnLuckSpin(index, money, balance);
                }
                break;
            case "CARDCODE":
                if (OnCardCode != null)
                {
                    var cardCode = int.Parse(strParse[1]);
                    OnCardCode(cardCode);
                }
                break;
            default:
    
                break;
            }
        }
    }

    private void OnMessageCome(string[] returnMessage)
    {
        // Null and empty arrays are dropped here, so every queued entry has at least a command.
        if (returnMessage != null && returnMessage.Length > 0)
        {
            lock (_queue) _queue.Enqueue(returnMessage);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (cmd != null)
        {
            // LOGOUT is sent before Close so it goes out on the still-open connection.
            Send("LOGOUT");
            cmd.Close();
        }
    }
}
