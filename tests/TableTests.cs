/*
 * Integration tests that drive the poker table UI against an in-process stub server and check a
 * text dump of the screen. The first group plays real hands against a robot seat. `TurnOrShowdown`
 * and `PlayToShowdown` poll that dump until the local player's action buttons or the "WINER"
 * banner appears, and click check or call in between. Server settings such as `HandPause` and
 * `TurnSeconds` are set before `LogInToMap` so they apply to the hands played. The last group
 * builds a table locally through `TableWith`, with no server round trip, to test the seat-to-chair
 * mapping and the bet-button arithmetic in isolation.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GameServerStub;
using UnityEngine;
using Xunit;

public class TableTests : StartTest
{
    /// <summary>
    /// Showdown labels must be one of these names, ordered from weakest to strongest hand.
    /// </summary>
    private static readonly string[] HandNames = { "HIGH CARD", "ONE PAIR", "TWO PAIR", "THREE OF A KIND", "STRAIGHT", "FLUSH", "FULL HOUSE", "FOUR OF A KIND", "STRAIGHT FLUSH" };

    /// <summary>
    /// Found by name prefix, so it only works once the local player is seated; `First` throws on an
    /// empty table.
    /// </summary>
    private static PlayerHandler Me { get { return All<PlayerHandler>().First(p => p.name.StartsWith("MainPlayer")); } }

    private static string[] ActionButtons(string screen)
    {
        // Only entries ending exactly in "[button]" match, so a non-interactable button such as
        // "[button, not interactable]" is skipped. The result keeps the dump's order, which the
        // button-order assertions rely on.
        return Regex.Matches(screen, @"_RootButtonAction/(_\w+Button): \[button\]").Select(m => m.Groups[1].Value).ToArray();
    }

    /// <summary>Waits for the local player's turn or the showdown, and returns the screen.</summary>
    private string TurnOrShowdown()
    {
        // The fold button is taken as the sign that it is the local player's turn, since every
        // turn offers it.
        return Poll(s => s.Contains("_RootButtonAction/_foldButton") || s.Contains("_textWin: WINER"), 25);
    }

    /// <summary>Plays on with check or call, and the given first move, to the showdown.</summary>
    private string PlayToShowdown(params string[] firstMove)
    {
        string screen = TurnOrShowdown();
        // The first move runs once and only if the hand has not already ended. Every later turn
        // then checks or calls, and `First` throws if neither is offered.
        if (firstMove.Length > 0 && !screen.Contains("WINER")) Run(firstMove);
        while (!(screen = TurnOrShowdown()).Contains("WINER"))
            Run("click " + ActionButtons(screen).First(b => b == "_checkButton" || b == "_callButton"), "wait 0.2");
        return screen;
    }

    private void NextHand()
    {
        // Waits for the banner to clear, which marks the start of the next hand.
        Poll(s => !s.Contains("WINER"), 20);
    }

    [Fact]
    public void BuyingInSeatsThePlayerBesideTheRobot()
    {
        LogInToMap();
        Assert.Contains("BuyInPopup/_root/txtPrize: $1K", Run("scene Main", "wait 0.5", "screen"));
        Run("click _playButtom");
        string screen = WaitForScreen("Player(Clone)/_nickName: Robot");

        Assert.Contains("MainPlayer(Clone)/_nickName: Alice", screen);
        Assert.Contains("MainPlayer(Clone)/_coin: $1K", screen);
        Assert.Contains("PanelGameHud/_textBalance: $19,000", screen);
        Assert.DoesNotContain("BuyInPopup/_root", screen);

        int robot = All<PlayerHandler>().Single(p => p.name.StartsWith("Player(Clone)")).NumSeat;
        // Re-announcing the robot's sit-down must leave the local balance untouched.
        Server.Table.Broadcast(EventNetwork.SSITDOWN + "|" + robot + "|2000|Robot|0");
        Assert.Contains("PanelGameHud/_textBalance: $19,000", Run("wait 0.5", "screen"));
    }

    [Fact]
    public void ARefusedJoinShowsTheErrorWithExitAndTryAgain()
    {
        LogInToMap();
        // Server-side gold is cut below the buy-in so the join is refused.
        Server.FindByGuid(ApiManager.Instance.Player.userGuid).Info.gold = 500;
        string screen = Run("scene Main", "wait 0.5", "click _playButtom", "wait 0.5", "screen");

        Assert.Contains("PanelConnect/_error/_textError: You do not have enough gold for this buy-in", screen);
        Assert.Contains("PanelConnect/_error/_tryAgainButton: [button]", screen);
        Assert.Contains("Map/UIManager/Hud/_textUserName: Alice", Run("click _exitButton", "wait 0.3", "screen"));
    }

    [Fact]
    public void AHandIsDealtPlayedAndShownDownWithTheHandsNames()
    {
        LogInToMap();
        JoinTable();
        Assert.Contains("_RootButtonAction/_foldButton", TurnOrShowdown());
        string screen = WaitForScreen("/_textAbove: $100");

        // Two face-down cards belong to the robot and two face-up cards to the local player.
        Assert.Equal(2, Regex.Matches(screen, @"Card\(Clone\)(#\d)?/_renderer: \[sprite card-back\]").Count);
        Assert.Equal(2, Regex.Matches(screen, @"Card\(Clone\)(#\d)?/_renderer: \[sprite [2-9TJQKA][shdc]\]").Count);
        // The two blind chips, 50 and 100, are shown over the seats.
        Assert.Equal(2, Regex.Matches(screen, @"CoinEffect\(Clone\)(#\d)?/_text(Above|Below): \$(50|100)").Count);
        Assert.Matches(@"MainPlayer\(Clone\)/_timeText: 1\d", screen);
        Assert.Contains("MainPlayer(Clone)/_cardCode: " + (screen.Contains("ONE PAIR") ? "ONE PAIR" : "HIGH CARD"), screen);
        string[] buttons = ActionButtons(screen);
        Assert.Equal(3, buttons.Length);
        // Exactly one of call or check is offered, never both.
        Assert.True(buttons.Contains("_callButton") ^ buttons.Contains("_checkButton"));

        screen = PlayToShowdown();

        // Nine face-up cards: five board cards plus both players' two hole cards.
        Assert.Equal(9, Regex.Matches(screen, @"Card\(Clone\)(#\d)?/_renderer: \[sprite [2-9TJQKA][shdc]\]").Count);
        foreach (string who in new[] { "MainPlayer(Clone)", "Player(Clone)" })
            Assert.Contains(HandNames, name => screen.Contains(who + "/_textCall: " + name));
        Assert.Contains(HandNames, name => screen.Contains("MainPlayer(Clone)/_cardCode: " + name));
        // Chips are only moved between the two stacks, never created or lost, so they still total
        // 4000.
        Assert.Equal(4000f, All<PlayerHandler>().Sum(p => p.Coin));

        // A bare start clears the table, and a deal whose small blind seat was just left still deals.
        int me = Me.NumSeat, robot = All<PlayerHandler>().Single(p => p != Me).NumSeat, left = Enumerable.Range(1, 8).First(s => s != me && s != robot);
        Server.Table.Broadcast(EventNetwork.SHOLDEMSTART);
        Assert.DoesNotContain("WINER", WaitForScreen("Waiting for start game"));
        Server.Table.Broadcast(EventNetwork.SHCARD + "|" + me + "|" + left + "|" + robot + "|" + me + ",1900-" + robot + ",1900|15|150|Ah,Kd|x|x|77");
        // The local hole card Kd appearing shows the deal went through with the empty seat named
        // in it.
        WaitForScreen("[sprite Kd]");
    }

    [Fact]
    public void FoldThenEachBetButtonAcrossHands()
    {
        // A longer pause between hands leaves time to click before the next deal.
        Server.Table.HandPause = 4;
        LogInToMap();
        JoinTable();
        Assert.Contains("_RootButtonAction/_foldButton", TurnOrShowdown());
        Assert.Contains("MainPlayer(Clone)/_textCall: FOLD", Run("click _foldButton", "wait 0.3", "screen"));
        WaitForScreen("_textWin: WINER");

        var ui = All<UIMainGame>().Single();
        foreach (string bet in new[] { "_bet1_4", "_bet1_2", "_betPot", "_customBet", "_betAll" })
        {
            string screen;
            // Calls through turns, or waits out finished hands, until a turn offers an opening bet
            // or raise.
            while (!ActionButtons(screen = TurnOrShowdown()).Any(b => b == "_betButton" || b == "_raiseButton"))
            {
                if (screen.Contains("WINER")) NextHand();
                else Run("click _callButton");
            }
            float coin = Me.Coin;
            string open = ActionButtons(screen).First(b => b == "_betButton" || b == "_raiseButton");
            Run("click " + open);
            float pot = (float)Engine.Get(ui, "_tableMoney");
            float min = (float)Engine.Get(ui, open == "_betButton" ? "_minBetMoney" : "_minRaiseMoney");
            // For example, a pot of 300 gives 75 for a quarter and 150 for a half (both truncated
            // to whole numbers), 300 for pot, the minimum plus 100 for custom, and the whole stack
            // for all.
            float expected = bet == "_bet1_4" ? (int)(pot / 4) : bet == "_bet1_2" ? (int)(pot / 2) : bet == "_betPot" ? pot : bet == "_customBet" ? min + 100 : coin;
            if (bet == "_customBet") Run("slide _betSlider " + (min + 100));
            Run("click " + bet, "wait 0.3");
            // The amount is raised to the minimum and capped at the stack. With a pot of 300 and a
            // minimum of 100, a quarter (75) still costs 100.
            Assert.Equal(coin - Mathf.Clamp(Math.Max(expected, min), 0, coin), Me.Coin);
            Assert.Contains("MainPlayer(Clone)/_textCall: " + (Me.Coin == 0 ? "ALL-IN" : open == "_betButton" ? "BET" : "RAISE"), Screen());
        }
        WaitForScreen("_textWin: WINER");
    }

    [Fact]
    public void TheTurnTimerFoldsForThePlayer()
    {
        // A two-second turn timer expires inside the three-second wait, so the fold comes from the
        // timer and not from a click.
        Server.Table.TurnSeconds = 2;
        LogInToMap();
        JoinTable();
        Assert.Contains("_RootButtonAction/_foldButton", TurnOrShowdown());
        Assert.Contains("MainPlayer(Clone)/_textCall: FOLD", WaitForScreen("MainPlayer(Clone)/_textCall: FOLD", 3));
    }

    [Fact]
    public void OutOfChipsTheRebuyPanelSitsThePlayerDownAgain()
    {
        Server.Table.HandPause = 4;
        LogInToMap();
        string screen;
        // Each try shoves all-in and plays to showdown. It stops once the stack is empty,
        // otherwise it leaves and rejoins, up to 12 hands.
        for (int tries = 0; tries < 12; tries++)
        {
            JoinTable("11");
            string buttons = string.Join(" ", ActionButtons(TurnOrShowdown()));
            PlayToShowdown(buttons.Contains("_allInButton") ? new[] { "click _allInButton" } : new[] { "click " + (buttons.Contains("_raiseButton") ? "_raiseButton" : "_betButton"), "click _betAll" });
            if (Me.Coin == 0) break;
            Run("click _backButton", "wait 0.5");
        }
        screen = WaitForScreen("PanelRBet/_root/_playButtom");
        Assert.Contains("MainPlayer(Clone)/_coin: $0", screen);
        Assert.Contains("PanelRBet/_root/txtMinBuyIn: $1,000", screen);

        // Per the assertion below, a slider value of 15 seats the player with $1.5K.
        Run("slide PanelRBet/_root/slider 15", "click PanelRBet/_root/_playButtom", "wait 0.5");
        screen = Screen();
        Assert.Contains("MainPlayer(Clone)/_coin: $1,5K", screen);
        Assert.DoesNotContain("PanelRBet/_root", screen);
    }

    [Fact]
    public void ChatSendsTheMessageAndTheChatButtonBlinks()
    {
        LogInToMap();
        JoinTable();
        WaitForScreen("/_textAbove: $100");
        // Send stays disabled until text is typed.
        Assert.Contains("PanelChat/_rootPanel/_sendButton: [button, not interactable]", Run("click _chatButton", "screen"));
        Run("type _inputChat hello table", "click _sendButton", "click _closeButton", "wait 0.3");
        var chatButton = (UnityEngine.UI.Button)Engine.Get(All<UIMainGame>().Single(), "_chatButton");
        // An alpha below 1 means the chat button is blinking, since a message arrived while the
        // panel was closed.
        Assert.True(chatButton.image.color.a < 1f);

        Assert.Contains("_contentParent/ChatLine(Clone): Alice: hello table", Run("click _chatButton", "screen"));
        for (int i = 2; i <= 50; i++) Run("type _inputChat line " + i, "click _sendButton");
        string screen = WaitForScreen("ChatLine(Clone)#49: Alice: line 50");
        // After 50 messages only 49 lines remain, so the oldest, "hello table", has been dropped.
        Assert.Equal(49, Regex.Matches(screen, @"ChatLine\(Clone\)").Count);
        Assert.DoesNotContain("hello table", screen);
    }

    [Fact]
    public void AnEmotionShowsOverTheSenderForThreeSeconds()
    {
        LogInToMap();
        JoinTable();
        WaitForScreen("/_textAbove: $100");
        string screen = Run("click _emotionButton", "click _hahaButton", "wait 0.3", "screen");
        Assert.Contains("MainPlayer(Clone)/_emotion: [sprite emotion-haha]", screen);
        Assert.DoesNotContain("_root/_hahaButton", screen);
        // The emotion must clear within 3.2 seconds.
        Assert.DoesNotContain("_emotion: [sprite", Run("wait 3.2", "screen"));
    }

    [Fact]
    public void OtherPlayersJoinAndLeave()
    {
        LogInToMap();
        JoinTable();
        var bob = ServerTests.Register(Server, "bobby01", "Bob");
        // A second raw client logs in as Bob over TCP and joins once connected, so the table sees
        // a real other player.
        var received = new ConcurrentQueue<string>();
        var other = new Command();
        other.Init("127.0.0.1", Server.TcpPort);
        other.onReceiveData += fields => received.Enqueue(fields[0]);
        other.OnConnected += ok => { if (ok) { other.SendString("LOGIN|" + bob.guid); other.SendString("j|1|1500"); } };
        other.ConnectToCommServer();

        Assert.Contains("Player(Clone)#2/_coin: $1,5K", WaitForScreen("Player(Clone)#2/_nickName: Bob"));
        other.SendString("l|1");
        // Waits up to about 2.5 seconds (50 × 50 ms) for the server's "l" reply before checking
        // the screen.
        for (int i = 0; i < 50 && !received.Contains("l"); i++) Thread.Sleep(50);
        Run("wait 0.2");
        string screen = WaitForScreen("Player(Clone)/_nickName: Robot");
        // Bob's seat must disappear from the screen after he leaves.
        Assert.DoesNotContain("Bob", Poll(s => !s.Contains("Bob"), 6));
        other.Close();
    }

    [Fact]
    public void LeavingTheTableReturnsToTheMapWithTheServersBalance()
    {
        LogInToMap();
        JoinTable();
        string screen = Run("click _backButton", "wait 0.5", "screen");
        // The HUD coin must equal the server's gold, formatted the same way the client formats it.
        Assert.Contains("Map/UIManager/Hud/_textCoin: " + CurrencyHelper.Convert(ServerGold, 1e+09f, ',', "$"), screen);
        Assert.True(ApiManager.Instance.Player.gold >= 19900);
    }

    [Fact]
    public void TheTableTellsWhenTheConnectionIsLostAndBack()
    {
        LogInToMap();
        JoinTable();
        // Stopping the server triggers the disconnect notice. A new server on the same HTTP port
        // and a fresh TCP port then brings the reconnect notice.
        Server.Dispose();
        WaitForScreen("_textNotify: You are in disconnected", 5);

        using (var back = new GameServer(Server.HttpPort, ServerTests.FreePort()))
        {
            back.Start();
            WaitForScreen("_textNotify: You come back! Reconnected", 5);
        }
    }

    [Fact]
    public void ThePayMenuIsAnsweredUnpaid()
    {
        // The pay flow reports an unpaid result rather than succeeding.
        Run("scene Pay", "wait 0.2", "type Product coins_100", "click Call Pay", "wait 0.2");
        string screen = Screen();
        Assert.Contains("[gui textfield] Product: coins_100", screen);
        Assert.Contains("[gui label] Result: Error: Payment not completed: unpaid", screen);
    }

    // ---- the rules the table rests on ----

    private PlayerHandler TableWith(int mySeat, params int[] others)
    {
        Run("scene Main", "wait 0.2");
        // Every seat, including the local one, gets a 2000 stack and the name "P" plus its seat
        // number.
        string players = string.Join("-", new[] { mySeat }.Concat(others).Select(s => s + ",2000,P" + s + ",0,,0,0"));
        // The join packet is handed straight to `NetworkController`, bypassing the server, so the
        // table is built synchronously.
        NetworkController.Instance.OnJoinedRoom(new JoinTableData(("j|0|1|" + mySeat + "|18000|2000|P" + mySeat + "|0|1|50|100|1000|5000|" + players).Split('|')));
        Run("wait 0.1");
        return Me;
    }

    [Fact]
    public void SeatsTurnIntoChairsAroundTheLocalPlayer()
    {
        TableWith(3, 1, 8);
        ChairData[] chairs = All<ChainHandler>().Single().Chains;

        var chairOfSeat = All<PlayerHandler>().ToDictionary(p => p.NumSeat, p => Array.IndexOf(chairs, p.Chair));
        // Seat 3 lands on chair 0, seat 1 on chair 6 and seat 8 on chair 5. This matches chair =
        // (seat − local seat) mod 8, putting the local player on chair 0.
        Assert.Equal(new[] { 0, 6, 5 }, new[] { 3, 1, 8 }.Select(seat => chairOfSeat[seat]));
        Assert.Equal(Me.Chair.PosPlayer, Me.transform.position);
    }

    [Fact]
    public void FillInfoShowsOnlyTheAllowedActions()
    {
        PlayerHandler me = TableWith(1);
        var ui = All<UIMainGame>().Single();

        ui.FillInfo(new[] { new DoWhatAction(DoWhat.Call, 50), new DoWhatAction(DoWhat.RaiseAllIn, 150), new DoWhatAction(DoWhat.Fold, 0) }, me, 150);
        ui.OnOffButton(true);
        string screen = Screen();
        // A raise of 150 against a 150 total still shows the raise button, and the call button
        // shows its amount.
        Assert.Equal(new[] { "_foldButton", "_callButton", "_raiseButton" }, ActionButtons(screen));
        Assert.Contains("_callButton/_textCall: CALL (50$)", screen);

        ui.FillInfo(new[] { new DoWhatAction(DoWhat.Check, 0), new DoWhatAction(DoWhat.Bet, 2500), new DoWhatAction(DoWhat.Fold, 0) }, me, 200);
        // A bet of 2500 against a stack of 200 is offered as all-in instead of a bet.
        Assert.Equal(new[] { "_foldButton", "_checkButton", "_allInButton" }, ActionButtons(Screen()));
    }

    [Fact]
    public void BetButtonsKeepWithinTheMinimumAndTheStack()
    {
        PlayerHandler me = TableWith(1);
        var ui = All<UIMainGame>().Single();
        Func<float> bet = () => (float)Engine.Get(ui, "_betMoney");

        // Taking the last `FillInfo` argument as the pot (300), as these numbers bear out: a
        // quarter (75) is lifted to the 100 minimum, and a half gives 150.
        ui.FillInfo(new[] { new DoWhatAction(DoWhat.Check, 0), new DoWhatAction(DoWhat.Bet, 100) }, me, 300);
        ui.BetButton();
        ui.Bet1_4Button();
        Assert.Equal(100f, bet());
        ui.BetButton();
        ui.Bet1_2Button();
        Assert.Equal(150f, bet());

        // With a pot of 9000, both the pot bet and the quarter bet (2250) are capped at the 2000
        // stack.
        ui.FillInfo(new[] { new DoWhatAction(DoWhat.Call, 100), new DoWhatAction(DoWhat.RaiseAllIn, 200) }, me, 9000);
        ui.RaiseButton();
        ui.BetPotButton();
        Assert.Equal(2000f, bet());
        ui.RaiseButton();
        ui.Bet1_4Button();
        Assert.Equal(2000f, bet());
    }
}
