[System.Serializable]
public class AdsFlatform
{
    public AdsPack android;
}

[System.Serializable]
public class AdsPack
{
    public string bannerId;
    public string interstitialId;
    public string videoRewardId;
}

public enum AdType
{
    Banner,
    IABBanner,
    Leaderboard,
    MediumRectangle,
    SmartBanner
}
