using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the scenes hold beyond the single references the engine fills: the lists and arrays the
/// code indexes, the teams, the button targets the code never sets itself, the pools' prefabs,
/// and the objects two branches share. Each root is built inactive and activated last, so every
/// Awake sees it whole.
/// </summary>
public static class SceneSetup {
	/// <summary>
	/// The medals in the order of BattleConfirm's icon slots.
	/// </summary>
	private static readonly string[] medalNames = new string[] {
		"BARBARIAN", "HOPLITE", "TACTICIAN", "PERFECTIONIST", "EPIC STAR NERD", "TRUE CALCULORD",
		"KRYPTO KING", "BORDER GUARD", "INDESTRUCTIBLE", "PURPLE HEART", "COMPACTOR", "INVADER",
		"MASTER KILLER", "JUGGERNAUT", "UNDER SIEGE", "SURGEON", "SHOCK AND AWE", "COLLECTOR",
		"EPIC COLLECTOR"
	};

	public static The LoadFirstScene() {
		GameObject root = new GameObject("The");
		root.SetActive(false);
		The the = root.AddComponent<The>();

		// the size the scene's camera keeps when MainCamera finds none for the screen
		the.mainCamera.theCamera.orthographicSize = 160;
		the.logMgr.maxLogFileRows = 1000;

		the.combatCardPool.prefabPath = "Prefabs/CombatCard";
		the.combatCardYellowPool.prefabPath = "Prefabs/CombatCardYellow";
		the.cardSkullPool.prefabPath = "Prefabs/CardSkull";
		the.cardAbilityPool.prefabPath = "Prefabs/CardAbility";
		the.cardListItemPool.prefabPath = "Prefabs/CardListItem";
		the.cardCatalogListItemPool.prefabPath = "Prefabs/CardCatalogListItem";
		the.troopPool.prefabPath = "Prefabs/TroopSprite";
		the.bombEffectPool.prefabPath = "Prefabs/BombEffect";
		the.tutorialArrowStraightPool.prefabPath = "Prefabs/TutorialArrowStraight";
		the.tutorialArrowAngledPool.prefabPath = "Prefabs/TutorialArrowAngled";

		SetUpMainMenu(the.mainMenu);
		SetUpBattleConfirm(the.battleConfirm);
		SetUpVS(the.vs);
		SetUpOptionsMenu(the.optionsMenu);
		// the deck editor's card rows scroll
		the.deckEditor.deckListGO.AddComponent<UIScrollList>();
		the.deckEditor.libraryListGO.AddComponent<UIScrollList>();
		// the story panel's art is a screen wide; it slides out by that width
		the.story.storySprite.width = 480;
		Bind(the.story.overlayButton, the.story, "SkipStory");
		Bind(the.ending.skipButton, the.ending, "SkipButtonTapped");
		// the screens that come over the others sit on the GUI layer, in front of them
		Depth(-(int)SpriteLayer.GUI, the.optionsMenu.gameObject, the.exitConfirm.gameObject, the.debrief.gameObject, the.ending.gameObject);
		Depth(-(int)SpriteLayer.ExpandedCardOverlay, the.expandedCard.overlayButton.gameObject);

		// the screens not yet shown start where their own Hide leaves them
		Util.MoveOffScreen(the.story);
		the.mainMenu.Hide();
		the.optionsMenu.Hide();
		the.expandedCard.Hide();
		the.tapToContinue.Hide();
		Util.MoveOffScreen(the.battleConfirm);
		the.battleConfirm.medalLegendPopupGO.SetActive(false);
		the.battleConfirm.cardCollectionPopupGO.SetActive(false);

		root.SetActive(true);
		// the overlays that no code sizes cover the screen and 20 beyond, as the others
		UIButton medalLegendOverlayButton = the.battleConfirm.medalLegendPopupGO.transform.FindChild("medalLegendOverlayButton").GetComponent<UIButton>();
		foreach (UIButton overlay in new UIButton[] { the.exitConfirm.overlayButton, medalLegendOverlayButton }) {
			overlay.SetSize(the.mainCamera.screenWidthMagnified + 20, the.mainCamera.screenHeightMagnified + 20);
		}
		return the;
	}

