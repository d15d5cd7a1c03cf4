/// <summary>
/// String constants naming product keys, including the remove-ads pack.
/// </summary>
public class IAPData
{
    public const string PACK_PACK1 = "PACK1";
    public const string PACK_PACK2 = "PACK2";
    public const string PACK_REMOVE_ADS = "REMOVE_ADS";
}
