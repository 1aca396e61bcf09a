using UnityEngine;

/// <summary>
/// In-app purchases and the store popup; the first instance survives scene loads.
/// </summary>
public class IAPController : MonoBehaviour
{
    public static IAPController Instance { get; private set; }
    public static bool purchaseInProgress;

    public StorePopup StorePopup;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void BuyItem(IAPItem item)
    {
        Debug.Log("Purchase not available: " + item.i_id);
    }

    public void RemoveAds()
    {
        Sound.Init();
        Sound.json.ads = false;
        Sound.Save();
        GameManager.Instance.UpdateADS();
    }
}
