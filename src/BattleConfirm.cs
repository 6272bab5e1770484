/*
 * Runs the pre-battle confirmation panel for one enemy commander. Show resets the panel and
 * reloads prefs, enabling the deck 2 and 3 buttons only when those decks are marked edited. It
 * then shows that commander's sprite and the medals won against it, centres the panel and sets
 * state to Visible. The state field decides what Escape does in Update, and the popup open and
 * close methods switch it. A deck tap records which deck to load and starts the battle transition;
 * Retreat clears the opposing commander and returns to the main menu.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;

public class BattleConfirm : MonoBehaviour 
{
	public enum State
	{
		Hidden,
		Visible,
		MedalsPopup,
		CardsPopup
	}
	
	public State state {get; set;}
	public BTButton retreatButton;
	public BTButton medalsButton;
	public BTButton cardsButton;
	public UIButton deck2Button;
	public UIButton deck3Button;
	public SpriteText deck2LabelShadow1;
	public SpriteText deck2LabelShadow2;
	public SpriteText deck3LabelShadow1;
	public SpriteText deck3LabelShadow2;
	public PackedSprite deck2Icon;
	public PackedSprite deck3Icon;
	public PackedSprite deck2IconDisabled;
	public PackedSprite deck3IconDisabled;
	public GameObject[] enemySpriteGOs;
	public PackedSprite[] medalIconSprites;
	public GameObject medalLegendPopupGO;
	public GameObject cardCollectionPopupGO;
	public UIButton cardCollectionOverlayButton;
	/// <summary>
	/// Holds the pooled catalog items that CardsTapped pops, until CloseCardsPopup recycles and
	/// removes them.
	/// </summary>
	private List<CardCatalogListItem> _currentCardCatalogListItems = new List<CardCatalogListItem>();
	
	public void Update()
	{
		// The Visible check runs before the popup checks. Closing a popup sets state back to
		// Visible, so with this order one Escape press closes the popup without also retreating in
		// the same frame.
		if (state == State.Visible)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				RetreatTapped();
			}
		}
		if (state == State.MedalsPopup)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				CloseMedalsPopup();
			}
		}
		if (state == State.CardsPopup)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				CloseCardsPopup();
			}
		}
	}
	
	public void InitLayout()
	{
		// Puts the panel in its default look: both optional decks greyed with disabled icons and
		// the enemy sprites hidden. It is then parked off screen until Show centres it.
		Util.CenterOnScreen(this);
		// grey the deck labels
		deck2LabelShadow1.color = Color.gray;
		deck2LabelShadow2.color = Color.gray;
		deck3LabelShadow1.color = Color.gray;
		deck3LabelShadow2.color = Color.gray;
		
		deck2Icon.gameObject.SetActive(false);
		deck3Icon.gameObject.SetActive(false);
		deck2IconDisabled.gameObject.SetActive(true);
		deck3IconDisabled.gameObject.SetActive(true);
		
		// Null slots in enemySpriteGOs are skipped.
		for(int i = enemySpriteGOs.Length - 1; i >= 0; i--)
		{
			if (enemySpriteGOs[i] != null)
			{
				enemySpriteGOs[i].SetActive(false);
			}
		}
		
		Util.MoveOffScreen(this);
	}
	
	public void Show(EnemyCommander enemyCommander)
	{
		InitLayout();
		// Prefs are reloaded first so the edited-deck flags reflect what was last saved.
		The.One.persistenceMgr.LoadPrefs();
		deck2Button.controlIsEnabled = The.One.persistenceMgr.editedDeck2;
		deck3Button.controlIsEnabled = The.One.persistenceMgr.editedDeck3;
		// an edited deck's label and icon show it available
		deck2LabelShadow1.color = deck2LabelShadow2.color = deck2Button.controlIsEnabled ? Color.white : Color.gray;
		deck3LabelShadow1.color = deck3LabelShadow2.color = deck3Button.controlIsEnabled ? Color.white : Color.gray;
		deck2Icon.gameObject.SetActive(deck2Button.controlIsEnabled);
		deck2IconDisabled.gameObject.SetActive(!deck2Button.controlIsEnabled);
		deck3Icon.gameObject.SetActive(deck3Button.controlIsEnabled);
		deck3IconDisabled.gameObject.SetActive(!deck3Button.controlIsEnabled);
		for(int i = 0; i < enemySpriteGOs.Length; i++)
		{
			if (enemySpriteGOs[i] != null)
			{
				enemySpriteGOs[i].SetActive(false);
			}
		}
		
		// Both fields receive the commander; RetreatTapped later resets only opposingCommander, so
		// lastCommanderFought keeps its value after a retreat.
		The.One.gameMgr.opposingCommander = enemyCommander;
		The.One.gameMgr.lastCommanderFought = enemyCommander;
		// The enum value is used directly as the array index, so enemySpriteGOs must be ordered to
		// match EnemyCommander and have an entry at that slot.
		enemySpriteGOs[(int)enemyCommander].SetActive(true);
		
		// All medal icons start hidden. The switch below turns on one fixed slot, 0 to 18, per
		// recognised medal name; a name not listed leaves the icons unchanged.
		for (int index = 0; index < medalIconSprites.Length; index++)
		{
			medalIconSprites[index].gameObject.SetActive(false);
		}
		
		foreach (string medalname in The.One.medalMgr.medalsWon[enemyCommander])
        {
            switch(medalname)
            {
            case "BARBARIAN":
                medalIconSprites[0].gameObject.SetActive(true);
                break;

            case "HOPLITE":
                medalIconSprites[1].gameObject.SetActive(true);
                break;

            case "TACTICIAN":
                medalIconSprites[2].gameObject.SetActive(true);
                break;

            case "PERFECTIONIST":
                medalIconSprites[3].gameObject.SetActive(true);
                break;

            case "EPIC STAR NERD":
                medalIconSprites[4].gameObject.SetActive(true);
                break;

            case "TRUE CALCULORD":
                medalIconSprites[5].gameObject.SetActive(true);
                break;

            case "KRYPTO KING":
                medalIconSprites[6].gameObject.SetActive(true);
                break;

            case "BORDER GUARD":
                medalIconSprites[7].gameObject.SetActive(true);
                break;

            case "INDESTRUCTIBLE":
                medalIconSprites[8].gameObject.SetActive(true);
                break;

            case "PURPLE HEART":
                medalIconSprites[9].gameObject.SetActive(true);
                break;

            case "COMPACTOR":
                medalIconSprites[10].gameObject.SetActive(true);
                break;

            case "INVADER":
                medalIconSprites[11].gameObject.SetActive(true);
                break;

            case "MASTER KILLER":
                medalIconSprites[12].gameObject.SetActive(true);
                break;

            case "JUGGERNAUT":
                medalIconSprites[13].gameObject.SetActive(true);
                break;

            case "UNDER SIEGE":
                medalIconSprites[14].gameObject.SetActive(true);
                break;

            case "SURGEON":
                medalIconSprites[15].gameObject.SetActive(true);
                break;

            case "SHOCK AND AWE":
                medalIconSprites[16].gameObject.SetActive(true);
                break;

            case "COLLECTOR":
                medalIconSprites[17].gameObject.SetActive(true);
                break;

            case "EPIC COLLECTOR":
                medalIconSprites[18].gameObject.SetActive(true);
                break;
            }
        }
		// Both popups are closed so the panel opens on its main view.
		medalLegendPopupGO.SetActive(false);
		cardCollectionPopupGO.SetActive(false);
		
		Util.CenterOnScreen(this);
		state = State.Visible;
	}
	
	public void Deck1Tapped()
	{
		// Each deck button only sets the save name to load, then shares StartBattle.
		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck1";
		StartBattle();
	}
	
	public void Deck2Tapped()
	{
		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck2";
		StartBattle();
	}
	
	public void Deck3Tapped()
	{
		The.One.battleTransitionMgr.deckNameToLoad = "player1_deck3";
		StartBattle();
	}
	
	public void RetreatTapped()
	{
		state = State.Hidden;
		// Clearing the opposing commander here, with the panel moved off screen, leaves
		// lastCommanderFought untouched.
		The.One.gameMgr.opposingCommander = EnemyCommander.None;
		Util.MoveOffScreen(this);
		The.One.mainMenu.Show();
	}
	
	public void MedalsTapped()
	{
		state = State.MedalsPopup;
		medalLegendPopupGO.SetActive(true);
	}
	
	public void CloseMedalsPopup()
	{
		state = State.Visible;
		medalLegendPopupGO.SetActive(false);
	}
	
	public void CardsTapped()
	{
		state = State.CardsPopup;
		cardCollectionPopupGO.SetActive(true);
		// The overlay button is sized 20 units wider and taller than the magnified screen.
		cardCollectionOverlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		cardCollectionOverlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		Dictionary<CardRarity, List<CardCatalogListItem>> catalogListItems = new Dictionary<CardRarity, List<CardCatalogListItem>>();
		catalogListItems[CardRarity.Common] = new List<CardCatalogListItem>();
		catalogListItems[CardRarity.Rare] = new List<CardCatalogListItem>();
		catalogListItems[CardRarity.SuperRare] = new List<CardCatalogListItem>();
		
		// Owned counts come from the player's library by card name; a card not in the library is
		// configured with 0.
		List<Card> cards = The.One.csvMgr.GetCardsByOwner(The.One.gameMgr.opposingCommanderSpriteName);
		var libraryDict = The.One.deckMgr.LoadLibraryDict();
		foreach (var card in cards)
		{
			// Each item is popped from the shared pool and tracked so CloseCardsPopup can return
			// it.
			GameObject cardGO = The.One.cardCatalogListItemPool.Pop();
			CardCatalogListItem listItem = cardGO.GetComponent<CardCatalogListItem>();
			listItem.transform.parent = cardCollectionPopupGO.transform;
			if (libraryDict.ContainsKey(card.cardName))
			{
				listItem.Configure(card, libraryDict[card.cardName]);
			}
			else
			{
				listItem.Configure(card, 0);
			}
			// Only Common, Rare and SuperRare have lists, so every card's rarity must be one of
			// those three.
			catalogListItems[card.rarity].Add(listItem);
			_currentCardCatalogListItems.Add(listItem);
		}
		
		float iconSize = 34.0f;
		float horizonSpacing = 9.0f;
		float commonRow1Y = 59.0f;
		float commonRow2Y = 8.0f;
		float rareRowY = -54.0f;
		float superRareRowY = -116.0f;
		
		// Commons split over two rows with the extra one in row 1, for example 5 commons give 3
		// and 2; the int division on the next line already drops the half.
		float commonRow1Count = Mathf.Ceil(catalogListItems[CardRarity.Common].Count / 2.0f);
		float commonRow2Count = Mathf.Floor(catalogListItems[CardRarity.Common].Count / 2);
		float rareRowCount = catalogListItems[CardRarity.Rare].Count;
		float superRareRowCount = catalogListItems[CardRarity.SuperRare].Count;
		
		// Each row is centred on x 0: for 3 icons the width is 3*34 + 2*9 = 120, so it starts at
		// -60 and items sit at -60, -17 and 26. An empty row's start value goes unused because its
		// loop never runs.
		float commonRow1StartingX = -Mathf.Ceil( ((commonRow1Count * iconSize) + ((commonRow1Count - 1) * horizonSpacing)) / 2.0f );
		float commonRow2StartingX = -Mathf.Ceil( ((commonRow2Count * iconSize) + ((commonRow2Count - 1) * horizonSpacing)) / 2.0f );
		float rareRowStartingX = -Mathf.Ceil( ((rareRowCount * iconSize) + ((rareRowCount - 1) * horizonSpacing)) / 2.0f );
		float superRareRowStartingX = -Mathf.Ceil( ((superRareRowCount * iconSize) + ((superRareRowCount - 1) * horizonSpacing)) / 2.0f );
		
		for (int i = 0; i < commonRow1Count; i++)
		{
			catalogListItems[CardRarity.Common][i].transform.localPosition = new Vector3(commonRow1StartingX + (iconSize * i) + (horizonSpacing * i), commonRow1Y, -1);
		}
		
		// Row 2 continues in the commons list after the first commonRow1Count items.
		for (int i = 0; i < commonRow2Count; i++)
		{
			catalogListItems[CardRarity.Common][i + (int)commonRow1Count].transform.localPosition = new Vector3(commonRow2StartingX + (iconSize * i) + (horizonSpacing * i), commonRow2Y, -1);
		}
		
		for (int i = 0; i < catalogListItems[CardRarity.Rare].Count; i++)
		{
			catalogListItems[CardRarity.Rare][i].transform.localPosition = new Vector3(rareRowStartingX + (iconSize * i) + (horizonSpacing * i), rareRowY, -1);
		}
		
		for (int i = 0; i < catalogListItems[CardRarity.SuperRare].Count; i++)
		{
			catalogListItems[CardRarity.SuperRare][i].transform.localPosition = new Vector3(superRareRowStartingX + (iconSize * i) + (horizonSpacing * i), superRareRowY, -1);
		}
	}
	
	public void CloseCardsPopup()
	{
		// Items are recycled from the front until the list is empty, so the next CardsTapped
		// starts with no leftover items.
		while (_currentCardCatalogListItems.Count > 0)
		{
			var item = _currentCardCatalogListItems[0];
			item.Recycle();
			_currentCardCatalogListItems.RemoveAt(0);
		}
		
		state = State.Visible;
		cardCollectionPopupGO.SetActive(false);
	}
	
	public void StartBattle()
	{
		// The protip flag is saved before the transition begins; the coroutine runs on
		// battleTransitionMgr, not on this panel.
		PlayerPrefs.SetInt("player1_first_protip", 1);
		PlayerPrefs.Save();
		The.One.battleTransitionMgr.StartCoroutine(The.One.battleTransitionMgr.TransitionIntoBattle());
	}
}
