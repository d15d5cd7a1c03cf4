/*
 * Shows the current player's profile stats in text fields.
 */
using System.Linq.Expressions;
using UnityEngine;
using TMPro;

public class InfomationManager : MonoBehaviour
{
    [SerializeField]protected TextMeshProUGUI txtCoin;
    [SerializeField]protected TextMeshProUGUI txtJob;
    [SerializeField]protected TextMeshProUGUI txtTotalPlayed;
    [SerializeField]protected TextMeshProUGUI txtBestHand;
    [SerializeField]protected TextMeshProUGUI txtPlaySince;
    [SerializeField]protected TextMeshProUGUI txtBiggestPotWon;

    private PlayerInfomation player;
    private void Awake()
    {
        // Only the reference is cached, once. OnEnable re-reads its fields every time the panel
        // appears, so later changes to the same player object show up.
        player = Singleton<ApiManager>.Instance.Player;
    }

    private void OnEnable()
    {
        // Coin and biggest pot are shown raw with a dollar prefix, not through CurrencyHelper.
        txtCoin.text = "$ " + player.coin;
        txtJob.text = player.Job;
        txtTotalPlayed.text = player.totalPlayed.ToString();
        txtBestHand.text = player.bestHand;
        txtPlaySince.text = player.playSince;
        txtBiggestPotWon.text = "$ " + player.biggestPotWon;
    }
}
