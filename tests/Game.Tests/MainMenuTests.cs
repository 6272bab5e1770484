using System;
using UnityEngine;
using Xunit;

public class MainMenuTests {
	static string NL = Environment.NewLine;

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

		Assert.Equal("PLAYER ONE" + NL + "LVL: 1" + NL + "NEXT:" + the.csvMgr.GetLevel(2).xp, menu.playerXPLabel.Text);
		Assert.StartsWith("TAP FANCYBOT TO BATTLE!", menu.protipLabel.Text);
		AssertDiscovered(menu, 2);
		Assert.True(menu.unlockBox.gameObject.activeInHierarchy);
		Assert.Equal(menu.undiscoveredCommanderGOs[3].transform, menu.unlockBox.transform.parent);
		int stardogLevel = the.csvMgr.GetCommanderInfo(EnemyCommander.Stardog).level;
		Assert.Equal("UNLOCK AT" + NL + "LEVEL " + stardogLevel + "!", menu.unlockBox.Text);

		// The first visit centres the map on Fancybot's marker.
		Assert.Equal(EnemyCommander.Fancybot, menu.starMap.centeredOn);
		Assert.Equal(0f, menu.discoveredCommanderGOs[2].transform.position.y, 3);
	}

	[Fact]
	public void ProgressDiscoversMoreCommandersAndChangesTheLabelAndTip() {
		The the = TestGame.StartAtMainMenu();
		MainMenu menu = the.mainMenu;
		PlayerPrefs.SetInt("player1_first_protip", 1);
		PlayerPrefs.SetInt("max_commander", 3);
		// Level 8 reaches Cytosinor's level, but Cpl Krak is not beaten yet.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(8).xp);
		the.xpMgr.RefreshLevelInfo();
		menu.Show();
		Engine.Run(0.5f);

		Assert.Equal("PLAYER ONE" + NL + "LVL: 8" + NL + "NEXT:" + (the.csvMgr.GetLevel(9).xp - the.csvMgr.GetLevel(8).xp), menu.playerXPLabel.Text);
		Assert.Contains(menu.protipLabel.Text, the.csvMgr.GetDialog("WORD BUBBLE", "RANDOM"));
		AssertDiscovered(menu, 4);
		Assert.Equal(menu.undiscoveredCommanderGOs[5].transform, menu.unlockBox.transform.parent);
		Assert.Equal("DEFEAT CPL KRAK" + NL + "TO UNLOCK!", menu.unlockBox.Text);

		// At the last level there is no next target, and the dev toggle shows every commander.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(20).xp);
		the.xpMgr.RefreshLevelInfo();
		Debug.SetDebugBuild(true);
		the.persistenceMgr.unlockAllEnemies = true;
		menu.Show();
		Engine.Run(0.5f);
		Assert.EndsWith("LVL: 20" + NL + "NEXT:MAX", menu.playerXPLabel.Text);
		AssertDiscovered(menu, 9);
		Assert.False(menu.unlockBox.gameObject.activeInHierarchy);
	}

	[Fact]
	public void EachCommanderTapOpensItsConfirmationAndRetreatCentresOnIt() {
		The the = TestGame.StartAtMainMenu();
		MainMenu menu = the.mainMenu;
		Debug.SetDebugBuild(true);
		PlayerPrefs.SetInt("dev_unlock_all_enemies", 1);
		the.persistenceMgr.LoadPrefs();
		menu.Show();
		Engine.Run(0.5f);

		for (int i = 2; i <= 9; i++) {
			menu.discoveredCommanderGOs[i].GetComponent<UIButton>().Tap();
			Engine.Run(0.1f);
			Assert.Equal(MainMenu.State.Hidden, menu.state);
			Assert.Equal(BattleConfirm.State.Visible, the.battleConfirm.state);
			Assert.Equal((EnemyCommander)i, the.gameMgr.opposingCommander);
			Assert.True(the.battleConfirm.enemySpriteGOs[i].activeSelf);

			the.battleConfirm.RetreatTapped();
			Engine.Run(0.5f);
			Assert.Equal(MainMenu.State.Visible, menu.state);
			Assert.Equal((EnemyCommander)i, menu.starMap.centeredOn);
			Assert.Equal(0f, menu.discoveredCommanderGOs[i].transform.position.y, 3);
		}
	}

	[Fact]
	public void ScreenButtonsOpenTheDeckEditorTheStoreAndTheOptions() {
		The the = TestGame.StartAtMainMenu();
		MainMenu menu = the.mainMenu;

		menu.deckEditorButton.Tap();
		Assert.Equal(MainMenu.State.Hidden, menu.state);
		Assert.Equal(DeckEditor.State.Visible, the.deckEditor.state);
		the.deckEditor.BackTapped();
		Assert.Equal(MainMenu.State.Visible, menu.state);

		menu.storeButton.Tap();
		Assert.Equal(MainMenu.State.Hidden, menu.state);
		Assert.Equal(Store.State.Visible, the.store.state);
		Assert.DoesNotContain(": OWNED", the.store.packsLabel.Text);
		the.store.BackTapped();
		Assert.Equal(MainMenu.State.Visible, menu.state);

		// The options open over the menu and pause the game until their overlay is tapped.
		menu.optionsButton.Tap();
		Engine.Run(0.2f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, the.optionsMenu.overlayButton.transform.localPosition.y);
		the.optionsMenu.overlayButton.Tap();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(MainMenu.State.Visible, menu.state);
	}

	[Fact]
	public void EscapeOpensTheExitPromptOnlyWhileTheMenuShows() {
		The the = TestGame.StartAtMainMenu();
		GameObject prompt = the.exitConfirm.overlayButton.gameObject;

		the.mainMenu.Hide();
		Input.Press(KeyCode.Escape);
		Engine.Run(0.1f);
		Assert.False(prompt.activeSelf);

		the.mainMenu.Show();
		Input.Press(KeyCode.Escape);
		Engine.Run(0.1f);
		Assert.True(prompt.activeSelf);
		the.exitConfirm.overlayButton.Tap();
		Assert.False(prompt.activeSelf);
		Assert.False(Application.quitRequested);

		Input.Press(KeyCode.Escape);
		Engine.Run(0.1f);
		the.exitConfirm.confirmButton.Tap();
		Assert.True(Application.quitRequested);
	}

	[Fact]
	public void ShowUnloadsTheBattleAndTheDebriefAndClearsTheListItemPool() {
		The the = TestGame.StartAtMainMenu();
		the.mainMenu.FancybotTapped();
		the.battleConfirm.Deck1Tapped();
		Engine.RunUntil(() => the.battleMgrExists && !the.battleTransitionMgr.isTransitioning, 30f);
		Assert.False(the.battleTransitionMgr.isTransitioning);
		Assert.True(the.battleMgrExists);
		GameObject battle = the.battleMgr.gameObject;
		Util.CenterOnScreen(the.debrief);
		the.cardListItemPool.Add(the.cardListItemPool.Pop());

		the.mainMenu.Show();
		Engine.Frame();
		Assert.False(the.battleMgrExists);
		Assert.True(battle == null);
		Assert.True(the.debrief.transform.position.y < 0);
		Assert.Equal(0, the.cardListItemPool.transform.childCount);
	}
}
