/// <summary>
/// The live stats of a troop on the field. Type also names the kind of tactic card.
/// </summary>
public class Troop {
	public enum Type { None, Soldier, Mutate, Vehicle, Instant, TargetLane, AllLanes }

	public Type type { get; set; }
	public int attackPoints { get; set; }
	public int healthPoints { get; set; }
}
