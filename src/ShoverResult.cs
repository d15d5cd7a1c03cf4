/*
 * Parses an SHOVER message into one result per player and orders them by winnings, largest first.
 * Field 1 holds records joined by '-', each "station,win,buy,code" followed by any number of card
 * fields.
 */
using System.Linq;
using System.Collections.Generic;

public class ShoverResult
{
    public int user_station;
    public float user_win_money;
    public float user_buy_money;
    public int card_code;
    public string[] cards;
}

public class ShoverData
{
    protected List<ShoverResult> _result = new List<ShoverResult>();

    public ShoverData(string[] str)
    {
        string[] splits = str[1].Split('-');
        for (int i = 0; i < splits.Length; i++)
        {
            string[] splitDetail = splits[i].Split(',');
            var data = new ShoverResult();
            data.user_station = int.Parse(splitDetail[0]);
            data.user_win_money = float.Parse(splitDetail[1]);
            data.user_buy_money = float.Parse(splitDetail[2]);
            data.card_code = int.Parse(splitDetail[3]);

            // Everything past index 3 is a card: "2,50,150,7,x,y" gives two cards, and a
            // four-field record gives an empty array.
            var length = splitDetail.Length - 4;
            data.cards = new string[length];
            for (int j = 0; j < length; j ++)
            {
                data.cards[j] = splitDetail[4 + j];
            }
            
            _result.Add(data);
        }

        Sort();
    }

    public ShoverResult[] Result
    {
        get
        {
            return _result.ToArray();
        }
    }

    /// <summary>
    /// Swaps whenever a later entry won more, leaving a descending order: wins 10, 30, 20 become
    /// 30, 10, 20 after i=0 and 30, 20, 10 after i=1.
    /// </summary>
    protected void Sort()
    {
        int length = _result.Count;
        for (int i = 0; i < length - 1; i++)
        {
            for (int j = i + 1; j < length; j++)
            {
                if(_result[i].user_win_money < _result[j].user_win_money)
                {
                    ShoverResult tmp = _result[i];
                    _result[i] = _result[j];
                    _result[j] = tmp;
                }
            }
        }
    }
}
