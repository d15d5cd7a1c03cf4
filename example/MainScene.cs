// The Main scene (the table), made as its scene file would make it: the engine's part, and no more.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class MainScene
{
    /// <summary>
    /// Builds the table scene as one tree under "Main" and wires it into GameController: prefabs
    /// and config assets first, then the table, the seats and the UI panels. Each Part call both
    /// creates a child named after a field and stores it in that field, so a child's owner need not
    /// be its parent. The HUD texts belong to PanelGameHud, for example, and the seat anchors
    /// belong to a ChairData.
    /// </summary>
    public static void Build()
    {
        GameObject root = Obj("Main");
        var game = Add<GameController>(Obj("GameController", root.transform));

        GameObject card = GameObject.Prefab("Card");
        Add<CardInfo>(card, ("_faceBackCard", new Sprite { name = "card-back" }));
        var emotions = ScriptableObject.CreateInstance<EmotionConfig>();
        // One EmotionData per listed emotion, with a lower-cased sprite name: Emotion.Haha gives
        // "emotion-haha". The same four emotions get buttons in Emotions below, in the same order.
        Engine.Set(emotions, "_data", new[] { Emotion.Sad, Emotion.Haha, Emotion.O, Emotion.Fun }
            .Select(e => new EmotionData { type = e, sprite = new Sprite { name = "emotion-" + e.ToString().ToLower() } }).ToArray());
        GameObject coin = GameObject.Prefab("CoinEffect");
        coin.AddComponent<EffectCoin>();
        var cards = ScriptableObject.CreateInstance<CardConfig>();
        // One CardData per id in CardIds, 52 in all, with name, id and sprite name all equal to
        // the id, e.g. "Th".
        foreach (string id in CardIds) cards.Cards.Add(new CardData { Name = id, Id = id, Sprite = new Sprite { name = id } });

        Transform table = Obj("Table", root.transform).transform;
        GameObject potInfo = Part(game, "_tableCoinInfo", table);
        // The pot text sits under _tableCoinInfo, so hiding that object also hides the total.
        Part<TextMeshPro>(game, "_allCoinInTable", potInfo.transform);
        Part<Transform>(game, "_dealerIcon", table);
        // Five card places in a row along x = -1 + 0.5·i: i = 1 gives -0.5, i = 5 gives 1.5.
        Engine.Set(game, "_tableCards", Enumerable.Range(1, 5).Select(i =>
        {
            Transform place = Obj("TableCard" + i, table).transform;
            place.position = new Vector3(-1f + 0.5f * i, 0, 0);
            return place;
        }).ToArray());
        var notice = Part<NotificationText>(game, "_textNotification", table);
        // _textInfo is a field of the NotificationText, not of the controller, so it is set on
        // notice.
        Part<TextMeshPro>(notice, "_textInfo", notice.transform);

        var chairs = Part<ChainHandler>(game, "_chains", root.transform);
        // Seats 1 to 8 go into the handler's _chains array in order; the dealer is built the same
        // way with index 0.
        Engine.Set(chairs, "_chains", Enumerable.Range(1, 8).Select(i => Chair("Chair" + i, chairs.transform, i)).ToArray());
        Engine.Set(chairs, "_dealer", Chair("Dealer", chairs.transform, 0));

        Engine.Set(game, "_cardPrefab", card);
        Engine.Set(game, "_cardData", cards);
        // Both player prefabs share the one EmotionConfig asset.
        Engine.Set(game, "_playerPrefab", PlayerPrefab("Player", emotions));
        Engine.Set(game, "_mainPlayerPrefab", PlayerPrefab("MainPlayer", emotions));
        Engine.Set(game, "_coinEffect", coin);
        Engine.Set(game, "_effectWin", GameObject.Prefab("WinEffect"));

        Engine.Set(game, "_uiMainGame", ActionButtons(root.transform));
        BuyIn(root.transform);
        Connect(root.transform);
        Rebet(root.transform);
        Chat(root.transform);
        Emotions(root.transform);
        var hud = Add<PanelGameHud>(Obj("PanelGameHud", root.transform));
        Part<Button>(hud, "_backButton", hud.transform);
        Part<Button>(hud, "_settingButton", hud.transform);
        Part<TextMeshProUGUI>(hud, "_textBalance", hud.transform);
        Part<TextMeshProUGUI>(hud, "_textFood", hud.transform);
    }

    /// <summary>
    /// Makes one seat: a group object whose Chair component gets the index, and a ChairData whose
    /// six anchor fields each get their own child Transform. The angle steps 45° per index around
    /// an ellipse 3 wide and 2 high. Index 0 is at (0, -2), index 2 is at about (3, 0) and index 4
    /// is at about (0, 2). Index 8 comes round to 360° and so shares the dealer's spot.
    /// </summary>
    private static ChairData Chair(string name, Transform parent, int index)
    {
        var chair = new ChairData();
        Transform group = Obj(name, parent).transform;
        Add<Chair>(group.gameObject, ("index", index));
        float angle = index * 45f * (float)System.Math.PI / 180f;
        var at = new Vector3(3f * (float)System.Math.Sin(angle), -2f * (float)System.Math.Cos(angle), 0);
        // All six anchors of a seat start at the same point; only the point differs between seats.
        foreach (string field in new[] { "_posChain", "_posCard", "_posDealer", "_posCoin", "_posPlayer", "_posWiner" })
            Part<Transform>(chair, field, group).position = at;
        return chair;
    }

    private static GameObject PlayerPrefab(string name, EmotionConfig emotions)
    {
        GameObject prefab = GameObject.Prefab(name);
        // All six action colours are set to white.
        Add<PlayerHandler>(prefab, ("_emotionData", emotions), ("_checkColor", Color.white), ("_callColor", Color.white), ("_betColor", Color.white),
            ("_foldColor", Color.white), ("_allInColor", Color.white), ("_resultColor", Color.white));
        return prefab;
    }

    private static UIMainGame ActionButtons(Transform parent)
    {
        var ui = Add<UIMainGame>(Obj("UIMainGame", parent));
        // All action buttons, and the bet panel below, are children of _RootButtonAction, so
        // hiding it hides the whole row.
        GameObject actions = Part(ui, "_RootButtonAction", ui.transform);
        foreach (string button in new[] { "_foldButton", "_checkButton", "_callButton", "_betButton", "_raiseButton", "_allInButton" })
            Part<Button>(ui, button, actions.transform);
        // Engine.Get reads back the call button stored by the loop above, so this line must stay
        // after that loop; the call amount text becomes a child of that button.
        Part<TextMeshProUGUI>(ui, "_textCall", ((Button)Engine.Get(ui, "_callButton")).transform);
        GameObject bet = Part(ui, "_rootPanelBet", actions.transform);
        Part<TextMeshProUGUI>(ui, "_textTitle", bet.transform);
        foreach (string button in new[] { "_bet1_2", "_bet1_4", "_betPot", "_betAll", "_customBet" })
            Part<Button>(ui, button, bet.transform);
        Part<Slider>(ui, "_betSlider", bet.transform);
        Part<Button>(ui, "_chatButton", ui.transform);
        Part<Button>(ui, "_emotionButton", ui.transform);
        return ui;
    }

    /// <summary>
    /// Shared by BuyIn and Rebet: stores the slider into the owner's "slider" field with a range of
    /// 10 to 50.
    /// </summary>
    private static Slider BuySlider(object owner, Transform parent)
    {
        var slider = Part<Slider>(owner, "slider", parent);
        slider.maxValue = 50;
        slider.minValue = 10;
        return slider;
    }

    private static void BuyIn(Transform parent)
    {
        // Built like Rebet below, except that here _root starts shown while Rebet's starts hidden.
        var popup = Add<BuyInPopup>(Obj("BuyInPopup", parent), ("offset", 100));
        GameObject root = Part(popup, "_root", popup.transform);
        foreach (string text in new[] { "txtPrize", "txtMinBuyIn", "txtMaxBuyIn" }) Part<TextMeshProUGUI>(popup, text, root.transform);
        // The listener ignores the new value and calls Slider() on the popup each time the value
        // changes.
        BuySlider(popup, root.transform).onValueChanged.AddListener(v => popup.Slider());
        Part<Button>(popup, "_playButtom", root.transform);
    }

    private static void Connect(Transform parent)
    {
        var connect = Add<PanelConnect>(Obj("PanelConnect", parent));
        // The loading text is stored as a GameObject and then hidden, as is the error group, so
        // the panel starts showing nothing.
        TextPart(connect, "_loading", connect.transform, "Connecting").SetActive(false);
        GameObject error = Part(connect, "_error", connect.transform, false);
        Part<TextMeshProUGUI>(connect, "_textError", error.transform);
        Part<Button>(connect, "_exitButton", error.transform);
        Part<Button>(connect, "_tryAgainButton", error.transform);
    }

    private static void Rebet(Transform parent)
    {
        var rebet = Add<PanelRBet>(Obj("PanelRBet", parent), ("offset", 100));
        GameObject root = Part(rebet, "_root", rebet.transform, false);
        foreach (string text in new[] { "txtPrize", "txtMinBuyIn", "txtMaxBuyIn" }) Part<TextMeshProUGUI>(rebet, text, root.transform);
        BuySlider(rebet, root.transform).onValueChanged.AddListener(v => rebet.Slider());
        Part<Button>(rebet, "_playButtom", root.transform);
    }

    private static void Chat(Transform parent)
    {
        var chat = Add<PanelChat>(Obj("PanelChat", parent));
        // The chat panel starts hidden; messages go under _contentParent inside the scroll view
        // and are built from the ChatLine prefab, which holds only a TextMeshProUGUI.
        GameObject root = Part(chat, "_rootPanel", chat.transform, false);
        var scroll = Part<ScrollRect>(chat, "_scrollRect", root.transform);
        Part<RectTransform>(chat, "_contentParent", scroll.transform);
        GameObject line = GameObject.Prefab("ChatLine");
        line.AddComponent<TextMeshProUGUI>();
        Engine.Set(chat, "_textChatPrefab", line);
        Part<TMP_InputField>(chat, "_inputChat", root.transform);
        Part<Button>(chat, "_sendButton", root.transform);
        Part<Button>(chat, "_closeButton", root.transform);
    }

    private static void Emotions(Transform parent)
    {
        var panel = Add<PanelEmotion>(Obj("PanelEmotion", parent));
        GameObject root = Part(panel, "_root", panel.transform);
        // The button order matches the emotions given to EmotionConfig in Build.
        foreach (string button in new[] { "_sadButton", "_hahaButton", "_oButton", "_funButton" }) Part<Button>(panel, button, root.transform);
    }
}
