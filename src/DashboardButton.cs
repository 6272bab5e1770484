using UnityEngine;

/// <summary>
/// A button on the battle dashboard: C, +, -, x, FIGHT or options. Which one it is comes from
/// the dashboard field that holds it.
/// </summary>
public class DashboardButton : UIButton {
	
	/// <summary>
	/// Does what a player's tap does, through the dashboard's handler for this button.
	/// </summary>
	public void Tapped() {
		Dashboard dashboard = The.One.battleMgr.dashboard;
		if (this == dashboard.clearButton) {
			dashboard.ClearTapped();
		} else if (this == dashboard.addButton) {
			dashboard.AddTapped();
		} else if (this == dashboard.subtractButton) {
			dashboard.SubtractTapped();
		} else if (this == dashboard.multiplyButton) {
			dashboard.MultiplyTapped();
		} else if (this == dashboard.fightButton) {
			dashboard.FightTapped();
		} else if (this == dashboard.optionButton) {
			dashboard.OptionTapped();
		}
	}
}
