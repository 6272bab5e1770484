/*
 * Runs the main menu screen: lays out the star map and buttons, sends taps to the battle
 * confirmation, deck editor, store or options screens, and fills in the player level, commander
 * unlock display and tip text once CSV data is ready. Show lays out, starts the two loader
 * coroutines, centers the menu, focuses the star map, unloads other screens and frees unused
 * assets, then marks the menu Visible; Hide moves it off screen and marks it Hidden. state gates
 * the Escape key, which opens the exit confirmation only while the menu is Visible.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {
	public SpriteText playerXPLabel;
	public SpriteText protipLabel;
	public StarMap starMap;
    public BTButton buttonsBackgroundButton;
    public UIButton deckEditorButton;
	public UIButton storeButton;
	public UIButton optionsButton;
    public BTButton unlockBox;

    public GameObject[] undiscoveredCommanderGOs;
    public GameObject[] discoveredCommanderGOs;
    public Vector3[] lockBoxPositions;

    public enum State { Hidden, Visible };
    public State state { get; set; }

    public void Awake() {
        state = State.Hidden;
    }

    public void Update() {
        if (state == State.Visible && Input.GetKeyDown(KeyCode.Escape)) {
            The.One.exitConfirm.overlayButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Leaves the menu Hidden and off screen by twice the vertical spread of the star map
    /// destinations; yMax and yMin start at 0, so the spread always includes 0. Destinations at y
    /// -150 and 200 give an offset of 700.
    /// </summary>
    public void InitLayout() {
        state = State.Hidden;
        Util.CenterOnScreen(this.gameObject);
        float padding = 1f;

        // Pins the button background to the top-left corner with 1 unit of padding: half sizes 320
        // by 180 place it at (-319, 179).
        buttonsBackgroundButton.transform.localPosition = new Vector3(
            The.One.mainCamera.screenHalfWidthMagnified * -1 + padding,
            The.One.mainCamera.screenHalfHeightMagnified - padding,
            buttonsBackgroundButton.transform.localPosition.z
        );

        starMap.InitLayout();

        The.One.battleConfirm.InitLayout();

        float yMax = 0f, yMin = 0f;

        for (int i = 0; i < starMap.destinations.Length; i++) {
            if (starMap.destinations[i] != null) {
                float destinationY = starMap.destinations[i].transform.localPosition.y;
                if (destinationY > yMax) {
                    yMax = destinationY;
                }
                if (destinationY < yMin) {
                    yMin = destinationY;
                }
            }
        }

        Util.MoveOffScreen(this.gameObject, ((yMax - yMin) * 2f));
    }

    public void FancybotTapped() {
        BattleConfirmation(EnemyCommander.Fancybot);
    }

    public void StardogTapped() {
        BattleConfirmation(EnemyCommander.Stardog);
    }

    public void CplKrakTapped() {
        BattleConfirmation(EnemyCommander.CplKrak);
    }

    public void CytosinorTapped() {
        BattleConfirmation(EnemyCommander.Cytosinor);
    }

    public void SgtBlokTapped() {
        BattleConfirmation(EnemyCommander.SgtBlok);
    }

    public void CosblastTapped() {
        BattleConfirmation(EnemyCommander.Cosblast);
    }

    public void UracillonTapped() {
        BattleConfirmation(EnemyCommander.Uracillon);
    }

    public void HateBitTapped() {
        BattleConfirmation(EnemyCommander.HateBit);
    }

    public void ShadowNerdTapped() {
        BattleConfirmation(EnemyCommander.ShadowNerd);
    }

    /// <summary>
    /// The menu is hidden before the confirmation is shown for the tapped commander.
    /// </summary>
    private void BattleConfirmation(EnemyCommander cmdr) {
        Hide();
        The.One.battleConfirm.Show(cmdr);
    }

    public void DeckEditorTapped() {
		Hide();
		The.One.deckEditor.Show();
	}

    public void OptionsTapped() {
		// Options opens over the menu without hiding it, so state stays Visible and Escape still
		// works.
		The.One.optionsMenu.Show();
	}

    public void StoreTapped() {
        Hide();
        The.One.store.Show();
    }

    public void Hide() {
        state = State.Hidden;
        Util.MoveOffScreen(this.gameObject, 2000f);
    }

	public void Show() {
        // InitLayout moves the menu off screen, so centering has to follow it.
        this.InitLayout();
        StartCoroutine(LoadPlayerInfo());
        StartCoroutine(LoadProtip());
        Util.CenterOnScreen(this.gameObject);
        this.starMap.Show();

        // With no commander fought yet the map centers on Fancybot.
        if (The.One.gameMgr.lastCommanderFought == EnemyCommander.None) {
            this.starMap.CenterOn(EnemyCommander.Fancybot);
        } else {
            this.starMap.CenterOn(The.One.gameMgr.lastCommanderFought);
        }

        // Other screens are unloaded and the list item pool cleared before UnloadUnusedAssets and
        // GC.Collect, so their assets can be freed.
        The.One.UnloadDebrief();
        The.One.UnloadTitle();
        The.One.UnloadBattle();
        if (The.One.cardListItemPool != null) {
            The.One.cardListItemPool.Clear();
        }
        Resources.UnloadUnusedAssets();
        GC.Collect();

        // Set last so Escape is ignored while Show is still running.
        state = State.Visible;
    }

    /// <summary>
    /// Builds the label a piece at a time once CSV data is ready, then sets which commander
    /// portraits are shown and where the unlock box goes.
    /// </summary>
    public IEnumerator LoadPlayerInfo() {
        playerXPLabel.Text = string.Empty;
        while (!The.One.csvMgr.isReady) { yield return null; }
        playerXPLabel.Text += "PLAYER ONE";
        playerXPLabel.Text += Environment.NewLine;
        playerXPLabel.Text += "LVL: ";

        yield return null;
        yield return null; // sometimes these ones are not immediately loaded ergo need 2 stmts

        playerXPLabel.Text += The.One.xpMgr.levelInfo.level.ToString();
        playerXPLabel.Text += Environment.NewLine;
        playerXPLabel.Text += "NEXT:";
        // Level 20 and above shows MAX instead of a points figure.
        if (The.One.xpMgr.levelInfo.level >= 20) {
            playerXPLabel.Text += "MAX";
        } else {
            playerXPLabel.Text += The.One.xpMgr.NeededForNextLevel().ToString();
        }

        // Every portrait and the unlock box are hidden first, so only what the checks below enable
        // stays visible.
        unlockBox.gameObject.SetActive(false);
        for (int i = 0; i < undiscoveredCommanderGOs.Length; i++) {
            if (undiscoveredCommanderGOs[i] != null) {
                undiscoveredCommanderGOs[i].SetActive(false);
            }
        }
        for (int i = 0; i < discoveredCommanderGOs.Length; i++) {
            if (discoveredCommanderGOs[i] != null) {
                discoveredCommanderGOs[i].SetActive(false);
            }
        }

        // This option shows every commander from Fancybot to HateBit as discovered, skipping the
        // locked display and unlock box.
        if (The.One.persistenceMgr.unlockAllEnemies) {
            for (int i = (int)EnemyCommander.Fancybot; i <= (int)EnemyCommander.HateBit; i++) {
                if (discoveredCommanderGOs[i] != null) {
                    discoveredCommanderGOs[i].SetActive(true);
                }
            }
        } else {
            // A commander unlocks when the player level reaches its CommanderInfo level and the
            // saved max_commander, default 2, is at least its index minus one: with 2, index 3
            // passes and index 4 does not.
            int maxCommander = PlayerPrefs.GetInt("max_commander", 2);

            // Counts unlocked commanders from Fancybot, so it matches i only at the first locked
            // one when all before it unlocked; with three unlocked, the box goes to Fancybot + 3.
            int nextCommanderIndex = (int)EnemyCommander.Fancybot;

            // first determine how much progress the player has made
            for (int i = (int)EnemyCommander.Fancybot; i <= (int)EnemyCommander.HateBit; i++) {

                CommanderInfo commanderInfo = The.One.csvMgr.GetCommanderInfo((EnemyCommander)i);
                if (commanderInfo != null) {

                    if (The.One.xpMgr.levelInfo.level >= commanderInfo.level && maxCommander >= i - 1) {
                        if (i < discoveredCommanderGOs.Length && discoveredCommanderGOs[i] != null) {
                            discoveredCommanderGOs[i].SetActive(true);
                        }
                        nextCommanderIndex++;
                    } else {
                        undiscoveredCommanderGOs[i].SetActive(true);
                        // only show description if direct next commander
                        if (i == nextCommanderIndex) {
                            unlockBox.gameObject.SetActive(true);
                            unlockBox.transform.parent = undiscoveredCommanderGOs[i].transform;
                            unlockBox.transform.localPosition = lockBoxPositions[i];
                            // If the level is already met, the block comes from max_commander, so
                            // the box asks for the previous commander to be defeated; otherwise it
                            // names the level needed.
                            if (The.One.xpMgr.levelInfo.level >= commanderInfo.level) {
                                CommanderInfo previousCommander = The.One.csvMgr.GetCommanderInfo((EnemyCommander)(i - 1));
                                unlockBox.Text = string.Format("DEFEAT {0}{1}TO UNLOCK!", previousCommander.name, Environment.NewLine);
                            } else {
                                unlockBox.Text = string.Format("UNLOCK AT{0}LEVEL {1}!", Environment.NewLine, commanderInfo.level);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows "..." until CSV data is ready; until the player1_first_protip pref equals 1 the fixed
    /// opening tip is used, afterwards a random line from the dialog list, with Random.Range's
    /// excluded upper bound keeping the index in range.
    /// </summary>
    public IEnumerator LoadProtip() {
        protipLabel.Text = "...";
        while (!The.One.csvMgr.isReady) { yield return null; }
        int hasSeenFirstTip = PlayerPrefs.GetInt("player1_first_protip", 0);
        string quote = "TAP FANCYBOT TO BATTLE! DEFEAT ENEMIES TO WIN CARDS AND LEVEL UP!";
        if (hasSeenFirstTip == 1) {
            List<string> quotes = The.One.csvMgr.GetDialog("WORD BUBBLE", "RANDOM");
            quote = quotes[UnityEngine.Random.Range(0, quotes.Count)];
        }
        protipLabel.Text = quote;
    }
}
