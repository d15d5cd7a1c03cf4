public enum ShopType
{
    Coin
}
