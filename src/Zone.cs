/*
 * One cell of a lane. It holds at most one TroopSprite occupant, links to the zones on either
 * side, and can carry land mines. Awake wires up the per-team mine sprites and clears mines, and
 * DetectNeighbors needs the lanes' zoneDict to be filled first. DropLandMine arms a mine;
 * SplodeLandMine plays a pooled explosion, clears the zone and then damages the troop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Zone : MonoBehaviour {
	public PackedSprite landMineSpriteBlue;
	public PackedSprite landMineSpriteYellow;
	/// <summary>
	/// Filled in Awake from the two inspector sprites, keyed by the team that drops the mine.
	/// </summary>
	public Dictionary<Team, PackedSprite> landMineSprites = new Dictionary<Team, PackedSprite>();
    public LaneID LaneID { get; set; }
    public ZoneID ZoneID { get; set; }
    public Zone LeftNeighbor { get; set; }
    public Zone RightNeighbor { get; set; }
	public Dictionary<Team, bool> hasLandMine = new Dictionary<Team, bool>();
	
	private TroopSprite _occupant;
    public TroopSprite Occupant {
        get{ return _occupant; }
        set{ _occupant = value; }
    }

	/// <summary>
	/// A single damage value for the zone, shared by both teams' mines; Reset sets it to zero.
	/// </summary>
	public int mineDamage { get; set; }

    public bool IsOccupied {
        get{ return Occupant != null; }
    }

	public void Awake() {
		if( landMineSprites != null && landMineSpriteBlue != null ) {
			landMineSprites[Team.BlueTeam] = landMineSpriteBlue;
		}
		if( landMineSprites != null && landMineSpriteYellow != null ) {
			landMineSprites[Team.YellowTeam] = landMineSpriteYellow;
		}
		Reset();
	}
	
	public void DetectNeighbors() {
        try {
			// ZoneID arithmetic steps one zone along the same lane; when no zone has that id the
			// lookup throws, and the catch leaves the neighbour null.
			LeftNeighbor = The.One.battleMgr.battlefield.battleLanes.zoneDict[this.LaneID][ZoneID - 1];
        }
        catch {
            LeftNeighbor = null;
        }

        try {
            RightNeighbor = The.One.battleMgr.battlefield.battleLanes.zoneDict[this.LaneID][ZoneID + 1];
        }
        catch {
            RightNeighbor = null;
        }
	}
	
	// Clears any land mines from the zone
	public void Reset() {
		mineDamage = 0;
		if( landMineSpriteBlue != null ) {
			landMineSpriteBlue.gameObject.SetActive( false );
		}
		if( landMineSpriteYellow != null ) {
			landMineSpriteYellow.gameObject.SetActive( false );
		}
		hasLandMine[Team.BlueTeam] = false;
		hasLandMine[Team.YellowTeam] = false;
	}
	
	public bool ContainsFriendly( Team friendlyTeam ) {
		return Occupant != null && Occupant.team == friendlyTeam;
	}
	
	public bool ContainsEnemy( Team friendlyTeam ) {
		return Occupant != null && Occupant.team != friendlyTeam;
	}

    /// <summary>
    /// Overwrites mineDamage even if the other team's mine is already here, and throws if
    /// landMineSprites has no sprite for the team.
    /// </summary>
    public void DropLandMine( Team team, int damage ) {
		landMineSprites[team].gameObject.SetActive( true );
		mineDamage = damage;
		hasLandMine[team] = true;
    }

	public IEnumerator SplodeLandMine( TroopSprite troopSprite ) {
		The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.Bomb1 );
		
		GameObject bombEffectGO = The.One.bombEffectPool.Pop();
		bombEffectGO.transform.position = transform.position;
		bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
		PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
		bombEffect.PlayAnim( Util.GetOtherTeam( troopSprite.team ) + " big" ); // opp because the mine is dropped by the opposing team
		while( bombEffect.IsAnimating() ) {
			yield return null;
		}
		The.One.bombEffectPool.Add( bombEffectGO );					
		
		// The value is negated and read before Reset sets mineDamage to zero; a 3-damage mine
		// passes -3 to AdjustHealth.
		int damage = mineDamage * -1;
		// The mine is cleared before the troop's health changes, so the zone has no mine by the
		// time the health and death coroutines run.
		Reset();
		
		yield return StartCoroutine( troopSprite.AdjustHealth( damage, false ) );
		if( troopSprite.troop.healthPoints <= 0 ) {
			yield return StartCoroutine( troopSprite.AnimateDeath() );
		}
	}
}
