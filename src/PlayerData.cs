/// <summary>
/// Plain data holder for one player: seat number, two float amounts, nickname, avatar id and three
/// string fields.
/// </summary>
public class PlayerData
{
    public int num_seat;
    public float balance;
    public float user_buy_money;
    public string user_nick_name;
    public string user_avatar_id;
    public string get_station_card; 
    public string get_this_put_money;
    public string get_is_fold; 


}
