/*
 * Manages one side's hand as a 3x3 grid of card-slot objects, each holding at most one pooled
 * CombatCardYellow as a child, plus a per-priority list of the cards held. Awake builds the slots
 * and Reset must then create the priority lists, because every deal adds to the list for the
 * card's priority. Cards enter through the DealCard overloads (drawn from the team's pile, popped
 * from the pool, or restored from a save), and leave through Discard. Discard sends the two trap
 * card names back to the pool and moves every other card under the team's discard pile object.
 * Coroutines deal openings, insert trap cards, and discard up to three cards of a given role.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CardHandYellow : MonoBehaviour {
    /// <summary>
    /// Values 0 to 8 run row by row across the grid; Awake places each slot from its index, and
    /// saves key each card by this same index.
    /// </summary>
    public enum CardSlot {
        TopLeft = 0,
        TopCenter,
        TopRight,

        MiddleLeft,
        MiddleCenter,
        MiddleRight,

        BottomLeft,
        BottomCenter,
        BottomRight,

        /// <summary>
        /// Length is always last entry in
        /// enumeration. Use this value to
        /// get size of enumeration.
        /// </summary>
        Length
    }
    
    #region Public Variables
    /// <summary>
    /// Picks which draw pile DealCard(CardSlot) draws from and which discard pile Discard fills.
    /// </summary>
    public Team team;
    /// <summary>
    /// Each HandPriority key maps to the cards currently held with that priority; Discard removes a
    /// card from the list that holds it.
    /// </summary>
    public Dictionary<AI.HandPriority, List<CombatCardYellow>> cardHandBuckets { get { return _cardHandBuckets; } set { _cardHandBuckets = value; } }
    #endregion

    /// <summary>
    /// How long in seconds to pause between cards being dealt
    /// </summary>
    float _dealSpeed = 0.1f;

    /// <summary>
    /// Keeps track of the game objects comprising card slots
    /// </summary>
    Dictionary<CardSlot, GameObject> _cardSlotGOs = new Dictionary<CardSlot, GameObject>();

    /// <summary>
    /// CombatCardsYellow that are currently in hand, sorted into priority buckets
    /// </summary>
    Dictionary<AI.HandPriority, List<CombatCardYellow>> _cardHandBuckets = new Dictionary<AI.HandPriority, List<CombatCardYellow>>();

    #region Init/Reset
    // Use this for initialization
	public void Awake () {
        // Create card slot positions
        for (int i = 0; i <= (int)CardSlot.BottomRight; i++) {
            // Builds all nine slots, 0 through BottomRight. Each row has x of 0, -14 and -28, and
            // the rows sit at y of 0, -14 and -28; for example MiddleRight (5) lands at (-28, -14,
            // 0).
            CardSlot cs = (CardSlot)i;
            _cardSlotGOs.Add(cs, new GameObject("Card Slot " + cs.ToString()));
            _cardSlotGOs[cs].transform.parent = this.transform;
            if (i < 3) {
                _cardSlotGOs[cs].transform.localPosition = new Vector3(i * -14, 0, 0);
            }
            else if (i < 6) {
                _cardSlotGOs[cs].transform.localPosition = new Vector3((i - 3) * -14, -14, 0);
            }
            else {
                _cardSlotGOs[cs].transform.localPosition = new Vector3((i - 6) * -14, -28, 0);
            }
        }
	}

    /// <summary>
    /// Recycles any card sitting in a slot, then replaces the bucket dictionary rather than
    /// clearing it, so stale references from before the reset are dropped.
    /// </summary>
    public void Reset() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow card = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (card != null) {
                    card.Recycle();
                }
            }
        }

        // Reset all priority buckets
        _cardHandBuckets = new Dictionary<AI.HandPriority,List<CombatCardYellow>>();
        // Creates one empty list for each priority below LENGTH; DealCard indexes this dictionary
        // directly, so a deal before Reset has no list to add to.
        for (int i = 0; i < (int)AI.HandPriority.LENGTH; i++) {
            _cardHandBuckets[(AI.HandPriority)i] = new List<CombatCardYellow>();
        }
    }
    #endregion

    #region Save/Resume Methods
    /// <summary>
    /// Writes one entry per slot index 0 to 8 under the key "hy-cnms": the held card's code, or an
    /// empty string for an empty slot.
    /// </summary>
    public void SaveState(ES2Writer writer) {
        // Write hand card names into save state
        Dictionary<int, string> cardNames = new Dictionary<int, string>();
        for (int i = 0; i < (int)CardSlot.Length; ++i) {
            if (_cardSlotGOs[(CardHandYellow.CardSlot)i].transform.childCount > 0) {
                cardNames[i] = _cardSlotGOs[(CardHandYellow.CardSlot)i].GetComponentInChildren<CombatCardYellow>().card.code;
            }
            else {
                cardNames[i] = string.Empty;
            }
        }
        writer.Write(cardNames, "hy-cnms");
    }

    /// <summary>
    /// Reads the map written by SaveState and deals a pooled card back into each slot that has a
    /// non-empty code. The two trap names are dealt with the skull animation, and a missing index
    /// only logs a warning.
    /// </summary>
    public void RestoreState(ES2Reader reader) {
        // Restore state
        Dictionary<int, string> cardNames = reader.ReadDictionary<int, string>("hy-cnms");
        
        // Iterate, and deal a card per card slot
        for (int i = 0; i < (int)CardHandYellow.CardSlot.Length; i++) {
            if (cardNames.ContainsKey(i)) {
                string cardToLoad = cardNames[i];
                if (cardToLoad != null && !cardToLoad.Equals(string.Empty)) {
                    GameObject newCombatCardGO = The.One.combatCardYellowPool.Pop();
                    CombatCardYellow newCombatCard = newCombatCardGO.GetComponent<CombatCardYellow>();
                    newCombatCard.Configure(cardNames[i]);
                    DealCard(newCombatCardGO, (CardHandYellow.CardSlot)i, (newCombatCard.card.cardName == "MUTATE INTRUDER!" || newCombatCard.card.cardName == "SPACE GARBAGE"));
                }
            }
            else {
                Debug.LogWarning("invalid ch state: missing key: " + i);
            }
        }
    }
    #endregion

    /// <summary>
    /// Deals a card to every free slot within the hand size
    /// </summary>
    public IEnumerator DealNextCard() {
        // Only slots below the commander's hand size are filled, in index order; a hand size above
        // 9 would look up a slot key that Awake never added.
        for (int i = 0; i < The.One.battleMgr.AI.commanderInfo.handSize; ++i) {
            if (_cardSlotGOs[(CardHandYellow.CardSlot)i].transform.childCount == 0) {
                // The pause depends on the slot index, not on how many cards were dealt: with
                // slots 0 and 3 empty, slot 0 is dealt at once, then 0.1 s passes before slot 3.
                // Turbo mode skips every pause.
                if (!The.One.persistenceMgr.isTurboMode && i > 0) {
                    yield return new WaitForSeconds(_dealSpeed);
                }

                DealCard((CardHandYellow.CardSlot)i);
            }
        }
    }

    /// <summary>
    /// Places a trap card into the hand, discarding an existing card first when no slot is empty.
    /// </summary>
    public IEnumerator InsertTrapCard(string cardName) {
        // Look to see if there is an empty spot
        CardSlot emptyCardSlot = CardSlot.Length;
        List<CardSlot> discardables = new List<CardSlot>();
        // Stops at the first empty slot found. Until then it collects occupied slots whose card is
        // not already a trap card, so those are the ones preferred for discarding.
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount == 0) {
                emptyCardSlot = kvp.Key;
                break;
            }
            else {
                CombatCardYellow childCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (childCard.card.cardName != "MUTATE INTRUDER!" && childCard.card.cardName != "SPACE GARBAGE") {
                    discardables.Add(kvp.Key);
                }
            }
        }

        // Length is still set only when every slot was full. In that case a random non-trap slot
        // is cleared, or, if all nine hold traps, any random slot.
        if (emptyCardSlot == CardSlot.Length) {
            // Discard card somewhere
            if (discardables.Count > 0) {
                // The integer Random.Range excludes its upper bound, so the index stays within 0
                // to Count-1.
                emptyCardSlot = discardables[UnityEngine.Random.Range(0, discardables.Count)];
            }
            else {
                int slotChoice = UnityEngine.Random.Range(0, (int)CardSlot.Length);
                emptyCardSlot = (CardSlot)slotChoice;
            }
            GameObject discardGO = _cardSlotGOs[emptyCardSlot].GetComponentInChildren<CombatCardYellow>().gameObject;
            Discard(discardGO);
        }

        GameObject cardGO = The.One.combatCardYellowPool.Pop();
        CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
        combatCard.Configure(cardName);
        // Dealt as trapped so the card back plays the skull animation.
        DealCard(cardGO, emptyCardSlot, true);

        yield return null;

    }

    public void DealCard(CardSlot cardSlot) {
        // Draw may return null, which the next overload logs as a warning instead of placing.
        GameObject cardGO = The.One.battleMgr.cardPileMgr.Draw(team);
        DealCard(cardGO, cardSlot);
    }

    /// <summary>
    /// Registers the card in its priority list, parents it to the slot and centres it in x and y
    /// while keeping its own z for layering.
    /// </summary>
    public void DealCard(GameObject cardGO, CardSlot cardSlot, bool trapped = false) {
        // Add combatCardGO to card slot
        if (cardGO != null) {
            CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
            _cardHandBuckets[combatCard.card.handPriority].Add(combatCard);
            cardGO.transform.parent = _cardSlotGOs[cardSlot].transform;
            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
            if (trapped) {
                combatCard.cardBackSprite.PlayAnim("generate skull");
                if (The.One.persistenceMgr.isTurboMode) {
                    // In turbo mode the skull animation is started and then jumped to its last
                    // frame.
                    combatCard.cardBackSprite.SetCurFrame(combatCard.cardBackSprite.SpriteFrames.Length - 1);
                }
            }
            else {
                combatCard.cardBackSprite.PlayAnim("generate");
            }
        }
        else {
            Debug.LogWarning("DealCard Error: Tried to deal a null card to card slot " + cardSlot);
        }
    }
    
    /// <summary>
    /// Fills the lowest-index empty slot among all nine, not just those within the hand size. It
    /// returns the configured card, or null when every slot is full, so callers must check before
    /// changing it.
    /// </summary>
    public CombatCardYellow DealCard(string cardName, bool isGimmick = false) {
        for (int i = 0; i < this._cardSlotGOs.Count; ++i) {
            if (_cardSlotGOs[(CardHandYellow.CardSlot)i].transform.childCount == 0) {
                GameObject combatCardGO = The.One.combatCardYellowPool.Pop();
                CombatCardYellow combatCard = combatCardGO.GetComponent<CombatCardYellow>();
                combatCard.Configure(cardName);
                if (isGimmick) {
                    combatCard.isGimmick = true;
                }
                DealCard(combatCardGO, (CardHandYellow.CardSlot)i);
                return combatCard;
            }
        }
        return null;
    }

    /// <summary>
    /// Deals the cards specific to the opposing commander,
    /// then fills the free card slots.
    /// </summary>
    public IEnumerator Deal() {
        // The opposing commander decides which special cards are added before the normal fill.
        // CplKrak, Cytosinor and the first Uracillon card are added only when absent; the others
        // are added on every call.
        switch(The.One.gameMgr.opposingCommander) {
            case EnemyCommander.CplKrak:
                if (HowManyOfThisCardInHand("SECTION EIGHTER") < 1) {
                    CombatCardYellow sectionEighterCard = The.One.battleMgr.cardHandYellow.DealCard("SECTION EIGHTER", true);
                    if (sectionEighterCard != null) {
                        // Only the display name changes, so HowManyOfThisCardInHand, which
                        // compares cardName, still finds this card as "SECTION EIGHTER" on later
                        // deals.
                        sectionEighterCard.card.cardDisplayName = "KRAK'S KRAZIES";
                        sectionEighterCard.card.AddAbility("SQUAD", 2);
                    }
                }
                break;
            case EnemyCommander.Cytosinor:
                if (HowManyOfThisCardInHand("SPORE BURST") < 1) {
                    The.One.battleMgr.cardHandYellow.DealCard("SPORE BURST");
                }
                break;
            case EnemyCommander.Cosblast:
                // The integer overload excludes the upper bound, so the roll is 1, 2 or 3 and each
                // of the three cards is equally likely.
                switch (UnityEngine.Random.Range(1, 4)) {
                    case 3:
                        The.One.battleMgr.cardHandYellow.DealCard("AIRLOCK MISHAP", true);
                        break;
                    case 2:
                        The.One.battleMgr.cardHandYellow.DealCard("BLOK'S SHOUT!", true);
                        break;
                    default:
                        The.One.battleMgr.cardHandYellow.DealCard("BRAIN BLAST!", true);
                        break;
                }
                break;
            case EnemyCommander.Uracillon:
                if (HowManyOfThisCardInHand("TRANSPORT SEAL") < 1) {
                    The.One.battleMgr.cardHandYellow.DealCard("TRANSPORT SEAL", true);
                    if (!The.One.persistenceMgr.isTurboMode) {
                        yield return new WaitForSeconds(0.1f);
                    }
                }
                // Added on every Uracillon deal, whether or not one is already held, until the
                // hand has no empty slot.
                CombatCardYellow zeroCloneCard = The.One.battleMgr.cardHandYellow.DealCard("ZERO CLONE", true);
                if (zeroCloneCard != null) {
                    zeroCloneCard.card.AddAbility("SQUAD", 2);
                    zeroCloneCard.card.cardDisplayName = "ZERO CLONES";
                }
                break;
            case EnemyCommander.HateBit:
                CombatCardYellow wreckerCard = The.One.battleMgr.cardHandYellow.DealCard("COSMO WRECKER", true);
                if (wreckerCard != null) {
                    wreckerCard.card.AddAbility("PHALANX", -1);
                    wreckerCard.card.cardDisplayName = "HATE WRECKERS";
                }
                break;
        }
        
        // Runs the normal fill after the special cards, so those cards already occupy their slots
        // and are skipped by it.
        yield return StartCoroutine(DealNextCard());
    }

    #region Card Effect Methods
    public void Discard(GameObject cardGO) {
        // The card is added to the team's discard pile list before its type is checked, so trap
        // cards are added there too, even though they are then recycled.
        The.One.battleMgr.cardPileMgr.discardPiles[team].Add(cardGO);
        CombatCardYellow combatCard = cardGO.GetComponent<CombatCardYellow>();
        bool found = false;
        // Scans the lists until the card is found and removes it; the found flag stops the outer
        // loop as well once the card is removed.
        foreach (KeyValuePair<AI.HandPriority, List<CombatCardYellow>> buck in _cardHandBuckets) {
            for (int i = buck.Value.Count - 1; i >= 0; i--) {
                if (buck.Value[i] == combatCard) {
                    buck.Value.Remove(combatCard);
                    found = true;
                    break;
                }
            }
            if (found) { break; }
        }

        if (combatCard.card.cardName == "MUTATE INTRUDER!" || combatCard.card.cardName == "SPACE GARBAGE") {
            combatCard.Recycle();
        }
        else {
            // Non-trap cards stay alive and are moved under the discard pile object for this
            // hand's team, centred in x and y as in DealCard.
            if (this.team == Team.BlueTeam) {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileBlueGO.transform;
            }
            else {
                cardGO.transform.parent = The.One.battleMgr.cardPileMgr.discardPileYellowGO.transform;
            }
            cardGO.transform.localPosition = new Vector3(0, 0, cardGO.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Discard only reparents cards and edits the priority lists, so walking _cardSlotGOs while
    /// discarding does not change the dictionary being enumerated.
    /// </summary>
    public void DiscardAll() {
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                Discard(cardSlotGO.transform.GetChild(0).gameObject);
            }
        }
    }

    /// <summary>
    /// Returns all instances of a named card
    /// </summary>
    public List<CombatCardYellow> InstancesOfCard(string cardName) {
        // Matches on cardName, not cardDisplayName, so renamed special cards are found by their
        // base name.
        List<CombatCardYellow> instanceList = new List<CombatCardYellow>();
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow childCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (childCard != null) {
                    if (childCard.card.cardName == cardName) {
                        instanceList.Add(childCard);
                    }
                }
            }
        }
        return instanceList;
    }

    /// <summary>
    /// Returns quantity of a named card in Hand.
    /// </summary>
    /// <param name="cardName">Card name.</param>
    public int HowManyOfThisCardInHand(string cardName) {
        // Counts slots whose child card has this exact cardName; an empty hand or a name that is
        // absent gives 0.
        int quantity = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow childCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (childCard != null) {
                    if (childCard.card.cardName == cardName) {
                        quantity++;
                    }
                }
            }
        }
        return quantity;
    }

    /// <summary>
    /// Adds at most one card, to the lowest empty slot within the hand size, and adds nothing when
    /// those slots are full.
    /// </summary>
    public IEnumerator Resupply() {
        for (int i = 0; i < The.One.battleMgr.AI.commanderInfo.handSize; ++i) {
            if (_cardSlotGOs[(CardHandYellow.CardSlot)i].transform.childCount == 0) {
                this.DealCard((CardHandYellow.CardSlot)i);
                break;
            }
        }
        yield return null;
    }

    /// <summary>
    /// Discards up to three cards with the Push role. Each card's deploy animation must finish
    /// before it is discarded, so the removals play one after another across frames.
    /// </summary>
    public IEnumerator AirlockMishap() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null && combatCard.card.role == CardRole.Push) {
                    combatCard.cardBackSprite.PlayAnim("deploy " + combatCard.card.role);
                    while (combatCard.cardBackSprite.IsAnimating()) {
                        yield return null;
                    }
                    Discard(combatCard.gameObject);
                    numCardsRemoved++;
                    if (numCardsRemoved == 3) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works the same way as AirlockMishap, but removes up to three cards with the Offensive role.
    /// </summary>
    public IEnumerator BloksShout() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null && combatCard.card.role == CardRole.Offensive) {
                    combatCard.cardBackSprite.PlayAnim("deploy " + combatCard.card.role);
                    while (combatCard.cardBackSprite.IsAnimating()) {
                        yield return null;
                    }
                    Discard(combatCard.gameObject);
                    numCardsRemoved++;
                    if (numCardsRemoved == 3) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works the same way for Tactic cards, but skips the two trap card names so they stay in the
    /// hand.
    /// </summary>
    public IEnumerator BrainBlast() {
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
        int numCardsRemoved = 0;
        foreach (KeyValuePair<CardSlot, GameObject> kvp in _cardSlotGOs) {
            GameObject cardSlotGO = kvp.Value;
            if (cardSlotGO.transform.childCount > 0) {
                CombatCardYellow combatCard = cardSlotGO.GetComponentInChildren<CombatCardYellow>();
                if (combatCard != null && combatCard.card.role == CardRole.Tactic && combatCard.card.cardName != "SPACE GARBAGE" && combatCard.card.cardName != "MUTATE INTRUDER!") {
                    combatCard.cardBackSprite.PlayAnim("deploy " + combatCard.card.role);
                    while (combatCard.cardBackSprite.IsAnimating()) {
                        yield return null;
                    }
                    Discard(combatCard.gameObject);
                    numCardsRemoved++;
                    if (numCardsRemoved == 3) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears the whole hand, waits one frame, then refills only slots 0 to 3, whatever the hand
    /// size. It pauses _dealSpeed before each slot after the first, and turbo mode is not checked
    /// here.
    /// </summary>
    public IEnumerator ReconAdvance() {
        DiscardAll();
        yield return null;
        for (int i = 0; i < 4; ++i) {
            if (_cardSlotGOs[(CardHandYellow.CardSlot)i].transform.childCount == 0) {
                if (i > 0) {
                    yield return new WaitForSeconds(_dealSpeed);
                }

                this.DealCard((CardHandYellow.CardSlot)i);
            }
        }
    }
    #endregion

}