	/// <summary>
	/// Commander markers on the star map, indexed by EnemyCommander: a discovered one is the button
	/// for its handler, an undiscovered one a locked marker that the unlock box can sit on. Both sit
	/// on that commander's star map destination, so centering on it brings them into view.
	/// </summary>
	private static void SetUpMainMenu(MainMenu mainMenu) {
		int length = (int)EnemyCommander.ShadowNerd + 1;
		mainMenu.discoveredCommanderGOs = new GameObject[length];
		mainMenu.undiscoveredCommanderGOs = new GameObject[length];
		mainMenu.lockBoxPositions = new Vector3[length];
		mainMenu.starMap.InitLayout();
		for (int i = (int)EnemyCommander.Fancybot; i < length; i++) {
			string name = ((EnemyCommander)i).ToString();
			Transform destination = mainMenu.starMap.destinations[i].transform;
			UIButton marker = Child<UIButton>(destination, name);
			Bind(marker, mainMenu, name + "Tapped");
			mainMenu.discoveredCommanderGOs[i] = marker.gameObject;
			mainMenu.undiscoveredCommanderGOs[i] = Child<PackedSprite>(destination, name + " undiscovered").gameObject;
			mainMenu.lockBoxPositions[i] = new Vector3(0, -24, -1);
		}
		// the screen buttons sit on the button panel
		Under(mainMenu.buttonsBackgroundButton, mainMenu.deckEditorButton, mainMenu.storeButton, mainMenu.optionsButton);
		Bind(mainMenu.deckEditorButton, mainMenu, "DeckEditorTapped");
		Bind(mainMenu.storeButton, mainMenu, "StoreTapped");
		Bind(mainMenu.optionsButton, mainMenu, "OptionsTapped");
	}

	/// <summary>
	/// One portrait per EnemyCommander and the 19 medal icons.
	/// </summary>
	private static void SetUpBattleConfirm(BattleConfirm battleConfirm) {
		int length = (int)EnemyCommander.ShadowNerd + 1;
		battleConfirm.enemySpriteGOs = new GameObject[length];
		for (int i = (int)EnemyCommander.SgtSlam; i < length; i++) {
			battleConfirm.enemySpriteGOs[i] = Child<PackedSprite>(battleConfirm.transform, ((EnemyCommander)i).ToString()).gameObject;
		}
		battleConfirm.medalIconSprites = new PackedSprite[medalNames.Length];
		for (int i = 0; i < medalNames.Length; i++) {
			battleConfirm.medalIconSprites[i] = Child<PackedSprite>(battleConfirm.transform, medalNames[i]);
		}
		Bind(battleConfirm.retreatButton, battleConfirm, "RetreatTapped");
		Bind(battleConfirm.medalsButton, battleConfirm, "MedalsTapped");
		Bind(battleConfirm.cardsButton, battleConfirm, "CardsTapped");
		Bind(Child<UIButton>(battleConfirm.transform, "deck1Button"), battleConfirm, "Deck1Tapped");
		Bind(battleConfirm.deck2Button, battleConfirm, "Deck2Tapped");
		Bind(battleConfirm.deck3Button, battleConfirm, "Deck3Tapped");
		Under(battleConfirm.cardCollectionPopupGO, battleConfirm.cardCollectionOverlayButton);
		Bind(battleConfirm.cardCollectionOverlayButton, battleConfirm, "CloseCardsPopup");
		Bind(Child<UIButton>(battleConfirm.medalLegendPopupGO.transform, "medalLegendOverlayButton"), battleConfirm, "CloseMedalsPopup");
		Depth(-1, battleConfirm.medalLegendPopupGO, battleConfirm.cardCollectionPopupGO);
	}

