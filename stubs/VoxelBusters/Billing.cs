// Stands in for CPNP billing. Prices are not looked up anywhere: a product's LocalizedPrice is "$" + (0.99 + its index in the requested array), e.g. $0.99, $1.99, $2.99.
// Purchases always answer unpaid (FAILED, "Payment not completed").
using System.Globalization;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState { PURCHASED, FAILED }

    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public string LocalizedPrice { get; set; }

        public BillingProduct(string name, string productIdentifier, bool isConsumable)
        {
            ProductIdentifier = productIdentifier;
        }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public string Error { get; set; }
    }

    public class Billing
    {
        public delegate void RequestForBillingProductsCompletion(BillingProduct[] _products, string _error);
        public delegate void BuyProductCompletion(BillingTransaction _transaction);

        public static event RequestForBillingProductsCompletion DidFinishProductsRequest;
        public static event BuyProductCompletion DidFinishProductPurchase;

        public void RequestForBillingProducts(BillingProduct[] products)
        {
            for (int i = 0; i < products.Length; i++)
                products[i].LocalizedPrice = "$" + (0.99 + i).ToString("0.00", CultureInfo.InvariantCulture);
            // The event is raised synchronously inside this call, whereas the plugin raises it
            // later, once the store has answered.
            if (DidFinishProductsRequest != null) DidFinishProductsRequest(products, null);
        }

        public void BuyProduct(BillingProduct product)
        {
            var transaction = new BillingTransaction { ProductIdentifier = product.ProductIdentifier };
            transaction.TransactionState = eBillingTransactionState.FAILED;
            transaction.Error = "Payment not completed";
            if (DidFinishProductPurchase != null) DidFinishProductPurchase(transaction);
        }
    }
}
