using UnityEngine;

/// <summary>
/// The tap target over one lane. While a card waits for a lane, a tap here deploys it into this
/// lane; the tutorial shuts lanes off with tapEnabled.
/// </summary>
public class LaneButton : MonoBehaviour {
	public UIButton buttonScript;
	public LaneID laneID;
	
	private bool _tapEnabled = true;
	public bool tapEnabled {
		get { return _tapEnabled; }
		set { _tapEnabled = value; }
	}
	
	/// <summary>
	/// Wired here rather than in Start: DeploymentManager hides the lane buttons before they have
	/// started.
	/// </summary>
	public void Awake() {
		buttonScript.scriptWithMethodToInvoke = this;
		buttonScript.methodToInvoke = "Tapped";
		buttonScript.soundOnClick = The.One.soundMgr.buttonSource;
	}
	
	public void Tapped() {
		if (_tapEnabled) {
			The.One.battleMgr.deploymentMgr.LaneButtonTapped(laneID);
		}
	}
}
