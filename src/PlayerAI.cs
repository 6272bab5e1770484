using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays the enemy's deployment. Cards are tried bucket by bucket in HandPriority order, each
/// paid in meta from the commander's budget for the turn (meta_t1..meta_t9, the last one for every
/// later turn); the commander's gimmick cards come free. A lane is picked by the card's lane
/// priorities (UtilAI).
/// </summary>
public class PlayerAI : MonoBehaviour {
	/// <summary>
	/// Seconds the enemy's card stays up before it is played.
	/// </summary>
	private const float SHOW_CARD_TIME = 1f;

	public CommanderInfo commanderInfo { get; set; }

	/// <summary>
	/// Meta left to pay with this turn. It is saved with the battle, so a resumed turn plays on
	/// from it.
	/// </summary>
	public int metaLeft { get; set; }

	public void Reset() {
		commanderInfo = The.One.csvMgr.GetCommanderInfo(The.One.gameMgr.opposingCommander);
	}

	/// <summary>
	/// The commander's budget for the turn that begins.
	/// </summary>
	public void BeginTurn() {
		int turn = The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.YellowTeam];
		metaLeft = commanderInfo.meta[Mathf.Clamp(turn, 1, commanderInfo.meta.Length) - 1];
	}

	public IEnumerator TakeTurn() {
		// The dev option PACIFIST COMMANDERS: the enemy plays no cards.
		if (The.One.persistenceMgr.pacifistCommanders) {
			yield break;
		}

		// None holds the cards with no priority in the CSV, so it goes last
		List<AI.HandPriority> priorities = new List<AI.HandPriority>();
		for (int i = 1; i < (int)AI.HandPriority.LENGTH; i++) {
			priorities.Add((AI.HandPriority)i);
		}
		priorities.Add(AI.HandPriority.None);

		foreach (AI.HandPriority priority in priorities) {
			List<CombatCardYellow> bucket = new List<CombatCardYellow>(The.One.battleMgr.cardHandYellow.cardHandBuckets[priority]);
			foreach (CombatCardYellow combatCard in bucket) {
				if (The.One.battleMgr.turnMgr.isBattleOver) {
					yield break;
				}
				// a card played before may have discarded this one
				if (!The.One.battleMgr.cardHandYellow.cardHandBuckets[priority].Contains(combatCard)) {
					continue;
				}

				int metaCost = combatCard.isGimmick ? 0 : combatCard.card.metaCost;
				if (metaCost > metaLeft) {
					continue;
				}

				LaneID laneID;
				if (!ChooseLane(combatCard.card, out laneID)) {
					continue;
				}

				metaLeft -= metaCost;
				yield return StartCoroutine(PlayCard(combatCard, laneID));
			}
		}
	}

	/// <summary>
	/// False when the card has nowhere to go this turn. Instant and All Lanes tactics and PHALANX
	/// troops need no lane (LENGTH).
	/// </summary>
	private bool ChooseLane(Card card, out LaneID laneID) {
		laneID = LaneID.LENGTH;
		Battlefield battlefield = The.One.battleMgr.battlefield;

		if (card.role == CardRole.Tactic &&
		    (card.troopType == Troop.Type.Instant || card.troopType == Troop.Type.AllLanes)) {
			return true;
		}

		if (card.role != CardRole.Tactic && card.HasAbility("PHALANX")) {
			return battlefield.GetUnsealedLanes(Team.YellowTeam).Count > 0;
		}

		// a card without lane priorities may go into any lane it is allowed
		if (card.lanePriorities.Count > 0 && !UtilAI.CheckForAtLeastOneValidLane(card)) {
			return false;
		}

		List<LaneID> laneIDs = UtilAI.GetBestLanesForCard(card);
		if (laneIDs.Count == 0 && card.role != CardRole.Tactic) {
			laneIDs = battlefield.GetUnsealedLanes(Team.YellowTeam);
		}
		if (laneIDs.Count == 0) {
			return false;
		}

		laneID = laneIDs[Random.Range(0, laneIDs.Count)];
		return true;
	}

	/// <summary>
	/// Shows the card, discards it from the hand, then deploys or casts it.
	/// </summary>
	private IEnumerator PlayCard(CombatCardYellow combatCard, LaneID laneID) {
		Card card = combatCard.card;
		The.One.logMgr.Game(Team.YellowTeam + " plays " + card.cardName + (laneID == LaneID.LENGTH ? "" : " on lane " + laneID));

		The.One.battleMgr.cardPileMgr.selectedCardGO = combatCard.gameObject;
		The.One.expandedCard.aiDeploy = true;
		The.One.expandedCard.Show(card, false, true);
		combatCard.cardBackSprite.PlayAnim("deploy " + card.role);
		if (!The.One.persistenceMgr.isTurboMode) {
			yield return new WaitForSeconds(SHOW_CARD_TIME);
		}
		The.One.expandedCard.Hide();

		The.One.battleMgr.cardHandYellow.Discard(combatCard.gameObject);

		if (card.role == CardRole.Tactic) {
			yield return StartCoroutine(The.One.battleMgr.tactics.Execute(card, laneID));
		} else if (card.HasAbility("PHALANX")) {
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(card));
		} else {
			yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(card, laneID));
		}
	}
}
