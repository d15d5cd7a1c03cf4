// Plain stand-ins of the services that are not rebuilt: the ad network (GoogleMobileAds.Api), the
// store (UnityEngine.Purchasing), Facebook sign-in, Graph API and Canvas payments
// (Facebook.Unity, its example MenuBase, the Facebook.MiniJSON namespace), the platform's social
// user (UnityEngine.Social) and the camera pan component (ProCamera2D). Ads load and show at once;
// the store answers every purchase unpaid unless a test's own call sets it paid; sign-in knows one
// local user, whose id is a setting, with a blank picture; a Canvas payment is answered unpaid.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        /// <summary>
        /// Every size here is an empty object with no width or height, unlike the library's AdSize,
        /// which holds both.
        /// </summary>
        public static readonly AdSize Banner = new AdSize();
        public static readonly AdSize IABBanner = new AdSize();
        public static readonly AdSize Leaderboard = new AdSize();
        public static readonly AdSize MediumRectangle = new AdSize();
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// The device id is dropped and the request carries nothing, while the library's
            /// builder records the test device.
            /// </summary>
            public Builder AddTestDevice(string deviceId) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
        public static void SetiOSAppPauseOnBackground(bool pause) { }
    }

    public class BannerView
    {
        private readonly string _id;
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { _id = adUnitId; }

        /// <summary>Not in the library's API: whether the banner is on screen now.</summary>
        public static bool Showing { get; private set; }

        public void LoadAd(AdRequest request) { Show(); }
        public void Show() { Showing = true; Debug.Log("[ads] banner shown " + _id); }
        public void Hide() { Showing = false; Debug.Log("[ads] banner hidden " + _id); }
        public void Destroy() { Showing = false; }
    }

    public class InterstitialAd
    {
        private readonly string _id;
        private bool _loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// The stub never raises this event, because every load succeeds at once.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        /// <summary>Not in the library's API: how many interstitials have been shown.</summary>
        public static int Shown { get; set; }

        public InterstitialAd(string adUnitId) { _id = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return _loaded; }

        /// <summary>The ad shows and is closed by the player at once.</summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Shown++;
            Debug.Log("[ads] interstitial shown " + _id);
            // This event is raised synchronously inside Show, while the library raises it only
            // when the player dismisses the full-screen ad.
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() { _loaded = false; }
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd s_instance;
        private bool _loaded;
        private string _id;
        public static RewardBasedVideoAd Instance { get { return s_instance ?? (s_instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        internal static void Reset() { s_instance = null; }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            _id = adUnitId;
            _loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return _loaded; }

        /// <summary>The video plays to its end: the player is rewarded, then it closes.</summary>
        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Debug.Log("[ads] rewarded video watched " + _id);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward is fixed, unlike the library, which reports the type and amount set for
            // the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "coins", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum AppStore { NotSpecified, CloudMoolah, SamsungApps }
    public enum RestoreTransactionIDState { NoTransactionRestored, RestoreSucceed, RestoreFailed, NotKnown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AmazonApps { public const string Name = "AmazonApps"; }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) _ids[s] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreExtension { }
    public interface IMicrosoftExtensions : IStoreExtension { void RestoreTransactions(); }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface ISamsungAppsExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IMoolahExtension : IStoreExtension { void RestoreTransactionID(Action<RestoreTransactionIDState> result); }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return s_instance; }
        public AppStore appStore { get { return AppStore.NotSpecified; } }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string specific = id;
            foreach (var pair in storeIDs)
                if (pair.Key == GooglePlay.Name && !string.IsNullOrEmpty(pair.Value)) specific = pair.Value;
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = specific });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Not in the library's API: only a test's own call may set the store paid.</summary>
        public static bool Paid { get; set; }

        /// <summary>The products as given, each with a price placeholder.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.definitions)
                store.products.all.Add(new Product { definition = d, availableToPurchase = true, metadata = new ProductMetadata { localizedPriceString = "--" } });
            // OnInitialized is called synchronously and initialization never fails, unlike Unity
            // IAP, which answers later and may call OnInitializeFailed.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider
        {
            private readonly IStoreListener _listener;
            public Store(IStoreListener listener) { _listener = listener; }
            public ProductCollection products { get; } = new ProductCollection();
            /// <summary>
            /// This gives null for every extension, where Unity IAP returns an extension object.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }

            public void InitiatePurchase(Product product)
            {
                // The result of ProcessPurchase is ignored, so Pending is treated like Complete,
                // unlike Unity IAP, which keeps a pending transaction open until it is confirmed.
                if (Paid) _listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else _listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private class LocalUser : SocialPlatforms.ILocalUser
        {
            public string id { get { return authenticated ? Engine.LocalUserId : "0"; } }
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool, string> callback)
            {
                // Authentication always succeeds and answers before returning, with no platform
                // sign-in.
                authenticated = true;
                callback(true, null);
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();
    }
}

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET }

    public class AccessToken
    {
        public string TokenString { get; internal set; }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IPayResult : IResult { }

    internal class Result : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; } = string.Empty;
        public AccessToken AccessToken { get; set; }
        public Texture2D Texture { get; set; }
    }

    public static class FB
    {
        private static bool IsLoggedIn;

        public static void Init() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // The permissions are ignored and every login succeeds at once, with a token built
            // from the local user id instead of one issued by Facebook.
            IsLoggedIn = true;
            string user = Engine.LocalUserId;
            var result = new Result { AccessToken = new AccessToken { TokenString = "token-" + user } };
            result.ResultDictionary["user_id"] = user;
            result.RawResult = "{\"user_id\":\"" + user + "\"}";
            callback?.Invoke(result);
        }

        public static void LogOut() { IsLoggedIn = false; }

        /// <summary>Answers the profile (/me) and the picture (/{id}/picture) of the local user.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            // The method and form data are ignored, and only the two queries matched below get an
            // answer.
            var result = new Result();
            string user = Engine.LocalUserId;
            if (!IsLoggedIn) result.Error = "Not logged in";
            else if (query.StartsWith("/me"))
            {
                result.ResultDictionary["id"] = user;
                result.ResultDictionary["name"] = user;
            }
            else if (query.StartsWith(user + "/picture")) result.Texture = new Texture2D(128, 128) { name = "picture-" + user };
            else result.Error = "Unknown path " + query;
            callback?.Invoke(result);
        }

        public static class Canvas
        {
            /// <summary>Payments are not available here: every one is answered unpaid.</summary>
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                var result = new Result { Error = "Payment not completed: unpaid", RawResult = "{\"product\":\"" + product + "\",\"quantity\":" + quantity + ",\"status\":\"unpaid\"}" };
                callback?.Invoke(result);
            }
        }
    }
}

namespace Facebook.Unity.Example
{
    using UnityEngine;

    /// <summary>The example menus' base: draws GetGui's controls each OnGUI and shows the last result.</summary>
    public abstract class MenuBase : MonoBehaviour
    {
        protected string LastResponse = string.Empty;

        protected abstract void GetGui();

        protected void OnGUI()
        {
            GetGui();
            if (LastResponse != string.Empty) GUILayout.Label("Result: " + LastResponse);
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
            GUILayout.EndHorizontal();
        }

        protected bool Button(string label) { return GUILayout.Button(label); }

        protected void HandleResult(IResult result)
        {
            LastResponse = result == null ? "Null Response" : !string.IsNullOrEmpty(result.Error) ? "Error: " + result.Error : result.RawResult;
            Debug.Log(LastResponse);
        }
    }
}

namespace Facebook.MiniJSON
{
    /// <summary>Only the namespace is used (a using in the Pay example); nothing is called.</summary>
    public static class Json { }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>
    /// The body is empty, so the camera is neither panned nor zoomed, unlike the ProCamera2D
    /// component, which moves it from touch and mouse input.
    /// </summary>
    public class ProCamera2DPanAndZoom : UnityEngine.MonoBehaviour { }
}
