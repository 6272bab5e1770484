/*
 * Checks the main menu as the player's progress changes: the XP label, the tip, which commander
 * markers are discovered and where the unlock box sits, plus the buttons and the escape prompt.
 * Progress is written to PlayerPrefs or xpMgr and saved, and the game is then restarted and run to
 * the menu, so the menu is built from the stored values. AssertDiscovered checks the marker pairs
 * for commanders 2 to 9.
 */
using System;
using UnityEngine;
using Xunit;

public class MainMenuTests {
	/// <summary>
	/// The label text joins its lines with the platform newline.
	/// </summary>
	static string NL = Environment.NewLine;

	/// <summary>
	/// For each commander from 2 to 9, exactly one of its two markers is active. For example,
	/// lastDiscovered 4 shows markers 2 to 4 as discovered and 5 to 9 as undiscovered.
	/// </summary>
	static void AssertDiscovered(MainMenu menu, int lastDiscovered) {
		for (int i = 2; i <= 9; i++) {
			Assert.Equal(i <= lastDiscovered, menu.discoveredCommanderGOs[i].activeSelf);
			Assert.Equal(i > lastDiscovered, menu.undiscoveredCommanderGOs[i].activeSelf);
		}
	}

	[Fact]
	public void FreshPlayerSeesLevelOneTheFirstTipAndOnlyFancybot() {
		The the = TestGame.StartAtMainMenu();
		MainMenu menu = the.mainMenu;

		// NEXT shows the XP still needed. From 0 XP at level 1 that is all of level 2's XP.
		Assert.Equal("PLAYER ONE" + NL + "LVL: 1" + NL + "NEXT:" + the.csvMgr.GetLevel(2).xp, menu.playerXPLabel.Text);
		Assert.StartsWith("TAP FANCYBOT TO BATTLE!", menu.protipLabel.Text);
		AssertDiscovered(menu, 2);
		Assert.True(menu.unlockBox.gameObject.activeInHierarchy);
		// The unlock box hangs on the first undiscovered marker, commander 3.
		Assert.Equal(menu.undiscoveredCommanderGOs[3].transform, menu.unlockBox.transform.parent);
		int stardogLevel = the.csvMgr.GetCommanderInfo(EnemyCommander.Stardog).level;
		Assert.Equal("UNLOCK AT" + NL + "LEVEL " + stardogLevel + "!", menu.unlockBox.Text);

		// The first visit centres the map on Fancybot's marker.
		Assert.Equal(0f, menu.discoveredCommanderGOs[2].transform.position.y, 3);
	}

	[Fact]
	public void ProgressDiscoversMoreCommandersAndChangesTheLabelAndTip() {
		The the = TestGame.StartAtMainMenu();
		// The first tip is marked as seen, so the tip comes from the random word bubbles.
		PlayerPrefs.SetInt("player1_first_protip", 1);
		PlayerPrefs.SetInt("max_commander", 3);
		// Level 8 reaches Cytosinor's level, but Cpl Krak is not beaten yet.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(8).xp);
		// Saved before the restart, so the new launch reads these prefs.
		PlayerPrefs.Save();
		the = TestGame.Restart();
		TestGame.RunToMainMenu(the);
		MainMenu menu = the.mainMenu;

		// The player holds exactly level 8's XP, so NEXT is level 9's XP minus level 8's.
		Assert.Equal("PLAYER ONE" + NL + "LVL: 8" + NL + "NEXT:" + (the.csvMgr.GetLevel(9).xp - the.csvMgr.GetLevel(8).xp), menu.playerXPLabel.Text);
		// Assert.Contains(substring, text): the shown tip must occur inside the random word-bubble
		// dialog.
		Assert.Contains(menu.protipLabel.Text, the.csvMgr.GetDialog("WORD BUBBLE", "RANDOM"));
		AssertDiscovered(menu, 4);
		Assert.Equal(menu.undiscoveredCommanderGOs[5].transform, menu.unlockBox.transform.parent);
		Assert.Equal("DEFEAT CPL KRAK" + NL + "TO UNLOCK!", menu.unlockBox.Text);

		// At the last level there is no next target, and the dev toggle shows every commander.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(20).xp);
		PlayerPrefs.SetInt("dev_unlock_all_enemies", 1);
		PlayerPrefs.Save();
		the = TestGame.Restart();
		TestGame.RunToMainMenu(the);
		Assert.EndsWith("LVL: 20" + NL + "NEXT:MAX", the.mainMenu.playerXPLabel.Text);
		AssertDiscovered(the.mainMenu, 9);
		// With every commander shown, the unlock box has no marker left to sit on and is hidden.
		Assert.False(the.mainMenu.unlockBox.gameObject.activeInHierarchy);
	}

