/// <summary>
/// One row of commanders.csv, keyed by EnemyCommander in CsvMgr.commanderDict.
/// </summary>
public class CommanderInfo {
	public string name;
	public EnemyCommander enemyCommander;
	/// <summary>
	/// The player level needed to unlock this commander.
	/// </summary>
	public int level;
	public int hp;
	public int handSize;
	/// <summary>
	/// The meta budget for each of turns 1 to 9 (meta_t1 to meta_t9).
	/// </summary>
	public int[] meta = new int[9];
}
