public class Ability {
	public string name;
	/// <summary>
	/// The big-card text. It may hold "{0}" for the ability's value.
	/// </summary>
	public string description;
}
