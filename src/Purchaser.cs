/*
 * Connects the game to Unity IAP for a single non-consumable ad-removal product. Start begins
 * initialization when no store controller is held. On success, the controller and extension
 * provider go into static fields shared by every instance, and ownership is checked at once from
 * the product receipt. Buying, restoring and failure callbacks report ownership back through
 * GameController.AdRemovePurchased, and each public action first checks IsInitialized and only
 * logs if the store is not ready.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class Purchaser : MonoBehaviour, IStoreListener
{
    public static string adRemoveProductId = "jumpballinfinity.adremove";
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    void Start ()
    {
        //If Purchaser is not initialized, initialize it.
        if (m_StoreController == null)
        {
            // Static fields persist across scene loads, so a later instance skips initialization
            // once a controller is held.
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(adRemoveProductId, ProductType.NonConsumable);

        // Initialization is asynchronous and ends in OnInitialized or OnInitializeFailed on this
        // object.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both fields are assigned together in OnInitialized, so either both are set or neither
        // is.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    //Buy Ad Remove Product
    public void BuyAdRemove()
    {
        BuyProductID(adRemoveProductId);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring through the Apple extension runs only on iPhone and macOS players; other
        // platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback receives a success flag, while restored products themselves arrive
            // through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    //Restore Ad Remove
    public void RestoreAdRemove()
    {
        string productId = adRemoveProductId;

        if(!IsInitialized())
        {
            Debug.Log("RestoreAdRemove: Restore FAIL. Not initialized.");
            return;
        }
        var p = m_StoreController.products.WithID(productId);
        if (p != null)
        {
            // A receipt means the store reports the product as owned. Without one, ad removal is
            // switched off, so a lost purchase is reflected too.
            if (p.hasReceipt)
            {
                GameController.Instance.AdRemovePurchased(true);
                Debug.Log("RestoreAdRemove: Restore success.");
            }
            else
            {
                GameController.Instance.AdRemovePurchased(false);
                Debug.Log("RestoreAdRemove: Product not owned. Disabling AdRemove success.");
            }
        }
        else
        {
            Debug.Log("RestoreAdRemove: product is null.");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        //Store controllers
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Checking ownership right after initialization syncs the ad-removal state on every
        // launch.
        RestoreAdRemove();
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The comparison is ordinal, so the ID must match exactly, including case.
        if (string.Equals(args.purchasedProduct.definition.id, adRemoveProductId, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            //The Ad Remove was successfully purchased; grant this item to the player. 
            GameController.Instance.AdRemovePurchased(true);
        }
        else
        {
            // Unrecognized products are still reported Complete below, so the store does not
            // deliver them again.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        //Always return complete.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

        // A duplicate transaction means the product was already bought, so ownership is read again
        // from its receipt.
        if(failureReason == PurchaseFailureReason.DuplicateTransaction)
        {
            RestoreAdRemove();
        }
    }
}
