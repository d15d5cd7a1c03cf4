/*
 * Grants free chips for watching a rewarded video. A successful ad result sends a balance request
 * to the server, and the server's reply updates the cached player gold and broadcasts
 * UpdatePlayerInfo. Both callbacks are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Observer;

public class FreeChipManager : MonoBehaviour
{
    [SerializeField]
    protected GameObject ShareFBPanel;

    void Start()
    {
        Singleton<Admob>.Instance.viewRewardResult += RewardedAdsResult;
        Singleton<NetworkController>.Instance.OnBalanceAdded += OnUserBanlanceAdded;
    }

    public void Share()
    {
        ShareFBPanel.SetActive(false);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Khi bấm nút xem quảng cáo
    /// </summary>
    public void WatchVideo()
    {
        Singleton<Admob>.Instance.ShowRewardBasedVideo();
    }

    void RewardedAdsResult(bool result)
    {
        if (result == true)
        {
            string username = Singleton<ApiManager>.Instance.Player.userName;
            string guid = Singleton<ApiManager>.Instance.Player.userGuid;

            // The request is pipe-separated, as "BALANCEPLUS|<userName>|<userGuid>|2500", and the
            // amount is fixed here.
            string strSend = "BALANCEPLUS|" + username + "|" + guid + "|" + 2500;
            Singleton<NetworkController>.Instance.Send(strSend);
        }
    }

    private void OnUserBanlanceAdded(int error, string errorInfo, float balance)
    {
        // A non-zero error is ignored. The balance replaces gold instead of adding to it, and the
        // cast truncates, so 2500.9 becomes 2500.
        if (error == 0)
        {
            PlayerInfomation player = Singleton<ApiManager>.Instance.Player;
            if (player != null)
            {
                player.gold = (long)balance;
            }
            this.PostEvent(EventID.UpdatePlayerInfo, balance);
        }
    }

    private void OnDestroy()
    {
        // The singleton checks use Unity's object truth test, so unsubscribing is skipped when
        // those managers have already been destroyed, as during scene teardown.
        if (Singleton<NetworkController>.Instance)
        {
            Singleton<NetworkController>.Instance.OnBalanceAdded -= OnUserBanlanceAdded;
        }

        if (Singleton<Admob>.Instance)
        {
            Singleton<Admob>.Instance.viewRewardResult -= RewardedAdsResult;
        }
    }
}
