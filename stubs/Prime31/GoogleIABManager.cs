// Stand-in for Prime31's GoogleIABManager: the events by which the billing plug-in answers.
using System;
using System.Collections.Generic;

public class GoogleIABManager {
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

	internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) {
		if (queryInventorySucceededEvent != null) {
			queryInventorySucceededEvent(purchases, skus);
		}
	}
}
