using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Enlarged card view with one pooled CombatCard plus a stack of pooled ability rows; stays alive
/// off screen between uses.
/// </summary>
public class CombatCardExpanded : MonoBehaviour {

	// assets
	public GameObject positioner;
	public UIButton overlayButton;
	public UIButton backgroundButton;
	public PackedSprite backgroundSprite;
	public SpriteText typeLabel;
	public SpriteText rarityLabel;
	public SpriteText ownerLabel;

	// can we tap to dismiss?
	public bool tapEnabled { get; set; } 

	// was tap because of ai selecting a card to deploy - needs show / hide accordingly
	public bool aiDeploy { get; set; } 

	private GameObject _combatCardGO;
	private CombatCard _combatCard;
	private bool _isVisible;
	public bool isVisible{
		get{
			return _isVisible;
		}
		set{
			_isVisible = value;
		}
	}

	private List<GameObject> _abilityGOs = new List<GameObject>();
		
	public void Awake() {

		// assets start off visible so they can point at the inspector easily - CombatCardExpanded is visible off screen, but that's intentional		
		tapEnabled = true;
		aiDeploy = false;

		overlayButton.SetInputDelegate(InputDelegate);
		backgroundButton.SetInputDelegate(InputDelegate);
	}
	
	public void Start() {
		EnsureCombatCard();
	}

	private void EnsureCombatCard() {

		// Re-pops a card when the held one was reparented elsewhere, so the view never draws a
		// card that another screen owns.
		if(_combatCardGO==null || _combatCardGO.transform.parent!=positioner.transform) {
			
			// get a combat card from the pool
			_combatCardGO = The.One.combatCardPool.Pop();
			_combatCardGO.transform.parent = positioner.transform;
			// The -80 x offset and the Configure x of 80 are paired so the card lands at the
			// positioner's origin.
			_combatCardGO.transform.localPosition = new Vector3(-80,0,-1);
			_combatCard = _combatCardGO.GetComponent<CombatCard>();
			
			_combatCard.button.SetInputDelegate(InputDelegate);
			
			// push up the background, components > one more layer higher
			_combatCardGO.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.ExpandedCardBackground;
			_combatCard.cardNameLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.tacticDescriptionLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.apValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			_combatCard.hpValueLabel.gameObject.GetComponent<FixedSpriteLayer>().layer = SpriteLayer.DialogBlack2;
			
			// force the z update - we have the "off some edge of the map" hack for the expanded view, so fixedupdate normally doesn't update our layer
			_combatCard.gameObject.BroadcastMessage("UpdateZ");
			
		}
	}
	
