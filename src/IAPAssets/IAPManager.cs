/*
 * Exposes in-app purchasing to the game through a singleton that sits on the same GameObject as
 * IAPStore. Awake hands the configured packs to the store, subscribes private relays to the
 * store's callbacks, and starts store initialization if it has not already run. Purchases and
 * restores are passed to the store. Their results come back through the relays, which log them and
 * raise them again on this class's public actions. IAPPack holds one product's configuration.
 */
using System;
using System.Collections.Generic;
using IAPAssets;
using UnityEngine;

namespace IAPAssets
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(IAPStore))]
    public class IAPManager : Singleton<IAPManager>
    {
        /// <summary>
        /// Raised with the product key and a formatted failure message.
        /// </summary>
        public Action<string, string> OnPurchaseFailed;
        /// <summary>
        /// Raised with the product key and the pack's receiveCoin value.
        /// </summary>
        public Action<string, int> OnPurchaseSuccessed;

        [HideInInspector] public List<IAPPack> listProducts = new List<IAPPack>();
        public Action<bool> OnTransactionsRestored;

        private IAPStore m_IAPStore;

        public override void Awake()
        {
            base.Awake();
            m_IAPStore = GetComponent<IAPStore>();
            // This must run before InitializePurchasing, which reads the dictionary built here.
            // Two packs with the same idProduct make Dictionary.Add throw.
            m_IAPStore.SetListProduct(listProducts);

            m_IAPStore.OnFailed += PurchaseFailedInfo;
            m_IAPStore.OnSuccessed += PurchaseSuccessInfo;
            // Plain assignment replaces whatever restore handler the store already held.
            m_IAPStore.OnTransactionsRestored = RestoreResult;
            if (m_IAPStore.storeController == null) m_IAPStore.InitializePurchasing();
        }

        public void BuyProductID(string productId)
        {
            m_IAPStore.BuyProductID(productId);
        }

        IAPPack Find(string productId)
        {
            var count = listProducts.Count;
            for (var i = 0; i < count; i++)
                if (listProducts[i].idProduct == productId)
                    return listProducts[i];
            return null;
        }

        /// <summary>
        /// Returns a new list, empty when no pack has the given shop type, so callers can change it
        /// without touching listProducts.
        /// </summary>
        public List<IAPPack> ListPack(ShopType type)
        {
            var tempList = new List<IAPPack>();
            var max = listProducts.Count;
            for (var i = 0; i < max; i++)
                if (listProducts[i].shop == type)
                    tempList.Add(listProducts[i]);
            return tempList;
        }

        void PurchaseFailedInfo(string idPack, string error)
        {
            if (OnPurchaseFailed != null) OnPurchaseFailed(idPack, error);
            Debug.Log("PurchaseFailedInfo: " + error);
        }

        void RestoreResult(bool result)
        {
            if (OnTransactionsRestored != null) OnTransactionsRestored(result);
            Debug.Log("RestoreResult: " + result);
        }

        void PurchaseSuccessInfo(string idPack, int coin)
        {
            if (OnPurchaseSuccessed != null) OnPurchaseSuccessed(idPack, coin);
            Debug.Log("PurchaseSuccessInfo: " + coin);
        }

        public void RestorePurchases()
        {
            m_IAPStore.RestorePurchases();
        }

        public override void OnDestroy()
        {
            m_IAPStore.OnFailed -= PurchaseFailedInfo;
            m_IAPStore.OnSuccessed -= PurchaseSuccessInfo;
        }
    }

    [Serializable]
    public class IAPPack
    {
        [Tooltip("Description for this pack")] public string name;

        /// <summary>
        /// idProduct is the key used for lookups and passed to AddProduct. The per-store IDs below
        /// map it to each store's own product.
        /// </summary>
        [Header("Important: This is the key to buy")]
        public string idProduct;

        [Header("Pack's Id")] public string idPackIos;
        public string idPackAndroid;
        public string idPackAmazon;

        [Tooltip("Users will be received coin/gem when purchase is successfully")] [Space(10)]
        public int receiveCoin;

        public int salePercent;
        public UnityEngine.Purchasing.ProductType type;
        public ShopType shop;

        public IAPPack()
        {
            idProduct = string.Empty;
            type = UnityEngine.Purchasing.ProductType.Consumable;
            idPackIos = string.Empty;
            idPackAndroid = string.Empty;
            idPackAmazon = string.Empty;
        }

        public IAPPack(string idproduct, UnityEngine.Purchasing.ProductType type, string idandroid = "",
            string idios = "", string idamazon = "")
        {
            idProduct = idproduct;
            this.type = type;
            idPackIos = idios;
            idPackAndroid = idandroid;
            idPackAmazon = idamazon;
        }

        /// <summary>
        /// Stays null until the store finishes initializing and fills it with the localized price
        /// string. It becomes empty when the store has no such product.
        /// </summary>
        public string LocalPrice { get; set; }
    }
}
