public enum TypeLogin
{
    Normal,
    Facebook,
    GameCenter,
    Google,
    Guest
}
