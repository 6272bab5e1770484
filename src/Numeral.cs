/*
 * Shows one number tile in the calculator and passes taps on it to CalculatorLogic. Four buttons
 * share the tile's size: normal or calculord style, each plain or selected, chosen by
 * calculatorLogic.isCalculord. Every method that shows a button first hides all four, so at most
 * one is visible. The value -9999 marks an empty tile. Setting numeral records the first real
 * value after Reset as originalNumeral, which Clear restores and ReBake replaces. Values beyond
 * ±199 put the tile into overload, which hides the label and blocks taps.
 */
using UnityEngine;
using System.Collections;

public class Numeral : MonoBehaviour {
	public CalculatorLogic calculatorLogic;
	public UIButton buttonNormal;
	public UIButton buttonNormalSelected;
    public UIButton buttonCalculord;
    public UIButton buttonCalculordSelected;
	public SpriteText label;
	public PackedSprite overloadSprite;
	
	/// <summary>
	/// Backing value for width; besides going to the buttons, AppearInstantly and AnimateAppearLoop
	/// read it as the full size to draw.
	/// </summary>
	private float _width;
	
	public float width {
		get { return _width; }
		set {
			_width = value;
			buttonNormal.width = _width;
			buttonNormalSelected.width = _width;
			buttonCalculord.width = _width;
			buttonCalculordSelected.width = _width;
			// An odd width shifts each button's x offset to -0.5 and keeps its y offset; e.g. 31
			// sets the shift, while 30 leaves the offset as it was.
			if (_width % 2 != 0) {
				buttonNormal.offset = 
					new Vector2(-0.5f, buttonNormal.offset.y);
				buttonNormalSelected.offset = 
					new Vector2(-0.5f, buttonNormalSelected.offset.y);
				buttonCalculord.offset = 
					new Vector2(-0.5f, buttonCalculord.offset.y);
				buttonCalculordSelected.offset = 
					new Vector2(-0.5f, buttonCalculordSelected.offset.y);
			}
			buttonNormal.UpdateCamera();
			buttonNormalSelected.UpdateCamera();
			buttonCalculord.UpdateCamera();
			buttonCalculordSelected.UpdateCamera();
		}
	}
	
	private float _height;
	
	public float height {
		get { return _height; }
		set {
			_height = value;
			buttonNormal.height = _height;
			buttonNormalSelected.height = _height;
            buttonCalculord.height = _height;
            buttonCalculordSelected.height = _height;
			// Odd heights set each button's y offset to -0.5 and keep its x offset, the
			// counterpart of the width rule.
			if (_height % 2 != 0) {
				buttonNormal.offset = 
					new Vector2(buttonNormal.offset.x, -0.5f);
				buttonNormalSelected.offset = 
					new Vector2(buttonNormalSelected.offset.x, -0.5f);
                buttonCalculord.offset =
                    new Vector2(buttonCalculord.offset.x, -0.5f);
                buttonCalculordSelected.offset = 
					new Vector2(buttonCalculordSelected.offset.x, -0.5f);
			}
			buttonNormal.UpdateCamera();
			buttonNormalSelected.UpdateCamera();
            buttonCalculord.UpdateCamera();
            buttonCalculordSelected.UpdateCamera();
		}
	}
	
	/// <summary>
	/// Turned off by the numeral setter on overload; every tap handler does nothing while it is
	/// false.
	/// </summary>
	private bool _tapEnabled = true;
	
	public bool tapEnabled {
		get { return _tapEnabled; }
		set {
			_tapEnabled = value;
		}
	}

    /// <summary>
    /// Baseline value for Clear; -9999 means none is recorded yet, and Reset sets it to that.
    /// </summary>
    public int originalNumeral {
        get;
        set;
    }
	
	private int _numeral;
	
	public int numeral {
		get {
			return _numeral;
		}
		set {
			_numeral = value;
            // Only the first value after Reset becomes the baseline; later assignments leave it
            // alone until ReBake.
            if (originalNumeral == -9999) {
                originalNumeral = value;
            }
			label.Text = value.ToString();
			// Overload is any value above 199 or below -199 except the empty marker; e.g. 200 or
			// -200 overload, while 199 and -9999 do not. It is reported through the battle
			// manager's calculator logic, not the calculatorLogic field.
			if (_numeral > 199 || (_numeral < -199 && _numeral != -9999)) {
				_tapEnabled = false;
				overloadSprite.gameObject.SetActive(true);
				label.gameObject.SetActive(false);
				The.One.battleMgr.calcLogic.Overload();
			} else {
				_tapEnabled = true;
				overloadSprite.gameObject.SetActive(false);
				label.gameObject.SetActive(true);
			}
			// Centres the label by offsetting it by minus half its size, rounded up; e.g.
			// TotalWidth 15 and BaseHeight 10 give (-8, -5, -10).
			label.transform.localPosition = 
				new Vector3(-Mathf.Ceil(label.TotalWidth / 2), 
				            -Mathf.Ceil(label.BaseHeight / 2), 
				            -10);
			label.GetComponent<FixedSpriteLayer>().UpdateZ();
		}
	}
	
	public void Start() {
		buttonNormal.soundOnClick = The.One.soundMgr.buttonSource;
		buttonNormalSelected.soundOnClick = The.One.soundMgr.buttonSource;
        buttonCalculord.soundOnClick = The.One.soundMgr.buttonSource;
        buttonCalculordSelected.soundOnClick = The.One.soundMgr.buttonSource;
	}
	