	[Fact]
	public void EachCommanderTapOpensItsConfirmationAndRetreatCentresOnIt() {
		The the = TestGame.StartWithEveryCommander();
		MainMenu menu = the.mainMenu;

		for (int i = 2; i <= 9; i++) {
			// The marker's name is the enum name of commander i.
			TestGame.Tap(((EnemyCommander)i).ToString());
			Assert.Equal(MainMenu.State.Hidden, menu.state);
			Assert.Equal(BattleConfirm.State.Visible, the.battleConfirm.state);
			Assert.Equal((EnemyCommander)i, the.gameMgr.opposingCommander);
			Assert.True(the.battleConfirm.enemySpriteGOs[i].activeSelf);

			TestGame.Tap("retreatButton");
			// Half a second lets the menu come back before its position is checked.
			Engine.Run(0.5f);
			Assert.Equal(MainMenu.State.Visible, menu.state);
			// Checks that the map is centred on this commander's marker to three decimal places.
			Assert.Equal(0f, menu.discoveredCommanderGOs[i].transform.position.y, 3);
		}
	}

	[Fact]
	public void ScreenButtonsOpenTheDeckEditorTheStoreAndTheOptions() {
		The the = TestGame.StartAtMainMenu();
		MainMenu menu = the.mainMenu;

		TestGame.Tap("deckEditorButton");
		Assert.Equal(MainMenu.State.Hidden, menu.state);
		Assert.NotNull(Finger.Find("deckEditor/deck1Button"));
		// The commander markers cannot be tapped while the editor is open.
		Assert.Null(Finger.Find("Fancybot"));
		TestGame.Tap("deckEditor/backButton");
		Assert.Equal(MainMenu.State.Visible, menu.state);

		// The store lists every pack as not owned: nothing grants one.
		TestGame.Tap("storeButton");
		Assert.Equal(MainMenu.State.Hidden, menu.state);
		// Splitting on "NOT OWNED" gives one more piece than there are matches, so five packs are
		// listed as not owned.
		Assert.Equal(5, the.store.packsLabel.Text.Split("NOT OWNED").Length - 1);
		TestGame.Tap("store/backButton");
		Assert.Equal(MainMenu.State.Visible, menu.state);

		// The options open over the menu and pause the game until their overlay is tapped.
		TestGame.Tap("optionsButton");
		// Lets the options finish opening, after which the game is paused.
		Engine.Run(0.2f);
		Assert.Equal(0f, Time.timeScale);
		TestGame.Tap("optionsMenu/overlayButton");
		Assert.Equal(1f, Time.timeScale);
		// Closing the options removes their controls.
		Assert.Null(Finger.Find("TurboModeToggleBtn"));
		Assert.Equal(MainMenu.State.Visible, menu.state);
	}

	[Fact]
	public void EscapeOpensTheExitPromptOnlyWhileTheMenuShows() {
		The the = TestGame.StartAtMainMenu();
		TestGame.Tap("storeButton");
		TestGame.Key(KeyCode.Escape);
		// Escape does nothing while the store covers the menu.
		Assert.Null(Finger.Find("confirmButton"));

		TestGame.Tap("store/backButton");
		TestGame.Key(KeyCode.Escape);
		TestGame.Tap("exitConfirm/overlayButton");
		Assert.Null(Finger.Find("confirmButton"));
		// Tapping the overlay dismisses the prompt without quitting.
		Assert.False(Application.quitRequested);

		TestGame.Key(KeyCode.Escape);
		TestGame.Tap("confirmButton");
		Assert.True(Application.quitRequested);
	}
}
