/*
 * Turns the split fields of a join reply into table settings, the local player's own entry and the
 * other seated players. The constructor reads fixed positions in the array, and a result code
 * above zero in field 1 stops it before any field is set. Fields from index 14 on are read only
 * when the array is longer than 14, and reading them also sets playing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class JoinTableData
{
    public string table_name;
    public string table_id;
    public string user_station;
	public int small_blind;
    public int big_blind;
    public float min_buy;
    public float max_buy;
    public PlayerData mine;
    public int dealer_station;
    public float table_all_money;
    public string[] tableCards;
    public int small_blind_station;
    public int big_blind_station;
    public float count_down;
    public bool playing = false;

    protected List<PlayerData> _players = new List<PlayerData>();

    public JoinTableData(string[] arr)
    {
        // A positive code leaves every field at its default, so mine stays null and opponents is
        // empty; zero or negative codes continue.
        if (int.Parse(arr[1]) > 0)
        {
            return;
            
        }

        user_station = arr[3];
        table_id = arr[8];
        small_blind = int.Parse(arr[9]);
        big_blind = int.Parse(arr[10]);
        min_buy = float.Parse(arr[11]);
        max_buy = float.Parse(arr[12]);

        mine = new PlayerData();
        mine.num_seat = int.Parse(arr[3]);
        mine.balance = float.Parse(arr[4]); 
        mine.user_buy_money = float.Parse(arr[5]);
        mine.user_nick_name = arr[6];

        // Each '-'-separated entry is "seat,buy money,nickname,avatar,card,put money,fold". Split
        // returns at least one element, so the loop always runs, and an empty field 13 yields one
        // empty entry that int.Parse rejects.
        string[] playersExist = arr[13].Split('-');
        if (playersExist.Length > 0)
        {
            for (int i = 0; i < playersExist.Length; i++)
            {
                string[] player = playersExist[i].Split(',');
                // The local player's own seat is skipped, so opponents holds only the others.
                if (mine.num_seat != int.Parse(player[0]))
                {
                    var data = new PlayerData();
                    data.num_seat = int.Parse(player[0]);
                    data.user_buy_money = float.Parse(player[1]);
                    data.user_nick_name = player[2];
                    data.user_avatar_id = player[3];
                    data.get_station_card = player[4];
                    data.get_this_put_money = player[5];
                    data.get_is_fold = player[6];
                    _players.Add(data);
                }
                
            }
        }

        // A 14-field array stops here with playing false; with 20 fields, indexes 14 to 19 fill
        // the in-hand state.
        if (arr.Length > 14)
        {
            playing = true;
            dealer_station = int.Parse(arr[14]);
            table_all_money = float.Parse(arr[15]);
            tableCards = arr[16].Split(',');
            small_blind_station = int.Parse(arr[17]);
            big_blind_station = int.Parse(arr[18]);
            count_down = float.Parse(arr[19]);
        }
    }

    public PlayerData[] opponents
    {
        get
        {
            return _players.ToArray();
        }
    }
}
