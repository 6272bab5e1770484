using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's calculator. A tapped number is selected; an operator and a second number combine
/// the two into the first tile, and the second tile hides until C brings every number back to its
/// dealt value. A card paid with the selected number uses it up, and what is left becomes the new
/// dealt set. Using the last number is a Calculord: once a turn it deals a bonus set.
/// </summary>
public class CalculatorLogic : MonoBehaviour {
	/// <summary>
	/// Grid order of cardHandNumerals.numerals, top row first.
	/// </summary>
	public enum CardSlot {
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight,
		Length
	}

	public enum Operator {
		None,
		Add,
		Subtract,
		Multiply
	}

	public CardHandNumbers cardHandNumerals;

	private Numeral _selectedNumeral;
	public Numeral selectedNumeral {
		get { return _selectedNumeral; }
	}

	private Operator _pendingOperator = Operator.None;

	/// <summary>
	/// True while the bonus set of a Calculord is out; new tiles take the Calculord look.
	/// </summary>
	public bool isCalculord { get; set; }

	private int _spawningNumerals;
	public int spawningNumerals {
		get { return _spawningNumerals; }
	}

	private int _calculordCountThisTurn;

	public void ResetAllNumerals() {
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			numeral.Reset();
		}
		_selectedNumeral = null;
		_pendingOperator = Operator.None;
	}

	/// <summary>
	/// A new turn empties the calculator; only the player's turn deals a fresh set.
	/// </summary>
	public void TurnStartedEventHandler() {
		_calculordCountThisTurn = 0;
		isCalculord = false;
		ResetAllNumerals();
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
			Deal();
		}
	}

	/// <summary>
	/// Deals the level's numeral count (its Calculord count for a bonus set) into the empty
	/// slots, drawn from the player's numeral library. spawningNumerals stays above 0 until all
	/// have appeared.
	/// </summary>
	public void Deal() {
		int howMany = isCalculord ? The.One.xpMgr.levelInfo.maxCalcSizeCalculord : The.One.xpMgr.levelInfo.maxCalcSize;
		List<string> library = The.One.deckMgr.LoadLibraryNumerals();

		int slot = 0;
		for (int i = 0; i < howMany && library.Count > 0; i++) {
			while (slot < (int)CardSlot.Length && cardHandNumerals.numerals[slot].gameObject.activeSelf) {
				slot++;
			}
			if (slot >= (int)CardSlot.Length) {
				break;
			}

			int r = Random.Range(0, library.Count);
			StartCoroutine(DealCard((CardSlot)slot, int.Parse(library[r]), true));
			slot++;
			library.RemoveAt(r);
		}
	}

	public IEnumerator DealCard(CalculatorLogic.CardSlot slot, int value, bool animate) {
		_spawningNumerals++;

		Numeral numeral = cardHandNumerals.numerals[(int)slot];
		numeral.Reset();
		numeral.gameObject.SetActive(true);
		numeral.numeral = value;

		if (animate && !The.One.persistenceMgr.isTurboMode) {
			numeral.AnimateAppear();
			// the label shows again once the tile has grown, unless the tile is overloaded; a tile
			// reset meanwhile stops waiting
			while (numeral.gameObject.activeInHierarchy && !numeral.label.gameObject.activeSelf && !numeral.overloadSprite.gameObject.activeSelf) {
				yield return null;
			}
		} else {
			numeral.AppearInstantly();
		}

		_spawningNumerals--;
	}

	/// <summary>
	/// Tiles still on the calculator.
	/// </summary>
	public int NumeralCount() {
		int count = 0;
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			if (numeral.gameObject.activeSelf) {
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Selects the tile, deselects it on a second tap, or, with an operator pending, puts the
	/// result into the selected tile and hides the tapped one.
	/// </summary>
	public void NumeralTapped(Numeral numeral) {
		if (_selectedNumeral == null) {
			_selectedNumeral = numeral;
			_pendingOperator = Operator.None;
		} else if (_selectedNumeral == numeral) {
			_selectedNumeral = null;
			_pendingOperator = Operator.None;
		} else if (_pendingOperator == Operator.None) {
			_selectedNumeral.Deselect();
			_selectedNumeral = numeral;
		} else {
			Combine(_selectedNumeral, numeral);
		}

		if (The.One.gameMgr.isTutorial) {
			The.One.battleMgr.tutorialMgr.NumeralTappedEventHandler(numeral);
		}
	}

	private void Combine(Numeral first, Numeral second) {
		int result = first.numeral;
		switch (_pendingOperator) {
			case Operator.Add:
				result = first.numeral + second.numeral;
				break;
			case Operator.Subtract:
				result = first.numeral - second.numeral;
				break;
			case Operator.Multiply:
				result = first.numeral * second.numeral;
				break;
		}
		_pendingOperator = Operator.None;

		// the hidden tile keeps its value, which Clear brings back
		second.gameObject.SetActive(false);

		// past 199 or -199 the setter calls Overload, which drops the selection
		first.numeral = result;
	}

	/// <summary>
	/// From the dashboard's +, - and x. Needs a selected number to act on.
	/// </summary>
	public void OperatorTapped(Operator op) {
		if (_selectedNumeral != null) {
			_pendingOperator = op;
		} else {
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
		}
	}

	/// <summary>
	/// C: every number goes back to the value it was dealt (or kept after the last card) and
	/// nothing is selected.
	/// </summary>
	public void ClearTapped() {
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			if (numeral.originalNumeral != -9999) {
				numeral.Clear();
			}
		}
		_selectedNumeral = null;
		_pendingOperator = Operator.None;

		The.One.medalMgr.ClearTappedEventHandler();
	}

	/// <summary>
	/// The selected tile went past 199 or -199: it is dead until C.
	/// </summary>
	public void Overload() {
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
		if (_selectedNumeral != null) {
			_selectedNumeral.Deselect();
		}
		_selectedNumeral = null;
		_pendingOperator = Operator.None;
	}

	public void EnableAllNumerals() {
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			if (!IsOverloaded(numeral)) {
				numeral.tapEnabled = true;
			}
		}
	}

	public void DisableAllNumerals() {
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			numeral.tapEnabled = false;
		}
	}

	public void EnableTapForNumeral(CalculatorLogic.CardSlot slot) {
		cardHandNumerals.numerals[(int)slot].tapEnabled = true;
	}

	public void DisableTapForNumeral(CalculatorLogic.CardSlot slot) {
		cardHandNumerals.numerals[(int)slot].tapEnabled = false;
	}

	private bool IsOverloaded(Numeral numeral) {
		return numeral.numeral > 199 || (numeral.numeral < -199 && numeral.numeral != -9999);
	}

	/// <summary>
	/// A scripted tap on that slot's tile, through the button the player would have tapped.
	/// </summary>
	public void TapNumeralButton(CalculatorLogic.CardSlot slot) {
		Numeral numeral = cardHandNumerals.numerals[(int)slot];
		if (numeral == _selectedNumeral) {
			if (isCalculord) {
				numeral.CalculordActiveTapped();
			} else {
				numeral.NormalActiveTapped();
			}
		} else {
			if (isCalculord) {
				numeral.CalculordTapped();
			} else {
				numeral.NormalTapped();
			}
		}
	}

	/// <summary>
	/// The player's card was paid with the selected number: it is gone, with the tiles combined
	/// into it, and the rest are kept as they stand. Using the last number is a Calculord.
	/// </summary>
	public void CardSuccessfullyUsedEventHandler(Card card) {
		Numeral usedNumeral = _selectedNumeral;
		_selectedNumeral = null;
		_pendingOperator = Operator.None;

		if (usedNumeral != null) {
			usedNumeral.Reset();
		}
		foreach (Numeral numeral in cardHandNumerals.numerals) {
			if (numeral.gameObject.activeSelf) {
				numeral.ReBake();
				numeral.Deselect();
			} else if (numeral.originalNumeral != -9999) {
				numeral.Reset();
			}
		}

		if (NumeralCount() == 0 && !The.One.gameMgr.isOnRailsTutorial) {
			Calculord();
		}
	}

	private void Calculord() {
		_calculordCountThisTurn++;
		if (_calculordCountThisTurn == 1) {
			The.One.logMgr.Game(Team.BlueTeam + " CALCULORD");
			isCalculord = true;
			The.One.battleMgr.bonusMgr.ShowBonus(The.One.battleMgr.bonusMgr.calculordBonusButton);
			The.One.battleMgr.scoreMgr.AddPointsFor("CALCULORD_BONUS");
			Deal();
		} else if (_calculordCountThisTurn == 2) {
			The.One.logMgr.Game(Team.BlueTeam + " DOUBLE CALCULORD");
			The.One.battleMgr.bonusMgr.ShowBonus(The.One.battleMgr.bonusMgr.doubleCalculordBonusButton);
			The.One.battleMgr.scoreMgr.AddPointsFor("DOUBLE_CALCULORD_BONUS");
		}
	}

	/// <summary>
	/// TACTICIAN: a troop that deploys with it adds its value as a new number in the first empty
	/// slot. Ends once the number has appeared.
	/// </summary>
	public IEnumerator Tactician(int amount) {
		for (int i = 0; i < (int)CardSlot.Length; i++) {
			if (!cardHandNumerals.numerals[i].gameObject.activeSelf) {
				yield return StartCoroutine(DealCard((CardSlot)i, amount, true));
				yield break;
			}
		}
		// no room on the calculator
		The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
		yield return new WaitForSeconds(.75f);
	}

	/// <summary>
	/// Saved after a play, when nothing is selected: the value on each slot, -9999 for an empty one.
	/// </summary>
	public void SaveState(ES2Writer writer) {
		Dictionary<int, int> values = new Dictionary<int, int>();
		for (int i = 0; i < (int)CardSlot.Length; i++) {
			Numeral numeral = cardHandNumerals.numerals[i];
			values[i] = numeral.gameObject.activeSelf ? numeral.numeral : -9999;
		}
		writer.Write<int, int>(values, "cl-nums");
		writer.Write(isCalculord, "cl-iscl");
		writer.Write(_calculordCountThisTurn, "cl-cltt");
	}

	public void RestoreState(ES2Reader reader) {
		ResetAllNumerals();
		isCalculord = reader.Read<bool>("cl-iscl");
		_calculordCountThisTurn = reader.Read<int>("cl-cltt");
		Dictionary<int, int> values = reader.ReadDictionary<int, int>("cl-nums");
		foreach (KeyValuePair<int, int> kvp in values) {
			if (kvp.Value != -9999) {
				StartCoroutine(DealCard((CardSlot)kvp.Key, kvp.Value, false));
			}
		}
	}
}
