/*
 * Handles in-app purchase callbacks for the "unlock_all_levels" product. Purchase and restore
 * callbacks check the receipt with Unity's CrossPlatformValidator, and a validated receipt holding
 * that product id sets AllLevelsUnlocked, saves and hides the buy button. m_IsRestore is shared
 * between the callbacks: purchase callbacks clear it, and restore callbacks return at once unless
 * it is set, which it is at start and after RestorePurchases on Apple platforms. Each outcome is
 * logged through GameManager.LogEvent, and user-facing results are shown through
 * MessageBoxFactory.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

public class IAPManager : Singleton<IAPManager>
{
    /// <summary>
    /// Optional; shown at start only while all levels are still locked, and hidden once a receipt
    /// for the unlock product validates.
    /// </summary>
    public Button BuyAllLevelsUnlockButton;
    /// <summary>
    /// Starts true, so restore callbacks that arrive before any purchase attempt are handled.
    /// </summary>
    private bool m_IsRestore = true;
    public Action IAPManagerReadyEvent;

    // Use this for initialization
    void Start()
    {
        if (BuyAllLevelsUnlockButton != null)
        {
            BuyAllLevelsUnlockButton.gameObject.SetActive(!Singleton<DataManager>.Instance.GameData.AllLevelsUnlocked);
        }
    }

    /// <summary>
    /// Returns true whenever the receipt validates, even if it holds no "unlock_all_levels" entry;
    /// the unlock itself happens only on a matching product id. An Apple receipt with several
    /// entries is walked in full.
    /// </summary>
    private bool validateProduct(Product i_Product)
    {
        bool validPurchase = false;

        // Built from the generated tangle data and Application.identifier, so a receipt issued for
        // another app identifier fails validation.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
            AppleTangle.Data(), Application.identifier);

        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            var result = validator.Validate(i_Product.receipt);
            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt.productID.Equals("unlock_all_levels"))
                {
                    Singleton<DataManager>.Instance.GameData.AllLevelsUnlocked = true;
                    Singleton<DataManager>.Instance.Save();
                    Debug.LogError("iAP: Validated - unlock_all_levels");
                    if (BuyAllLevelsUnlockButton != null)
                    {
                        BuyAllLevelsUnlockButton.gameObject.SetActive(false);
                    }
                }
            }

            // Reached only when Validate did not throw.
            validPurchase = true;
        }
        catch (IAPSecurityException)
        {
            Debug.LogError("iAP: OnPurchaseComplete-Invalid receipt, not unlocking content");
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseComplete-Null", "None", 0);
            validPurchase = false;
        }

        return validPurchase;
    }

    /// <summary>
    /// Clears m_IsRestore so later restore callbacks are ignored until RestorePurchases sets it
    /// again; a null product is only logged, and no message box is shown.
    /// </summary>
    public void OnPurchaseComplete(Product i_Product)
    {
        m_IsRestore = false;

        if (i_Product != null)
        {
            bool validPurchase = validateProduct(i_Product);

            if (validPurchase)
            {
                string invokeString =
                    string.Format(
                        "OnPurchaseCompleteButton - Product Id: {0} availableToPurchase: {1} hasReceipt: {2} transactionID: {3} metadata: {4}",
                        i_Product.definition.storeSpecificId,
                        i_Product.availableToPurchase,
                        i_Product.hasReceipt,
                        i_Product.transactionID, i_Product.metadata.localizedPrice);
                Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseComplete",
                    invokeString, 0);

                // The unlock offer box is closed before the confirmation box is shown.
                Singleton<MessageBoxFactory>.Instance.Close(Singleton<MessageBoxFactory>.Instance
                    .AllLevelsUnlockMessageBox);
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("All Levels Unlocked");
            }
        }
        else
        {
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseComplete-Null", "None", 0);
            Debug.LogError("iAP: OnPurchaseComplete-Null");
        }
    }

    /// <summary>
    /// Also clears m_IsRestore. In the logged text the failure reason is argument {5} but appears
    /// first.
    /// </summary>
    public void OnPurchaseFailed(Product i_Product, PurchaseFailureReason i_Reason)
    {
        m_IsRestore = false;

        if (i_Product != null)
        {
            string invokeString =
                string.Format(
                    "OnPurchaseFailed Reason: {5}, Product Id: {0} availableToPurchase: {1} hasReceipt: {2} transactionID: {3} metadata: {4}",
                    i_Product.definition.storeSpecificId,
                    i_Product.availableToPurchase,
                    i_Product.hasReceipt,
                    i_Product.transactionID, i_Product.metadata.localizedPrice, i_Reason.ToString());
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseFailed", invokeString, 0);
            Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Purchase Failed");
        }
        else
        {
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseFailed-Null", "None", 0);
            Debug.LogError("OnPurchaseFailed-Null");
        }
    }

    /// <summary>
    /// Example: after a purchase attempt clears m_IsRestore, restore results are dropped here until
    /// RestorePurchases runs on an Apple platform.
    /// </summary>
    public void OnPurchaseRestoreComplete(Product i_Product)
    {
        if (m_IsRestore == false)
        {
            return;
        }

        if (i_Product != null)
        {
            bool validPurchase = validateProduct(i_Product);

            // An invalid receipt shows no message; validateProduct has already logged it.
            if (validPurchase)
            {
                string invokeString =
                    string.Format(
                        "OnPurchaseRestored - Product Id: {0} availableToPruchase: {1} hasReceipt: {2} transactionID: {3} metadata: {4}",
                        i_Product.definition.storeSpecificId,
                        i_Product.availableToPurchase,
                        i_Product.hasReceipt,
                        i_Product.transactionID, i_Product.metadata.localizedPrice);
                Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseRestoreComplete",
                    invokeString, 0);

                Singleton<MessageBoxFactory>.Instance.Close(Singleton<MessageBoxFactory>.Instance
                    .AllLevelsUnlockMessageBox);
                Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Purchase Restored");
            }
        }
        else
        {
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseRestoreComplete-Null", "None", 0);
            Debug.LogError("iAP: OnPurchaseRestoreComplete-Null");
        }
    }

    /// <summary>
    /// Same restore guard as above; failures are logged and reported to the user only while a
    /// restore is expected.
    /// </summary>
    public void OnPurchaseRestoredFailed(Product i_Product, PurchaseFailureReason i_Reason)
    {
        if (m_IsRestore == false)
        {
            return;
        }

        if (i_Product != null)
        {
            string invokeString =
                string.Format(
                    "OnPurchaseRestoredFailed Reason: {5}, Product Id: {0} availableToPruchase: {1} hasReceipt: {2} transactionID: {3} metadata: {4}",
                    i_Product.definition.storeSpecificId,
                    i_Product.availableToPurchase,
                    i_Product.hasReceipt,
                    i_Product.transactionID, i_Product.metadata.localizedPrice, i_Reason.ToString());
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseRestoredFailed",
                invokeString, 0);
            Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Purchase Restore Failed");
        }
        else
        {
            Singleton<GameManager>.Instance.LogEvent("iAP", "OnPurchaseRestoredFailed-Null", "None", 0);
            Debug.LogError("OnPurchaseRestoredFailed-Null");
        }
    }

    /// <summary>
    /// On iOS, macOS and tvOS this only sets the flag and shows a message; on other platforms it
    /// does nothing. Results arrive later through the restore callbacks above.
    /// </summary>
    public void RestorePurchases()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            m_IsRestore = true;

            Singleton<MessageBoxFactory>.Instance.ShowInfoMessageBox("Restoring Purchases...");
        }
    }
}
