/*
 * Resolves tactic cards as coroutines that change troops, commanders, hands and lanes. Execute
 * first sorts the troops on the board into lists. When a lane is given it covers that lane only,
 * otherwise lanes A to C. It then switches on the card name to apply the effect, start the
 * animations and wait for them to finish. Afterwards it logs the play and, on Blue's turn only,
 * reports it to the medal, score and tutorial handlers, saves the game and re-enables the
 * controls. The phaser beam arrays are state shared across calls: Reset and deactivateAllPhasers
 * hide them, and only the two phaser cases show them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every phaser array is read at indexes 1, 2 and 3, so each assigned array needs at least four
/// entries. Index 0 is not read anywhere in this class.
/// </summary>
public class Tactics : MonoBehaviour
{
    /// <summary>
    /// Two beam sets per team. A phaser tactic shows set 1 for a quarter second, then swaps it for
    /// set 2 until deactivateAllPhasers hides everything.
    /// </summary>
    public BTButton[] phasersBlue1;
    public BTButton[] phasersBlue2;
    public BTButton[] phasersYellow1;
    public BTButton[] phasersYellow2;

    /// <summary>
    /// Each runner sprite is sent along one lane between the two tube zones by its own card.
    /// Execute reads its AdjustedAnimLength to pace the hits on each zone, and polls isAnimating to
    /// know when the pass is over.
    /// </summary>
    public LaneRunner guerrillaStrikeLaneRunner;
    public LaneRunner strafingRunLaneRunner;
    public LaneRunner medicDispatchLaneRunner;
    /// <summary>
    /// Placed on the orbital phaser's target, played once, then hidden again. Reset hides it but
    /// deactivateAllPhasers does not.
    /// </summary>
    public PackedSprite orbitalPhaserSprite;

    /// <summary>
    /// Only the x positions of these two markers are used. The horizontal gap between them becomes
    /// the width of every phaser beam at the start of each Execute call.
    /// </summary>
    public GameObject phaserWidthMarkerBlue;
    public GameObject phaserWidthMarkerYellow;

	/// <summary>
	/// Runs Reset so every beam and the orbital sprite start hidden before any card is played.
	/// </summary>
	public void Awake() {
		Reset();
	}
	
	/// <summary>
	/// Stops every coroutine started through this component's StartCoroutine, which includes the
	/// effect coroutines Execute launches on troops. Coroutines started on gameMgr or by other
	/// objects keep running.
	/// </summary>
	public void Reset()
	{
		StopAllCoroutines();
		phasersBlue1[1].gameObject.SetActive(false);
        phasersBlue1[2].gameObject.SetActive(false);
        phasersBlue1[3].gameObject.SetActive(false);
        phasersBlue2[1].gameObject.SetActive(false);
        phasersBlue2[2].gameObject.SetActive(false);
        phasersBlue2[3].gameObject.SetActive(false);
        phasersYellow1[1].gameObject.SetActive(false);
        phasersYellow1[2].gameObject.SetActive(false);
        phasersYellow1[3].gameObject.SetActive(false);
        phasersYellow2[1].gameObject.SetActive(false);
        phasersYellow2[2].gameObject.SetActive(false);
        phasersYellow2[3].gameObject.SetActive(false);
        // The orbital sprite is hidden only here and at the end of its own case.
        orbitalPhaserSprite.gameObject.SetActive(false);
	}
	
    /// <summary>
    /// laneID defaults to LaneID.LENGTH, which here means no lane was chosen. The lane lists are
    /// filled only when a lane is passed, and the board-wide lists only when none is. So each
    /// card's case relies on the caller passing or omitting a lane to match what that case reads.
    /// The other set of lists stays empty.
    /// </summary>
    public IEnumerator Execute(Card card, LaneID laneID = LaneID.LENGTH)
    {
		// The calculator handler is told of a Blue play before the effect runs; the remaining Blue
		// handlers are called after it, at the end.
		if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            The.One.battleMgr.calcLogic.CardSuccessfullyUsedEventHandler(card);
        }

        // Yellow is the enemy unless the current team is Yellow. If the current team is any value
        // other than Blue or Yellow, Yellow is still treated as the enemy and every non-Yellow
        // troop counts as friendly.
        Team enemyTeam = Team.YellowTeam;
        if (The.One.battleMgr.turnMgr.currentTeam == enemyTeam)
        {
            enemyTeam = Team.BlueTeam;
        }

        // Both best-so-far values start at 0 and are replaced only on a strictly greater value. As
        // a result the first troop met in zone order wins a tie, and a troop whose total is 0 or
        // less is not picked. With no candidate the sprite stays null, and the cases that use it
        // do nothing.
        int highestHealth = 0;
        TroopSprite highestHealthEnemyTroopSpriteInLane = null;
        int highestCombined = 0;
        TroopSprite highestCombinedTroopSpriteInLane = null;

        // Board-wide lists, filled only when no lane is given. Friendly and enemy split the troops
        // by the enemyTeam test; the mutate list holds mutates of both teams.
        List<TroopSprite> troopSprites = new List<TroopSprite>();
        List<TroopSprite> mutateTroopSprites = new List<TroopSprite>();
        List<TroopSprite> friendlyTroopSprites = new List<TroopSprite>();
        List<TroopSprite> friendlyPushTroopSprites = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSprites = new List<TroopSprite>();

        // Lane lists, filled only when a lane is given. The flying and non-flying lists partition
        // the enemy troops, and the soldier and mutate lists are exclusive subsets of the friendly
        // troops.
        List<TroopSprite> troopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> mutateTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlySoldierTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyPushTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> friendlyMutateTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLane = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLaneNonFlying = new List<TroopSprite>();
        List<TroopSprite> enemyTroopSpritesInLaneFlying = new List<TroopSprite>();

        if (laneID != LaneID.LENGTH)
        {
            // Walks every zone of the chosen lane in dictionary order. A size-2 troop occupies two
            // zones, so it is met twice, and each Contains check keeps it in a list once.
            foreach (KeyValuePair<ZoneID, Zone> zoneKVP in The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID])
            {
                if (zoneKVP.Value.Occupant != null)
                {
                    TroopSprite troopSprite = zoneKVP.Value.Occupant;
                    if (!troopSpritesInLane.Contains(troopSprite))
                    {
                        troopSpritesInLane.Add(troopSprite);
                    }
                    // Attack plus health over troops of both teams, used by GENERATE CLONE. For
                    // example, a 3 AP 2 HP troop scores 5 and beats a 1 AP 3 HP troop scoring 4.
                    if (troopSprite.troop.healthPoints + troopSprite.troop.attackPoints > highestCombined)
                    {
                        highestCombined = troopSprite.troop.healthPoints + troopSprite.troop.attackPoints;
                        highestCombinedTroopSpriteInLane = troopSprite;
                    }
                    // Collected for either team; only FORM MUTATRO's friendly mutate list is read
                    // in the lane path.
                    if (troopSprite.card.troopType == Troop.Type.Mutate &&
                        !mutateTroopSpritesInLane.Contains(troopSprite))
                    {
                        mutateTroopSpritesInLane.Add(troopSprite);
                    }
                    if (troopSprite.team == enemyTeam)
                    {
                        if (!enemyTroopSpritesInLane.Contains(troopSprite))
                        {
                            enemyTroopSpritesInLane.Add(troopSprite);
                        }
                        // Highest current health among enemies only, used as the ORBITAL PHASER
                        // target.
                        if (troopSprite.troop.healthPoints > highestHealth)
                        {
                            highestHealth = troopSprite.troop.healthPoints;
                            highestHealthEnemyTroopSpriteInLane = troopSprite;
                        }
                        // Flying and non-flying enemies go to separate lists, so ARTILLERY BARRAGE
                        // and GRAVITY SMASH each hit only one group.
                        if (troopSprite.card.HasAbility("FLYING"))
                        {
                            if (!enemyTroopSpritesInLaneFlying.Contains(troopSprite))
                            {
                                enemyTroopSpritesInLaneFlying.Add(troopSprite);
                            }
                        }
                        else
                        {
                            if (!enemyTroopSpritesInLaneNonFlying.Contains(troopSprite))
                            {
                                enemyTroopSpritesInLaneNonFlying.Add(troopSprite);
                            }
                        }
                    }
                    else
                    {
                        if (!friendlyTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlyTroopSpritesInLane.Add(troopSprite);
                        }
                        // A push-role troop is added here in addition to the general friendly
                        // list.
                        if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlyPushTroopSpritesInLane.Add(troopSprite);
                        }
                        // A friendly mutate is not also counted as a soldier, because the soldier
                        // test sits in the else branch.
                        if (troopSprite.card.troopType == Troop.Type.Mutate)
                        {
                            if (!friendlyMutateTroopSpritesInLane.Contains(troopSprite))
                            {
                                friendlyMutateTroopSpritesInLane.Add(troopSprite);
                            }
                        }
                        else if (troopSprite.card.troopType == Troop.Type.Soldier &&
                                 !friendlySoldierTroopSpritesInLane.Contains(troopSprite))
                        {
                            friendlySoldierTroopSpritesInLane.Add(troopSprite);
                        }
                    }
                }
            }
        }
        else
        {
            // Lanes are cast from A to C, which assumes those lane values are consecutive. The
            // same 1 to 3 indexing is used for the phaser arrays.
            for (int i = (int)LaneID.A; i <= (int)LaneID.C; ++i)
            {
                // Same sorting as the lane path but across all three lanes, with no best-troop
                // tracking and no flying, soldier or mutate-by-team split.
                foreach (KeyValuePair<ZoneID, Zone> zoneKVP in The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)i])
                {
                    if (zoneKVP.Value.Occupant != null)
                    {
                        TroopSprite troopSprite = zoneKVP.Value.Occupant;
                        if (!troopSprites.Contains(troopSprite))
                        {
                            troopSprites.Add(troopSprite);
                        }
                        if (troopSprite.card.troopType == Troop.Type.Mutate &&
                            !mutateTroopSprites.Contains(troopSprite))
                        {
                            mutateTroopSprites.Add(troopSprite);
                        }
                        // Friendly here means any team other than the enemy team, matching the
                        // else branch of the lane path.
                        if (troopSprite.team != enemyTeam)
                        {
                            if (!friendlyTroopSprites.Contains(troopSprite))
                            {
                                friendlyTroopSprites.Add(troopSprite);
                            }
                            if (troopSprite.card.role == CardRole.Push && !friendlyPushTroopSprites.Contains(troopSprite))
                            {
                                friendlyPushTroopSprites.Add(troopSprite);
                            }
                        }
                        else
                        {
                            if (!enemyTroopSprites.Contains(troopSprite))
                            {
                                enemyTroopSprites.Add(troopSprite);
                            }
                        }
                        
                    }
                }
            }
        }

        // Horizontal distance only. For example, markers at x = -40 and x = 60 give a width of
        // 100.
        float phaserWidth = Mathf.Abs(phaserWidthMarkerBlue.transform.position.x - phaserWidthMarkerYellow.transform.position.x);

        // Every beam gets the same width, whether or not this card uses phasers.
        phasersBlue1[1].width = phaserWidth;
        phasersBlue1[2].width = phaserWidth;
        phasersBlue1[3].width = phaserWidth;
        phasersBlue2[1].width = phaserWidth;
        phasersBlue2[2].width = phaserWidth;
        phasersBlue2[3].width = phaserWidth;
        phasersYellow1[1].width = phaserWidth;
        phasersYellow1[2].width = phaserWidth;
        phasersYellow1[3].width = phaserWidth;
        phasersYellow2[1].width = phaserWidth;
        phasersYellow2[2].width = phaserWidth;
        phasersYellow2[3].width = phaserWidth;

        // Runs on all twelve beams after their widths are set.
        phasersBlue1[1].UpdateCamera();
        phasersBlue1[2].UpdateCamera();
        phasersBlue1[3].UpdateCamera();
        phasersBlue2[1].UpdateCamera();
        phasersBlue2[2].UpdateCamera();
        phasersBlue2[3].UpdateCamera();
        phasersYellow1[1].UpdateCamera();
        phasersYellow1[2].UpdateCamera();
        phasersYellow1[3].UpdateCamera();
        phasersYellow2[1].UpdateCamera();
        phasersYellow2[2].UpdateCamera();
        phasersYellow2[3].UpdateCamera();

        // A card name with no case runs no effect but still reaches the logging and Blue reporting
        // after the switch.
        switch (card.cardName)
        {
            case "AIRLOCK MISHAP":
                // Blue's play acts on cardHandYellow and Yellow's on cardHand, so the opponent's
                // hand is the one affected. An unset team only logs a warning.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.AirlockMishap());
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.AirlockMishap());
                }
                else
                {
                    Debug.LogWarning("invalid team while executing AIRLOCK MISHAP tactic");
                }
                break;

            case "ARM GRENADES!":
                // Runs only when the chosen lane holds friendly troops. The sound plays once, not
                // once per troop.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        if (troopSprite.card.HasAbility("SPLASH"))
                        {
                            // An existing SPLASH value is raised by one; otherwise the ability is
                            // added at 1. For example, SPLASH 2 becomes 3.
                            troopSprite.card.abilityValues["SPLASH"]++;
                        }
                        else
                        {
                            troopSprite.card.AddAbility("SPLASH", 1);
                        }
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    // The buff coroutines all run together. Waiting on each effect sprite in turn
                    // ends only once every one has stopped animating.
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "ARMOR COLUMN!":
                // The same card object is passed to three deploys in a row, and each deploy
                // finishes before the next begins.
                Card armorColumnTankCard = The.One.csvMgr.GetCard("ARMOR COLUMN");
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID));
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID));
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(armorColumnTankCard, laneID));
                break;

            case "ARMOR RESUPPLY!":
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        // Adds one ARMOR through StackAbility for every friendly troop in the
                        // lane.
                        troopSprite.card.StackAbility("ARMOR", 1);
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "ARTILLERY BARRAGE!":
                // The style must be set before StartSplode, which is given the chosen lane.
                The.One.battleMgr.laneSploder.style = LaneSploder.Style.Bomb;
                The.One.battleMgr.laneSploder.StartSplode(laneID);
                // Three damage to each non-flying enemy in the lane. Every hit is started before
                // any wait, so they animate at once. Flying enemies are untouched.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    StartCoroutine(troopSprite.AdjustHealth(-3, false));
                }
                // For each target, waits for its effect sprite and then for it to leave the
                // AnimatingEffect state. This is done before any death check.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                // Death checks are started one frame apart, with one frame yielded after each
                // start.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneNonFlying)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                // The explosion effect can outlast the troop animations, so it is awaited
                // separately.
                while (The.One.battleMgr.laneSploder.isAnimating)
                {
                    yield return null;
                }
                // Started on gameMgr rather than this component, so Reset's StopAllCoroutines does
                // not stop this wait.
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "ASTRO NINJAS!":
                Card astroNinjaUnitCard = The.One.csvMgr.GetCard("ASTRO NINJA");
                // Ignores laneID and deploys one unit into each of lanes A, B and C in turn.
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.A));
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.B));
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(astroNinjaUnitCard, LaneID.C));
                break;

            case "BIOAGENT HX":
                The.One.battleMgr.laneSploder.style = LaneSploder.Style.Generic;
                // LaneID.None is passed here because this card hits every lane.
                The.One.battleMgr.laneSploder.StartSplode(LaneID.None);
                // Three damage to every troop on the board, friendly and enemy alike. The second
                // argument is true here, unlike the false used by ARTILLERY BARRAGE.
                foreach (TroopSprite troopSprite in troopSprites)
                {
                    StartCoroutine(troopSprite.AdjustHealth(-3, true));
                }
                foreach (TroopSprite troopSprite in troopSprites)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                foreach (TroopSprite troopSprite in troopSprites)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                while (The.One.battleMgr.laneSploder.isAnimating)
                {
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "BLOK'S SHOUT!":
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // Like AIRLOCK MISHAP, this runs the handler on the opponent's hand.
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BloksShout());
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.BloksShout());
                }
                else
                {
                    Debug.LogWarning("invalid team while executing BLOK'S SHOUT! tactic");
                }
                break;

            case "BRAIN BLAST!":
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // The opponent's hand runs BrainBlast, and the case waits for it to finish.
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.BrainBlast());
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.BrainBlast());
                }
                else
                {
                    Debug.LogWarning("invalid team while executing BRAIN BLAST! tactic");
                }
                break;

            case "DEPLOY SEMTEX!":
                // Board-wide. Only friendly troops without C4 gain it, with a value of -1, and
                // only those troops animate. A troop that already has C4 keeps its current value.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        if (!troopSprite.card.HasAbility("C4"))
                        {
                            troopSprite.card.AddAbility("C4", -1);
                            StartCoroutine(troopSprite.AnimateBuff());
                            troopSprite.ShowBuffIcon();
                        }
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "ELECWAVE":
				// Board-wide debuff on every enemy troop. It removes abilities outside the kept
				// list below and turns push-role troops into offensive ones.
				if (enemyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        bool didDebuff = false;
						
						// The ability names are copied first, so RemoveAbility never changes
						// abilityValues while that collection is being enumerated.
						List<string> abilitiesForRemoval = new List<string>();
						foreach(KeyValuePair<string, int> abilityKVP in troopSprite.card.abilityValues) {
							abilitiesForRemoval.Add(abilityKVP.Key);
						}
						foreach(string abilityForRemoval in abilitiesForRemoval) {
							// Any ability not in this list of names is removed; the listed ones
							// are left in place.
							if(
								abilityForRemoval != "ABDUCT" &&
	                            abilityForRemoval != "FLYING" &&
	                            abilityForRemoval != "FRENZY" &&
								abilityForRemoval != "GENEPUMP" &&
	                            abilityForRemoval != "INSPIRE" &&
	                            abilityForRemoval != "PHALANX" &&
								abilityForRemoval != "PSYBLAST" &&
								abilityForRemoval != "RESUPPLY" &&
	                            abilityForRemoval != "SQUAD" &&
								abilityForRemoval != "STIMPACK" &&
								abilityForRemoval != "SUPPRESSION" &&
	                            abilityForRemoval != "SURPRISE" &&
	                            abilityForRemoval != "TACTICIAN" &&
	                            abilityForRemoval != "TINKER" &&
	                            abilityForRemoval != "UPGRADE"
							  ) {
								troopSprite.card.RemoveAbility(abilityForRemoval);
								didDebuff = true;
							}
						}
						
                        // A push troop loses that role and becomes offensive. Its green AP/HP
                        // badge is swapped for the red one to match.
                        if (troopSprite.card.role == CardRole.Push)
                        {
                            troopSprite.card.role = CardRole.Offensive;
							troopSprite.aphpButtonGreen.gameObject.SetActive(false);
                            troopSprite.aphpButtonRed.gameObject.SetActive(true);
                            didDebuff = true;
                        }
                        // Icons and the debuff animation show only for a troop that lost an
                        // ability or its push role. A troop with nothing to strip is left alone.
                        if (didDebuff)
                        {
							troopSprite.ShowDebuffIcon();
                            StartCoroutine(troopSprite.AnimateDebuff());
                        }
                    }
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                    // After all animations end, every enemy's effect sprite is hidden, including
                    // those that were not debuffed.
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(false);
                    }
                }
                break;

            case "ENTRENCH!":
                // Board-wide. Only friendly push-role troops gain 1 attack and 2 health.
                if (friendlyPushTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
                    {
                        // Stats are raised on both the live troop and its card, so the troop and
                        // the card stay in step.
                        troopSprite.troop.attackPoints++;
                        troopSprite.troop.healthPoints += 2;

                        troopSprite.card.attackPoints++;
                        troopSprite.card.healthPoints += 2;
                        // Card max health is raised only when the new live health exceeds it. For
                        // example, live 3 with max 4 becomes 5, so the max becomes 5. Live 1 with
                        // max 6 becomes 3, and the max stays 6.
                        if (troopSprite.troop.healthPoints > troopSprite.card.maxHealthPoints)
                        {
                            troopSprite.card.maxHealthPoints = troopSprite.troop.healthPoints;
                        }
                        troopSprite.UpdateApHpText();

                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    foreach (TroopSprite troopSprite in friendlyPushTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "FIRE AT WILL!":
                // Deals a total of at most 5 damage, spread at random over the enemies in the
                // lane. No enemy takes more than its current health.
                if (enemyTroopSpritesInLane.Count > 0)
                {
                    int totalHP = 0;
                    Dictionary<TroopSprite, int> pendingDamage = new Dictionary<TroopSprite, int>();
                    foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                    {
                        totalHP += troopSprite.troop.healthPoints;
                        // Each enemy's pending damage starts at its full health. Points are then
                        // taken back until only 5 remain.
                        pendingDamage[troopSprite] = troopSprite.troop.healthPoints;
                    }
                    // If the enemies hold 5 health or less in total, each takes damage equal to
                    // its whole health.
                    if (totalHP > 5)
                    {
                        int totalPendingDamage = totalHP;
                        // Each pass picks a random enemy, since Random.Range with int bounds
                        // excludes the upper bound. The pass removes one pending point from that
                        // enemy, until 5 remain. For example, enemies at 4 and 3 HP start at 7
                        // pending. Two points are removed, giving splits such as 3/2, 4/1 or 2/3.
                        while (totalPendingDamage > 5)
                        {
                            TroopSprite troopSprite = enemyTroopSpritesInLane[Random.Range(0, enemyTroopSpritesInLane.Count)];
                            if (pendingDamage[troopSprite] > 0)
                            {
                                pendingDamage[troopSprite]--;
                                totalPendingDamage--;
                            }
                            else
                            {
                                // An enemy whose pending damage reached zero is dropped from both
                                // the dictionary and the picking list, so it is not picked again
                                // and is not hit.
                                pendingDamage.Remove(troopSprite);
                                enemyTroopSpritesInLane.Remove(troopSprite);
                            }
                        }
                    }
                    // Applies each remaining enemy's share as negative health, all started at
                    // once.
                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        StartCoroutine(pendingDamageKVP.Key.AdjustHealth(pendingDamageKVP.Value * -1, false));
                    }
                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        while (pendingDamageKVP.Key.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                        while (pendingDamageKVP.Key.state == TroopSprite.State.AnimatingEffect)
                        {
                            yield return null;
                        }
                    }
                    // Unlike most cases, all death checks start in the same frame and are followed
                    // by a wait on every effect sprite.
                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        StartCoroutine(pendingDamageKVP.Key.CheckForDeath());
                    }
                    foreach (KeyValuePair<TroopSprite, int> pendingDamageKVP in pendingDamage)
                    {
                        while (pendingDamageKVP.Key.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "FORM MUTATRO":
                // Merges every friendly mutate in the lane into one MUTATRO deployed to the same
                // lane. Its attack and health are the sums of theirs.
                int combinedAP = 0;
                int combinedHP = 0;
                // Turbo mode skips only the magic animation; the merge itself runs the same.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(true);
                        troopSprite.effectSprite.PlayAnim("magic");
                    }
                    foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                // Totals are read before Recycle removes each sprite. For example, mutates at 2
                // AP/3 HP and 1 AP/4 HP give 3 AP and 7 HP.
                foreach (TroopSprite troopSprite in friendlyMutateTroopSpritesInLane)
                {
                    combinedAP += troopSprite.troop.attackPoints;
                    combinedHP += troopSprite.troop.healthPoints;
                    troopSprite.Recycle();
                }
                // One frame passes between recycling the mutates and deploying the merged unit.
                yield return null;
                Card mutatroCard = The.One.csvMgr.GetCard("MUTATRO");
                // The card from csvMgr is set directly before deploying. Health and max health are
                // both the summed health. With no friendly mutates in the lane the sums stay 0 and
                // a 0/0 MUTATRO is still deployed.
                mutatroCard.attackPoints = combinedAP;
                mutatroCard.healthPoints = combinedHP;
                mutatroCard.maxHealthPoints = combinedHP;
                yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(mutatroCard, laneID));
                break;

            case "GENERATE CLONE":
                // Copies the lane's troop with the highest attack plus health, from either team.
                // The copy is deployed into the same lane from that troop's card.
                if (highestCombinedTroopSpriteInLane != null)
                {
                    if (!The.One.persistenceMgr.isTurboMode)
                    {
                        highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(true);
                        highestCombinedTroopSpriteInLane.effectSprite.PlayAnim("magic");
                    }
                    // The deploy runs while the magic animation on the source plays. The source's
                    // effect sprite is awaited and hidden after the deploy returns.
                    yield return StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(highestCombinedTroopSpriteInLane.card, laneID));
                    while (highestCombinedTroopSpriteInLane.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    highestCombinedTroopSpriteInLane.effectSprite.gameObject.SetActive(false);
                }
                break;

            case "GRAVITY SMASH":
                // Four damage, only to flying enemies in the lane, the group ARTILLERY BARRAGE
                // skips.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                {
                    StartCoroutine(troopSprite.AdjustHealth(-4, false));
                }
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLaneFlying)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "GUERRILLA STRIKE!":
                // The runner crosses from the current team's tube to the enemy's tube. Any team
                // other than Blue takes the Yellow path.
                Vector3 guerrillaStrikeStartPos = Vector3.zero;
                Vector3 guerrillaStrikeEndPos = Vector3.zero;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    guerrillaStrikeStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    guerrillaStrikeEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }
                // Starts the runner's pass with the current team's tube as the start position.
                guerrillaStrikeLaneRunner.StartRun(guerrillaStrikeStartPos, guerrillaStrikeEndPos, 15f);
                // Uses the same StrafingRun sound coroutine as STRAFING RUN!.
                StartCoroutine(The.One.soundMgr.StrafingRun());
                List<TroopSprite> guerrillaStrikeTargets = new List<TroopSprite>();
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // Blue walks zone IDs upward from its own tube, so hits land in the order the
                    // runner reaches each zone.
                    for (int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; ++i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        // Hits only non-flying enemies, each once, for one damage. A size-2 troop
                        // shows up in two zones and is skipped the second time.
                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !zone.Occupant.card.HasAbility("FLYING") && !guerrillaStrikeTargets.Contains(zone.Occupant))
                        {
                            guerrillaStrikeTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.AdjustHealth(-1, false));
                        }
                        // Each zone step waits the runner's adjusted length divided by 19, whether
                        // or not a troop was hit. For example, a 3.8 second pass gives 0.2 seconds
                        // per zone.
                        yield return new WaitForSeconds((guerrillaStrikeLaneRunner.AdjustedAnimLength / 19f));
                    }
                }
                else
                {
                    // Yellow walks the same zones downward from its own tube.
                    for (int i = (int)ZoneID.YellowTube; i >= (int)ZoneID.BlueTube; --i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !zone.Occupant.card.HasAbility("FLYING") && !guerrillaStrikeTargets.Contains(zone.Occupant))
                        {
                            guerrillaStrikeTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.AdjustHealth(-1, false));
                        }
                        yield return new WaitForSeconds((guerrillaStrikeLaneRunner.AdjustedAnimLength / 19f));
                    }
                }
                // Waits for the runner to finish, then for each hit troop's effects, before any
                // death check starts.
                while (guerrillaStrikeLaneRunner.isAnimating)
                {
                    yield return null;
                }
                foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                foreach (TroopSprite troopSprite in guerrillaStrikeTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "GUNG HO!":
                // Delegates to the battlefield: plus one AP on the chosen lane for the current
                // team, with false as the last argument.
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.BuffDebuffUnits(BuffDebuffType.AP, 1, laneID,
                        The.One.battleMgr.turnMgr.currentTeam, false));
                break;

            case "KILL! KILL!":
                // Friendly soldiers in the lane gain COUNTER STRIKE, added with value 0, and one
                // attack. Friendly mutates and other troop types in the lane are left out.
                if (friendlySoldierTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlySoldierTroopSpritesInLane)
                    {
                        troopSprite.card.AddAbility("COUNTER STRIKE", 0);
                        troopSprite.troop.attackPoints++;
                        troopSprite.card.attackPoints++;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    // Waits on every friendly troop in the lane, a superset of the soldiers that
                    // were buffed.
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "LASER UPGRADE":
                // Board-wide. Each friendly troop gains ARMOR PIERCING and PENETRATE, each with
                // value -1, for whichever of the two it lacks.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        bool didBuff = false;
                        if (!troopSprite.card.HasAbility("ARMOR PIERCING"))
                        {
                            troopSprite.card.AddAbility("ARMOR PIERCING", -1);
                            didBuff = true;
                        }
                        if (!troopSprite.card.HasAbility("PENETRATE"))
                        {
                            troopSprite.card.AddAbility("PENETRATE", -1);
                            didBuff = true;
                        }
                        // A troop that already had both abilities gets no icon or animation.
                        if (didBuff)
                        {
                            troopSprite.ShowBuffIcon();
                            StartCoroutine(troopSprite.AnimateBuff());
                        }
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "MAN UP!":
                // Each friendly troop in the lane stacks one ARMOR and gains 2 health.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        troopSprite.card.StackAbility("ARMOR", 1);
                        troopSprite.troop.healthPoints += 2;
                        troopSprite.card.healthPoints += 2;
                        // Max health is raised by 2 unconditionally here, unlike ENTRENCH!, which
                        // raises it only when exceeded.
                        troopSprite.card.maxHealthPoints += 2;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "MEDIC DISPATCH!":
                // Crosses the lane like GUERRILLA STRIKE! but heals friendly troops instead of
                // hitting enemies, and starts no sound coroutine.
                Vector3 medicDispatchStartPos = Vector3.zero;
                Vector3 medicDispatchEndPos = Vector3.zero;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    medicDispatchStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    medicDispatchEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }
                medicDispatchLaneRunner.StartRun(medicDispatchStartPos, medicDispatchEndPos, 15f);
                List<TroopSprite> medicDispatchTargets = new List<TroopSprite>();
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for (int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; ++i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        // Friendly here is the current team directly. Flying troops are included,
                        // and each troop is healed once even if it fills two zones.
                        if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam && !medicDispatchTargets.Contains(zone.Occupant))
                        {
                            medicDispatchTargets.Add(zone.Occupant);
                            // Uses BuffDebuff with 3 HP rather than AdjustHealth, and shows the
                            // buff icon right away.
                            StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
                            zone.Occupant.ShowBuffIcon();
                        }
                        yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19f);
                    }
                }
                else
                {
                    for (int i = (int)ZoneID.YellowTube; i >= (int)ZoneID.BlueTube; --i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        if (zone.Occupant != null && zone.Occupant.team == The.One.battleMgr.turnMgr.currentTeam && !medicDispatchTargets.Contains(zone.Occupant))
                        {
                            medicDispatchTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.BuffDebuff(BuffDebuffType.HP, 3));
                            zone.Occupant.ShowBuffIcon();
                        }
                        yield return new WaitForSeconds(medicDispatchLaneRunner.AdjustedAnimLength / 19f);
                    }
                }
                while (medicDispatchLaneRunner.isAnimating)
                {
                    yield return null;
                }
                foreach (TroopSprite troopSprite in medicDispatchTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                // Death checks still run on the healed troops, one frame apart, as in the damage
                // cases.
                foreach (TroopSprite troopSprite in medicDispatchTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "MIND CONTROL":
                // Takes over the first enemy found walking from the current team's tube. The done
                // flag ends the loop after one capture.
                bool done = false;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // Blue walks zone IDs upward from its tube, so the enemy nearest Blue's side
                    // is taken.
                    for(int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube && !done; ++i)
                    {
                        TroopSprite troopSprite = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
                        if (troopSprite != null && troopSprite.team == enemyTeam)
                        {
                            done = true;
                            if (!The.One.persistenceMgr.isTurboMode)
                            {
                                troopSprite.effectSprite.gameObject.SetActive(true);
                                troopSprite.effectSprite.PlayAnim("magic");
                                while (troopSprite.effectSprite.IsAnimating())
                                {
                                    yield return null;
                                }
                                troopSprite.effectSprite.gameObject.SetActive(false);
                            }
                            // The team changes first, and then the converted troop checks for an
                            // enemy land mine. That check runs against the troop's new team, and
                            // the case waits for it to finish.
                            troopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
                            yield return StartCoroutine(troopSprite.CheckForEnemyLandMine());
                        }
                    }
                }
                else
                {
                    // Yellow walks downward from its own tube, taking the enemy nearest Yellow's
                    // side.
                    for (int i = (int)ZoneID.YellowTube; i >= (int)ZoneID.BlueTube && !done; --i)
                    {
                        TroopSprite troopSprite = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
                        if (troopSprite != null && troopSprite.team == enemyTeam)
                        {
                            done = true;
                            if (!The.One.persistenceMgr.isTurboMode)
                            {
                                troopSprite.effectSprite.gameObject.SetActive(true);
                                troopSprite.effectSprite.PlayAnim("magic");
                                while (troopSprite.effectSprite.IsAnimating())
                                {
                                    yield return null;
                                }
                                troopSprite.effectSprite.gameObject.SetActive(false);
                            }
                            troopSprite.ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);
                            yield return StartCoroutine(troopSprite.CheckForEnemyLandMine());
                        }
                    }
                }
                break;

            case "MIND UPGRADE!":
                // Adds 10000 points through scoreMgr, with no board effect.
                The.One.battleMgr.scoreMgr.AddPoints(10000);
                break;

            case "MUTATE BIOWEAPON":
                // Slips the MUTATE INTRUDER! trap card into the opponent's hand. That card's own
                // case below deploys the intruder unit.
                string mutateIntruderCardName = "MUTATE INTRUDER!";
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.InsertTrapCard(mutateIntruderCardName));
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.InsertTrapCard(mutateIntruderCardName));
                }
                else
                {
                    Debug.LogWarning("invalid team while executing MUTATE BIOWEAPON tactic");
                }
                break;

            case "MUTATE INTRUDER!":
                // Deploys the MUTATE INTRUDER unit into the chosen lane for the team now playing.
                Card mutateIntruderUnitCard = The.One.csvMgr.GetCard("MUTATE INTRUDER");
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(mutateIntruderUnitCard, laneID));
                break;

            case "NEURAL LEECH":
                // Drains one health from each enemy in the lane and heals the current commander by
                // the count. For example, three enemies each lose 1 and the commander heals 3.
                int healPoints = 0;
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    StartCoroutine(troopSprite.AdjustHealth(-1, true));
                    // Counts every enemy in the lane, whatever its remaining health.
                    healPoints++;
                }
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                // The heal starts without waiting, so it runs alongside the death checks. Any team
                // other than Blue heals Yellow.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(healPoints));
                }
                else
                {
                    StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(healPoints));
                }
                // All death checks start in the same frame, then each effect sprite is awaited in
                // turn.
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                }
                foreach (TroopSprite troopSprite in enemyTroopSpritesInLane)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                }
                // Both commanders' healing flags are awaited, though only the current team's
                // commander was healed here.
                while (The.One.battleMgr.CommanderBlue.isHealing)
                {
                    yield return null;
                }
                while (The.One.battleMgr.CommanderYellow.isHealing)
                {
                    yield return null;
                }
                break;

            case "ORBITAL PHASER!":
                // Four damage to the enemy in the lane with the most health. Nothing happens if no
                // enemy in the lane has health above zero.
                if (highestHealthEnemyTroopSpriteInLane != null)
                {
                    orbitalPhaserSprite.gameObject.SetActive(true);
                    // The beam sprite is moved onto the target before it plays.
                    orbitalPhaserSprite.gameObject.transform.position = highestHealthEnemyTroopSpriteInLane.transform.position;
                    // Then nudged one unit along its own z axis from the target's position.
                    orbitalPhaserSprite.transform.Translate(new Vector3(0,0,1));
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    orbitalPhaserSprite.PlayAnim(0);
                    // Damage starts with the beam animation. The beam is awaited and hidden first,
                    // then the target's effects, and only then the death check.
                    StartCoroutine(highestHealthEnemyTroopSpriteInLane.AdjustHealth(-4, false));
                    while (orbitalPhaserSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    orbitalPhaserSprite.gameObject.SetActive(false);
                    while (highestHealthEnemyTroopSpriteInLane.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (highestHealthEnemyTroopSpriteInLane.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                    StartCoroutine(highestHealthEnemyTroopSpriteInLane.CheckForDeath());
                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                break;

            case "ORGANIC ALLOYS":
                // Heals the current team's commander by 5, waiting for it; any team other than
                // Blue heals Yellow.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Heal(5));
                }
                else
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Heal(5));
                }
                break;

            case "OSCAR MIKE!":
                // Board-wide: each friendly troop lacking DOUBLE TIME gains it with value -1 and
                // animates.
                if (friendlyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        if (!troopSprite.card.HasAbility("DOUBLE TIME"))
                        {
                            troopSprite.card.AddAbility("DOUBLE TIME", -1);
                            StartCoroutine(troopSprite.AnimateBuff());
                            troopSprite.ShowBuffIcon();
                        }
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "PSIONIC ZAPWAVE":
                // Stuns every enemy on the board at once, then uses the global wait instead of
                // per-troop loops.
                foreach (TroopSprite troopSprite in enemyTroopSprites)
                {
                    StartCoroutine(troopSprite.Stun(true));
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "PSYCHIC ASSAULT":
                // The fail sound plays for both teams.
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // When Blue plays it, PSYCHIC ASSAULT is queued in Yellow's turn-start tactics
                    // rather than run now.
                    The.One.battleMgr.turnMgr.turnStartTactics[Team.YellowTeam].Add("PSYCHIC ASSAULT");
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    // When Yellow plays it, cardHand's PsychicAssault runs at once and is not
                    // awaited.
                    The.One.battleMgr.cardHand.PsychicAssault();
                }
                else
                {
                    Debug.LogWarning("invalid team while executing PSYCHIC ASSAULT tactic");
                }
                break;

            case "PUSH THROUGH!":
                // Each friendly troop in the chosen lane stacks one PUSHBACK.
                if (friendlyTroopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        troopSprite.card.StackAbility("PUSHBACK", 1);
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "QUANTUM OVERLOAD":
                // Lights the current team's beam for the chosen lane. (int)laneID picks the array
                // slot, so the lane must be A, B or C.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    phasersBlue1[(int)laneID].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(.25f);
                    phasersBlue1[(int)laneID].gameObject.SetActive(false);
                    phasersBlue2[(int)laneID].gameObject.SetActive(true);
                    
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    phasersYellow1[(int)laneID].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(.25f);
                    phasersYellow1[(int)laneID].gameObject.SetActive(false);
                    phasersYellow2[(int)laneID].gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogWarning("current team is not set");
                }

                // Damage equals the number of troops in the lane, counting both teams. For
                // example, two enemies and one friendly give 3. The current team's own commander
                // takes that damage.
                List<TroopSprite> markForDestroy = new List<TroopSprite>();
                int damage = 0;
                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    damage++;
                    markForDestroy.Add(troopSprite);
                }
                // The damage coroutine is not awaited here; the isTakingDamage loops below wait
                // for it.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(damage, card.cardName));    
                }
                else
                {
                    StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(damage, card.cardName));
                }
                

                // Turbo mode skips the one-second pause before the troops die.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    yield return new WaitForSeconds(1f);
                }

                foreach (TroopSprite troopSprite in markForDestroy)
                {
                    // Health is set to 0 directly here, and death is only animated, with no
                    // CheckForDeath call.
                    troopSprite.troop.healthPoints = 0;
                    troopSprite.UpdateApHpText();
                    troopSprite.StopShouting();
                    StartCoroutine(troopSprite.AnimateDeath());
                }

                // Waits for the troop animations and for both commanders to stop taking damage
                // before the beams are hidden.
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                while (The.One.battleMgr.CommanderBlue.isTakingDamage)
                {
                    yield return null;
                }
                while (The.One.battleMgr.CommanderYellow.isTakingDamage)
                {
                    yield return null;
                }

                // Hides all twelve beams, not just the lane that fired.
                deactivateAllPhasers();
                break;

            case "REALITY SCRAMBLE":
                // Swaps attack and health for every troop in the lane, from both teams.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        troopSprite.effectSprite.gameObject.SetActive(true);
                        troopSprite.effectSprite.PlayAnim("magic");
                    }
                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                
                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    // Both values are read before any write. For example, a 2 AP/5 HP troop
                    // becomes 5 AP/2 HP with max health 2. A 0 AP troop ends at 0 HP before the
                    // death checks below.
                    int hp = troopSprite.troop.healthPoints;
                    int ap = troopSprite.troop.attackPoints;
                    troopSprite.card.attackPoints = hp;
                    troopSprite.card.healthPoints = ap;
                    troopSprite.card.maxHealthPoints = ap;
                    troopSprite.troop.attackPoints = hp;
                    troopSprite.troop.healthPoints = ap;
                    troopSprite.UpdateApHpText();
                    // Each troop shows both icons, since one stat rises while the other falls.
                    troopSprite.ShowBuffIcon();
                    troopSprite.ShowDebuffIcon();
                }
                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    troopSprite.effectSprite.gameObject.SetActive(false);
                }
                // Death checks start one frame apart, then the global troop wait ends the case.
                foreach (TroopSprite troopSprite in troopSpritesInLane)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "RECON ADVANCE!":
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.ReconAdvance());
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.ReconAdvance());
                }
                else
                {
                    Debug.LogWarning("invalid team while executing RECON ADVANCE! tactic");
                }
                break;

            case "REMEMBER T-ZAN!":
                The.One.battleMgr.battlefield.activeEffects[LaneID.A][The.One.battleMgr.turnMgr.currentTeam].Add(
                    "REMEMBER T-ZAN!");
                The.One.battleMgr.battlefield.activeEffects[LaneID.B][The.One.battleMgr.turnMgr.currentTeam].Add(
                    "REMEMBER T-ZAN!");
                The.One.battleMgr.battlefield.activeEffects[LaneID.C][The.One.battleMgr.turnMgr.currentTeam].Add(
                    "REMEMBER T-ZAN!");
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                foreach (TroopSprite troopSprite in friendlyTroopSprites)
                {
                    StartCoroutine(troopSprite.AnimateBuff());
                }
                foreach (TroopSprite troopSprite in friendlyTroopSprites)
                {
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                }
                break;

            case "REVERSE TIME":
                // Board-wide. Enemy troops are slid back toward their own tube to fill empty
                // zones, in every lane. Enemies can pass over friendly troops in the way.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                    {
                        enemyTroopSprite.effectSprite.gameObject.SetActive(true);
                        enemyTroopSprite.effectSprite.PlayAnim("magic");
                    }
                    foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                    {
                        while (enemyTroopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                // Lanes A to C are handled one at a time, by casting the ints back to LaneID.
                for (int i = (int)LaneID.A; i <= (int)LaneID.C; ++i)
                {
                    // Each lane is walked from the enemy's tube. Blue steps via LeftNeighbor and
                    // Yellow via RightNeighbor, until a zone has no neighbor.
                    ZoneID startZoneID = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? ZoneID.YellowTube : ZoneID.BlueTube;
                    Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID) i][startZoneID];
                    while (zone != null)
                    {
                        // Occupied zones are passed over; only an empty zone pulls the next enemy
                        // toward it.
                        if (!zone.IsOccupied)
                        {
                            Zone nextZone = zone;
                            TroopSprite nearestEnemyTroopSprite = null;
                            // Searches onward in the same direction for the nearest enemy-held
                            // zone, skipping friendly troops and empty zones.
                            while (nextZone != null && nearestEnemyTroopSprite == null)
                            {
                                if (nextZone.IsOccupied && nextZone.Occupant.team != The.One.battleMgr.turnMgr.currentTeam)
                                {
                                    nearestEnemyTroopSprite = nextZone.Occupant;
                                }
                                nextZone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? nextZone.LeftNeighbor : nextZone.RightNeighbor;
                            }
                            if (nearestEnemyTroopSprite != null)
                            {
                                // A size-2 enemy is placed one zone further on. Its other half
                                // then sits in the empty zone that was found.
                                if (nearestEnemyTroopSprite.card.troopSize == 2)
                                {
                                    zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
                                }
                                // Size-1 troops get no offset. A size-2 troop is shifted 11 units:
                                // left if Blue, right if Yellow. For example, a Yellow size-2
                                // troop into a zone at x = 100 lands at x = 111.
                                int xOffset = (nearestEnemyTroopSprite.card.troopSize - 1)*((nearestEnemyTroopSprite.team == Team.BlueTeam) ? -11 : 11);
                                nearestEnemyTroopSprite.transform.position = new Vector3(zone.transform.position.x + xOffset,
                                    nearestEnemyTroopSprite.transform.position.y, nearestEnemyTroopSprite.transform.position.z);
                                // The troop's old zone and, for size 2, its second zone are
                                // cleared before it takes the new ones.
                                nearestEnemyTroopSprite.zone.Occupant = null;
                                if (nearestEnemyTroopSprite.card.troopSize == 2)
                                {
                                    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                                    {
                                        nearestEnemyTroopSprite.zone.RightNeighbor.Occupant = null;
                                    }
                                    else
                                    {
                                        nearestEnemyTroopSprite.zone.LeftNeighbor.Occupant = null;
                                    }
                                }
                                // The troop and its new zones are linked both ways: the troop's
                                // zone field and each zone's Occupant.
                                nearestEnemyTroopSprite.zone = zone;
                                zone.Occupant = nearestEnemyTroopSprite;
                                if (nearestEnemyTroopSprite.card.troopSize == 2)
                                {
                                    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                                    {
                                        zone.RightNeighbor.Occupant = nearestEnemyTroopSprite;
                                    }
                                    else
                                    {
                                        zone.LeftNeighbor.Occupant = nearestEnemyTroopSprite;
                                    }
                                }
                            }
                        }
                        // The walk continues past the newly filled zone, so any later empty zone
                        // pulls the next enemy in turn.
                        zone = (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) ? zone.LeftNeighbor : zone.RightNeighbor;
                    }
                }
                // In normal mode a second magic animation plays. Each enemy's effect sprite is
                // hidden and its object name refreshed once its animation ends.
                if (!The.One.persistenceMgr.isTurboMode)
                {
                    foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                    {
                        enemyTroopSprite.effectSprite.PlayAnim("magic");
                    }
                    foreach (TroopSprite enemyTroopSprite in enemyTroopSprites)
                    {
                        while (enemyTroopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                        enemyTroopSprite.effectSprite.gameObject.SetActive(false);
                        enemyTroopSprite.RefreshGameObjectName();
                    }
                }
                break;

            case "SEND THE RESERVES!":
                // Deploys four RESERVE SOLDIER units into the chosen lane, one after another.
                Card reserveSoldierUnitCard = The.One.csvMgr.GetCard("RESERVE SOLDIER");
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID));
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID));
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID));
                yield return
                    StartCoroutine(The.One.battleMgr.battlefield.DeployTroop(reserveSoldierUnitCard, laneID));
                break;

            case "SET CHARGES!":
                // Lays up to three of the current team's land mines in the lane, each with value
                // 2. Mines are placed walking away from the current team's base, on zones that
                // lack one.
                int minesLaid = 0;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    // Blue starts at its tube and stops before YellowBase; the count check below
                    // can end the loop earlier.
                    for(int i = (int)ZoneID.BlueTube; i < (int)ZoneID.YellowBase; ++i)
                    {
                        if (minesLaid >= 3)
                        {
                            break;
                        }
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        // A zone already holding this team's mine is skipped and does not count
                        // toward the three. Zones with only an enemy mine can still receive one.
                        if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
                        {
                            zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
                            minesLaid++;
                        }
                    }
                }
                else
                {
                    // Yellow walks downward from its tube and stops before reaching BlueBase.
                    for (int i = (int)ZoneID.YellowTube; i > (int)ZoneID.BlueBase; --i)
                    {
                        if (minesLaid >= 3)
                        {
                            break;
                        }
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        if (!zone.hasLandMine[The.One.battleMgr.turnMgr.currentTeam])
                        {
                            zone.DropLandMine(The.One.battleMgr.turnMgr.currentTeam, 2);
                            minesLaid++;
                        }
                    }
                }
                // Mine processing runs only when the battlefield reports a mine to handle.
                if (The.One.battleMgr.battlefield.CheckForLandMines())
                {
                    yield return StartCoroutine(The.One.battleMgr.battlefield.ProcessLandMines());
                }
                break;

            case "SPACE DUMP":
                // Slips the SPACE GARBAGE trap card into the opponent's hand. That card's case
                // below deals 1 damage to the other commander.
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Fail);
                string spaceGarbageCardName = "SPACE GARBAGE";
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.InsertTrapCard(spaceGarbageCardName));
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.InsertTrapCard(spaceGarbageCardName));
                }
                else
                {
                    Debug.LogWarning("invalid team while executing SPACE DUMP tactic");
                }
                break;

            case "SPACE GARBAGE":
                // Deals 1 damage to the commander opposite the team now playing, waiting for it to
                // finish.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, card.cardName));
                }
                else if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1, card.cardName));
                }
                else
                {
                    Debug.LogWarning("invalid team while executing SPACE GARBAGE tactic");
                }
                break;

            case "SPORE BURST":
                // Board-wide: every mutate of either team gains 1 attack, 1 health and 1 max
                // health.
                if (mutateTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in mutateTroopSprites)
                    {
                        troopSprite.troop.attackPoints++;
                        troopSprite.card.attackPoints++;
                        troopSprite.troop.healthPoints++;
                        troopSprite.card.healthPoints++;
                        troopSprite.card.maxHealthPoints++;
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateBuff());
                        troopSprite.ShowBuffIcon();
                    }
                    // One global wait covers all the buff animations instead of a per-troop loop.
                    yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                }
                break;

            case "STRAFING RUN!":
                // Same lane pass as GUERRILLA STRIKE!, but with the strafing runner, 31 passed to
                // StartRun instead of 15, and 2 damage to each non-flying enemy hit.
                Vector3 strafingRunStartPos = Vector3.zero;
                Vector3 strafingRunEndPos = Vector3.zero;
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                    strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                }
                else
                {
                    strafingRunStartPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube].transform.position;
                    strafingRunEndPos = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube].transform.position;
                }
                strafingRunLaneRunner.StartRun(strafingRunStartPos, strafingRunEndPos, 31f);
                StartCoroutine(The.One.soundMgr.StrafingRun());
                List<TroopSprite> strafingRunTargets = new List<TroopSprite>();
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    for (int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; ++i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !zone.Occupant.card.HasAbility("FLYING") && !strafingRunTargets.Contains(zone.Occupant))
                        {
                            strafingRunTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.AdjustHealth(-2, false));
                        }
                        yield return new WaitForSeconds((strafingRunLaneRunner.AdjustedAnimLength / 19f));
                    }
                }
                else
                {
                    for (int i = (int)ZoneID.YellowTube; i >= (int)ZoneID.BlueTube; --i)
                    {
                        Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i];
                        if (zone.Occupant != null && zone.Occupant.team == enemyTeam && !zone.Occupant.card.HasAbility("FLYING") && !strafingRunTargets.Contains(zone.Occupant))
                        {
                            strafingRunTargets.Add(zone.Occupant);
                            StartCoroutine(zone.Occupant.AdjustHealth(-2, false));
                        }
                        yield return new WaitForSeconds((strafingRunLaneRunner.AdjustedAnimLength / 19f));
                    }
                }
                while (strafingRunLaneRunner.isAnimating)
                {
                    yield return null;
                }
                foreach (TroopSprite troopSprite in strafingRunTargets)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                    while (troopSprite.state == TroopSprite.State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
                foreach (TroopSprite troopSprite in strafingRunTargets)
                {
                    StartCoroutine(troopSprite.CheckForDeath());
                    yield return null;
                }
                yield return The.One.gameMgr.StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
                break;

            case "TELEPATH RECON":
                // Board-wide: every enemy loses one attack. Live and card values are each clamped
                // at 0, so a troop at 0 AP stays at 0.
                if (enemyTroopSprites.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        troopSprite.troop.attackPoints--;
                        if (troopSprite.troop.attackPoints < 0)
                        {
                            troopSprite.troop.attackPoints = 0;
                        }
                        troopSprite.card.attackPoints--;
                        if (troopSprite.card.attackPoints < 0)
                        {
                            troopSprite.card.attackPoints = 0;
                        }
                        troopSprite.UpdateApHpText();
                        StartCoroutine(troopSprite.AnimateDebuff());
                        troopSprite.ShowDebuffIcon();
                    }
                    foreach (TroopSprite troopSprite in enemyTroopSprites)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;

            case "TRANSPORT SEAL":
                // The seal is recorded as the current team's effect on the lane. Util.GetOtherTeam
                // then seals the lane against the opposing team.
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
                The.One.battleMgr.battlefield.activeEffects[laneID][The.One.battleMgr.turnMgr.currentTeam].Add(
                    "TRANSPORT SEAL");
                The.One.battleMgr.battlefield.SealLane(laneID, Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam));
                break;

            case "UNSTABLE PHASER!":
                // Lights all three lane beams for the current team; any team other than Blue uses
                // the Yellow beams.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    phasersBlue1[1].gameObject.SetActive(true);
                    phasersBlue1[2].gameObject.SetActive(true);
                    phasersBlue1[3].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(.25f);
                    phasersBlue1[1].gameObject.SetActive(false);
                    phasersBlue1[2].gameObject.SetActive(false);
                    phasersBlue1[3].gameObject.SetActive(false);
                    phasersBlue2[1].gameObject.SetActive(true);
                    phasersBlue2[2].gameObject.SetActive(true);
                    phasersBlue2[3].gameObject.SetActive(true);
                    
                }
                else
                {
                    phasersYellow1[1].gameObject.SetActive(true);
                    phasersYellow1[2].gameObject.SetActive(true);
                    phasersYellow1[3].gameObject.SetActive(true);
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.UnstablePhaser);
                    yield return new WaitForSeconds(.25f);
                    phasersYellow1[1].gameObject.SetActive(false);
                    phasersYellow1[2].gameObject.SetActive(false);
                    phasersYellow1[3].gameObject.SetActive(false);
                    phasersYellow2[1].gameObject.SetActive(true);
                    phasersYellow2[2].gameObject.SetActive(true);
                    phasersYellow2[3].gameObject.SetActive(true);
                }

                // The current team's own commander takes 1 damage first, and this is awaited.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(1,card.cardName));
                    // The enemy commander takes 4 only if the player's commander still has health
                    // above zero.
                    if (The.One.battleMgr.CommanderBlue.currentHp > 0)
                    {
                        yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(4, card.cardName));
                    }
                }
                else
                {
                    yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(1, card.cardName));
                    if (The.One.battleMgr.CommanderYellow.currentHp > 0)
                    {
                        yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(4, card.cardName));
                    }
                }
                // Beams are hidden after both damage coroutines have finished.
                deactivateAllPhasers();
                break;

            case "VOLATILE BLOOD!":
                // Every troop in the lane, friendly or enemy, gains SELF DESTRUCT with value 3.
                if (troopSpritesInLane.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
                    foreach (TroopSprite troopSprite in troopSpritesInLane)
                    {
                        troopSprite.card.AddAbility("SELF DESTRUCT", 3);
                        // In turbo mode the magic animation is skipped but the icon still shows.
                        if (!The.One.persistenceMgr.isTurboMode)
                        {
                            StartCoroutine(troopSprite.AnimateMagic());
                        }
                        troopSprite.ShowBuffIcon();
                    }
                    // Only friendly troops in the lane are awaited; enemy animations may still be
                    // running when the case ends.
                    foreach (TroopSprite troopSprite in friendlyTroopSpritesInLane)
                    {
                        while (troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
                break;
        }
		
        // With no lane chosen the log omits the lane; otherwise it names it.
        if (laneID == LaneID.LENGTH)
        {
            The.One.logMgr.Game(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName);
        }
        else
        {
            The.One.logMgr.Game(The.One.battleMgr.turnMgr.currentTeam + " used " + card.cardName + " on lane " + laneID);   
        }
        // Medal, score, tutorial, save and re-enable steps run only on Blue's turn.
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            The.One.medalMgr.CardSuccessfullyUsedEventHandler(card);
            The.One.battleMgr.scoreMgr.CardSuccessfullyUsedEventHandler(card);
            // The game in progress is saved only outside the tutorial, and tutorial handlers are
            // told only during it.
            if (The.One.gameMgr.isTutorial)
            {
                The.One.battleMgr.tutorialMgr.CardSuccessfullyUsedEventHandler(card);
            }
            if (!The.One.gameMgr.isTutorial)
            {
                The.One.persistenceMgr.SaveGameInProgress();
            }
            // Skipped in the on-rails tutorial. Otherwise the calculator numerals and the cards in
            // cardHand are re-enabled, plus the dashboard during Deployment.
            if (!The.One.gameMgr.isOnRailsTutorial)
            {
                if (The.One.battleMgr.turnMgr.phase == TurnManager.Phase.Deployment)
                {
                    The.One.battleMgr.dashboard.EnableAll();
                }
                The.One.battleMgr.calcLogic.EnableAllNumerals();
                The.One.battleMgr.cardHand.EnableAllCards();
            }

        }
    }

	/// <summary>
	/// Hides all twelve beams but, unlike Reset, stops no coroutines and leaves the orbital phaser
	/// sprite alone.
	/// </summary>
	private void deactivateAllPhasers()
	{
		phasersBlue1[1].gameObject.SetActive(false);
        phasersBlue1[2].gameObject.SetActive(false);
        phasersBlue1[3].gameObject.SetActive(false);
        phasersBlue2[1].gameObject.SetActive(false);
        phasersBlue2[2].gameObject.SetActive(false);
        phasersBlue2[3].gameObject.SetActive(false);
        phasersYellow1[1].gameObject.SetActive(false);
        phasersYellow1[2].gameObject.SetActive(false);
        phasersYellow1[3].gameObject.SetActive(false);
        phasersYellow2[1].gameObject.SetActive(false);
        phasersYellow2[2].gameObject.SetActive(false);
        phasersYellow2[3].gameObject.SetActive(false);
	}
}
