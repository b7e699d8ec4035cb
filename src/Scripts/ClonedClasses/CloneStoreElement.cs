/// <summary>
/// Store element.
/// </summary>


using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.Purchasing;

/// <summary>
/// Store row view: Init fills the labels from the package data and the store product, and Pressed
/// forwards the chosen package key to the PopupStore.
/// </summary>
public class StoreElement : MonoBehaviour
{

	public string id;
    public Text lblPrice;
    public GameObject rootDiscount;
    public Text lblDiscount;
    public Text lblAmount;
    public Text lblName;
    public GameObject rootFree;
    public Text lblFree;

	PopupStore controller;

    StoreElementData sd;

    /// <summary>
    /// Finds the package key whose data id equals aId. That key becomes id and is used for the
    /// product id, the data lookup and the title text.
    /// </summary>
    public void Init(int aId, PopupStore aController)
    {

        // The lower-cased bundle id selects the package set, while the product id below uses the
        // bundle id unchanged.
        string bundle = BundleVersionBindings.BundleIdentifier.ToLower();
        ObmelorDictionary<string, StoreElementData> storeData = GameDataManager.Instance.OldStorePackageBuilder(bundle);
        foreach (var item in storeData)
        {
            if (item.Value.id == aId)
            {
                id = item.Key;
                break;
            }

        }
        controller = aController;
        Product p = StoreManager.m_StoreController.products.WithID(BundleVersionBindings.BundleIdentifier + "." + id);
        sd = storeData[id];
        // amount is split into a base and a discount bonus. Amount 1200 with discount 20 gives
        // 1200 / 1.2 = 1000 in lblAmount and 200 in lblFree.
        float fakeDiscount = 1f + (sd.discount / 100f);
        float baseAmount = sd.amount / fakeDiscount;
        int bonusTaures = Mathf.RoundToInt(baseAmount);
        int bonusUbiks = sd.amount - bonusTaures;

        lblAmount.text = bonusTaures.ToString("n0");
        lblDiscount.text = Mathf.RoundToInt(sd.discount) + "% " + LocalizationManager.Instance.GetText("tid_off_discount");
        // The price stays empty until the product and its metadata are available.
        lblPrice.text = (p != null && p.metadata != null) ? p.metadata.localizedPriceString : string.Empty;
        this.rootDiscount.SetActive(sd.discount > 0);
        rootFree.SetActive(sd.discount > 0);
        lblFree.text = bonusUbiks.ToString("n0");
        lblName.text = LocalizationManager.Instance.GetText("tid_store_title_" + id);
    }
    
    /// <summary>
    /// Relies on Init having set controller and id.
    /// </summary>
    public void Pressed()
    {
		SoundManager.instance.playSound(Sounds.SID_REPAIR, false);
        controller.ElementPressed(id);
    }
}

/// <summary>
/// Store element data.
/// </summary>
public class StoreElementData
{
    public int id;
    public int amount;
    public float discount;
    public int order;

    public StoreElementData(string aId, JSONClass obj)
    {
        // The key must be numeric, since int.Parse throws otherwise.
        id = int.Parse(aId);
        amount = obj["c"].AsInt;
        discount = obj["discount"].AsFloat;
        order = obj["order"].AsInt;
    }

    /// <summary>
    /// Orders ascending by order, for use with List.Sort.
    /// </summary>
    public static int Compare(StoreElementData a, StoreElementData b)
    {
        if (a.order < b.order) return -1;
        if (a.order == b.order) return 0;
        return 1;
    }
}
