// Stand-in for Prime31's GoogleSkuInfo: one product the billing plug-in knows.
public class GoogleSkuInfo {
}
