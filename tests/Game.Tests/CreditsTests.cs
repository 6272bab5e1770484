/*
 * Checks the credits in two roles: opened alone from the options menu, where they scroll up until
 * the main menu returns or are skipped at once, and as the ending after a win over HateBit. The
 * ending plays only on the first such win, types its message before scrolling, and leaves the
 * "credits" pref at 1 once the debrief's continue button appears. Skipping the ending must still
 * leave the victory and the max_commander pref in place.
 */
using UnityEngine;
using Xunit;

public class CreditsTests {
	[Fact]
	public void TheCreditsAloneScrollToTheirEndAndReturnToTheMainMenuOrSkipAtOnce() {
		The the = TestGame.StartAtMainMenu();
		Credits credits = the.ending;
		TestGame.Tap("optionsButton");
		// Gives the options menu time to open before its Credits button is tapped.
		Engine.Run(0.2f);
		TestGame.Tap("CreditsButton");
		Assert.Equal(MainMenu.State.Hidden, the.mainMenu.state);
		Assert.True(credits.isScrolling);
		Assert.Contains("PROGRAMMED BY:", credits.creditsLabel.Text);
		Assert.DoesNotContain("CONGRATULATION!", credits.creditsLabel.Text);
		// Credits opened alone carry neither the congratulation message nor the HateBit sprite.
		Assert.False(credits.hateBitSprite.gameObject.activeSelf);
		float y = credits.creditsLabel.transform.position.y;
		// One unit every 0.1 s, whatever the frame rate.
		Engine.Run(1f);
		// At one unit per 0.1 s, one second of game time should move the label 10 units; the range
		// also accepts up to one unit less.
		Assert.InRange(credits.creditsLabel.transform.position.y - y, 9f, 10f);

		Engine.RunUntil(() => the.mainMenu.state == MainMenu.State.Visible, 90f);
		Assert.True(credits.creditsLabel.transform.position.y > 600);
		Assert.False(credits.gameObject.activeSelf);
		// Watching the credits alone to their end must leave the "credits" pref unset, so its
		// default of 0 is read.
		Assert.Equal(0, PlayerPrefs.GetInt("credits", 0));

		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		TestGame.Tap("CreditsButton");
		Engine.Run(0.5f);
		TestGame.Tap("skipButton");
		// Skipping returns to the main menu at once, with no further time run.
		Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		Assert.False(credits.gameObject.activeSelf);
	}

	[Fact]
	public void SkippingTheEndingAfterBeatingHateBitKeepsTheVictory() {
		The the = TestGame.StartWithEveryCommander();
		TestGame.Win(the, "HateBit");
		Assert.True(Engine.RunUntil(() => Finger.Find("skipButton") != null, 30f));

		TestGame.Tap("skipButton");
		Assert.Equal("VICTORY!", the.debrief.titleLabel.Text);
		Assert.Contains("XP: +", the.debrief.resultsLabel.Text);
		Assert.NotNull(Finger.Find("continueButton"));
		// The default of 2 is returned only if the pref is missing, so this passes only if the win
		// stored HateBit's value.
		Assert.Equal((int)EnemyCommander.HateBit, PlayerPrefs.GetInt("max_commander", 2));
	}

	[Fact]
	public void TheFirstWinAgainstHateBitPlaysTheEndingOnceThenTheDebrief() {
		The the = TestGame.StartWithEveryCommander();
		Credits credits = the.ending;
		// The credits alone, skipped, hide Hate Bit.
		TestGame.Tap("optionsButton");
		Engine.Run(0.2f);
		TestGame.Tap("CreditsButton");
		Engine.Run(0.5f);
		TestGame.Tap("skipButton");

		// The same win is played twice: the ending must play after the first and be passed over
		// after the second.
		for (int win = 1; win <= 2; win++) {
			TestGame.Win(the, "HateBit");
			Assert.True(Engine.RunUntil(() => credits.gameObject.activeSelf || Finger.Find("continueButton") != null, 20f));

			if (win == 1) {
				Assert.True(credits.gameObject.activeSelf);
				Assert.True(credits.hateBitSprite.gameObject.activeSelf);
				Assert.Null(Finger.Find("continueButton"));
				// The message is typed a letter at a time after two seconds.
				Engine.Run(3f);
				// "CONGRATULATION!" has 15 letters, so 1 to 14 letters one second after typing
				// begins means typing has started but not finished; the next line checks that the
				// typed text is a prefix of the message.
				Assert.InRange(credits.creditsLabel.Text.Length, 1, 14);
				Assert.StartsWith(credits.creditsLabel.Text, "CONGRATULATION!");
				Engine.RunUntil(() => credits.isScrolling, 30f);
				Assert.StartsWith("CONGRATULATION!", credits.creditsLabel.Text);
				Assert.Contains("GALAXY IS RESCUED.", credits.creditsLabel.Text);
				Assert.Equal(0, PlayerPrefs.GetInt("credits", 0));
				Engine.RunUntil(() => Finger.Find("continueButton") != null, 90f);
				// The pref stays 0 while the ending scrolls and becomes 1 only once the debrief's
				// continue button appears.
				Assert.Equal(1, PlayerPrefs.GetInt("credits", 0));
			} else {
				Assert.False(credits.gameObject.activeSelf);
			}
			Assert.Equal("VICTORY!", the.debrief.titleLabel.Text);
			TestGame.Tap("continueButton");
			Assert.Equal(MainMenu.State.Visible, the.mainMenu.state);
		}
	}
}
