/*
 * Manages one team's hand of up to six combat cards. Each card sits as the child of one of six
 * slot objects built in Awake, and every query reads the hand from those children rather than from
 * a separate list. Cards come in by drawing from the team's card pile, popping from the combat
 * card pool (restores and trap cards), or being dealt in bulk by the Deal, ReDraw and ReconAdvance
 * coroutines. Cards leave through Discard, which either recycles trap cards or sends a card to the
 * team's discard pile. Several coroutines yield until cardHolograms is empty before finishing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardHand : MonoBehaviour
{
    public Team team;

    /// <summary>
    /// Cards played this turn by this hand. Deal sets it to 0, and SaveState and RestoreState
    /// persist it. The card-removal effects below increment medalMgr's counter, not this one.
    /// </summary>
    public int cardsUsedThisTurn
    {
        get { return _cardsUsedThisTurn; }
        set { _cardsUsedThisTurn = value; }
    }
    private int _cardsUsedThisTurn;


    /// <summary>
    /// Awake creates the list empty. The coroutines below wait, one frame at a time, while it holds
    /// any entries.
    /// </summary>
    public List<PackedSprite> cardHolograms { get; set; }

    /// <summary>
    /// Maps each slot to its holder object. A slot counts as occupied exactly when its holder has a
    /// child.
    /// </summary>
    private Dictionary<CardSlot, GameObject> _cardSlotGOs = new Dictionary<CardSlot, GameObject>();


    /// <summary>
    /// Values 0 to 2 are the top row and 3 to 5 the bottom row, in column order. Length is a count
    /// sentinel and is also used as a "no slot found" marker in InsertTrapCard.
    /// </summary>
    public enum CardSlot
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Length
    }


    public void Awake()
    {
        // Builds holders for the six real slots only and stops before Length, so the dictionary
        // never has a Length key.
        for (int csi = 0; csi <= (int)CardSlot.BottomRight; csi++)
        {
            CardSlot slot = (CardSlot)csi;

            _cardSlotGOs.Add(slot, new GameObject("Card Slot " + slot.ToString()));
            _cardSlotGOs[slot].transform.parent = transform;

            // Top-row slots are placed at height 2 × cardHeight. Bottom-row slots use csi − 3 for
            // the column and sit at height cardHeight. For example, BottomCenter (4) lands at x =
            // cardWidth + 1 and y = cardHeight, directly below TopCenter.
            if (csi <= (int)CardSlot.TopRight)
            {
                _cardSlotGOs[slot].transform.localPosition = new Vector3(csi * (The.One.mainCamera.cardWidth + 1),
                                                                         The.One.mainCamera.cardHeight * 2,
                                                                         0);
            }
            else
            {
                _cardSlotGOs[slot].transform.localPosition = new Vector3((csi - 3) * (The.One.mainCamera.cardWidth + 1),
                                                                         The.One.mainCamera.cardHeight,
                                                                         0);
            }
        }

        cardHolograms = new List<PackedSprite>();
    }


    /// <summary>
    /// Recycles the first CombatCard found under each occupied slot.
    /// </summary>
    public void Reset()
    {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    combatCard.Recycle();
                }
            }
        }
    }


    /// <summary>
    /// Writes the turn counter, then a map from each slot index 0–5 to the card's code, with
    /// string.Empty for an empty slot. RestoreState reads both back under the same keys.
    /// </summary>
    public void SaveState(ES2Writer writer)
    {
        writer.Write(_cardsUsedThisTurn, "ch-cutt");

        Dictionary<int, string> cardNameMap = new Dictionary<int, string>();
        for (int i = 0; i < (int)CardSlot.Length; i++)
        {
            if (_cardSlotGOs[(CardSlot)i].transform.childCount > 0)
            {
                // Assumes an occupied slot's child has a CombatCard.
                cardNameMap[i] = _cardSlotGOs[(CardSlot)i].GetComponentInChildren<CombatCard>().card.code;
            }
            else
            {
                cardNameMap[i] = string.Empty;
            }
        }
        writer.Write(cardNameMap, "ch-cnms");
    }

    /// <summary>
    /// Rebuilds the hand from SaveState's data. A missing slot key only logs a warning, and a null
    /// or empty name leaves that slot empty. Cards are dealt without animation, with taps disabled,
    /// and then all are enabled together at the end.
    /// </summary>
    public void RestoreState(ES2Reader reader)
    {
        _cardsUsedThisTurn = reader.Read<int>("ch-cutt");

        Dictionary<int, string> cardNameMap = reader.ReadDictionary<int, string>("ch-cnms");
        for (int i = 0; i < (int)CardSlot.Length; i++)
        {
            if (cardNameMap.ContainsKey(i))
            {
                if (cardNameMap[i] != null && cardNameMap[i].Equals(string.Empty) == false)
                {
                    // Restored cards come from the combat card pool, not the draw pile, so the
                    // pile is not consumed.
                    GameObject cardGO = The.One.combatCardPool.Pop();
                    CombatCard combatCard = cardGO.GetComponent<CombatCard>();
                    combatCard.Configure(cardNameMap[i],
                                         false);
                    combatCard.tapEnabled = false;
                    combatCard.doubleTapEnabled = false;

                    DealCard(cardGO, (CardSlot)i, false);
                }
            }
            else
            {
                Debug.LogWarning("invalid ch state: missing key: " + i);
            }
        }

        EnableAllCards();
    }


    /// <summary>
    /// Fills every empty slot with index below the level's maxCardsInHand by drawing from the pile.
    /// Outside turbo mode it waits 0.1 s before each deal except slot 0. Slot 1 still waits even if
    /// slot 0 was already full.
    /// </summary>
    public IEnumerator DealNextCard()
    {
        for (int i = 0; i < The.One.xpMgr.levelInfo.maxCardsInHand; i++)
        {
            if (_cardSlotGOs[(CardHand.CardSlot)i].transform.childCount == 0)
            {
                if (The.One.persistenceMgr.isTurboMode == false &&
                    i > 0)
                {
                    yield return new WaitForSeconds(0.10f);
                }

                DealCard((CardHand.CardSlot)i);
            }
        }
    }

    /// <summary>
    /// Deals the named card into the first empty slot met while iterating. If the hand is full, it
    /// first discards a random card that is not "MUTATE INTRUDER!" or "SPACE GARBAGE". The
    /// discardables list is only complete when the loop ran through every slot, which is the only
    /// case where it is used.
    /// </summary>
    public IEnumerator InsertTrapCard(string cardName)
    {
        CardSlot emptyCardSlot = CardSlot.Length;
        List<CardSlot> discardables = new List<CardSlot>();

        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount == 0)
            {
                emptyCardSlot = kvp.Key;
                break;
            }

            CombatCard childCard = cardSlotGO.GetComponentInChildren<CombatCard>();
            if (childCard.card.cardName != "MUTATE INTRUDER!" &&
                childCard.card.cardName != "SPACE GARBAGE")
            {
                discardables.Add(kvp.Key);
            }
        }

        if (emptyCardSlot == CardSlot.Length)
        {
            if (discardables.Count > 0)
            {
                emptyCardSlot = discardables[Random.Range(0, discardables.Count)];
            }
            else
            {
                // With every slot holding a trap card, picks from slots 0–4. Unity's integer
                // Random.Range excludes its upper bound, so BottomRight is never chosen here.
                emptyCardSlot = (CardSlot)Random.Range(0, 5);
            }

            GameObject discardGO = _cardSlotGOs[emptyCardSlot].GetComponentInChildren<CombatCard>().gameObject;
            Discard(discardGO);
        }

        GameObject cardGO = The.One.combatCardPool.Pop();
        CombatCard combatCard = cardGO.GetComponent<CombatCard>();
        combatCard.Configure(cardName, false);
        combatCard.tapEnabled = false;
        combatCard.doubleTapEnabled = false;

        DealCard(cardGO, emptyCardSlot);

        // Waits while cardHolograms has entries.
        while (cardHolograms.Count > 0)
        {
            yield return null;
        }
    }


    /// <summary>
    /// Draws the next card for this team from the card pile manager and places it in the slot. If
    /// the draw returns null, the overload below logs a warning and the slot stays empty.
    /// </summary>
    public void DealCard(CardSlot cardSlot)
    {
        GameObject cardGO = The.One.battleMgr.cardPileMgr.Draw(team);
        DealCard(cardGO, cardSlot);
    }
    /// <summary>
    /// Reparents the card to the slot and centres it on x and y, keeping its z for layering. Taps
    /// are always disabled here, so callers must enable cards afterwards (RestoreState and ReDraw
    /// call EnableAllCards).
    /// </summary>
    public void DealCard(GameObject cardGO, CardSlot cardSlot, bool animate = true)
    {
        if(cardGO != null)
        {
            cardGO.transform.parent = _cardSlotGOs[cardSlot].transform;
            cardGO.transform.localPosition = new Vector3(0,
                                                         0,
                                                         cardGO.transform.localPosition.z);
            cardGO.GetComponent<CombatCard>().tapEnabled = false;
            cardGO.GetComponent<CombatCard>().doubleTapEnabled = false;


            if (animate == true && The.One.persistenceMgr.isTurboMode == false)
            {
            }

        }
        else
        {
            Debug.LogWarning("DealCard Error: Tried to deal a null card to card slot " + cardSlot);
        }
    }

    /// <summary>
    /// Start-of-turn deal. Outside the on-rails tutorial, it first resets each held card's cost to
    /// the value from csvMgr and redraws it, which undoes cost changes such as PsychicAssault's. It
    /// then fills empty slots and waits for the holograms. Only after that does it zero the turn's
    /// card counter.
    /// </summary>
    public IEnumerator Deal()
    {
        if(The.One.gameMgr.isOnRailsTutorial == false)
        {
            foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
            {
                GameObject cardSlotGO = kvp.Value;
                if (cardSlotGO.transform.childCount > 0)
                {
                    CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                    if (combatCard != null)
                    {
                        Card originalCard = The.One.csvMgr.GetCard(combatCard.card.cardName);
                        combatCard.card.cost = originalCard.cost;
                        combatCard.Redraw();
                    }
                }
            }
        }

        yield return StartCoroutine(DealNextCard());


        while (cardHolograms.Count > 0)
        {
            yield return null;
        }

        _cardsUsedThisTurn = 0;
    }


    /// <summary>
    /// Trap cards ("MUTATE INTRUDER!", "SPACE GARBAGE") go back to the pool instead of a discard
    /// pile. Other cards get their table cost back before being added to the team's discard list.
    /// </summary>
    public void Discard(GameObject cardGO)
    {
        CombatCard combatCard = cardGO.GetComponent<CombatCard>();

        string cardName = combatCard.card.cardName;

        if (cardName == "MUTATE INTRUDER!" ||
            cardName == "SPACE GARBAGE")
        {
            // Recycle these back to the pool
            combatCard.Recycle();
        }
        else
        {
            Card oCard = The.One.csvMgr.GetCard(cardName);
            combatCard.card.cost = oCard.cost;
            combatCard.Redraw();

            The.One.battleMgr.cardPileMgr.discardPiles[team].Add(cardGO);
            // Any team other than BlueTeam is parented under the yellow discard pile object. The
            // card is then centred there, keeping its z.
            if (team == Team.BlueTeam)
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileBlueGO.transform;
            }
            else
            {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
            }
            cardGO.transform.localPosition = new Vector3(0,
                                                            0,
                                                            cardGO.transform.localPosition.z);
        }
    }
    /// <summary>
    /// Discards the first child of each occupied slot. ReDraw and ReconAdvance wait a frame after
    /// this before dealing again.
    /// </summary>
    public void DiscardAll()
    {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                Discard(cardSlotGO.transform.GetChild(0).gameObject);


            }
        }
    }

    /// <summary>
    /// Discards the whole hand, deals a fresh one through Deal (which also resets the turn
    /// counter), waits for holograms, then enables taps on every card.
    /// </summary>
    public IEnumerator ReDraw()
    {
        DiscardAll();
        yield return null;   // Need to wait a frame for all discarded cards to get parented to the DiscardPileGO.

        yield return StartCoroutine(Deal());

        while (cardHolograms.Count > 0)
        {
            yield return null;
        }

        EnableAllCards();
    }


    /// <summary>
    /// Returns true only when no slot holder has any child. It checks every slot without stopping
    /// early.
    /// </summary>
    public bool IsEmpty()
    {
        bool isEmpty = true;

        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                isEmpty = false;
            }
        }

        return isEmpty;
    }

    /// <summary>
    /// Returns the cards whose cardName matches. It examines only the first CombatCard under each
    /// slot, so it finds at most one per slot.
    /// </summary>
    public List<CombatCard> InstancesOfCard(string cardName)
    {
        List<CombatCard> combatCards = new List<CombatCard>();

        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard cCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (cCard != null &&
                    cCard.card.cardName == cardName)
                {
                    combatCards.Add(cCard);
                }
            }
        }

        return combatCards;
    }
    /// <summary>
    /// Counts cards whose cardName matches, at most one per slot, using the same checks as
    /// InstancesOfCard.
    /// </summary>
    public int HowManyOfThisCardInHand(string cardName)
    {
        int quantity = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard cCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (cCard != null)
                {
                    if (cCard.card.cardName == cardName)
                    {
                        quantity++;
                    }
                }
            }
        }

        return quantity;
    }

    /// <summary>
    /// Turns off both tap and double-tap on every held card. Empty slots are skipped.
    /// </summary>
    public void DisableAllCards()
    {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard cCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (cCard != null)
                {
                    cCard.tapEnabled = false;
                    cCard.doubleTapEnabled = false;
                }
            }
        }
    }
    public void EnableAllCards()
    {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard cCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (cCard != null)
                {
                    cCard.tapEnabled = true;
                    cCard.doubleTapEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Deals a single card into the first empty slot within maxCardsInHand. If none is empty, it
    /// deals nothing and only waits on the holograms.
    /// </summary>
    public IEnumerator Resupply()
    {
        for (int i = 0; i < The.One.xpMgr.levelInfo.maxCardsInHand; i++)
        {
            if (_cardSlotGOs[(CardHand.CardSlot)i].transform.childCount == 0)
            {
                DealCard((CardHand.CardSlot)i);
                break;
            }
        }

        while (cardHolograms.Count > 0)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Discards up to three Push-role cards, each counted in medalMgr.cardsUsedThisTurn. It pauses
    /// 0.25 s after each removal except the third, since the loop breaks there.
    /// </summary>
    public IEnumerator AirlockMishap()
    {
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    if (combatCard.card.role == CardRole.Push)
                    {
                        Discard(combatCard.gameObject);
                        The.One.medalMgr.cardsUsedThisTurn++;

                        numCardsRemoved++;
                        if (numCardsRemoved == 3)
                        {
                            break;
                        }
                        else
                        {
                            yield return new WaitForSeconds(0.25f);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same as AirlockMishap, but it removes up to three Offensive-role cards.
    /// </summary>
    public IEnumerator BloksShout()
    {
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    if (combatCard.card.role == CardRole.Offensive)
                    {
                        Discard(combatCard.gameObject);
                        The.One.medalMgr.cardsUsedThisTurn++;

                        numCardsRemoved++;
                        if (numCardsRemoved == 3)
                        {
                            break;
                        }
                        else
                        {
                            yield return new WaitForSeconds(0.25f);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same pattern for Tactic-role cards, skipping the two trap cards so that they stay in the
    /// hand.
    /// </summary>
    public IEnumerator BrainBlast()
    {
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    if (combatCard.card.role == CardRole.Tactic &&
                        combatCard.card.cardName != "SPACE GARBAGE" &&
                        combatCard.card.cardName != "MUTATE INTRUDER!")
                    {
                        Discard(combatCard.gameObject);
                        The.One.medalMgr.cardsUsedThisTurn++;

                        numCardsRemoved++;
                        if (numCardsRemoved == 3)
                        {
                            break;
                        }
                        else
                        {
                            yield return new WaitForSeconds(0.25f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Discards the hand and refills only slots 0–3, regardless of maxCardsInHand. Slots 4 and 5
    /// stay empty. The 0.1 s pause before slots 1–3 applies even in turbo mode.
    /// </summary>
    public IEnumerator ReconAdvance()
    {
        DiscardAll();
        yield return null;   // Need to wait a frame for all discarded cards to get parented to the DiscardPileGO.

        for (int i = 0; i < 4; i++)
        {
            if (_cardSlotGOs[(CardHand.CardSlot)i].transform.childCount == 0)
            {
                if (i > 0)
                {
                    yield return new WaitForSeconds(0.10f);
                }

                DealCard((CardHand.CardSlot)i);
            }
        }

        while (cardHolograms.Count > 0)
        {
            yield return null;
        }
    }


    /// <summary>
    /// Raises the cost of every held card by 13. Deal and Discard restore the table cost, so the
    /// increase lasts until the next deal or until the card is discarded.
    /// </summary>
    public void PsychicAssault()
    {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs)
        {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0)
            {
                CombatCard combatCard = cardSlotGO.GetComponentInChildren<CombatCard>();
                if (combatCard != null)
                {
                    combatCard.card.cost += 13;
                    combatCard.Redraw();
                }
            }
        }
    }
}
