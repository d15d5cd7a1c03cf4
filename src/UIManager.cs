/*
 * Runs the main lobby screen. On Start it begins repeating wave and bird sounds every five
 * seconds, subscribes to the player-info update event, wires the shop button, and fills the coin,
 * food, name and avatar fields from the API manager's current player. Later update events refresh
 * only the coin text. The public methods each open one panel, and Spin also shows an ad. LogOut
 * closes any open connection, turns off auto login, signs out socially and loads the Login scene.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;
using Observer;

public class UIManager : MonoBehaviour
{
    [SerializeField] protected GameObject LeaderBoardPanel;
    [SerializeField] protected GameObject InfomationPanel;
    [SerializeField] protected GameObject MissionPanel;
    [SerializeField] protected GameObject SpinPanel;
    [SerializeField] protected GameObject SettingPanel;
    [SerializeField] protected GameObject FreeChipPanel;
    [SerializeField] protected TextMeshProUGUI _textCoin;
    [SerializeField] protected TextMeshProUGUI _textFood;
    [SerializeField] protected TextMeshProUGUI _textUserName;
    [SerializeField] protected UnityEngine.UI.Image _avatar;
    [SerializeField] protected UnityEngine.UI.Button _shopButton;

    [SerializeField] protected GameObject _panelShop;

    void RepeatWaveSound()
    {
        Singleton<SoundManager>.Instance.Music.PlayOneShot("Wave");
    }
    void RepeatBirdSound()
    {
        // Random.Range with int bounds excludes the upper bound, so this is 0 or 1, and the two
        // bird clips are picked about equally often.
        bool _birdType = Random.Range(0, 2) > 0;
        if (_birdType)
        {
            Singleton<SoundManager>.Instance.Music.Play("Bird1");
        }
        else
        {
            Singleton<SoundManager>.Instance.Music.Play("Bird2");
        }

    }

    void Start()
    {
        // Both sounds are scheduled by method name string, so renaming either method silently
        // stops its sound. The first call comes immediately and then one every five seconds.
        InvokeRepeating("RepeatWaveSound", 0f, 5f);
        InvokeRepeating("RepeatBirdSound", 0f, 5f);

        // The event parameter is ignored, and the coin text is reread from ApiManager instead.
        this.RegisterListener(EventID.UpdatePlayerInfo, (param) => OnUpdateCoin(param));

        _shopButton.onClick.AddListener(OnShopButton);

        PlayerInfomation _playerInfomation = Singleton<ApiManager>.Instance.Player;
        
        // If no player is loaded yet, the labels keep their scene defaults until an update event
        // arrives.
        if(_playerInfomation != null)
        {
            _textCoin.text = CurrencyHelper.Convert((float)_playerInfomation.gold, 1e+09f, ',', "$");
            _textFood.text = CurrencyHelper.Convert((float)_playerInfomation.food, 1e+09f, ',', "$");
            _textUserName.text = _playerInfomation.nickName;
            // Without an avatar sprite the placeholder image is left unchanged.
            if(_playerInfomation.Avatar != null)
            {
                _avatar.sprite = _playerInfomation.Avatar;
                // This resizes the image rect to the new sprite's pixel size.
                _avatar.SetNativeSize();
            }
            
        }
    }

    void OnUpdateCoin(object obj)
    {
        PlayerInfomation _playerInfomation = Singleton<ApiManager>.Instance.Player;
        if (_playerInfomation != null)
        {
            _textCoin.text = CurrencyHelper.Convert((float)_playerInfomation.gold, 1e+09f, ',', "$");
        }
    }

    private void OnShopButton()
    {
        _panelShop.SetActive(true);
    }

    public void LeaderBoard()
    {
        LeaderBoardPanel.SetActive(true);
    }

    public void Infomation()
    {
        InfomationPanel.SetActive(true);
    }

    public void Mission()
    {
        MissionPanel.SetActive(true);
    }

    public void Spin()
    {
        SpinPanel.SetActive(true);
        Singleton<Admob>.Instance.ShowAds();
    }

    public void Setting()
    {
        SettingPanel.SetActive(true);
    }

    public void FreeChip()
    {
        FreeChipPanel.SetActive(true);
    }

    public void LogOut()
    {
        // The logout message is sent only when a connection object exists, and it is sent before
        // Close so it goes out on the still-open connection.
        if(Singleton<NetworkController>.Instance.cmd != null)
        {
            string logout = "LOGOUT";
            Singleton<NetworkController>.Instance.Send(logout);
            Singleton<NetworkController>.Instance.cmd.Close();
        }
        
        Singleton<ApiManager>.Instance.UseAutoLogin = false;
        Singleton<SocialManager>.Instance.LogOut();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Login");

        // This still runs after the LoadScene call because the scene switch completes later, not
        // at the call.
        _shopButton.onClick.RemoveListener(OnShopButton);
    }
}