	/// <summary>
	/// Both fields get -9999, so the setter leaves originalNumeral at -9999; the setter's else
	/// branch turns the label on, and the lines after switch it off again.
	/// </summary>
	public void Reset() {
        originalNumeral = -9999;
		numeral = -9999;
		overloadSprite.gameObject.SetActive(false);
		label.gameObject.SetActive(false);
		buttonNormal.gameObject.SetActive(false);
		buttonNormalSelected.gameObject.SetActive(false);
        buttonCalculord.gameObject.SetActive(false);
        buttonCalculordSelected.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the unselected button that matches the current calculord mode and hides the other
	/// three.
	/// </summary>
	public void Deselect() {
		DeactivateAllButtons();
		UIButton activeButton = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		activeButton.gameObject.SetActive(true);
	}

    /// <summary>
    /// Restores the baseline value; the tile is shown again only if a baseline was recorded,
    /// otherwise its active state is left unchanged.
    /// </summary>
    public void Clear() {
        numeral = originalNumeral;
        if (originalNumeral != -9999)
            gameObject.SetActive(true);
        Deselect();
    }

    /// <summary>
    /// Makes the current value the new baseline, so later Clear calls return to it.
    /// </summary>
    public void ReBake() {
        originalNumeral = numeral;
    }
	
	/// <summary>
	/// A tap on the plain normal button tells the logic first, then leaves only the selected style
	/// visible. The three handlers below keep the same order and differ only in which button is
	/// left showing.
	/// </summary>
	public void NormalTapped() {
		if (_tapEnabled) {
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonNormalSelected.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A tap on the selected normal button puts the plain one back.
	/// </summary>
	public void NormalActiveTapped() {
		if (_tapEnabled) {
			calculatorLogic.NumeralTapped(this);
			DeactivateAllButtons();
			buttonNormal.gameObject.SetActive(true);
		}
    }

    public void CalculordTapped() {
        if (_tapEnabled) {
            calculatorLogic.NumeralTapped(this);
            DeactivateAllButtons();
            buttonCalculordSelected.gameObject.SetActive(true);
        }
    }

    public void CalculordActiveTapped() {
        if (_tapEnabled) {
            calculatorLogic.NumeralTapped(this);
            DeactivateAllButtons();
            buttonCalculord.gameObject.SetActive(true);
        }
    }
	
	private void DeactivateAllButtons() {
		buttonNormal.gameObject.SetActive(false);
		buttonNormalSelected.gameObject.SetActive(false);
		buttonCalculord.gameObject.SetActive(false);
        buttonCalculordSelected.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Sets full size on the two unselected buttons without animation, and shows the label unless
	/// the tile is in overload.
	/// </summary>
	public void AppearInstantly() {
		buttonNormal.width = _width;
		buttonNormal.height = _height;
		buttonNormal.UpdateCamera();
		buttonCalculord.width = _width;
		buttonCalculord.height = _height;
		buttonCalculord.UpdateCamera();
		DeactivateAllButtons();
		UIButton activeButton = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		activeButton.gameObject.SetActive(true);
		label.gameObject.SetActive(!overloadSprite.gameObject.activeSelf);
	}
	
	public void AnimateAppear() {
		StartCoroutine(AnimateAppearLoop());
	}
	
	/// <summary>
	/// Grows the unselected buttons from 1 to full width in about 0.15 s, then to full height in
	/// about 0.1 s, because each frame adds deltaTime/animTime of the target. E.g. width 40 at 60
	/// fps adds about 4.4 per frame and finishes in about 9 frames; Mathf.Min keeps the last step
	/// from overshooting.
	/// </summary>
	public IEnumerator AnimateAppearLoop() {
		label.gameObject.SetActive(false);
		buttonNormal.width = 1;
		buttonNormal.height = 1;
		buttonNormal.UpdateCamera();
		buttonCalculord.width = 1;
		buttonCalculord.height = 1;
		buttonCalculord.UpdateCamera();
		DeactivateAllButtons();
		UIButton buttonToActivate = calculatorLogic.isCalculord ? buttonCalculord : buttonNormal;
		buttonToActivate.gameObject.SetActive(true);
		float animTime = 0.15f;
		// One frame passes at size 1 before growth starts.
		yield return null;
		float i = 1;
		while (i < _width) {
			i += Time.deltaTime / animTime * _width;
			buttonNormal.width = 
				Mathf.Round(Mathf.Min(i, _width));
			buttonNormal.UpdateCamera();
			buttonCalculord.width =
				Mathf.Round(Mathf.Min(i, _width));
			buttonCalculord.UpdateCamera();
			yield return null;
		}
		yield return null;
		animTime = 0.1f;
		i = 1;
		while (i < _height) {
			i += Time.deltaTime / animTime * _height;
			buttonNormal.height = 
				Mathf.Round(Mathf.Min(i, _height));
			buttonNormal.UpdateCamera();
			buttonCalculord.height =
				Mathf.Round(Mathf.Min(i, _height));
			buttonCalculord.UpdateCamera();
			yield return null;
		}
		// The label stays off for the whole animation and comes back only if the tile is not in
		// overload.
		label.gameObject.SetActive(!overloadSprite.gameObject.activeSelf);	
	}
}
