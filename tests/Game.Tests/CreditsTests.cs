using UnityEngine;
using Xunit;

public class CreditsTests {
	[Fact]
	public void TheCreditsAloneScrollToTheirEndAndReturnToTheMainMenuOrSkipAtOnce() {
		The the = TestGame.StartAtMainMenu();
		Credits credits = the.ending;
		the.mainMenu.optionsButton.Tap();
		Engine.Run(0.2f);
		the.optionsMenu.CreditsButton.Tap();
		Engine.Frame();
		Assert.Equal(MainMenu.State.Hidden, the.mainMenu.state);
		Assert.True(credits.isScrolling);
		Assert.Contains("PROGRAMMED BY:", credits.creditsLabel.Text);
		Assert.DoesNotContain("CONGRATULATION!", credits.creditsLabel.Text);
		Assert.False(credits.hateBitSprite.gameObject.activeSelf);
		float y = credits.creditsLabel.transform.position.y;
		Engine.Run(1f);
		Assert.True(credits.creditsLabel.transform.position.y > y);

		Engine.RunUntil(() => the.mainMenu.state == MainMenu.State.Visible, 30f);
		Assert.True(credits.creditsLabel.transform.position.y > 600);
		Assert.False(credits.gameObject.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("credits", 0));

		the.mainMenu.optionsButton.Tap();
		Engine.Run(0.2f);
		the.optionsMenu.ViewCreditsButtonTapped();
		Engine.Run(0.5f);
		credits.skipButton.Tap();
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.False(credits.gameObject.activeSelf);
	}

	[Fact]
	public void TheFirstWinAgainstHateBitPlaysTheEndingOnceThenTheDebrief() {
		The the = TestGame.StartAtMainMenu();
		Credits credits = the.ending;
		Debug.SetDebugBuild(true);
		PlayerPrefs.SetInt("dev_unlock_all_enemies", 1);
		the.persistenceMgr.LoadPrefs();
		the.mainMenu.Show();
		Engine.Run(0.5f);

		for (int win = 1; win <= 2; win++) {
			the.mainMenu.discoveredCommanderGOs[(int)EnemyCommander.HateBit].GetComponent<UIButton>().Tap();
			the.battleConfirm.Deck1Tapped();
			Engine.RunUntil(() => the.battleMgrExists && !the.battleTransitionMgr.isTransitioning && the.battleMgr.dashboard.fightButton.controlIsEnabled, 30f);
			the.battleMgr.CommanderYellow.currentHp = 0;
			the.battleMgr.turnMgr.EndCombatPhase();
			Engine.Run(0.5f);

			if (win == 1) {
				Assert.True(credits.gameObject.activeSelf);
				Assert.Equal(Debrief.State.Hidden, the.debrief.state);
				// The message is typed a letter at a time after two seconds.
				Engine.Run(3f);
				Assert.InRange(credits.creditsLabel.Text.Length, 1, 14);
				Assert.StartsWith(credits.creditsLabel.Text, "CONGRATULATION!");
				Engine.RunUntil(() => credits.isScrolling, 30f);
				Assert.StartsWith("CONGRATULATION!", credits.creditsLabel.Text);
				Assert.Contains("GALAXY IS RESCUED.", credits.creditsLabel.Text);
				Assert.True(credits.rainbowSprite.color.a >= 1f);
				Assert.Equal(0, PlayerPrefs.GetInt("credits", 0));
				Engine.RunUntil(() => the.debrief.state == Debrief.State.Visible, 30f);
				Assert.Equal(1, PlayerPrefs.GetInt("credits", 0));
			} else {
				Assert.False(credits.gameObject.activeSelf);
			}
			Assert.Equal(Debrief.State.Visible, the.debrief.state);
			Assert.Equal("VICTORY!", the.debrief.titleLabel.Text);
			the.debrief.ContinueTapped();
			Engine.Run(0.5f);
			Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		}
	}
}
