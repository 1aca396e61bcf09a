using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// In-app purchases through the billing plugin, shown in the store popup it lives with; the first
/// instance survives scene loads.
/// </summary>
public class IAPController : MonoBehaviour
{
    public static IAPController Instance { get; private set; }
    public static bool purchaseInProgress;

    public StorePopup StorePopup;
    private BillingProduct[] products = new BillingProduct[0];

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Billing.DidFinishProductsRequest += OnProductsRequest;
            Billing.DidFinishProductPurchase += OnPurchase;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        if (Instance != this) return;
        products = StorePopup.ItemsList.ConvertAll(i => new BillingProduct(i.i_name, i.i_id, i.i_isConsumable)).ToArray();
        NPBinding.Billing.RequestForBillingProducts(products);
    }

    private void OnProductsRequest(BillingProduct[] list, string error)
    {
        if (error != null)
        {
            Debug.LogWarning("Store products: " + error);
            return;
        }
        foreach (BillingProduct p in list)
        {
            IAPItem item = StorePopup.ItemsList.Find(i => i.i_id == p.ProductIdentifier);
            if (item != null) item.ItemPriceText.text = p.LocalizedPrice;
        }
    }

    public void BuyItem(IAPItem item)
    {
        BillingProduct product = System.Array.Find(products, p => p.ProductIdentifier == item.i_id);
        if (purchaseInProgress || product == null) return;
        purchaseInProgress = true;
        StorePopup.StartLoading();
        StartCoroutine(Buy(product));
    }

    private IEnumerator Buy(BillingProduct product)
    {
        // The store's purchase sheet holds the screen for a moment before it answers.
        yield return GameManager.wait_1;
        NPBinding.Billing.BuyProduct(product);
    }

    private void OnPurchase(BillingTransaction transaction)
    {
        purchaseInProgress = false;
        StorePopup.StopLoading();
        IAPItem item = StorePopup.ItemsList.Find(i => i.i_id == transaction.ProductIdentifier);
        if (item == null) return;
        if (transaction.TransactionState != eBillingTransactionState.PURCHASED)
        {
            SystemPopup popup = GameManager.Instance.SystemPopup;
            popup.SetSystemPopupValue(popup.AdsNA, item.i_name + ": " + transaction.Error);
            popup.ShowSystemPopup();
        }
        else if (item.i_isConsumable)
        {
            Coin.Instance.AddCoins(item.i_takeValue);
            SFX.CoinFalling();
            StorePopup.UpdateBalanceValue();
        }
        else
        {
            RemoveAds();
        }
    }

    public void RemoveAds()
    {
        Sound.Init();
        Sound.json.ads = false;
        Sound.Save();
        GameManager.Instance.UpdateADS();
    }
}
