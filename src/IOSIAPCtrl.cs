/*
 * Sets up Unity IAP from a product catalog plus one extra non-consumable product, and answers
 * purchase and restore commands. Start initializes only while the base class's store controller is
 * null. Purchases then go through the base InitiatePurchase, and each processed purchase ends in
 * IOSUnlock, which stores an unlock flag and asks views to refresh. Restores run only on iPhone
 * and macOS players.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

#pragma warning disable 0618
public class IOSIAPCtrl : IAPControllerBase
{
    /// <summary>
    /// This catalog asset is optional, and when it is left empty the default catalog is loaded
    /// instead.
    /// </summary>
    public TextAsset productCatalog;
    static Action<bool> restoreCallback;
    void Awake()
    {
        msgids = new ushort[] {
            MessageConst.CMD_IOS_PAY_INIT, MessageConst.CMD_IOS_PAY_IAP,MessageConst.CMD_IOS_PAY_IAP_RESTORE
        };
        RegisterSelf(this, msgids);
        ConvertInstance();
    }
    void Start()
    {
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.CMD_IOS_PAY_INIT:
                break;
            case MessageConst.CMD_IOS_PAY_IAP:
                // The message must be a StringMessage whose value is the product id.
                InitiatePurchase((msg as StringMessage).value);
                break;
            case MessageConst.CMD_IOS_PAY_IAP_RESTORE:
                RestorePurchases();
                break;
        }
        return true;
    }
    /// <summary>
    /// 恢复购买
    /// </summary>
    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // iOS和OS X系列的恢复是通过AppStore
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only logs the result, and any restored items come back through
            // ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }
    public override PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Any non-null purchase unlocks, whatever the product id. Returning Complete tells the
        // store the transaction is finished, while null args leave it Pending.
        if (args != null)
        {
            //本游戏商品只有一个，就咱不用判断id
            Debug.Log(string.Format("IAPButton.ProcessPurchase(PurchaseEventArgs {0} - {1})", args, args.purchasedProduct.definition.id));
            IOSUnlock();
            return PurchaseProcessingResult.Complete;
        }
        else
        {
            return PurchaseProcessingResult.Pending;
        }
    }

    /// <summary>
    /// 解锁
    /// </summary>
    public void IOSUnlock()
    {
        // The flag is written to PlayerPrefs as 1 under "IOS_UNLOCK", so it persists across
        // sessions, and then views are told to refresh.
        PlayerPrefs.SetInt("IOS_UNLOCK", 1);
        SendMsg(new MessageBase(MessageConst.CMD_DS_NOTICE_VIEW_REFRESH));
        Debug.Log("IOSUnlock");
    }
    /// <summary>
    /// 初始化支付系统
    /// </summary>
    public override void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        // When this returns early, a catalog from a previous call is kept unchanged.
        if (productCatalog != null)
        {
            catalog = ProductCatalog.FromTextAsset(productCatalog);
            Debug.LogWarning("productCatalog !=null");
            Debug.LogWarning("productCatalog !=null" + catalog.allProducts.Count);
        }
        else
        {
            catalog = ProductCatalog.LoadDefaultCatalog();
        }

        var module = StandardPurchasingModule.Instance();
        //这个必须加上 确保编辑器下也可以模拟支付
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

        // 配置需要购买的商品和商品的一些信息
        var builder = ConfigurationBuilder.Instance(module);

        // A product with store-specific ids registers each id under its store name, and any other
        // product registers by its catalog id alone.
        foreach (var item in catalog.allProducts)
        {
            if (item.allStoreIDs.Count > 0)
            {
                var ids = new IDs();
                foreach (var store in item.allStoreIDs)
                {
                    ids.Add(store.id, store.store);
                }
                builder.AddProduct(item.id, item.type, ids);
            }
            else
            {
                builder.AddProduct(item.id, item.type);
            }
        }
        // The extra product is added after the catalog loop, always as NonConsumable.
        builder.AddProduct(ExtConfig.IOS_FREE_PRODUCT_ID, ProductType.NonConsumable);
        Debug.LogWarning("Initialize");
        // This class is the listener, so initialization results and ProcessPurchase calls come
        // back to it.
        UnityPurchasing.Initialize(this, builder);
    }
    void Update()
    {

    }
}
