using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the player's card that waits for a lane: CombatCard sets nextCardToDeploy and shows the
/// lane buttons, and a lane tap deploys the troop or casts the lane tactic there. The lane buttons
/// are the battle lanes' own.
/// </summary>
public class DeploymentManager : MonoBehaviour {
	public LaneButton laneButtonA {
		get { return The.One.battleMgr.battlefield.battleLanes.laneButtonA; }
	}
	public LaneButton laneButtonB {
		get { return The.One.battleMgr.battlefield.battleLanes.laneButtonB; }
	}
	public LaneButton laneButtonC {
		get { return The.One.battleMgr.battlefield.battleLanes.laneButtonC; }
	}

	/// <summary>
	/// The card waiting for a lane. It goes back to null only once its deployment has ended.
	/// </summary>
	public Card nextCardToDeploy { get; set; }

	public void Start() {
		HideLaneButtons();
	}

	/// <summary>
	/// A troop cannot go into a lane sealed against the player; a tactic can target any lane.
	/// </summary>
	public void ShowLaneButtons() {
		BattleLanes battleLanes = The.One.battleMgr.battlefield.battleLanes;
		battleLanes.selectLaneSprite.gameObject.SetActive(true);
		ShowLaneButton(laneButtonA, LaneID.A);
		ShowLaneButton(laneButtonB, LaneID.B);
		ShowLaneButton(laneButtonC, LaneID.C);
		// the scripted tutorial gives no way back out of a lane choice
		battleLanes.cancelButton.gameObject.SetActive(!The.One.gameMgr.isOnRailsTutorial);
	}

	private void ShowLaneButton(LaneButton laneButton, LaneID laneID) {
		bool show = true;
		if (nextCardToDeploy != null && nextCardToDeploy.role != CardRole.Tactic) {
			show = !The.One.battleMgr.battlefield.IsLaneSealed(Team.BlueTeam, laneID);
		}
		laneButton.gameObject.SetActive(show);
	}

	public void HideLaneButtons() {
		BattleLanes battleLanes = The.One.battleMgr.battlefield.battleLanes;
		battleLanes.selectLaneSprite.gameObject.SetActive(false);
		battleLanes.cancelButton.gameObject.SetActive(false);
		laneButtonA.gameObject.SetActive(false);
		laneButtonB.gameObject.SetActive(false);
		laneButtonC.gameObject.SetActive(false);
	}

	public void LaneButtonTapped(LaneID laneID) {
		if (The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.LaneButtonTapEventHandler();
		}

		StartCoroutine(DeployLoop(nextCardToDeploy, laneID));
	}

	private IEnumerator DeployLoop(Card card, LaneID laneID) {
		HideLaneButtons();
		The.One.expandedCard.Hide();
		The.One.battleMgr.cardPileMgr.DiscardSelectedCard();

		if (card.role == CardRole.Tactic) {
			// Execute reports the play and gives the controls back itself
			yield return StartCoroutine(The.One.battleMgr.tactics.Execute(card, laneID));
		} else {
			The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);
			// counted before the deploy, which saves the battle when it ends
			The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
			The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);

			yield return The.One.battleMgr.battlefield.StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(card, laneID));

			if (The.One.gameMgr.isTutorial) {
				The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
			}

			if (!The.One.gameMgr.isOnRailsTutorial) {
				if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment) {
					The.One.battleMgr.dashboard.EnableAll();
				}
				The.One.battleMgr.calcLogic.EnableAllNumerals();
				The.One.battleMgr.cardHand.EnableAllCards();
			}
		}

		nextCardToDeploy = null;
	}

	/// <summary>
	/// The lane choice's cancel button: the card stays in the hand and nothing is paid.
	/// </summary>
	public void CancelTapped() {
		HideLaneButtons();
		The.One.expandedCard.Hide();
		The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		nextCardToDeploy = null;
		The.One.battleMgr.turnMgr.EnablePlayerControls();
	}
}
