/*
 * Lane lookups on the shared battlefield: each team's deployment zone, and whether a lane is full.
 */
using UnityEngine;

public class UtilBattlefield {
	public UtilBattlefield() {
	}

	#region Utility stuff?
	/// <summary>
	/// Each team deploys into its own tube zone; any other team logs a warning and gets null.
	/// </summary>
	public static Zone GetDeploymentZone( LaneID laneID, Team team ) {
		if( team == Team.BlueTeam ) {
			return The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.BlueTube];
		}
		else if( team == Team.YellowTeam ) {
			return The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][ZoneID.YellowTube];
		}
		else {
			Debug.LogWarning( "something tried to get a deployment zone for a nonexistant team" );
			return null;
		}
	}

	/// <summary>
	/// Returns true only when every zone from BlueTube to YellowTube, apart from ignoreZoneID, is
	/// occupied; base zones are never checked.
	/// </summary>
	public static bool IsLaneFull( LaneID laneID, ZoneID ignoreZoneID ) {
		for( int i = (int)ZoneID.BlueTube; i <= (int)ZoneID.YellowTube; i++ ) {
			if( i != (int)ignoreZoneID && !The.One.battleMgr.battlefield.battleLanes.zoneDict[laneID][(ZoneID)i].IsOccupied ) {
				return false;
			}
		}
		return true;
	}
	#endregion
}
