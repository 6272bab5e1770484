using UnityEngine;

// Displays combat card ability icon and description
public class CombatCardAbility : MonoBehaviour {

	// Assets
	public UIButton button;
	public PackedSprite backgroundSprite;
	public PackedSprite abilityIcon;
	public SpriteText abilityText;

	/// <summary>
	/// Tactic cards show plain text only, so the ability icon is hidden rather than left showing a
	/// previous ability.
	/// </summary>
	public void RedrawTactic(string description) {
		backgroundSprite.PlayAnim("Tactic");
		abilityText.Text = description;
		abilityIcon.Hide(true);
	}

	// Redraw for the specified role + ability and vaule (optional) tuple
	public void Redraw(CardRole cardRole, string abilityName, int abilityValue = -1) {

		backgroundSprite.PlayAnim(cardRole.ToString());
				
		Ability ability = The.One.csvMgr.GetAbility(abilityName);
		
		string description = ability.description;
		if (description!=null && description != string.Empty) {
			// Value is substituted only when the description has a {0} slot; with the default -1
			// it would read "-1".
			if (description.Contains("{0}")) {
				description = string.Format(description,abilityValue);
			}
		}

		// These three abilities carry their value in the title and in the icon anim name, e.g.
		// "ARMOR 2" plays anim "ARMOR 2".
		if (ability.name == "ARMOR" || ability.name == "SQUAD" || ability.name == "TACTICIAN") {
			description = ability.name.ToUpper() + " " + abilityValue.ToString() + ":\n" + description;
			abilityName = abilityName + " " + abilityValue;
		} else {
			description = ability.name.ToUpper()+":\n"+description;
		}

		abilityText.Text = description;

		abilityIcon.Hide(false);
		
		// if the animation exists, play it; otherwise warn about it
		if(abilityIcon.GetAnim(abilityName) != null) {
			abilityIcon.PlayAnim(abilityName);
		} else {
			Debug.LogWarning("missing anim for " + abilityName);
		}
	}
}
