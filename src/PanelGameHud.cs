/*
 * Top bar showing the player's gold and food from ApiManager, refreshed on start and whenever
 * UpdatePlayerInfo is posted. After JoinedGame is posted with true, the back button sends "l|1" to
 * the server; before that it loads the Map scene.
 */
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PanelGameHud : MonoBehaviour
{
    [SerializeField]
    protected Button _backButton;
    [SerializeField]
    protected Button _settingButton;

    [SerializeField]
    protected TextMeshProUGUI _textBalance;
    [SerializeField]
    protected TextMeshProUGUI _textFood;

    protected bool _isJoinGame;
    // Start is called before the first frame update
    private void Start()
    {
        _backButton.onClick.AddListener(BackButton);
        _settingButton.onClick.AddListener(SettingButton);

        this.RegisterListener(EventID.JoinedGame, JoinedGame);
        this.RegisterListener(EventID.UpdatePlayerInfo, UpdatePlayerInfo);

        UpdatePlayerInfo();
    }

    /// <summary>
    /// The optional parameter lets the same method serve as the event listener and the direct call
    /// in Start. The payload is ignored and values are reread from ApiManager.
    /// </summary>
    private void UpdatePlayerInfo(object obj = null)
    {
        PlayerInfomation info = Singleton<ApiManager>.Instance.Player;
        if (info != null)
        {
            _textBalance.text = CurrencyHelper.Convert(info.gold, 999999, ',', "$");
            _textFood.text = CurrencyHelper.Convert(info.food, 999999, ',', "$");
        }
    }

    private void JoinedGame(object obj)
    {
        // Unboxes the bool posted with JoinedGame, as PanelConnect does after a successful join.
        _isJoinGame = (bool)obj;
    }

    private void SettingButton()
    {

    }

    public void BackButton()
    {
        if (_isJoinGame)
        {
            string lobby = "l" + "|" + 1;
            Singleton<NetworkController>.Instance.Send(lobby);
        }
        else
        {
            SceneManager.LoadScene("Map");
        }
    }

    private void OnDestroy()
    {
        _backButton.onClick.RemoveListener(BackButton);
        _settingButton.onClick.RemoveListener(SettingButton);

    }
}
