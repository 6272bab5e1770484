using UnityEngine;

/// <summary>
/// The battle's buttons: the calculator's C, +, - and x, FIGHT and options. Each button's tap
/// comes to its handler here through DashboardButton.Tapped.
/// </summary>
public class Dashboard : MonoBehaviour {
	public DashboardButton clearButton;
	public DashboardButton addButton;
	public DashboardButton subtractButton;
	public DashboardButton multiplyButton;
	public DashboardButton fightButton;
	public DashboardButton optionButton;
	
	public void Awake() {
		foreach (DashboardButton button in AllButtons()) {
			button.scriptWithMethodToInvoke = button;
			button.methodToInvoke = "Tapped";
			button.soundOnClick = The.One.soundMgr.buttonSource;
		}
	}
	
	public void Start() {
		// Every battle opens with the buttons shut but options, until the player's turn (or, on
		// rails, the tutorial) unlocks them.
		DisableAll();
		optionButton.controlIsEnabled = true;
	}
	
	public void EnableAll() {
		foreach (DashboardButton button in AllButtons()) {
			button.controlIsEnabled = true;
		}
	}
	
	public void DisableAll() {
		foreach (DashboardButton button in AllButtons()) {
			button.controlIsEnabled = false;
		}
	}
	
	/// <summary>
	/// Ends the deployment: FIGHT shuts until the next turn, and the troops march. Outside the
	/// on-rails tutorial the other controls shut as well, all but options. The phases run on the
	/// turn manager, which is stopped when the battle ends.
	/// </summary>
	public void FightTapped() {
		if (The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.FightButtonTappedEventHandler();
		}
		fightButton.controlIsEnabled = false;
		The.One.battleMgr.turnMgr.DisablePlayerControls();
		The.One.battleMgr.turnMgr.StartCoroutine(The.One.battleMgr.turnMgr.BeginAdvancementPhase());
	}
	
	public void OptionTapped() {
		The.One.optionsMenu.Show();
	}
	
	/// <summary>
	/// C puts every number back to its dealt value.
	/// </summary>
	public void ClearTapped() {
		The.One.battleMgr.calcLogic.ClearTapped();
		if (The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.ClearTappedEventHandler();
		}
	}
	
	public void AddTapped() {
		MathButtonTapped(addButton, CalculatorLogic.Operator.Add);
	}
	
	public void SubtractTapped() {
		MathButtonTapped(subtractButton, CalculatorLogic.Operator.Subtract);
	}
	
	public void MultiplyTapped() {
		MathButtonTapped(multiplyButton, CalculatorLogic.Operator.Multiply);
	}
	
	/// <summary>
	/// +, - or x: the calculator applies it between the selected number and the next one tapped.
	/// </summary>
	private void MathButtonTapped(DashboardButton button, CalculatorLogic.Operator op) {
		The.One.battleMgr.calcLogic.OperatorTapped(op);
		if (The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.MathButtonTappedEventHandler(button);
		}
	}
	
	private DashboardButton[] AllButtons() {
		return new DashboardButton[] { clearButton, addButton, subtractButton, multiplyButton, fightButton, optionButton };
	}
}
