/*
 * Shows a leaderboard panel. Each tab button clears the rows, marks itself as selected and asks
 * ApiManager for leaderboard data for the current player's userName. The reply comes back through
 * the leaderBoardResult event. Result parses it into InfoLeaderBoard entries, builds one row per
 * entry and fills in the owner's rank, nickname and coins. Loading and Loaded switch between the
 * spinner and the panels. Subscriptions and listeners exist only between OnEnable and OnDisable.
 */
using System.Collections.Generic;
using DG.Tweening;
using LitJson;
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardManager : MonoBehaviour
{
    [SerializeField]
    protected GameObject itemLeaderBoardPref;
    [SerializeField]
    protected GameObject top1Pref;
    [SerializeField]
    protected GameObject top2Pref;
    [SerializeField]
    protected GameObject top3Pref;
    [SerializeField]
    protected GameObject linePref;

    [SerializeField]
    protected Transform contentLeaderBoard;
    [SerializeField]
    protected Button btnCoin;
    [SerializeField]
    protected Button btnLevel;
    [SerializeField]
    protected Button btnClan;

    [SerializeField]
    protected GameObject loading;
    [SerializeField]
    protected GameObject PlayerPanel;
    [SerializeField]
    protected GameObject LeaderBoardPanel;

    [SerializeField]
    protected TextMeshProUGUI txtNickName;
    [SerializeField]
    protected TextMeshProUGUI txtRank;
    [SerializeField]
    protected TextMeshProUGUI txtCoin;

    /// <summary>
    /// Rebuilt from scratch on each successful reply; rows from an earlier reply are never merged
    /// in.
    /// </summary>
    protected List<InfoLeaderBoard> ListLeaderBoard = new List<InfoLeaderBoard>();

    private void OnEnable()
    {
        // Added on every enable and removed on disable, so Result only runs while the panel is
        // active.
        Singleton<ApiManager>.Instance.leaderBoardResult += Result;

        btnCoin.onClick.AddListener(() =>
        {
            Click(0);
        });
        btnLevel.onClick.AddListener(() =>
        {
            Click(1);
        });
        btnClan.onClick.AddListener(() =>
        {
            Click(2);
        });
        // Opening the panel always starts on the coin tab and sends a fresh request.
        Click(0);
    }
    private void OnDisable()
    {
        if (Singleton<ApiManager>.Instance != null)
        {
            Singleton<ApiManager>.Instance.leaderBoardResult -= Result;
        }
        // Cleared here because OnEnable adds new listeners each time; without this, reopening the
        // panel would stack handlers and send several requests per click.
        btnCoin.onClick.RemoveAllListeners();
        btnLevel.onClick.RemoveAllListeners();
        btnClan.onClick.RemoveAllListeners();
    }
    /// <summary>
    /// Index 0, 1 and 2 map to the coin, level and clan buttons. The chosen button becomes
    /// non-interactable and is lifted to anchored y 10, while the others return to 0. Any other
    /// index only clears the rows and requests data.
    /// </summary>
    private void Click(int index)
    {
        // Rows are removed before requesting, so the reply is not appended under the previous
        // tab's rows.
        ClearData();

        switch (index)
        {
            case 0:
                btnCoin.interactable = false;
                btnLevel.interactable = true;
                btnClan.interactable = true;
                btnCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnCoin.GetComponent<RectTransform>().anchoredPosition.x, 10);
                btnLevel.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnLevel.GetComponent<RectTransform>().anchoredPosition.x, 0);
                btnClan.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnClan.GetComponent<RectTransform>().anchoredPosition.x, 0);
                break;
            case 1:
                btnCoin.interactable = true;
                btnLevel.interactable = false;
                btnClan.interactable = true;
                btnCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnCoin.GetComponent<RectTransform>().anchoredPosition.x, 0);
                btnLevel.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnLevel.GetComponent<RectTransform>().anchoredPosition.x, 10);
                btnClan.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnClan.GetComponent<RectTransform>().anchoredPosition.x, 0);
                break;
            case 2:
                btnCoin.interactable = true;
                btnLevel.interactable = true;
                btnClan.interactable = false;
                btnCoin.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnCoin.GetComponent<RectTransform>().anchoredPosition.x, 0);
                btnLevel.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnLevel.GetComponent<RectTransform>().anchoredPosition.x, 0);
                btnClan.GetComponent<RectTransform>().anchoredPosition = new Vector2(btnClan.GetComponent<RectTransform>().anchoredPosition.x, 10);
                break;
        }

        GetData();
    }
    private void GetData()
    {
        Loading();
        // Runs as a coroutine on this component, so deactivating the GameObject, as Close does,
        // stops it. The data arrives through leaderBoardResult, not as a return value.
        StartCoroutine(Singleton<ApiManager>.Instance.LeaderBoard(Singleton<ApiManager>.Instance.Player.userName));
    }
    /// <summary>
    /// The row style depends only on each entry's Rank, not its list position. Every row except
    /// rank 1 gets a linePref before it. For example, ranks 1, 2, 3 and 4 in order give top1, line,
    /// top2, line, top3, line, item.
    /// </summary>
    private void Display(List<InfoLeaderBoard> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            GameObject item;
            if (list[i].Rank == 1)
            {
                item = Instantiate(top1Pref, contentLeaderBoard, false);
                item.GetComponent<ItemLeaderBoard>().SetText(list[i].Rank.ToString(), list[i].NickName, list[i].Gold);
            }
            else if (list[i].Rank == 2)
            {
                Instantiate(linePref, contentLeaderBoard, false);
                item = Instantiate(top2Pref, contentLeaderBoard, false);
                item.GetComponent<ItemLeaderBoard>().SetText(list[i].Rank.ToString(), list[i].NickName, list[i].Gold);
            }
            else if (list[i].Rank == 3)
            {
                Instantiate(linePref, contentLeaderBoard, false);
                item = Instantiate(top3Pref, contentLeaderBoard, false);
                item.GetComponent<ItemLeaderBoard>().SetText(list[i].Rank.ToString(), list[i].NickName, list[i].Gold);
            }
            else
            {
                Instantiate(linePref, contentLeaderBoard, false);
                item = Instantiate(itemLeaderBoardPref, contentLeaderBoard, false);
                item.GetComponent<ItemLeaderBoard>().SetText(list[i].Rank.ToString(), list[i].NickName, list[i].Gold);
            }
        }
    }
    private void Loading()
    {
        loading.SetActive(true);
        PlayerPanel.SetActive(false);
        LeaderBoardPanel.SetActive(false);
    }
    private void Loaded()
    {
        loading.SetActive(false);
        PlayerPanel.SetActive(true);
        LeaderBoardPanel.SetActive(true);
        // A vertical normalized position of 1 is the top edge, so the list opens scrolled to its
        // first row.
        LeaderBoardPanel.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
    private void ClearData()
    {
        // Destroy is deferred to the end of the frame, so destroying children while iterating the
        // transform does not skip any.
        foreach (Transform child in contentLeaderBoard)
        {
            Destroy(child.gameObject);
        }
    }
    public void Close()
    {
        gameObject.SetActive(false);
    }
    /// <summary>
    /// result holds a JSON array of rows, and ownerResult holds one object for the current player.
    /// When status is false nothing changes, so the spinner from GetData stays visible.
    /// </summary>
    private void Result(bool status, string result, string ownerResult)
    {
        if (status)
        {
            Loaded();
            ListLeaderBoard = new List<InfoLeaderBoard>();
            JsonData jsondata = JsonMapper.ToObject(result);
            for (int i = 0; i < jsondata.Count; i++)
            {
                // Numbers are read through their string form; text that is not numeric makes Parse
                // throw and ends handling of this reply.
                int rank = int.Parse(jsondata[i]["Rank"].ToString());
                string nickName = jsondata[i]["NickName"].ToString();
                long gold = long.Parse(jsondata[i]["Gold"].ToString());

                bool isOnline = (bool)jsondata[i]["IsOnline"];
                bool gender = (bool)jsondata[i]["Gender"];

                InfoLeaderBoard info = new InfoLeaderBoard();
                info.Rank = rank;
                info.NickName = nickName;
                info.Gold = gold;

                // AvartaID is parsed only when its value is not null; otherwise the entry keeps
                // its default.
                if (jsondata[i]["AvartaID"] != null)
                {
                    info.AvartaID = int.Parse(jsondata[i]["AvartaID"].ToString());
                }

                info.IsOnline = isOnline;
                info.Gender = gender;
                ListLeaderBoard.Add(info);
            }
            Display(ListLeaderBoard);

            JsonData ownerData = JsonMapper.ToObject(ownerResult);
            txtRank.text = ownerData["Rank"].ToString();
            txtNickName.text = ownerData["NickName"].ToString();
            txtCoin.text = CurrencyHelper.Format(long.Parse(ownerData["Gold"].ToString()), ',', "$");
        }
    }
}
