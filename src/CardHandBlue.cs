/*
 * Lays out a bordered panel three cards wide with six projector buttons, one over each card slot
 * position. The projectors form a top row and a bottom row of three. The panel's height comes from
 * the parent's PackedSprite minus 2. Call InitLayout after the main camera's card sizes are set,
 * with projectors holding at least six entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardHandBlue : MonoBehaviour
{
    public BTButton borderButton;
    public List<BTButton> projectors;

    public UIButton starNerdBonusButton;
    

    public void InitLayout()
    {
        // Three card widths plus two 1-unit gaps.
        borderButton.width = The.One.mainCamera.cardWidth * 3 + 2;
        borderButton.height = gameObject.transform.parent.gameObject.GetComponent<PackedSprite>().height - 2;

        float projectorWidth = 33;
        float projectorHeight = 33;

        float halfBorderButtonWidth = Mathf.Round(borderButton.width / 2);
        float halfBorderButtonHeight = Mathf.Round(borderButton.height / 2);

        float cardWidthPlusGap = The.One.mainCamera.cardWidth + 1;
        float halfCardHeight = Mathf.Round(The.One.mainCamera.cardHeight / 2);

        int projectorsIndex = 0;
        // The y loop runs 1, 0, −1 and skips 0, so projectors 0–2 fill the top row left to right
        // and 3–5 fill the bottom row.
        for (float y = 1; y >= -1; y--)
        {
            if (y != 0)
            {
                for (float x = -1; x <= 1; x++)
                {
                    BTButton thisProjector = projectors[projectorsIndex];

                    thisProjector.width = projectorWidth;
                    // Odd sizes such as 33 get a 0.5 offset so that the button lands on whole
                    // pixels when centred.
                    if (thisProjector.width % 2 != 0)
                    {
                        thisProjector.offset = new Vector2(0.5f, thisProjector.offset.y);
                    }

                    thisProjector.height = projectorHeight;
                    if (thisProjector.height % 2 != 0)
                    {
                        thisProjector.offset = new Vector2(thisProjector.offset.x, 0.5f);
                    }

                    thisProjector.UpdateCamera();

                    thisProjector.transform.parent = transform;
                    // Centred on the border. Columns are one card width plus a gap apart, and rows
                    // are placed at ±halfCardHeight from the centre.
                    thisProjector.transform.localPosition = new Vector3(halfBorderButtonWidth + (cardWidthPlusGap * x),
                                                                        halfBorderButtonHeight + (halfCardHeight * y),
                                                                        -10);

                    projectorsIndex++;
                }
            }
        }


        starNerdBonusButton.transform.localPosition = new Vector3(9, 4, -20);
    }
}
