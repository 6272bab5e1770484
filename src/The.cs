using UnityEngine;

/// <summary>
/// The first scene's root. The.One reaches every manager, screen and pool; the battle is loaded
/// and unloaded on its own.
/// </summary>
public class The : MonoBehaviour {
	public static The One;

	public MainCamera mainCamera;
	public PersistenceMgr persistenceMgr;
	public CsvMgr csvMgr;
	public LogMgr logMgr;
	public XPManager xpMgr;
	public GameMgr gameMgr;
	public SoundMgr soundMgr;
	public SpeechManager speechMgr;
	public MedalMgr medalMgr;
	public DeckMgr deckMgr;
	public FunctionMode functionMode;

	public Starfield starfield;
	public Story story;
	public Title title;
	public MainMenu mainMenu;
	public OptionsMenu optionsMenu;
	public ExitConfirm exitConfirm;
	public BattleConfirm battleConfirm;
	public BattleTransitionMgr battleTransitionMgr;
	public VS vs;
	public Debrief debrief;
	public Credits ending;
	public DeckEditor deckEditor;
	public Store store;
	public CombatCardExpanded expandedCard;
	public TapToContinue tapToContinue;

	public GameObjectPool combatCardPool;
	public GameObjectPool combatCardYellowPool;
	public GameObjectPool cardSkullPool;
	public GameObjectPool cardAbilityPool;
	public GameObjectPool cardListItemPool;
	public GameObjectPool cardCatalogListItemPool;
	public GameObjectPool troopPool;
	public GameObjectPool bombEffectPool;
	public GameObjectPool tutorialArrowStraightPool;
	public GameObjectPool tutorialArrowAngledPool;

	/// <summary>
	/// Set while a battle is loaded, null otherwise.
	/// </summary>
	[System.NonSerialized]
	public BattleMgr battleMgr;

	public bool battleMgrExists {
		get { return battleMgr != null; }
	}

	public bool hasDeckEditor {
		get { return deckEditor != null; }
	}

	public void Awake() {
		One = this;
	}

	public void UnloadStory() {
		if (story != null) {
			Destroy(story.gameObject);
		}
		story = null;
	}

	public void UnloadTitle() {
		if (title != null) {
			Destroy(title.gameObject);
		}
		title = null;
	}

	/// <summary>
	/// The doors are used again for every battle, so they are only moved off screen.
	/// </summary>
	public void UnloadVS() {
		if (vs != null) {
			Util.MoveOffScreen(vs);
		}
	}

	/// <summary>
	/// The debrief is shown again after every battle, so it is only moved off screen.
	/// </summary>
	public void UnloadDebrief() {
		if (debrief != null) {
			Util.MoveOffScreen(debrief);
		}
	}

	/// <summary>
	/// Destroys the battle with everything under it, and forgets the troops and cards that went
	/// with it; the tutorial's TAP TO CONTINUE goes too.
	/// </summary>
	public void UnloadBattle() {
		if (battleMgr != null) {
			Destroy(battleMgr.gameObject);
		}
		battleMgr = null;
		tapToContinue.Hide();
		gameMgr.allTroopSprites.RemoveAll(t => t == null);
		gameMgr.allCombatCards.RemoveAll(c => c == null);
		gameMgr.allYellowCombatCards.RemoveAll(c => c == null);
		gameMgr.overkillPoints = 0;
	}
}
