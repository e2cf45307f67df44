// Stand-in for Unity IAP (UnityEngine.Purchasing and .Security). No store is reachable and no store
// key is present: a purchase always fails unpaid, and the receipt validator refuses every receipt.
// The tangle classes are placeholders that hold no key.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class ProductMetadata
    {
        public string localizedPrice => "0";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase => true;
        public bool hasReceipt => receipt != null;
        public string transactionID => null;
        public string receipt { get; internal set; }
    }

    [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
    [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

    /// <summary>
    /// The purchase button of a scene: a click asks the store, which answers that the payment was
    /// declined.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete;
        public OnPurchaseFailedEvent onPurchaseFailed;

        void Awake() => GetComponent<Button>().onClick.AddListener(Purchase);

        void Purchase()
        {
            var product = new Product { definition = new ProductDefinition { id = productId, storeSpecificId = productId } };
            Console.WriteLine("Store: purchase of " + productId + " declined");
            onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        /// <summary>No store key is present, so no receipt can be validated.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("No store key: the receipt cannot be validated");
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() => new byte[0];
    }

    public static class AppleTangle
    {
        public static byte[] Data() => new byte[0];
    }
}
