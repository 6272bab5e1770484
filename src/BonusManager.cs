using UnityEngine;
using System.Collections;

/// <summary>
/// The Calculord bonus badges, which sit on the calculator (CardHandNumbers), and the Star Nerd one
/// on the hand (CardHandBlue). A badge shows for a moment when the bonus is earned; a new turn
/// hides them all.
/// </summary>
public class BonusManager : MonoBehaviour {
	private const float SHOW_TIME = 2f;

	public UIButton calculordBonusButton {
		get { return The.One.battleMgr.calcLogic.cardHandNumerals.calculordBonusButton; }
	}

	public UIButton doubleCalculordBonusButton {
		get { return The.One.battleMgr.calcLogic.cardHandNumerals.doubleCalculordBonusButton; }
	}

	public UIButton starNerdBonusButton {
		get { return The.One.battleMgr.CardHandGO.GetComponent<CardHandBlue>().starNerdBonusButton; }
	}

	public void ShowBonus(UIButton bonusButton) {
		StartCoroutine(ShowBonusLoop(bonusButton));
	}

	private IEnumerator ShowBonusLoop(UIButton bonusButton) {
		bonusButton.gameObject.SetActive(true);
		yield return new WaitForSeconds(SHOW_TIME);
		bonusButton.gameObject.SetActive(false);
	}

	public void HideAllBonuses() {
		StopAllCoroutines();
		calculordBonusButton.gameObject.SetActive(false);
		doubleCalculordBonusButton.gameObject.SetActive(false);
		starNerdBonusButton.gameObject.SetActive(false);
	}
}
