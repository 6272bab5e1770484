// Stand-in for Prime31's Etcetera plug-in for Android (EtceteraAndroid): with no phone, it records and logs what was asked.
using System.Collections.Generic;

public class EtceteraAndroid {
	/// Stand-in only: one entry a review-page request, true when it asked for the Amazon store.
	public static List<bool> reviewPageRequests = new List<bool>();

	public static void openReviewPageInPlayStore(bool isAmazonAppStore) {
		reviewPageRequests.Add(isAmazonAppStore);
		UnityEngine.Debug.Log("Opens the review page in the " + (isAmazonAppStore ? "Amazon Appstore" : "Play Store"));
	}
}
