/*
 * Implements Unity IAP's IStoreListener. When the store reports success, OnInitialized keeps the
 * controller and the extension provider. IsInitialized checks both before InitiatePurchase looks
 * up a product by id and starts the purchase. Subclasses fill in InitializePurchasing and may
 * override ProcessPurchase.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Base of the in-app purchase controller: keeps the store after initialisation and starts
/// purchases.
/// </summary>
public class IAPControllerBase : MessageCenterListener, IStoreListener
{
    protected IStoreController m_StoreController;
    protected IExtensionProvider m_StoreExtensionProvider;
    protected ProductCatalog catalog;

    public bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public virtual void InitializePurchasing()
    {
    }

    public void InitiatePurchase(string productId)
    {
        if (!IsInitialized())
        {
            Debug.Log("InitiatePurchase FAIL. Not initialized.");
            return;
        }
        Product product = m_StoreController.products.WithID(productId);
        if (product != null && product.availableToPurchase)
        {
            m_StoreController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("InitiatePurchase FAIL. Product " + productId + " not found or not available");
        }
    }

    public virtual PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Complete tells the store the purchase is finished, so the store does not deliver it
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Both fields stay null, so IsInitialized remains false and each later InitiatePurchase
        // only logs.
        Debug.Log("OnInitializeFailed: " + error);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        Debug.Log("OnPurchaseFailed: " + (product != null ? product.definition.id : "") + " " + reason);
    }
}