	/// <summary>
	/// The opponent's name and avatar on the yellow door, one per EnemyCommander.
	/// </summary>
	private static void SetUpVS(VS vs) {
		int length = (int)EnemyCommander.ShadowNerd + 1;
		vs.yellowNameSprites = new PackedSprite[length];
		vs.yellowAvatarSprites = new PackedSprite[length];
		for (int i = (int)EnemyCommander.SgtSlam; i < length; i++) {
			string name = ((EnemyCommander)i).ToString();
			vs.yellowNameSprites[i] = Child<PackedSprite>(vs.yellow.transform, name + " name");
			vs.yellowAvatarSprites[i] = Child<PackedSprite>(vs.yellow.transform, name + " avatar");
		}
	}

	/// <summary>
	/// Every control sits in the container the code moves to show and hide it: the whole options
	/// on the overlay, the normal and the dev page, their button sets for a battle and off it, and
	/// the popups on the popup overlay.
	/// </summary>
	private static void SetUpOptionsMenu(OptionsMenu optionsMenu) {
		Under(optionsMenu.overlayButton, optionsMenu.NormalOptionsGO.transform, optionsMenu.DevOptionsGO.transform, optionsMenu.popupOverlayButton);
		Under(optionsMenu.NormalOptionsGO, optionsMenu.TurboModeToggleBtn, optionsMenu.TurboFlame, optionsMenu.MusicVolumeSlider,
			optionsMenu.SoundFXVolumeSlider, optionsMenu.DevOptionsButton, optionsMenu.ButtonWrapperBattle.transform, optionsMenu.ButtonWrapperOther.transform);
		Under(optionsMenu.ButtonWrapperBattle, optionsMenu.RestartButton, optionsMenu.QuitButton, optionsMenu.DrawAgainButton,
			optionsMenu.FeedbackButtonBattle, optionsMenu.RateButtonBattle);
		Under(optionsMenu.ButtonWrapperOther, optionsMenu.CreditsButton, optionsMenu.FeedbackButtonOther, optionsMenu.RateButtonOther);
		Under(optionsMenu.DevOptionsGO, optionsMenu.UnlockAllEnemiesToggleBtn, optionsMenu.PayAnyNumeralToggleBtn, optionsMenu.PacifistCommandersToggleBtn,
			optionsMenu.XPTextField, optionsMenu.ButtonWrapperBattleDev.transform, optionsMenu.ButtonWrapperOtherDev.transform);
		Under(optionsMenu.popupOverlayButton, optionsMenu.restartMenuGO.transform, optionsMenu.quitMenuGO.transform, optionsMenu.rateMenuGO.transform,
			optionsMenu.FillLibraryDialogGO.transform, optionsMenu.NukeLibraryDialogGO.transform);
		// the popups come over the options' own buttons
		Depth(-1, optionsMenu.popupOverlayButton.gameObject);
		Under(optionsMenu.restartMenuGO, optionsMenu.PopupRestartOKButton, optionsMenu.PopupRestartCancelButton);
		Under(optionsMenu.quitMenuGO, optionsMenu.PopupQuitOKButton, optionsMenu.PopupQuitCancelButton);
		Under(optionsMenu.rateMenuGO, optionsMenu.PopupRateOKButton, optionsMenu.PopupRateCancelButton);

		Bind(optionsMenu.overlayButton, optionsMenu, "OverlayTapped");
		Bind(optionsMenu.popupOverlayButton, optionsMenu, "PopupCancelTapped");
		Bind(optionsMenu.TurboModeToggleBtn, optionsMenu, "TurboModeToggleTapped");
		Bind(optionsMenu.DevOptionsButton, optionsMenu, "DevOptionsButtonTapped");
		Bind(optionsMenu.CreditsButton, optionsMenu, "ViewCreditsButtonTapped");
		Bind(optionsMenu.RestartButton, optionsMenu, "RestartButtonTapped");
		Bind(optionsMenu.QuitButton, optionsMenu, "QuitButtonTapped");
		Bind(optionsMenu.DrawAgainButton, optionsMenu, "DrawAgainTapped");
		Bind(optionsMenu.FeedbackButtonBattle, optionsMenu, "FeedbackButtonTapped");
		Bind(optionsMenu.FeedbackButtonOther, optionsMenu, "FeedbackButtonTapped");
		Bind(optionsMenu.RateButtonBattle, optionsMenu, "RateButtonTapped");
		Bind(optionsMenu.RateButtonOther, optionsMenu, "RateButtonTapped");
		Bind(optionsMenu.PopupQuitOKButton, optionsMenu, "QuitConfirmTapped");
		Bind(optionsMenu.PopupQuitCancelButton, optionsMenu, "PopupCancelTapped");
		Bind(optionsMenu.PopupRestartOKButton, optionsMenu, "RestartConfirmTapped");
		Bind(optionsMenu.PopupRestartCancelButton, optionsMenu, "PopupCancelTapped");
		// the tutorial is offered off the battle, beside feedback and rate
		Bind(Child<UIButton>(optionsMenu.ButtonWrapperOther.transform, "TutorialButton"), optionsMenu, "TutorialButtonTapped");
		Bind(Child<UIButton>(optionsMenu.DevOptionsGO.transform, "BackToNormalOptionsButton"), optionsMenu, "BackToNormalOptionsButtonTapped");
		// Victory Now ends a battle, so it is offered with the battle's buttons
		Bind(Child<UIButton>(optionsMenu.ButtonWrapperBattleDev.transform, "VictoryNowButton"), optionsMenu, "VictoryNowButtonTapped");
		Bind(Child<UIButton>(optionsMenu.ButtonWrapperOtherDev.transform, "FillLibraryButton"), optionsMenu, "FillLibraryButtonTapped");
		Bind(Child<UIButton>(optionsMenu.ButtonWrapperOtherDev.transform, "NukeLibraryButton"), optionsMenu, "NukeLibraryButtonTapped");
		Bind(Child<UIButton>(optionsMenu.FillLibraryDialogGO.transform, "FillLibraryOkButton"), optionsMenu, "FillLibraryOkTapped");
		Bind(Child<UIButton>(optionsMenu.NukeLibraryDialogGO.transform, "NukeLibraryOkButton"), optionsMenu, "NukeLibraryOkTapped");
	}

