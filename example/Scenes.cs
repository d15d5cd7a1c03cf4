// The engine's part of the start: it makes the objects that a scene file would hold, with the
// scene's data in its plainest form, and no more. Parts are named after the fields that point at
// them, and the parts that a root shows and hides sit under that root.
using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using IAPAssets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// 52 ids, each a rank character followed by a suit character, with suits as the outer loop:
    /// "As", "2s" … "Ks", then the next suit. CardsManager below turns the two characters back into
    /// numbers with the same two strings, so their order must match in both places.
    /// </summary>
    public static readonly string[] CardIds = (from suit in "shdc" from rank in "A23456789TJQK" select "" + rank + suit).ToArray();

    // ---- helpers ----

    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent with false keeps the new object's local values, so positions set later are
        // relative to the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        // The active flag is applied after parenting; a hidden object also hides every child
        // created under it later.
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        T c = go.AddComponent<T>();
        // Fields are set after the component is added, in the order given.
        foreach (var (field, value) in fields) Engine.Set(c, field, value);
        return c;
    }

    /// <summary>A child named after the owner's field, holding T, set into that field.</summary>
    public static T Part<T>(object owner, string field, Transform parent, string text = null) where T : Component
    {
        // The child's name is the field name, which is how the paths used by commands and Screen
        // line up with fields.
        T c = Obj(field, parent).AddComponent<T>();
        // The text is applied only to TMP_Text or legacy Text components; other types ignore it.
        // The owner may be any object, not only a component, as with ChairData.
        if (text != null && c is TMP_Text tmp) tmp.text = text;
        if (text != null && c is Text legacy) legacy.text = text;
        Engine.Set(owner, field, c);
        return c;
    }

    /// <summary>
    /// Like Part&lt;T&gt;, but stores the GameObject itself, optionally created hidden.
    /// </summary>
    public static GameObject Part(object owner, string field, Transform parent, bool active = true)
    {
        GameObject go = Obj(field, parent, active);
        Engine.Set(owner, field, go);
        return go;
    }

    /// <summary>A child GameObject set into the owner's field, showing a text.</summary>
    public static GameObject TextPart(object owner, string field, Transform parent, string text)
    {
        // Always created active; callers that want it hidden switch it off afterwards.
        GameObject go = Part(owner, field, parent);
        go.AddComponent<TextMeshProUGUI>().text = text;
        return go;
    }

    /// <summary>
    /// The same field-by-name filling as Add, done for assets here and for plain classes with a
    /// parameterless constructor in Data.
    /// </summary>
    private static T Asset<T>(params (string field, object value)[] fields) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        foreach (var (field, value) in fields) Engine.Set(asset, field, value);
        return asset;
    }

    private static T Data<T>(params (string field, object value)[] fields) where T : new()
    {
        var data = new T();
        foreach (var (field, value) in fields) Engine.Set(data, field, value);
        return data;
    }

    private static Sprite Sprite(string name) { return new Sprite { name = name }; }

    /// <summary>
    /// Returns the prefab and hands back its new component, so callers can hang parts on that
    /// component.
    /// </summary>
    private static GameObject Prefab<T>(string name, out T component) where T : Component
    {
        GameObject prefab = GameObject.Prefab(name);
        component = prefab.AddComponent<T>();
        return prefab;
    }

    // ---- the objects that live through every scene ----

    public static void Persistent(int httpPort, int tcpPort)
    {
        // All these objects are created inside the callback given to Engine.Build.
        Engine.Build(() =>
        {
            var network = Add<NetworkController>(Obj("NetworkController"));
            // The TCP connection uses tcpPort; ApiManager below gets its own config asset with
            // httpPort.
            Engine.Set(network, "_config", Asset<ServerConfig>(("m_Address", "127.0.0.1"), ("m_Port", tcpPort)));
            // Error texts are keyed by _id, from 1 to 5.
            Engine.Set(network, "_errorData", Asset<ErrorInfoData>(("_errors", new[]
            {
                Data<ErrorInfo>(("_id", 1), ("_message", "The buy-in must be between $1,000 and $5,000")),
                Data<ErrorInfo>(("_id", 2), ("_message", "You do not have enough gold for this buy-in")),
                Data<ErrorInfo>(("_id", 3), ("_message", "The table is full")),
                Data<ErrorInfo>(("_id", 4), ("_message", "Please log in first")),
                Data<ErrorInfo>(("_id", 5), ("_message", "You are already at the table")),
            })));

            // The route fields hold paths only; the host comes from the config asset.
            Add<ApiManager>(Obj("ApiManager"),
                ("host", Asset<ServerConfig>(("m_Address", "127.0.0.1"), ("m_Port", httpPort))),
                ("login", "/login"), ("register", "/register"), ("_logout", "/logout"), ("_updateInfo", "/updateinfo"),
                ("_loginfbUri", "/loginfb"), ("_loginGpgsUri", "/loginfb"), ("_loginGuestUri", "/loginguest"),
                ("leaderboardCoin", "/leaderboard"), ("getRankingCoin", "/ranking"));

            GameObject social = Obj("SocialManager");
            // The three handlers are children of SocialManager and are also set into its fields.
            Add<SocialManager>(social,
                ("_fb", Add<FbHandler>(Obj("FbHandler", social.transform))),
                ("_gpgs", Add<GPGSHandler>(Obj("GPGSHandler", social.transform))),
                ("_gc", Add<GCHandler>(Obj("GCHandler", social.transform))));

            var loading = Add<Loading>(Obj("Loading"));
            GameObject loadingPanel = Part(loading, "_rootPanel", loading.transform);
            // The loading text is a child of _rootPanel, so showing or hiding the panel covers it.
            Part<TextMeshProUGUI>(loading, "_textLoading", loadingPanel.transform, "Loading");

            var notification = Add<Notification>(Obj("Notification"));
            GameObject notificationPanel = Part(notification, "_rootPanel", notification.transform);
            // The notification text sits inside _bar, which sits inside _rootPanel.
            RectTransform bar = Part<RectTransform>(notification, "_bar", notificationPanel.transform);
            Part<TextMeshProUGUI>(notification, "_textNotify", bar.transform);

            GameObject sound = Obj("SoundManager");
            // Each channel gets its own volume key and its own sound list; every sound name
            // becomes both the key and the clip name.
            Add<SoundManager>(sound,
                ("_sfx", Channel("Sfx", sound.transform, "KeyVolumeSaveSfx", "call", "fold", "sendcard", "TakeCoin", "PlayerWin", "Win", "spin",
                    "HighCard", "Pair", "TwoPair", "ThreeKind", "Straight", "Flush", "FullHouse", "FourOfTheKind", "StraightFlush")),
                ("_music", Channel("Music", sound.transform, "KeyVolumeSaveMusic", "Wave", "Bird1", "Bird2")));

            Add<Admob>(Obj("Admob"), ("m_NumberToShow", 1));

            GameObject iap = Obj("IAPManager");
            // The object is hidden while IAPManager is added and listProducts is set, and shown
            // only afterwards, so the component becomes active with its product list already in
            // place.
            iap.SetActive(false);
            Add<IAPManager>(iap, ("listProducts", new List<IAPPack>
            {
                new IAPPack { name = "Pack 1", idProduct = IAPData.PACK_PACK1, idPackAndroid = "pack1", receiveCoin = 10000, shop = ShopType.Coin },
                new IAPPack { name = "Pack 2", idProduct = IAPData.PACK_PACK2, idPackAndroid = "pack2", receiveCoin = 50000, salePercent = 20, shop = ShopType.Coin },
            }));
            iap.SetActive(true);

            // One Card asset per id, in CardIds order.
            Add<CardsManager>(Obj("CardsManager"), ("cards", CardIds.Select(id =>
            {
                Card card = ScriptableObject.CreateInstance<Card>();
                card.name = id;
                // The rank's position plus one: "A" gives 1, "T" gives 10 and "K" gives 13.
                card.index = "A23456789TJQK".IndexOf(id[0]) + 1;
                // The suit's position is cast to TypeCard: the first suit character gives 0 and
                // the last gives 3.
                card.typeCard = (TypeCard)"shdc".IndexOf(id[1]);
                card.img = Sprite(id);
                return card;
            }).ToList()));
        });
    }

    private static Sound Channel(string name, Transform parent, string volumeKey, params string[] sounds)
    {
        GameObject go = Obj(name, parent);
        // Uses the object's AudioSource if it has one, and otherwise adds one.
        return Add<Sound>(go, ("_keyVolumeSave", volumeKey), ("_source", go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>()),
            ("_sounds", sounds.Select(s => new SoundData { keyName = s, clip = new AudioClip { name = s } }).ToArray()));
    }

    /// <summary>
    /// The scene names here are the ones LoadScene and the "scene" command accept; Main is built by
    /// MainScene.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Login", Login);
        Engine.RegisterScene("Map", Map);
        Engine.RegisterScene("Main", MainScene.Build);
        Engine.RegisterScene("Pay", Pay);
    }

    // ---- Login ----

    private static void Login()
    {
        // Only the login panel starts shown; the register and pick-character panels are created
        // hidden under the same root.
        GameObject root = Obj("Login");
        var login = Add<LoginManager>(root);
        GameObject panel = Part(login, "m_LoginPanel", root.transform);
        Part<TMP_InputField>(login, "m_InputUserNameLogin", panel.transform);
        Part<TMP_InputField>(login, "m_InputPasswordLogin", panel.transform);
        Part<TMP_Text>(login, "m_WarningLoginText", panel.transform);
        Part<Button>(login, "_fbLoginButton", panel.transform);
        Part<Button>(login, "_gcLoginButton", panel.transform);
        Part<Button>(login, "_gpgsLoginButton", panel.transform);
        Part<Button>(login, "_guestLoginButton", panel.transform);

        GameObject register = Part(login, "m_RegisterPanel", root.transform, false);
        Part<TMP_InputField>(login, "m_InputUsernameRegister", register.transform);
        Part<TMP_InputField>(login, "m_InputPasswordRegister", register.transform);
        Part<TMP_InputField>(login, "m_InputRePasswordRegister", register.transform);
        Part<TMP_Text>(login, "m_WarningRegisterText", register.transform);

        GameObject pick = Part(login, "m_PickCharacterPanel", root.transform, false);
        Part<TMP_InputField>(login, "m_InputNickName", pick.transform);
        Part<TMP_Text>(login, "m_WarningPickCharacterText", pick.transform);
        var gender = Part<RadioButton>(login, "_pickGender", pick.transform);
        // The gender buttons are fields of the RadioButton, not of LoginManager.
        Part<Button>(gender, "m_btnMale", gender.transform);
        Part<Button>(gender, "m_btnFemale", gender.transform);
    }

    // ---- Map ----

    private static GameObject Popup(object owner, string field, Transform parent)
    {
        // A hidden panel stored in the owner's field, with a PopupAnimation of 0.2 s.
        GameObject panel = Part(owner, field, parent, false);
        Add<PopupAnimation>(panel, ("duration", 0.2f));
        return panel;
    }

    /// <summary>
    /// Builds the map: a camera, a UIManager with its HUD and popups under it, the level buttons on
    /// a canvas, and two mini-games.
    /// </summary>
    private static void Map()
    {
        GameObject root = Obj("Map");
        Add<ProCamera2DPanAndZoom>(Obj("MainCamera", root.transform));
        var ui = Add<UIManager>(Obj("UIManager", root.transform));
        Transform hud = Obj("Hud", ui.transform).transform;
        Part<TextMeshProUGUI>(ui, "_textCoin", hud);
        Part<TextMeshProUGUI>(ui, "_textFood", hud);
        Part<TextMeshProUGUI>(ui, "_textUserName", hud);
        Part<Image>(ui, "_avatar", hud);
        Part<Button>(ui, "_shopButton", hud);
        // A welcome text that carries a TextSliderAnimation.
        Add<TextSliderAnimation>(Obj("Welcome", hud)).gameObject.AddComponent<TextMeshProUGUI>().text = "Welcome to the island!";

        LeaderBoard(Popup(ui, "LeaderBoardPanel", ui.transform));
        Infomation(Popup(ui, "InfomationPanel", ui.transform));
        Mission(Popup(ui, "MissionPanel", ui.transform));
        Spin(Popup(ui, "SpinPanel", ui.transform));
        Add<SettingManager>(Popup(ui, "SettingPanel", ui.transform)).gameObject.AddComponent<TextMeshProUGUI>().text = "Settings";
        var freeChip = Add<FreeChipManager>(Popup(ui, "FreeChipPanel", ui.transform));
        TextPart(freeChip, "ShareFBPanel", freeChip.transform, "Share with friends");
        // Every popup, the shop included, starts hidden because Popup creates it that way.
        Shop(Popup(ui, "_panelShop", ui.transform));

        Transform canvas = Obj("Canvas", root.transform).transform;
        GameObject roomPanel = RoomPanel();
        // The three level buttons share one room panel. Each shows its normal image and keeps its
        // pressed image hidden, with the sprites "level1" and "level1-pressed" for the first
        // button.
        for (int i = 1; i <= 3; i++)
        {
            var level = Add<LevelButton>(Obj("Level" + i, canvas), ("roomPanel", roomPanel), ("canvas", canvas));
            Part(level, "btnNormal", level.transform).AddComponent<Image>().sprite = Sprite("level" + i);
            Part(level, "btnPressed", level.transform, false).AddComponent<Image>().sprite = Sprite("level" + i + "-pressed");
        }

        GuessingCard(Obj("GuessingCard", root.transform));
        GoldSpot(Obj("GoldSpot", root.transform));
    }

    private static void LeaderBoard(GameObject panel)
    {
        var board = Add<LeaderBoardManager>(panel);
        foreach (string prefab in new[] { "itemLeaderBoardPref", "top1Pref", "top2Pref", "top3Pref" })
        {
            // The prefab name drops "Pref", so "top1Pref" becomes "top1", while the board field
            // keeps the full name.
            GameObject item = Prefab(prefab.Replace("Pref", string.Empty), out ItemLeaderBoard itemBoard);
            // These three texts are fields of each item's ItemLeaderBoard, not of the board.
            Part<TextMeshProUGUI>(itemBoard, "txtRanking", item.transform);
            Part<TextMeshProUGUI>(itemBoard, "txtPlayer", item.transform);
            Part<TextMeshProUGUI>(itemBoard, "txtCoin", item.transform);
            Engine.Set(board, prefab, item);
        }
        Engine.Set(board, "linePref", GameObject.Prefab("Line"));
        Transform tabs = Obj("Tabs", panel.transform).transform;
        Part<Button>(board, "btnCoin", tabs);
        Part<Button>(board, "btnLevel", tabs);
        Part<Button>(board, "btnClan", tabs);
        TextPart(board, "loading", panel.transform, "Loading");
        GameObject player = Part(board, "PlayerPanel", panel.transform);
        // The player's own row uses the board's own fields.
        Part<TextMeshProUGUI>(board, "txtRank", player.transform);
        Part<TextMeshProUGUI>(board, "txtNickName", player.transform);
        Part<TextMeshProUGUI>(board, "txtCoin", player.transform);
        GameObject list = Part(board, "LeaderBoardPanel", panel.transform);
        list.AddComponent<ScrollRect>();
        Part<RectTransform>(board, "contentLeaderBoard", list.transform);
    }

    private static void Infomation(GameObject panel)
    {
        var popup = Add<InfomationPopupManager>(panel);
        Transform tabs = Obj("Tabs", panel.transform).transform;
        // Each tab gets a pair of buttons, such as "btnFriendUnSelected" and "btnFriendSelected".
        foreach (string tab in new[] { "Infomation", "Friend", "Inventory" })
        {
            Part<Button>(popup, "btn" + tab + "UnSelected", tabs);
            Part<Button>(popup, "btn" + tab + "Selected", tabs);
        }
        var info = Add<InfomationManager>(Part(popup, "InfomationPanel", panel.transform));
        foreach (string field in new[] { "txtCoin", "txtJob", "txtTotalPlayed", "txtBestHand", "txtPlaySince", "txtBiggestPotWon" })
            Part<TextMeshProUGUI>(info, field, info.transform);
        GameObject friendsPanel = Part(popup, "FriendsPanel", panel.transform);
        friendsPanel.AddComponent<ScrollRect>();
        // The friend item is a prefab whose only component is its name text.
        GameObject friend = Prefab("Friend", out TextMeshProUGUI friendName);
        friendName.text = "Friend";
        var friends = Add<FriendsManager>(friendsPanel, ("itemPref", friend), ("linePref", GameObject.Prefab("Line")));
        Part<RectTransform>(friends, "content", friendsPanel.transform);
        Part(popup, "InventoryPanel", panel.transform);
    }

    private static void Mission(GameObject panel)
    {
        var mission = Add<MissionPopupManager>(panel);
        Part<Button>(mission, "btnMission", panel.transform);
        Part<Button>(mission, "btnAchievement", panel.transform);
        GameObject missions = TextPart(mission, "missionPanel", panel.transform, "Play 10 hands");
        // A progress bar at 3 of 10 under the mission text.
        Add<SliderCustom>(Obj("Progress", missions.transform), ("value", 3f), ("maxValue", 10f));
        TextPart(mission, "achievementPanel", panel.transform, "Win a pot");
    }

    private static void Spin(GameObject panel)
    {
        // The wheel has 12 cells and 12 lights in each state. All the off lights share one sprite
        // name and all the on lights share another; there is a single linear curve from 0 to 1.
        var spin = Add<SpinManager>(panel, ("parent", panel), ("time", 2), ("m_Speed", 5),
            ("animationCurves", new List<AnimationCurve> { AnimationCurve.Linear(0, 0, 1, 1) }),
            ("m_LightsOff", Enumerable.Range(1, 12).Select(i => Sprite("light-off")).ToList()),
            ("m_LightsOn", Enumerable.Range(1, 12).Select(i => Sprite("light-on")).ToList()));
        Transform wheel = Part<Transform>(spin, "wheel", panel.transform);
        // Cells are added under the wheel in the order Cell1 to Cell12, and m_Cells keeps that
        // order.
        Engine.Set(spin, "m_Cells", Enumerable.Range(1, 12).Select(i => Obj("Cell" + i, wheel).AddComponent<Image>()).ToList());
        // The lights object gets m_Rotation (0, 0, 30).
        Add<Game.RotateObject>(Obj("Lights", panel.transform), ("m_Rotation", new Vector3(0, 0, 30)));
        Part<Animator>(spin, "anim", panel.transform);
        Part<Button>(spin, "m_BtnSpin", panel.transform);
        Part<TextMeshPro>(spin, "txtCoin", panel.transform);
        // The effect starts hidden.
        Part(spin, "effect", panel.transform, false);
    }

    private static void Shop(GameObject panel)
    {
        var shop = Add<ShopManager>(panel);
        Transform tabs = Obj("Tabs", panel.transform).transform;
        foreach (string tab in new[] { "Coin", "Hat", "Item", "Costume" }) Part<Button>(shop, "btn" + tab, tabs);
        Part<Button>(shop, "_closeButton", panel.transform);
        GameObject coins = Part(shop, "coinPanel", panel.transform);
        coins.AddComponent<ScrollRect>();
        // The price is a legacy Text, while the other three item texts are TextMeshPro.
        GameObject item = Prefab("CoinPack", out CoinPack pack);
        Part<Text>(pack, "txtPrice", item.transform);
        Part<TextMeshProUGUI>(pack, "txtSalePercent", item.transform);
        Part<TextMeshProUGUI>(pack, "txtSale", item.transform);
        Part<TextMeshProUGUI>(pack, "txtValue", item.transform);
        Part<Button>(pack, "_buyButton", item.transform);
        var coinShop = Add<ShopCoinManager>(coins, ("itemPref", item));
        Part<RectTransform>(coinShop, "content", coins.transform);
        // The other shop tabs hold only a text each.
        TextPart(shop, "hatPanel", panel.transform, "Hats");
        TextPart(shop, "itemPanel", panel.transform, "Items");
        TextPart(shop, "costumePanel", panel.transform, "Costumes");
    }

    private static GameObject RoomPanel()
    {
        GameObject panel = GameObject.Prefab("RoomPanel");
        // Castle sets no maxBuyIn, so it keeps the field's default.
        var rooms = new[]
        {
            new RoomDetail { title = "Beach", levelName = "Level 1", players = 8, minBuyIn = 1000, maxBuyIn = 5000, energy = 1 },
            new RoomDetail { title = "Harbour", levelName = "Level 2", players = 8, minBuyIn = 10000, maxBuyIn = 50000, energy = 2 },
            new RoomDetail { title = "Castle", levelName = "Level 3", players = 6, minBuyIn = 1000000, energy = 5 },
        };
        Transform container = Obj("Rooms", panel.transform).transform;
        GameObject first = null;
        foreach (RoomDetail detail in rooms)
        {
            GameObject room = Obj(detail.title, container);
            // ?? keeps only the first room, which becomes SnapScrolling's roomPrefab.
            first = first ?? room;
            var component = room.AddComponent<Room>();
            // Each room's five texts are fields of its own Room component.
            foreach (string field in new[] { "txtTitle", "txtPlayers", "txtPrize", "txtEnergy", "txtLevelName" })
                Part<TextMeshProUGUI>(component, field, room.transform);
            room.AddComponent<Button>();
        }
        // LevelManager gets the same details that built the rooms, and the container they sit in.
        Add<LevelManager>(panel, ("rooms", rooms), ("roomContainer", container), ("parent", panel));
        Add<SnapScrolling>(panel, ("roomParent", container), ("roomPrefab", first), ("roomOffset", 50), ("snapSpeed", 10f), ("scaleOffset", 1.5f), ("scaleSpeed", 10f),
            ("scrollRect", Obj("Scroll", panel.transform).AddComponent<ScrollRect>()));
        return panel;
    }

    private static void GuessingCard(GameObject root)
    {
        // Four sprites, given by name only.
        var game = Add<GuessingCard>(root, ("sprites", new List<Sprite> { Sprite("clubs"), Sprite("diamonds"), Sprite("hearts"), Sprite("spades") }));
        Part<TextMeshProUGUI>(game, "txtPrize", root.transform);
        Transform cards = Part<Transform>(game, "cardContainer", root.transform);
        // Five cards showing "card-back", each with a GuessingCardInfo.
        for (int i = 1; i <= 5; i++)
        {
            GameObject card = Obj("Card" + i, cards);
            card.AddComponent<Image>().sprite = Sprite("card-back");
            card.AddComponent<GuessingCardInfo>();
        }
    }

    private static void GoldSpot(GameObject root)
    {
        GameObject spot = Prefab("Spot", out Spot spotComponent);
        spot.AddComponent<Button>();
        GameObject price = Prefab("Price", out TextMeshProUGUI priceText);
        // 15 prices in ascending order, with repeats.
        var game = Add<GoldSpot>(root, ("m_SpotPrefab", spot), ("m_PricePrefab", price),
            ("prices", new[] { 0, 0, 0, 1, 1, 100, 100, 100, 200, 200, 200, 500, 500, 1000, 2000 }));
        Part<RectTransform>(game, "m_PriceContainer", root.transform);
        Part<RectTransform>(game, "m_SpotContainer", root.transform);
        // The price text starts at "0 $".
        Part<TextMeshProUGUI>(game, "m_PriceText", root.transform, "0 $");
    }

    // ---- Pay ----

    private static void Pay()
    {
        // The Pay scene's only component is looked up by full type name in the assembly that holds
        // LoginManager.
        Obj("Pay").AddComponent(typeof(LoginManager).Assembly.GetType("Facebook.Unity.Example.Pay"));
    }
}
