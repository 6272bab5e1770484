using UnityEngine;
using Xunit;

public class OptionsTests {
	static OptionsMenu Open(The the) {
		the.optionsMenu.Show();
		Engine.Run(0.2f);
		return the.optionsMenu;
	}

	/// A battle against Fancybot, run on to the enemy's turn.
	static The StartBattleToEnemyTurn() {
		The the = TestGame.StartAtMainMenu();
		the.mainMenu.FancybotTapped();
		the.battleConfirm.StartBattle();
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment, 30f);
		TurnManager turnMgr = the.battleMgr.turnMgr;
		turnMgr.StartCoroutine(turnMgr.BeginAdvancementPhase());
		Engine.RunUntil(() => turnMgr.currentTeam == Team.YellowTeam, 30f);
		return the;
	}

	[Fact]
	public void ChangedControlsAreSavedByTheOverlayAndSurviveARelaunch() {
		The the = TestGame.StartAtMainMenu();
		Debug.SetDebugBuild(true);
		the.mainMenu.optionsButton.Tap();
		Engine.Run(0.2f);
		OptionsMenu options = the.optionsMenu;
		Assert.Equal(0f, Time.timeScale);

		options.TurboModeToggleBtn.Tap();
		Assert.True(options.TurboFlame.gameObject.activeSelf);
		TestGame.Drag("MusicVolumeSlider", 0.3f);
		TestGame.Drag("SoundFXVolumeSlider", 0.4f);
		Assert.Equal(0.3f, the.soundMgr.themeBattleSource.volume);
		Assert.Equal(0.4f, the.soundMgr.buttonSource.volume);

		options.DevOptionsButton.Tap();
		options.PacifistCommandersToggleBtn.Tap();
		options.XPTextField.Text = "1234";
		options.BackToNormalOptionsButtonTapped();
		options.overlayButton.Tap();
		Assert.Equal(1f, Time.timeScale);
		Assert.True(the.persistenceMgr.isTurboMode);

		the = TestGame.Restart();
		options = Open(the);
		Assert.Equal("Checked", options.TurboModeToggleBtn.StateName);
		Assert.Equal("Checked", options.PacifistCommandersToggleBtn.StateName);
		Assert.Equal("Unchecked", options.UnlockAllEnemiesToggleBtn.StateName);
		Assert.Equal("1234", options.XPTextField.Text);
		Assert.Equal(0.3f, options.MusicVolumeSlider.Value);
		Assert.Equal(0.3f, the.soundMgr.themeMainSource.volume);
		Assert.True(the.optionsMenu.TurboFlame.gameObject.activeSelf);
	}

	[Fact]
	public void XPTextThatIsNotAWholeNumberStoresNothing() {
		The the = TestGame.StartAtMainMenu();
		Debug.SetDebugBuild(true);
		OptionsMenu options = Open(the);
		options.TurboModeToggleBtn.Tap();
		options.XPTextField.Text = "12x";
		options.overlayButton.Tap();

		Assert.Equal(0, PlayerPrefs.GetInt("player1_xp", 0));
		Assert.Equal(0, PlayerPrefs.GetInt("player1_turbo_mode", 0));
		the = TestGame.Restart();
		Assert.Equal("0", Open(the).XPTextField.Text);
	}

	[Fact]
	public void FillThenNukeTheLibrary() {
		The the = TestGame.StartAtMainMenu();
		Debug.SetDebugBuild(true);
		OptionsMenu options = Open(the);
		options.FillLibraryButtonTapped();
		options.PopupCancelTapped();
		Assert.NotEqual(Vector3.zero, options.FillLibraryDialogGO.transform.localPosition);

		options.FillLibraryOkTapped();
		Assert.Equal(3, DeckMgr.Count(the.deckMgr.LoadLibrary())["COSMO KNIGHT"]);
		Assert.Equal(8 * the.csvMgr.numbers.Count, the.deckMgr.LoadLibraryNumerals().Count);

		options.NukeLibraryOkTapped();
		Assert.Equal(the.csvMgr.GetDeck("STARTER DECK"), the.deckMgr.LoadLibrary());
		Assert.Equal(the.csvMgr.GetDeck("STARTER NUMERALS"), the.deckMgr.LoadLibraryNumerals());
		Assert.True(the.deckMgr.IsDeckEdited("player1_deck3"));
		Assert.Equal(the.csvMgr.GetDeck("STARTER DECK"), the.deckMgr.LoadDeck("player1_deck3"));
	}

	[Fact]
	public void MenuButtonsReachTheirJobs() {
		The the = TestGame.StartAtMainMenu();
		OptionsMenu options = Open(the);
		options.FeedbackButtonOther.Tap();
		Assert.StartsWith("mailto:", Application.openedURLs[Application.openedURLs.Count - 1]);
		int requests = EtceteraAndroid.reviewPageRequests.Count;
		options.RateButtonOther.Tap();
		Assert.Equal(requests + 1, EtceteraAndroid.reviewPageRequests.Count);

		Open(the).CreditsButton.Tap();
		Engine.Run(1f);
		Assert.True(the.ending.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);

		the = TestGame.StartAtMainMenu();
		Open(the).TutorialButtonTapped();
		Engine.RunUntil(() => the.battleMgrExists && !the.battleTransitionMgr.isTransitioning, 30f);
		Assert.True(the.gameMgr.isTutorial);
		Assert.Equal(EnemyCommander.SgtSlam, the.gameMgr.opposingCommander);
	}

	[Fact]
	public void OnTheEnemysTurnDrawAgainRestartAndVictoryNowWork() {
		The the = StartBattleToEnemyTurn();
		OptionsMenu options = Open(the);
		Assert.Equal(Vector3.zero, options.ButtonWrapperBattle.transform.localPosition);
		int drawPile = the.battleMgr.cardPileMgr.drawPiles[Team.BlueTeam].Count;
		options.DrawAgainButton.Tap();
		Engine.Run(3f);
		Assert.False(the.battleMgr.cardHand.IsEmpty());
		Assert.True(the.battleMgr.cardPileMgr.drawPiles[Team.BlueTeam].Count < drawPile);

		BattleMgr oldBattle = the.battleMgr;
		Open(the).RestartButton.Tap();
		options.PopupRestartOKButton.Tap();
		Engine.RunUntil(() => the.battleMgrExists && the.battleMgr != oldBattle && !the.battleTransitionMgr.isTransitioning, 30f);
		Assert.True(oldBattle == null);
		Assert.Equal(EnemyCommander.Fancybot, the.gameMgr.opposingCommander);
		Assert.Equal(1f, Time.timeScale);

		Debug.SetDebugBuild(true);
		Open(the).DevOptionsButton.Tap();
		options.VictoryNowButtonTapped();
		Engine.Run(3f);
		Assert.True(the.debrief != null && the.debrief.isVictory);
	}

	[Fact]
	public void QuitFromABattleLandsOnTheMainMenuWithNoBattle() {
		The the = StartBattleToEnemyTurn();
		OptionsMenu options = Open(the);
		options.QuitButton.Tap();
		options.PopupQuitOKButton.Tap();
		Engine.Run(2f);
		Assert.False(the.battleMgrExists);
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Screen.height, -options.overlayButton.transform.localPosition.y);
	}
}
