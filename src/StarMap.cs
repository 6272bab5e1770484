using UnityEngine;

/// <summary>
/// The scrolling map of opponents on the main menu. destinations is indexed by EnemyCommander;
/// None and SgtSlam (the tutorial) have no place on the map and stay null.
/// </summary>
public class StarMap : MonoBehaviour {
	public GameObject[] destinations;
	/// <summary>
	/// Close enough that every marker stays in view whichever one the map is centred on.
	/// </summary>
	public float destinationSpacing = 20f;

	/// <summary>
	/// The markers are made on the first call, one above the other from Fancybot up, so the map
	/// spans every opponent. The map itself goes back to its origin.
	/// </summary>
	public void InitLayout() {
		if (destinations == null) {
			destinations = new GameObject[(int)EnemyCommander.ShadowNerd + 1];
			for (int i = (int)EnemyCommander.Fancybot; i < destinations.Length; i++) {
				destinations[i] = new GameObject(((EnemyCommander)i).ToString() + " destination");
				destinations[i].transform.parent = transform;
				// Zig-zags left and right on the way up.
				float x = (i % 2 == 0) ? -destinationSpacing / 2f : destinationSpacing / 2f;
				destinations[i].transform.localPosition = new Vector3(x, (i - (int)EnemyCommander.Fancybot) * destinationSpacing, 0);
			}
		}
		transform.localPosition = new Vector3(0, 0, transform.localPosition.z);
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Scrolls the map vertically so that commander's marker sits at the map's centre line.
	/// </summary>
	public void CenterOn(EnemyCommander commander) {
		if (destinations[(int)commander] == null) {
			return;
		}
		transform.localPosition = new Vector3(transform.localPosition.x,
			-destinations[(int)commander].transform.localPosition.y,
			transform.localPosition.z);
	}
}
