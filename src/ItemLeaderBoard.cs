/*
 * Fills one leaderboard row with rank, nickname and formatted coin.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemLeaderBoard : MonoBehaviour
{
    [SerializeField] protected TextMeshProUGUI txtRanking;
    [SerializeField] protected TextMeshProUGUI txtPlayer;
    [SerializeField] protected TextMeshProUGUI txtCoin;
    [SerializeField] protected Image imgAvatar;

    public void SetText(string rank, string nickName, long? coin)
    {
        // Each label is optional, so a row prefab can leave any of them unset and SetText just
        // skips it.
        if (txtRanking != null)
        {
            txtRanking.text = rank;
        }

        if (txtPlayer != null)
        {
            txtPlayer.text = nickName;
        }

        if (txtCoin != null)
        {
            txtCoin.text = CurrencyHelper.Format(coin.Value);
        }
    }
}
