using UnityEngine;

/// <summary>
/// The bottom panel of the battle dashboard, holding the hand and the calculator, with its border
/// strip along its top edge.
/// </summary>
public class DashboardBottom : MonoBehaviour {
	public PackedSprite packedSprite;
	public PackedSprite borderSprite;

	/// <summary>
	/// Sprites are anchored at their lower-left corner. The panel runs from the left edge of the
	/// screen to the right dashboard, whose width is passed in; the border sits on top of it.
	/// </summary>
	public void InitLayout(float dashboardRightWidth) {
		float width = The.One.mainCamera.screenWidthMagnified - dashboardRightWidth;
		
		transform.position = new Vector3(-The.One.mainCamera.screenHalfWidthMagnified,
		                                 -The.One.mainCamera.screenHalfHeightMagnified,
		                                 transform.position.z);
		
		packedSprite.width = width;
		packedSprite.UpdateCamera();
		packedSprite.transform.localPosition = new Vector3(0, 0, packedSprite.transform.localPosition.z);
		
		borderSprite.width = width;
		borderSprite.UpdateCamera();
		borderSprite.transform.localPosition = new Vector3(0, packedSprite.height, borderSprite.transform.localPosition.z);
	}
}
