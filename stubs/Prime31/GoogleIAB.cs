// Stand-in for Prime31's Google Play billing plug-in (GoogleIAB): nothing is owned unless a test marks it.
using System.Collections.Generic;

/// The store answers at once, through GoogleIABManager's events. A SKU is owned only after a test's own SetOwned call;
/// the stand-in never grants anything by itself.
public class GoogleIAB {
	static List<string> ownedSkus = new List<string>();

	/// Asks which of these SKUs the player owns; queryInventorySucceededEvent answers.
	public static void queryInventory(string[] skus) {
		List<GooglePurchase> purchases = new List<GooglePurchase>();
		foreach (string sku in skus) {
			if (ownedSkus.Contains(sku)) {
				GooglePurchase purchase = new GooglePurchase();
				purchase.productId = sku;
				purchases.Add(purchase);
			}
		}
		GoogleIABManager.QueryInventorySucceeded(purchases, new List<GoogleSkuInfo>());
	}

	/// Stand-in only, for a test: the store reports this SKU as bought from now on.
	public static void SetOwned(string sku) {
		if (!ownedSkus.Contains(sku)) {
			ownedSkus.Add(sku);
		}
	}

	/// Stand-in only, for a test: nothing is owned any more.
	public static void ClearOwned() {
		ownedSkus.Clear();
	}
}
