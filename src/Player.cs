/*
 * Holds one player's account, table and per-hand state as private fields behind plain get/set
 * properties, and sends text for that player through a delegate. NewPlayer clears the account and
 * table state, NewGame clears only the per-hand flags, and Disconnect sends a message and sets the
 * break flags. Nothing is sent unless onSendPlayerMessage is assigned, since SendString only
 * forwards to it with the stored IP.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Net.Sockets;

public class Player {
    private double _balance;
	private string _balanceType;
	private Boolean _break;

	private int _breakTime;
	private int _buyInErrorNumber;
	private string _code;
	private int _isBuyOut;
	private int _isCardOver;
	private Boolean _isGameOver;
	private int _isRobot;
	private string _lastLobbyStr;
	private System.DateTime _loginTime;
	private int _playerIndex;
	private double _rate;
	private Boolean _reserved;
	private int _special;
	private int _tableIndex;
	private string _userAvaterId;
	private double _userBuyMoney;
	private string _userGuid;
	private string _userIp;
	private string _userName;
	private string _userNickName;
	private int _userStation;
	private double _userStatus;
	private double _userTempBuyMoney;

    public delegate void OnLogHandler(string str);

    public delegate void OnSendPlayerMessage(string clientIp, string sendstr);

    
    

    /// <summary>
    /// Both delegates are assigned by callers; onLogHandler is not invoked anywhere in this class.
    /// </summary>
    public OnLogHandler onLogHandler;
    public OnSendPlayerMessage onSendPlayerMessage;

    /// <summary>
    /// Leaves every field at its type default, unlike the other constructor: _tableIndex is 0
    /// rather than -1 and _loginTime is DateTime.MinValue rather than the current time.
    /// </summary>
    public Player()
    {
        
    }

    public Player(int playerIndex)
    {
        // The index is set first; NewPlayer does not touch _playerIndex, so it survives the reset.
        this._playerIndex = playerIndex;
        NewPlayer();
    }

    public double Balance
    {
        get { return _balance; }
        set { _balance = value; }
    }

    public string BalanceType
    {
        get { return _balanceType; }
        set { _balanceType = value; }
    }

    public bool Break
    {
        get { return _break; }
        set { _break = value; }
    }

    public int BreakTime
    {
        get { return _breakTime; }
        set { _breakTime = value; }
    }

    public int BuyInErrorNumber
    {
        get { return _buyInErrorNumber; }
        set { _buyInErrorNumber = value; }
    }

    public string Code
    {
        get { return _code; }
        set { _code = value; }
    }

    public int IsBuyOut
    {
        get { return _isBuyOut; }
        set { _isBuyOut = value; }
    }

    public int IsCardOver
    {
        get { return _isCardOver; }
        set { _isCardOver = value; }
    }

    public bool IsGameOver
    {
        get { return _isGameOver; }
        set { _isGameOver = value; }
    }

    public int IsRobot
    {
        get { return _isRobot; }
        set { _isRobot = value; }
    }

    public string LastLobbyStr
    {
        get { return _lastLobbyStr; }
        set { _lastLobbyStr = value; }
    }

    public System.DateTime LoginTime
    {
        get { return _loginTime; }
        set { _loginTime = value; }
    }

    public int PlayerIndex
    {
        get { return _playerIndex; }
        set { _playerIndex = value; }
    }

    public double Rate
    {
        get { return _rate; }
        set { _rate = value; }
    }

    public bool Reserved
    {
        get { return _reserved; }
        set { _reserved = value; }
    }

    public int Special
    {
        get { return _special; }
        set { _special = value; }
    }

    public int TableIndex
    {
        get { return _tableIndex; }
        set { _tableIndex = value; }
    }

    /// <summary>
    /// The only auto-property; NewPlayer does not reset it.
    /// </summary>
    public string TableName { get; set; }

    public string UserAvaterId
    {
        get { return _userAvaterId; }
        set { _userAvaterId = value; }
    }

    public double UserBuyMoney
    {
        get { return _userBuyMoney; }
        set { _userBuyMoney = value; }
    }

    public string UserGuid
    {
        get { return _userGuid; }
        set { _userGuid = value; }
    }

    public string UserIp
    {
        get { return _userIp; }
        set { _userIp = value; }
    }

    public string UserName
    {
        get
        {
            return _userName;
        }
        set { _userName = value; }
    }

    public string UserNickName
    {
        get { return _userNickName; }
        set { _userNickName = value; }
    }

    public int UserStation
    {
        get { return _userStation; }
        set { _userStation = value; }
    }

    public double UserStatus
    {
        get { return _userStatus; }
        set { _userStatus = value; }
    }

    public double UserTempBuyMoney
    {
        get { return _userTempBuyMoney; }
        set { _userTempBuyMoney = value; }
    }

    public void Disconnect(string reason)
    {
        // The "D" prefix and reason go through SendString, so with no handler assigned nothing is
        // sent, but the flags below still change.
        SendString("D" + reason);
        this._breakTime = 3;
        this._break = true;
    }

    public void NewGame()
    {
        this._isGameOver = false;
        this._isCardOver = 0;
        // Each new hand sets status to 3 and clears the game-over, card-over, special and buy-out
        // markers; balances and seat are kept.
        this._userStatus = 3;
        this._special = 0;
        this._isBuyOut = 0;
    }

    public void NewPlayer()
    {
        // Sets -1 rather than 0 for the table index. _code, _rate, _playerIndex, _userNickName,
        // _userAvaterId and TableName are not reset and keep their previous values.
        _tableIndex = -1;

        _userIp = null;
        _userGuid = null;
        _userName = null;
        _balance = 0;
        _userBuyMoney = 0;
        _balanceType = null;
        _userStatus = 0;
        _userStation = 0;
        // LoginTime becomes the local time of this reset.
        _loginTime = DateTime.Now;
        _isRobot = 0;
        _special = 0;
        _isGameOver = false;
        _lastLobbyStr = null;
        _break = false;
        _breakTime = 0;
        _userTempBuyMoney = 0;
        _isCardOver = 0;
        _reserved = false;
        _buyInErrorNumber = 0;
        _isBuyOut = 0;
    }

    public void SendString(string sendStr)
    {
        if(onSendPlayerMessage != null)
        {
            // The IP is null after NewPlayer until UserIp is set, so handlers may receive a null
            // clientIp.
            onSendPlayerMessage(_userIp, sendStr);
        }
    }
}
