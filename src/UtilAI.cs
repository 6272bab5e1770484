/*
 * Lane-selection logic for the AI. GetLaneStats sums up one lane as string-keyed counts and
 * extremes, and EvalLanePriority turns one LanePriority criterion into the list of lanes that meet
 * it. GetBestLanesForCard intersects those lists across a card's priority dictionaries to settle
 * on lanes, while CheckForAtLeastOneValidLane only asks whether any single criterion yields a
 * lane. All of them read live board state through The.One.battleMgr, and every EvalLanePriority
 * result passes through FilterSealedLanes for Yellow.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UtilAI {
	public UtilAI() {
	}

	#region AI related stuff
	/// <summary>
	/// Walks each lane from the current team's own base toward the opposing base, without visiting
	/// the end base itself. It returns true as soon as an empty zone follows a zone held by the
	/// opponent. For Blue, an opponent in Blue8 with Blue7 empty returns true. The flag resets for
	/// each lane, so an opponent in lane A never pairs with an empty zone in lane B.
	/// </summary>
	public static bool EnemyHasAdvanced() {
		int start = (int)ZoneID.BlueBase;
		int end = (int)ZoneID.YellowBase;
		int increment = 1;
		
		// On Yellow's turn the scan starts at YellowBase and steps downward through the zone
		// ordering.
		if( The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam ) {
			start = (int)ZoneID.YellowBase;
			end = (int)ZoneID.BlueBase;
			increment = -1;
		}
		
		for( int laneId = (int)LaneID.A; laneId <= (int)LaneID.C; laneId++ ) {
			bool foundEnemy = false;
			for( int zoneId = start; zoneId != end; zoneId+=increment ) {
				Zone zone = The.One.battleMgr.battlefield.battleLanes.zoneDict[(LaneID)laneId][(ZoneID)zoneId];
				if( foundEnemy == true && !zone.IsOccupied ) {
					return true;
				}
				
				if( zone.IsOccupied && zone.Occupant.team == Util.GetOtherTeam( The.One.battleMgr.turnMgr.currentTeam ) ) {
					foundEnemy = true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Counts the occupants of one lane from BlueTube through YellowTube, leaving out the bases, as
	/// seen by the given team. Occupants on that team count as friendly and all others as enemy.
	/// Besides the fixed keys, it adds keys such as "enemy role: Push", "friendly type: ..." or
	/// "enemy ability: ..." only when such a troop exists, so callers must check ContainsKey.
	/// Lowest values start at 99 and stay at 99 for a side with no troops; highest values start at
	/// 0.
	/// </summary>
	public static Dictionary<string, int> GetLaneStats( LaneID laneID, Team team ) {
		Dictionary<string, int> stats = new Dictionary<string, int>();
		stats["troops"] = 0;
		stats["enemies"] = 0;
		stats["friendlies"] = 0;
		stats["highest enemy attack"      ] = 0;
		stats["highest enemy health"      ] = 0;
		stats["lowest enemy attack"       ] = 99;
		stats["lowest enemy health"       ] = 99;
		stats["highest friendly attack"   ] = 0;
		stats["highest friendly health"   ] = 0;
		stats["lowest friendly attack"    ] = 99;
		stats["lowest friendly health"    ] = 99;
		
		List<TroopSprite> troopSprites = new List<TroopSprite>();
		for( int zoneID = (int)ZoneID.BlueTube; zoneID <= (int)ZoneID.YellowTube; zoneID++ ) {
			if( The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)zoneID].Occupant != null 
			   && The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)zoneID].Occupant.card != null ) {
				TroopSprite troopSprite = The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)zoneID].Occupant;
				// A TroopSprite already seen in an earlier zone is skipped, so each occupant
				// counts once even if it fills several zones.
				if( troopSprites.Contains( troopSprite )) {
					continue;
				}
				troopSprites.Add( troopSprite );
				
				stats["troops"] += 1;

				// The stem builds both plural and singular keys: "friendl" + "ies" gives
				// "friendlies", and "highest " + "enem" + "y attack" gives "highest enemy attack".
				string sidePrefix = (troopSprite.team == team) ? "friendl" : "enem";
				stats[sidePrefix+"ies"] += 1;
				
				string roleKey = sidePrefix+"y role: " + troopSprite.card.role;
				stats[roleKey] = (stats.ContainsKey(roleKey)) ? stats[roleKey]+1 : 1;
				
				string typeKey = sidePrefix+"y type: " + troopSprite.card.troopType;
				stats[typeKey] = (stats.ContainsKey(typeKey)) ? stats[typeKey]+1 : 1;
				
				foreach( string abilityKey in troopSprite.card.abilityValues.Keys ) {
					string key = sidePrefix+"y ability: " + abilityKey;
					stats[key] = (stats.ContainsKey(key)) ? stats[key]+1 : 1;
				}
				
				// One enemy with 3 attack and 5 health leaves the highest and lowest enemy attack
				// both at 3, and the highest and lowest enemy health both at 5.
				if( troopSprite.troop.attackPoints > stats["highest "+sidePrefix+"y attack"] ) {
					stats["highest "+sidePrefix+"y attack"] = troopSprite.troop.attackPoints;
				}
				if( troopSprite.troop.healthPoints > stats["highest "+sidePrefix+"y health"] ) {
					stats["highest "+sidePrefix+"y health"] = troopSprite.troop.healthPoints;
				}

				if( troopSprite.troop.attackPoints < stats["lowest "+sidePrefix+"y attack"] ) {
					stats["lowest "+sidePrefix+"y attack"] = troopSprite.troop.attackPoints;
				}
				if( troopSprite.troop.healthPoints < stats["lowest "+sidePrefix+"y health"] ) {
					stats["lowest "+sidePrefix+"y health"] = troopSprite.troop.healthPoints;
				}
			}
		}
		
		return stats;
	}
	
	/// <summary>
	/// Returns the lanes that meet one criterion, using stats taken from the view of the team whose
	/// turn it is. param names the role, troop type or ability for the With and Without criteria,
	/// and is matched as text against GetLaneStats keys.
	/// </summary>
	public static List<LaneID> EvalLanePriority( Card card, AI.LanePriority lpri, string param = "", List<LaneID> laneFilter = null ) {
		List<LaneID> chosenLaneIDs = new List<LaneID>();
		
		int lowestEnemies = 99;
		int lowestFriendlies = 99;
		int highestEnemies = 0;
		int highestFriendlies = 0;
		int highestStrength = 0;
		int highestHealth = 0;

		// parse CardRole
		CardRole cardRole = CardRole.None;
		if( lpri == AI.LanePriority.EnemyWithRole || lpri == AI.LanePriority.FriendlyWithRole ) {
			try {
				cardRole = (CardRole) Enum.Parse( typeof(CardRole), param );
			}
			catch {}
			// An unparsable param logs a warning and leaves cardRole as None; evaluation still
			// goes on.
			if( cardRole == CardRole.None ) {
				Debug.LogWarning( lpri.ToString() + " used with unrecognized CardRole" );
			}
		}

		// parse Troop.Type
		Troop.Type troopType = Troop.Type.None;
		if( lpri == AI.LanePriority.EnemyWithType || lpri == AI.LanePriority.FriendlyWithType ) {
			try {
				troopType = (Troop.Type) Enum.Parse( typeof(Troop.Type), param );
			}
			catch {}
			if( troopType == Troop.Type.None ) {
				Debug.LogWarning( lpri.ToString() + " used with unrecognized Troop.Type" );
			}
		}

		// walk lanes
		for( int laneID = (int)LaneID.A; laneID <= (int)LaneID.C; laneID++ ) {
			// Lanes listed in laneFilter are left out entirely, including from the fewest and most
			// comparisons.
			if( laneFilter != null && laneFilter.Contains( (LaneID)laneID )) {
				continue;
			}
			
			// count up how many stats we need to consider for scoring our move
			Dictionary<string, int> stats = GetLaneStats( (LaneID) laneID, The.One.battleMgr.turnMgr.currentTeam );

			// score this lane according to the criteria
			switch( lpri ) {
			case AI.LanePriority.AnyTroop:
				if( stats["troops"] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.Enemy:
				if( stats["enemies"] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.Friendly:
				if( stats["friendlies"] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.EnemyWithRole:
				if( stats.ContainsKey( "enemy role: "+param ) && stats["enemy role: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.FriendlyWithRole:
				if( stats.ContainsKey( "friendly role: "+param ) && stats["friendly role: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.EnemyWithType:
				if( stats.ContainsKey( "enemy type: "+param ) && stats["enemy type: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.FriendlyWithType:
				if( stats.ContainsKey( "friendly type: "+param ) && stats["friendly type: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.EnemyWithAbility:
				if( stats.ContainsKey( "enemy ability: "+param ) && stats["enemy ability: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.FriendlyWithAbility:
				if( stats.ContainsKey( "friendly ability: "+param ) && stats["friendly ability: "+param] > 0 ) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			// Chosen when the side has troops and none of them has the ability, since the key
			// exists only when at least one does.
			case AI.LanePriority.EnemyWithoutAbility:
				if( stats["enemies"] > 0 && !stats.ContainsKey( "enemy ability: "+param )) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			case AI.LanePriority.FriendlyWithoutAbility:
				if( stats["friendlies"] > 0 && !stats.ContainsKey( "friendly ability: "+param )) {
					chosenLaneIDs.Add( (LaneID)laneID );
				}
				break;
			// Keeps a running minimum and keeps ties. lowestEnemies starts at 99, so the first
			// lane walked always wins; a smaller count clears earlier picks and an equal count
			// joins them. Enemies A=2, B=1, C=1 give [B, C].
			case AI.LanePriority.FewestEnemies:
				if( stats["enemies"] == lowestEnemies ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["enemies"] < lowestEnemies ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					lowestEnemies = stats["enemies"];
				}
				break;
			case AI.LanePriority.FewestFriendlies:
				if( stats["friendlies"] == lowestFriendlies ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["friendlies"] < lowestFriendlies ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					lowestFriendlies = stats["friendlies"];
				}
				break;
			// Keeps a running maximum that starts at 0, so a lane with no enemies is kept until a
			// higher count appears, and lanes that are all empty are all returned. Enemies A=0,
			// B=2, C=2 give [B, C].
			case AI.LanePriority.MostEnemies:
				if( stats["enemies"] == highestEnemies ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["enemies"] > highestEnemies ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					highestEnemies = stats["enemies"];
				}
				break;
			case AI.LanePriority.MostFriendlies:
				if( stats["friendlies"] == highestFriendlies ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["friendlies"] > highestFriendlies ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					highestFriendlies = stats["friendlies"];
				}
				break;
			// Uses the same running maximum over each lane's highest enemy attack; a lane with no
			// enemies scores 0.
			case AI.LanePriority.StrongestEnemy:
				if( stats["highest enemy attack"] == highestStrength ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["highest enemy attack"] > highestStrength ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					highestStrength = stats["highest enemy attack"];
				}
				break;
			case AI.LanePriority.HealthiestEnemy:
				if( stats["highest enemy health"] == highestHealth ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				else if( stats["highest enemy health"] > highestHealth ) {
					chosenLaneIDs.Clear();
					chosenLaneIDs.Add( (LaneID) laneID );
					highestHealth = stats["highest enemy health"];
				}
				break;
			// Reads Yellow's commander whatever the turn. At 1 HP or less no lane is chosen; at 3
			// HP, lanes holding 0 to 2 troops qualify.
			case AI.LanePriority.FewerUnitsThanCurrentHealth:
				if( The.One.battleMgr.CommanderYellow.currentHp <= 1 ) { // unless we're really low
					break;
				}
				if( stats["troops"] < The.One.battleMgr.CommanderYellow.currentHp ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				break;
			case AI.LanePriority.MoreEnemyThanFriendly:
				if( stats["enemies"] > stats["friendlies"] ) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				break;
			case AI.LanePriority.NotSealed:
				// Sealing is checked for Blue here, while the final filter below checks Yellow.
				if( !The.One.battleMgr.battlefield.IsLaneSealed( Team.BlueTeam, (LaneID) laneID )) {
					chosenLaneIDs.Add( (LaneID) laneID );
				}
				break;
			// An unknown criterion accepts every lane, adding all three lanes on each lane walked.
			default:
				Debug.Log( "EvalLanePriority: unrecognized AI priority: " + lpri );
				chosenLaneIDs.Add( LaneID.A );
				chosenLaneIDs.Add( LaneID.B );
				chosenLaneIDs.Add( LaneID.C );
				break;
			}
		}
		
		// remove sealed lanes, because if there's a viable unsealed lane we should choose that
		chosenLaneIDs = FilterSealedLanes( card, chosenLaneIDs, Team.YellowTeam );
		return chosenLaneIDs;
	}
	
	/// <summary>
	/// Starts from Yellow's unsealed lanes and narrows them with each priority in turn. Returns as
	/// soon as one lane is left, or when the last priority of a dictionary still leaves some. A
	/// priority that leaves none stops that dictionary, and the next one starts again from the
	/// unsealed lanes.
	/// </summary>
	public static List<LaneID> GetBestLanesForCard( Card card, List<LaneID> laneFilter = null ) {
		List<LaneID> chosenLaneIDs = new List<LaneID>();

		// start with all (unsealed) lanes
		if( !The.One.battleMgr.battlefield.IsLaneSealed( Team.YellowTeam, LaneID.A ) ) {
			chosenLaneIDs.Add( LaneID.A );
		}
		if( !The.One.battleMgr.battlefield.IsLaneSealed( Team.YellowTeam, LaneID.B ) ) {
			chosenLaneIDs.Add( LaneID.B );
		}
		if( !The.One.battleMgr.battlefield.IsLaneSealed( Team.YellowTeam, LaneID.C ) ) {
			chosenLaneIDs.Add( LaneID.C );
		}
		
		// Intersect below always builds a new list, so this alias keeps the unsealed starting set
		// that each dictionary restarts from.
		List<LaneID> unsealedLaneIDs = chosenLaneIDs;
		// start card with each priority and eliminate lanes that don't meet them until we have a viable lane
		foreach( Dictionary<AI.LanePriority, string> dict in card.lanePriorities ) {
			chosenLaneIDs = unsealedLaneIDs;
			AI.LanePriority[] laneKeys = dict.Keys.ToArray();
			for( int i = 0; i < dict.Keys.Count; i++ ) {
				// use the current priority to eliminate lanes that don't match
				List<LaneID> viableLaneIDs = EvalLanePriority( card, laneKeys[i], dict[laneKeys[i]], laneFilter );
				// Unsealed lanes are [A, B, C]. A first priority yielding [B, C] leaves two lanes,
				// so the loop goes on; a second yielding [C, A] leaves [C], which is returned.
				chosenLaneIDs = chosenLaneIDs.Intersect( viableLaneIDs ).ToList();

				// if we like what we see, return it
				if( chosenLaneIDs.Count > 0 ) {
					// if we have only one lane to use, or we've gone through all priorities, use what we have
					if( chosenLaneIDs.Count == 1 ) {
						return chosenLaneIDs;
					}
					else if( i == dict.Keys.Count - 1 ) {
						return chosenLaneIDs;
					}
				}
				else {
					break; // if we just ended up with 0 choices, there's no sense considering the rest of the priorities for this dict
				}
			}
		}
		
		// well, we got this far ... maybe we found NO lanes at all
		return chosenLaneIDs;
	}
	
	/// <summary>
	/// Only Offensive and Push cards are held to the team's unsealed lanes; other roles pass
	/// through unchanged. Intersect also drops duplicates and keeps the order of laneIDs.
	/// </summary>
	public static List<LaneID> FilterSealedLanes( Card card, List<LaneID> laneIDs, Team team = Team.YellowTeam ) {
		if( card.role == CardRole.Offensive || card.role == CardRole.Push ) {
			return laneIDs.Intersect( The.One.battleMgr.battlefield.GetUnsealedLanes( team )).ToList();
		}

		return laneIDs;
	}
	
	/// <summary>
	/// Unlike GetBestLanesForCard, priorities are not intersected and no lane filter applies. The
	/// first single criterion that yields any lane after the Yellow sealed-lane filter returns
	/// true; a card with no priorities returns false.
	/// </summary>
	public static bool CheckForAtLeastOneValidLane( Card card, Team team = Team.YellowTeam ) {
		// go through each priority until one of them yields a viable lane
		foreach( Dictionary<AI.LanePriority, string> dict in card.lanePriorities ) {
			AI.LanePriority[] laneKeys = dict.Keys.ToArray();
			for( int i = 0; i < dict.Keys.Count; i++ ) {
				List<LaneID> viableLaneIDs = EvalLanePriority( card, laneKeys[i], dict[laneKeys[i]] );
					
				if( viableLaneIDs.Count > 0 ) {
					return true;
				}
			}
		}
		
		return false;
	}
	#endregion
}