	/// <summary>
	/// Creates the battle, sets it up and activates it.
	/// </summary>
	public static BattleMgr LoadBattle() {
		GameObject root = new GameObject("Battle");
		root.SetActive(false);
		BattleMgr battleMgr = root.AddComponent<BattleMgr>();

		battleMgr.CommanderBlue.team = Team.BlueTeam;
		battleMgr.CommanderYellow.team = Team.YellowTeam;
		battleMgr.cardHand.team = Team.BlueTeam;
		battleMgr.cardHandYellow.team = Team.YellowTeam;

		SetUpDashboard(battleMgr);
		SetUpLanes(battleMgr);
		SetUpHands(battleMgr);
		SetUpTactics(battleMgr.tactics);

		// the piles the hands discard to are the battle's own
		Object.Destroy(battleMgr.cardPileMgr.discardPileBlueGO);
		Object.Destroy(battleMgr.cardPileMgr.discardPileYellowGO);
		battleMgr.cardPileMgr.discardPileBlueGO = battleMgr.discardPileBlueGO;
		battleMgr.cardPileMgr.discardPileYellowGO = battleMgr.discardPileYellowGO;
		Util.MoveOffScreen(battleMgr.discardPileBlueGO);
		Util.MoveOffScreen(battleMgr.discardPileYellowGO);

		// the opponent's speech bubble, with its text in it, shown with the first line
		battleMgr.yellowSpriteText.transform.parent = battleMgr.yellowBubbleGO.transform;
		battleMgr.yellowBubbleGO.SetActive(false);
		Bind(battleMgr.yellowBubbleGO.AddComponent<UIButton>(), The.One.speechMgr, "BubbleTapped");

		Object.Destroy(battleMgr.tutorialMgr.gunnyAI.gameObject);
		battleMgr.tutorialMgr.gunnyAI = battleMgr.AI;

		root.SetActive(true);
		return battleMgr;
	}

