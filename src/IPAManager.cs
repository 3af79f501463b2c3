/*
 * Sells three consumable diamond packs through Unity IAP and adds diamonds to the player's profile
 * when a purchase succeeds. Start registers each pack under its display-name id, with separate
 * Google Play and Apple App Store product ids. It then passes this object to
 * UnityPurchasing.Initialize as the store listener. Once OnInitialized has stored the controller,
 * TryingToBuyDiamond starts a purchase by index into the same name array. The store answers
 * through ProcessPurchase, which adds diamonds, saves and fires SuccessAction, or through
 * OnPurchaseFailed, which sets ErrorMessageToDisplay and fires FailedAction.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Events;

/// <summary>
/// アプリ内課金を管理するためのクラス
/// </summary>
public class IPAManager : MonoBehaviour, IStoreListener
{
    private const string DiamondOfTenPieces = "dia10";
    private const string DiamondOfTwentyFivePieces = "dia25";
    private const string DiamondOfFiftyPieces = "dia50";
    /// <summary>
    /// Set only in OnInitialized, so it is null until store initialization succeeds;
    /// TryingToBuyDiamond must not be called before then.
    /// </summary>
    private IStoreController controller;
    private IExtensionProvider extensions;

    // 購入完了後に適用する手続き
    public UnityAction SuccessAction;

    // 購入失敗時に適用する手続き
    public UnityAction FailedAction;

    // 購入失敗時に表示するメッセージ
    public string ErrorMessageToDisplay;


    /// <summary>
    /// Cross-store product ids, used by the builder, by TryingToBuyDiamond and by ProcessPurchase
    /// alike; indexes 0, 1 and 2 are the 10, 25 and 50 diamond packs, so this order decides which
    /// index buys which pack.
    /// </summary>
    private string[] ItemIdentificationNames = new string[]
    {
        "ダイヤ10個", // 0
        "ダイヤ25個", // 1
        "ダイヤ50個",  // 2
    };

    private void Start()
    {
        // The standard purchasing module chooses the platform store at runtime; every product must
        // be added to this builder before Initialize is called.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // アプリケーション内課金の対象となるアイテムを登録する
        builder.AddProduct(ItemIdentificationNames[0], ProductType.Consumable,
            new IDs
            {
                { DiamondOfTenPieces, GooglePlay.Name },
                { "jp.braritor.lastsaga.dia10", AppleAppStore.Name },
            }
        );
        
        builder.AddProduct(ItemIdentificationNames[1], ProductType.Consumable, new IDs
            {
                { DiamondOfTwentyFivePieces, GooglePlay.Name },
                { "jp.braritor.lastsaga.dia25", AppleAppStore.Name },
            }
        );
        
        builder.AddProduct(ItemIdentificationNames[2], ProductType.Consumable, new IDs
            {
                { DiamondOfFiftyPieces, GooglePlay.Name },
                { "jp.braritor.lastsaga.dia50", AppleAppStore.Name },
            }
        );

        // アプリケーション内課金システムを初期化する
        UnityPurchasing.Initialize(this, builder);
    }

    public void TryingToBuyDiamond(int index)
    {
        // index must be 0 to 2, or the array lookup throws IndexOutOfRangeException; for example,
        // index 1 resolves the 25-diamond product, and the store then reports back through
        // ProcessPurchase or OnPurchaseFailed.
        Product item = controller.products.WithID(ItemIdentificationNames[index]);
        controller.InitiatePurchase(item);
    }

    /// <summary>
    /// Unity IAP calls this when initialization succeeds; keeping the controller is what makes
    /// TryingToBuyDiamond usable.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }
    
    /// <summary>
    /// Nothing is recorded here, so controller keeps its null value.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Each branch compares the purchased definition id ordinally with one name, adds that
        // pack's count and saves at once, so the credit is stored before Complete is returned.
        Debug.Log("ProcessPurchase");
        // 課金対象のInAppProductを取得する
        if (String.Equals(e.purchasedProduct.definition.id, ItemIdentificationNames[0], StringComparison.Ordinal))
        {
            Debug.Log("dia10購入");
            SingletonMonoBehaviour<DataManager>.Instance.Profile.DiamondNum += 10;
            SingletonMonoBehaviour<DataManager>.Instance.Save();
        }
        if (String.Equals(e.purchasedProduct.definition.id, ItemIdentificationNames[1], StringComparison.Ordinal))
        {
            Debug.Log("dia25購入");
            SingletonMonoBehaviour<DataManager>.Instance.Profile.DiamondNum += 25;
            SingletonMonoBehaviour<DataManager>.Instance.Save();
        }
        if (String.Equals(e.purchasedProduct.definition.id, ItemIdentificationNames[2], StringComparison.Ordinal))
        {
            Debug.Log("dia50購入");
            SingletonMonoBehaviour<DataManager>.Instance.Profile.DiamondNum += 50;
            SingletonMonoBehaviour<DataManager>.Instance.Save();
        }

        // 購入処理時、アイテムの購入をゲーム上でも反映させるため追加
        if (SuccessAction != null) SuccessAction();

        // Complete tells Unity IAP the consumable has been delivered, so the store finishes the
        // transaction instead of redelivering it.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // Only UserCancelled gets a player-facing message; every other listed reason stores its
        // enum name, and an unlisted reason throws before FailedAction can run.
        switch (p)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                ErrorMessageToDisplay = "PurchaseFailureReason.PurchasingUnavailable";
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                ErrorMessageToDisplay = "PurchaseFailureReason.ExistingPurchasePending";
                break;
            case PurchaseFailureReason.ProductUnavailable:
                ErrorMessageToDisplay = "PurchaseFailureReason.ProductUnavailable";
                break;
            case PurchaseFailureReason.SignatureInvalid:
                ErrorMessageToDisplay = "PurchaseFailureReason.SignatureInvalid";
                break;
            case PurchaseFailureReason.UserCancelled:
                ErrorMessageToDisplay = "購入をキャンセルしました";
                break;
            case PurchaseFailureReason.PaymentDeclined:
                ErrorMessageToDisplay = "PurchaseFailureReason.PaymentDeclined";
                break;
            case PurchaseFailureReason.DuplicateTransaction:
                ErrorMessageToDisplay = "PurchaseFailureReason.DuplicateTransaction";
                break;
            case PurchaseFailureReason.Unknown:
                ErrorMessageToDisplay = "PurchaseFailureReason.Unknown";
                break;
            default:
                throw new ArgumentOutOfRangeException("p", p, null);
        }

        // Runs after ErrorMessageToDisplay is set, so a handler can read the message.
        if (FailedAction != null) FailedAction();
    }
}
