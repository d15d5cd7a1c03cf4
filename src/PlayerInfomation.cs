/*
 * Holds a player's profile and account fields, which Fill loads from JSON. Only public fields take
 * part in JsonUtility serialization, so the Avatar sprite property is never read from JSON.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayerInfomation
{
    public int errorCode;
    public string statusErrorCode;
    public string userName;
    public string nickName;
    public int avatarID;
    public long gold;
    public bool isOnline;
    public string userGuid;
    public string MobileNumber;
    public string id;
    public string email;
    public string password;
    public bool gender;
    public long coin;
    public int food;
    public string avatar;
    public string fbAvatar;
    public string hat;
    public int level;
    public int totalExp;
    public string rank;
    public string bestHand;
    public string Job;
    public int totalPlayed;
    public string playSince;
    public int biggestPotWon;
    #region Function
    public Sprite Avatar { get; set; }

    public void Fill(string json)
    {
        // FromJsonOverwrite changes only the fields present in the JSON. Fields missing from it
        // keep their old values, so reusing one instance can mix old and new data.
        JsonUtility.FromJsonOverwrite(json, this);
    }
    #endregion
}
