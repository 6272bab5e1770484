/*
 * Runs the three-lane board of a turn-based troop battle, one zone row per lane from BlueTube to
 * YellowTube. Awake builds the per-lane containers, and Start wires zone neighbors before isReady
 * is set. During a turn, troops are deployed with DeployTroop or DeployPhalanx, then AdvanceTroops
 * moves them. When not in the on-rails tutorial, AdvanceTroops hands off to the turn manager's
 * pushing phase. ResolvePushings then starts DoCombats, which ends by calling EndCombatPhase.
 * Land-mine checks run after every movement step. SaveState and RestoreState write and read the
 * board through string keys of the form "L<lane>Z<zone>". activeEffects, the tube-seal covers and
 * the casualty list are the state shared across these steps.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class Battlefield : MonoBehaviour
{
    #region Public
    /// <summary>
    /// Scene reference that holds zoneDict, the lane-by-zone lookup every method here reads.
    /// </summary>
    public BattleLanes battleLanes;
    public GameObject troopBucketGO;
    /// <summary>
    /// Six inspector-assigned covers, one per team and lane. A cover is shown while that team is
    /// sealed out of that lane; see SealLane and TurnStartedEventHandler.
    /// </summary>
    public GameObject tubeSealBlueLaneA;
    public GameObject tubeSealBlueLaneB;
    public GameObject tubeSealBlueLaneC;
    public GameObject tubeSealYellowLaneA;
    public GameObject tubeSealYellowLaneB;
    public GameObject tubeSealYellowLaneC;
    #endregion

    #region Private
    /// <summary>
    /// Effect names per lane and per team. A "TRANSPORT SEAL" entry in one team's list means the
    /// other team is sealed in that lane. A team's lists are emptied at the start of its own turn,
    /// so a seal lasts until the sealing team plays again.
    /// </summary>
    private Dictionary<LaneID, Dictionary<Team, List<string>>> _activeEffects =
        new Dictionary<LaneID, Dictionary<Team, List<string>>>();
    /// <summary>
    /// Filled elsewhere during an attack and read by ProcessAttacker to find troops to heal.
    /// ProcessAttacker replaces it with an empty list after each attacker.
    /// </summary>
    private List<TroopSprite> _casualties = new List<TroopSprite>();
    #endregion

    #region Properties
    public Dictionary<LaneID, Dictionary<Team, List<string>>> activeEffects
    {
        get { return _activeEffects; }
        set { _activeEffects = value; }
    }
    public List<TroopSprite> casualties
    {
        get { return _casualties; }
        set { _casualties = value; }
    }
    #endregion

    #region Properties+
    /// <summary>
    /// Per lane, the engaged troops of both teams. DoCombats rebuilds a lane's list at the start of
    /// that lane's combat.
    /// </summary>
    public Dictionary<LaneID, List<TroopSprite>> validTargets { get; set; }
    /// <summary>
    /// False from Awake until Start has connected every zone's neighbors.
    /// </summary>
    public bool isReady { get; set; }
    #endregion

    #region Internal
    /// <summary>
    /// Creates every container once, so later code can index any lane/team pair without checking
    /// for the key.
    /// </summary>
    public void Awake()
    {
        isReady = false;

        // Walks the LaneID values from A to C inclusive, which assumes the three lanes are
        // consecutive enum values. The same pattern appears throughout the class.
        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            _activeEffects[(LaneID)i] = new Dictionary<Team, List<string>>();
            _activeEffects[(LaneID)i][Team.BlueTeam] = new List<string>();
            _activeEffects[(LaneID)i][Team.YellowTeam] = new List<string>();
        }

        validTargets = new Dictionary<LaneID, List<TroopSprite>>();
        validTargets[LaneID.A] = new List<TroopSprite>();
        validTargets[LaneID.B] = new List<TroopSprite>();
        validTargets[LaneID.C] = new List<TroopSprite>();

        // All seal covers start hidden; SealLane is the only place here that shows one.
        tubeSealBlueLaneA.SetActive(false);
        tubeSealBlueLaneB.SetActive(false);
        tubeSealBlueLaneC.SetActive(false);
        tubeSealYellowLaneA.SetActive(false);
        tubeSealYellowLaneB.SetActive(false);
        tubeSealYellowLaneC.SetActive(false);
    }

    /// <summary>
    /// Runs after every Awake, so each zone's neighbor links exist before any traversal through
    /// RightNeighbor or LeftNeighbor.
    /// </summary>
    public void Start()
    {
        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            for (int j = (int)ZoneID.BlueTube; j <= (int)ZoneID.YellowTube; j++)
            {
                battleLanes.zoneDict[(LaneID)i][(ZoneID)j].DetectNeighbors();
            }
        }

        isReady = true;
    }

    /// <summary>
    /// Stops this component's coroutines first, so no half-finished deploy, push or combat keeps
    /// touching the board after the containers are replaced. The lane dictionaries from Awake are
    /// kept, and only their team lists are swapped for new ones.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();

        battleLanes.Reset();

        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            _activeEffects[(LaneID)i][Team.BlueTeam] = new List<string>();
            _activeEffects[(LaneID)i][Team.YellowTeam] = new List<string>();
        }

        tubeSealBlueLaneA.SetActive(false);
        tubeSealBlueLaneB.SetActive(false);
        tubeSealBlueLaneC.SetActive(false);
        tubeSealYellowLaneA.SetActive(false);
        tubeSealYellowLaneB.SetActive(false);
        tubeSealYellowLaneC.SetActive(false);

        validTargets = new Dictionary<LaneID, List<TroopSprite>>();
        validTargets[LaneID.A] = new List<TroopSprite>();
        validTargets[LaneID.B] = new List<TroopSprite>();
        validTargets[LaneID.C] = new List<TroopSprite>();
    }

    /// <summary>
    /// Writes the board under fixed tags. RestoreState must read the same tags, and it reads the
    /// per-troop "bf-tabv-" tags for every troop key saved here.
    /// </summary>
    public void SaveState(ES2Writer writer)
    {
        // active effects
        writer.Write<string>(_activeEffects[LaneID.A][Team.BlueTeam], "bf-efba");
        // One list per lane and team. RestoreState reads these back into the same slots and
        // re-shows the seal covers from them.
        writer.Write<string>(_activeEffects[LaneID.B][Team.BlueTeam], "bf-efbb");
        writer.Write<string>(_activeEffects[LaneID.C][Team.BlueTeam], "bf-efbc");

        writer.Write<string>(_activeEffects[LaneID.A][Team.YellowTeam], "bf-efya");
        writer.Write<string>(_activeEffects[LaneID.B][Team.YellowTeam], "bf-efyb");
        writer.Write<string>(_activeEffects[LaneID.C][Team.YellowTeam], "bf-efyc");

        // land mines (active over deployment and first advancement, so save,
        // the duration is stored and is less than 2 turns)
        Dictionary<string, int> zoneLandMineTeams = new Dictionary<string, int>();
        // Mine data is keyed by zone. For example, lane value 1 and zone value 3 give "L1Z3".
        Dictionary<string, int> zoneLandMineDamages = new Dictionary<string, int>();
        for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            // Visits every zone of the lane; the descending order has no effect on the result
            // because each key is written independently.
            for (int zone = (int)ZoneID.YellowTube; zone >= (int)ZoneID.BlueTube; zone--)
            {
                string key = "L" + lane + "Z" + zone;
                Zone z = battleLanes.zoneDict[(LaneID)lane][(ZoneID)zone];

                // A zone keeps one damage value. If both teams have a mine there, the same damage
                // is stored once under that key.
                if (z.hasLandMine[Team.BlueTeam] || z.hasLandMine[Team.YellowTeam])
                {
                    zoneLandMineDamages[key] = z.mineDamage;
                }

                // The else-if means a zone mined by both teams is recorded as blue only, so the
                // yellow mine is not restored.
                if (z.hasLandMine[Team.BlueTeam])
                {
                    zoneLandMineTeams[key] = (int)Team.BlueTeam;
                }
                else if (z.hasLandMine[Team.YellowTeam])
                {
                    zoneLandMineTeams[key] = (int)Team.YellowTeam;
                }
            }
        }
        writer.Write<string, int>(zoneLandMineTeams, "bf-zlmt");
        writer.Write<string, int>(zoneLandMineDamages, "bf-zlmd");
        
        // troops
        Dictionary<string, string> troopZoneGONames = new Dictionary<string, string>(); // temporary
        // Parallel dictionaries sharing one zone key per troop. A troop occupying two zones is
        // stored only under the key of its own zone field.
        Dictionary<string, string> troopZoneCardNames = new Dictionary<string, string>();
        Dictionary<string, int> troopZoneTeams = new Dictionary<string, int>();
        Dictionary<string, int> troopZoneAPs = new Dictionary<string, int>();
        Dictionary<string, int> troopZoneHPs = new Dictionary<string, int>();
        Dictionary<string, bool> troopZoneStuns = new Dictionary<string, bool>();
        Dictionary<string, bool> troopZoneBuffs = new Dictionary<string, bool>();
        Dictionary<string, bool> troopZoneDebuffs = new Dictionary<string, bool>();
        // If two sprites report the same zone, the later one overwrites the earlier one's entries
        // under that key.
        foreach (TroopSprite troop in The.One.gameMgr.allTroopSprites)
        {
            string key = "L" + (int)troop.zone.LaneID + "Z" + (int)troop.zone.ZoneID;

            troopZoneGONames[key] = troop.gameObject.name;
            // Saves the card code rather than the card, so RestoreState rebuilds the card through
            // csvMgr.GetCard and then reapplies the saved values.
            troopZoneCardNames[key] = troop.card.code;
            troopZoneTeams[key] = (int)troop.team;
            troopZoneAPs[key] = troop.troop.attackPoints;
            troopZoneHPs[key] = troop.troop.healthPoints;
            troopZoneStuns[key] = troop.isStunned;
            // Buff and debuff are saved as whether the icon object is currently visible, not as an
            // amount. Restore only re-shows the icons.
            troopZoneBuffs[key] = troop.aphpBuffIconSprite.gameObject.activeInHierarchy;
            troopZoneDebuffs[key] = troop.aphpDebuffIconSprite.gameObject.activeInHierarchy;

            // Each troop's ability values get their own tag, because the nested dictionary cannot
            // sit inside the flat key-to-value maps above.
            writer.Write<string, int>(troop.card.abilityValues, "bf-tabv-" + key);
        }

        writer.Write<string, string>(troopZoneGONames, "bf-tgon"); // temporary
        writer.Write<string, string>(troopZoneCardNames, "bf-tcdn");
        writer.Write<string, int>(troopZoneTeams, "bf-ttms");
        writer.Write<string, int>(troopZoneAPs, "bf-taps");
        writer.Write<string, int>(troopZoneHPs, "bf-thps");
        writer.Write<string, bool>(troopZoneStuns, "bf-tstn");
        writer.Write<string, bool>(troopZoneBuffs, "bf-tbuf");
        writer.Write<string, bool>(troopZoneDebuffs, "bf-tdbf");
    }

    /// <summary>
    /// Expects the board to be empty and the containers to exist, as after Reset. It rebuilds
    /// effects, seals, mines, then troops, placing each troop with PlaceTroop and overwriting its
    /// stats from the saved dictionaries.
    /// </summary>
    public void RestoreState(ES2Reader reader)
    {
        // active effects
        _activeEffects[LaneID.A][Team.BlueTeam] = reader.ReadList<string>("bf-efba");
        _activeEffects[LaneID.B][Team.BlueTeam] = reader.ReadList<string>("bf-efbb");
        _activeEffects[LaneID.C][Team.BlueTeam] = reader.ReadList<string>("bf-efbc");

        _activeEffects[LaneID.A][Team.YellowTeam] = reader.ReadList<string>("bf-efya");
        _activeEffects[LaneID.B][Team.YellowTeam] = reader.ReadList<string>("bf-efyb");
        _activeEffects[LaneID.C][Team.YellowTeam] = reader.ReadList<string>("bf-efyc");

        // Re-shows seal covers from the restored effects. A seal listed under team T covers the
        // other team's tube in that lane, which matches what IsLaneSealed checks.
        for (int team = (int)Team.BlueTeam; team <= (int)Team.YellowTeam; team++)
        {
            for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
            {
                if (_activeEffects[(LaneID)lane][(Team)team].Contains("TRANSPORT SEAL"))
                {
                    SealLane((LaneID)lane, Util.GetOtherTeam((Team)team));
                }
            }
        }

        // land mines
        Dictionary<string, int> zoneLandMineTeams = reader.ReadDictionary<string, int>("bf-zlmt");
        // These two maps are read without a TagExists check, so a save missing either tag fails
        // here.
        Dictionary<string, int> zoneLandMineDamages = reader.ReadDictionary<string, int>("bf-zlmd");

        // troops
        Dictionary<string, string> troopZoneGONames = reader.ReadDictionary<string, string>("bf-tgon"); // temporary
        Dictionary<string, string> troopZoneCardNames = reader.ReadDictionary<string, string>("bf-tcdn");
        Dictionary<string, int> troopZoneTeams = reader.ReadDictionary<string, int>("bf-ttms");
        Dictionary<string, int> troopZoneAPs = reader.ReadDictionary<string, int>("bf-taps");
        Dictionary<string, int> troopZoneHPs = reader.ReadDictionary<string, int>("bf-thps");
        Dictionary<string, bool> troopZoneStuns = reader.ReadDictionary<string, bool>("bf-tstn");

        Dictionary<string, bool> troopZoneBuffs = new Dictionary<string, bool>();
        // Buff and debuff tags are optional. If either is absent, an empty map is used and no
        // icons are shown.
        if (reader.TagExists("bf-tbuf"))
        {
            troopZoneBuffs = reader.ReadDictionary<string, bool>("bf-tbuf");
        }

        Dictionary<string, bool> troopZoneDebuffs = new Dictionary<string, bool>();
        if (reader.TagExists("bf-tdbf"))
        {
            troopZoneDebuffs = reader.ReadDictionary<string, bool>("bf-tdbf");
        }

        // place the land mines and troops on the battlefield
        for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            // blue land mines and troops, left to right
            for (int zone = (int)ZoneID.YellowTube; zone >= (int)ZoneID.BlueTube; zone--)
            {
                // Blue pass: zone values are visited from YellowTube down to BlueTube, and only
                // blue-owned mines and troops are placed.
                string key = "L" + lane + "Z" + zone;

                // land mines
                if (zoneLandMineDamages.ContainsKey(key) && 
                    zoneLandMineTeams.ContainsKey(key) &&
                    zoneLandMineTeams[key] == (int)Team.BlueTeam)
                {
                    // A mine is placed only when both its damage and its team were saved under the
                    // key and the team is blue.
                    Zone z = battleLanes.zoneDict[(LaneID)lane][(ZoneID)zone];
                    z.DropLandMine(Team.BlueTeam, zoneLandMineDamages[key]);
                }

                // troops
                if (troopZoneGONames.ContainsKey(key) &&
                    troopZoneTeams.ContainsKey(key) && 
                    troopZoneTeams[key] == (int)Team.BlueTeam)
                {
                    // PlaceTroop deploys instantly and returns the sprite at once. The fields
                    // below are then overwritten with the saved attack and health.
                    TroopSprite troop = PlaceTroop(
                        (Team)troopZoneTeams[key], 
                        The.One.csvMgr.GetCard(troopZoneCardNames[key]), 
                        (LaneID)lane, 
                        (ZoneID)zone);

                    // For blue troops, both the card and the live troop values are set, and the
                    // text is refreshed to show them.
                    troop.card.attackPoints = troopZoneAPs[key];
                    troop.card.healthPoints = troopZoneHPs[key];

                    troop.troop.attackPoints = troopZoneAPs[key];
                    troop.troop.healthPoints = troopZoneHPs[key];

                    troop.UpdateApHpText();
                    // Every restored troop key must have its own "bf-tabv-" tag, written by
                    // SaveState in the same loop as the troop.
                    troop.card.abilityValues =
                        reader.ReadDictionary<string, int>("bf-tabv-" + key);

                    if (troopZoneBuffs.ContainsKey(key) && troopZoneBuffs[key])
                    {
                        troop.ShowBuffIcon();
                    }
                    if (troopZoneDebuffs.ContainsKey(key) && troopZoneDebuffs[key])
                    {
                        troop.ShowDebuffIcon();
                    }
                    // Unlike the buff maps, stuns are indexed directly, so every troop key must
                    // have a stun entry.
                    if (troopZoneStuns[key])
                    {
                        troop.StartCoroutine(troop.Stun(false));
                    }
                }
            }

            // yellow land mines and troops, right to left
            for (int zone = (int)ZoneID.BlueTube; zone <= (int)ZoneID.YellowTube; zone++)
            {
                // Yellow pass: zone values are visited upward from BlueTube to YellowTube.
                string key = "L" + lane + "Z" + zone;

                // land mines
                if (zoneLandMineDamages.ContainsKey(key) &&
                    zoneLandMineTeams.ContainsKey(key) &&
                    zoneLandMineTeams[key] == (int)Team.YellowTeam)
                {
                    Zone z = battleLanes.zoneDict[(LaneID)lane][(ZoneID)zone];
                    z.DropLandMine(Team.YellowTeam, zoneLandMineDamages[key]);
                }

                // troops
                if (troopZoneGONames.ContainsKey(key) &&
                    troopZoneTeams.ContainsKey(key) &&
                    troopZoneTeams[key] == (int)Team.YellowTeam)
                {
                    // For yellow troops, the saved health and attack are put on the card before
                    // PlaceTroop, so the deploy starts from the saved values.
                    Card card = The.One.csvMgr.GetCard(troopZoneCardNames[key]);
                    card.healthPoints = troopZoneHPs[key];
                    card.attackPoints = troopZoneAPs[key];

                    TroopSprite troop = PlaceTroop(
                        (Team)troopZoneTeams[key],
                        card,
                        (LaneID)lane,
                        (ZoneID)zone);

                    troop.card.abilityValues =
                        reader.ReadDictionary<string, int>("bf-tabv-" + key);

                    if (troopZoneBuffs.ContainsKey(key) && troopZoneBuffs[key])
                    {
                        troop.ShowBuffIcon();
                    }
                    if (troopZoneDebuffs.ContainsKey(key) && troopZoneDebuffs[key])
                    {
                        troop.ShowDebuffIcon();
                    }
                    if (troopZoneStuns[key])
                    {
                        troop.StartCoroutine(troop.Stun(false));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the given team's troops in a lane; it is the same call as GetTroopsInLane.
    /// </summary>
    public List<TroopSprite> GetFriendlyTroopsInLane(LaneID laneID,
                                    Team team,
                                    Troop.Type type = Troop.Type.None,
                                    CardRole role = CardRole.None)
    {
        return GetTroopsInLane(laneID, team, type, role);
    }

    /// <summary>
    /// Returns the opposing team's troops; for example, passing BlueTeam yields the yellow troops.
    /// </summary>
    public List<TroopSprite> GetEnemyTroopsInLane(LaneID laneID,
                                    Team team,
                                    Troop.Type type = Troop.Type.None,
                                    CardRole role = CardRole.None)
    {
        return GetTroopsInLane(
            laneID,
            Util.GetOtherTeam(team),
            type,
            role);
    }

    /// <summary>
    /// Scans the lane from BlueTube to YellowTube. The Contains check keeps a troop that spans two
    /// zones from being added twice. Passing None for type or role turns that filter off.
    /// </summary>
    public List<TroopSprite> GetTroopsInLane(LaneID laneID,
                                    Team team,
                                    Troop.Type type = Troop.Type.None,
                                    CardRole role = CardRole.None)
    {
        List<TroopSprite> troopsInLane = new List<TroopSprite>();

        for (int z = (int)ZoneID.BlueTube; z <= (int)ZoneID.YellowTube; z++)
        {
            Zone zone = battleLanes.zoneDict[laneID][(ZoneID)z];

            TroopSprite occupant = zone.Occupant;
            if (occupant != null 
                && !troopsInLane.Contains(occupant))
            {
                if (occupant.team == team)
                {
                    if (type == Troop.Type.None 
                        || occupant.card.troopType == type)
                    {
                        if (role == CardRole.None 
                            || occupant.card.role == role)
                        {
                            troopsInLane.Add(occupant);
                        }
                    }
                }
            }
        }

        return troopsInLane;
    }

    /// <summary>
    /// Unfiltered version: every distinct occupant of the lane from BlueTube upward, of either
    /// team.
    /// </summary>
    public List<TroopSprite> GetTroopsInLane(LaneID laneID)
    {
        List<TroopSprite> troopsInLane = new List<TroopSprite>();

        for (int z = (int)ZoneID.BlueTube; z <= (int)ZoneID.YellowTube; z++)
        {
            Zone zone = battleLanes.zoneDict[laneID][(ZoneID)z];

            TroopSprite occupant = zone.Occupant;
            if (occupant != null
                && !troopsInLane.Contains(occupant))
            {
                troopsInLane.Add(occupant);
            }
        }

        return troopsInLane;
    }

    /// <summary>
    /// Picks the enemy of the current team with the lowest health, or null if the lane has none.
    /// Because the comparison is strict, a tie keeps the troop found first, which is the one
    /// nearest BlueTube.
    /// </summary>
    public TroopSprite GetWeakestEnemyInLane(LaneID laneID)
    {
        TroopSprite weakestEnemy = null;

        List<TroopSprite> enemies = GetEnemyTroopsInLane(laneID,
            The.One.battleMgr.turnMgr.currentTeam);

        foreach (TroopSprite enemy in enemies)
        {
            if (weakestEnemy == null 
                || enemy.troop.healthPoints < weakestEnemy.troop.healthPoints)
            {
                weakestEnemy = enemy;
            }
        }

        return weakestEnemy;
    }

    /// <summary>
    /// Collects occupants whose card reports the ability. A troop with a null card is logged and
    /// skipped instead of throwing.
    /// </summary>
    public List<TroopSprite> GetTroopsInLaneWithAbility(LaneID laneID,
                                                        string abilityName)
    {
        List<TroopSprite> troopsInLane = new List<TroopSprite>();

        for (int z = (int)ZoneID.BlueTube; z <= (int)ZoneID.YellowTube; z++)
        {
            Zone zone = battleLanes.zoneDict[laneID][(ZoneID)z];

            TroopSprite occupant = zone.Occupant;
            if (occupant != null && !troopsInLane.Contains(occupant))
            {
                if (occupant.card != null)
                {
                    if (occupant.card.HasAbility(abilityName))
                    {
                        troopsInLane.Add(occupant);
                    }
                }
                else
                {
                    Debug.LogWarning(
                        occupant.name + 
                        " with null card in lane " + laneID + 
                        " zone " + (ZoneID)z);
                }
            }
        }

        return troopsInLane;
    }

    /// <summary>
    /// A lane is unsealed for a team when the other team's effect list for that lane lacks
    /// "TRANSPORT SEAL".
    /// </summary>
    public List<LaneID> GetUnsealedLanes(Team team)
    {
        List<LaneID> unsealedLanes = new List<LaneID>();

        for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            if (!_activeEffects[(LaneID)lane]
                [Util.GetOtherTeam(team)].Contains("TRANSPORT SEAL"))
            {
                unsealedLanes.Add((LaneID)lane);
            }
        }

        return unsealedLanes;
    }

    /// <summary>
    /// Checks the other team's effects, because a seal is stored under the team that cast it.
    /// </summary>
    public bool IsLaneSealed(Team team, LaneID laneID)
    {
        return _activeEffects[laneID][Util.GetOtherTeam(team)].
            Contains("TRANSPORT SEAL");
    }

    /// <summary>
    /// Deploys the card into lanes A to C, skipping any lane sealed for the current team. It waits
    /// for deploys and effects, then reports success to the managers.
    /// </summary>
    public IEnumerator DeployPhalanx(Card card)
    {
        // One DeployTroop per lane that is not sealed for the current team, one lane after
        // another.
        for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            if (!IsLaneSealed(
                    The.One.battleMgr.turnMgr.currentTeam, 
                    (LaneID)lane))
            {
                // Each lane's deploy finishes, including any tube clearing and mine checks, before
                // the next lane starts.
                yield return StartCoroutine(DeployTroop(card, (LaneID)lane));
            }
        }

        // wait for all the troops to stop being deployed...
        yield return
            StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopDeploying());

        // wait for all the effect animations to end...
        yield return
            StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        // was the card deployed by the player?
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            // play was successful, update affects the player
            The.One.battleMgr.calcLogic.
                CardSuccessfullyUsedEventHandler(card);
            // These three success handlers run only on blue turns. The tutorial handler below runs
            // on either team's turn.
            The.One.medalMgr.
                CardSuccessfullyUsedEventHandler(card);
            The.One.battleMgr.scoreMgr.
                CardSuccessfullyUsedEventHandler(card);
        }

        if (The.One.gameMgr.isTutorial)
        {
            The.One.battleMgr.tutorialMgr.
                CardSuccessfullyUsedEventHandler(card);
        }
    }

    /// <summary>
    /// Instant placement used by RestoreState. It takes a pooled sprite, sets its team, and starts
    /// Deploy with its third argument set to true. The sprite is returned without waiting for that
    /// coroutine.
    /// </summary>
    public TroopSprite PlaceTroop(Team team, Card card, LaneID laneID, ZoneID zoneID)
    {
        // Pooled objects are reused, so the team must be set before Deploy runs.
        GameObject troopGO = The.One.troopPool.Pop();
        TroopSprite troopSprite = troopGO.GetComponent<TroopSprite>();
        Zone zone = battleLanes.zoneDict[laneID][zoneID];
        troopSprite.team = team;
        StartCoroutine(troopSprite.Deploy(card, zone, true));
        return troopSprite;
    }

    /// <summary>
    /// Deploys one troop, or the SQUAD ability value's count of troops, at the current team's
    /// deployment zone in a lane. It clears the zone first by squashing the opponent's tube
    /// occupant and shoving occupants, then runs mine checks before each troop's Deploy. It saves
    /// the game afterwards when not in the tutorial.
    /// </summary>
    public IEnumerator DeployTroop(Card card, LaneID laneID)
    {
        int deployHowMany = 1;
        if (card.HasAbility("SQUAD"))
        {
            // SQUAD's stored value is the number of copies; for example, a value of 3 runs the
            // loop below three times.
            deployHowMany = card.abilityValues["SQUAD"];
        }

        Zone deploymentZone =
            UtilBattlefield.GetDeploymentZone(
                laneID, 
                The.One.battleMgr.turnMgr.currentTeam);

        // The second zone lies one step toward the enemy: the right neighbor for blue and the left
        // neighbor for yellow. Two-zone cards are deployed onto this zone.
        Zone secondZone =
            The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ?
            deploymentZone.RightNeighbor : deploymentZone.LeftNeighbor;

        for (int i = 0; i < deployHowMany; i++)
        {
            // is the deployment zone free for troop deployment?
            bool deploymentZoneClear = false;
            // Repeats until the needed zones are free. Each pass may squash a troop and always
            // shoves one occupant, then waits for movement to finish before checking again.
            while (!deploymentZoneClear)
            {
                deploymentZoneClear = !deploymentZone.IsOccupied;

                // if this is a two-spot card, make sure the second zone is clear
                if (deploymentZoneClear && card.troopSize == 2)
                {
                    deploymentZoneClear = !secondZone.IsOccupied;
                }

                if (deploymentZoneClear)
                {
                    break;
                }
                else
                {
                    // advance the tube yellow or blue
                    Zone crushyZone = battleLanes.zoneDict[laneID][ZoneID.BlueTube];
                    // The zone to squash is the opponent's tube: YellowTube when blue deploys,
                    // BlueTube when yellow deploys.
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                    {
                        crushyZone = battleLanes.zoneDict[laneID][ZoneID.YellowTube];
                    }

                    ZoneID ignoreZone = ZoneID.YellowBase; // don't care what this is init'd to
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                    {
                        ignoreZone = ZoneID.BlueBase;
                    }

                    // if we are deploying a two unit squad card, make sure to ignore both
                    // affected zones
                    if (card.troopSize == 2)
                    {
                        // For a two-zone card, the deployment zone replaces the team's base as the
                        // zone that IsLaneFull is told to ignore.
                        ignoreZone = deploymentZone.ZoneID;
                    }

                    // squash the tube zone occupant
                    if (UtilBattlefield.IsLaneFull(laneID, ignoreZone) &&
                        crushyZone.IsOccupied)
                    {
                        // Squashing sets health to zero directly instead of applying damage, then
                        // plays the death animation before shoving.
                        crushyZone.Occupant.troop.healthPoints = 0;
                        crushyZone.Occupant.UpdateApHpText();
                        crushyZone.Occupant.StopShouting();

                        // This counter goes up on every squash here, whichever team is deploying.
                        The.One.medalMgr.squashedUnitsYellowTotal++;

                        yield return
                            StartCoroutine(crushyZone.Occupant.AnimateDeath());
                    }

                    // wait for all effect animations to end...
                    yield return
                        StartCoroutine(
                                The.One.gameMgr.WaitForAllTroopEffectAnims());

                    // if the desired zone is occupied by a non-deploying squad member,
                    // it should GTFO of the way to make room
                    if (card.troopSize == 2 && secondZone.IsOccupied)
                    {
                        // Occupants of the current team step forward out of the way; enemies are
                        // pushed back. The Advance and Retreat calls are given true.
                        if (secondZone.Occupant.team ==
                            The.One.battleMgr.turnMgr.currentTeam)
                        {
                            secondZone.Occupant.Advance(true);
                        }
                        else
                        {
                            secondZone.Occupant.Retreat(true);
                        }
                    }
                    else if (deploymentZone.IsOccupied)
                    {
                        if (deploymentZone.Occupant.team ==
                            The.One.battleMgr.turnMgr.currentTeam)
                        {
                            deploymentZone.Occupant.Advance(true);
                        }
                        else
                        {
                            deploymentZone.Occupant.Retreat(true);
                        }
                    }

                    // wait for all the troops to stop being deployed...
                    yield return
                        StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());
                }
            }

            // check for land mines?
            if (CheckForLandMines())
            {
                yield return StartCoroutine(ProcessLandMines());
            }

            // Pooled sprite: the team is set before Deploy, as in PlaceTroop, but here Deploy is
            // given false and awaited.
            GameObject troopGO = The.One.troopPool.Pop();
            TroopSprite troopSprite = troopGO.GetComponent<TroopSprite>();
            troopSprite.team = The.One.battleMgr.turnMgr.currentTeam;

            // within this method, the deployment byproducts will be set off
            if (card.troopSize == 2)
            {
                yield return
                    StartCoroutine(troopSprite.Deploy(card, secondZone, false));
            }
            else
            {
                yield return
                    StartCoroutine(troopSprite.Deploy(card, deploymentZone, false));
            }
        }

        // wait for all effect animations to end...
        yield return
            StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());

        // save
        if (!The.One.gameMgr.isTutorial)
        {
            The.One.persistenceMgr.SaveGameInProgress();
        }
    }

    /// <summary>
    /// For each lane, gathers engaged targets, the current team's attackers and the enemy's counter
    /// strikers, then resolves counter strikes before normal attacks. When all lanes are done, it
    /// ends the combat phase.
    /// </summary>
    public IEnumerator DoCombats()
    {
        for(int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            validTargets[(LaneID)lane] = new List<TroopSprite>();

            // FIND THE TROOPS WHO ARE ENGAGED
            ZoneID startZoneID =
                The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.BlueTube : ZoneID.YellowTube;
            Zone zone = battleLanes.zoneDict[(LaneID)lane][startZoneID];
            while (zone != null)
            {
                if (zone.IsOccupied && zone.Occupant.isEngaged
                    && !validTargets[(LaneID)lane].Contains(zone.Occupant))
                {
                    validTargets[(LaneID)lane].Add(zone.Occupant);
                }

                zone =
                    The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ?
                    zone.RightNeighbor : zone.LeftNeighbor;
            }

            // FIND THE ATTACKERS
            List<TroopSprite> attackers = new List<TroopSprite>();
            startZoneID =
                The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.BlueTube : ZoneID.YellowTube;
            zone = battleLanes.zoneDict[(LaneID)lane][startZoneID];
            while (zone != null)
            {
                if (zone.ContainsFriendly(The.One.battleMgr.turnMgr.currentTeam)
                    && !attackers.Contains(zone.Occupant))
                {
                    // A friendly troop attacks if it is engaged or if it can attack the enemy base
                    // without being engaged.
                    if (zone.Occupant.isEngaged ||
                        zone.Occupant.canAttackBase)
                    {
                        attackers.Add(zone.Occupant);
                    }
                }

                zone =
                    The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ?
                    zone.RightNeighbor : zone.LeftNeighbor;
            }

            // FIND COUNTER STRIKERS
            List<TroopSprite> counterStrikers = new List<TroopSprite>();
            // Counter strikers are scanned from the enemy's tube in the opposite direction: for a
            // blue turn, from YellowTube leftward.
            startZoneID =
                The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ? ZoneID.YellowTube : ZoneID.BlueTube;
            zone = battleLanes.zoneDict[(LaneID)lane][startZoneID];
            while (zone != null)
            {
                if (zone.ContainsEnemy(The.One.battleMgr.turnMgr.currentTeam)
                    && zone.Occupant.card.HasAbility("COUNTER STRIKE")
                    && !counterStrikers.Contains(zone.Occupant)
                    && zone.Occupant.isEngaged)
                {
                    counterStrikers.Add(zone.Occupant);
                }

                zone =
                    The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam ?
                    zone.LeftNeighbor : zone.RightNeighbor;
            }

            // COUNTER STRIKERS ATTACK FIRST
            for (int indexer = counterStrikers.Count - 1; indexer >= 0; indexer--)
            {
                yield return
                    StartCoroutine(
                            ProcessAttacker(counterStrikers[indexer]));
            }

            // ATTACKERS ATTACK NEXT
            for (int indexer = attackers.Count - 1; indexer >= 0; indexer--)
            {
                yield return
                    StartCoroutine(
                            ProcessAttacker(attackers[indexer]));
            }

            // wait for all effect animations to end...
            yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
        }

        // Called once, after all three lanes have resolved.
        The.One.battleMgr.turnMgr.EndCombatPhase();
    }

    /// <summary>
    /// Makes one attack and then resolves healing for troops gathered in the casualty list. A null
    /// attacker, a troop-less attacker or one with zero health does nothing.
    /// </summary>
    public IEnumerator ProcessAttacker(TroopSprite attacker)
    {
        if (attacker != null && attacker.troop != null && attacker.troop.healthPoints > 0)
        {
            // attackerss attack now
            yield return
                StartCoroutine(attacker.Attack(-1, false));

            // any healing that needs to happen?
            bool healingHappened = false;
            List<TroopSprite> healersAnimating = new List<TroopSprite>();
            // Each casualty is offered to every healer from GetHealers. The healer's ability must
            // match the casualty's type: BANDAGE for soldiers, REPAIR for vehicles, MUTATE FEEDER
            // for mutates.
            foreach (TroopSprite casualty in _casualties)
            {
                if (casualty != null && casualty.troop != null)
                {
                    // find this unit's healers
                    List<TroopSprite> healers = casualty.GetHealers();
                    foreach (TroopSprite healer in healers)
                    {
                        // Missing health; for example, a maximum of 10 and current health of 7
                        // gives 3.
                        int maxPointsHealable =
                            casualty.maxHealth - casualty.troop.healthPoints;

                        bool canHeal = false;
                        string healingAbilityName = string.Empty;
                        int healPoints = 0;

                        if (healer.card.HasAbility("BANDAGE") &&
                            casualty.card.troopType == Troop.Type.Soldier)
                        {
                            if (maxPointsHealable > 0 &&
                                healer.bandagePoints > 0)
                            {
                                canHeal = true;
                                healingAbilityName = "BANDAGE";
                                // The heal amount is the healer's whole remaining pool, and the
                                // pool is then reduced by the missing health. With a pool of 5 and
                                // 3 missing, AdjustHealth is asked for 5 and the pool drops to 2.
                                healPoints = healer.bandagePoints;
                                healer.bandagePoints -= maxPointsHealable;
                            }
                        }
                        else if (healer.card.HasAbility("REPAIR") &&
                                 casualty.card.troopType == Troop.Type.Vehicle)
                        {
                            if (maxPointsHealable > 0 &&
                                healer.repairPoints > 0)
                            {
                                canHeal = true;
                                healingAbilityName = "REPAIR";
                                healPoints = healer.repairPoints;
                                healer.repairPoints -= maxPointsHealable;
                            }
                        }
                        else if (healer.card.HasAbility("MUTATE FEEDER") &&
                                 casualty.card.troopType == Troop.Type.Mutate)
                        {
                            if (maxPointsHealable > 0 &&
                                healer.mutateFeederPoints > 0)
                            {
                                canHeal = true;
                                healingAbilityName = "MUTATE FEEDER";
                                healPoints = healer.mutateFeederPoints;
                                healer.mutateFeederPoints -= maxPointsHealable;
                            }
                        }
                        else
                        {
                            // Reached when the healer lacks the matching ability for this
                            // casualty's type, including when it holds a different healing
                            // ability.
                            Debug.LogWarning(healer.name +
                            " : healer proclaimed with no healing abilities");
                        }

                        // A pool at zero or below skips the heal. This can happen after the
                        // subtraction above drives it negative on an earlier casualty.
                        if (canHeal && healingAbilityName != string.Empty && healPoints > 0)
                        {
                            // make healer shout
                            healer.ShoutAbility(healingAbilityName);

                            // make healed troop heal up
                            StartCoroutine(
                                casualty.AdjustHealth(healPoints, false));

                            // keep track of healers
                            healersAnimating.Add(healer);

                            // audio feedback
                            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Heal);

                            // flag healing happened
                            healingHappened = true;
                        }
                    }
                }
            }

            // wait for healing and animations to complete
            foreach (TroopSprite casualty in _casualties)
            {
                // Waits on every casualty, healed or not, until its effect sprite and effect state
                // finish before moving on.
                while (casualty.effectSprite.IsAnimating())
                {
                    yield return null;
                }

                while (casualty.state == TroopSprite.State.AnimatingEffect)
                {
                    yield return null;
                }
            }

            foreach (TroopSprite healer in healersAnimating)
            {
                healer.StopShouting();
            }

            // clear casualty list
            The.One.battleMgr.battlefield.casualties = new List<TroopSprite>();

            // wait a few ticks if healing happened
            if (healingHappened)
            {
                yield return new WaitForSeconds(0.25f);
            }
        }
    }

    /// <summary>
    /// Affects both teams in the lane; the BlueTeam argument is ignored because bothTeams is true.
    /// </summary>
    public IEnumerator BuffDebuffUnits(BuffDebuffType buffDebuffType, int amount, LaneID laneID)
    {
        yield return StartCoroutine(BuffDebuffUnits(buffDebuffType, amount, laneID, Team.BlueTeam, true));
    }

    /// <summary>
    /// Applies a buff or debuff of the given amount to a team, or to both teams, in one lane, then
    /// waits for the effects to finish. A positive amount plays the buff sound; zero or negative
    /// plays the debuff sound.
    /// </summary>
    public IEnumerator BuffDebuffUnits(BuffDebuffType buffDebuffType, int amount, LaneID laneID, Team team, bool bothTeams = false)
    {
        if (amount > 0)
        {
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
        }
        else
        {
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);
        }
        

        // find the troops to affect
        List<TroopSprite> affectedTroops = new List<TroopSprite>();
        // Two-zone troops are collected once, so each troop receives the amount a single time.
        for (int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; i++)
        {
            Zone zone = battleLanes.zoneDict[laneID][(ZoneID)i];
            if (zone.Occupant != null)
            {
                if (zone.Occupant.team == team || bothTeams)
                {
                    if (!affectedTroops.Contains(zone.Occupant))
                    {
                        affectedTroops.Add(zone.Occupant);
                    }
                }
            }
        }

        // affect the troops
        foreach (TroopSprite troop in affectedTroops)
        {
            // All troops start their effect together; the wait happens afterwards, in the loop
            // below.
            StartCoroutine(troop.BuffDebuff(buffDebuffType, amount));

            if (amount > 0)
            {
                troop.ShowBuffIcon();
            }
            else if (amount < 0)
            {
                troop.ShowDebuffIcon();
            }
        }

        // NOTE: originally, this loop was OUTSIDE and BEFORE the loop
        // above. this would cause AP to be increased and never
        // decreased back since the new value had already been
        // stored and the delta would be lost.
        foreach (TroopSprite troop in affectedTroops)
        {
            while (troop.state == TroopSprite.State.AnimatingEffect)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// On each turn, troops of the non-current team whose health is zero or less count as corpses.
    /// Every living VAMPIRIC troop of the opposing team gains one max HP and one HP per corpse. For
    /// example, two dead yellow troops on a blue turn give each blue vampire +2.
    /// </summary>
    public IEnumerator CheckForScavengers(LaneID laneID)
    {
        Dictionary<Team, List<TroopSprite>> corpses = new Dictionary<Team, List<TroopSprite>>();
        corpses[Team.BlueTeam] = new List<TroopSprite>();
        corpses[Team.YellowTeam] = new List<TroopSprite>();

        Dictionary<Team, List<TroopSprite>> vampires = new Dictionary<Team, List<TroopSprite>>();
        vampires[Team.BlueTeam] = new List<TroopSprite>();
        vampires[Team.YellowTeam] = new List<TroopSprite>();

        for (int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; i++)
        {
            TroopSprite occupant = battleLanes.zoneDict[laneID][(ZoneID)i].Occupant;
            if (occupant != null)
            {
                // Only the non-current team's dead are collected, so in practice only the current
                // team's vampires can gain here.
                if (occupant.troop.healthPoints <= 0 &&
                   occupant.team == Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam))
                {
                    if (!corpses[occupant.team].Contains(occupant))
                    {
                        corpses[occupant.team].Add(occupant);
                    }
                }
                else if (occupant.troop.healthPoints > 0 &&
                    occupant.card.HasAbility("VAMPIRIC") &&
                    !vampires[occupant.team].Contains(occupant))
                {
                    vampires[occupant.team].Add(occupant);
                }
            }
        }

        if (corpses[Team.BlueTeam].Count > 0)
        {
            foreach (TroopSprite vampireTroopSprite in
                vampires[Team.YellowTeam])
            {
                // The card's maximum rises by the corpse count before AdjustHealth runs with the
                // same count.
                vampireTroopSprite.card.maxHealthPoints +=
                    corpses[Team.BlueTeam].Count;

                The.One.logMgr.Game(vampireTroopSprite.team + " " +
                    vampireTroopSprite.name + " gained " +
                    corpses[Team.BlueTeam].Count +
                    " HP [VAMPIRIC]");

                StartCoroutine(vampireTroopSprite.AdjustHealth(
                    corpses[Team.BlueTeam].Count, false));
            }
        }

        if (corpses[Team.YellowTeam].Count > 0)
        {
            foreach (TroopSprite vampireTroopSprite in
                vampires[Team.BlueTeam])
            {
                vampireTroopSprite.card.maxHealthPoints +=
                    corpses[Team.YellowTeam].Count;

                The.One.logMgr.Game(vampireTroopSprite.team + " " +
                    vampireTroopSprite.name + " gained " +
                    corpses[Team.YellowTeam].Count +
                    " HP [VAMPIRIC]");

                StartCoroutine(vampireTroopSprite.AdjustHealth(
                    corpses[Team.YellowTeam].Count, false));
            }
        }

        // wait for all effect animations to end...
        yield return StartCoroutine(The.One.gameMgr.WaitForAllTroopEffectAnims());
    }

    /// <summary>
    /// Empties the current team's effects in every lane, which lifts the seals that team cast. It
    /// then hides the other team's covers to match.
    /// </summary>
    public void TurnStartedEventHandler()
    {
        // clear the active effect containers
        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            _activeEffects[(LaneID)i][The.One.battleMgr.turnMgr.currentTeam] = new List<string>();
        }

        // disable the tube sealing covers
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
        {
            tubeSealYellowLaneA.SetActive(false);
            tubeSealYellowLaneB.SetActive(false);
            tubeSealYellowLaneC.SetActive(false);
        }
        else
        {
            tubeSealBlueLaneA.SetActive(false);
            tubeSealBlueLaneB.SetActive(false);
            tubeSealBlueLaneC.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the current team's non-stunned troops one zone at a time. DOUBLE TIME troops first
    /// take 6 extra steps, then every troop takes 4 steps (7 in the on-rails tutorial). The method
    /// waits for movement and resolves mines after every step, so a DOUBLE TIME troop may move up
    /// to 10 times.
    /// </summary>
    public IEnumerator AdvanceTroops()
    {
        // hack: yield a frame here in case the battle mode changer this is attached to
        // has not yet updated its gameobject activity
        yield return null;

        // play a steady route stepping sound
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Marching);

        int doubleTimeAddtlDistance = 6;
        for (int i = 1; i <= doubleTimeAddtlDistance; i++)
        {
            foreach (TroopSprite troopSprite in The.One.gameMgr.allTroopSprites)
            {
                if (troopSprite != null && troopSprite.team ==
                    The.One.battleMgr.turnMgr.currentTeam
                    && !troopSprite.isStunned
                    && troopSprite.card.HasAbility("DOUBLE TIME"))
                {
                    troopSprite.ShoutAbility("DOUBLE TIME");
                    // Advance is called with false here. The explicit advances in DeployTroop and
                    // ResolvePushings pass true.
                    troopSprite.Advance(false);
                }
            }

            yield return
                StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());

            // check for land mines?
            if (CheckForLandMines())
            {
                yield return StartCoroutine(ProcessLandMines());
            }
        }

        int normalDistance = 4;
        // In the on-rails tutorial, the pushing phase below is not started and shouting is not
        // stopped.
        if (The.One.gameMgr.isOnRailsTutorial)
        {
            normalDistance = 7;
        }

        for (int i = 1; i <= normalDistance; i++)
        {
            foreach (TroopSprite troopSprite in The.One.gameMgr.allTroopSprites)
            {
                if (troopSprite != null && troopSprite.team ==
                    The.One.battleMgr.turnMgr.currentTeam
                    && !troopSprite.isStunned)
                {
                    troopSprite.Advance(false);
                }
            }

            yield return
                StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());

            // check for land mines?
            if (CheckForLandMines())
            {
                yield return StartCoroutine(ProcessLandMines());
            }
        }

        if (The.One.gameMgr.isTutorial)
        {
            The.One.battleMgr.tutorialMgr.
                AdvancementPhaseFinishedEventHandler();
        }

        if (!The.One.gameMgr.isOnRailsTutorial)
        {
            foreach (TroopSprite troopSprite in The.One.gameMgr.allTroopSprites)
            {
                if (troopSprite != null)
                {
                    troopSprite.StopShouting();
                }
            }

            // Hands control to the turn manager; from there the turn flow reaches ResolvePushings.
            The.One.battleMgr.turnMgr.BeginPushingPhase();
        }
    }

    /// <summary>
    /// Adds to running push totals and records, per lane and team, the rearmost engaged troop.
    /// Troops already in pushers are never counted again. That lets ResolvePushings call this after
    /// every push step without double counting, while its decrements stick.
    /// </summary>
    private void UpdatePushStats(ref Dictionary<LaneID, Dictionary<Team, int>> pushCounts,
        ref Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>> pushers,
        ref Dictionary<LaneID, Dictionary<Team, TroopSprite>> rearPushers)
    {
        for (int lane = (int)LaneID.A; lane <= (int)LaneID.C; lane++)
        {
            // find the troops that can push
            int left = (int)ZoneID.BlueTube;
            int right = (int)ZoneID.YellowTube;
            int inc = 1;

            // The scan runs from the current team's tube toward the other tube. It stops before
            // the zone at right, so the far tube zone itself is not scanned.
            if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
            {
                left = (int)ZoneID.YellowTube;
                right = (int)ZoneID.BlueTube;
                inc = -1;
            }

            int indexer = -1;
            for (indexer = left; indexer != right; indexer += inc)
            {
                Zone zone = battleLanes.zoneDict[(LaneID)lane][(ZoneID)indexer];

                if (zone.Occupant != null)
                {
                    TroopSprite troop = zone.Occupant;

                    if (!troop.isStunned && troop.isEngaged &&
                        !pushers[(LaneID)lane][troop.team].Contains(troop))
                    {
                        // Push strength: 1 for a Push-role card plus the PUSHBACK value. For
                        // example, a Push-role card with PUSHBACK 2 adds 3 to its team's lane
                        // total.
                        if (troop.card.role == CardRole.Push ||
                            troop.card.HasAbility("PUSHBACK"))
                        {
                            int troopPushment = 0;
                            if (troop.card.role == CardRole.Push)
                            {
                                troopPushment++;
                            }
                            if (troop.card.HasAbility("PUSHBACK"))
                            {
                                troopPushment +=
                                    troop.card.abilityValues["PUSHBACK"];
                            }

                            pushers[(LaneID)lane][troop.team].Add(troop);
                            pushCounts[(LaneID)lane][troop.team] +=
                                troopPushment;
                        }
                    }
                }
            }

            // find the color-side rear pushers, right to left
            for (indexer = (int)ZoneID.YellowTube; indexer >= (int)ZoneID.BlueTube; indexer--)
            {
                Zone zone = battleLanes.zoneDict[(LaneID)lane][(ZoneID)indexer];
                if (zone.Occupant != null &&
                    zone.Occupant.team == Team.BlueTeam &&
                    zone.Occupant.isEngaged)
                {
                    rearPushers[(LaneID)lane][Team.BlueTeam] = zone.Occupant;
                }
            }

            // find the yellow-side rear pushers, left to right
            for (indexer = (int)ZoneID.BlueTube; indexer <= (int)ZoneID.YellowTube; indexer++)
            {
                Zone zone = battleLanes.zoneDict[(LaneID)lane][(ZoneID)indexer];
                if (zone.Occupant != null &&
                    zone.Occupant.team == Team.YellowTeam &&
                    zone.Occupant.isEngaged)
                {
                    rearPushers[(LaneID)lane][Team.YellowTeam] = zone.Occupant;
                }
            }
        }
    }

    /// <summary>
    /// True when, in any lane, the current team's push total exceeds the other team's. For example,
    /// 3 against 1 gives a difference of 2, so pushing continues.
    /// </summary>
    private bool CurrentTeamCanPush(ref Dictionary<LaneID, Dictionary<Team, int>> pushCounts)
    {
        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            int pushDiff = pushCounts[(LaneID)i][The.One.battleMgr.turnMgr.currentTeam]
                - pushCounts[(LaneID)i][Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)];
            if (pushDiff > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Repeatedly pushes in every lane where the current team out-pushes the enemy. Each pass
    /// squashes an engaged enemy in the enemy tube, advances the current team's rear pusher one
    /// step and uses up one push point. Once no lane has a positive difference, it starts DoCombats
    /// without waiting for it.
    /// </summary>
    public IEnumerator ResolvePushings()
    {
        Dictionary<LaneID, Dictionary<Team, int>> pushCounts = 
            new Dictionary<LaneID, Dictionary<Team, int>>();
        Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>> pushers = 
            new Dictionary<LaneID, Dictionary<Team, List<TroopSprite>>>();
        Dictionary<LaneID, Dictionary<Team, TroopSprite>> rearPushers = 
            new Dictionary<LaneID, Dictionary<Team, TroopSprite>>();

        // create push containers
        pushCounts[LaneID.A] = new Dictionary<Team, int>();
        pushCounts[LaneID.A][Team.BlueTeam] = 0;
        pushCounts[LaneID.A][Team.YellowTeam] = 0;
        pushCounts[LaneID.B] = new Dictionary<Team, int>();
        pushCounts[LaneID.B][Team.BlueTeam] = 0;
        pushCounts[LaneID.B][Team.YellowTeam] = 0;
        pushCounts[LaneID.C] = new Dictionary<Team, int>();
        pushCounts[LaneID.C][Team.BlueTeam] = 0;
        pushCounts[LaneID.C][Team.YellowTeam] = 0;

        pushers[LaneID.A] = new Dictionary<Team, List<TroopSprite>>();
        pushers[LaneID.A][Team.BlueTeam] = new List<TroopSprite>();
        pushers[LaneID.A][Team.YellowTeam] = new List<TroopSprite>();
        pushers[LaneID.B] = new Dictionary<Team, List<TroopSprite>>();
        pushers[LaneID.B][Team.BlueTeam] = new List<TroopSprite>();
        pushers[LaneID.B][Team.YellowTeam] = new List<TroopSprite>();
        pushers[LaneID.C] = new Dictionary<Team, List<TroopSprite>>();
        pushers[LaneID.C][Team.BlueTeam] = new List<TroopSprite>();
        pushers[LaneID.C][Team.YellowTeam] = new List<TroopSprite>();

        rearPushers[LaneID.A] = new Dictionary<Team, TroopSprite>();
        rearPushers[LaneID.B] = new Dictionary<Team, TroopSprite>();
        rearPushers[LaneID.C] = new Dictionary<Team, TroopSprite>();

        // Totals start at zero, and all later changes come from this call and the decrement below.
        UpdatePushStats(ref pushCounts, ref pushers, ref rearPushers);

        int loopInsurance = 0;
        while (CurrentTeamCanPush(ref pushCounts))
        {
            for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
            {
                int pushDiff =
                    pushCounts[(LaneID)i][The.One.battleMgr.turnMgr.currentTeam]
                        - pushCounts[(LaneID)i][Util.GetOtherTeam(The.One.battleMgr.turnMgr.currentTeam)];

                if (pushDiff > 0)
                {
                    // advance the tube yellow or blue
                    Zone crushyZone = battleLanes.zoneDict[(LaneID)i][ZoneID.YellowTube];
                    if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                    {
                        crushyZone = battleLanes.zoneDict[(LaneID)i][ZoneID.BlueTube];
                    }

                    if (crushyZone.IsOccupied
                        && crushyZone.Occupant.isEngaged // hasn't advanced ??
                        && crushyZone.Occupant.team != The.One.battleMgr.turnMgr.currentTeam)
                    {
                        crushyZone.Occupant.troop.healthPoints = 0;
                        crushyZone.Occupant.UpdateApHpText();
                        crushyZone.Occupant.StopShouting();

                        The.One.medalMgr.squashedUnitsYellowTotal++;

                        yield return 
                            StartCoroutine(crushyZone.Occupant.AnimateDeath());
                    }

                    // advance the color-side rear pusher
                    rearPushers
                        [(LaneID)i][The.One.battleMgr.turnMgr.currentTeam]
                            .Advance(true);
                    // One point is spent per step, so a lane with a difference of 2 gets at most
                    // two steps unless new pushers join.
                    pushCounts[(LaneID)i][The.One.battleMgr.turnMgr.currentTeam]--;
                }
            }

            // wait for troop movement to finish
            yield return 
                StartCoroutine(The.One.gameMgr.WaitForAllTroopsToStopMoving());

            // check for (more) land mines?
            if (CheckForLandMines())
            {
                yield return StartCoroutine(ProcessLandMines());
            }

            // Picks up troops that became engaged after the move; they add to the totals. Rear
            // pushers are recomputed.
            UpdatePushStats(ref pushCounts, ref pushers, ref rearPushers);

            loopInsurance++;
            // Caps the loop at 101 passes in case the totals never settle.
            if (loopInsurance > 100)
            {
                Debug.LogWarning("triggered loop insurance");
                break;
            }
        }

        // Not awaited, so this coroutine ends while combat continues on its own.
        StartCoroutine(DoCombats());
    }

    /// <summary>
    /// Walks all troop sprites from the end and returns true at the first non-flying troop standing
    /// on an enemy mine. Flying troops on enemy mines shout FLYING, but only those visited before
    /// that early return.
    /// </summary>
    public bool CheckForLandMines()
    {
        for (int indexer = The.One.gameMgr.allTroopSprites.Count - 1;
             indexer >= 0;
             indexer--)
        {
            TroopSprite troopSprite = The.One.gameMgr.allTroopSprites[indexer];
            Team otherTeam = Util.GetOtherTeam(troopSprite.team);

            if (!troopSprite.card.HasAbility("FLYING"))
            {
                if (troopSprite.zone.hasLandMine[otherTeam])
                {
                    return true;
                }
            }
            else
            {
                if (troopSprite.zone.hasLandMine[otherTeam])
                {
                    troopSprite.ShoutAbility("FLYING");
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs every non-flying troop's mine check in turn, each finishing before the next, walking
    /// the sprite list from the end.
    /// </summary>
    public IEnumerator ProcessLandMines()
    {
        for (int indexer = The.One.gameMgr.allTroopSprites.Count - 1;
             indexer >= 0;
             indexer--)
        {
            TroopSprite troopSprite = The.One.gameMgr.allTroopSprites[indexer];

            if (!troopSprite.card.HasAbility("FLYING"))
            {
                yield return StartCoroutine(troopSprite.CheckForEnemyLandMine());
            }
        }
    }

    /// <summary>
    /// Shows the cover over the affected team's tube in one lane. A lane value outside A to C
    /// changes nothing.
    /// </summary>
    public void SealLane(LaneID laneID, Team affectedTeam)
    {
        if (affectedTeam == Team.BlueTeam)
        {
            switch (laneID)
            {
                case LaneID.A:
                    tubeSealBlueLaneA.SetActive(true);
                    break;
                case LaneID.B:
                    tubeSealBlueLaneB.SetActive(true);
                    break;
                case LaneID.C:
                    tubeSealBlueLaneC.SetActive(true);
                    break;
                default:
                    break;
            }
        }
        else if (affectedTeam == Team.YellowTeam)
        {
            switch (laneID)
            {
                case LaneID.A:
                    tubeSealYellowLaneA.SetActive(true);
                    break;
                case LaneID.B:
                    tubeSealYellowLaneB.SetActive(true);
                    break;
                case LaneID.C:
                    tubeSealYellowLaneC.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Logs each occupied zone once per zone, so a two-zone troop is listed twice.
    /// </summary>
    public void DebugZoneOccupants()
    {
        for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++)
        {
            for (int j = (int)ZoneID.BlueTube; j <= (int)ZoneID.YellowTube; j++)
            {
                Zone zone = battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
                if (zone.IsOccupied)
                {
                    Debug.Log(zone.name + " is occupied by " + zone.Occupant.name);
                }
            }
        }
    }

    /// <summary>
    /// Hosts the loop on gameMgr, so this component's StopAllCoroutines in Reset does not cut it
    /// short.
    /// </summary>
    public void EndCombatContinueTapped()
    {
        The.One.gameMgr.StartCoroutine(EndCombatLoop());
    }

    /// <summary>
    /// Restores normal time scale, recycles every troop, ends combat, waits three frames, then
    /// shows the victory ending or debrief, or the defeat debrief, based on the yellow commander's
    /// health.
    /// </summary>
    public IEnumerator EndCombatLoop()
    {
        Time.timeScale = 1f;

        // recycle all the troops (this is a little jittery - maybe fade rather than snap out of existence)
        for (int indexer = The.One.gameMgr.allTroopSprites.Count - 1;
             indexer >= 0;
             indexer--)
        {
            The.One.gameMgr.allTroopSprites[indexer].Recycle();
        }

        // end-combat cleanup
        The.One.gameMgr.EndCombat();

        // The outcome checks wait three frames after EndCombat.
        yield return null;
        yield return null;
        yield return null;

        // check for victory or defeat
        if (The.One.battleMgr.CommanderYellow.currentHp <= 0)
        {
            // Beating the HateBit commander while the credits flag is false plays the victory
            // ending instead of the usual debrief.
            if (The.One.gameMgr.opposingCommander ==
                EnemyCommander.HateBit &&
                !The.One.persistenceMgr.credits)
            {
                // THE END
                The.One.ending.Reset();
                The.One.ending.isVictory = true;
                The.One.ending.PlayEnding();
            }
            else
            {
                // do the victory
                StartCoroutine(The.One.debrief.Victory());
            }
        }
        else
        {
            // do the defeat
            StartCoroutine(The.One.debrief.Defeat());

        }
    }
    #endregion
}
