namespace Observer
{
    public enum EventID
    {
        UpdatePlayerInfo,
        ShowPanelRBet,
        ShowPanelChat,
        ShowPanelEmotion,
        LoadingConnect,
        JoinedGame
    }
}