	public void Show(Card card, bool showOverlay, bool deploying=false) {
		
		EnsureCombatCard();
				
		// Overlay is oversized by 20 so its edges never show on any screen size and it catches
		// taps everywhere.
		overlayButton.width = The.One.mainCamera.screenWidthMagnified+20;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified+20;
		overlayButton.UpdateCamera();
		overlayButton.SetColor(new Color(0,0,0,.65f));

		_combatCard.Configure(card,false,80,79); // position it at 80, no flying, gameplay mode so the "big card" doesn't play off recycle anim
		
		// fuck us and our completely fucked up sense of architecture...remove from the combat card list so the 1/x doesn't count it in the actual battle
		The.One.gameMgr.allCombatCards.Remove(_combatCard);

		Util.CenterOnScreen(gameObject);
		
		overlayButton.Hide(!showOverlay);

		// decorate the background with the correct role anim
		backgroundSprite.PlayAnim(card.role.ToString());
		
		// set stats
		rarityLabel.Text = "RARITY:\n" + card.rarity.ToString().ToUpper(); 
		ownerLabel.Text = "SOURCE:\n"+card.owner.ToString().ToUpper();
		typeLabel.Text = "TYPE:\n";
		if (card.troopType == Troop.Type.TargetLane) {
			typeLabel.Text += "LANE";
		} else if (card.troopType == Troop.Type.AllLanes) {
			typeLabel.Text += "INSTANT";
		} else {
			typeLabel.Text += card.troopType.ToString().ToUpper();
		}

		// lay out and configure ability sprites and labels
		int abilityIndex = 0;
		
		if (card.role == CardRole.Tactic) {

			// setup "big card"
			GameObject go = The.One.cardAbilityPool.Pop();
			CombatCardAbility ability = go.GetComponent<CombatCardAbility>();
			ability.RedrawTactic(The.One.csvMgr.tacticDict[card.cardName]["big_card"]);
			ability.transform.parent = positioner.transform;
			ability.transform.localPosition = new Vector3(0,-(102),-1);
			ability.button.SetInputDelegate(InputDelegate);
			ability.abilityText.transform.localPosition = new Vector3(0,-1,-1);
			ability.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
			// track for pooling later
			_abilityGOs.Add(go);
			
			// move forward
			abilityIndex++;

		} else {

			// for each ability
			foreach(string name in card.abilityValues.Keys) {
				
				// get from the pool
				GameObject go = The.One.cardAbilityPool.Pop();
				CombatCardAbility ability = go.GetComponent<CombatCardAbility>();
				
				// redraw for the role/ability/value tupple
				ability.Redraw(card.role,name,card.abilityValues[name]);
				
				// position it vertical so they stack up top to bottom, vertical each getting offset further down by 46 pixels each (ability height) (stacking up from the center)
				ability.transform.parent = positioner.transform;
				// Each row is 46 high, so the rows sit at y = -102, -148, -194 and so on below the
				// card.
				ability.transform.localPosition = new Vector3(0,-(102+(abilityIndex*46)),-1);
				ability.button.SetInputDelegate(InputDelegate);
				ability.abilityText.transform.localPosition = new Vector3(4,-1,-1);
				ability.abilityText.GetComponent<FixedSpriteLayer>().UpdateZ();
				// track for pooling later
				_abilityGOs.Add(go);
				
				// move forward
				abilityIndex++;
				
				// safety
				if (abilityIndex>5) break;
			}
		}

		// try to center us on the screen - and offset our background so the top lines up with the CombatCard top
		float baseOffset = 62;
		float verticalOffset = 76; // fit everything on screen
		// Limits the offset so the card fits short screens, e.g. a half height of 120 gives 120 -
		// 76 = 44 instead of 62.
		if ((The.One.mainCamera.screenHalfHeightMagnified - baseOffset) < verticalOffset) {
			baseOffset = The.One.mainCamera.screenHalfHeightMagnified - verticalOffset;
		}

		// move the left side up a bit 
		if (deploying) {
			 
			// if it's player 1's turn, then he shouldn't be able to dismiss by tapping, he must select one of the lanes
			if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
				tapEnabled = false;
			} else {
				tapEnabled = true;
			}
			
			// position to fit card
			The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.position = 
				new Vector3(0,
				            baseOffset-2,
				            The.One.battleMgr.battlefield.battleLanes.selectLaneSprite.transform.localPosition.z);

			
		} else {
			
			tapEnabled = true;
			// When not deploying, centres on the content height, e.g. three rows give (80 + 138) /
			// 2 = 109 using integer division.
			baseOffset = ((80+(abilityIndex*46))/2);
			
		}
		
		positioner.transform.localPosition = new Vector3(0,baseOffset,0);
		
		positioner.BroadcastMessage("UpdateZ");

		_isVisible = true;
	}

	public void Hide() {

		Util.MoveOffScreen(gameObject);

		_isVisible = false;
		
		// An AI-chosen card clears the pile selection when dismissed so it does not stay selected.
		if(aiDeploy) {
			The.One.battleMgr.cardPileMgr.selectedCardGO = null;
		}
		aiDeploy = false;
		
		// push all our card abilities back into the pool
		foreach(GameObject go in _abilityGOs) {
			// Every row popped in Show goes back to the pool here; without Hide between two Show
			// calls, rows pile up.
			The.One.cardAbilityPool.Add(go);
		}
		_abilityGOs.Clear();
	}

	public void InputDelegate(ref POINTER_INFO ptr) {
		if (tapEnabled) {
			if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) {
				Hide();
			}
		}
	}
	
}