	/// <summary>
	/// One right panel with the bottom panel beside it, whichever field reaches them; the panels'
	/// fixed sizes are the scene's.
	/// </summary>
	private static void SetUpDashboard(BattleMgr battleMgr) {
		DashboardRight dashRight = battleMgr.battle.dashboard.dashboardRight;
		Object.Destroy(battleMgr.dashRight.gameObject);
		Object.Destroy(battleMgr.dashBottom.gameObject);
		battleMgr.dashRight = dashRight;
		battleMgr.dashBottom = dashRight.dashboardBottom;

		dashRight.packedSprite.width = 60;
		dashRight.borderSprite.width = 1;
		dashRight.dashboardBottom.packedSprite.height = 162;
		dashRight.dashboardBottom.borderSprite.height = 1;
	}

	/// <summary>
	/// 21 zones a lane, indexed by ZoneID, and the lane buttons' lanes.
	/// </summary>
	private static void SetUpLanes(BattleMgr battleMgr) {
		BattleLanes battleLanes = battleMgr.battlefield.battleLanes;
		battleLanes.zonesLaneA = Zones(battleLanes.laneAGO, LaneID.A);
		battleLanes.zonesLaneB = Zones(battleLanes.laneBGO, LaneID.B);
		battleLanes.zonesLaneC = Zones(battleLanes.laneCGO, LaneID.C);
		battleLanes.laneButtonA.laneID = LaneID.A;
		battleLanes.laneButtonB.laneID = LaneID.B;
		battleLanes.laneButtonC.laneID = LaneID.C;
		Bind(battleLanes.cancelButton, battleMgr.deploymentMgr, "CancelTapped");

		Object.Destroy(battleLanes.dashboardRightSprite.gameObject);
		Object.Destroy(battleLanes.dashboardBottomSprite.gameObject);
		battleLanes.dashboardRightSprite = battleMgr.dashRight.packedSprite;
		battleLanes.dashboardBottomSprite = battleMgr.dashBottom.packedSprite;
	}

	private static List<Zone> Zones(GameObject laneGO, LaneID lane) {
		List<Zone> zones = new List<Zone>();
		for (int i = 0; i <= (int)ZoneID.YellowBase; i++) {
			Zone zone = Child<Zone>(laneGO.transform, "Zone " + lane + " " + (ZoneID)i);
			// Battlefield.Start links the neighbours before BattleLanes.InitLayout runs
			zone.LaneID = lane;
			zone.ZoneID = (ZoneID)i;
			zones.Add(zone);
		}
		return zones;
	}

