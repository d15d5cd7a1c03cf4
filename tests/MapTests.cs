/*
 * These tests exercise the map screen after LogInToMap has signed in as Alice with 20,000 coins.
 * They cover the HUD, the looping ambient sounds, the leaderboard, the information and mission
 * panels, the lucky spin, free chips, the shop, the level and room choice, and the guessing-card,
 * gold-spot, settings and logout features. Most steps run as script commands and check the screen
 * text. Server-side gold is read through ServerGold and compared with the HUD, so a change has to
 * show both on screen and on the server.
 */
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MapTests : StartTest
{
    [Fact]
    public void TheMapShowsThePlayerAndRepeatsWavesAndBirds()
    {
        string screen = LogInToMap();
        Assert.Contains("Hud/_textCoin: $20,000", screen);
        Assert.Contains("Hud/_textFood: $100", screen);
        // Within 5.2 s both the wave and the bird clips must have played twice, so each clip
        // repeats in a loop shorter than that.
        Run("wait 5.2");
        var music = (AudioSource)Engine.Get(SoundManager.Instance.Music, "_source");
        Assert.Equal(2, music.Played.Count(p => p.StartsWith("Wave")));
        Assert.Equal(2, music.Played.Count(p => p.StartsWith("Bird")));
    }

    [Fact]
    public void LeaderBoardListsTopPlayersAndTheOwnRank()
    {
        // Rich's 90,000 is set directly on the server record. With more gold than Alice's 20,000,
        // Rich is top1, Alice top2, and Alice's own rank is 2.
        Server.FindByGuid(ServerTests.Register(Server, "rich0001", "Rich").guid).Info.gold = 90000;
        LogInToMap();

        string screen = Run("call UIManager.LeaderBoard", "wait 0.5", "screen");

        Assert.Contains("top1(Clone)/txtPlayer: Rich", screen);
        Assert.Contains("top1(Clone)/txtCoin: $90,000", screen);
        Assert.Contains("top2(Clone)/txtPlayer: Alice", screen);
        Assert.Contains("PlayerPanel/txtRank: 2", screen);
        Assert.Contains("PlayerPanel/txtCoin: $20,000", screen);
    }

    [Fact]
    public void InfomationShowsTheLoggedInPlayerAndItsTabs()
    {
        LogInToMap();
        string screen = Run("call UIManager.Infomation", "wait 0.2", "screen");
        // The information panel shows coins as "$ 20000", with a space and no grouping, unlike the
        // HUD's "$20,000".
        Assert.Contains("InfomationPanel/txtCoin: $ 20000", screen);
        Assert.Contains("InfomationPanel/txtJob: Player", screen);
        Assert.Contains("InfomationPanel/txtPlaySince: " + System.DateTime.Now.ToString("dd/MM/yyyy"), screen);

        // The friend tab fills ten Friend entries and hides the player details such as txtJob.
        screen = Run("click btnFriendUnSelected", "screen");
        Assert.Equal(10, screen.Split('\n').Count(l => l.Contains("Friend(Clone)")));
        Assert.DoesNotContain("txtJob", screen);
    }

    [Fact]
    public void MissionTabsSwitch()
    {
        LogInToMap();
        // The mission tab shows first, and switching to achievements replaces its text.
        Assert.Contains("MissionPanel/missionPanel: Play 10 hands", Run("call UIManager.Mission", "wait 0.1", "screen"));
        string screen = Run("click btnAchievement", "screen");
        Assert.Contains("MissionPanel/achievementPanel: Win a pot", screen);
        Assert.DoesNotContain("Play 10 hands", screen);
    }

    [Fact]
    public void LuckySpinShowsAnAdTurnsToTheServersCellAndAddsThePrize()
    {
        LogInToMap();
        int ads = InterstitialAd.Shown;
        Run("call UIManager.Spin", "wait 0.1", "call SpinManager.Spin", "wait 2.6");

        var spin = Object.FindObjectOfType<SpinManager>();
        // The wheel's final angle selects the prize in 30-degree cells. For example, a z of 95
        // gives cell 3, so the gold gained over the starting 20,000 must equal SpinPrizes[3].
        float angle = ((Transform)Engine.Get(spin, "wheel")).eulerAngles.z;
        string screen = Screen();
        Assert.Equal(ads + 1, InterstitialAd.Shown);
        // The HUD uses Convert with a threshold of one billion, so this amount is shown in full
        // with grouping rather than shortened.
        Assert.Contains("Hud/_textCoin: " + CurrencyHelper.Convert(ServerGold, 1e+09f, ',', "$"), screen);
        Assert.Equal(GameServerStub.GameServer.SpinPrizes[(int)angle / 30], ServerGold - 20000);
        Assert.Contains("SpinPanel/txtCoin: " + CurrencyHelper.Format(ServerGold - 20000, ',', "$"), screen);
    }

    [Fact]
    public void FreeChipsRewardEachWatchedVideoOnceAndShareHidesItsPanel()
    {
        LogInToMap();
        // One watched video adds 2,500, taking the HUD from $20,000 to $22,500. Share closes its
        // own panel.
        string screen = Run("call UIManager.FreeChip", "wait 0.1", "call FreeChipManager.WatchVideo", "wait 0.5", "call FreeChipManager.Share", "screen");
        Assert.Contains("Hud/_textCoin: $22,500", screen);
        Assert.DoesNotContain("ShareFBPanel", screen);
        Assert.DoesNotContain("FreeChipPanel", Run("call FreeChipManager.Close", "screen"));

        // Leaving for Main and returning to the map allows another reward, bringing both the HUD
        // and the server to 25,000.
        Run("scene Main", "wait 0.3", "scene Map", "wait 0.5");
        screen = Run("call UIManager.FreeChip", "wait 0.1", "call FreeChipManager.WatchVideo", "wait 0.5", "screen");
        Assert.Contains("Hud/_textCoin: $25,000", screen);
        Assert.Equal(25000, ServerGold);
    }

    [Fact]
    public void TheShopListsCoinPacksAndAPurchaseIsAnsweredUnpaid()
    {
        LogInToMap();
        string screen = Run("click _shopButton", "wait 0.2", "screen");
        Assert.Contains("CoinPack(Clone)/txtValue: $10,000", screen);
        Assert.Contains("CoinPack(Clone)#2/txtValue: $50,000", screen);
        // No store price is available here, so each pack shows "--".
        Assert.Contains("CoinPack(Clone)#2/txtPrice: --", screen);

        // An unpaid purchase shows the failure notice and leaves the server's gold unchanged.
        Assert.Contains("_textNotify: Your purchase has failed. Please try again!", Run("click CoinPack(Clone)/_buyButton", "screen"));
        Assert.Equal(20000, ServerGold);

        Run("scene Main", "wait 0.3", "scene Map", "wait 0.5", "click _shopButton", "wait 0.2");
        // Paid is turned on only around this one click and is always turned off again in finally,
        // so later tests see unpaid purchases. The first pack then adds 10,000, giving 30,000.
        UnityPurchasing.Paid = true;
        try { Run("click CoinPack(Clone)/_buyButton", "wait 0.5"); }
        finally { UnityPurchasing.Paid = false; }
        Assert.Contains("Hud/_textCoin: $30,000", Screen());
        Assert.Equal(30000, ServerGold);
    }

    [Fact]
    public void LevelButtonsOpenTheRoomPanelAndStopTheCameraPan()
    {
        LogInToMap();
        var level = All<LevelButton>().First(l => l.name == "Level1");
        // OnPointerDown alone swaps in the pressed image. The click that follows restores the
        // normal image and opens the room panel.
        level.OnPointerDown(null);
        Assert.Contains("Level1/btnPressed: [image level1-pressed]", Screen());

        string screen = Run("click Level1", "wait 0.2", "screen");
        Assert.Contains("Level1/btnNormal: [image level1]", screen);
        Assert.Contains("RoomPanel(Clone)/Rooms/Beach/txtPrize: $ 1K - 5K", screen);
        Assert.Contains("RoomPanel(Clone)/Rooms/Castle/txtPrize: $ 1M", screen);
        // Camera panning is disabled while the room panel is open and enabled again after
        // LevelManager.Close.
        Assert.False(Object.FindObjectOfType<ProCamera2DPanAndZoom>().enabled);

        Assert.DoesNotContain("RoomPanel", Run("call LevelManager.Close", "wait 0.1", "screen"));
        Assert.True(Object.FindObjectOfType<ProCamera2DPanAndZoom>().enabled);
    }

    [Fact]
    public void TheRoomCarouselSnapsToTheSelectedRoomAndChooseOpensTheTable()
    {
        LogInToMap();
        Run("click Level1", "wait 0.5");
        // The rooms are the first three children of LevelManager's first child. They are laid out
        // 150 apart, and the larger scale marks the room currently centred.
        Transform[] rooms = { Object.FindObjectOfType<LevelManager>().transform.GetChild(0).GetChild(0), null, null };
        rooms[1] = rooms[0].parent.GetChild(1);
        rooms[2] = rooms[0].parent.GetChild(2);
        Assert.Equal(new[] { 0f, 150f, 300f }, rooms.Select(r => r.localPosition.x));
        Assert.True(rooms[1].localScale.x > rooms[0].localScale.x);

        // Clicking Castle, the third room, makes it the largest.
        Run("click Castle", "wait 0.5");
        Assert.True(rooms[2].localScale.x > rooms[1].localScale.x);

        int ads = InterstitialAd.Shown;
        // Choose shows one interstitial and then opens the buy-in popup for the chosen room.
        Assert.Contains("BuyInPopup/_root/_playButtom: [button]", Run("call SnapScrolling.Choose", "wait 0.3", "screen"));
        Assert.Equal(ads + 1, InterstitialAd.Shown);
    }

    [Fact]
    public void GuessingCardDoublesForTheRightColourAndTriplesForTheRightSuit()
    {
        LogInToMap();
        var cards = All<GuessingCardInfo>().OrderBy(c => c.name).ToArray();
        // Setting the first card to SPADES makes the result of the colour pick known ahead of
        // time.
        cards[0].Type = TypeGuessCard.SPADES;

        Run("call GuessingCard.PickColor 0");
        // The second guess names the card's actual suit. The expected 6000 equals one doubling
        // followed by one tripling, so the wrong third guess must leave the prize unchanged.
        Run("call GuessingCard.PickType " + (int)cards[1].Type);
        // Adding one modulo 4 always picks a different suit, wrapping 3 round to 0.
        Run("call GuessingCard.PickType " + ((int)cards[2].Type + 1) % 4, "wait 0.3");

        string screen = Screen();
        Assert.Contains("GuessingCard/txtPrize: 6000", screen);
        // The revealed third card uses the image named by its suit index in the order clubs,
        // diamonds, hearts, spades.
        Assert.Contains("cardContainer/Card3: [image " + new[] { "clubs", "diamonds", "hearts", "spades" }[(int)cards[2].Type] + "]", screen);
    }

    [Fact]
    public void GoldSpotAddsEachSpotsPriceDoublesOnX2AndStopsOnZero()
    {
        string screen = LogInToMap();
        Assert.Contains("Price(Clone): 3 x Stop", screen);
        Assert.Contains("Price(Clone)#2: 2 x x2 Prize", screen);
        var spots = All<Spot>().ToList();
        // Spots are identified by Price: 100 adds its value, 1 is the x2 spot and 0 is the stop
        // spot. Clicking in that order gives 100, doubles it to 200, then stops at 200.
        Spot hundred = spots.First(s => s.Price == 100), twice = spots.First(s => s.Price == 1), stop = spots.First(s => s.Price == 0);

        foreach (Spot spot in new[] { hundred, twice, stop })
            Run("click m_SpotContainer/Spot(Clone)" + (spots.IndexOf(spot) == 0 ? string.Empty : "#" + (spots.IndexOf(spot) + 1)));

        Assert.Contains("GoldSpot/m_PriceText: 200 $", Screen());
    }

    [Fact]
    public void SettingsKeepTheVolumeAndPause()
    {
        LogInToMap();
        Assert.Contains("SettingPanel: Settings", Run("call UIManager.Setting", "wait 0.1", "screen"));
        // set_Volume and set_Pause are the property setters, called through the script runner with
        // the value as an argument.
        Run("call SoundManager.set_Volume 0.5", "call SoundManager.set_Pause true", "call SettingManager.Close");

        Assert.DoesNotContain("SettingPanel", Screen());
        Assert.True(((AudioSource)Engine.Get(SoundManager.Instance.Music, "_source")).IsPaused);
        // After Restart the master volume is read back from storage, and the effects volume
        // follows it.
        Restart();
        Assert.Equal(0.5f, SoundManager.Instance.Volume);
        Assert.Equal(0.5f, SoundManager.Instance.Sfx.Volume);
    }

    [Fact]
    public void LogOutReturnsToLoginAndTurnsAutoLoginOff()
    {
        LogInToMap();
        // LogOut returns to the login panel with the username filled in and automatic login turned
        // off, so the next start stays on the login screen.
        string screen = Run("call UIManager.LogOut", "wait 0.3", "screen");
        Assert.Contains("Login/m_LoginPanel/m_InputUserNameLogin: [input] alice01", screen);
        Assert.False(ApiManager.Instance.UseAutoLogin);

        Restart();
        Assert.Contains("Login/m_LoginPanel", Run("wait 1", "screen"));
    }
}
