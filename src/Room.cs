/*
 * RoomDetail holds one room's data as set in the inspector, and Room writes that data into its
 * text fields, shortening buy-in amounts with B, M or K.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class RoomDetail
{
    public string title;
    public string levelName;
    public int players;
    public int minBuyIn;
    public int maxBuyIn;
    public int energy;
}

public class Room : MonoBehaviour
{
    [SerializeField]
    protected TextMeshProUGUI txtTitle;

    [SerializeField]
    protected TextMeshProUGUI txtPlayers;

    [SerializeField]
    protected TextMeshProUGUI txtPrize;

    [SerializeField]
    protected TextMeshProUGUI txtEnergy;

    [SerializeField]
    protected TextMeshProUGUI txtLevelName;

    public void SetRoom(RoomDetail detail)
    {
        txtTitle.text = detail.title;

        // With zero players the hands text is left blank.
        if (detail.players == 0)
        {
            txtPlayers.text = string.Empty;
        }
        else
        {
            txtPlayers.text = detail.players + " Hands";
        }

        // A zero maximum shows only the minimum buy-in; otherwise a range is shown.
        if (detail.maxBuyIn == 0)
        {
            txtPrize.text = "$ " + PrizeString(detail.minBuyIn);
        }
        else
        {
            txtPrize.text = "$ " + PrizeString(detail.minBuyIn) + " - " + PrizeString(detail.maxBuyIn);
        }

        txtEnergy.text = detail.energy.ToString();

        txtLevelName.text = detail.levelName;
    }

    /// <summary>
    /// Integer division drops the remainder, so 1500000 gives "1M", 2500 gives "2K" and 999 stays
    /// "999". The largest unit is checked first.
    /// </summary>
    string PrizeString(int prize)
    {
        if (prize / 1000000000 > 0)
        {
            return prize / 1000000000 + "B";
        }
        else if (prize / 1000000 > 0)
        {
            return prize / 1000000 + "M";
        }
        else if (prize / 1000 > 0)
        {
            return prize / 1000 + "K";
        }

        return prize.ToString();
    }

}
