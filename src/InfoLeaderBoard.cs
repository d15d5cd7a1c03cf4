/*
 * Holds one leaderboard row: rank, nickname, gold, avatar number, online flag and gender. Every
 * value except the nickname string is nullable, so a missing value can be told apart from zero or
 * false. A row is filled through the full constructor, or created empty and set later through the
 * plain get/set properties.
 */
using UnityEngine;

public class InfoLeaderBoard
{
    private int? rank;
    private string nickName;
    private long? gold;
    private int? avartaID;
    private bool? isOnline;
    private bool? gender;
    /// <summary>
    /// Copies each argument into its field unchanged; null arguments stay null.
    /// </summary>
    public InfoLeaderBoard(int? rank, string nickName, long? gold, int? avartaID, bool? isOnline, bool? gender)
    {
        this.rank = rank;
        this.nickName = nickName;
        this.gold = gold;
        this.avartaID = avartaID;
        this.isOnline = isOnline;
        this.gender = gender;
    }


    /// <summary>
    /// Leaves every field null, ready to be filled through the setters.
    /// </summary>
    public InfoLeaderBoard()
    { }
    #region Getter&Setter

    public int? Rank
    {
        get
        {
            return rank;
        }

        set
        {
            rank = value;
        }
    }

    public string NickName
    {
        get
        {
            return nickName;
        }

        set
        {
            nickName = value;
        }
    }

    public long? Gold
    {
        get
        {
            return gold;
        }

        set
        {
            gold = value;
        }
    }

    public int? AvartaID
    {
        get
        {
            return avartaID;
        }

        set
        {
            avartaID = value;
        }
    }

    public bool? IsOnline
    {
        get
        {
            return isOnline;
        }

        set
        {
            isOnline = value;
        }
    }

    public bool? Gender
    {
        get
        {
            return gender;
        }

        set
        {
            gender = value;
        }
    }
    #endregion
}
