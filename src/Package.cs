/// <summary>
/// Holds a header code and the text to send; BaoTou starts at -1 until it is set.
/// </summary>
public class Package
{
    private int _baoTou = -1;
    private string _sendStr;

    public Package()
    {
    }
    public int BaoTou
    {
        get { return _baoTou; }
        set { _baoTou = value; }
    }

    public string SendStr
    {
        get { return _sendStr; }
        set { _sendStr = value; }
    }
}
