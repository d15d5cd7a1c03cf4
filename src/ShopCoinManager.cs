/*
 * Coin shop. Every enable rebuilds the list from IAPManager's coin packs, each shown through a
 * CoinPack whose button buys that pack. A successful purchase is reported to the server as a
 * BALANCEPLUS command. The server's OnBalanceAdded reply updates the cached gold and posts
 * UpdatePlayerInfo so the displays refresh. CoinPack only fills its texts and forwards listeners
 * to its buy button, removing them when destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Observer;
using TMPro;
using LitJson;
using Facebook.Unity;
using IAPAssets;

public class CoinPack : MonoBehaviour
{
    [SerializeField]
    protected Text txtPrice;
    [SerializeField]
    protected TextMeshProUGUI txtSalePercent;
    [SerializeField]
    protected TextMeshProUGUI txtSale;
    [SerializeField]
    protected TextMeshProUGUI txtValue;

    [SerializeField]
    protected Button _buyButton;

    public void AddListener(UnityEngine.Events.UnityAction listener)
    {
        _buyButton.onClick.AddListener(listener);
    }

    public void SetValue(string value, string sale, string salePercent, string price)
    {
        txtValue.text = value;
        txtSale.text = sale;
        txtSalePercent.text = salePercent;
        txtPrice.text = price;
    }

    private void OnDestroy()
    {
        _buyButton.onClick.RemoveAllListeners();
    }
}

public class ShopCoinManager : MonoBehaviour
{
    [SerializeField]
    protected GameObject itemPref;

    [SerializeField]
    protected Transform content;

    protected List<IAPPack> ListPack = new List<IAPPack>();

    private void Start()
    {
        Singleton<IAPManager>.Instance.OnPurchaseSuccessed += OnPurchaseSuccess;
        Singleton<IAPManager>.Instance.OnPurchaseFailed += OnPurchaseFailed;
        Singleton<NetworkController>.Instance.OnBalanceAdded += OnUserBanlanceAdded;
    }

    /// <summary>
    /// Only error 0 is acted on. The balance is cast to long, dropping any fraction: 1500.75
    /// becomes 1500, while the posted event still carries the float.
    /// </summary>
    private void OnUserBanlanceAdded(int error, string errorInfo, float balance)
    {
        if (error == 0)
        {
            PlayerInfomation info = Singleton<ApiManager>.Instance.Player;
            if (info != null)
            {
                info.gold = (long)balance;
            }
            this.PostEvent(EventID.UpdatePlayerInfo, balance);

        }
        else
        {

        }
    }

    private void OnEnable()
    {
        ResetUI();
        ListPack = new List<IAPPack>();
        ListPack = Singleton<IAPManager>.Instance.ListPack(ShopType.Coin);
        for (int i = 0; i < ListPack.Count; i++)
        {
            GameObject item = Instantiate(itemPref, content);
            item.SetActive(true);
            // pack is declared inside the loop, so each button's lambda captures its own pack
            // rather than the last one.
            IAPPack pack = ListPack[i];
            string coin = CurrencyHelper.Format(pack.receiveCoin, ',', "$");
            string percent = pack.salePercent + " %";
            CoinPack coinPack = item.GetComponent<CoinPack>();
            // The sale text is left empty; only the amount, percent and local price are shown.
            coinPack.SetValue(coin, string.Empty, percent, pack.LocalPrice);
            coinPack.AddListener(() =>
            {
                Singleton<IAPManager>.Instance.BuyProductID(pack.idProduct);
            });
        }
    }

    private void OnPurchaseSuccess(string id, int coin)
    {
        Singleton<Notification>.Instance.Show("Your purchase has sucessfull. You have got " + coin + "$", 2);
        string nickName = Singleton<ApiManager>.Instance.Player.userName;
        string guid = Singleton<ApiManager>.Instance.Player.userGuid;
        // A 500-coin purchase sends e.g. "BALANCEPLUS|name|guid|500". The cached gold changes only
        // when the server answers through OnBalanceAdded.
        string text = "BALANCEPLUS" + "|" + nickName + "|" + guid + "|" + coin;
        Singleton<NetworkController>.Instance.Send(text);
    }

    private void OnPurchaseFailed(string id, string error)
    {
        Singleton<Notification>.Instance.Show("Your purchase has failed. Please try again!", 2);
    }

    private void ResetUI()
    {
        if (content.childCount > 0)
        {
            foreach (Transform child in content)
            {
                // Destroy is deferred, so the old items disappear at frame end, after OnEnable has
                // added the new ones.
                Destroy(child.gameObject);
            }
        }

        // Resets the rebuilt list to scroll from the top.
        transform.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    private void BuyRemoveAds()
    {
        Singleton<IAPManager>.Instance.BuyProductID("REMOVE_ADS");
    }

    private void OnDestroy()
    {
        if (Singleton<NetworkController>.Instance)
        {
            Singleton<NetworkController>.Instance.OnBalanceAdded -= OnUserBanlanceAdded;
        }

        if (Singleton<IAPManager>.Instance)
        {
            Singleton<IAPManager>.Instance.OnPurchaseSuccessed -= OnPurchaseSuccess;
            Singleton<IAPManager>.Instance.OnPurchaseFailed -= OnPurchaseFailed;
        }
    }

}
