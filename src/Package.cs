/// <summary>
/// Holds a sequence number and the text to send; Sequence starts at -1 until it is set.
/// </summary>
public class Package
{
    private int _sequence = -1;
    private string _sendStr;

    public Package()
    {
    }
    public int Sequence
    {
        get { return _sequence; }
        set { _sequence = value; }
    }

    public string SendStr
    {
        get { return _sendStr; }
        set { _sendStr = value; }
    }
}
