public class BuyIn
{
    public float min;
    public float max;
}
