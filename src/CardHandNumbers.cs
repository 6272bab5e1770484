/*
 * Sizes and places a panel that fills the screen width left over to the right of the blue card
 * hand, minus the right dashboard and 1 unit of padding on each side. InitLayout divides the panel
 * into a 3 × 3 grid, placing a 20 × 20 projector at each cell centre and sizing the matching
 * numeral to the cell. Call it after cardHandBlueButton and dashboardRight have their final sizes.
 * Both lists need at least nine entries, indexed row by row from the top left.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHandNumbers : MonoBehaviour
{
    public BTButton borderButton;
    public DashboardRight dashboardRight;
    public BTButton cardHandBlueButton;
    public List<BTButton> projectors;
    public List<Numeral> numerals;

    public UIButton calculordBonusButton;
    public UIButton doubleCalculordBonusButton;
    

    public void InitLayout()
    {
        float sidePadding = 1;

        borderButton.width = The.One.mainCamera.screenWidthMagnified - cardHandBlueButton.width - dashboardRight.packedSprite.width - (sidePadding * 2);
        borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2;

        // Starts 1 unit to the right of the blue button's right edge.
        transform.localPosition = new Vector3(cardHandBlueButton.transform.localPosition.x + cardHandBlueButton.width + sidePadding,
                                              sidePadding,
                                              -10);


        float innerBorder = 2;
        // Each cell is a third of the border size, after removing a 2-unit inner border on each
        // side and 4 units for the two gaps between cells. For example, a height of 50 gives
        // round((50 − 4 − 4) / 3) = 14.
        float numeralHeight = Mathf.Round(((borderButton.height - (innerBorder * 2)) - 4) / 3);
        float numeralWidth = Mathf.Round(((borderButton.width - (innerBorder * 2)) - 4) / 3);


        float projectorWidth = 20;
        float projectorHeight = 20;

        float halfBorderButtonWidth = Mathf.Round(borderButton.width / 2);
        float halfBorderButtonHeight = Mathf.Round(borderButton.height / 2);

        float numeralWidthPlusGap = numeralWidth + innerBorder;
        float numeralHeightPlusGap = numeralHeight + innerBorder;

        int projectorsIndex = 0;
        for (int y = 1; y >= -1; y--)
        {
            for (int x = -1; x <= 1; x++)
            {
                BTButton thisProjector = projectors[projectorsIndex];

                thisProjector.width = projectorWidth;
                thisProjector.height = projectorHeight;
                thisProjector.UpdateCamera();

                // Cell centres sit at ±(cell size + 2) from the border's centre. Projectors are
                // not reparented here, so they keep whatever parent they already have.
                thisProjector.transform.localPosition = new Vector3(halfBorderButtonWidth + (numeralWidthPlusGap * x),
                                                                    halfBorderButtonHeight + (numeralHeightPlusGap * y),
                                                                    -10);



                Numeral thisNumeral = numerals[projectorsIndex];
                thisNumeral.width = numeralWidth;
                thisNumeral.height = numeralHeight;



                projectorsIndex++;
            }
        }


        // Both bonus buttons sit at the border's floored centre, in front of the projectors at z
        // −20.
        calculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2), Mathf.Floor(borderButton.height / 2), -20);
        doubleCalculordBonusButton.transform.localPosition = new Vector3(Mathf.Floor(borderButton.width / 2), Mathf.Floor(borderButton.height / 2), -20);
    }
}
