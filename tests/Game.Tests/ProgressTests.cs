using UnityEngine;
using Xunit;

/// <summary>
/// Progress through play: the medals judged at the end of each turn, and the first start.
/// </summary>
public class ProgressTests {
	[Fact]
	public void ATurnWithoutACalculordLosesTrueCalculordAndAnEmptiedHandShowsTheStarNerdBadge() {
		The the = TestGame.StartAtMainMenu();
		BattleMgr battle = TestGame.IntoBattle(the, "Fancybot", "SMC GRUNT");
		Assert.Null(Finger.Find("starNerdBonusButton"));

		// The one card played empties the hand; numbers are left, so there is no Calculord.
		TestGame.PlayTheCard(battle);
		TestGame.Tap("fightButton");
		Assert.NotNull(Finger.Find("starNerdBonusButton"));
		Assert.False(the.medalMgr.isTrueCalculord);
		Assert.True(the.medalMgr.isEpicStarNerd);

		// The next turn hides the badge; a turn that keeps its card loses EPIC STAR NERD.
		TestGame.RunToNextTurn(the, () => false);
		Assert.Null(Finger.Find("starNerdBonusButton"));
		TestGame.Tap("fightButton");
		Assert.Null(Finger.Find("starNerdBonusButton"));
		Assert.False(the.medalMgr.isEpicStarNerd);
	}

	[Fact]
	public void TheFirstStartGoesFromTheTitleIntoTheTutorial() {
		The the = TestGame.Start();
		Assert.True(Engine.RunUntil(() => the.title != null && the.title.tapLabel.Text == "TAP TO START", 20f));
		TestGame.Tap("title/overlayButton");
		Assert.Equal(EnemyCommander.SgtSlam, the.gameMgr.opposingCommander);
		Assert.True(the.gameMgr.isOnRailsTutorial);
		Assert.Equal(MainMenu.State.Hidden, the.mainMenu.state);
		Assert.True(the.title == null);
		Assert.True(Engine.RunUntil(() => Finger.Find("tapToContinue/button") != null && the.tapToContinue.label.Text == "TAP TO CONTINUE", 10f));
		Assert.StartsWith("AFTER HATE BIT'S ATTACK", the.battleMgr.yellowSpriteText.Text);
	}
}
