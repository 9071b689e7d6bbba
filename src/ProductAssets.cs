using UnityEngine;
using System.Collections.Generic;
using Soomla;
using Soomla.Store;
#if UNITY_ANDROID
#endif

/// <summary>
/// ProductAssets DLC 구매가 되는 아이템의 내부정보를 설정 합니다.
/// 보통 Lifetime 형식으로 사용됩니다.
/// </summary>
public class ProductAssets : IStoreAssets {
    public const string IAP_ID_PREFIX = "com.solviria.yankeesoccer.";

    public const string NO_ADS_PRODUCT_ID = IAP_ID_PREFIX + "noads";

    public const string COACH_PRODUCT_ID = IAP_ID_PREFIX + "coach";
    public const string SUPERSAIYAN_PRODUCT_ID = IAP_ID_PREFIX + "super";
    
    public static readonly List<string> COSTUME_ID_LIST = new List<string>{COACH_PRODUCT_ID, SUPERSAIYAN_PRODUCT_ID};

    public static VirtualGood NO_ADS_ITEM = new LifetimeVG(
        "No Ads",                               // name
        "remove ads",           				// description
        NO_ADS_PRODUCT_ID,           	     	// item id
        
        new PurchaseWithMarket(NO_ADS_PRODUCT_ID, 240)
    );

    public static VirtualGood COACH_ITEM = new LifetimeVG(
        "coach",                              // name
        "soccer club coach costume",           // description
        COACH_PRODUCT_ID,           	     	// item id
        
        new PurchaseWithMarket(COACH_PRODUCT_ID, 240)
    );

    public static VirtualGood SUPERSAIYAN_ITEM = new LifetimeVG(
        "super saiyan",                              // name
        "super saiyan costume",           			// description
        SUPERSAIYAN_PRODUCT_ID,           	     	// item id
        
        new PurchaseWithMarket(SUPERSAIYAN_PRODUCT_ID, 240)
    );

    public int GetVersion() {
        return 2;
    }

    public static string GetSKU(string id) {
        return ProductAssets.IAP_ID_PREFIX + id;
    }

	public VirtualCurrency[] GetCurrencies()
	{
		return new VirtualCurrency[]{};
	}
	
	public VirtualGood[] GetGoods()
	{
		return new VirtualGood[]{NO_ADS_ITEM, COACH_ITEM, SUPERSAIYAN_ITEM};
	}

	public VirtualCurrencyPack[] GetCurrencyPacks()
	{
		return new VirtualCurrencyPack[]{};
	}
	
	public VirtualCategory[] GetCategories()
	{
		return new VirtualCategory[]{};
	}
}
