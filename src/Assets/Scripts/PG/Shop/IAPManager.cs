/*
 * Sets up Unity IAP with one non-consumable product per unlockable unit, plus consumable continue
 * and stamina products, and writes purchases into the save data. Start registers the products and
 * starts store initialization. OnInitialized keeps the controller and replays validated receipts,
 * which unlocks units already owned. The static Purchase raises a raycast block and stores one
 * pending callback. ProcessPurchase or OnPurchaseFailed later reaches CallbackPurchaseResult,
 * which lowers the block and calls that callback once. The enum entries before Max, the productID
 * strings and addStoneNum line up by index.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : Singleton<IAPManager>, IStoreListener {
    //================================================
    //  Params
    //================================================
    public enum ProductID
	{
		Hiyoko_0011,
		Hiyoko_0012,
		Hiyoko_0013,
		Hiyoko_0014,
		Hiyoko_0015,
		Hiyoko_0016,
		Hiyoko_0017,
		Hiyoko_0018,
		Hiyoko_0020,
		Hiyoko_0021,
		Hiyoko_0022,
		Hiyoko_0024,
		Hiyoko_0025,
		Hiyoko_0027,
		Hiyoko_0028,
		Hiyoko_0029,
		Hiyoko_0032,
		Hiyoko_0033,
		Hiyoko_0034,
		Hiyoko_0035,
		Hiyoko_0037,
		Hiyoko_0038,
		Hiyoko_0039,
		Hiyoko_0040,
		Hiyoko_0041,
		Hiyoko_0042,
		Hiyoko_0043,
		Hiyoko_0044,
		Hiyoko_0045,
		Hiyoko_0046,
		Hiyoko_0047,
		Hiyoko_0048,
		Hiyoko_0049,
		Max,

        Continue = Max,
        Stamina,
        All,
    }

	/// <summary>
	/// Store product IDs; entry i belongs to enum value i.
	/// </summary>
	static readonly string[] productID =
	{
		"hiyoko_0011",
		"hiyoko_0012",
		"hiyoko_0013",
		"hiyoko_0014",
		"hiyoko_0015",
		"hiyoko_0016",
		"hiyoko_0017",
		"hiyoko_0018",
		"hiyoko_0020",
		"hiyoko_0021",
		"hiyoko_0022",
		"hiyoko_0024",
		"hiyoko_0025",
		"hiyoko_0027",
		"hiyoko_0028",
		"hiyoko_0029",
		"hiyoko_0032",
		"hiyoko_0033",
		"hiyoko_0034",
		"hiyoko_0035",
		"hiyoko_0037",
		"hiyoko_0038",
		"hiyoko_0039",
		"hiyoko_0040",
		"hiyoko_0041",
		"hiyoko_0042",
		"hiyoko_0043",
		"hiyoko_0044",
		"hiyoko_0045",
		"hiyoko_0046",
		"hiyoko_0047",
		"hiyoko_0048",
		"hiyoko_0049",
	};

	/// <summary>
	/// The unit unlocked by the product at the same index, for example index 8 unlocks unit 20.
	/// </summary>
	static readonly int[] addStoneNum =
	{
		11,
		12,
		13,
		14,
		15,
		16,
		17,
		18,
		20,
		21,
		22,
		24,
		25,
		27,
		28,
		29,
		32,
		33,
		34,
		35,
		37,
		38,
		39,
		40,
		41,
		42,
		43,
		44,
		45,
		46,
		47,
		48,
		49,
	};

    static readonly string productIDContinue = "continue_001";
    static readonly string productIDStamina = "stamina_001";

    //================================================
    //  Variables
    //================================================
    [SerializeField]
    private UnityEngine.UI.Image m_UIRaycastBlock = null;

    /// <summary>
    /// Stays null until OnInitialized, and Purchase_ returns false while it is.
    /// </summary>
    private IStoreController m_Controller = null;
    private IExtensionProvider m_Extension = null;
    /// <summary>
    /// Holds only one pending callback, so a second Purchase before a result replaces the first.
    /// </summary>
    private UnityEngine.Events.UnityAction<bool> m_CallbackPurchaseResult = null;

    //================================================
    //  Functions
    //================================================
    static public ProductID GetProductIDFromUnitID(int unitID)
    {
        // Linear scan over the 33 unit products. For example, unitID 20 matches index 8 and gives
        // Hiyoko_0020, while unitID 19 matches nothing and gives All.
        for (int i = 0; i <= (int)ProductID.Max - 1; i++)
        {
            if (addStoneNum[i] == unitID)
            {
                return (ProductID)i;
            }
        }
        return ProductID.All;
    }

    //初期化　ユニット追加などProductIDの追加はここ。登録しないと購入不可
    private void Start()
    {
        //レシートを送信している間の操作block
        m_UIRaycastBlock.enabled = false;
        //IAPの設定
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach(var str in productID)
        {
            // As non-consumables these keep a receipt in the store, which OnInitialized replays to
            // restore unlocks.
            builder.AddProduct(str, ProductType.NonConsumable);
        }
        builder.AddProduct(productIDContinue, ProductType.Consumable);
        builder.AddProduct(productIDStamina, ProductType.Consumable);

        // レシート検証用のkeyを登録
        var googlePlayTangleData = System.Convert.ToBase64String(GooglePlayTangle.Data());
        // Passes the GooglePlayTangle key data, Base64-encoded, for Google Play receipt checks.
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey(googlePlayTangleData);

        // Runs asynchronously; the result arrives through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    //初期化成功
    public void OnInitialized(IStoreController controller, IExtensionProvider extension)
    {
        m_Controller = controller;
        m_Extension = extension;

        //非消費型商品が購入済みか確認
        foreach(var p in m_Controller.products.all)
        {
            // Each validated receipt goes through PurchaseSuccess, which unlocks and saves. With
            // no pending callback, that only lowers the raycast block.
            if(p.hasReceipt && IsValidReceipt(p.receipt))
            {
                PurchaseSuccess(p.definition.id);
            }
        }
    }

    //レシートの署名を検証する
    private bool IsValidReceipt(string receipt)
    {
        // A bad signature throws IAPSecurityException and yields false; other exceptions are not
        // caught here.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        try
        {
            validator.Validate(receipt);
            return true;
        }
        catch(IAPSecurityException)
        {
            return false;
        }
    }

    //初期化失敗
    public void OnInitializeFailed(InitializationFailureReason reason)
    {

    }

    //指定の商品に対して現地通貨で表示された値段を取得する．
    static public string GetLocalizedPriceString(ProductID id)
    {
        return Singleton<IAPManager>.GetInstance().GetLocalizedPriceString_(id);
    }
    private string GetLocalizedPriceString_(ProductID id)
    {
        // Needs m_Controller set and an id below Max, since the index goes straight into
        // productID.
        return m_Controller.products.WithID(productID[(int)id]).metadata.localizedPriceString;
    }

    static public void Purchase(ProductID id, UnityEngine.Events.UnityAction<bool> callback)
    {
        // The block goes up before the purchase starts. Every outcome ends in
        // CallbackPurchaseResult, which lowers it, including an immediate failure below.
        Singleton<IAPManager>.GetInstance().m_UIRaycastBlock.enabled = true;
        Singleton<IAPManager>.GetInstance().m_CallbackPurchaseResult = callback;
        if (!Singleton<IAPManager>.GetInstance().Purchase_(id))
        {
            Singleton<IAPManager>.GetInstance().CallbackPurchaseResult(false);
        }
    }

    //商品購入開始
    public bool Purchase_(ProductID id)
    {
        if (m_Controller == null) return false;

        Product product;
        // Stamina and Max (equal to Continue) map to the consumable IDs; every other value indexes
        // productID.
        if (id == ProductID.Stamina)
        {
            product = m_Controller.products.WithID(productIDStamina);
        }
        else if (id == ProductID.Max)
        {
            product = m_Controller.products.WithID(productIDContinue);
        }
        else
        {
            product = m_Controller.products.WithID(productID[(int)id]);
        }

        // WithID gives null for an ID that Start did not register.
        if (product == null) return false; 
        if (!product.availableToPurchase) return false;

        // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
        m_Controller.InitiatePurchase(product);
        return true;
    }

    //商品購入成功
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // レシートの検証用クラス
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
        // Stays true unless Validate throws.
        bool succeeded = true;
        try
        {
            // レシートの検証
            validator.Validate(args.purchasedProduct.receipt);
        }
        catch(IAPSecurityException)
        {
            // 署名が正しくない場合は Exception が発生する
            succeeded = false;
        }
        // 検証成功の場合はロック解除
        if(succeeded)
        {
            PurchaseSuccess(args.purchasedProduct.definition.id);
        }
        else
        {
            CallbackPurchaseResult(false);
        }

        // Returns Complete even when validation fails, so the store treats the transaction as
        // finished either way.
        return PurchaseProcessingResult.Complete;
    }

    //商品購入失敗
    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        CallbackPurchaseResult(false);
    }

    void CallbackPurchaseResult(bool tf)
    {
        m_UIRaycastBlock.enabled = false;
        // The callback is cleared after one call, so a later result cannot reach an earlier
        // caller.
        if (m_CallbackPurchaseResult == null) return;
        m_CallbackPurchaseResult(tf);
        m_CallbackPurchaseResult = null;
    }

    void PurchaseSuccess(string id)
    {
        var saveData = SaveDataManager.GetSaveData();
        bool success = false;

        // For example, id "hiyoko_0020" matches index 8 and unlocks unit 20. An id that matches
        // none leaves success false unless it is a consumable ID.
        for (int i = 0; i <= (int)ProductID.Max-1; i++)
        {
            if (id != productID[i]) continue;

            success = true;
            saveData.GetUnit( addStoneNum[i] ).Unlock();
            break;
        }

        if (id == productIDContinue) success = true;
        if (id == productIDStamina) success = true;

        // Saves for every id, matched or not.
        SaveDataManager.Save();

        CallbackPurchaseResult(success);
    }

    static public void Restore()
    {
        // Runs only on iPhone; on other platforms the call does nothing. Restored non-consumables
        // come back through ProcessPurchase.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Singleton<IAPManager>.GetInstance().m_UIRaycastBlock.enabled = true;

            // Apple App Store で商品を復元します
            Singleton<IAPManager>.GetInstance().m_Extension.GetExtension<IAppleExtensions>().RestoreTransactions(
                (result) =>
                {
                    // The block comes down for either result, but the confirmation dialog opens
                    // only on success.
                    Singleton<IAPManager>.GetInstance().m_UIRaycastBlock.enabled = false;

                    if (result)
                    {
                        //---OK Dialog表示させる
                        CommonUIManager.OpenConfirmWindowOK(MasterDBManager.GetLocalText(TextTag.HOME_MENU_RESTORE_TITLE), MasterDBManager.GetLocalText(TextTag.HOME_MENU_RESTORE_TEXT), null);
                    }
                    else
                    {
                        //「Restore purchases process failed.
                    }
                });
        }
    }
}
