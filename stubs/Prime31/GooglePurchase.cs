// Stand-in for Prime31's GooglePurchase: one purchase the billing plug-in reports.
public class GooglePurchase {
	public string productId;
}
