/*
 * Sells three consumable products through Unity IAP and turns each purchase into a counter stored
 * in PlayerPrefs. Start begins initialization only when no controller is set yet, because the
 * store controller and extension provider are static and shared. UnityPurchasing then calls
 * OnInitialized or OnInitializeFailed. The BuyPack methods go through BuyProductID, which needs
 * initialization to have finished, and the store answers with ProcessPurchase or OnPurchaseFailed.
 * RestorePurchases uses the Apple extension and acts only on iOS and macOS players.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;

public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set only in OnInitialized; both fields must be non-null for IsInitialized to return true.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public string PRODUCT_ID_1 = "com.oblatix.sincircus.megapack";
    public string PRODUCT_ID_2 = "com.oblatix.yougod.redrose";
    public string PRODUCT_ID_3 = "com.oblatix.yougod.greensphere";

    // Use this for initialization
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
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
        // All three products are registered as consumables, so each can be bought repeatedly.
        builder.AddProduct(PRODUCT_ID_1, ProductType.Consumable);
        builder.AddProduct(PRODUCT_ID_2, ProductType.Consumable);
        builder.AddProduct(PRODUCT_ID_3, ProductType.Consumable);

        // Initialization finishes asynchronously; until OnInitialized runs, buy and restore calls
        // only log a failure.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public
    void BuyPack1()
    {
        BuyProductID(PRODUCT_ID_1);
    }

    public void BuyPack2()
    {
        BuyProductID(PRODUCT_ID_2);
    }

    public void BuyPack3()
    {
        BuyProductID(PRODUCT_ID_3);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);

            // Unknown IDs and products the store reports as unavailable are logged and not bought.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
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

        // Restore is offered only on Apple players; other platforms log and return.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)

        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs whether the restore request succeeded.
            apple.RestoreTransactions((bool result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // IDs are compared ordinally, so case must match exactly. Pack 1 adds 30 to "Cross", pack
        // 2 adds 35 to "Red" and pack 3 adds 45 to "Green".
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_ID_1, StringComparison.Ordinal))
        {
            changeUi("Cross", 30);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_ID_2, StringComparison.Ordinal))
        {
            changeUi("Red", 35);
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_ID_3, StringComparison.Ordinal))
        {
            changeUi("Green", 45);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Complete is returned for every product, recognised or not, so the store finishes each
        // transaction right away.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    public void changeUi(string name, int number)
    {
        // A missing key reads as 0, so a first Red purchase stores 35 and a second stores 70.
        int purchase = PlayerPrefs.GetInt(name);
        purchase += number;
        PlayerPrefs.SetInt(name, purchase);
    }
}
