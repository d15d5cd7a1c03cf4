/*
 * Runs the betting controls for the local player's turn. FillInfo receives the allowed actions
 * with their amounts and shows only the matching buttons. Each button or bet preset sends a
 * message of the form CALL|action code|amount through NetworkController, then hides the controls
 * with OnOffButton(false). Bet and Raise open a bet panel whose slider runs from the minimum
 * amount to the player's coins, and the action chosen there sets the code every preset sends.
 * Incoming chat makes the chat button pulse.
 */
using DG.Tweening;
using Observer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIMainGame : MonoBehaviour
{
    //action buttons
    [SerializeField] protected Button _foldButton;
    [SerializeField] protected Button _betButton;
    [SerializeField] protected Button _allInButton;
    [SerializeField] protected Button _callButton;
    [SerializeField] protected Button _checkButton;
    [SerializeField] protected Button _raiseButton;
    [SerializeField] protected Button _customBet;

    [SerializeField] protected TextMeshProUGUI _textCall;
    [SerializeField] protected GameObject _RootButtonAction;

    //other buttons
    [SerializeField] protected Button _chatButton;
    [SerializeField] protected Button _emotionButton;

    //bet panel
    [Header("Panel Bet")]
    [SerializeField] protected GameObject _rootPanelBet;
    [SerializeField] protected TextMeshProUGUI _textTitle;
    [SerializeField] protected Button _bet1_2;
    [SerializeField] protected Button _bet1_4;
    [SerializeField] protected Button _betPot;
    [SerializeField] protected Button _betAll;
    [SerializeField] protected Slider _betSlider;


    /// <summary>
    /// Invoked on every OnOffButton call, whether the controls are being shown or hidden.
    /// </summary>
    public System.Action OnCalledBuyIn;
    protected Tweener _buttonTweener;
    protected float _callMoney;
    protected float _raiseMoney;
    protected float _betMoney;

    /// <summary>
    /// Minimums from the last FillInfo are the floors for the presets and the slider's lower bound;
    /// _tableMoney is the base for the half, quarter and pot presets.
    /// </summary>
    protected float _minBetMoney;
    protected float _minRaiseMoney;
    protected float _tableMoney;

    protected PlayerHandler _player;
    /// <summary>
    /// Set by BetButton or RaiseButton and sent as the action code by every preset and by the
    /// custom bet.
    /// </summary>
    protected DoWhat _action;

    void Start()
    {
        Singleton<NetworkController>.Instance.OnChat += OnChat;
        _foldButton.onClick.AddListener(FoldButton);
        _betButton.onClick.AddListener(BetButton);
        _allInButton.onClick.AddListener(AllInButton);
        _checkButton.onClick.AddListener(CheckButton);
        _callButton.onClick.AddListener(CallButton);
        _raiseButton.onClick.AddListener(RaiseButton);
        _chatButton.onClick.AddListener(ShowChatPanel);
        _emotionButton.onClick.AddListener(ShowEmotionPanel);

        _bet1_2.onClick.AddListener(Bet1_2Button);
        _bet1_4.onClick.AddListener(Bet1_4Button);
        _betPot.onClick.AddListener(BetPotButton);
        _betAll.onClick.AddListener(AllInButton);
        _customBet.onClick.AddListener(CustomButton);
        _betSlider.onValueChanged.AddListener(BetSliderChange);


        _rootPanelBet.SetActive(false);
        _customBet.gameObject.SetActive(false);
        _customBet.gameObject.SetActive(false);
        OnOffButton(false);
    }

    void OnChat(string username, string message)
    {
        // A new pulse starts only when none is running, so a burst of messages does not stack
        // tweens. Six yoyo loops of a half-second fade to alpha 0.5 dim and restore the button
        // three times, ending at full opacity.
        if (_buttonTweener == null || !_buttonTweener.IsPlaying())
        {
            _buttonTweener = _chatButton.image.DOFade(0.5f, 0.5f).SetLoops(6, LoopType.Yoyo);
            _buttonTweener.Play();
        }
    }
    void ShowChatPanel()
    {
        // Killing without completing can leave the image half faded, so an instant tween back to
        // white restores it before the chat panel event is posted.
        _buttonTweener.Kill(false);
        _buttonTweener = _chatButton.image.DOColor(Color.white, 0f);
        _buttonTweener.Play();
        this.PostEvent(EventID.ShowPanelChat);
    }
    void ShowEmotionPanel()
    {
        this.PostEvent(EventID.ShowPanelEmotion);
    }

    /// <summary>
    /// All six action buttons are hidden first, then each allowed action shows its own. When a bet
    /// or raise minimum is at least the player's coins, the all-in button takes its place; for
    /// example, with 80 coins and a RaiseAllIn minimum of 100, only All In appears for that action.
    /// </summary>
    public void FillInfo(DoWhatAction[] actions, PlayerHandler player, float tableMoney)
    {
        _player = player;
        _tableMoney = tableMoney;
        _foldButton.gameObject.SetActive(false);
        _betButton.gameObject.SetActive(false);
        _allInButton.gameObject.SetActive(false);
        _checkButton.gameObject.SetActive(false);
        _callButton.gameObject.SetActive(false);
        _raiseButton.gameObject.SetActive(false);
        foreach (DoWhatAction action in actions)
        {
            switch (action.doWhat)
            {
                case DoWhat.Call:
                    // The label shows the call amount, and CallButton later sends the same value.
                    _textCall.text = "CALL (" + action.money + "$)";
                    _callMoney = action.money;
                    _callButton.gameObject.SetActive(true);
                    break;
                case DoWhat.RaiseAllIn:
                    _minRaiseMoney = action.money;
                    if (_minRaiseMoney >= _player.Coin)
                    {
                        _allInButton.gameObject.SetActive(true);
                        break;
                    }
                    _raiseButton.gameObject.SetActive(true);
                    break;
                case DoWhat.Fold:
                    _foldButton.gameObject.SetActive(true);
                    break;
                case DoWhat.Check:
                    _checkButton.gameObject.SetActive(true);
                    break;
                case DoWhat.Bet:
                    _minBetMoney = action.money;
                    if (_minBetMoney >= _player.Coin)
                    {
                        _allInButton.gameObject.SetActive(true);
                        break;
                    }
                    _betButton.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Hiding also closes the bet panel and the custom bet button, so the next turn starts from the
    /// plain action row.
    /// </summary>
    public void OnOffButton(bool active)
    {
        _RootButtonAction.SetActive(active);
        if (OnCalledBuyIn != null)
        {
            OnCalledBuyIn();
        }
        if (!active)
        {
            _rootPanelBet.SetActive(false);
            _customBet.gameObject.SetActive(false);
        }
    }

    public void FoldButton()
    {
        string noti = "CALL|" + (int)DoWhat.Fold + "|0";
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    /// <summary>
    /// Starts the bet at its minimum, opens the bet panel and hides the Bet button; the slider runs
    /// from that minimum up to the player's coins.
    /// </summary>
    public void BetButton()
    {
        _betMoney = _minBetMoney;
        _textTitle.text = _minBetMoney + "$";
        _customBet.gameObject.SetActive(true);
        _action = DoWhat.Bet;
        _rootPanelBet.SetActive(true);
        _betButton.gameObject.SetActive(false);

        _betSlider.minValue = _minBetMoney;
        _betSlider.maxValue = _player.Coin;
        _betSlider.value = _betSlider.minValue;
    }
    public void AllInButton()
    {
        // All in always sends the player's entire coin count, whatever the slider or presets show.
        string noti = "CALL|" + (int)DoWhat.RaiseAllIn + "|" + _player.Coin;
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void CheckButton()
    {
        string noti = "CALL|" + (int)DoWhat.Check + "|0";
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void CallButton()
    {
        string noti = "CALL|" + (int)DoWhat.Call + "|" + _callMoney;
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    /// <summary>
    /// Works like BetButton but starts from the raise minimum, and the action becomes RaiseAllIn so
    /// the presets send a raise.
    /// </summary>
    public void RaiseButton()
    {
        _betSlider.minValue = _minRaiseMoney;
        _betSlider.maxValue = _player.Coin;
        _betSlider.value = _betSlider.minValue;

        _betMoney = _minRaiseMoney;
        _textTitle.text = _minRaiseMoney + "$";
        _customBet.gameObject.SetActive(true);
        _action = DoWhat.RaiseAllIn;
        _rootPanelBet.SetActive(true);
        _raiseButton.gameObject.SetActive(false);
    }


    /// <summary>
    /// Half the table amount is truncated to a whole number, capped at the player's coins, then
    /// lifted to the current action's minimum, so the minimum wins over the cap. For example, a
    /// table of 250 gives 125; with 500 coins and a bet minimum of 100, 125 is sent, while a raise
    /// minimum of 200 sends 200.
    /// </summary>
    public void Bet1_2Button()
    {
        _betMoney = (int)(_tableMoney / 2);
        if (_betMoney > _player.Coin)
        {
            _betMoney = _player.Coin;
        }
        if (_action == DoWhat.Bet)
        {
            if (_betMoney < _minBetMoney)
            {
                _betMoney = _minBetMoney;
            }
        }
        else if (_betMoney < _minRaiseMoney)
        {
            _betMoney = _minRaiseMoney;
        }
        string noti = "CALL|" + (int)_action + "|" + _betMoney;
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void Bet1_4Button()
    {
        // Same clamping as Bet1_2Button, on a quarter of the table amount: 250 gives 62 after
        // truncation.
        _betMoney = (int)(_tableMoney / 4);
        if (_betMoney > _player.Coin)
        {
            _betMoney = _player.Coin;
        }

        if (_action == DoWhat.Bet)
        {
            if (_betMoney < _minBetMoney)
            {
                _betMoney = _minBetMoney;
            }
        }
        else if (_betMoney < _minRaiseMoney)
        {
            _betMoney = _minRaiseMoney;
        }
        string noti = "CALL|" + (int)_action + "|" + _betMoney;
        Debug.Log("bet: " + noti);
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void BetPotButton()
    {
        // Uses the whole table amount, with the same cap and minimum as the other presets.
        _betMoney = _tableMoney;
        if (_betMoney > _player.Coin)
        {
            _betMoney = _player.Coin;
        }
        if (_action == DoWhat.Bet)
        {
            if (_betMoney < _minBetMoney)
            {
                _betMoney = _minBetMoney;
            }
        }
        else if (_betMoney < _minRaiseMoney)
        {
            _betMoney = _minRaiseMoney;
        }
        string noti = "CALL|" + (int)_action + "|" + _betMoney;
        Debug.Log("bet: " + noti);
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void CustomButton()
    {
        // Sends the current _betMoney, which starts at the minimum and follows the slider, cast to
        // a whole number.
        string noti = "CALL|" + (int)_action + "|" + (int)_betMoney;
        Debug.Log("bet: " + noti);
        Singleton<NetworkController>.Instance.Send(noti);
        OnOffButton(false);
    }
    public void BetSliderChange(float value)
    {
        // Slider values are truncated, so 149.8 becomes 149 in the title and in what CustomButton
        // sends.
        _betMoney = (int)value;
        _textTitle.text = _betMoney + "$";
    }

    private void OnDestroy()
    {
        _foldButton.onClick.RemoveListener(FoldButton);
        _betButton.onClick.RemoveListener(BetButton);
        _allInButton.onClick.RemoveListener(AllInButton);
        _checkButton.onClick.RemoveListener(CheckButton);
        _callButton.onClick.RemoveListener(CallButton);
        _raiseButton.onClick.RemoveListener(RaiseButton);
        _bet1_2.onClick.RemoveListener(Bet1_2Button);
        _bet1_4.onClick.RemoveListener(Bet1_4Button);
        _betPot.onClick.RemoveListener(BetPotButton);
        _betAll.onClick.RemoveListener(AllInButton);
        _customBet.onClick.RemoveListener(CustomButton);
        _betSlider.onValueChanged.RemoveListener(BetSliderChange);
        _chatButton.onClick.RemoveListener(ShowChatPanel);
        _emotionButton.onClick.RemoveListener(ShowEmotionPanel);
        // Instance can be null once no NetworkController exists, so the chat handler is removed
        // only when one is still found.
        if (Singleton<NetworkController>.Instance)
        {
            Singleton<NetworkController>.Instance.OnChat -= OnChat;
        }
    }
}
