// Stand-in for EZ GUI's UIStateToggleBtn: a button that steps through named states, one each tap, before it invokes.
using UnityEngine;

public class UIStateToggleBtn : AutoSpriteControlBase {
	/// The states' names, as the scene names them.
	[SerializeField]
	internal string[] stateNames = new string[] { "Unchecked", "Checked" };

	[SerializeField]
	int curStateIndex;

	public string StateName {
		get { return stateNames[curStateIndex]; }
	}

	internal void SetToggleState(int s) {
		curStateIndex = s % stateNames.Length;
	}

	public void SetToggleState(string stateName) {
		for (int i = 0; i < stateNames.Length; i++) {
			if (stateNames[i] == stateName) {
				SetToggleState(i);
				return;
			}
		}
	}

	protected override void Invoked() {
		SetToggleState(curStateIndex + 1);
		base.Invoked();
	}
}
