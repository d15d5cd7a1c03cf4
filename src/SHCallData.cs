/// <summary>
/// Reads an SHCALL message: field 1 as a DoWhat cast from an int, then seat, call amount, buy money
/// and table total.
/// </summary>
public class SHCallData
{
    public DoWhat doWhat;
    public float user_buy_money;
    public int seat;
    public float call_money;
    public float all_money_table;

    public SHCallData(string[] Rstr)
    {
        doWhat = (DoWhat) int.Parse(Rstr[1]);
        seat = int.Parse(Rstr[2]);
        call_money = float.Parse(Rstr[3]);
        user_buy_money = float.Parse(Rstr[4]);
        all_money_table = float.Parse(Rstr[5]);
    }
}
