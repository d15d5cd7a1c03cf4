/*
 * Runs one poker table scene. It subscribes to network game events, turns the server's table state
 * into spawned player, card and coin objects, and animates each phase with DOTween. Most handlers
 * return early until OnJoinRoom sets _isMineJoinRom. OnJoinRoom rebuilds the seats, OnSholdemStart
 * clears the table, OnSHCard deals, OnSHStar and OnSHDowt give the turn to a seat and start its
 * timer, OnSHCall applies one action, OnSHAllc deals shared cards and OnShover pays out. Update
 * ticks the turn timer and removes departed players only while no deal is running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;
using Observer;

public class GameController : MonoBehaviour
{
    [SerializeField] protected GameObject _cardPrefab;
    [SerializeField] protected GameObject _playerPrefab;
    [SerializeField] protected GameObject _mainPlayerPrefab;
    [SerializeField] protected GameObject _coinEffect;
    [SerializeField] protected Transform _dealerIcon;
    [SerializeField] protected List<ListCard> listPlayer;
    /// <summary>
    /// Holds the eight chairs used by ChangeChair through Chains, plus the dealer positions that
    /// cards and coins fly from and back to.
    /// </summary>
    [SerializeField] protected ChainHandler _chains;
    [SerializeField] protected CardConfig _cardData;
    /// <summary>
    /// Target slots for shared cards, indexed by how many cards are already in _cardsInTable, so
    /// the first card goes to slot 0.
    /// </summary>
    [SerializeField] protected Transform[] _tableCards;
    [SerializeField] protected TextMeshPro _allCoinInTable;
    [SerializeField] protected UIMainGame _uiMainGame;
    [SerializeField] protected GameObject _effectWin;
    [SerializeField] protected GameObject _tableCoinInfo;
    [SerializeField] protected NotificationText _textNotification;

    //internal
    protected int _currentSeat = -1;
    /// <summary>
    /// Offset subtracted from server seat numbers so the local player's seat always lands on the
    /// first chair; set once in OnJoinRoom.
    /// </summary>
    protected int _amounSubSeat = 0;
    /// <summary>
    /// Seconds allowed per turn, taken as one less than the server's countdown value.
    /// </summary>
    protected float _timeCountDown = 0f;
    /// <summary>
    /// True while the PlayCards coroutine is dealing; Update holds back player removals until it
    /// drops back to false.
    /// </summary>
    protected bool _isPlayCard = false;
    protected bool _isEndGame = false;
    protected bool _isStartGame = false;
    private float _totalTime;
    private float _currentTime;

    /// <summary>
    /// Wall-clock moment the current turn timer began; Update measures elapsed time against it.
    /// </summary>
    protected DateTime _startTime;
    protected bool _startCounter = false;

    protected List<PlayerHandler> _players = new List<PlayerHandler>();
    /// <summary>
    /// Every hole card object dealt this hand, so Clear can destroy them all at the start of the
    /// next one.
    /// </summary>
    protected List<CardInfo> _cards = new List<CardInfo>();
    protected List<CardInfo> _cardsInTable = new List<CardInfo>();
    /// <summary>
    /// Win effects spawned at the end of a hand, destroyed by Clear.
    /// </summary>
    protected List<GameObject> _effectWins = new List<GameObject>();
    /// <summary>
    /// Players who left, queued here because removing them while PlayCards walks _players would
    /// change that list mid-deal.
    /// </summary>
    protected List<PlayerHandler> _leaveHolder = new List<PlayerHandler>();
    protected JoinTableData _tableData;
    /// <summary>
    /// Gate for the game handlers: events that arrive before the local join are dropped, since
    /// _minePlayer and _tableData are still unset.
    /// </summary>
    protected bool _isMineJoinRom = false;
    protected int _seatLeave = -1;
    /// <summary>
    /// Player whose turn timer is running; StopCountTime and Update read it.
    /// </summary>
    protected PlayerHandler _currentPlayer;
    protected PlayerHandler _minePlayer;

    //=============================
    // Start is called before the first frame update
    private void Start()
    {
        //Register network handler
        NetworkController.Instance.OnJoinedRoom += OnJoinRoom;
        NetworkController.Instance.OnPlayerJoinedRoom += OnPlayJoinRoom;
        NetworkController.Instance.OnJoinRoomFailed += OnError;
        NetworkController.Instance.OnMineLeave += OnMineLeave;
        NetworkController.Instance.OnOtherLeave += OnOtherLeave;
        NetworkController.Instance.OnSholdemStart += OnSholdemStart;
        NetworkController.Instance.OnSHCard += OnSHCard;
        NetworkController.Instance.OnSHCall += OnSHCall;
        NetworkController.Instance.OnSHStar += OnSHStar;
        NetworkController.Instance.OnSHDowt += OnSHDowt;
        NetworkController.Instance.OnSHAllc += OnSHAllc;
        NetworkController.Instance.OnShover += OnShover;
        NetworkController.Instance.OnSHYOUP += OnSHYOUP;
        NetworkController.Instance.OnSSitDown += OnSSitDown;
        NetworkController.Instance.OnEmotion += OnEmotion;
        NetworkController.Instance.OnReconnected += OnReconnected;
        NetworkController.Instance.OnDisconnected += OnDisconnected;
        NetworkController.Instance.OnCardCode += OnCardCode;

        // Opening the buy-in flow stops the running turn timer.
        _uiMainGame.OnCalledBuyIn += StopCountTime;
    }

    private void OnCardCode(int code)
    {
        // Skips the code until the local player has been spawned by OnJoinRoom.
        if (_minePlayer)
        {
            _minePlayer.CardCodeText(code);
        }
    }

    private void OnDisconnected()
    {
        Notification.Instance.Show("You are in disconnected", 2);
    }

    private void OnReconnected()
    {
        Notification.Instance.Show("You come back! Reconnected", 2);
    }

    private void OnEmotion(Emotion motion, int seat)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        // An emotion for a seat with no spawned player is ignored.
        PlayerHandler player = FindPlayer(seat);
        if (player != null)
        {
            player.OnEmotion(motion);
        }
    }

    private void OnSSitDown(SSitDownData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        // Sets the seated player's table stack to the amount bought in and clears the action
        // label.
        PlayerHandler player = FindPlayer(data.user_seat);
        player.Coin = data.user_buy_money;
        player.SetTextCall(DoWhat.None, string.Empty);

        PlayerInfomation logginPlayer = ApiManager.Instance.Player;
        // Only when the local player buys in is the amount also taken from the account gold, after
        // which listeners are told to refresh.
        if (logginPlayer != null && player == _minePlayer)
        {
            logginPlayer.gold -= (long)data.user_buy_money;
            this.PostEvent(EventID.UpdatePlayerInfo);
        }
    }
    private void OnSHYOUP(SHYOUPData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        PlayerHandler player = FindPlayer(data.user_seat);
        player.SetTextCall(DoWhat.None, "OUT OF MONEY");

        // Every seat gets the out-of-money label, but only the local player gets the buy-in popup,
        // limited by the table's min and max buy.
        if (player == _minePlayer)
        {
            BuyIn bin = new BuyIn
            {
                min = _tableData.min_buy,
                max = _tableData.max_buy,
            };
            Debug.Log("Show popup buyin");
            this.PostEvent(EventID.ShowPanelRBet, bin);
        }
    }

    /// <summary>
    /// Resets the table between hands: cards, result displays, labels, win effects and the pot
    /// text.
    /// </summary>
    private void Clear()
    {
        // Kills every tween first. By default DOTween does not complete a killed tween, so no
        // pending OnComplete runs against objects that are about to be destroyed.
        DOTween.KillAll();

        for (int i = 0; i < _cards.Count; i++)
        {
            if (_cards[i] != null)
            {
                Destroy(_cards[i].gameObject);
            }
        }
        _cards.Clear();
        
        for (int i = 0; i < _players.Count; i++)
        {
            _players[i].ClearCards();
            _players[i].HideResult();
            _players[i].SetTextCall(DoWhat.None, string.Empty);
            // Marks every remaining player as dealt into the next hand, including those who joined
            // during the last one with IsStart false.
            _players[i].IsStart = true;
        }

        for (int i = 0; i < _cardsInTable.Count; i++)
        {
            Destroy(_cardsInTable[i].gameObject);
        }

        for (int i = 0; i < _effectWins.Count; i++)
        {
            Destroy(_effectWins[i].gameObject);
        }

        _effectWins.Clear();
        _cardsInTable.Clear();
        
        _textNotification.Text = string.Empty;
        _allCoinInTable.text = CurrencyHelper.Format(0);
        _tableCoinInfo.SetActive(true);
    }
    /// <summary>
    /// Ends the hand: collects bets into the pot, then after a pause reveals hands and pays
    /// winners.
    /// </summary>
    private void OnShover(ShoverData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        StopCountTime();

        // Hides the local action buttons so no action can be sent while the results play out.
        _uiMainGame.OnOffButton(false);
        //UI clear game
        Sequence scoin = DOTween.Sequence();
        SoundManager.Instance.Sfx.PlayOneShot("TakeCoin");

        // Each player's bet stack slides to the pot text, all joined into one sequence so they
        // move together.
        for (int i = 0; i < _players.Count; i++)
        {
            if (_players[i].EffectCoin != null)
            {
                _players[i].EffectCoin.transform.DOKill(false);
                scoin.Join(_players[i].EffectCoin.transform.DOMove(_allCoinInTable.transform.position, 0.5f, false));
            }
        }

        // The collection starts one second after the hand ends.
        scoin.SetDelay(1);
        // Once collected, the bet stacks are destroyed and cleared so SpawnCoinEffect makes fresh
        // ones next hand; results follow one second later.
        scoin.OnComplete(() =>
        {
            for (int i = 0; i < _players.Count; i++)
            {
                if (_players[i].EffectCoin != null)
                {
                    Destroy(_players[i].EffectCoin.gameObject);
                    _players[i].EffectCoin = null;
                }
            }

            DOVirtual.DelayedCall(1f, () =>
            {
                //Reset game
                int count = data.Result.Length;
                for (int i = 0; i < count; i++)
                {
                    ShoverResult result = data.Result[i];
                    PlayerHandler player = FindPlayer(result.user_station);
                    if (player == null)
                    {
                        continue;
                    }

                    if (player == _minePlayer && result.user_win_money > 0)
                    {
                        SoundManager.Instance.Sfx.PlayOneShot("PlayerWin");
                    }

                    // Each result carries two hole cards, which are turned face up for that seat.
                    CardData card1 = _cardData.GetCard(result.cards[0]);
                    CardData card2 = _cardData.GetCard(result.cards[1]);
                    player.ShowCard(card1, card2);
                    player.ShowResult(result.card_code, result.user_win_money, player.Chair.PosWiner);
                    player.Coin = result.user_buy_money;
                    // A coin flies from the dealer to every player who won money, or to the only
                    // listed player even if the winnings are zero.
                    if (result.user_win_money > 0 || count == 1)
                    {
                        _tableCoinInfo.SetActive(false);
                        Vector3 from = _chains.Dealer.PosCoin;
                        Vector3 to = player.Chair.PosPlayer;
                        GameObject coin = Instantiate(_coinEffect, from, Quaternion.identity);
                        coin.SetActive(true);
                        EffectCoin com = coin.GetComponent<EffectCoin>();
                        com.Coin = result.user_win_money;
                        com.Seat = player.Chair.Index;
                        coin.transform.DOKill(false);
                        coin.transform.DOMove(to, 0.5f).OnComplete(()=> {
                            Destroy(coin);
                            player.PlayAnimAddCoin();
                        });

                        // Only the first entry in the result list gets the win sound and the win
                        // effect.
                        if (i == 0 )
                        {
                            SoundManager.Instance.Sfx.PlayOneShot("Win");
                            SpawnEffectWin(player.transform.position);
                        }
                    }
                }

                // After the payout the game counts as ended until OnSholdemStart sets it again.
                _isStartGame = false;
                _isEndGame = true;
            });
        });
    }
    private void SpawnEffectWin(Vector3 pos)
    {
        GameObject effect = Instantiate(_effectWin, pos, Quaternion.identity);
        _effectWins.Add(effect);
    }
    /// <summary>
    /// Keeps one bet stack per player per betting round. If one exists, the new amount is added to
    /// it; for example, a 100 bet followed by a 200 raise shows 300 on the same object.
    /// </summary>
    private void SpawnCoinEffect(PlayerHandler player, Vector3 fromPos, Vector3 toPos, float money)
    {
        if(player == null)
        {
            return;
        }
        if(player.EffectCoin != null)
        {
            player.EffectCoin.Coin += money;
            player.EffectCoin.PlayAnimAddCoin();
            return;
        }

        // The first bet of a round spawns a coin that moves from the player to their chair's coin
        // spot in 0.3 seconds.
        GameObject coin = Instantiate(_coinEffect, fromPos, Quaternion.identity);
        coin.SetActive(true);
        EffectCoin com = coin.GetComponent<EffectCoin>();
        com.Coin = money;
        com.Seat = player.Chair.Index;
        coin.transform.DOKill(false);
        coin.transform.DOMove(toPos, 0.3f);
        player.EffectCoin = com;
    }
    /// <summary>
    /// Applies one player's action: updates the pot and stack, then shows the label, sound and coin
    /// or fold animation.
    /// </summary>
    private void OnSHCall(SHCallData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        // Any action ends the current turn, so the timer stops before the next turn event restarts
        // it.
        StopCountTime();
        _allCoinInTable.text = CurrencyHelper.Convert(data.all_money_table);

        int seat =  data.seat;
        PlayerHandler player = FindPlayer(seat);
        if (player == null)
        {
            return;
        }

        // The server sends the player's remaining stack after the action, so it is assigned rather
        // than reduced here.
        player.Coin = data.user_buy_money;
        switch (data.doWhat)
        {
            case DoWhat.Call:
            case DoWhat.Bet:
                SoundManager.Instance.Sfx.Play("call");
                player.SetTextCall(data.doWhat);
                SpawnCoinEffect(player, player.transform.position, player.Chair.PosCoin, data.call_money);
                break;
            case DoWhat.Check:
                player.SetTextCall(data.doWhat);
                break;
            case DoWhat.RaiseAllIn:
                SoundManager.Instance.Sfx.Play("call");
                // The label is picked from the stack left after the action: a positive stack shows
                // RAISE, a zero stack shows ALL-IN.
                if (data.user_buy_money > 0)
                {
                    player.SetTextCall(data.doWhat, "RAISE");
                }
                else
                {
                    player.SetTextCall(data.doWhat, "ALL-IN");
                }
                SpawnCoinEffect(player, player.transform.position, player.Chair.PosCoin, data.call_money);

                break;
            // Folded cards are hidden and slide back to the dealer together, then they are
            // destroyed and the player's card list is cleared.
            case DoWhat.Fold:
                SoundManager.Instance.Sfx.Play("fold");

                player.SetTextCall(data.doWhat);
                List<CardInfo> cards = player.Cards;
                var s = DOTween.Sequence();
                for (int i = 0; i < cards.Count; i++)
                {
                    cards[i].Hide();
                    cards[i].transform.DOKill(false);
                    s.Join(cards[i].transform.DOMove(_chains.Dealer.PosCard, 0.5f, false));
                }
                s.OnComplete(() =>
                {
                    Debug.Log("OnSHCall Oncompleted " + cards.Count);
                    if (cards[0] != null)
                    {
                        Destroy(cards[0].gameObject);
                    }
                    if (cards[1] != null)
                    {
                        Destroy(cards[1].gameObject);
                    }
                    player.ClearCards();
                });
                s.Play();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hands the turn to a seat. For the local player it fills and enables the action buttons using
    /// the pot total and allowed actions.
    /// </summary>
    private void OnSHDowt(SHDowtData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        _allCoinInTable.text = CurrencyHelper.Convert(data.table_all_money);

        int seat = data.seat;
        // Stopping before _currentPlayer is reassigned zeroes the previous player's timer display,
        // not the new one's.
        StopCountTime();
        _currentPlayer = FindPlayer(seat);
        if (_currentPlayer == _minePlayer)
        {
            _uiMainGame.FillInfo(data.CallAction, _currentPlayer, data.table_all_money);
            _uiMainGame.OnOffButton(true);
        }
        StartCountTime();
    }

    /// <summary>
    /// Halts the Update countdown and zeroes the current player's timer; the player reference stays
    /// set.
    /// </summary>
    private void StopCountTime()
    {
        _startCounter = false;
        if (_currentPlayer != null)
        {
            _currentPlayer.Time = 0f;
        }
    }

    /// <summary>
    /// Shared-card round: collects the bets into the pot, then deals the given cards to the table.
    /// </summary>
    private void OnSHAllc(SHAllcData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        Debug.Log("OnSHAllc");
        string[] cards = data.Cards;
        int count = cards.Length;
        StopCountTime();

        SoundManager.Instance.Sfx.PlayOneShot("TakeCoin");
        Sequence scoin = DOTween.Sequence();
        for (int i = 0; i < _players.Count; i++)
        {
            if(_players[i].EffectCoin != null)
            {
                _players[i].EffectCoin.transform.DOKill(false);
                scoin.Join(_players[i].EffectCoin.transform.DOMove(_allCoinInTable.transform.position, 0.5f, false));
            }           
        }

        scoin.SetDelay(1);
        scoin.OnComplete(() =>
        {
            for (int i = 0; i < _players.Count; i++)
            {
                if (_players[i].EffectCoin != null)
                {
                    Destroy(_players[i].EffectCoin.gameObject);
                    _players[i].EffectCoin = null;
                }
            }

            // After the bet stacks are gone and one more second passes, the cards are dealt 0.2
            // seconds apart and every action label is cleared.
            DOVirtual.DelayedCall(1f, () => {
                StartCoroutine(SpawnCardIntable(_chains.Dealer.PosCard, cards, 0.2f));
                for (int i = 0; i < _players.Count; i++)
                {
                    _players[i].SetTextCall(DoWhat.None, string.Empty);
                }
            });
        });
    }

    private void OnError(int idCode, string messageError)
    {
        Debug.Log("Error: " + idCode +" - "  + messageError);
    }

    /// <summary>
    /// New hand: the flags are set and the table is cleared before the waiting message is shown.
    /// </summary>
    private void OnSholdemStart()
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        _isStartGame = true;
        _isEndGame = false;
        Clear();
        // Stops any dealing or shared-card coroutine still running from the previous hand.
        StopAllCoroutines();
        _textNotification.Text = "Waiting for start game";
    }

    /// <summary>
    /// Deals a hand: moves the dealer icon, orders the players by seat, sets blinds and deals, then
    /// shows the blind bets.
    /// </summary>
    private void OnSHCard(SHCardData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        _textNotification.Text = string.Empty;
        int seat = data.dealerSeat;
        PlayerHandler dealer = FindPlayer(seat);
        if(dealer == null)
        {
            return;
        }

        Vector3 pos = dealer.Chair.PosDealer;
        _dealerIcon.transform.DOKill(false);
        _dealerIcon.transform.DOMove(pos, 0.5f).OnComplete(() =>
        {
            //Try sort
            int count = data.Money.Length;
            // Swap sort by NumSeat over the first Money.Length entries of _players, so PlayCards
            // deals in seat order; for example, seats 5, 2, 7 become 2, 5, 7.
            for (int i = 0; i < count - 1; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    if (_players[i] == null)
                    {
                        continue;
                    }
                    bool isCompare = _players[i].NumSeat > _players[j].NumSeat;
                    if (isCompare)
                    {
                        PlayerHandler temp = _players[i];
                        _players[i] = _players[j];
                        _players[j] = temp;
                    }
                }
            }
            //End sort

            float allCoinInTable = data.tableAllMoney;
            _allCoinInTable.text = CurrencyHelper.Convert(allCoinInTable);
            PlayerHandler smallPlayer = FindPlayer(data.seatSmallBind);
            PlayerHandler bigPlayer = FindPlayer(data.seatBigBind);
            if (smallPlayer != null)
            {
                smallPlayer.Coin = data.UserSmallMoney;
            }
            if (bigPlayer != null)
            {
                bigPlayer.Coin = data.UserBiglMoney;
            }
            // Stored for the turn timer that OnSHStar and OnSHDowt start later.
            _timeCountDown = data.countDown - 1;

            // Dealing starts one second after the dealer icon arrives. The blind bet stacks appear
            // only after the deal finishes, through the OnCompleted callback.
            DOVirtual.DelayedCall(1, () =>
            {
                StartCoroutine(PlayCards(_chains.Dealer.PosCard, _players, data.mineCard, () => {
                    if (bigPlayer != null)
                    {
                        SpawnCoinEffect(bigPlayer, bigPlayer.transform.position, bigPlayer.Chair.PosCoin, _tableData.big_blind);
                    }

                    if (smallPlayer != null)
                    {
                        SpawnCoinEffect(smallPlayer, smallPlayer.transform.position, smallPlayer.Chair.PosCoin, _tableData.small_blind);
                    }
                }));
            });
        });
    }

    /// <summary>
    /// Linear search by server seat number; returns null when no spawned player has that seat.
    /// </summary>
    private PlayerHandler FindPlayer(int seat)
    {
        for(int i = 0; i < _players.Count; i++)
        {
            if(_players[i].NumSeat == seat)
            {
                return _players[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Uses DateTime.Now rather than frame time, so Update counts the real seconds passed since the
    /// turn began.
    /// </summary>
    private void StartCountTime()
    {
        _startTime = DateTime.Now;
        _startCounter = true;
        if (_currentPlayer != null)
        {
            _currentPlayer.StartCounter(_timeCountDown);
        }
    }

    /// <summary>
    /// Turn start: same flow as OnSHDowt, but the local check compares seat numbers and it also
    /// records the current seat.
    /// </summary>
    private void OnSHStar(SHStarData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }
        _currentSeat = data.seatCurrent;
        StopCountTime();
        _currentPlayer = FindPlayer(_currentSeat);
        if (_minePlayer.NumSeat == data.seatCurrent)
        {
            _uiMainGame.FillInfo(data.Action, _currentPlayer, data.table_all_money);
            _uiMainGame.OnOffButton(true);
        }
        StartCountTime();
    }

    /// <summary>
    /// Entry point after the local player joins. It opens the gate, takes the buy-in from the
    /// account, and rebuilds every seat from the server's snapshot.
    /// </summary>
    private void OnJoinRoom(JoinTableData data)
    {
        _isMineJoinRom = true;

        //get from data of sh
        PlayerInfomation logginPlayer = ApiManager.Instance.Player;
        if (logginPlayer != null)
        {
            // Deducts the local buy-in from the cached account gold; it is replaced with the
            // server balance again on leave.
            logginPlayer.gold -= (long)data.mine.user_buy_money;
            this.PostEvent(EventID.UpdatePlayerInfo);
        }

        _tableData = data;

        int count = data.opponents.Length;
        Debug.Log("OnJoinRoom: " + count);

        if (count <= 0)
        {
            _textNotification.Text = "Waiting for other players";
        }
        else
        {
            _textNotification.Text = "Waiting for new game";
        }

        // Any previously spawned players are destroyed so the snapshot is rebuilt from scratch.
        for (int i = 0; i < _players.Count; i++)
        {
            Destroy(_players[i].gameObject);
        }
        _players.Clear();

        // The local player is spawned first, so _players[0] is the local player when the seat
        // offset is taken.
        _minePlayer = SpawnPlayer(data.mine, _mainPlayerPrefab);
        _minePlayer.IsStart = true;
        // For example, local seat 3 gives offset 2. Seat 3 then maps to chair 1, and seat 1 maps
        // to -1 + 8 = chair 7.
        _amounSubSeat = _players[0].NumSeat - 1;
        ChangeChair(_minePlayer);
        Debug.Log("Mine: " + _minePlayer.Data.user_nick_name);

        for (int i = 0; i < count; i++)
        {
            PlayerHandler player = SpawnPlayer(data.opponents[i], _playerPrefab);
            ChangeChair(player);
        }

        // Joining during a hand: the local player sits out until the next deal, and the dealer,
        // pot and cards are placed at once without animation.
        if (data.playing)
        {
            _minePlayer.IsStart = false;
            _textNotification.Text = "Waiting for next round";

            _timeCountDown = data.count_down - 1;
            // The dealer's seat turns into a chair as in ChangeChair.
            int dealerSeat = data.dealer_station - _amounSubSeat;
            if (dealerSeat <= 0)
            {
                dealerSeat += 8;
            }
            Vector3 dealerPos = _chains.Chains[dealerSeat - 1].PosDealer;
            _dealerIcon.transform.position = dealerPos;
            _allCoinInTable.text = CurrencyHelper.Convert(data.table_all_money);

            if (data.tableCards.Length > 0)
            {
                int countTableCards = data.tableCards.Length;
                // Shared cards are placed only when at least three are on the table.
                if (countTableCards >= 3)
                {
                    for (int i = 0; i < countTableCards; i++)
                    {
                        int index = _cardsInTable.Count;
                        GameObject obj = Instantiate(_cardPrefab, _chains.Dealer.PosCard, Quaternion.identity);
                        CardInfo card = obj.GetComponent<CardInfo>();
                        card.Data = _cardData.GetCard(data.tableCards[i]);
                        card.Show();
                        obj.transform.position = _tableCards[index].position;
                        _cardsInTable.Add(card);
                    }
                }
            }

            int countPlayer = _players.Count;
            // Every other player gets two face-down cards. The second card is offset by 0.2 in x
            // and 0.1 in y, matching the layout PlayCards produces.
            for (int i = 0; i < 2; i++)
            {
                for (int j = 0; j < countPlayer; j++)
                {
                    if (_minePlayer == _players[j])
                    {
                        continue;
                    }

                    GameObject obj = Instantiate(_cardPrefab, Vector3.zero, Quaternion.identity);
                    CardInfo card = obj.GetComponent<CardInfo>();
                    _cards.Add(card);
                    _players[j].AddCard(card);
                    Vector3 pos = _players[j].Chair.PosCard;
                    pos.x += i * 0.2f;
                    pos.y += i * 0.1f;
                    obj.transform.position = pos;
                }
            }
        }
    }

    /// <summary>
    /// Maps a server seat onto one of the eight chairs by subtracting the offset and wrapping
    /// values of zero or below by adding 8, then marks that chair taken.
    /// </summary>
    protected void ChangeChair(PlayerHandler player)
    {
        int seat = player.NumSeat - _amounSubSeat;
        if (seat <= 0)
        {
            seat += 8;
        }
        player.Chair = _chains.Chains[seat - 1];
        player.Chair.Sit = true;
    }

    /// <summary>
    /// Spawns and registers a player but gives it no chair; callers follow up with ChangeChair.
    /// </summary>
    protected PlayerHandler SpawnPlayer(PlayerData data, GameObject prefab, bool active = true)
    {
        GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        obj.SetActive(active);
        PlayerHandler player = obj.GetComponent<PlayerHandler>();
        player.Data = data;
        player.NumSeat = data.num_seat;
        _players.Add(player);
        return player;
    }

    /// <summary>
    /// Sends a leaving player's cards to the dealer and bet stack to the pot, then destroys them
    /// and the player and frees the chair.
    /// </summary>
    private void RemovePlayer(PlayerHandler player) {

        List<CardInfo> cards = player.Cards;
        Sequence sremovePlayer = DOTween.Sequence();
        for(int i = 0; i< cards.Count; i++)
        {
            if (cards[i] != null)
            {
                cards[i].transform.DOKill(false);
                sremovePlayer.Join(cards[i].transform.DOMove(_chains.Dealer.PosCard, 0.5f, false));
            }
        }

        if(player.EffectCoin != null)
        {
            player.EffectCoin.transform.DOKill(false);
            sremovePlayer.Join(player.EffectCoin.transform.DOMove(_allCoinInTable.transform.position, 0.5f, false));
        }

        sremovePlayer.OnComplete(()=> {
            // Card objects are destroyed only when the player holds exactly two.
            if(cards != null && cards.Count == 2)
            {
                if (cards[0] != null)
                {
                    Destroy(cards[0].gameObject);
                }
                if (cards[1] != null)
                {
                    Destroy(cards[1].gameObject);
                }
            }
            if(player.EffectCoin != null)
            {
                Destroy(player.EffectCoin.gameObject);
            }
            player.ClearCards();
            player.Chair.Sit = false;
            Destroy(player.gameObject);
        });

        // The player leaves _players at once, while the animation is still playing, so FindPlayer
        // and later loops no longer see it.
        _players.Remove(player);
    }

    /// <summary>
    /// Marks the player as leaving and queues it; the actual removal happens in Update once no deal
    /// is running.
    /// </summary>
    private void OnOtherLeave(int seat)
    {
        Debug.Log("OnOtherLeave" );
        PlayerHandler player = FindPlayer(seat);
        if(player != null)
        {
            player.IsLeave = true;
            _leaveHolder.Add(player);
        }
    }

    private void OnMineLeave(int seat, float balance)
    {
        Debug.Log("Leave: " + seat);
        Debug.Log("Leave balance: " + balance);
        // The server's balance replaces the cached gold before returning to the map scene.
        ApiManager.Instance.Player.gold = (long)balance;
        SceneManager.LoadScene("Map");
    }

    private void OnPlayJoinRoom(PlayerData data)
    {
        if (!_isMineJoinRom)
        {
            return;
        }

        Debug.Log("OnPlayJoinRoom: " + data.user_nick_name);

        // A join event for the local player's own seat is ignored, since that player already
        // exists.
        if (data.num_seat != _minePlayer.Data.num_seat)
        {
            PlayerHandler player = SpawnPlayer(data, _playerPrefab);
            // A newcomer is not dealt into the hand in progress; Clear sets IsStart for the next
            // one.
            player.IsStart = false;
            ChangeChair(player);
        }
    }

    /// <summary>
    /// Deals shared cards one at a time. Each flies to the next free table slot and turns face up
    /// on arrival, and delay is both the move time and the gap between cards.
    /// </summary>
    protected IEnumerator SpawnCardIntable(Vector3 startPos, string[] cardIds, float delay = 0.1f)
    {
        int count = cardIds.Length;
        for (int i = 0; i < count; i++)
        {
            // The slot comes from the current table count, so three flop cards fill slots 0 to 2
            // and a later single card takes slot 3.
            int index = _cardsInTable.Count;
            GameObject obj = Instantiate(_cardPrefab, startPos, Quaternion.identity);
            CardInfo infocard = obj.GetComponent<CardInfo>();
            infocard.Data = _cardData.GetCard(cardIds[i]);
            obj.transform.DOKill(false);
            obj.transform.DOMove(_tableCards[index].position, delay).OnComplete(() =>
            {
                infocard.Show();
            });
            _cardsInTable.Add(infocard);
            SoundManager.Instance.Sfx.Play("sendcard");
            yield return new WaitForSeconds(delay);
        }
    }
    /// <summary>
    /// Deals two rounds of one card per player in list order, skipping players not in the hand. The
    /// local player's faces are applied after all cards are out, and then OnCompleted runs.
    /// </summary>
    protected IEnumerator PlayCards(Vector3 startPos, List<PlayerHandler> players, string[] mineCards, Action OnCompleted = null)
    {
        _isPlayCard = true;
        int count = players.Count;
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < count; j++)
            {
                PlayerHandler player = players[j];
                if (!player.IsStart || player == null)
                {
                    continue;
                }

                GameObject obj = Instantiate(_cardPrefab, startPos, Quaternion.identity);
                obj.transform.localScale = Vector3.one * 0.8f;
                CardInfo card = obj.GetComponent<CardInfo>();
                _cards.Add(card);
                players[j].AddCard(card);
                Vector3 pos = player.Chair.PosCard;
                // The second round's card is nudged right and up so the pair fans out.
                pos.x += i * 0.2f;
                pos.y += i * 0.1f;
                obj.transform.DOKill(false);
                obj.transform.DOMove(pos, 0.2f);
                SoundManager.Instance.Sfx.Play("sendcard");
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Only the local player's card values are known here; the other players' cards stay face
        // down until OnShover reveals them.
        CardData card1 = _cardData.GetCard(mineCards[0]);
        CardData card2 = _cardData.GetCard(mineCards[1]);
        _minePlayer.ShowCard(card1, card2);
        _isPlayCard = false;
        if(OnCompleted != null)
        {
            OnCompleted();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_startCounter)
        {
            // Remaining time is the turn length minus the real seconds passed; for example, 14
            // seconds with 5.5 elapsed leaves 8.5.
            TimeSpan timeDump = DateTime.Now - _startTime;
            _currentTime = _timeCountDown - (float)timeDump.TotalSeconds;
            if(_currentPlayer != null)
            {
                _currentPlayer.Time = _currentTime;
                // When time runs out the counter stops, and if it was the local player's turn the
                // fold button is pressed for them.
                if (_currentTime <= 0)
                {
                    _startCounter = false;
                    if (_currentPlayer == _minePlayer)
                    {
                        _uiMainGame.FoldButton();
                    }
                }
            }
        }

        // Removals wait until dealing ends, because PlayCards iterates the same _players list that
        // RemovePlayer shrinks.
        if (_isPlayCard == false)
        {
            int length = _leaveHolder.Count;
            if (length > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    PlayerHandler player = _leaveHolder[i];
                    if (player != null)
                    {
                        RemovePlayer(player);
                    }
                }
                _leaveHolder.Clear();
            }
        }
    }

    private void OnDestroy()
    {
        // The handlers are detached so the network singleton no longer calls into this destroyed
        // controller; the check skips this when the singleton is already gone.
        if (NetworkController.Instance)
        {
            NetworkController.Instance.OnJoinedRoom -= OnJoinRoom;
            NetworkController.Instance.OnPlayerJoinedRoom -= OnPlayJoinRoom;
            NetworkController.Instance.OnJoinRoomFailed -= OnError;
            NetworkController.Instance.OnMineLeave -= OnMineLeave;
            NetworkController.Instance.OnOtherLeave -= OnOtherLeave;
            NetworkController.Instance.OnSholdemStart -= OnSholdemStart;
            NetworkController.Instance.OnSHCard -= OnSHCard;
            NetworkController.Instance.OnSHCall -= OnSHCall;
            NetworkController.Instance.OnSHStar -= OnSHStar;
            NetworkController.Instance.OnSHDowt -= OnSHDowt;
            NetworkController.Instance.OnSHAllc -= OnSHAllc;
            NetworkController.Instance.OnShover -= OnShover;
            NetworkController.Instance.OnSHYOUP -= OnSHYOUP;
            NetworkController.Instance.OnSSitDown -= OnSSitDown;
            NetworkController.Instance.OnEmotion -= OnEmotion;
            NetworkController.Instance.OnReconnected -= OnReconnected;
            NetworkController.Instance.OnDisconnected -= OnDisconnected;
            NetworkController.Instance.OnCardCode -= OnCardCode;
        }
    }
}
