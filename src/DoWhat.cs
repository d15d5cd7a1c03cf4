/// <summary>
/// A player's action at the table; the numbers are the action codes that CALL, SHSTAR, SHDOWT and
/// SHCALL carry.
/// </summary>
public enum DoWhat
{
    None,
    Call,
    Bet,
    Check,
    RaiseAllIn,
    Fold
}
