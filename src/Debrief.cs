using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The screen after a battle. Victory awards the XP, the medals and the reward cards and numbers,
/// and opens the next commander; Defeat only shows the loss. The tutorial's battle awards nothing
/// either way. The continue tap goes back to the main menu.
/// </summary>
public class Debrief : MonoBehaviour {
	public SpriteText titleLabel;
	public SpriteText resultsLabel;
	public UIButton continueButton;

	public void Awake() {
		continueButton.scriptWithMethodToInvoke = this;
		continueButton.methodToInvoke = "ContinueTapped";
		Util.MoveOffScreen(this);
	}

	/// <summary>
	/// Everything is awarded before the first yield: the caller may be stopped right after it starts
	/// this (Credits deactivates itself).
	/// </summary>
	public IEnumerator Victory() {
		EnemyCommander commander = The.One.gameMgr.opposingCommander;

		if (The.One.gameMgr.isTutorial) {
			ShowTutorialComplete();
			yield break;
		}

		int scoreThisBattle = 0;
		List<string> medalsAwarded = new List<string>();
		if (The.One.battleMgrExists) {
			scoreThisBattle = The.One.battleMgr.scoreMgr.currentScore;
			The.One.medalMgr.AwardMedals();
			medalsAwarded.AddRange(The.One.medalMgr.medalsAwardedThisBattle);
		}

		// XP is the score times the current level's multiplier for this commander.
		int levelBefore = The.One.xpMgr.levelInfo.level;
		float multiplier = 0;
		if (The.One.xpMgr.levelInfo.multiplier.ContainsKey(commander)) {
			multiplier = The.One.xpMgr.levelInfo.multiplier[commander];
		}
		int xpAwarded = Mathf.RoundToInt(scoreThisBattle * multiplier);
		The.One.xpMgr.AddXP(xpAwarded);
		The.One.xpMgr.RefreshLevelInfo();
		bool leveledUp = The.One.xpMgr.levelInfo.level > levelBefore;

		List<string> rewardCards = new List<string>();
		List<string> rewardNumerals = new List<string>();
		AwardRewards(commander, leveledUp, rewardCards, rewardNumerals);

		// The highest commander beaten is stored; the menu opens the one after it.
		if (PlayerPrefs.GetInt("max_commander", 2) < (int)commander) {
			PlayerPrefs.SetInt("max_commander", (int)commander);
			PlayerPrefs.Save();
		}

		titleLabel.Text = "VICTORY!";
		resultsLabel.Text = "SCORE: " + scoreThisBattle + Environment.NewLine;
		resultsLabel.Text += "XP: +" + xpAwarded + Environment.NewLine;
		if (leveledUp) {
			resultsLabel.Text += "LEVEL UP! LVL " + The.One.xpMgr.levelInfo.level + Environment.NewLine;
			resultsLabel.Text += The.One.xpMgr.levelInfo.levelUpFlavorText + Environment.NewLine;
		}
		if (medalsAwarded.Count > 0) {
			resultsLabel.Text += "MEDALS: " + string.Join(", ", medalsAwarded.ToArray()) + Environment.NewLine;
		}
		foreach (string cardName in rewardCards) {
			resultsLabel.Text += "NEW CARD: " + cardName + Environment.NewLine;
		}
		foreach (string number in rewardNumerals) {
			resultsLabel.Text += "NEW NUMBER: " + number + Environment.NewLine;
		}
		Show();
	}

	public IEnumerator Defeat() {

		if (The.One.gameMgr.isTutorial) {
			ShowTutorialComplete();
			yield break;
		}

		int scoreThisBattle = 0;
		if (The.One.battleMgrExists) {
			scoreThisBattle = The.One.battleMgr.scoreMgr.currentScore;
		}
		titleLabel.Text = "DEFEAT";
		resultsLabel.Text = "SCORE: " + scoreThisBattle + Environment.NewLine;
		resultsLabel.Text += "YOUR BASE HAS FALLEN. TRY AGAIN!";
		Show();
	}

	/// <summary>
	/// One card of the commander's, by a roll of rarity (falling back to a common one), one of its
	/// numbers the player lacks, and on a level up one card from every commander's rare ones. Each
	/// goes into the library.
	/// </summary>
	private void AwardRewards(EnemyCommander commander, bool leveledUp, List<string> rewardCards, List<string> rewardNumerals) {
		string owner = GameMgr.SpriteNameForCommander(commander);

		int roll = UnityEngine.Random.Range(0, 100);
		CardRarity rarity = CardRarity.Common;
		if (roll < 10) {
			rarity = CardRarity.SuperRare;
		} else if (roll < 40) {
			rarity = CardRarity.Rare;
		}
		string cardName = The.One.csvMgr.GetRandomCardNameForOwnerAndRarity(owner, rarity);
		if (cardName == string.Empty && rarity != CardRarity.Common) {
			cardName = The.One.csvMgr.GetRandomCardNameForOwnerAndRarity(owner, CardRarity.Common);
		}
		if (cardName != string.Empty) {
			The.One.deckMgr.AddToLibrary(cardName);
			rewardCards.Add(cardName);
		}

		CardRarity numberRarity = (UnityEngine.Random.Range(0, 100) < 20) ? CardRarity.SuperRare : CardRarity.Rare;
		string number = The.One.csvMgr.GetRandomNumberForOwnerAndRarity(owner, numberRarity, The.One.deckMgr.LoadLibraryNumerals());
		if (number != string.Empty) {
			The.One.deckMgr.AddToLibraryNumerals(number);
			rewardNumerals.Add(number);
		}

		if (leveledUp) {
			List<string> eligible = The.One.csvMgr.GetAllEligibleCardNames(true);
			if (eligible.Count > 0) {
				string bonusCardName = eligible[UnityEngine.Random.Range(0, eligible.Count)];
				The.One.deckMgr.AddToLibrary(bonusCardName);
				rewardCards.Add(bonusCardName);
			}
		}
	}

	private void ShowTutorialComplete() {
		titleLabel.Text = "TUTORIAL COMPLETE!";
		resultsLabel.Text = "NOW HIT THE COSMOS, RECRUIT!";
		Show();
	}

	public void Show() {
		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeBattle);
		continueButton.SetSize(The.One.mainCamera.screenWidthMagnified + 20,
			The.One.mainCamera.screenHeightMagnified + 20);
		Util.CenterOnParent(continueButton.gameObject);
		titleLabel.transform.localPosition = new Vector3(0, The.One.mainCamera.screenHalfHeightMagnified - 20, -2);
		resultsLabel.transform.localPosition = new Vector3(0, The.One.mainCamera.screenHalfHeightMagnified - 40, -2);
		Util.CenterOnScreen(this);
	}

	public void Hide() {
		Util.MoveOffScreen(this);
	}

	/// <summary>
	/// The main menu unloads the battle; the opponent is cleared, so a finished tutorial is over.
	/// </summary>
	public void ContinueTapped() {
		Hide();
		The.One.gameMgr.opposingCommander = EnemyCommander.None;
		The.One.mainMenu.Show();
		The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
	}
}
