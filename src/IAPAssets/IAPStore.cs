/*
 * Wraps Unity IAP: builds a product catalog from IAPPack entries, initializes purchasing, and
 * turns its callbacks into the OnFailed, OnSuccessed and OnTransactionsRestored actions.
 * SetListProduct must be called first, since initialization, price lookup and purchase handling
 * all read the dictionary it builds. UnityPurchasing.Initialize finishes asynchronously. Buying
 * and restoring only work once OnInitialized has stored the controller and extension provider, and
 * localized prices are copied into the packs at that point.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace IAPAssets
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(IAPManager))]
    public class IAPStore : MonoBehaviour, IStoreListener
    {
        public IStoreController storeController;
        public Action<string, string> OnFailed;
        public Action<string, int> OnSuccessed;

        public Action<bool> OnTransactionsRestored;
        /// <summary>
        /// Static, so it is shared by every instance. IsInitialized also requires it to be set.
        /// </summary>
        private static IExtensionProvider m_StoreExtensionProvider;

        private Dictionary<string, IAPPack> m_ListProducts;

        public void SetListProduct(List<IAPPack> list)
        {
            m_ListProducts = new Dictionary<string, IAPPack>();
            for (var i = 0; i < list.Count; i++) m_ListProducts.Add(list[i].idProduct, list[i]);
        }

        public IAPPack GetPack(string idProduct)
        {
            // The indexer throws KeyNotFoundException for a key that was not in the list given to
            // SetListProduct.
            return m_ListProducts[idProduct];
        }

        public string GetLocalPrice(string idPack)
        {
            // Needs storeController to be set. WithID gives null for an unknown ID, which yields
            // an empty string.
            var product = storeController.products.WithID(idPack);
            if (product != null)
                return product.metadata.localizedPriceString;
            return string.Empty;
        }

        public void InitializePurchasing()
        {
            if (IsInitialized()) return;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var item in m_ListProducts)
            {
                var entry = item.Value;
                // Each ID is registered under its store's name, so the same key resolves to
                // idPackIos on the App Store, idPackAndroid on Google Play and idPackAmazon on
                // Amazon.
                var resultIds = new IDs
                {
                    {entry.idPackIos, AppleAppStore.Name},
                    {entry.idPackAndroid, GooglePlay.Name},
                    {entry.idPackAmazon, AmazonApps.Name}
                };
                builder.AddProduct(item.Key, entry.type, resultIds);
            }

            // Returns before setup ends. The outcome arrives later in OnInitialized or
            // OnInitializeFailed.
            UnityPurchasing.Initialize(this, builder);
        }

        private bool IsInitialized()
        {
            return storeController != null && m_StoreExtensionProvider != null;
        }

        public void BuyProductID(string productId)
        {
            try
            {
                if (IsInitialized())
                {
                    var product = storeController.products.WithID(productId);

                    if (product != null && product.availableToPurchase)
                    {
                        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                        storeController.InitiatePurchase(product);
                    }
                    else
                    {
                        Debug.Log(
                            "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    }
                }
                else
                {
                    // Starts initialization but does not queue the purchase, so the caller has to
                    // call BuyProductID again once the store is ready.
                    InitializePurchasing();
                    Debug.Log("BuyProductID FAIL. Not initialized.");
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed, so no failure callback is raised for it.
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
            }
        }

        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            // The Windows Store branch passes no callback, so OnTransactionsRestored is not raised
            // from it.
            if (Application.platform == RuntimePlatform.WSAPlayerX86 ||
                Application.platform == RuntimePlatform.WSAPlayerX64 ||
                Application.platform == RuntimePlatform.WSAPlayerARM)
                m_StoreExtensionProvider.GetExtension<IMicrosoftExtensions>().RestoreTransactions();
            else if (Application.platform == RuntimePlatform.IPhonePlayer ||
                     Application.platform == RuntimePlatform.OSXPlayer ||
                     Application.platform == RuntimePlatform.tvOS)
                m_StoreExtensionProvider.GetExtension<IAppleExtensions>()
                    .RestoreTransactions(OnTransactionsRestored);
            else if (Application.platform == RuntimePlatform.Android &&
                     StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
                m_StoreExtensionProvider.GetExtension<ISamsungAppsExtensions>()
                    .RestoreTransactions(OnTransactionsRestored);
            else if (Application.platform == RuntimePlatform.Android &&
                     StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
                m_StoreExtensionProvider.GetExtension<IMoolahExtension>().RestoreTransactionID(
                    restoreTransactionIDState => { 
            // Reports success for any state other than RestoreFailed and NotKnown.
            OnTransactionsRestored(restoreTransactionIDState !=
                                   RestoreTransactionIDState.RestoreFailed
                                   && restoreTransactionIDState != RestoreTransactionIDState.NotKnown); });
            else
            {
                // Unsupported platforms report a failed restore straight away.
                OnTransactionsRestored(false);
                Debug.LogWarning(Application.platform +
                                 " is not a supported platform for the Codeless IAP restore button");
            }
        }

        void InitLocalPrice()
        {
            var count = m_ListProducts.Count;
            foreach (var item in m_ListProducts)
            {
                var entry = item.Value;
                var idProduct = entry.idProduct;
                // IAPPack is a class, so this writes into the same objects held in
                // IAPManager.listProducts.
                entry.LocalPrice = GetLocalPrice(idProduct);
            }
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");
            storeController = controller;
            m_StoreExtensionProvider = extensions;
            InitLocalPrice();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            Debug.Log("ProcessPurchase finish: " + args.purchasedProduct.definition.id);
            var iapId = args.purchasedProduct.definition.id;
            // Throws if the store reports a product ID that is not in the dictionary.
            var itemData = GetPack(iapId);
            if (OnSuccessed != null) OnSuccessed(iapId, itemData.receiveCoin);
            // Complete tells Unity IAP the transaction is finished, so it is not delivered again.
            // The reward must therefore be granted by the OnSuccessed handlers.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            // The message names the store-specific ID, while the callback below receives the
            // shared key.
            var message = string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason);
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                product.definition.storeSpecificId, failureReason));

            var iapId = product.definition.id;
            var itemData = GetPack(iapId);
            if (OnFailed != null) OnFailed(iapId, message);
        }
    }
}
