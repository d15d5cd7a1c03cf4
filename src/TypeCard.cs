public enum TypeCard
{
    SPADES,
    HEARTS,
    DIAMONDS,
    CLUBS
}
