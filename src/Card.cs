using System.Collections.Generic;

/// <summary>
/// A card as CsvMgr.GetCard builds it from one row of cards.csv. Abilities are kept in CSV order.
/// </summary>
public class Card {
	public string code { get; set; }
	public string cardName { get; set; }
	public string cardDisplayName { get; set; }
	public string tacticTextSmall { get; set; }
	public string tacticTextBig { get; set; }
	public string owner { get; set; }

	public int cost { get; set; }
	public int metaCost { get; set; }
	public int attackPoints { get; set; }
	public int healthPoints { get; set; }
	public int maxHealthPoints { get; set; }
	public int troopSize { get; set; }

	public CardRole role { get; set; }
	public CardRarity rarity { get; set; }
	public Troop.Type troopType { get; set; }
	public TacticTargetType tacticTargetType { get; set; }
	public AI.HandPriority handPriority { get; set; }

	/// <summary>
	/// Each entry is one alternative group of lane rules, from the '|'-separated lane_priorities.
	/// </summary>
	public List<Dictionary<AI.LanePriority, string>> lanePriorities { get; set; }

	/// <summary>
	/// Ability name to its value; -1 means no value was given.
	/// </summary>
	public Dictionary<string, int> abilityValues { get; set; }

	public Card() {
		lanePriorities = new List<Dictionary<AI.LanePriority, string>>();
		abilityValues = new Dictionary<string, int>();
	}

	public bool HasAbility(string name) {
		return abilityValues.ContainsKey(name);
	}

	/// <summary>
	/// Adds the ability, or sets its value when the card already has it.
	/// </summary>
	public void AddAbility(string name, int value) {
		abilityValues[name] = value;
	}

	/// <summary>
	/// Adds amount to the ability's value, or adds the ability at amount.
	/// </summary>
	public void StackAbility(string name, int amount) {
		if (abilityValues.ContainsKey(name)) {
			abilityValues[name] += amount;
		} else {
			abilityValues[name] = amount;
		}
	}

	public void RemoveAbility(string name) {
		abilityValues.Remove(name);
	}

	/// <summary>
	/// The i-th ability in the order it was added (ability1, then ability2).
	/// </summary>
	public string GetAbilityNameAtIndex(int index) {
		return new List<string>(abilityValues.Keys)[index];
	}

	/// <summary>
	/// An independent copy, so a troop's buffs do not change the card it was played from.
	/// </summary>
	public Card Duplicate() {
		Card card = (Card)MemberwiseClone();
		card.abilityValues = new Dictionary<string, int>(abilityValues);
		card.lanePriorities = new List<Dictionary<AI.LanePriority, string>>();
		foreach (Dictionary<AI.LanePriority, string> group in lanePriorities) {
			card.lanePriorities.Add(new Dictionary<AI.LanePriority, string>(group));
		}
		return card;
	}
}
