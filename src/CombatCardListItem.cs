using UnityEngine;

/// <summary>
/// Deck editor slot that takes a pooled card only while inside the visible band and gives it back
/// once it leaves.
/// </summary>
public class CombatCardListItem : MonoBehaviour {

	// "is it visible", position + size;
	private float _leftThreshold;
	private float _rightThreshold;
	private CombatCard _cardShell;

	public GameObject containerGO { get; set; }

	public UIListItemContainer container { get; set; }

	public string cardName { get; set; }
	
	public int qty { get; set; }
		
	public PackedSprite emptyCard2;
	public PackedSprite emptyCard3;


	public void Start() {

		// start off with sizes
		// sigh...cards have 9 slices...card dimensions are 160x235
		_leftThreshold = -The.One.mainCamera.screenHalfWidthMagnified-80; // only trick is that we need screenwidth from camera which can be NaN for a second or 2
		_rightThreshold = The.One.mainCamera.screenHalfWidthMagnified+80;
		
	}

	/// <summary>
	/// The checks run one after another, so a card hidden by the first check stays hidden because
	/// the second needs it on screen.
	/// </summary>
	public void Update() {

		// check visibility 
		if(_cardShell!=null) {
			
			if(
				(gameObject.transform.position.x < _leftThreshold) ||
				(gameObject.transform.position.x > _rightThreshold)
				) {
				Hide();
			}
		}

		// check to see if we've moved on screen
		if(_cardShell==null) {
			if(gameObject.transform.position.x > _leftThreshold) {
				if(gameObject.transform.position.x < _rightThreshold) {
					Show();
				}
			}			
		}
	}

	// so when we're tweening positions, we can check to see if the guts need to be drawn without waiting for the run loop to crank through position updates
	public void CheckVisibility() {
		if(gameObject.transform.position.x > _leftThreshold) {
			if(gameObject.transform.position.x < _rightThreshold) {
				Show();
			}
		}			
	}
	
	public void Show() {
		
		// check to see if we're visible
		if (_cardShell==null) {
			
			// get from the pool
			GameObject go = The.One.combatCardPool.Pop();
			_cardShell = go.GetComponent<CombatCard>();
			
			_cardShell.Configure(cardName,false,0,0);
			_cardShell.deckEditor = true;
			_cardShell.tapEnabled = true;
			
			go.transform.parent = containerGO.transform;
			go.transform.localPosition = Vector3.zero;
			go.GetComponent<FixedSpriteLayer>().UpdateZ();
			go.transform.Translate(new Vector3(0,-8,-1)); // because z-depth is dicks for anything except how you'd expect it
			
			// Only the card's button joins the scroll container, so the list scrolls and receives
			// taps through it.
			container.AddChild(go.transform.FindChild("Button").gameObject);

		} else {
			
			// need to refresh the layer because one of the cards gets added to the left side, which we don't know the
			// layer order on, so need to refresh
			containerGO.GetComponentInChildren<CombatCard>().GetComponent<FixedSpriteLayer>().UpdateZ();			
			
		}

	}
	
	public void Hide() {
		if(_cardShell!=null) {
			
			_cardShell.deckEditor = false;
			
			// remove from internal container AFTER removing it from external container fixes issue where
			// border cards would get 2 mousedown events...
			// remove from external container just means internal objects are STILL in the item container, just not in the scroller anymore
			RemoveChildrenRecursively(_cardShell.gameObject.transform);
			_cardShell.Recycle();
			_cardShell = null;

		}
	}
	
	public void RemoveChildrenRecursively(Transform transform) {
		foreach(Transform child in transform) {
			RemoveChildrenRecursively(child);
		}
		container.RemoveChild(transform.gameObject);
	}

	/// <summary>
	/// The extra card backs show stacked copies: 2 or more shows one extra back, 3 or more shows
	/// two.
	/// </summary>
	public void HowMany(int howMany) {
		
		// clear out variations of empty cards related to the qty - this continues to get silly
		emptyCard2.Hide(true);
		emptyCard3.Hide(true);
		
		qty = howMany;
		
		if(howMany>=2) {
			emptyCard2.Hide(false);
		}
		if(howMany>=3) {
			emptyCard3.Hide(false);
		}
	}
	
	public void SetRole(CardRole role) {
		// mostly to make the roles match
		emptyCard2.PlayAnim(role.ToString());
		emptyCard3.PlayAnim(role.ToString());
	}

}
