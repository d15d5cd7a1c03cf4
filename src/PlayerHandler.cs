/*
 * Drives one seated player's view at the table: avatar, nickname, seat number, chip stack, turn
 * timer, action label, emotion bubble, hole cards and end-of-hand result. Game code sets data
 * through properties that both store the value and refresh the matching text or sprite. The two
 * hole cards are fed in via AddCard before ShowCard can reveal them. ShowResult and HideResult
 * bracket the end of a hand, with HideResult also rearming ShowCard for the next one.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHandler : MonoBehaviour
{
    [SerializeField] protected SpriteRenderer _avatar;
    [SerializeField] protected SpriteRenderer _fbAvatar;
    [SerializeField] protected SpriteRenderer _rankIcon;
    [SerializeField] protected TextMeshPro _nickName;
    [SerializeField] protected TextMeshPro _coin;
    [SerializeField] protected SpriteRenderer _vipIcon;

    [SerializeField] protected TextMeshPro _indexText;

    [SerializeField] protected SpriteRenderer _timeInterval;

    [SerializeField] protected TextMeshPro _cardCode;
    [SerializeField] protected GameObject _rootResult;

    [SerializeField] protected TextMeshPro _textWin;

    [SerializeField] protected InfoTimeProgress _progressTime;
    [SerializeField] protected TextMeshPro _timeText;

    [SerializeField] protected TextMeshPro _textCall;
    [SerializeField] protected SpriteRenderer _emotion;
    [SerializeField] protected EmotionConfig _emotionData;
    [SerializeField] private Color _betColor;
    [SerializeField] private Color _foldColor;
    [SerializeField] private Color _checkColor;
    [SerializeField] private Color _callColor;
    [SerializeField] private Color _allInColor;
    [SerializeField] private Color _resultColor;

    /// <summary>
    /// Set by ShowCard and cleared only by HideResult, so cards are revealed at most once per hand.
    /// </summary>
    protected bool _showingCard;
    protected int _index;
    protected float _userBuyInMoney;
    protected PlayerData _data;
    protected ChairData _chair;
    protected List<CardInfo> _cards = new List<CardInfo>();
    protected Tween _emotionHide;

    /// <summary>
    /// Maps the hand-rank code to its label, from 1 as the weakest up to 10. Any other code gives
    /// an empty string, which blanks the label wherever it is shown.
    /// </summary>
    public string GetNameByCardCode(int cardCode)
    {
        switch (cardCode)
        {
            case 1:
                return "HIGH CARD";
            case 2:
                return "ONE PAIR";
            case 3:
                return "TWO PAIR";
            case 4:
                return "THREE OF A KIND";
            case 5:
                return "STRAIGHT";
            case 6:
                return "FLUSH";
            case 7:
                return "FULL HOUSE";
            case 8:
                return "FOUR OF A KIND";
            case 9:
                return "STRAIGHT FLUSH";
            case 10:
                return "FIVE OF A KIND";
        }

        return string.Empty;
    }

    /// <summary>
    /// Uses the same 1 to 10 codes; code 10 and unknown codes play no sound.
    /// </summary>
    public void PlaySoundByCardCode(int cardCode)
    {
        switch (cardCode)
        {
            case 1:
                Singleton<SoundManager>.Instance.Sfx.Play("HighCard");
                break;
            case 2:
                Singleton<SoundManager>.Instance.Sfx.Play("Pair");
                break;
            case 3:
                Singleton<SoundManager>.Instance.Sfx.Play("TwoPair");
                break;
            case 4:
                Singleton<SoundManager>.Instance.Sfx.Play("ThreeKind");
                break;
            case 5:
                Singleton<SoundManager>.Instance.Sfx.Play("Straight");
                break;
            case 6:
                Singleton<SoundManager>.Instance.Sfx.Play("Flush");
                break;
            case 7:
                Singleton<SoundManager>.Instance.Sfx.Play("FullHouse");
                break;
            case 8:
                Singleton<SoundManager>.Instance.Sfx.Play("FourOfTheKind");
                break;
            case 9:
                Singleton<SoundManager>.Instance.Sfx.Play("StraightFlush");
                break;
            case 10:
                break;
        }
    }

    public InfoTimeProgress Counter
    {
        get { return _progressTime; }
    }

    public bool IsStart { get; set; }
    public bool IsLeave { get; set; }

    public Sprite Avatar
    {
        set { _avatar.sprite = value; }
    }

    public Sprite FbAvatar
    {
        set { _fbAvatar.sprite = value; }
    }

    public Sprite RankIcon
    {
        set { _rankIcon.sprite = value; }
    }

    public string Name
    {
        set { _nickName.text = value; }
    }

    public Player NextworkPlayer { get; set; }

    void Start()
    {
        SetTextCall(DoWhat.None, string.Empty);
        _emotion.gameObject.SetActive(false);
    }

    /// <summary>
    /// Killing the pending hide before scheduling a new one gives each emotion a full three
    /// seconds. Without it, an earlier timer would hide the newer emotion early.
    /// </summary>
    public void OnEmotion(Emotion type)
    {
        _emotion.gameObject.SetActive(true);
        _emotion.sprite = _emotionData.GetEmotion(type);
        _emotionHide.Kill();
        _emotionHide = DOVirtual.DelayedCall(3f, () => { _emotion.gameObject.SetActive(false); });
    }

    public void CardCodeText(int code)
    {
        _cardCode.text = GetNameByCardCode(code);
    }

    /// <summary>
    /// Only RaiseAllIn and None show the caller's text, RaiseAllIn in the all-in colour and None in
    /// white. The other actions use fixed words and their own colours, and None with an empty text
    /// clears the label, as Start does.
    /// </summary>
    public void SetTextCall(DoWhat dowhat = DoWhat.None, string text = "")
    {
        switch (dowhat)
        {
            case DoWhat.Call:
                _textCall.color = _callColor;
                _textCall.text = "CALL";
                break;
            case DoWhat.RaiseAllIn:
                _textCall.text = text;
                _textCall.color = _allInColor;
                break;
            case DoWhat.Fold:
                _textCall.text = "FOLD";
                _textCall.color = _foldColor;
                break;
            case DoWhat.Check:
                _textCall.text = "CHECK";
                _textCall.color = _checkColor;
                break;
            case DoWhat.Bet:
                _textCall.text = "BET";
                _textCall.color = _betColor;
                break;
            case DoWhat.None:
                _textCall.color = Color.white;
                _textCall.text = text;
                break;
        }
    }

    /// <summary>
    /// Writes the remaining time as text and passes it to the progress display; there is no getter.
    /// </summary>
    public float Time
    {
        set
        {
            _timeText.text = value.ToString();
            _progressTime.OnChange(value);
        }
    }

    public EffectCoin EffectCoin { get; set; }

    public void StartCounter(float time)
    {
        _progressTime.StartCounter(time);
    }

    /// <summary>
    /// Plays the hand's sound and shows its name in the action label. The win label appears at the
    /// world position posWin only when money_win is above zero.
    /// </summary>
    public void ShowResult(int cardcode, float money_win, Vector3 posWin)
    {
        PlaySoundByCardCode(cardcode);
        SetTextCall(DoWhat.None, GetNameByCardCode(cardcode));

        if (money_win > 0)
        {
            _textWin.text = "WINER";
            _textWin.gameObject.SetActive(true);
            _textWin.transform.position = posWin;
        }
    }

    public void Disable()
    {
    }

    /// <summary>
    /// Needs exactly two cards added through AddCard. Otherwise, or if the cards are already
    /// revealed this hand, it returns without changing anything.
    /// </summary>
    public void ShowCard(CardData card1, CardData card2)
    {
        if (_showingCard)
        {
            return;
        }

        if (_cards.Count != 2)
        {
            return;
        }

        _showingCard = true;

        _cards[0].Data = card1;
        _cards[1].Data = card2;

        // Fans the pair. The first card moves 0.25 left and 0.05 up and tilts 10 degrees, while
        // the second moves 0.25 right and 0.05 down and tilts -10 degrees. The offsets are added
        // to the current positions, which is why the _showingCard guard matters: a second run
        // would push the cards further apart.
        var pos = _cards[0].transform.position;
        pos.x -= 0.25f;
        pos.y += 0.05f;
        _cards[0].Show();
        _cards[0].transform.position = pos;
        _cards[0].transform.rotation = Quaternion.Euler(0, 0, 10);
        _cards[0].transform.localScale = Vector3.one;
        _cards[1].OrderLayer(0);

        var pos1 = _cards[1].transform.position;
        pos1.x += 0.25f;
        pos1.y -= 0.05f;
        _cards[1].Show();
        _cards[1].OrderLayer(1);
        _cards[1].transform.position = pos1;
        _cards[1].transform.rotation = Quaternion.Euler(0, 0, -10);
        _cards[1].transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Clears the result view and rearms ShowCard for the next hand; the card list itself is left
    /// for ClearCards.
    /// </summary>
    public void HideResult()
    {
        _rootResult.SetActive(false);
        _textWin.gameObject.SetActive(false);
        _showingCard = false;
    }

    /// <summary>
    /// The setter always reformats the label through CurrencyHelper.Convert, so assigning Coin is
    /// how the displayed stack is updated.
    /// </summary>
    public float Coin
    {
        get { return _userBuyInMoney; }
        set
        {
            _userBuyInMoney = value;
            _coin.text = CurrencyHelper.Convert(value);
        }
    }

    public PlayerData Data
    {
        get { return _data; }
        // Null stores null but leaves the previous name and chips on screen. A non-null value
        // copies its nickname and buy-in money through Name and Coin.
        set
        {
            _data = value;

            if (_data != null)
            {
                Name = _data.user_nick_name;
                Coin = Data.user_buy_money;
            }
        }
    }

    public int NumSeat
    {
        get { return _index; }
        set
        {
            _index = value;
            _indexText.text = _index.ToString();
        }
    }

    public ChairData Chair
    {
        get { return _chair; }
        // Setting a chair moves the whole player view to that chair's PosPlayer.
        set
        {
            _chair = value;
            transform.position = _chair.PosPlayer;
        }
    }

    public void ClearCards()
    {
        _cards.Clear();
    }

    public List<CardInfo> Cards
    {
        get { return _cards; }
    }

    public void AddCard(CardInfo card)
    {
        _cards.Add(card);
    }

    /// <summary>
    /// From makes the stack text start at 1.5 times scale and shrink back to its current scale over
    /// half a second.
    /// </summary>
    public void PlayAnimAddCoin()
    {
        _coin.transform.DOScale(1.5f, .5f).From();
    }
}
