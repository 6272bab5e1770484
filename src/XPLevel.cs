using System.Collections.Generic;

/// <summary>
/// One row of levels.csv.
/// </summary>
public class XPLevel {
	public int level;
	/// <summary>
	/// The XP at which this level starts.
	/// </summary>
	public int xp;
	public string levelUpFlavorText;
	public int maxCardsInHand;
	public int maxCalcSize;
	public int maxCalcSizeCalculord;
	public int startingHealth;
	/// <summary>
	/// The XP multiplier for a battle won against each commander.
	/// </summary>
	public Dictionary<EnemyCommander, float> multiplier = new Dictionary<EnemyCommander, float>();
}
