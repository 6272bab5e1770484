/*
 * Tracks per-battle conditions for medals and the medals won against each enemy commander, which
 * are kept in PlayerPrefs as comma-joined names per commander. Reset reloads those medals and sets
 * the condition flags: some start true and are cleared by event handlers when the blue team breaks
 * the condition, others start false and must be set. At battle end AwardMedals turns flags,
 * totals, turn counts and score into medal names, merges new ones into the opposing commander's
 * list and saves. SaveState and RestoreState round-trip the per-battle fields under fixed keys,
 * while RestoreState reloads won medals from PlayerPrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MedalMgr : MonoBehaviour {
    /// <summary>
    /// Filled by LoadMedalsWon for every commander from value 0 through ShadowNerd, so AwardMedals
    /// and SaveMedalsWon can index those directly.
    /// </summary>
    public Dictionary<EnemyCommander, List<string>> medalsWon { get; set; }
    /// <summary>
    /// Names added by AwardMedals; Reset replaces it with an empty list.
    /// </summary>
    public List<string> medalsAwardedThisBattle { get; set; }
    public bool isBarbarian { get; set; }
    public bool isBorderGuard { get; set; }
    public bool isCollector { get; set; }
    public bool isEpicCollector { get; set; }
    public bool isEpicStarNerd { get; set; }
    public bool isHoplite { get; set; }
    public bool isIndestructible { get; set; }
    public bool isInvader { get; set; }
    public bool isMasterKiller { get; set; }
    public bool isPerfectionist { get; set; }
    public bool isPurpleHeart { get; set; }
    public bool isShockAndAwe { get; set; }
    public int squashedUnitsYellowTotal { get; set; }
    public int pointsHealedBlueTotal { get; set; }
    public bool isTrueCalculord { get; set; }
    public bool isTactician { get; set; }
    /// <summary>
    /// cardsUsedThisTurn is raised only for blue team cards and read at turn end for the Star Nerd
    /// check.
    /// </summary>
    public int damageDoneThisTurn { get; set; }
    public int cardsUsedThisTurn { get; set; }

    public void Awake() {
        // The dictionary is created once; Reset and RestoreState refill its lists through
        // LoadMedalsWon.
        medalsWon = new Dictionary<EnemyCommander, List<string>>();
        Reset();
    }
    public void Reset() {
        this.LoadMedalsWon();
        this.medalsAwardedThisBattle = new List<string>();
        // Flags set true here last only until an event handler sees the condition broken.
        this.isBarbarian = true;
        this.isBorderGuard = true;
        this.isCollector = false;
        this.isEpicCollector = false;
        this.isEpicStarNerd = true;
        this.isHoplite = true;
        this.isIndestructible = true;
        this.isInvader = false;
        this.isMasterKiller = false;
        this.isPerfectionist = true;
        this.isPurpleHeart = false;
        this.isShockAndAwe = false;
        this.isTrueCalculord = true;
        this.isTactician = true;
        this.squashedUnitsYellowTotal = 0;      // for Compactor medal
        this.pointsHealedBlueTotal = 0;         // for Surgeon medal
        this.damageDoneThisTurn = 0;
        this.cardsUsedThisTurn = 0;
    }

    /// <summary>
    /// Each key must match the one RestoreState reads; won medals are not written here, since they
    /// live in PlayerPrefs.
    /// </summary>
    public void SaveState(ES2Writer writer) {
        writer.Write(this.medalsAwardedThisBattle, "mm-matb");
        writer.Write(this.isBarbarian, "mm-brbn");
        writer.Write(this.isBorderGuard, "mm-brgd");
        writer.Write(this.isCollector, "mm-clct");
        writer.Write(this.isEpicCollector, "mm-eclc");
        writer.Write(this.isEpicStarNerd, "mm-epsn");
        writer.Write(this.isHoplite, "mm-hplt");
        writer.Write(this.isIndestructible, "mm-idsb");
        writer.Write(this.isInvader, "mm-invd");
        writer.Write(this.isMasterKiller, "mm-mklr");
        writer.Write(this.isPerfectionist, "mm-pfct");
        writer.Write(this.isPurpleHeart, "mm-prph");
        writer.Write(this.isShockAndAwe, "mm-skna");
        writer.Write(this.isTrueCalculord, "mm-tcld");
        writer.Write(this.isTactician, "mm-tctc");
        writer.Write(this.squashedUnitsYellowTotal, "mm-syut");
        writer.Write(this.pointsHealedBlueTotal, "mm-phbt");
        writer.Write(this.damageDoneThisTurn, "mm-ddtt");
        writer.Write(this.cardsUsedThisTurn, "mm-cutt");
    }

    public void RestoreState(ES2Reader reader) {
        this.LoadMedalsWon();
        this.medalsAwardedThisBattle = reader.ReadList<string>("mm-matb");
        this.isBarbarian = reader.Read<bool>("mm-brbn");
        this.isBorderGuard = reader.Read<bool>("mm-brgd");
        this.isCollector = reader.Read<bool>("mm-clct");
        this.isEpicCollector = reader.Read<bool>("mm-eclc");
        this.isEpicStarNerd = reader.Read<bool>("mm-epsn");
        this.isHoplite = reader.Read<bool>("mm-hplt");
        this.isIndestructible = reader.Read<bool>("mm-idsb");
        this.isInvader = reader.Read<bool>("mm-invd");
        this.isMasterKiller = reader.Read<bool>("mm-mklr");
        this.isPerfectionist = reader.Read<bool>("mm-pfct");
        this.isPurpleHeart = reader.Read<bool>("mm-prph");
        this.isShockAndAwe = reader.Read<bool>("mm-skna");
        this.isTrueCalculord = reader.Read<bool>("mm-tcld");
        this.isTactician = reader.Read<bool>("mm-tctc");
        this.squashedUnitsYellowTotal = reader.Read<int>("mm-syut");
        this.pointsHealedBlueTotal = reader.Read<int>("mm-phbt");
        this.damageDoneThisTurn = reader.Read<int>("mm-ddtt");
        this.cardsUsedThisTurn = reader.Read<int>("mm-cutt");
    }


    /// <summary>
    /// Reads keys such as "player1_medals_Fancybot"; a value "A,B" becomes two entries, while
    /// "A,,B" logs a warning for the empty piece and keeps A and B.
    /// </summary>
    public void LoadMedalsWon() {
        for (int i = 0; i <= (int)EnemyCommander.ShadowNerd; i++) {
            EnemyCommander commander = (EnemyCommander)i;
            medalsWon[commander] = new List<string>();
            string playerMedalsString = PlayerPrefs.GetString("player1_medals_" + commander, string.Empty);
            if (playerMedalsString != string.Empty) {
                string[] medalNames = playerMedalsString.Split(new char[]{','});
                foreach (string medalName in medalNames) {
                    if (medalName != null && medalName != string.Empty) {
                        medalsWon[commander].Add(medalName);
                    } else {
                        Debug.LogWarning("empty medal name");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes each commander's list back as one comma-joined string under the same keys
    /// LoadMedalsWon reads.
    /// </summary>
    public void SaveMedalsWon() {
        for (int i = 0; i <= (int)EnemyCommander.ShadowNerd; i++) {
            EnemyCommander commander = (EnemyCommander)i;
            PlayerPrefs.SetString("player1_medals_" + commander, string.Join(",", medalsWon[commander].ToArray()));
        }
    }

    /// <summary>
    /// Medals go to the commander fought in this battle; calling this twice adds names to
    /// medalsAwardedThisBattle again, but the merge below keeps medalsWon free of duplicates.
    /// </summary>
    public void AwardMedals() {

        EnemyCommander commander = The.One.gameMgr.opposingCommander;

        if (isBarbarian) {
            medalsAwardedThisBattle.Add("BARBARIAN");
        }

        if (isBorderGuard) {
            medalsAwardedThisBattle.Add("BORDER GUARD");
        }

        if (isCollector) {
            medalsAwardedThisBattle.Add("COLLECTOR");
        }

        // 20 squashed yellow units earn COMPACTOR; 19 do not.
        if (squashedUnitsYellowTotal >= 20) {
            medalsAwardedThisBattle.Add("COMPACTOR");
        }

        if (isEpicCollector) {
            medalsAwardedThisBattle.Add("EPIC COLLECTOR");
        }

        if (isEpicStarNerd) {
            medalsAwardedThisBattle.Add("EPIC STAR NERD");
        }

        if (isHoplite) {
            medalsAwardedThisBattle.Add("HOPLITE");
        }

        if (isIndestructible) {
            medalsAwardedThisBattle.Add("INDESTRUCTIBLE");
        }

        if (isInvader) {
            medalsAwardedThisBattle.Add("INVADER");
        }

        // The blue team's turn count is compared here: exactly 1 for JUGGERNAUT, and 30 or more
        // for UNDER SIEGE.
        if (The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] == 1) {
            medalsAwardedThisBattle.Add("JUGGERNAUT");
        }

        // A score of exactly 50000 qualifies.
        if (The.One.battleMgr.scoreMgr.currentScore >= 50000) {
            medalsAwardedThisBattle.Add("KRYPTO KING");
        }

        if (isMasterKiller) {
            medalsAwardedThisBattle.Add("MASTER KILLER");
        }

        if (isPerfectionist) {
            medalsAwardedThisBattle.Add("PERFECTIONIST");
        }

        if (isPurpleHeart) {
            medalsAwardedThisBattle.Add("PURPLE HEART");
        }

        if (isShockAndAwe) {
            medalsAwardedThisBattle.Add("SHOCK AND AWE");
        }

        // 40 healed blue points earn SURGEON.
        if (pointsHealedBlueTotal >= 40) {
            medalsAwardedThisBattle.Add("SURGEON");
        }

        if (isTactician) {
            medalsAwardedThisBattle.Add("TACTICIAN");
        }

        if (isTrueCalculord) {
            medalsAwardedThisBattle.Add("TRUE CALCULORD");
        }

        if (The.One.battleMgr.turnMgr.currentTurnCounts[(int)Team.BlueTeam] >= 30) {
            medalsAwardedThisBattle.Add("UNDER SIEGE");
        }

        // Only names not yet won against this commander are added, then all commanders are saved.
        foreach (string medal in medalsAwardedThisBattle) {
            if (!medalsWon[commander].Contains(medal)) {
                medalsWon[commander].Add(medal);
            }
        }

        SaveMedalsWon();
    }

    /// <summary>
    /// Only blue team cards count. Each medal survives one card role: Tactician only Tactic cards,
    /// Hoplite only Push, Barbarian only Offensive. One Offensive card clears Tactician and Hoplite
    /// and leaves Barbarian.
    /// </summary>
    public void CardSuccessfullyUsedEventHandler(Card card) {
        if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
            if (card.role == CardRole.Offensive || card.role == CardRole.Push) {
                isTactician = false;
            }
            if (card.role == CardRole.Offensive || card.role == CardRole.Tactic) {
                isHoplite = false;
            }
            if (card.role == CardRole.Push || card.role == CardRole.Tactic) {
                isBarbarian = false;
            }
            The.One.medalMgr.cardsUsedThisTurn++;
        }
    }

    /// <summary>
    /// At the end of each player turn: a turn with no Calculord loses TRUE CALCULORD, and a turn
    /// that empties the hand is the Star Nerd bonus, without which EPIC STAR NERD is lost.
    /// </summary>
    public void PlayerTurnEndedEventHandler() {
        if (!The.One.battleMgr.calcLogic.isCalculord) {
            isTrueCalculord = false;
        }
        // A turn with no cards used loses EPIC STAR NERD even if the hand is empty.
        if (cardsUsedThisTurn > 0 && The.One.battleMgr.cardHand.IsEmpty()) {
            The.One.battleMgr.bonusMgr.ShowBonus(The.One.battleMgr.bonusMgr.starNerdBonusButton);
        } else {
            isEpicStarNerd = false;
        }
    }

    /// <summary>
    /// After a blue deployment, lanes A to C are checked in turn; a lane with every zone from
    /// BlueTube to YellowTube occupied by a non-yellow unit sets isInvader, and once set it is
    /// never checked again. A full lane B counts even if lane A has gaps.
    /// </summary>
    public void FinishedDeployingTroopSpriteEventHandler(TroopSprite troopSprite) {
        if (!isInvader && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) {
            for (int i = (int)LaneID.A; i <= (int)LaneID.C; i++) {
                isInvader = true;
                for (int j = (int)ZoneID.BlueTube; j <= (int)ZoneID.YellowTube; j++) {
                    Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)i][(ZoneID)j];
                    if (!zone.IsOccupied || zone.Occupant.team == Team.YellowTeam) {
                        isInvader = false;
                        break;
                    }
                }
                if (isInvader) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Any tap of clear loses PERFECTIONIST for the battle.
    /// </summary>
    public void ClearTappedEventHandler() {
        isPerfectionist = false;
    }
}
