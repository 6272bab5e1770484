using UnityEngine;

/// <summary>
/// The right-hand panel of the battle dashboard. It runs the full height of the screen, with its
/// border strip down its left edge, and lays out the bottom panel beside it.
/// </summary>
public class DashboardRight : MonoBehaviour {
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;
	public DashboardBottom dashboardBottom;

	/// <summary>
	/// Sprites are anchored at their lower-left corner. Battle.InitLayout reads both borders right
	/// after this, so the bottom panel is laid out here too.
	/// </summary>
	public void InitLayout() {
		transform.position = new Vector3(The.One.mainCamera.screenHalfWidthMagnified - packedSprite.width,
		                                 -The.One.mainCamera.screenHalfHeightMagnified,
		                                 transform.position.z);
		
		packedSprite.height = The.One.mainCamera.screenHeightMagnified;
		packedSprite.UpdateCamera();
		packedSprite.transform.localPosition = new Vector3(0, 0, packedSprite.transform.localPosition.z);
		
		borderSprite.height = The.One.mainCamera.screenHeightMagnified;
		borderSprite.UpdateCamera();
		borderSprite.transform.localPosition = new Vector3(-borderSprite.width, 0, borderSprite.transform.localPosition.z);
		
		dashboardBottom.InitLayout(packedSprite.width + borderSprite.width);
	}
}
