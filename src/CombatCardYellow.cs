using UnityEngine;

// A yellow player combat card, sans facings and other niceties...basically, some garbage to count as a card and get a sprite tinted yellow...i'm an idiot
public class CombatCardYellow : MonoBehaviour {
	
	// assets
	public PackedSprite cardBackSprite;
	
	// rec combat card data
	public Card card { get; set; }
	
	// gimmick
	public bool isGimmick { get; set; }
	
	/// <summary>
	/// Registers with the game's yellow card list; Recycle must be called to remove it before the
	/// object goes back to the pool.
	/// </summary>
	public void Configure(string cardName) {
		
		card = The.One.csvMgr.GetCard(cardName);
		
		The.One.gameMgr.allYellowCombatCards.Add(this);

	}
	
	public void Recycle() {
		The.One.gameMgr.allYellowCombatCards.Remove(this);
		
		The.One.combatCardYellowPool.Add(gameObject);
	}
}
