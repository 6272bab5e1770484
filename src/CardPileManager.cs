using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each team's draw pile (card names, shuffled from its deck) and discard pile (the discarded card
/// objects, parented under that team's pile object). A card is made from the pool when it is drawn;
/// an empty draw pile is refilled by shuffling the discards back in.
/// </summary>
public class CardPileManager : MonoBehaviour {
	public GameObject discardPileBlueGO;
	public GameObject discardPileYellowGO;

	/// <summary>
	/// The hand card being played; null when none is.
	/// </summary>
	public GameObject selectedCardGO { get; set; }

	public Dictionary<Team, List<string>> drawPiles { get; set; }
	public Dictionary<Team, List<GameObject>> discardPiles { get; set; }

	public void Awake() {
		drawPiles = new Dictionary<Team, List<string>>();
		drawPiles[Team.BlueTeam] = new List<string>();
		drawPiles[Team.YellowTeam] = new List<string>();
		discardPiles = new Dictionary<Team, List<GameObject>>();
		discardPiles[Team.BlueTeam] = new List<GameObject>();
		discardPiles[Team.YellowTeam] = new List<GameObject>();
	}

	/// <summary>
	/// The team's pile from its deck's card names, shuffled.
	/// </summary>
	public void CreateDrawPile(Team team, List<string> cardNames) {
		drawPiles[team] = new List<string>(cardNames);
		Shuffle(drawPiles[team]);
	}

	/// <summary>
	/// The next card of the team's pile, configured: a CombatCard for the player, a
	/// CombatCardYellow for the enemy. Null when the pile and the discards are both empty.
	/// </summary>
	public GameObject Draw(Team team) {
		if (drawPiles[team].Count == 0) {
			ReshuffleDiscards(team);
		}
		if (drawPiles[team].Count == 0) {
			return null;
		}

		string cardName = drawPiles[team][0];
		drawPiles[team].RemoveAt(0);
		return MakeCard(team, cardName);
	}

	/// <summary>
	/// A configured card of that name for the team, taken out of its pile when the pile holds one.
	/// </summary>
	public GameObject DrawSpecific(Team team, string cardName) {
		drawPiles[team].Remove(cardName);
		return MakeCard(team, cardName);
	}

	private GameObject MakeCard(Team team, string cardName) {
		if (team == Team.BlueTeam) {
			GameObject cardGO = The.One.combatCardPool.Pop();
			cardGO.GetComponent<CombatCard>().Configure(cardName, false);
			return cardGO;
		} else {
			GameObject cardGO = The.One.combatCardYellowPool.Pop();
			CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
			combatCard.isGimmick = false;
			combatCard.Configure(cardName);
			return cardGO;
		}
	}

	/// <summary>
	/// Moves the card being played from its hand to the discard pile. It stays active there,
	/// because the play goes on in coroutines on it.
	/// </summary>
	public void DiscardSelectedCard() {
		if (selectedCardGO != null) {
			if (selectedCardGO.GetComponent<CombatCard>() != null) {
				The.One.battleMgr.cardHand.Discard(selectedCardGO);
			} else {
				The.One.battleMgr.cardHandYellow.Discard(selectedCardGO);
			}
		}
		selectedCardGO = null;
	}

	private void ReshuffleDiscards(Team team) {
		List<string> cardNames = DiscardCodes(team);
		foreach (GameObject cardGO in DiscardsOnPile(team)) {
			if (team == Team.BlueTeam) {
				cardGO.GetComponent<CombatCard>().Recycle();
			} else {
				cardGO.GetComponent<CombatCardYellow>().Recycle();
			}
		}
		discardPiles[team] = new List<GameObject>();
		Shuffle(cardNames);
		drawPiles[team].AddRange(cardNames);
	}

	/// <summary>
	/// Only cards still lying on the pile count; a trap card in the list was recycled by the hand
	/// and may be in use again.
	/// </summary>
	private List<GameObject> DiscardsOnPile(Team team) {
		GameObject pileGO = team == Team.BlueTeam ? discardPileBlueGO : discardPileYellowGO;
		List<GameObject> cardGOs = new List<GameObject>();
		foreach (GameObject cardGO in discardPiles[team]) {
			if (cardGO != null && cardGO.transform.parent == pileGO.transform) {
				cardGOs.Add(cardGO);
			}
		}
		return cardGOs;
	}

	private void Shuffle(List<string> cardNames) {
		for (int i = cardNames.Count - 1; i > 0; i--) {
			int r = Random.Range(0, i + 1);
			string temp = cardNames[i];
			cardNames[i] = cardNames[r];
			cardNames[r] = temp;
		}
	}

	/// <summary>
	/// The piles as card codes; the discards are rebuilt on restore.
	/// </summary>
	public void SaveState(ES2Writer writer) {
		writer.Write<string>(drawPiles[Team.BlueTeam], "cp-drpb");
		writer.Write<string>(drawPiles[Team.YellowTeam], "cp-drpy");
		writer.Write<string>(DiscardCodes(Team.BlueTeam), "cp-dipb");
		writer.Write<string>(DiscardCodes(Team.YellowTeam), "cp-dipy");
	}

	public void RestoreState(ES2Reader reader) {
		drawPiles[Team.BlueTeam] = reader.ReadList<string>("cp-drpb");
		drawPiles[Team.YellowTeam] = reader.ReadList<string>("cp-drpy");
		foreach (string code in reader.ReadList<string>("cp-dipb")) {
			RestoreDiscard(Team.BlueTeam, code);
		}
		foreach (string code in reader.ReadList<string>("cp-dipy")) {
			RestoreDiscard(Team.YellowTeam, code);
		}
	}

	private List<string> DiscardCodes(Team team) {
		List<string> codes = new List<string>();
		foreach (GameObject cardGO in DiscardsOnPile(team)) {
			if (team == Team.BlueTeam) {
				codes.Add(cardGO.GetComponent<CombatCard>().card.code);
			} else {
				codes.Add(cardGO.GetComponent<CombatCardYellow>().card.code);
			}
		}
		return codes;
	}

	private void RestoreDiscard(Team team, string code) {
		GameObject cardGO = MakeCard(team, code);
		GameObject pileGO = team == Team.BlueTeam ? discardPileBlueGO : discardPileYellowGO;
		discardPiles[team].Add(cardGO);
		cardGO.transform.parent = pileGO.transform;
		cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
	}
}
