/*
 * Drives the options menu on the main menu and in battle: saved controls, the development page,
 * external links, and the battle commands. StartBattleToEnemyTurn enters a battle and uses
 * ToEnemyTurn to pass play to the enemy. OpenOptions taps a button and then runs 0.2 seconds so
 * the menu is open before the next tap. The menu's button is "optionsButton" and the battle's is
 * "optionButton". Settings are saved when the overlay is tapped, and a Restart checks what reads
 * back.
 */
using UnityEngine;
using Xunit;

public class OptionsTests {
	/// A battle against Fancybot, run on to the enemy's turn by the player's FIGHT.
	static The StartBattleToEnemyTurn() {
		The the = TestGame.StartAtMainMenu();
		TestGame.IntoBattle(the, "Fancybot");
		ToEnemyTurn(the.battleMgr);
		return the;
	}

	/// The enemy is given a troop and the means to pay it, so its turn lasts while it deploys.
	static void ToEnemyTurn(BattleMgr battle) {
		// Every entry of the enemy's meta array is set to 10.
		for (int i = 0; i < battle.AI.commanderInfo.meta.Length; i++) {
			battle.AI.commanderInfo.meta[i] = 10;
		}
		battle.cardHandYellow.DealCard("TIN SOLDIER");
		TestGame.Tap("fightButton");
		// The FIGHT tap ends the player's turn; the test fails if the enemy's turn has not begun
		// within 30 seconds.
		Assert.True(Engine.RunUntil(() => battle.turnMgr.currentTeam == Team.YellowTeam, 30f));
	}

	static void OpenOptions(string button) {
		TestGame.Tap(button);
		Engine.Run(0.2f);
	}

