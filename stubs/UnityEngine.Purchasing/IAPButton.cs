// Stand-in for Unity IAP's codeless IAPButton (UnityEngine.Purchasing): the billing stand-in, which never pays; every purchase fails as declined.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Awake() => GetComponent<Button>().onClick.AddListener(PurchaseProduct);

        // The store answers unpaid.
        void PurchaseProduct()
        {
            Debug.Log("Purchase of " + productId + ": unpaid");
            // The failure comes at once, inside the click, with a product that carries only its
            // id; in Unity IAP the store answers later.
            onPurchaseFailed.Invoke(new Product(new ProductDefinition(productId)), PurchaseFailureReason.PaymentDeclined);
        }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) => this.definition = definition;

        public ProductDefinition definition { get; }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id) => this.id = id;

        public string id { get; }
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }
}
