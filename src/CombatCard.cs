/*
 * Lays out a single combat card from a Card record and turns pointer input on it into deck-editor
 * or battle actions. Configure picks the size, works out the surplus XP value and registers the
 * card in gameMgr.allCombatCards. It then calls Redraw, which hides every part, rebuilds the cost
 * digits and the portrait, and shows only the parts for the card's role or for the surplus layout.
 * Awake sends the button's pointer events to InputDelegate, which acts on the deckEditor flag and
 * on timestamps kept between events. Recycle undoes the registration done by Configure and returns
 * the object to the pool. The skull methods borrow a skull object from a pool while it blinks and
 * give it back when stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatCard : MonoBehaviour
{
    public const float minWidth = 61f;
    public const float minHeight = 65f;

    /// <summary>
    /// Seconds allowed between the activeTime of two PRESS events in battle mode. Two presses 0.4
    /// apart open the expanded card; presses 0.6 apart are handled as separate single taps.
    /// </summary>
    private const float DOUBLE_TAP_THRESHOLD = 0.5f;
    /// <summary>
    /// Seconds measured from _mouseDownTime in deck-editor mode. A TAP that arrives sooner counts
    /// as a tap. A NO_CHANGE event at or after this time opens the expanded card instead.
    /// </summary>
    private const float LONG_TAP_THRESHOLD = 0.7f;

    /// <summary>
    /// Redraw sets its size to the card size, and Awake gives it InputDelegate as its input
    /// delegate.
    /// </summary>
    public UIButton button;
    public PackedSprite portraitSprite;
    public PackedSprite nameBorderSprite;
    public PackedSprite nameFieldSprite;
    public PackedSprite statsBorderSprite;
    public PackedSprite statsFieldSprite;
    public BTButton offensiveCostFieldSprite;
    public BTButton offensiveBackgroundSprite;
    /// <summary>
    /// Parent for the digit objects that Redraw instantiates for the cost. Its old children are
    /// destroyed at the start of every Redraw.
    /// </summary>
    public GameObject costAnchorGO;
    public BTButton pushCostFieldSprite;
    public BTButton pushBackgroundSprite;
    public BTButton tacticCostFieldSprite;
    public PackedSprite tacticCostPixelBlack;
    public PackedSprite tacticCostPixelPurple;
    public BTButton tacticBackgroundSprite;
    public PackedSprite tacticDescriptionFieldSprite;
    public BTButton surplusXpFieldSprite;
    public BTButton surplusBackgroundSprite;
    public PackedSprite surplusNameFieldSprite;
    public PackedSprite hpLabelSprite;
    public PackedSprite abilityIconSprite1;
    public PackedSprite abilityIconSprite2;
    /// <summary>
    /// Each label comes as a normal and a squished variant. Redraw turns both off, then turns on
    /// one of the pair according to isSquished or isHeightSquished.
    /// </summary>
    public SpriteText surplusXpLabel;
    public SpriteText cardNameLabel;
    public SpriteText tacticDescriptionLabel;
    public SpriteText apValueLabel;
    public SpriteText hpValueLabel;
    public SpriteText surplusXpLabelSquished;
    public SpriteText cardNameLabelSquished;
    public SpriteText tacticDescriptionLabelSquished;
    public SpriteText apValueLabelSquished;
    public SpriteText hpValueLabelSquished;

    /// <summary>
    /// These two are backing fields for the tapEnabled and doubleTapEnabled properties below.
    /// </summary>
    private bool _tapEnabled;
    private bool _doubleTapEnabled;
    /// <summary>
    /// activeTime of the last PRESS in battle mode. It is updated on every PRESS, even when that
    /// press opened the expanded card.
    /// </summary>
    private float _lastClickTime;
    /// <summary>
    /// Time.time of the last press, or of the last event whose x is more than 5 from its start, in
    /// deck-editor mode. It is the start point for the long-tap timer.
    /// </summary>
    private float _mouseDownTime;

    public float width
    {
        get;
        set;
    }

    public float height
    {
        get;
        set;
    }

    /// <summary>
    /// When this is null, Redraw skips the whole layout and only broadcasts UpdateZ.
    /// </summary>
    public Card card
    {
        get;
        set;
    }

    /// <summary>
    /// Holds a skull taken from The.One.cardSkullPool while blinking. SkullStopBlinking returns it
    /// to the pool and sets this back to null.
    /// </summary>
    public GameObject skullGO
    {
        get;
        set;
    }

    public bool isAnimating
    {
        get;
        set;
    }

    /// <summary>
    /// While false, InputDelegate ignores every event in both modes.
    /// </summary>
    public bool tapEnabled
    {
        set 
        {
            _tapEnabled = value;
        }

        get
        {
            return _tapEnabled;
        }
    }

    /// <summary>
    /// Only used by the battle-mode double-tap check. Presses still update _lastClickTime while it
    /// is false.
    /// </summary>
    public bool doubleTapEnabled
    {
        set
        {
            _doubleTapEnabled = value;
        }

        get
        {
            return _doubleTapEnabled;
        }
    }

    /// <summary>
    /// Configure resets this to false, so a caller that wants deck-editor input handling must set
    /// it after Configure.
    /// </summary>
    public bool deckEditor
    {
        set;
        get;
    }

    /// <summary>
    /// Set by Configure. When true, Redraw skips the cost and uses the surplus layout in place of
    /// the role layouts.
    /// </summary>
    public bool isSurplus
    {
        set;
        get;
    }

    /// <summary>
    /// XP amount printed on surplus cards. Configure sets it from the card's rarity, or sets it to
    /// 0 for normal cards.
    /// </summary>
    public int surplusValue
    {
        set;
        get;
    }

    /// <summary>
    /// Both tap modes start enabled. The delegate has to be in place before the button delivers any
    /// events to this card.
    /// </summary>
    public void Awake()
    {
        tapEnabled = true;
        doubleTapEnabled = true;
        button.SetInputDelegate(InputDelegate);
    }

    /// <summary>
    /// Looks up the Card by name through csvMgr and forwards the result, with the same defaults, to
    /// the Card overload.
    /// </summary>
    public void Configure(string cardName, bool isSurplus = false, float overrideWidth = 0f, float overrideHeight = 0f)
    {
        Configure(The.One.csvMgr.GetCard(cardName), isSurplus, overrideWidth, overrideHeight);
    }

    /// <summary>
    /// An override of 0 means "use the camera's card size", so a size of exactly 0 can't be
    /// requested. The new width and height are stored before Redraw reads them.
    /// </summary>
    public void Configure(Card inCard, bool isSurplus = false, float overrideWidth = 0f, float overrideHeight = 0f)
    {
        width = (overrideWidth != 0f)?overrideWidth:The.One.mainCamera.cardWidth;
        height = (overrideHeight != 0f) ? overrideHeight : The.One.mainCamera.cardHeight;
        deckEditor = false;
        card = inCard;
        this.isSurplus = isSurplus;
        if (this.isSurplus)
        {
            // Common gives 100, Rare 500 and SuperRare 5000. Any other rarity hits the default
            // case, which assigns nothing, so surplusValue keeps whatever it held before.
            switch (card.rarity)
            {
                case CardRarity.Common: surplusValue = 100; break;
                case CardRarity.Rare: surplusValue = 500; break;
                case CardRarity.SuperRare: surplusValue = 5000; break;
                default: break;
            }
        }
        else
        {
            surplusValue = 0;
        }
        // Recycle removes the card from this list again.
        The.One.gameMgr.allCombatCards.Add(this);
        Redraw();
    }

    public void Redraw()
    {
        if (card != null)
        {
#region button
            button.width = width;
            button.height = height;
            button.UpdateCamera();
            // A width under 75 or a height under 78 switches to the compact layout. For example, a
            // 61-wide, 65-high card is squished both ways, while an 80 by 80 card is not. AP and
            // HP look only at the width test; the name and tactic labels use either test.
            bool isSquished = (width < 75f) ? true : false;
            bool isHeightSquished = (height < 78f) ? true : false;
#endregion
#region reset ui objects
            // Every optional part is turned off first, so that one Redraw shows only the parts for
            // the current role and surplus state. A card reconfigured from one role to another
            // keeps nothing from its old layout.
            nameBorderSprite.gameObject.SetActive(false);
            nameFieldSprite.gameObject.SetActive(false);
            cardNameLabel.gameObject.SetActive(false);
            cardNameLabelSquished.gameObject.SetActive(false);

            statsBorderSprite.gameObject.SetActive(false);
            statsFieldSprite.gameObject.SetActive(false);
            apValueLabel.gameObject.SetActive(false);
            apValueLabelSquished.gameObject.SetActive(false);
            hpValueLabel.gameObject.SetActive(false);
            hpValueLabelSquished.gameObject.SetActive(false);
            abilityIconSprite1.gameObject.SetActive(false);
            abilityIconSprite2.gameObject.SetActive(false);

            offensiveBackgroundSprite.gameObject.SetActive(false);
            offensiveCostFieldSprite.gameObject.SetActive(false);
            pushBackgroundSprite.gameObject.SetActive(false);
            pushCostFieldSprite.gameObject.SetActive(false);

            tacticBackgroundSprite.gameObject.SetActive(false);
            tacticCostFieldSprite.gameObject.SetActive(false);
            tacticCostPixelBlack.gameObject.SetActive(false);
            tacticCostPixelPurple.gameObject.SetActive(false);
            tacticDescriptionFieldSprite.gameObject.SetActive(false);
            tacticDescriptionLabel.gameObject.SetActive(false);
            tacticDescriptionLabelSquished.gameObject.SetActive(false);

            surplusBackgroundSprite.gameObject.SetActive(false);
            surplusXpFieldSprite.gameObject.SetActive(false);
            surplusNameFieldSprite.gameObject.SetActive(false);
            surplusXpLabel.gameObject.SetActive(false);
            surplusXpLabelSquished.gameObject.SetActive(false);

            // Walks the children backwards and destroys each old cost digit, so digits don't pile
            // up when Redraw runs more than once.
            for (int i = costAnchorGO.transform.childCount - 1; i >= 0; --i)
            {
                Destroy(costAnchorGO.transform.GetChild(i).gameObject);
            }
#endregion
#region cost
            if (isSurplus == false)
            {
                // The role picks the cost field that matches its colour.
                BTButton costField = null;
                switch (card.role)
                {
                    case CardRole.Offensive: costField = offensiveCostFieldSprite; break;
                    case CardRole.Push: costField = pushCostFieldSprite; break;
                    case CardRole.Tactic: costField = tacticCostFieldSprite; break;
                    default: break;
                }
                costField.gameObject.SetActive(true);
                // Tactic cost fields are 1 wider than the others. For a width of 80 that gives 41
                // against 40, the same offsets the portrait uses below.
                costField.width = (card.role == CardRole.Tactic) ? width - 39f : width - 40f;
                // The height is 41 on normal cards. On height-squished cards it drops to 36 for
                // tactics and 37 for the others.
                costField.height = (isHeightSquished == true) ? (card.role == CardRole.Tactic) ? 36f : 37f : 41f;
                costField.UpdateCamera();
                string costString = card.cost.ToString();
                float costWidth = 0f;
                // Instantiates one prefab per character of the cost, from the Red, Green or Purple
                // folder for the role, and lays them out left to right with a 1-unit gap. For a
                // cost of -3, the "neg" prefab goes at x 0 and y -8, and "3" goes at x 1 plus the
                // width of the "neg" sprite.
                while (costString.Length > 0)
                {
                    string costResourcePath = "Prefabs/Fonts/Numbers/";
                    switch (card.role)
                    {
                        case CardRole.Offensive: costResourcePath += "Red/"; break;
                        case CardRole.Push: costResourcePath += "Green/"; break;
                        case CardRole.Tactic: costResourcePath += "Purple/"; break;
                        default: break;
                    }
                    string num = costString.Substring(0, 1);
                    if (num == "-")
                    {
                        num = "neg";
                    }
                    GameObject numGO = (GameObject)Instantiate(Resources.Load(costResourcePath + num));
                    numGO.transform.parent = costAnchorGO.transform;
                    float yOffset = (num == "neg") ? -8f : 0f;
                    numGO.transform.localPosition = new Vector3(costWidth, yOffset, 0f);
                    costWidth += 1 + numGO.GetComponent<PackedSprite>().width;
                    if (costString.Length > 1)
                    {
                        costString = costString.Substring(1);
                    }
                    else
                    {
                        costString = string.Empty;
                    }
                }
                // Removes the trailing 1-unit gap. With a 40-wide field and digits 12 wide,
                // prefWidth is 34 and the anchor x is Round(20 - 6) = 14, which centres the
                // digits. If the digits are wider than prefWidth, the anchor is pinned at x 4
                // instead.
                float actualWidth = costWidth - 1;
                float prefWidth = costField.width - 6;
                if (prefWidth - actualWidth < 0)
                {
                    costAnchorGO.transform.localPosition = new Vector3(4, -10f, -5f);
                }
                else
                {
                    costAnchorGO.transform.localPosition = new Vector3(Mathf.Round(costField.width/2f - actualWidth/2f), -10f, -5f);
                }
            }
#endregion
#region portrait            
            // The portrait is destroyed and rebuilt on every Redraw. portraitSprite is nulled
            // first, so it stays null when no prefab is found for this card, and the next Redraw
            // has none to destroy.
            GameObject portraitSpriteGO = (portraitSprite != null) ? portraitSprite.gameObject : null;
            portraitSprite = null;
            Destroy(portraitSpriteGO);
            // Tactic portraits are found under "Tactics/" with every "!" and "'" removed from the
            // name. A name "X!" loads "Prefabs/CardPortraits/Tactics/X".
            string fileName = card.cardName;
            if (card.role == CardRole.Tactic)
            {
                fileName = "Tactics/" + fileName.Replace("!", string.Empty).Replace("'", string.Empty);
            }
            Object portraitPrefab = Resources.Load("Prefabs/CardPortraits/" + fileName);
            if (portraitPrefab != null)
            {
                GameObject portraitGO = (GameObject)Instantiate(portraitPrefab);
                portraitGO.transform.parent = transform;
                // Surplus and tactic cards use an x of width - 39; offensive and push cards use
                // width - 40.
                if (isSurplus || (card.role == CardRole.Tactic))
                {
                    portraitGO.transform.localPosition = new Vector3(width - 39f, -36f, -2f);                    
                }
                else
                {
                    portraitGO.transform.localPosition = new Vector3(width - 40f, -36f, -2f);                    
                }
                portraitSprite = portraitGO.GetComponent<PackedSprite>();
            }
            else
            {
                Debug.LogWarning("portrait resource not found for " + fileName);
            }
#endregion
#region border and fields
            // Offensive and push cards get a name band and a stats band. Each border is 2 larger
            // than its field and sits 1 left and 1 up from it, so it frames the field by 1 unit on
            // every side.
            if (isSurplus == false && (card.role == CardRole.Offensive || card.role == CardRole.Push))
            {
                nameFieldSprite.gameObject.SetActive(true);
                nameFieldSprite.width = width - 2f;
                nameFieldSprite.height = (isHeightSquished == true) ? 13f : 17f;
                nameFieldSprite.UpdateCamera();
                float yOffset = (isHeightSquished == true) ? -37f : -44f;
                nameFieldSprite.transform.localPosition = new Vector3(1f, yOffset, -3f);
                nameBorderSprite.gameObject.SetActive(true);
                nameBorderSprite.width = width;
                nameBorderSprite.height = nameFieldSprite.height + 2f;
                nameBorderSprite.UpdateCamera();
                nameBorderSprite.transform.localPosition = new Vector3(0f, nameFieldSprite.transform.localPosition.y + 1f, -2f);

                statsFieldSprite.gameObject.SetActive(true);
                statsFieldSprite.width = width - 2f;
                statsFieldSprite.height = 11f;
                statsFieldSprite.UpdateCamera();
                // The stats band is anchored at the bottom of the card. A card 78 high, not
                // squished, puts it at y -63.
                float y = (isHeightSquished == true) ? -height + 14f : -height + 15f;
                statsFieldSprite.transform.localPosition = new Vector3(1f, y, -3f);
                statsBorderSprite.gameObject.SetActive(true);
                statsBorderSprite.width = width;
                statsBorderSprite.height = 13f;
                statsBorderSprite.UpdateCamera();
                statsBorderSprite.transform.localPosition = new Vector3(0f, statsFieldSprite.transform.localPosition.y + 1f, -2f);

                // HP moves closer on narrow cards, x 19 against 27.
                float hpX = (isSquished == true) ? 19f : 27f;
                hpLabelSprite.transform.localPosition = new Vector3(hpX, 0f, -1f);
                if (isSquished == true)
                {
                    apValueLabelSquished.gameObject.SetActive(true);
                    apValueLabelSquished.Text = card.attackPoints.ToString();
                    hpValueLabelSquished.gameObject.SetActive(true);
                    hpValueLabelSquished.Text = card.healthPoints.ToString();
                }
                else
                {
                    apValueLabel.gameObject.SetActive(true);
                    apValueLabel.Text = card.attackPoints.ToString();
                    hpValueLabel.gameObject.SetActive(true);
                    hpValueLabel.Text = card.healthPoints.ToString();
                }


                // The name is centred in its field, then moved down 3 or 4 for one line and 6 or 8
                // for two lines. Three or more lines get no shift. Math.Round rounds halves to
                // even, so a 78 by 17 field at (1, -44) centres at (40, -52), and one line moves
                // it to -56.
                if (isSquished == true || isHeightSquished == true)
                {
                    cardNameLabelSquished.gameObject.SetActive(true);
                    cardNameLabelSquished.SetMaxWidth(nameFieldSprite.width - 2f);
                    cardNameLabelSquished.Text = card.cardName;
                    cardNameLabelSquished.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width / 2f), nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height / 2f), -4f);
                    if (cardNameLabelSquished.GetDisplayLineCount() == 1)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -3f, 0f));
                    }
                    else if (cardNameLabelSquished.GetDisplayLineCount() == 2)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -6f, 0f));                        
                    }
                }
                else
                {
                    cardNameLabel.gameObject.SetActive(true);
                    cardNameLabel.SetMaxWidth(nameFieldSprite.width - 2f);
                    cardNameLabel.Text = card.cardName;
                    cardNameLabel.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width / 2f), nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height / 2f), -4f);
                    if (cardNameLabel.GetDisplayLineCount() == 1)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -4f, 0f));
                    }
                    else if (cardNameLabel.GetDisplayLineCount() == 2)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -8f, 0f));
                    }
                }
            }
            #endregion
#region ability icons
            // Offensive and push cards only. The icons use the first one or two abilities, and no
            // more than two are ever shown.
            if (isSurplus == false && (card.role == CardRole.Offensive || card.role == CardRole.Push))
            {
                if (card.abilityValues.Count >= 1)
                {
                    abilityIconSprite1.gameObject.SetActive(true);
                    string abilityString = card.GetAbilityNameAtIndex(0);
                    // These three abilities have one animation per value, so the value is added to
                    // the name, for example "ARMOR 2". If the animation is missing, a warning is
                    // logged and the icon stays shown without playing it.
                    if (abilityString == "ARMOR" || abilityString == "SQUAD" || abilityString == "TACTICIAN")
                    {
                        abilityString = abilityString + " " + card.abilityValues[abilityString];
                    }
                    if (abilityIconSprite1.GetAnim(abilityString) != null)
                    {
                        abilityIconSprite1.PlayAnim(abilityString);
                    }
                    else
                    {
                        Debug.LogWarning("missing animation for " + abilityString);
                    }
                }
                if (card.abilityValues.Count >= 2)
                {
                    abilityIconSprite2.gameObject.SetActive(true);
                    string abilityString = card.GetAbilityNameAtIndex(1);
                    if (abilityString == "ARMOR" || abilityString == "SQUAD" || abilityString == "TACTICIAN")
                    {
                        abilityString = abilityString + " " + card.abilityValues[abilityString];
                    }
                    if (abilityIconSprite2.GetAnim(abilityString) != null)
                    {
                        abilityIconSprite2.PlayAnim(abilityString);
                    }
                    else
                    {
                        Debug.LogWarning("missing animation for " + abilityString);
                    }
                }
                // Two icons sit 20 and 10 in from the right edge of the stats field. A single icon
                // takes the outer spot at 10. With more than two abilities, neither branch runs
                // and the icons keep their earlier positions.
                if (card.abilityValues.Count == 2)
                {
                    abilityIconSprite1.transform.localPosition = new Vector3(statsFieldSprite.width - 20f, -1f, -1f);
                    abilityIconSprite2.transform.localPosition = new Vector3(statsFieldSprite.width - 10f, -1f, -1f);
                }
                else if (card.abilityValues.Count == 1)
                {
                    abilityIconSprite1.transform.localPosition = new Vector3(statsFieldSprite.width - 10f, -1f, -1f);
                }
            }
#endregion
#region border backgrounds and variable fields
            // Offensive and push backgrounds are width - 3 wide; tactic and surplus backgrounds
            // are width - 2. All are height - 1 high.
            if (isSurplus == false && card.role == CardRole.Offensive)
            {
                offensiveBackgroundSprite.gameObject.SetActive(true);
                offensiveBackgroundSprite.width = width - 3f;
                offensiveBackgroundSprite.height = height - 1f;
            }
            if (isSurplus == false && card.role == CardRole.Push)
            {
                pushBackgroundSprite.gameObject.SetActive(true);
                pushBackgroundSprite.width = width - 3f;
                pushBackgroundSprite.height = height - 1f;
            }
            if (isSurplus == false && card.role == CardRole.Tactic)
            {
                tacticBackgroundSprite.gameObject.SetActive(true);
                tacticBackgroundSprite.width = width - 2f;
                tacticBackgroundSprite.height = height - 1f;

                nameFieldSprite.gameObject.SetActive(true);
                // The name field goes right under the tactic cost field, using the height that the
                // cost section set earlier in this same Redraw. That gives y -36 when
                // height-squished and -42 otherwise, so the cost section has to run first.
                float yOffset = (isHeightSquished == true) ? -tacticCostFieldSprite.height : -tacticCostFieldSprite.height - 1;
                nameFieldSprite.transform.localPosition = new Vector3(4f, yOffset, -2f);
                nameFieldSprite.width = width - 6f;
                nameFieldSprite.height = (isHeightSquished == true) ? 13f : 17f;
                nameFieldSprite.UpdateCamera();
                tacticDescriptionFieldSprite.gameObject.SetActive(true);
                // The description field starts 1 below the name field. With a 17-high name field
                // at -42, it lands at -60.
                tacticDescriptionFieldSprite.transform.localPosition = new Vector3(4f, nameFieldSprite.transform.localPosition.y - nameFieldSprite.height - 1f, -2f);
                tacticDescriptionFieldSprite.width = width - 6f;
                tacticDescriptionFieldSprite.height = (isHeightSquished == true) ? 13f : 17f;
                if (isSquished == true || isHeightSquished == true)
                {
                    // On compact tactic cards, two strips are placed at the top-left of the name
                    // field, on different z values: a black one 2 wide and a purple one width - 4
                    // wide.
                    tacticCostPixelBlack.gameObject.SetActive(true);
                    tacticCostPixelPurple.gameObject.SetActive(true);
                    tacticCostPixelBlack.width = 2f;
                    tacticCostPixelBlack.UpdateCamera();
                    tacticCostPixelPurple.width = width - 4f;
                    tacticCostPixelPurple.UpdateCamera();
                    tacticCostPixelBlack.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x - 2f, nameFieldSprite.transform.localPosition.y + 1f, 0.6f);
                    tacticCostPixelPurple.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x - 1f, nameFieldSprite.transform.localPosition.y, 0.4f);
                    cardNameLabelSquished.gameObject.SetActive(true);
                    cardNameLabelSquished.SetMaxWidth(nameFieldSprite.width - 2f);
                    cardNameLabelSquished.Text = card.cardName;
                    cardNameLabelSquished.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width / 2f), nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height / 2f), -4f);
                    if (cardNameLabelSquished.GetDisplayLineCount() == 1)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -3f, 0f));
                    }
                    else if (cardNameLabelSquished.GetDisplayLineCount() == 2)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -6f, 0f));
                    }
                    tacticDescriptionLabelSquished.gameObject.SetActive(true);
                    tacticDescriptionLabelSquished.SetMaxWidth(tacticDescriptionFieldSprite.width - 2f);
                    // The description is the "small_card" entry of the tactic's row in
                    // csvMgr.tacticDict, found by card name. This card's name must be present
                    // there.
                    tacticDescriptionLabelSquished.Text = The.One.csvMgr.tacticDict[card.cardName]["small_card"];
                    // Centred from the field's own size, rounded down with Mathf.Floor, and not
                    // offset by the field's position as the name label is.
                    tacticDescriptionLabelSquished.transform.localPosition = new Vector3(Mathf.Floor(tacticDescriptionFieldSprite.width / 2f), -Mathf.Floor(tacticDescriptionFieldSprite.height / 2f), -4f);
                    if (tacticDescriptionLabelSquished.GetDisplayLineCount() == 1)
                    {
                        tacticDescriptionLabelSquished.transform.Translate(new Vector3(0f, -3f, 0f));
                    }
                    else if (tacticDescriptionLabelSquished.GetDisplayLineCount() == 2)
                    {
                        tacticDescriptionLabelSquished.transform.Translate(new Vector3(0f, -6f, 0f));
                    }
                }
                else
                {
                    // Same centring and line-count shift as the offensive and push name label,
                    // with 4 per line in the normal size.
                    cardNameLabel.gameObject.SetActive(true);
                    cardNameLabel.SetMaxWidth(nameFieldSprite.width - 2f);  
                    cardNameLabel.Text = card.cardName;
                    cardNameLabel.transform.localPosition = new Vector3(nameFieldSprite.transform.localPosition.x + (float)System.Math.Round(nameFieldSprite.width / 2f), nameFieldSprite.transform.localPosition.y - (float)System.Math.Round(nameFieldSprite.height / 2f), -4f);
                    if (cardNameLabel.GetDisplayLineCount() == 1)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -4f, 0f));
                    }
                    else if (cardNameLabel.GetDisplayLineCount() == 2)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -8f, 0f));
                    }
                    tacticDescriptionLabel.gameObject.SetActive(true);
                    tacticDescriptionLabel.SetMaxWidth(tacticDescriptionFieldSprite.width - 2f);
                    tacticDescriptionLabel.Text = The.One.csvMgr.tacticDict[card.cardName]["small_card"];
                    tacticDescriptionLabel.transform.localPosition = new Vector3(Mathf.Floor(tacticDescriptionFieldSprite.width / 2f), -Mathf.Floor(tacticDescriptionFieldSprite.height / 2f), -4f);
                    if (tacticDescriptionLabel.GetDisplayLineCount() == 1)
                    {
                        tacticDescriptionLabel.transform.Translate(new Vector3(0f, -4f, 0f));
                    }
                    else if (tacticDescriptionLabel.GetDisplayLineCount() == 2)
                    {
                        tacticDescriptionLabel.transform.Translate(new Vector3(0f, -8f, 0f));
                    }
                }
            }
            // Surplus layout. The name field fills the height left under the XP field: height -
            // xpHeight - 6, placed at y -xpHeight - 2. Its border again frames it by 1 unit.
            if (isSurplus == true)
            {
                surplusXpFieldSprite.gameObject.SetActive(true);
                surplusXpFieldSprite.width = width - 39f;
                surplusXpFieldSprite.UpdateCamera();
                surplusBackgroundSprite.gameObject.SetActive(true);
                surplusBackgroundSprite.width = width - 2f;
                surplusBackgroundSprite.height = height - 1f;

                surplusNameFieldSprite.gameObject.SetActive(true);
                surplusNameFieldSprite.width = width - 10f;
                surplusNameFieldSprite.height = height - surplusXpFieldSprite.height - 6f;
                surplusNameFieldSprite.UpdateCamera();
                surplusNameFieldSprite.transform.localPosition = new Vector3(5f, -surplusXpFieldSprite.height - 2f, -3f);
                nameBorderSprite.gameObject.SetActive(true);
                nameBorderSprite.width = surplusNameFieldSprite.width + 2f;
                nameBorderSprite.height = surplusNameFieldSprite.height + 2f;
                nameBorderSprite.UpdateCamera();
                nameBorderSprite.transform.localPosition = new Vector3(4f, surplusNameFieldSprite.transform.localPosition.y + 1f, -2f);

                if (isSquished == true || isHeightSquished == true)
                {
                    surplusXpLabelSquished.gameObject.SetActive(true);
                    // The text holds a line break, so it normally shows as two lines. Two lines
                    // move down 5 when squished and 8 otherwise.
                    surplusXpLabelSquished.Text = surplusValue.ToString() + "\nXP";
                    surplusXpLabelSquished.transform.localPosition = new Vector3(Mathf.Round(surplusXpFieldSprite.width / 2f), -Mathf.Round(surplusXpFieldSprite.height / 2f), -2f);
                    if (surplusXpLabelSquished.GetDisplayLineCount() == 1)
                    {
                        surplusXpLabelSquished.transform.Translate(new Vector3(0f, -3f, 0f));
                    }
                    else if (surplusXpLabelSquished.GetDisplayLineCount() == 2)
                    {
                        surplusXpLabelSquished.transform.Translate(new Vector3(0f, -5f, 0f));
                    }
                    cardNameLabelSquished.gameObject.SetActive(true);
                    // Every surplus card shows this fixed two-line title in place of the card
                    // name. Squished surplus shifts are 3 and 5, where tactic shifts are 3 and 6.
                    cardNameLabelSquished.Text = "MILITARY\nSURPLUS!";
                    cardNameLabelSquished.transform.localPosition = new Vector3(surplusNameFieldSprite.transform.localPosition.x + Mathf.Floor(surplusNameFieldSprite.width / 2f), surplusNameFieldSprite.transform.localPosition.y - Mathf.Floor(surplusNameFieldSprite.height / 2f), -4f);
                    if (cardNameLabelSquished.GetDisplayLineCount() == 1)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -3f, 0f));
                    }
                    else if (cardNameLabelSquished.GetDisplayLineCount() == 2)
                    {
                        cardNameLabelSquished.transform.Translate(new Vector3(0f, -5f, 0f));
                    }
                }
                else
                {
                    surplusXpLabel.gameObject.SetActive(true);
                    surplusXpLabel.Text = surplusValue.ToString() + "\nXP";
                    surplusXpLabel.transform.localPosition = new Vector3(Mathf.Round(surplusXpFieldSprite.width / 2f), -Mathf.Round(surplusXpFieldSprite.height / 2f), -2f);
                    if (surplusXpLabel.GetDisplayLineCount() == 1)
                    {
                        surplusXpLabel.transform.Translate(new Vector3(0f, -4f, 0f));
                    }
                    else if (surplusXpLabel.GetDisplayLineCount() == 2)
                    {
                        surplusXpLabel.transform.Translate(new Vector3(0f, -8f, 0f));
                    }
                    cardNameLabel.gameObject.SetActive(true);
                    cardNameLabel.Text = "MILITARY\nSURPLUS!";
                    cardNameLabel.transform.localPosition = new Vector3(surplusNameFieldSprite.transform.localPosition.x + Mathf.Floor(surplusNameFieldSprite.width / 2f), surplusNameFieldSprite.transform.localPosition.y - Mathf.Floor(surplusNameFieldSprite.height / 2f), -4f);
                    if (cardNameLabel.GetDisplayLineCount() == 1)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -4f, 0f));
                    }
                    else if (cardNameLabel.GetDisplayLineCount() == 2)
                    {
                        cardNameLabel.transform.Translate(new Vector3(0f, -8f, 0f));
                    }
                }
            }
#endregion
        }
        // Runs even when card is null. It calls UpdateZ on every component of this object and its
        // children, including the freshly instantiated digits and portrait. With
        // DontRequireReceiver, objects without UpdateZ are skipped without an error.
        gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Deck-editor mode tells a short tap from a long hold. Battle mode reacts only to PRESS
    /// events, handling double taps and single-tap plays. Example in the editor: a press at 10.0
    /// followed by a TAP at 10.4 edits the deck, while holding until 10.8 opens the expanded card.
    /// </summary>
    public void InputDelegate(ref POINTER_INFO ptr)
    {
        if (tapEnabled == true)
        {
            if (deckEditor == true)
            {
                // Any PRESS, and any event that has moved more than 5 horizontally from its start,
                // restarts the long-tap timer. Dragging therefore never counts as a long hold.
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS || Mathf.Abs(ptr.devicePos.x - ptr.origPos.x) > 5f)
                {
                    _mouseDownTime = Time.time;
                }
                else if (The.One.hasDeckEditor && ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && Time.time - _mouseDownTime < LONG_TAP_THRESHOLD) //Deckedit
                {
                    The.One.deckEditor.CombatCardDeckEditorTapEventHandler(this);
                }
                else if (The.One.expandedCard.isVisible == false && ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE && Time.time - _mouseDownTime >= LONG_TAP_THRESHOLD)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
                    The.One.expandedCard.Show(card, true, false);
                }
            }
            else
            {
                if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
                {
                    // The first press of a double tap is handled as a single tap, so with a
                    // matching numeral selected it already starts playing the card. Presses at
                    // 3.0, 3.4 and 3.8 open the expanded card on both the second and the third
                    // press.
                    if (ptr.activeTime - _lastClickTime <= DOUBLE_TAP_THRESHOLD && doubleTapEnabled == true)
                    {
                        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
                        The.One.expandedCard.Show(card, true, false);
                    }
                    else if (The.One.battleMgrExists && The.One.battleMgr.calcLogic.selectedNumeral != null) //Battle
                    {
                        // The card can be played only when the selected numeral equals its cost,
                        // or when payAnyNumeral is set.
                        if (The.One.battleMgr.calcLogic.selectedNumeral.numeral == card.cost || The.One.persistenceMgr.payAnyNumeral == true)
                        {
                            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);
                            if (The.One.gameMgr.isTutorial == true)
                            {
                                The.One.battleMgr.tutorialMgr.CombatCardSingleTapEventHandler(this);
                            }
                            // Stores this card as the selected card. Unless in the on-rails
                            // tutorial, it then locks the dashboard (the option button excepted),
                            // every numeral and every card in hand while the play goes on.
                            The.One.battleMgr.cardPileMgr.selectedCardGO = gameObject;
                            if (The.One.gameMgr.isOnRailsTutorial == false)
                            {
                                The.One.battleMgr.dashboard.DisableAll();
                                The.One.battleMgr.dashboard.optionButton.controlIsEnabled = true;
                                The.One.battleMgr.calcLogic.DisableAllNumerals();
                                The.One.battleMgr.cardHand.DisableAllCards();
                            }
                            if (card.role == CardRole.Tactic)
                            {
                                // Instant and AllLanes tactics skip lane choice: the card is
                                // discarded and executed right away, with LaneID.LENGTH passed as
                                // the lane. Random.Range(0, 100) gives 0 to 99, so speech starts
                                // on 30 of 100 plays when turbo mode is off.
                                if (card.troopType == Troop.Type.Instant || card.troopType == Troop.Type.AllLanes)
                                {
                                    The.One.battleMgr.cardPileMgr.DiscardSelectedCard();
                                    The.One.battleMgr.tactics.StartCoroutine(The.One.battleMgr.tactics.Execute(card, LaneID.LENGTH));
                                    if (!The.One.persistenceMgr.isTurboMode && UnityEngine.Random.Range(0, 100) < 30)
                                    {
                                        The.One.speechMgr.StartCoroutine(The.One.speechMgr.SpeakLoop(card.cardName));
                                    }
                                }
                                else
                                {
                                    // Other tactics, like ordinary troops below, wait for a lane:
                                    // the card is stored for deployment, the lane buttons are
                                    // shown and the expanded card opens.
                                    The.One.battleMgr.deploymentMgr.nextCardToDeploy = card;
                                    The.One.battleMgr.deploymentMgr.ShowLaneButtons();
                                    The.One.expandedCard.Show(card, false, true);
                                }
                            }
                            else if (card.HasAbility("PHALANX"))
                            {                
                                The.One.battleMgr.cardPileMgr.DiscardSelectedCard();
                                if (!The.One.persistenceMgr.isTurboMode && UnityEngine.Random.Range(0, 100) < 30)
                                {
                                    // Unlike the tactic branch, this speech coroutine runs on this
                                    // card. In Unity it stops if this card's object is deactivated
                                    // or destroyed.
                                    StartCoroutine(The.One.speechMgr.SpeakLoop(card.cardName));
                                }
                                StartCoroutine(DeployPhalanxLoop());
                            }
                            else
                            {
                                The.One.battleMgr.deploymentMgr.nextCardToDeploy = card;
                                The.One.battleMgr.deploymentMgr.ShowLaneButtons();
                                The.One.expandedCard.Show(card, false, true);
                            }
                        }
                    }
                    _lastClickTime = ptr.activeTime;
                }
            }
        }
    }

    /// <summary>
    /// Waits for the phalanx deployment to finish before giving the blue team its controls back,
    /// and not at all in the on-rails tutorial. The dashboard and numerals return only during the
    /// Deployment phase; the card hand returns in any phase.
    /// </summary>
    public IEnumerator DeployPhalanxLoop()
    {
        yield return StartCoroutine(The.One.battleMgr.battlefield.DeployPhalanx(card));
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && The.One.gameMgr.isOnRailsTutorial == false)
        {
            if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
            {
                The.One.battleMgr.dashboard.EnableAll();
                The.One.battleMgr.calcLogic.EnableAllNumerals();
            }
            The.One.battleMgr.cardHand.EnableAllCards();
        }
    }

    /// <summary>
    /// Removes the card from gameMgr.allCombatCards and gives its GameObject back to
    /// combatCardPool.
    /// </summary>
    public void Recycle()
    {
        The.One.gameMgr.allCombatCards.Remove(this);
        The.One.combatCardPool.Add(gameObject);
    }

    public void SkullStartBlinking()
    {
        // Started by name, because StopCoroutine(string) in SkullStopBlinking can stop only a
        // coroutine started that way.
        StartCoroutine("SkullBlinking");
    }

    /// <summary>
    /// Takes a skull from the pool, parents it at (40, -40) and fixes its z. It then blinks it 100
    /// times, 0.25 s on and 0.083 s off, for about 33 seconds. It ends with the skull hidden, and
    /// the skull stays attached until SkullStopBlinking.
    /// </summary>
    private IEnumerator SkullBlinking()
    {
        skullGO = The.One.cardSkullPool.Pop();
        skullGO.transform.parent = transform;
        skullGO.transform.localPosition = new Vector3(40f, -40f, 0);
        skullGO.GetComponent<FixedSpriteLayer>().UpdateZ();
        for (int i = 0; i < 100; i++)
        {
            // These null checks cover skullGO being cleared while the coroutine is waiting.
            if (skullGO != null)
            {
                skullGO.renderer.enabled  = true;
            }
            yield return new WaitForSeconds(0.25f);
            if (skullGO != null)
            {
                skullGO.renderer.enabled = false;
            }
            yield return new WaitForSeconds(0.083f);
        }
    }

    /// <summary>
    /// The skull is made visible again before it goes back to the pool, so the next user gets it
    /// visible. Nulling skullGO afterwards means a second call does nothing to the pool.
    /// </summary>
    public void SkullStopBlinking()
    {
        StopCoroutine("SkullBlinking");
        if (skullGO != null)
        {
            skullGO.renderer.enabled = true;
            The.One.cardSkullPool.Add(skullGO);
        }
        skullGO = null;
    }
}
