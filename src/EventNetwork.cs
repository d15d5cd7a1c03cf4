/*
 * Shared string codes naming network events, so senders and handlers compare against one constant.
 * Several incoming events use an S-prefixed code, e.g. chat is sent as "CHAT" and received as
 * "SCHAT".
 */
using UnityEngine;

public class EventNetwork
{
    /// <summary>
    /// Lowercase and uppercase codes are distinct events, so comparisons must be case-sensitive.
    /// </summary>
    public const string JOIN_TABLE = "j";
    public const string PLAYER_JOIN_TABLE = "J";
    public const string MINE_LEAVE = "l";
    public const string OTHER_LEAVE = "L";
    public const string SHOLDEMSTART = "SHOLDEMSTART";
    public const string SHCARD = "SHCARD";
    public const string SHSTAR = "SHSTAR";
    public const string SHCALL = "SHCALL";
    public const string SHDOWT = "SHDOWT";
    public const string SHALLC = "SHALLC";
    public const string SHOVER = "SHOVER";
    public const string SHYOUP = "SHYOUP";
    public const string RBET = "RBET";
    public const string SSITDOWN = "SSITDOWN";
    public const string CALL = "CALL";
    public const string SENDCHAT = "CHAT";
    public const string RECEIVECHAT = "SCHAT";
    public const string EMOTION = "EMOTION";
    public const string SEMOTION = "SEMOTION";
    public const string BALANCEPLUS = "BALANCEPLUS";
    public const string SBALANCEPLUS = "SBALANCEPLUS";
    public const string LUCKYSPIN = "LUCKYSPIN";
    public const string SSPINWIN = "SSPINWIN";
    public const string PUBLICMESSAGE = "PUBLICMESSAGE";
    public const string CARDCODE = "CARDCODE";
    public const string SRECONNECT = "SRECONNECT";
}