	/// <summary>
	/// The blue hand (CardHandGO) and the calculator sit side by side on the bottom panel. The
	/// hand has 6 projectors; the calculator 9 projectors, each with its numeral on it.
	/// </summary>
	private static void SetUpHands(BattleMgr battleMgr) {
		Transform bottomPanel = battleMgr.dashBottom.packedSprite.transform;

		battleMgr.CardHandGO.transform.parent = bottomPanel;
		battleMgr.CardHandGO.transform.localPosition = new Vector3(0, 0, -1);
		CardHandBlue cardHandBlue = battleMgr.CardHandGO.AddComponent<CardHandBlue>();
		cardHandBlue.projectors = new List<BTButton>();
		for (int i = 0; i < 6; i++) {
			cardHandBlue.projectors.Add(Child<BTButton>(cardHandBlue.transform, "projector " + i));
		}
		battleMgr.cardHand.transform.parent = cardHandBlue.transform;

		CalculatorLogic calcLogic = battleMgr.calcLogic;
		CardHandNumbers cardHandNumbers = calcLogic.cardHandNumerals;
		cardHandNumbers.transform.parent = bottomPanel;
		Object.Destroy(cardHandNumbers.dashboardRight.gameObject);
		Object.Destroy(cardHandNumbers.cardHandBlueButton.gameObject);
		cardHandNumbers.dashboardRight = battleMgr.dashRight;
		cardHandNumbers.cardHandBlueButton = cardHandBlue.borderButton;

		cardHandNumbers.projectors = new List<BTButton>();
		cardHandNumbers.numerals = new List<Numeral>();
		for (int i = 0; i < (int)CalculatorLogic.CardSlot.Length; i++) {
			string slot = ((CalculatorLogic.CardSlot)i).ToString();
			BTButton projector = Child<BTButton>(cardHandNumbers.transform, "projector " + slot);
			cardHandNumbers.projectors.Add(projector);

			// made under the calculator, so calculatorLogic is the battle's one
			Numeral numeral = Child<Numeral>(calcLogic.transform, "numeral " + slot);
			numeral.transform.parent = projector.transform;
			numeral.transform.localPosition = new Vector3(0, 0, -1);
			numeral.label.gameObject.AddComponent<FixedSpriteLayer>().layer = SpriteLayer.CalcButtonNumerals;
			// each look calls its own handler: buttonNormalSelected calls NormalActiveTapped
			foreach (Transform look in numeral.transform) {
				if (look.GetComponent<UIButton>() != null) {
					Bind(look.GetComponent<UIButton>(), numeral, look.name.Substring("button".Length).Replace("Selected", "Active") + "Tapped");
				}
			}
			cardHandNumbers.numerals.Add(numeral);
		}
	}

	/// <summary>
	/// Phaser beams are indexed by LaneID; slot 0 stays empty.
	/// </summary>
	private static void SetUpTactics(Tactics tactics) {
		tactics.phasersBlue1 = Phasers(tactics, "phaserBlue1");
		tactics.phasersBlue2 = Phasers(tactics, "phaserBlue2");
		tactics.phasersYellow1 = Phasers(tactics, "phaserYellow1");
		tactics.phasersYellow2 = Phasers(tactics, "phaserYellow2");
	}

	private static BTButton[] Phasers(Tactics tactics, string name) {
		BTButton[] phasers = new BTButton[(int)LaneID.C + 1];
		for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
			phasers[i] = Child<BTButton>(tactics.transform, name + " " + (LaneID)i);
		}
		return phasers;
	}

	/// <summary>
	/// A new object under parent, at its origin, carrying a T (filled by the engine there).
	/// </summary>
	private static T Child<T>(Transform parent, string name) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Puts each part under the container, at its origin.
	/// </summary>
	private static void Under(Component container, params Component[] parts) {
		foreach (Component part in parts) {
			part.transform.parent = container.transform;
			part.transform.localPosition = Vector3.zero;
		}
	}

	private static void Under(GameObject container, params Component[] parts) {
		Under(container.transform, parts);
	}

	/// <summary>
	/// Sets each part's depth on its parent; a smaller z is nearer the camera, so in front.
	/// </summary>
	private static void Depth(float z, params GameObject[] parts) {
		foreach (GameObject part in parts) {
			part.transform.localPosition = new Vector3(part.transform.localPosition.x, part.transform.localPosition.y, z);
		}
	}

	private static void Bind(AutoSpriteControlBase control, MonoBehaviour script, string method) {
		control.scriptWithMethodToInvoke = script;
		control.methodToInvoke = method;
	}
}
