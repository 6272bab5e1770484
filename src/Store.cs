using UnityEngine;
using System;

/// <summary>
/// Lists the add-on packs by SKU and whether each is owned. Ownership comes from the store, through
/// persistenceMgr.ownedSkus; nothing here grants a pack.
/// </summary>
public class Store : MonoBehaviour {
	public static readonly string[] skus = { "traxxfalcons", "andoroidjunior", "blobxzone", "captdefensor", "longbowpanzer" };
	public static readonly string[] packNames = { "TRAXX FALCONS", "ANDOROID JUNIOR", "BLOB XZONE", "CAPT DEFENSOR", "LONGBOW PANZER" };

	public SpriteText titleLabel;
	public SpriteText packsLabel;
	public UIButton backButton;

	public void Awake() {
		backButton.scriptWithMethodToInvoke = this;
		backButton.methodToInvoke = "BackTapped";
		Util.MoveOffScreen(this);
	}

	public void Show() {
		// Prefs are reloaded so the owned list is the store's current answer.
		The.One.persistenceMgr.LoadPrefs();
		titleLabel.Text = "STORE";
		packsLabel.Text = string.Empty;
		for (int i = 0; i < skus.Length; i++) {
			bool owned = The.One.persistenceMgr.ownedSkus.Contains(skus[i]);
			packsLabel.Text += packNames[i] + ": " + (owned ? "OWNED" : "NOT OWNED") + Environment.NewLine;
		}
		backButton.transform.localPosition = new Vector3(
			-The.One.mainCamera.screenHalfWidthMagnified + 20,
			The.One.mainCamera.screenHalfHeightMagnified - 20,
			-1);
		Util.CenterOnScreen(this);
	}

	public void Hide() {
		Util.MoveOffScreen(this);
	}

	public void BackTapped() {
		Hide();
		The.One.mainMenu.Show();
	}
}
