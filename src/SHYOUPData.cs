/// <summary>
/// Reads an SHYOUP message: int type at field 1, seat at 2, balance at 3.
/// </summary>
public class SHYOUPData
{
    public int typeUp;
    public int user_seat;
    public float user_balance;

    public SHYOUPData(string[] Rstr)
    {
        typeUp = int.Parse(Rstr[1]);
        user_seat = int.Parse(Rstr[2]);
        user_balance = float.Parse (Rstr [3]);
    }
}
