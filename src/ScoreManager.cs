using UnityEngine;

/// <summary>
/// The player's score for the battle. The points for each event come from scoring.csv
/// (CsvMgr.scoreAmountDict).
/// </summary>
public class ScoreManager : MonoBehaviour {
	private float _score;
	public int currentScore {
		get { return (int)_score; }
	}

	/// <summary>
	/// Enemy troops killed this turn; the kill scores climb with it (UNIT_KILLED_1 to 10).
	/// </summary>
	public int TroopsKilledThisTurn { get; set; }

	public void AddPoints(float points) {
		_score += points;
	}

	/// <summary>
	/// Adds the scoring.csv amount for that event.
	/// </summary>
	public void AddPointsFor(string eventName) {
		AddPoints(The.One.csvMgr.scoreAmountDict[eventName]);
	}

	public void CardSuccessfullyUsedEventHandler(Card card) {
		AddPointsFor("CARD_PLAYED");
	}

	public void SaveState(ES2Writer writer) {
		writer.Write(_score, "sm-scor");
	}

	public void RestoreState(ES2Reader reader) {
		_score = reader.Read<float>("sm-scor");
	}
}
