/*
 * Shows a stack of empty card sprites for a quantity: HowMany hides all seven, then reveals
 * emptyCard2 up to the given count. E.g. 4 shows cards 2 to 4; values below 2 show none and values
 * above 8 show all seven, while qty keeps the raw number.
 */
using UnityEngine;

public class NumeralCardListItem : MonoBehaviour {
	public PackedSprite emptyCard2;
	public PackedSprite emptyCard3;
	public PackedSprite emptyCard4;
	public PackedSprite emptyCard5;
	public PackedSprite emptyCard6;
	public PackedSprite emptyCard7;
	public PackedSprite emptyCard8;
	
	public int qty { get; set; }
	
	public void HowMany(int howMany) {
		emptyCard2.Hide(true);
		emptyCard3.Hide(true);
		emptyCard4.Hide(true);
		emptyCard5.Hide(true);
		emptyCard6.Hide(true);
		emptyCard7.Hide(true);
		emptyCard8.Hide(true);
		qty = howMany;
		if (howMany >= 2) {
			emptyCard2.Hide(false);
		}
		if (howMany >= 3) {
			emptyCard3.Hide(false);
		}
		if (howMany >= 4) {
			emptyCard4.Hide(false);
		}
		if (howMany >= 5) {
			emptyCard5.Hide(false);
		}
		if (howMany >= 6) {
			emptyCard6.Hide(false);
		}
		if (howMany >= 7) {
			emptyCard7.Hide(false);
		}
		if (howMany >= 8) {
			emptyCard8.Hide(false);
		}
	}
}
