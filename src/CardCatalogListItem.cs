using UnityEngine;

/// <summary>
/// One icon in BattleConfirm's list of the opponent's cards: the card's portrait and how many
/// copies the player owns. The icon is 34 units wide.
/// </summary>
public class CardCatalogListItem : MonoBehaviour {
	public SpriteText ownedLabel;

	public Card card { get; set; }

	private GameObject _portraitGO;

	public void Configure(Card inCard, int ownedCount) {
		card = inCard;

		// Same portrait files as CombatCard: tactics in their own folder, without "!" and "'".
		string fileName = card.cardName;
		if (card.role == CardRole.Tactic) {
			fileName = "Tactics/" + fileName.Replace("!", string.Empty).Replace("'", string.Empty);
		}
		Object portraitPrefab = Resources.Load("Prefabs/CardPortraits/" + fileName);
		if (portraitPrefab != null) {
			_portraitGO = (GameObject)Instantiate(portraitPrefab);
			_portraitGO.transform.parent = transform;
			_portraitGO.transform.localPosition = new Vector3(17, -17, -1);
		} else {
			Debug.LogWarning("portrait resource not found for " + fileName);
		}

		// Cards not owned show no count.
		ownedLabel.Text = (ownedCount > 0) ? "x" + ownedCount : string.Empty;
		ownedLabel.transform.localPosition = new Vector3(30, -30, -2);
	}

	public void Recycle() {
		if (_portraitGO != null) {
			Destroy(_portraitGO);
			_portraitGO = null;
		}
		The.One.cardCatalogListItemPool.Add(gameObject);
	}
}
