/// <summary>
/// Reads an SSITDOWN message: seat, buy money, user name and avatar id from fields 1 to 4.
/// </summary>
public class SSitDownData
{
    public int user_seat;
    public float user_buy_money;
    public string username;
    public string userAvatarId;

    public SSitDownData(string[] str)
    {
        user_seat = int.Parse(str[1]);
        user_buy_money = float.Parse(str[2]);
        username = str[3];
        userAvatarId = str[4];
    }
}