	[Fact]
	public void ChangedControlsAreSavedByTheOverlayAndSurviveARelaunch() {
		The the = TestGame.StartAtMainMenu();
		// Only a development build shows DevOptionsButton, as PlayersBuildTests checks.
		Debug.SetDebugBuild(true);
		OpenOptions("optionsButton");
		OptionsMenu options = the.optionsMenu;
		Assert.Equal(0f, Time.timeScale);

		TestGame.Tap("TurboModeToggleBtn");
		Assert.True(options.TurboFlame.gameObject.activeSelf);
		TestGame.Drag("MusicVolumeSlider", 0.3f);
		TestGame.Drag("SoundFXVolumeSlider", 0.4f);
		// Each slider value reaches its audio source at once, before anything is saved.
		Assert.Equal(0.3f, the.soundMgr.themeBattleSource.volume);
		Assert.Equal(0.4f, the.soundMgr.buttonSource.volume);

		TestGame.Tap("DevOptionsButton");
		TestGame.Tap("PacifistCommandersToggleBtn");
		TestGame.Type("XPTextField", "1234");
		TestGame.Tap("BackToNormalOptionsButton");
		// Going back hides the development page, including the XP field.
		Assert.Null(Finger.Find("XPTextField"));
		// The overlay tap saves the settings and resumes the game.
		TestGame.Tap("optionsMenu/overlayButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(the.persistenceMgr.isTurboMode);

		the = TestGame.Restart();
		TestGame.RunToMainMenu(the);
		OpenOptions("optionsButton");
		options = the.optionsMenu;
		Assert.Equal("Checked", options.TurboModeToggleBtn.StateName);
		Assert.Equal("Checked", options.PacifistCommandersToggleBtn.StateName);
		// A toggle that was never tapped reads back as unchecked.
		Assert.Equal("Unchecked", options.UnlockAllEnemiesToggleBtn.StateName);
		Assert.Equal("1234", options.XPTextField.Text);
		Assert.Equal(0.3f, options.MusicVolumeSlider.Value);
		// The music volume is also applied to the main-menu theme after the relaunch.
		Assert.Equal(0.3f, the.soundMgr.themeMainSource.volume);
		Assert.True(the.optionsMenu.TurboFlame.gameObject.activeSelf);
	}

	[Fact]
	public void XPTextThatIsNotAWholeNumberLeavesTheXPAndSavesTheRest() {
		The the = TestGame.StartAtMainMenu();
		Debug.SetDebugBuild(true);
		OpenOptions("optionsButton");
		TestGame.Tap("TurboModeToggleBtn");
		TestGame.Tap("DevOptionsButton");
		// "12x" is not a whole number.
		TestGame.Type("XPTextField", "12x");
		TestGame.Tap("optionsMenu/overlayButton");

		// The XP pref stays at 0 while the turbo toggle from the same visit is saved as 1.
		Assert.Equal(0, PlayerPrefs.GetInt("player1_xp", 0));
		Assert.Equal(1, PlayerPrefs.GetInt("player1_turbo_mode", 0));
		the = TestGame.Restart();
		TestGame.RunToMainMenu(the);
		OpenOptions("optionsButton");
		Assert.Equal("0", the.optionsMenu.XPTextField.Text);
	}

	[Fact]
	public void TheDevPageFillsAndNukesTheLibraryAndHidesWithItsControls() {
		The the = TestGame.StartAtMainMenu();
		Debug.SetDebugBuild(true);
		OpenOptions("optionsButton");
		TestGame.Tap("DevOptionsButton");
		// VictoryNowButton is absent from the development page on the menu; the battle's page
		// shows it.
		Assert.Null(Finger.Find("VictoryNowButton"));
		TestGame.Tap("FillLibraryButton");
		// Tapping the popup's overlay cancels the fill, so its OK button is gone.
		TestGame.Tap("popupOverlayButton");
		Assert.Null(Finger.Find("FillLibraryOkButton"));

		TestGame.Tap("FillLibraryButton");
		TestGame.Tap("FillLibraryOkButton");
		// After the fill, COSMO KNIGHT has three copies in the library.
		Assert.Equal(3, DeckMgr.Count(the.deckMgr.LoadLibrary())["COSMO KNIGHT"]);
		// The fill gives eight of each numeral.
		Assert.Equal(8 * the.csvMgr.numbers.Count, the.deckMgr.LoadLibraryNumerals().Count);

		TestGame.Tap("NukeLibraryButton");
		TestGame.Tap("NukeLibraryOkButton");
		Assert.Equal(the.csvMgr.GetDeck("STARTER DECK"), the.deckMgr.LoadLibrary());
		Assert.Equal(the.csvMgr.GetDeck("STARTER NUMERALS"), the.deckMgr.LoadLibraryNumerals());
		// The nuke also marks deck 3 as edited and resets it to the starter deck.
		Assert.True(the.deckMgr.IsDeckEdited("player1_deck3"));
		Assert.Equal(the.csvMgr.GetDeck("STARTER DECK"), the.deckMgr.LoadDeck("player1_deck3"));

		TestGame.Tap("BackToNormalOptionsButton");
		Assert.Null(Finger.Find("FillLibraryButton"));
		Assert.Null(Finger.Find("NukeLibraryButton"));
		Assert.NotNull(Finger.Find("DevOptionsButton"));
	}

	[Fact]
	public void FeedbackAndRateReachTheirPages() {
		The the = TestGame.StartAtMainMenu();
		OpenOptions("optionsButton");
		TestGame.Tap("FeedbackButtonOther");
		// The feedback button opens a mailto: address, which is the last URL recorded.
		Assert.StartsWith("mailto:", Application.openedURLs[Application.openedURLs.Count - 1]);
		int requests = EtceteraAndroid.reviewPageRequests.Count;
		// The options are opened again for the rate button.
		OpenOptions("optionsButton");
		TestGame.Tap("RateButtonOther");
		Assert.Equal(requests + 1, EtceteraAndroid.reviewPageRequests.Count);
		// Neither link leaves the game paused.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void OnTheEnemysTurnDrawAgainRestartAndVictoryNowWork() {
		The the = StartBattleToEnemyTurn();
		OpenOptions("optionButton");
		// The battle's options have no credits button.
		Assert.Null(Finger.Find("CreditsButton"));
		int drawPile = the.battleMgr.cardPileMgr.drawPiles[Team.BlueTeam].Count;
		TestGame.Tap("DrawAgainButton");
		Engine.Run(3f);
		Assert.False(the.battleMgr.cardHand.IsEmpty());
		// Drawing again fills the hand from the player's draw pile, so the pile shrinks.
		Assert.True(the.battleMgr.cardPileMgr.drawPiles[Team.BlueTeam].Count < drawPile);

		// A restart drops the saved battle and starts the same opponent afresh.
		BattleMgr oldBattle = the.battleMgr;
		// A save is written first, so the restart has a saved battle to drop.
		the.persistenceMgr.SaveGameInProgress();
		OpenOptions("optionButton");
		TestGame.Tap("RestartButton");
		TestGame.Tap("PopupRestartOKButton");
		Assert.False(ES2.Exists("asg.txt"));
		// Waits up to 30 seconds for a new battle manager whose player can act.
		Assert.True(Engine.RunUntil(() => the.battleMgrExists && the.battleMgr != oldBattle && TestGame.PlayerCanPlay(the.battleMgr), 30f));
		// The old manager compares equal to null, as a destroyed Unity object does.
		Assert.True(oldBattle == null);
		Assert.Equal(EnemyCommander.Fancybot, the.gameMgr.opposingCommander);
		Assert.Equal(1f, Time.timeScale);

		// The new battle is also brought to the enemy's turn before the development page is tried.
		ToEnemyTurn(the.battleMgr);
		Debug.SetDebugBuild(true);
		OpenOptions("optionButton");
		TestGame.Tap("DevOptionsButton");
		// The library buttons are absent from the battle's development page.
		Assert.Null(Finger.Find("FillLibraryButton"));
		TestGame.Tap("VictoryNowButton");
		Assert.True(Engine.RunUntil(() => Finger.Find("continueButton") != null, 10f));
		Assert.Equal("VICTORY!", the.debrief.titleLabel.Text);
	}

	[Fact]
	public void QuitWhileTheEnemysCardShowsLeavesNoCardOnTheMenu() {
		The the = StartBattleToEnemyTurn();
		// Waits up to 10 seconds for the enemy's card to be shown enlarged.
		Assert.True(Engine.RunUntil(() => the.expandedCard.isVisible, 10f));
		OpenOptions("optionButton");
		TestGame.Tap("QuitButton");
		TestGame.Tap("PopupQuitOKButton");
		Engine.Run(2f);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		// Quitting must also close the enlarged card, so its button does not remain over the menu.
		Assert.Null(Finger.Find("expandedCard/backgroundButton"));
	}

	[Fact]
	public void QuitFromABattleLandsOnTheMainMenuWithNothingToResume() {
		The the = StartBattleToEnemyTurn();
		OpenOptions("optionButton");
		TestGame.Tap("QuitButton");
		TestGame.Tap("PopupQuitCancelButton");
		// Cancel only closes the popup; the quit is then confirmed.
		Assert.Null(Finger.Find("PopupQuitOKButton"));
		TestGame.Tap("QuitButton");
		TestGame.Tap("PopupQuitOKButton");
		Engine.Run(2f);
		Assert.False(the.battleMgrExists);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Finger.Find("TurboModeToggleBtn"));

		the = TestGame.Restart();
		Engine.Run(1f);
		// On the next launch the story runs and no battle is resumed.
		Assert.NotNull(the.story);
		Assert.False(the.battleMgrExists);
	}
}
