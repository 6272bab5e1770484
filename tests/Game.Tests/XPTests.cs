using Xunit;

public class XPTests {
	[Fact]
	public void LevelForXPAndXPNeededForTheNext() {
		The the = TestGame.Start();
		int levelCount = the.csvMgr.levels.Count;
		XPLevel level2 = the.csvMgr.GetLevel(2);
		XPLevel level3 = the.csvMgr.GetLevel(3);

		Assert.Equal(1, the.csvMgr.GetLevelForXP(0).level);
		Assert.Equal(1, the.csvMgr.GetLevelForXP(level2.xp - 1).level);
		Assert.Equal(2, the.csvMgr.GetLevelForXP(level2.xp).level);
		Assert.Equal(2, the.csvMgr.GetLevelForXP(level3.xp - 1).level);
		Assert.Equal(levelCount, the.csvMgr.GetLevelForXP(int.MaxValue).level);
		Assert.Null(the.csvMgr.GetLevel(levelCount + 1));

		// A fresh player is level 1 and needs the second level's XP.
		Assert.Equal(0, the.xpMgr.GetStoredXP());
		Assert.Equal(1, the.xpMgr.levelInfo.level);
		Assert.Equal(level2.xp, the.xpMgr.NeededForNextLevel());

		the.xpMgr.AddXP(level2.xp + 5);
		the.xpMgr.RefreshLevelInfo();
		Assert.Equal(2, the.xpMgr.levelInfo.level);
		Assert.Equal(level3.xp - level2.xp - 5, the.xpMgr.NeededForNextLevel());

		// Past the last level there is no next one.
		the.xpMgr.AddXP(the.csvMgr.GetLevel(levelCount).xp);
		the.xpMgr.RefreshLevelInfo();
		Assert.Equal(levelCount, the.xpMgr.levelInfo.level);
		Assert.Equal(-9999, the.xpMgr.NeededForNextLevel());

		// The XP is stored, so a later launch reads it back.
		int stored = the.xpMgr.GetStoredXP();
		the = TestGame.Restart();
		Assert.Equal(stored, the.xpMgr.GetStoredXP());
		Assert.Equal(levelCount, the.xpMgr.levelInfo.level);
	}
}
