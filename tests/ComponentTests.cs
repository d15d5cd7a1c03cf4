/*
 * Each test builds one component through the EngineTest helpers and checks what it does as
 * simulated frames pass. Make creates the component with the listed field values. Frames advances
 * the engine, optionally with a given frame time in seconds. Field reads a private member back so
 * the test can inspect the text, panel or audio source the component drives. Counters such as
 * InterstitialAd.Shown are read through the type and keep counting across tests, so a test first
 * records the current value and then compares against it.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using IAPAssets;
using Observer;
using TMPro;
using UnityEngine;
using Xunit;

public class ComponentTests : EngineTest
{
    [Fact]
    public void AdmobShowsTheInterstitialEveryNumberToShowCalls()
    {
        var admob = Make<Admob>(("m_NumberToShow", 3));
        // One frame passes before the first call so the component has started before any call is
        // counted.
        Frames(1);
        // Shown keeps its total from earlier tests, so every check below is made relative to this
        // value.
        int shown = InterstitialAd.Shown;

        // With m_NumberToShow at 3, the first two calls leave Shown unchanged and the third adds
        // one.
        admob.ShowAds();
        admob.ShowAds();
        Assert.Equal(shown, InterstitialAd.Shown);
        admob.ShowAds();
        Assert.Equal(shown + 1, InterstitialAd.Shown);
        Frames(1);
        // ForceShowAd adds one without waiting for the count to reach m_NumberToShow.
        admob.ForceShowAd();
        Assert.Equal(shown + 2, InterstitialAd.Shown);
    }

    [Fact]
    public void AdmobBannerShowsAndHidesAndRemoveAdStopsAds()
    {
        var admob = Make<Admob>();
        Frames(1);
        Assert.True(BannerView.Showing);
        admob.HideBanner();
        Assert.False(BannerView.Showing);
        admob.ShowBanner();
        Assert.True(BannerView.Showing);

        // After ActiveRemoveAd, both ShowAds and ShowBanner must have no effect: the banner stays
        // hidden and Shown keeps the value read just below.
        admob.ActiveRemoveAd();
        int shown = InterstitialAd.Shown;
        admob.ShowAds();
        admob.ShowBanner();

        Assert.True(admob.IsRemoveAd());
        Assert.False(BannerView.Showing);
        Assert.Equal(shown, InterstitialAd.Shown);
    }

    [Fact]
    public void RestorePurchasesAnswersFalseOnThisPlatform()
    {
        var pack = new IAPPack { idProduct = IAPData.PACK_PACK1, receiveCoin = 1000, shop = ShopType.Coin };
        // The single pack is reused in the asserts below, which check the price text the manager
        // wrote into it.
        var iap = Make<IAPManager>(("listProducts", new List<IAPPack> { pack }));
        bool? restored = null;
        iap.OnTransactionsRestored += r => restored = r;

        // The assert reads restored right after this call, so OnTransactionsRestored must fire
        // during RestorePurchases rather than on a later frame.
        iap.RestorePurchases();

        Assert.False(restored);
        Assert.Equal("--", pack.LocalPrice);
    }

    [Fact]
    public void RotateObjectTurnsOverTheFrames()
    {
        // Both checks expect z to be 90 degrees to two decimal places after 10 frames and again
        // after 50. eulerAngles always reports an angle wrapped into 0 to 360, so both totals must
        // land on the same wrapped angle.
        var rotate = Make<Game.RotateObject>(("m_Rotation", new Vector3(0, 0, 90)));
        Frames(10);
        Assert.Equal(90f, rotate.transform.eulerAngles.z, 2);
        Frames(40);
        Assert.Equal(90f, rotate.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void TextSliderAnimationTypesItsText()
    {
        TextMeshProUGUI text = null;
        // The text is set before TextSliderAnimation is added, so the animation finds "Hold"
        // already in place when it starts.
        Engine.Build(() =>
        {
            var go = new GameObject("Title");
            text = go.AddComponent<TextMeshProUGUI>();
            text.text = "Hold";
            go.AddComponent<TextSliderAnimation>();
        });

        // A single 0.01 s frame shows only the first letter. Four more 0.05 s frames must reveal
        // the remaining three.
        Engine.Frame(0.01f);
        Assert.Equal("H", text.text);
        Frames(4, 0.05f);
        Assert.Equal("Hold", text.text);
    }

    [Fact]
    public void PopupAnimationGrowsToFullSize()
    {
        var popup = Make<PopupAnimation>(("duration", 0.5f));
        // The scale is zero before any frame runs. After 0.2 s of the 0.5 s duration it is partway
        // to full size, and after 0.7 s in total it is exactly one, so the growth stops at full
        // size.
        Assert.Equal(Vector3.zero, popup.transform.localScale);
        Frames(2, 0.1f);
        Assert.True(popup.transform.localScale.x > 0 && popup.transform.localScale.x < 1);
        Frames(5, 0.1f);
        Assert.Equal(Vector3.one, popup.transform.localScale);
    }

    [Fact]
    public void NotificationTextAddsDotsUntilCleared()
    {
        var note = Make<NotificationText>();
        // _textInfo is the TextMeshPro that actually renders the text, so the asserts read what is
        // displayed rather than the Text property.
        var text = Field<TextMeshPro>(note, "_textInfo");

        note.Text = "Waiting";
        // Setting Text updates the display at once with one " . " appended. Each 0.25 s frame
        // appends another, and after Text is cleared the display stays empty through three frames.
        Assert.Equal("Waiting . ", text.text);
        Frames(1, 0.25f);
        Assert.Equal("Waiting .  . ", text.text);
        note.Text = string.Empty;
        Frames(3, 0.25f);
        Assert.Equal(string.Empty, text.text);
    }

    [Fact]
    public void LoadingAndNotificationShowAndHide()
    {
        var loading = Make<Loading>();
        var notification = Make<Notification>();
        Frames(1);
        var loadingRoot = Field<GameObject>(loading, "_rootPanel");
        var notificationRoot = Field<GameObject>(notification, "_rootPanel");
        // After its first frame the loading panel starts hidden until Show is called.
        Assert.False(loadingRoot.activeSelf);

        loading.Show("Joining");
        notification.Show("Hello", 1f);
        Assert.True(loadingRoot.activeSelf);
        Assert.Equal("Joining", Field<TextMeshProUGUI>(loading, "_textLoading").text);
        Assert.Equal("Hello", Field<TextMeshProUGUI>(notification, "_textNotify").text);
        Assert.True(notificationRoot.activeSelf);

        loading.Hide();
        // Twelve default frames must cover both Loading's hide and the one-second lifetime given
        // to the notification.
        Frames(12);
        Assert.False(loadingRoot.activeSelf);
        Assert.False(notificationRoot.activeSelf);
    }

    [Fact]
    public void ASingletonReadBeforeItWakesStaysThroughASceneChange()
    {
        Notification read = null;
        Engine.Build(() =>
        {
            new GameObject("Notification").AddComponent<Notification>();
            // Instance is read inside the build callback. The test then loads an empty scene and
            // requires the same object to still be Instance, so the singleton must survive the
            // scene change and not be replaced.
            read = Notification.Instance;
        });
        Engine.RegisterScene("Next", () => { });
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");
        Frames(1);

        Assert.True(read != null && Notification.Instance == read);
    }

    [Fact]
    public void SoundPlaysByNameAnyCaseAndOneShotsByExactName()
    {
        var clip = new AudioClip { name = "win-clip" };
        // The entry's key is "Win" with volume 0.5. With master volume 0.8 each play is recorded
        // at 0.5 × 0.8 = 0.4. Play("WIN") matches the key ignoring case, PlayOneShot("win")
        // matches nothing, and PlayOneShot("Win") matches exactly, which gives the two records.
        var sound = Make<Sound>(("_sounds", new[] { new SoundData { keyName = "Win", clip = clip, volume = 0.5f } }));
        var source = Field<AudioSource>(sound, "_source");

        sound.Volume = 0.8f;
        sound.Play("WIN");
        sound.PlayOneShot("win");
        sound.PlayOneShot("Win");

        Assert.Equal(new[] { "win-clip @0.4", "win-clip @0.4" }, source.Played);
        // The Volume setter stores the value under KeyVolumeSaveSound, and a newly made Sound
        // reads it back as its starting volume.
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("KeyVolumeSaveSound"));
        Assert.Equal(0.8f, Make<Sound>().Volume);
    }

    [Fact]
    public void EventDispatcherPostsToListenersUntilRemoved()
    {
        // Loading is used here only as a component that can register listeners and post events.
        var listener = Make<Loading>();
        var received = new List<object>();
        System.Action<object> callback = p => received.Add(p);

        listener.RegisterListener(EventID.UpdatePlayerInfo, callback);
        listener.PostEvent(EventID.UpdatePlayerInfo, 2500f);
        listener.PostEvent(EventID.JoinedGame, true);
        listener.RemoveListener(EventID.UpdatePlayerInfo, callback);
        listener.PostEvent(EventID.UpdatePlayerInfo, 1f);

        // Only the first post arrives. JoinedGame has no listener, and the post made after
        // RemoveListener is dropped.
        Assert.Equal(new object[] { 2500f }, received);
    }
}
