/*
 * Drives the pause options screen, showing panels and popups by centring them on their parent and
 * hiding them by moving them off it through Util. Show lays out the screen, waits for the CSV
 * data, and fills the controls from PlayerPrefs and persistenceMgr. It then freezes the game with
 * Time.timeScale 0. Tapping the overlay writes the controls back and restores time scale 1. Debug
 * builds also expose a developer panel that edits flags, XP and the card library. Other buttons
 * lead into the restart, quit, credits, feedback, rating and tutorial flows.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class OptionsMenu : MonoBehaviour {
	public GameObject NormalOptionsGO;
	public GameObject DevOptionsGO;
	public UIStateToggleBtn TurboModeToggleBtn;
	public UISlider MusicVolumeSlider;
    public UISlider SoundFXVolumeSlider;
	public UIStateToggleBtn UnlockAllEnemiesToggleBtn;
	public UIStateToggleBtn PayAnyNumeralToggleBtn;
	public UIStateToggleBtn PacifistCommandersToggleBtn;
	public UITextField XPTextField;
	public PackedSprite TurboFlame;
	public UIButton DevOptionsButton;
    public UIButton overlayButton;
	public UIButton popupOverlayButton;
	public GameObject FillLibraryDialogGO;
    public GameObject NukeLibraryDialogGO;
	public GameObject quitMenuGO;
	public GameObject restartMenuGO;
    public GameObject rateMenuGO;
	public UIButton CreditsButton;
	public UIButton RestartButton;
	public UIButton QuitButton;
	public UIButton DrawAgainButton;
    public UIButton FeedbackButtonBattle;
    public UIButton FeedbackButtonOther;
    public UIButton RateButtonBattle;
    public UIButton RateButtonOther;
	public UIButton PopupQuitOKButton;
	public UIButton PopupQuitCancelButton;
	public UIButton PopupRateOKButton;
	public UIButton PopupRateCancelButton;
	public UIButton PopupRestartOKButton;
	public UIButton PopupRestartCancelButton;
    public GameObject ButtonWrapperBattle;
    public GameObject ButtonWrapperOther;
    public GameObject ButtonWrapperBattleDev;
    public GameObject ButtonWrapperOtherDev;
	
	/// <summary>
	/// Real-time moment before which drag events leave the music volume alone; with the 0.25 s
	/// increment, a drag changes the volume at most four times a second.
	/// </summary>
	private float nextMusicVolumeSliderAdjustTime;
	private float musicVolumeSliderAdjustIncrement = 0.25f;
	
	public void Awake() {
		MusicVolumeSlider.AddInputDelegate(MusicVolumeSliderInputDelegate);
		SoundFXVolumeSlider.AddInputDelegate(SoundFXVolumeSliderInputDelegate);
	}

	// Use this for initialization
	public void Start () {
		CreditsButton.soundOnClick = The.One.soundMgr.buttonSource;
		RestartButton.soundOnClick = The.One.soundMgr.buttonSource;
		QuitButton.soundOnClick = The.One.soundMgr.buttonSource;
		DrawAgainButton.soundOnClick = The.One.soundMgr.buttonSource;
        FeedbackButtonBattle.soundOnClick = The.One.soundMgr.buttonSource;
        FeedbackButtonOther.soundOnClick = The.One.soundMgr.buttonSource;
        RateButtonBattle.soundOnClick = The.One.soundMgr.buttonSource;
        RateButtonOther.soundOnClick = The.One.soundMgr.buttonSource;
	}
	
	/// <summary>
	/// The overlays and developer panel are centred before being sized to the magnified screen plus
	/// 10. Everything is then moved off again, so no overlay or popup stays in place, and the
	/// developer button exists only in debug builds.
	/// </summary>
	public void InitLayout() {
		Util.CenterOnParent(overlayButton.gameObject);
		Util.CenterOnParent(popupOverlayButton.gameObject);
		Util.CenterOnParent(DevOptionsGO);
        overlayButton.SetSize(The.One.mainCamera.screenWidthMagnified + 10,
            The.One.mainCamera.screenHeightMagnified + 10);
		popupOverlayButton.SetSize(The.One.mainCamera.screenWidthMagnified + 10,
            The.One.mainCamera.screenHeightMagnified + 10);
		if (Debug.isDebugBuild) {
			DevOptionsButton.gameObject.SetActive(true);
		} else {
			DevOptionsButton.gameObject.SetActive(false);
		}
		HideAllPopups();
		Util.MoveOffParent(DevOptionsGO);
		Util.MoveOffParent(popupOverlayButton.gameObject);
		Util.MoveOffParent(overlayButton.gameObject);
	}

	public void HideAllPopups() {
		Util.MoveOffParent(restartMenuGO);
		Util.MoveOffParent(quitMenuGO);
        Util.MoveOffParent(rateMenuGO);
		Util.MoveOffParent(NukeLibraryDialogGO);
		Util.MoveOffParent(FillLibraryDialogGO);
		Util.MoveOffParent(popupOverlayButton.gameObject);
	}
	
	/// <summary>
	/// Writes both volumes to PlayerPrefs and stores each toggle as true when its state is
	/// "Checked". It then saves and reloads through Refresh, so the controls show what was stored.
	/// </summary>
	public void SaveChanges() {
		PlayerPrefs.SetFloat("player1_music_volume", MusicVolumeSlider.Value);
        PlayerPrefs.SetFloat("player1_fx_volume", SoundFXVolumeSlider.Value);
        PlayerPrefs.Save();
		The.One.persistenceMgr.isTurboMode = TurboModeToggleBtn.StateName == "Checked";
		The.One.persistenceMgr.unlockAllEnemies = UnlockAllEnemiesToggleBtn.StateName == "Checked";
		The.One.persistenceMgr.payAnyNumeral = PayAnyNumeralToggleBtn.StateName == "Checked";
		The.One.persistenceMgr.pacifistCommanders = PacifistCommandersToggleBtn.StateName == "Checked";
		// Text that is not a whole number leaves the XP as it was.
		int xp;
		if (int.TryParse(XPTextField.Text, out xp)) {
			The.One.persistenceMgr.xp = xp;
		}
		The.One.persistenceMgr.SavePrefs();
		Refresh();
		The.One.xpMgr.RefreshLevelInfo();
	}
	
	/// <summary>
	/// Reloads stored settings into the controls. Outside a battle, or on BlueTeam's turn, the
	/// non-battle button set is shown; otherwise the battle set is shown.
	/// </summary>
	public void Refresh() {
		The.One.persistenceMgr.LoadPrefs();
		MusicVolumeSlider.Value = PlayerPrefs.GetFloat("player1_music_volume", 1);
        SoundFXVolumeSlider.Value = PlayerPrefs.GetFloat("player1_fx_volume", 1);
		Util.CenterOnParent(NormalOptionsGO);
		Util.MoveOffParent(DevOptionsGO);
        if (!The.One.battleMgrExists || 
            The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
            Util.MoveOffParent(ButtonWrapperBattle);
            Util.CenterOnParent(ButtonWrapperOther);
        } else {
            Util.CenterOnParent(ButtonWrapperBattle);
            Util.MoveOffParent(ButtonWrapperOther);
        }
		if (The.One.persistenceMgr.isTurboMode) {
			TurboModeToggleBtn.SetToggleState("Checked");
			TurboFlame.gameObject.SetActive(true);
		} else {
			TurboModeToggleBtn.SetToggleState("Unchecked");
			TurboFlame.gameObject.SetActive(false);
		}
		// The developer panel is centred only while its toggles and XP field are filled, and is
		// moved off again at the end.
		Util.CenterOnParent(DevOptionsGO);
		if (The.One.persistenceMgr.unlockAllEnemies) {
			UnlockAllEnemiesToggleBtn.SetToggleState("Checked");
		} else {
			UnlockAllEnemiesToggleBtn.SetToggleState("Unchecked");
		}
		if (The.One.persistenceMgr.payAnyNumeral) {
			PayAnyNumeralToggleBtn.SetToggleState("Checked");
		} else {
			PayAnyNumeralToggleBtn.SetToggleState("Unchecked");
		}
		if (The.One.persistenceMgr.pacifistCommanders) {
			PacifistCommandersToggleBtn.SetToggleState("Checked");
		} else {
			PacifistCommandersToggleBtn.SetToggleState("Unchecked");
		}
		XPTextField.Text = The.One.xpMgr.GetStoredXP().ToString();
		Util.MoveOffParent(DevOptionsGO);
	}
	
	public void Show() {
		InitLayout();
		StartCoroutine(ShowLoop());
	}
	
	/// <summary>
	/// Waits until the CSV data is ready, plus one more frame, then fills the controls and pauses
	/// the game; Refresh runs before the overlay is centred.
	/// </summary>
	public IEnumerator ShowLoop() {
		while (!The.One.csvMgr.isReady) {
			yield return null;
		}
		yield return null;
		Refresh();
		Util.CenterOnParent(overlayButton.gameObject);
		HideAllPopups();
        Time.timeScale = 0;
	}
	
	/// <summary>
	/// Unpauses by setting time scale back to 1. OverlayTapped saves first and then calls this.
	/// </summary>
	public void Hide() {
		HideAllPopups();
		Util.MoveOffParent(overlayButton.gameObject);
        Time.timeScale = 1;
    }
	
	//inputDelegates
	public void OverlayTapped() {
		SaveChanges();
		Hide();
	}
	
	/// <summary>
	/// Drag events change the music volume at most once per increment, timed on
	/// realtimeSinceStartup, which keeps advancing while the menu holds time scale at 0. Tap and
	/// release always apply the final value.
	/// </summary>
	private void MusicVolumeSliderInputDelegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG) {
            if (Time.realtimeSinceStartup >= nextMusicVolumeSliderAdjustTime) {
                The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
                nextMusicVolumeSliderAdjustTime = Time.realtimeSinceStartup + musicVolumeSliderAdjustIncrement;
            }
		}  
		else if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || 
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || 
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
            The.One.soundMgr.SetMusicVolume(MusicVolumeSlider.Value);
		}	
	}

    /// <summary>
    /// Sound effects volume changes only on tap or release, followed by one button sound.
    /// </summary>
    private void SoundFXVolumeSliderInputDelegate(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || 
            ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || 
            ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF) {
            The.One.soundMgr.SetSoundFXVolume(SoundFXVolumeSlider.Value);
			The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
        }
    }
	
	/// <summary>
	/// Only the flame follows the toggle here; the setting itself is stored by SaveChanges.
	/// </summary>
	public void TurboModeToggleTapped() {
		if (TurboModeToggleBtn.StateName == "Checked") {
			TurboFlame.gameObject.SetActive(true);
		} else {
			TurboFlame.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Swaps the normal panel for the developer one and picks its button set with the same team
	/// rule that Refresh uses.
	/// </summary>
	public void DevOptionsButtonTapped() {
		Util.CenterOnParent(DevOptionsGO);
		Util.MoveOffParent(NormalOptionsGO);
        if (!The.One.battleMgrExists || 
            The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
            Util.MoveOffParent(ButtonWrapperBattleDev);
            Util.CenterOnParent(ButtonWrapperOtherDev);
        } else {
            Util.CenterOnParent(ButtonWrapperBattleDev);
            Util.MoveOffParent(ButtonWrapperOtherDev);
        }
	}
	
	public void BackToNormalOptionsButtonTapped() {
		Util.CenterOnParent(NormalOptionsGO);
		Util.MoveOffParent(DevOptionsGO);
	}
	
    /// <summary>
    /// Hides the menus and the battle, then picks an opposing commander by truncating a random
    /// float between 2 and 9 to an enum value, e.g. 5.7 becomes 5. Finally it runs the victory
    /// sequence.
    /// </summary>
    public void VictoryNowButtonTapped() {
		The.One.mainMenu.Hide();
        Hide();
        Util.MoveOffParent(The.One.battleMgr.gameObject);
        The.One.gameMgr.opposingCommander = (EnemyCommander)(int)UnityEngine.Random.Range(2f, 9f);
        StartCoroutine(The.One.debrief.Victory());
    }
	
	public void FillLibraryButtonTapped() {
		HideAllPopups();
		Util.CenterOnParent(popupOverlayButton.gameObject);
		Util.CenterOnParent(FillLibraryDialogGO);
    }

    public void NukeLibraryButtonTapped() {
        HideAllPopups();
        Util.CenterOnParent(popupOverlayButton.gameObject);
        Util.CenterOnParent(NukeLibraryDialogGO);
    }

    public void BattlefieldTestButtonTapped() {
    }

	/// <summary>
	/// Builds a library with three copies of every card whose owner is not "N/A" or whose name
	/// contains "TRAVEL HATE", and eight copies of every number; e.g. 20 such cards give 60
	/// entries. Both lists go to deckMgr to be saved.
	/// </summary>
	public void FillLibraryOkTapped() {
		HideAllPopups();
		List<string> library = new List<string>();
		foreach (CsvCard card in The.One.csvMgr.cards) {
			if (card.owner != "N/A" || card.name.Contains("TRAVEL HATE")) {
				for (int i = 0; i < 3; i++) {
					library.Add(card.name);
				}
			}
		}
		The.One.deckMgr.SaveLibrary(library);
		List<string> libraryNumerals = new List<string>();
		foreach (CsvNumber numeral in The.One.csvMgr.numbers) {
			for (int i = 0; i < 8; i++) {
				libraryNumerals.Add(numeral.number);
			}
		}
		The.One.deckMgr.SaveLibraryNumerals(libraryNumerals);
	}

    /// <summary>
    /// Writes the starter deck to all three deck slots and to the library, and writes the starter
    /// numerals to the numeral library.
    /// </summary>
    public void NukeLibraryOkTapped() {
        HideAllPopups();
        List<string> deck = The.One.csvMgr.GetDeck(DeckMgr.starterDeckName);
        The.One.deckMgr.SaveDeck(deck, "player1_deck1", DeckMgr.maxCopiesInDeck);
        The.One.deckMgr.SaveDeck(deck, "player1_deck2", DeckMgr.maxCopiesInDeck);
        The.One.deckMgr.SaveDeck(deck, "player1_deck3", DeckMgr.maxCopiesInDeck);
        The.One.deckMgr.SaveLibrary(deck);
        List<string> deckNumerals = The.One.csvMgr.GetDeck(DeckMgr.starterNumeralsName);
        The.One.deckMgr.SaveLibraryNumerals(deckNumerals);
    }
	
	public void PopupCancelTapped() {
		HideAllPopups();
	}

    /// <summary>
    /// Restores time scale before starting the transition into battle against SgtSlam.
    /// </summary>
    public void TutorialButtonTapped() {
        Time.timeScale = 1;
        The.One.gameMgr.opposingCommander = EnemyCommander.SgtSlam;
        The.One.battleTransitionMgr.StartCoroutine(
            The.One.battleTransitionMgr.TransitionIntoBattle());
    }

	/// <summary>
	/// Plays the full ending when persistenceMgr.credits is set, otherwise only the credits, with
	/// isVictory cleared after Reset.
	/// </summary>
	public void ViewCreditsButtonTapped() {
		The.One.mainMenu.Hide();
        Hide();
		The.One.ending.Reset();
		The.One.ending.isVictory = false;
		if (The.One.persistenceMgr.credits == true) {
			The.One.ending.PlayEnding();
		} else {
			The.One.ending.PlayOnlyCredits();
		}
	}
	
	public void RestartButtonTapped() {
		HideAllPopups();
		Util.CenterOnParent(popupOverlayButton.gameObject);
		Util.CenterOnParent(restartMenuGO);
	}
	
	public void RestartConfirmTapped() {
		HideAllPopups();
        StartCoroutine(RestartLoop());
	} 
	
	/// <summary>
	/// Deletes any saved game and restores time scale so scaled time advances while combat ends. It
	/// waits for EndCombatLoop to finish, then hides the menu and starts a new battle transition.
	/// </summary>
	public IEnumerator RestartLoop() {
        if (ES2.Exists(PersistenceMgr.saveGameFile)) {
            ES2.Delete(PersistenceMgr.saveGameFile);
        }
        Time.timeScale = 1;
		yield return StartCoroutine(The.One.gameMgr.EndCombatLoop());
		Hide();
        StartCoroutine(
            The.One.battleTransitionMgr.TransitionIntoBattle());
	}
	
	public void QuitButtonTapped() {
		HideAllPopups();
		Util.CenterOnParent(popupOverlayButton.gameObject);
		Util.CenterOnParent(quitMenuGO);
	}
	
	public void QuitConfirmTapped() {
		StartCoroutine(QuitLoop());
	}

    /// <summary>
    /// Closes the menu, which restores time scale, before handing a mail link to the platform.
    /// </summary>
    public void FeedbackButtonTapped() {
        Hide();
        Application.OpenURL("mailto:support@studio.example?subject=Calculords%20Feedback");
    }

    public void RateButtonTapped() {
				Hide();
				EtceteraAndroid.openReviewPageInPlayStore(false);
    }

	/// <summary>
	/// Unlike RestartLoop, this hides the menu and fades the battle theme before combat ends. After
	/// the main menu shows, a one-second scaled wait, which runs because time scale is 1, comes
	/// before the main theme restarts.
	/// </summary>
	public IEnumerator QuitLoop() {
        if (ES2.Exists(PersistenceMgr.saveGameFile)) {
            ES2.Delete(PersistenceMgr.saveGameFile);
        }
        Time.timeScale = 1;
		The.One.soundMgr.FadeOutTheme(SoundMgr.SoundName.ThemeBattle);
		Hide();
		yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.EndCombatLoop());
		The.One.mainMenu.Show();
        yield return new WaitForSeconds(1);
        The.One.soundMgr.RestartLoopedTheme(SoundMgr.SoundName.ThemeMain);
	}
	
	/// <summary>
	/// Stops the card pool from regenerating, unpauses, and closes the menu before the hand
	/// redraws.
	/// </summary>
	public void DrawAgainTapped() {
        The.One.combatCardPool.allowRegenerate = false;
        Time.timeScale = 1;
		Hide();
		StartCoroutine(The.One.battleMgr.cardHand.ReDraw());
	}
}
