/*
 * Drives one troop on the lane battlefield. Deploy places a pooled sprite into one or two adjacent
 * zones, copies its card into a fresh Troop for live attack and health values, plays the summon
 * animation and then resolves the card's on-deploy abilities in a fixed order. During play,
 * Advance, Retreat and AnimateMoving walk the troop between zones, and Attack picks either the
 * enemy base or the nearest valid enemy and hands damage to AdjustHealth on each victim.
 * CheckForDeath and AnimateDeath end in Recycle, which frees the zones and returns the object to
 * the troop pool. Coroutines coordinate by polling other troops' State and
 * effectSprite.IsAnimating(), so a new animation must set State.AnimatingEffect or run the effect
 * sprite while it plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The team decides facing: Blue moves toward RightNeighbor and Yellow toward LeftNeighbor. A
/// size-2 troop occupies its own zone plus the zone behind it (left for Blue, right for Yellow),
/// and aftZone, Recycle, AnimateMoving and ChangeTeam all assume that layout.
/// </summary>
public class TroopSprite : MonoBehaviour
{
    /// <summary>
    /// Other troops' coroutines wait while a troop is AnimatingEffect, and AnimateDeath uses
    /// AnimatingDeath so it runs only once; Moving and Shooting back isMoving and isShooting, and
    /// Shooting also drives the box blink in Update.
    /// </summary>
    public enum State
    {
        Default,
        Deploying,
        Moving,
        Shooting,
        AnimatingDeath,
        AnimatingEffect
    }
    /// <summary>
    /// The comparison in Clicked is inclusive, so a gap of exactly 0.5 between presses still counts
    /// as a double tap.
    /// </summary>
    private const float _dblClickThreshold = 0.5f;	// within this value, its considered a doubleclick

    #region GameObject and Child Component references set in Inspector

    /// <summary>
    /// Only one of runSprite and shootSprite is active at a time; StartRunning and StartShooting
    /// swap them, and ShootSoundLoop stops once the shoot sprite is deactivated.
    /// </summary>
    public PackedSprite runSprite;
    public PackedSprite shootSprite;
    public GameObject abilityBubbleGO;
    public PackedSprite abilityIconSprite;
    public PackedSprite effectSprite;
	/// <summary>
	/// Colored boxes behind the AP/HP text: red or green follows the card role (Offensive or Push),
	/// blue or yellow follows the team, and Update alternates the role box with the team box while
	/// the troop is shooting.
	/// </summary>
	public BTButton aphpButtonRed;
	public BTButton aphpButtonGreen;
	public BTButton aphpButtonBlue;
	public BTButton aphpButtonYellow;
	public SpriteText aphpText;
    public PackedSprite aphpBuffIconSprite;
    public PackedSprite aphpDebuffIconSprite;
    /// <summary>
    /// Deploy picks the layer from the lane (TroopSpritesA/B/C), and UpdateZ must be called after
    /// changing it for the depth to take effect.
    /// </summary>
    public FixedSpriteLayer spriteLayer;
    public PackedSprite zzzSprite;
    /// <summary>
    /// Scaled on x by troopSize so a double troop's tap area spans both zones; Recycle resets it to
    /// Vector3.one.
    /// </summary>
    public GameObject buttonGO;
    public UIButton3D button;

    #endregion

    #region Member Fields
    
    /// <summary>
    /// Deploy and Morph store the result of Duplicate() on the incoming card here, and BuffDebuff
    /// and SCROUNGE write into it. Null after Recycle, so every card-dependent property needs a
    /// deployed troop.
    /// </summary>
    Card _card; // the card that the sprite is currently representing
    /// <summary>
    /// Live attack and health start from the card's attackPoints and healthPoints; the ceiling for
    /// healing is _card.maxHealthPoints, not the starting value.
    /// </summary>
    Troop _troop; // the troop instance that holds the current attack power and health
    State _state; // current sprite state
    Team _team; // which team the troop belongs to

    /// <summary>
    /// Gates every press in Clicked; Recycle resets both tap flags to true.
    /// </summary>
    bool _tapEnabled = true;
    bool _doubleTapEnabled = true; // if false, the touch handler will filter out double touches.

    // bonus points management
    int _bandagePoints;
    /// <summary>
    /// Bonus pools are refilled from the BANDAGE, REPAIR and MUTATE FEEDER ability values in
    /// TurnStartedEventHandler, and GetHealers treats a troop with any of the three above zero as a
    /// possible healer.
    /// </summary>
    int _repairPoints;
    int _mutateFeederPoints;

    /// <summary>
    /// Set by Stun and cleared by UnStun or Recycle; a stunned troop's Attack only logs and ends.
    /// </summary>
    bool _isStunned = false;
    /// <summary>
    /// Set while AnimateDeath runs a SELF DESTRUCT blast. Other blasts skip a troop with this flag,
    /// a second AnimateDeath returns at once, and Attack's final wait holds until no troop in the
    /// lane has it.
    /// </summary>
    bool _isSelfDestructing = false;

    // aphp box color change effect
    float _blinkSpeed = 0.25f;
    /// <summary>
    /// Together with _blinkSpeed, Update swaps the box colors at most once per 0.25 seconds of game
    /// time while shooting.
    /// </summary>
    float _lastBlinkChangeTime;

    // double tap detector
    float _lastClickTime;

    #endregion

    #region Properties

    public Card card
    {
        get { return _card; }
    }

    public Troop troop
    {
        get { return _troop; }
    }

    public State state
    {
        get { return _state; }
        set { _state = value; }
    }

    public Team team
    {
        get { return _team; }
        set { _team = value; }
    }

    public int bandagePoints
    {
        get { return _bandagePoints; }
        set { _bandagePoints = value; }
    }

    public int repairPoints
    {
        get { return _repairPoints; }
        set { _repairPoints = value; }
    }

    public int mutateFeederPoints
    {
        get { return _mutateFeederPoints; }
        set { _mutateFeederPoints = value; }
    }

    public bool tapEnabled
    {
        get { return _tapEnabled; }
        set { _tapEnabled = value; }
    }

    public bool doubleTapEnabled
    {
        get { return _doubleTapEnabled; }
        set { _doubleTapEnabled = value; }
    }

    public bool isStunned
    {
        get { return _isStunned; }
    }

    public bool isSelfDestructing
    {
        get { return _isSelfDestructing; }
    }

    /// <summary>
    /// Reads the card copy, so HP changes made through BuffDebuff raise it as well.
    /// </summary>
    public int maxHealth
    {
        get { return _card.maxHealthPoints; }
    }
    
    /// <summary>
    /// Set in Deploy for MINE LAYER cards and spent by the next Advance that leaves a zone where
    /// the team has no mine yet.
    /// </summary>
    public bool hasLandMine // for mine layer ability in troop Deploy() coroutine
    {
        get;
        set;
    }

    /// <summary>
    /// For a size-2 troop this is the front zone; the second zone it occupies is the neighbor
    /// behind it. Null after Recycle.
    /// </summary>
    public Zone zone
    {
        get;
        set;
    }

    public bool isMoving
    {
        get
        {
            return _state == State.Moving;
        }
    }

    public bool isShooting
    {
        get
        {
            return _state == State.Shooting;
        }
    }

    /// <summary>
    /// True from ShoutAbility until StopShouting hides the bubble.
    /// </summary>
    public bool isShouting
    {
        get
        {
            return abilityBubbleGO.activeSelf;
        }
    }

    /// <summary>
    /// Example: health 3 against a card maximum of 5 gives true; a troop at 5/5 gives false.
    /// </summary>
    public bool isHurt
    {
        get
        {
            return _troop.healthPoints < _card.maxHealthPoints;
        }
    }

    // attacks the enemy base if in the enemy tube, or if the friendly troop in front can attack it
    public bool canAttackBase
    {
        get
        {
            // Blue attacks the base from the yellow tube and Yellow from the blue tube. Otherwise
            // the answer chains forward through friendly occupants: with three Blue troops in a
            // row and only the front one in YellowTube, all three return true. An enemy or an
            // empty zone ahead ends the chain with false. zone must be set.
            if (_team == Team.BlueTeam && zone.ZoneID == ZoneID.YellowTube)
                return true;
            else if (_team == Team.YellowTeam && zone.ZoneID == ZoneID.BlueTube)
                return true;
            else if (ForwardZone != null && ForwardZone.Occupant != null && ForwardZone.Occupant.team == _team)
                return ForwardZone.Occupant.canAttackBase;
            else
                return false;
        }
    }

    public Zone ForwardZone
    {
        get
        {
            // Only the card is checked for null; zone must be set. Because zone is the front half
            // of a double troop, the neighbor of zone is already the first zone ahead of the whole
            // troop.
            if (_card == null)
            {
                Debug.LogError((name + " is checking forward zone with a null card"));
                return null;
            }

            return _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;
        }
    }

    // designed for minelayer ability for double troops
    public Zone getNeighborZone(int distance = 1, bool forward = true)
    {
        // Walks distance steps from zone toward the enemy (forward) or away from it, returning
        // null if a lane end is passed. Backward walks add troopSize - 1 so a double troop skips
        // its own back half: distance 1 backward from a double Blue troop takes two LeftNeighbor
        // steps. With a null card the current zone is returned unchanged.
        Zone z = zone;

        if (_card != null)
        {
            int i = 0;

            if (forward)
            {
                for (; i < distance && z != null; z = _team == Team.BlueTeam ? z.RightNeighbor : z.LeftNeighbor, i++)
                {}
            }
            else // backward
            {
                distance += _card.troopSize - 1;
                for (; i < distance && z != null; z = _team == Team.BlueTeam ? z.LeftNeighbor : z.RightNeighbor, i++)
                {}
            }
        }

        return z;
    }

    /// <summary>
    /// Example: a Yellow size-2 troop at zone Z covers Z and Z.RightNeighbor, so aftZone is two
    /// RightNeighbor steps from Z; a size-1 troop gets the adjacent zone. Null at a lane end, which
    /// Retreat, GetHealers and the PENETRATE and SPLASH chains check.
    /// </summary>
    public Zone aftZone // pays attention to cardsize when returning the aftZone
    {
        get
        {
            Zone az = null;

            if (_team == Team.BlueTeam)
            {
                az = zone.LeftNeighbor;

                if (az != null && _card.troopSize == 2)
                    az = az.LeftNeighbor;
            }
            else // yellow team
            {
                az = zone.RightNeighbor;

                if (az != null && _card.troopSize == 2)
                    az = az.RightNeighbor;
            }

            return az;
        }
    }

    /// <summary>
    /// Screen-left rather than team-relative: a double Blue troop's back half is on the left, so it
    /// skips one extra zone, while a Yellow troop's left neighbor is directly ahead of it.
    /// </summary>
    public Zone leftZone
    {
        get
        {
            Zone z = null;

            if (team == Team.BlueTeam)
            {
                z = zone.LeftNeighbor;

                if (z != null && _card.troopSize == 2)
                    z = z.LeftNeighbor;
            }
            else
            {
                z = zone.LeftNeighbor;
            }

            return z;
        }
    }

    /// <summary>
    /// Mirror of leftZone: a double Yellow troop's back half is on the right and is skipped, while
    /// a Blue troop's right neighbor is directly ahead.
    /// </summary>
    public Zone rightZone
    {
        get
        {
            Zone z = null;

            if (team == Team.BlueTeam)
            {
                z = zone.RightNeighbor;
            }
            else // yellow team
            {
                z = zone.RightNeighbor;

                if (z != null && _card.troopSize == 2)
                    z = z.RightNeighbor;
            }

            return z;
        }
    }

    // returns true if the zone one move forward, 
    // if it contains an enemy troop, or a friendly troop that is engaged
    public bool isEngaged
    {
        // Recurses through consecutive friendly troops ahead, so a whole column counts as engaged
        // when its front troop faces an enemy; an empty zone or the lane end ahead gives false.
        get
        {
            if (ForwardZone != null)
            {
                if (ForwardZone.ContainsEnemy(_team))
                {
                    return true;
                }

                if(ForwardZone.ContainsFriendly(_team) && ForwardZone.Occupant.isEngaged)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Unlike isEngaged, looks only at the zone directly ahead and ignores chains of friendly
    /// troops.
    /// </summary>
    public bool isDirectlyEngaged
    {
        get
        {
            if (ForwardZone.ContainsEnemy(_team))
            {
                return true;
            }

            return false;
        }
    }

    #endregion

    #region MonoBehaviour Implementation

    /// <summary>
    /// Start runs once per MonoBehaviour, so Clicked is registered once per pooled object rather
    /// than on each Deploy.
    /// </summary>
    public void Start()
    {
        button.AddInputDelegate(Clicked);
        _lastBlinkChangeTime = Time.time;
    }

    /// <summary>
    /// While shooting, every _blinkSpeed seconds this toggles between the team box (blue or yellow)
    /// and the role box (green for Push, red otherwise); StopShooting ends with the role box
    /// showing.
    /// </summary>
    public void Update()
    {
        if(isShooting && Time.time > _lastBlinkChangeTime + _blinkSpeed)
        {
            GameObject myBox = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
            GameObject otherBox = _card.role == CardRole.Push ? aphpButtonGreen.gameObject : aphpButtonRed.gameObject;

            if (myBox.activeSelf)
            {
                otherBox.SetActive(true);
                myBox.SetActive(false);
            }
            else
            {
                myBox.SetActive(true);
                otherBox.SetActive(false);
            }

            _lastBlinkChangeTime = Time.time;
        }
    }

    #endregion

    #region Drop and Play Methods

    /// <summary>
    /// Coroutine that brings a pooled sprite onto the battlefield. With place true it keeps the
    /// team already set on the troop and skips the summon animation, every on-deploy ability, the
    /// log entry and the medal and tutorial events. Otherwise the team comes from turnMgr and each
    /// ability's effects are awaited in turn before State.Default is restored. zone must be set
    /// before RefreshGameObjectName and the card copy must exist before the Troop is built.
    /// </summary>
    public IEnumerator Deploy(Card inCard, Zone deploymentZone, bool place = false)
    {
        // Every child sprite and box is hidden first so a reused pooled object shows nothing left
        // over until its parts are set up below.
        transform.parent = The.One.battleMgr.battlefield.troopBucketGO.transform;

        effectSprite.gameObject.SetActive(false);
        aphpButtonRed.gameObject.SetActive(false);
        aphpButtonGreen.gameObject.SetActive(false);
        aphpButtonBlue.gameObject.SetActive(false);
        aphpButtonYellow.gameObject.SetActive(false);
        abilityBubbleGO.SetActive(false);
        runSprite.gameObject.SetActive(false);
        shootSprite.gameObject.SetActive(false);
        zzzSprite.gameObject.SetActive(false);
        aphpBuffIconSprite.gameObject.SetActive(false);
        aphpDebuffIconSprite.gameObject.SetActive(false);
        aphpText.gameObject.SetActive(false);

        // set position - move the troop this much to the left or right so it is centered over the double zone it will occupy
        if (inCard.troopSize == 2)
        {
            // Example: a Blue double troop deployed at a zone at x=100 sits at x=89, toward its
            // back half; Yellow shifts right by the same amount.
            int xOffset = _team == Team.BlueTeam ? -11 : 11;

            transform.position = deploymentZone.transform.position + new Vector3(xOffset, 0, -15);
        }
        else
            transform.position = deploymentZone.transform.position + new Vector3(0, 0, -15);

        // set the starting zone
        zone = deploymentZone;

        // A played troop joins the team whose turn it is; a placed one keeps whatever team was
        // assigned before the call.
        if(!place)
            _team = The.One.battleMgr.turnMgr.currentTeam;

        // register the occupants - left zone
        deploymentZone.Occupant = this;

        // Claims the back half too, matching the layout aftZone, Recycle and AnimateMoving rely
        // on; the neighbor behind must exist.
        if (inCard.troopSize == 2)
        {
            if (_team == Team.BlueTeam)
            {
                deploymentZone.LeftNeighbor.Occupant = this;
            }
            else
            {
                deploymentZone.RightNeighbor.Occupant = this;
            }
        }

        _state = State.Deploying;
        // Paired with the Remove in Recycle.
        The.One.gameMgr.allTroopSprites.Add(this);
        
        // set the troop sprite layer
        if (zone.LaneID == LaneID.A)
        {
            spriteLayer.layer = SpriteLayer.TroopSpritesA;
        }
        else if (zone.LaneID == LaneID.B)
        {
            spriteLayer.layer = SpriteLayer.TroopSpritesB;
        }
        else // laneC
        {
            spriteLayer.layer = SpriteLayer.TroopSpritesC;
        }

        // update the sprite Z after changing layers
        spriteLayer.UpdateZ();

        // set the card and stats
        _card = inCard.Duplicate();

        // Needs both _card and zone set, which is why it follows them; the name is also what log
        // lines print for this troop.
        RefreshGameObjectName();

        // A new Troop on each deploy, so values from a previous use of the pooled object do not
        // carry over.
        _troop = new Troop();
        _troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;

        buttonGO.transform.localScale = new Vector3(_card.troopSize, 1, 1);

        // drop the troop and animate the deployment
        if (!place && !The.One.persistenceMgr.isTurboMode)
        {
            // Skipped in turbo mode and for placed troops; the coroutine waits for the summon
            // animation to finish before the deploy sound plays.
            effectSprite.gameObject.SetActive(true);
            
            if (_card.role == CardRole.Push)
            {
                effectSprite.PlayAnim("summon green");
            }
            else
                effectSprite.PlayAnim("summon red");
            
            while (effectSprite.IsAnimating())
            {
                yield return null;
            }

            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Deploy);
        }

        // Runs on every path, so the effect sprite is off for the rest of setup whether or not it
        // was shown.
        effectSprite.gameObject.SetActive(false);

        // UpdateZ all the child sprite layers
        gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
        // Refreshes the depth of the sprite layers after the position and layer changes above;
        // DontRequireReceiver lets objects without an UpdateZ pass silently.
        foreach (Transform childTransform in transform)
        {
            childTransform.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
        }

        // set the initial sprite state as "run", since its moving toward the enemy forward zone
        StartRunning();

        // activate aphp box color switch
        switch (_card.role)
        {
            case CardRole.Offensive:
                aphpButtonRed.gameObject.SetActive(true);
                break;
            case CardRole.Push:
                aphpButtonGreen.gameObject.SetActive(true);
                break;
			default:
				Debug.LogWarning("unsupported card role type when activating aphp box");
				break;
        }

        // set the aphp box color
        switch (_card.role)
        {
			case CardRole.Offensive:
				aphpButtonRed.gameObject.SetActive(true);
				break;
			case CardRole.Push:
				aphpButtonGreen.gameObject.SetActive(true);
				break;
			default:
				Debug.LogWarning("invalid card role for colorizing the aphp box: "  + _card.role);
				break;
        }

        // The box spans troopSize zone buttons, the gaps between them and one gap on each side.
        // Example: with zoneButtonWidth 20 and zoneSpacing 2, a size-2 troop gets 20*2 + 2*1 + 2*2
        // = 46.
        aphpButtonRed.width = aphpButtonGreen.width = aphpButtonYellow.width = aphpButtonBlue.width = ((The.One.battleMgr.battlefield.battleLanes.zoneButtonWidth * _card.troopSize) + (The.One.battleMgr.battlefield.battleLanes.zoneSpacing * (_card.troopSize - 1f)) + (The.One.battleMgr.battlefield.battleLanes.zoneSpacing * 2f));

        // Example: a width of 47 gives an x offset of 0.5, and a size-2 troop then moves one unit
        // further to -0.5; an even width gives 0, or -1 for size 2.
        float offsetX = aphpButtonRed.width % 2 != 0 ? 0.5f : 0;

        if (_card.troopSize == 2)
            offsetX--;

        aphpButtonRed.SetOffset(new Vector3(offsetX, aphpButtonRed.offset.y, aphpButtonRed.offset.z));
        aphpButtonGreen.SetOffset(new Vector3(offsetX, aphpButtonGreen.offset.y, aphpButtonGreen.offset.z));
        aphpButtonYellow.SetOffset(new Vector3(offsetX, aphpButtonYellow.offset.y, aphpButtonYellow.offset.z));
        aphpButtonBlue.SetOffset(new Vector3(offsetX, aphpButtonBlue.offset.y, aphpButtonBlue.offset.z));
        
        // set positions of the run and shoot sprites
        if (_card.troopSize == 1)
        {
            // Single troops put run and shoot sprites 9 units toward the enemy, doubles center
            // them. The same block appears in Morph and ChangeTeam, so a layout change has to be
            // made in all three.
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(9, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(-9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
            }
        }
        else // size 2
        {
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
        }
		
        // flip the sprites if yellow
        if (_team == Team.YellowTeam)
        {
            // Yellow troops face left by mirroring the x scale; Blue sprites are reset to normal
            // scale because a pooled object may have been Yellow before.
            runSprite.transform.localScale = new Vector3(-1, 1, 1);
            shootSprite.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            runSprite.transform.localScale = new Vector3(1, 1, 1);
            shootSprite.transform.localScale = new Vector3(1, 1, 1);
        }
		
		// make the ap/hp text visible
		aphpText.gameObject.SetActive(true);

        // The AP/HP text has its own lane layer placed in front of the troop layer; its UpdateZ is
        // called again when Deploy finishes.
        FixedSpriteLayer aphpFixedSpriteLayer = aphpText.GetComponent<FixedSpriteLayer>();

        // put the text layer just forward of the troop layer
        if (zone.LaneID == LaneID.A)
            aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextA;
        else if (zone.LaneID == LaneID.B)
            aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextB;
        else
            aphpFixedSpriteLayer.layer = SpriteLayer.APHPTextC;

        aphpFixedSpriteLayer.UpdateZ();

        UpdateApHpText();

        // adjust the buff debuff icon positions
        aphpBuffIconSprite.transform.localPosition = new Vector3((_card.troopSize == 2 ? 23 : 12), aphpBuffIconSprite.transform.localPosition.y, aphpBuffIconSprite.transform.localPosition.z);
        // The debuff icon mirrors the buff icon on the left side, 23 units out for a double troop
        // and 12 for a single.
        aphpDebuffIconSprite.transform.localPosition = new Vector3((_card.troopSize == 2 ? -23 : -12), aphpDebuffIconSprite.transform.localPosition.y, aphpDebuffIconSprite.transform.localPosition.z);

        // Abilities resolve only when the card is played, in this order: MINE LAYER, SURPRISE,
        // PSYBLAST, the AP buffs, SUPPRESSION, SCROUNGE, the HP buffs, ABDUCT, TACTICIAN and
        // RESUPPLY. Each block that shows effects on other troops waits on their effect sprite or
        // AnimatingEffect state before the next block starts.
        if (!place)
        {
            // MINE LAYER
            if (_card.HasAbility("MINE LAYER"))
            {
                // Only arms the mine; Advance drops it in the zone the troop leaves.
                hasLandMine = true;
            }

            // SURPRISE
            if (_card.HasAbility("SURPRISE"))
            {
                ShoutAbility("SURPRISE");

                // The stored SURPRISE value overrides AP in Attack, and isSurprise lets
                // GetNearestTarget take the first enemy even when the lane's validTargets does not
                // list it.
                int surpriseDamage = _card.abilityValues["SURPRISE"];

                yield return StartCoroutine(Attack(surpriseDamage, true));
            }

            // PSYBLAST
            if (_card.HasAbility("PSYBLAST"))
            {
                ShoutAbility("PSYBLAST");
                
                // Every stun is started at once and then each is awaited in turn, so the stun
                // animations overlap instead of running back to back.
                List<TroopSprite> enemyTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(deploymentZone.LaneID, _team);

                foreach (TroopSprite troopSprite in enemyTroops)
                {
                    StartCoroutine(troopSprite.Stun());
                }

                foreach (TroopSprite troopSprite in enemyTroops)
                {
                    while (troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }

                    while (troopSprite.state == State.AnimatingEffect)
                    {
                        yield return null;
                    }
                }
            }

            // UPGRADE, FRENZY, INSPIRE
            List<TroopSprite> buffedTroopSprites = new List<TroopSprite>();

            // UPGRADE
            if (inCard.HasAbility("UPGRADE"))
            {
                // UPGRADE, FRENZY and INSPIRE read their flags and values from inCard, the card
                // passed in, while the other abilities read the _card copy. Each buff coroutine
                // starts without waiting, and all of them are awaited together after the three
                // blocks.
                List<TroopSprite> upgradedTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Vehicle);

                foreach (TroopSprite troopSprite in upgradedTroopSprites)
                {
                    StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["UPGRADE"]));
                    troopSprite.ShowBuffIcon();
                }

                buffedTroopSprites.AddRange(upgradedTroopSprites);
            }

            // FRENZY
            if (inCard.HasAbility("FRENZY"))
            {
                List<TroopSprite> frenziedTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Mutate);

                foreach (TroopSprite troopSprite in frenziedTroopSprites)
                {
                    StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["FRENZY"]));
                    troopSprite.ShowBuffIcon();
                }

                buffedTroopSprites.AddRange(frenziedTroopSprites);
            }
            
            // INSPIRE
            if (inCard.HasAbility("INSPIRE"))
            {
                List<TroopSprite> inspiredTroopSprites = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Soldier);

                foreach (TroopSprite troopSprite in inspiredTroopSprites)
                {
                    StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, inCard.abilityValues["INSPIRE"]));
                    troopSprite.ShowBuffIcon();
                }

                buffedTroopSprites.AddRange(inspiredTroopSprites);
            }

            // One buff sound covers all three AP buffs; the wait then watches only each troop's
            // effect sprite, which AnimateBuff keeps playing outside turbo mode.
            if (buffedTroopSprites.Count > 0)
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

            foreach (TroopSprite troopSprite in buffedTroopSprites)
            {
                while (troopSprite.effectSprite.IsAnimating())
                {
                    yield return null;
                }
            }

            // SUPPRESSION
            if (_card.HasAbility("SUPPRESSION"))
            {
                List<TroopSprite> suppressedTroops = The.One.battleMgr.battlefield.GetEnemyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam);

                if (suppressedTroops.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Debuff1);

                    foreach (TroopSprite troopSprite in suppressedTroops)
                    {
                        // SUPPRESSION always lowers AP by exactly 1 rather than by a stored value,
                        // and BuffDebuff clamps AP at 0.
                        StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.AP, -1));
                        troopSprite.ShowDebuffIcon();
                    }

                    foreach (TroopSprite troopSprite in suppressedTroops)
                    {
                        while (troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
            }

            // SCROUNGE
            List<TroopSprite> scrounges = The.One.battleMgr.battlefield.GetTroopsInLaneWithAbility(deploymentZone.LaneID, "SCROUNGE");

            // SCROUNGE belongs to troops already in the lane: each one on the deploying team,
            // other than the new troop, gains 1 maximum health and heals 1 whenever a card is
            // played into that lane.
            if (scrounges.Count > 0)
            {
                bool playBuffSound = false;

                foreach (TroopSprite troopSprite in scrounges)
                {
                    if (troopSprite != this && troopSprite.team == _team)
                    {
                        // Maximum health rises first so AdjustHealth's clamp lets the +1 heal
                        // through. Example: a 3/5 troop becomes 4 of 6, and a 5/5 troop becomes 6
                        // of 6.
                        troopSprite.card.maxHealthPoints++;

                        StartCoroutine(troopSprite.AdjustHealth(1));
                        troopSprite.ShowBuffIcon();

                        playBuffSound = true;
                    }
                }

                if (playBuffSound)
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                foreach (TroopSprite troopSprite in scrounges)
                {
                    while (troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
                    {
                        yield return null;
                    }
                }
            }

            // TINKER
            if (_card.HasAbility("TINKER"))
            {
                List<TroopSprite> tinkedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Vehicle);

                if (tinkedTroops.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                    foreach (TroopSprite troopSprite in tinkedTroops)
                    {
                        // HP buffs raise current, base and maximum health together through
                        // BuffDebuff, so the gain is not cut back by AdjustHealth's clamp later.
                        StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["TINKER"]));
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in tinkedTroops)
                    {
                        while (troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
            }

            // STIMPACK
            if (_card.HasAbility("STIMPACK"))
            {
                List<TroopSprite> stimdTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Soldier);

                if (stimdTroops.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                    foreach (TroopSprite troopSprite in stimdTroops)
                    {
                        StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["STIMPACK"]));
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in stimdTroops)
                    {
                        while (troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
            }

            // GENEPUMP
            if (_card.HasAbility("GENEPUMP"))
            {
                List<TroopSprite> genePumpedTroops = The.One.battleMgr.battlefield.GetFriendlyTroopsInLane(deploymentZone.LaneID, The.One.battleMgr.turnMgr.currentTeam, Troop.Type.Mutate);

                if (genePumpedTroops.Count > 0)
                {
                    The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);

                    foreach (TroopSprite troopSprite in genePumpedTroops)
                    {
                        StartCoroutine(troopSprite.BuffDebuff(BuffDebuffType.HP, _card.abilityValues["GENEPUMP"]));
                        troopSprite.ShowBuffIcon();
                    }

                    foreach (TroopSprite troopSprite in genePumpedTroops)
                    {
                        while (troopSprite.state == State.AnimatingEffect || troopSprite.effectSprite.IsAnimating())
                        {
                            yield return null;
                        }
                    }
                }
            }

            // ABDUCT
            if (inCard.HasAbility("ABDUCT"))
            {    
                // ABDUCT takes the weakest enemy only when it has 4 or fewer health; the candidate
                // plays the magic effect and is recycled directly, with no death animation and no
                // kill score.
                TroopSprite abductionCandidate = The.One.battleMgr.battlefield.GetWeakestEnemyInLane(deploymentZone.LaneID);

                if (abductionCandidate != null && abductionCandidate.troop.healthPoints <= 4)
                {
                    yield return StartCoroutine(abductionCandidate.AnimateMagic());
                    abductionCandidate.Recycle();

                    yield return null;
                }
            }

            // TACTICIAN
            if (inCard.HasAbility("TACTICIAN"))
            {
                // TACTICIAN values 0 through 9 each have their own bubble animation name, and any
                // other value uses the shared OTHER name; ShoutAbility plays nothing when a name
                // has no animation.
                int tacticianAmount = inCard.abilityValues["TACTICIAN"];

                if (tacticianAmount <= 9 && tacticianAmount >= 0)
                    ShoutAbility("TACTICIAN " + tacticianAmount.ToString());
                else
                    ShoutAbility("TACTICIAN OTHER");

                // Only a Blue deploy runs the calcLogic Tactician coroutine; a Yellow deploy just
                // waits 0.75 seconds.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam)
                    yield return The.One.battleMgr.calcLogic.StartCoroutine(The.One.battleMgr.calcLogic.Tactician(tacticianAmount));
                else
                    yield return new WaitForSeconds(.75f); // hack to fake out ai as it happens too fast
            }

            // RESUPPLY
            if (inCard.HasAbility("RESUPPLY"))
            {
                ShoutAbility("RESUPPLY");

                // Resupply goes to the hand of the team whose turn it is.
                if (The.One.battleMgr.turnMgr.currentTeam == Team.YellowTeam)
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHandYellow.Resupply());
                }
                else
                {
                    yield return StartCoroutine(The.One.battleMgr.cardHand.Resupply());
                }
            }

            // Clears any bubble left up by the abilities above before the troop goes idle.
            StopShouting();
        }

        // Returning to Default releases coroutines on other troops that poll this troop's state.
        _state = State.Default;

        // now that the play is resolved and damage is applied, update the targets and rest of ap indicators if not animating
        if (!place)
        {
		    The.One.logMgr.Game(The.One.battleMgr.turnMgr.currentTeam + " deployed " + name);

            The.One.medalMgr.FinishedDeployingTroopSpriteEventHandler(this);

            if (The.One.gameMgr.isTutorial)
            {
                The.One.battleMgr.tutorialMgr.FinishedDeployingTroopSpriteEventHandler(this);
            }
        }

        aphpFixedSpriteLayer.UpdateZ();
    }

    /// <summary>
    /// Turns this troop into another card in place: a new card copy and Troop replace the old
    /// values, the magic effect plays, and ChangeTeam moves the troop to the current turn's team,
    /// which for a double card also shifts zone. Afterwards the run animation, role box, sprite
    /// layout and text are refreshed, and both buff icons and the sleep icon are hidden.
    /// </summary>
    public IEnumerator Morph(Card inCard)
    {
        zzzSprite.gameObject.SetActive(false);

        _card = inCard.Duplicate();

        RefreshGameObjectName();

        _troop = new Troop();
        _troop.type = _card.troopType;
		_troop.attackPoints = _card.attackPoints;
		_troop.healthPoints = _card.healthPoints;

        buttonGO.transform.localScale = new Vector3(_card.troopSize, 1, 1);

        effectSprite.gameObject.SetActive(true);
        effectSprite.PlayAnim( "magic" );

        // the morphed troop joins the current team
        ChangeTeam(The.One.battleMgr.turnMgr.currentTeam);

        while (effectSprite.IsAnimating())
        {
            yield return null;
        }
        
        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Buff1);
        gameObject.BroadcastMessage("UpdateZ");
        foreach (Transform childTransform in transform)
        {
            childTransform.gameObject.BroadcastMessage("UpdateZ", SendMessageOptions.DontRequireReceiver);
        }
        effectSprite.gameObject.SetActive(false);


        StartRunning();

        // activate aphp box color switch
        switch (_card.role)
        {
            case CardRole.Offensive:
                aphpButtonRed.gameObject.SetActive(true);
                break;
            case CardRole.Push:
                aphpButtonGreen.gameObject.SetActive(true);
                break;
			default:
				Debug.LogWarning("invalid card role for colorizing the aphp box: " + _card.role);
				break;
        }

        HideBuffIcon();
        HideDebuffIcon();

        // set positions of the run and shoot sprites
        if (_card.troopSize == 1)
        {
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(9, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(-9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
            }
        }
        else // size 2
        {
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
        }

        // flip the sprites if yellow
        if (_team == Team.YellowTeam)
        {
            runSprite.transform.localScale = new Vector3(-1, 1, 1);
            shootSprite.transform.localScale = new Vector3(-1, 1, 1);
        }
        else
        {
            runSprite.transform.localScale = new Vector3(1, 1, 1);
            shootSprite.transform.localScale = new Vector3(1, 1, 1);
        }

        UpdateApHpText();

		StopShouting();
    }

    /// <summary>
    /// Undoes Deploy: frees the zone or zones, drops the troop from the shared list, clears card,
    /// troop, team and flags, hides the boxes and sprites and pushes the object back to troopPool.
    /// zone is read before it is cleared, and _card must still be set while zone is non-null
    /// because troopSize decides whether the back half is freed.
    /// </summary>
    public void Recycle()
    {
        _state = State.Default;
        The.One.gameMgr.allTroopSprites.Remove(this);

        if (zone != null)
        {
            zone.Occupant = null;

            if (_card.troopSize == 2)
            {
                if (_team == Team.BlueTeam)
                {
                    zone.LeftNeighbor.Occupant = null;
                }
                else
                {
                    zone.RightNeighbor.Occupant = null;
                }
            }
        }
        else
        {
            Debug.LogWarning("zone was null for " + name + " while trying to undeploy");
        }

        zone = null;
        tapEnabled = true;
        doubleTapEnabled = true;
        buttonGO.SetActive(true); // once you kill a unit, you can tap on it again
        hasLandMine = false;
        _card = null;
        _troop = null;
        _team = Team.None;
        aphpButtonRed.gameObject.SetActive(false);
        aphpButtonGreen.gameObject.SetActive(false);
        aphpButtonBlue.gameObject.SetActive(false);
        aphpButtonYellow.gameObject.SetActive(false);
        _isSelfDestructing = false;
        _isStunned = false;
        runSprite.gameObject.SetActive(false);
        shootSprite.gameObject.SetActive(false);
        buttonGO.transform.localScale = Vector3.one;
        HideBuffIcon();
        HideDebuffIcon();

        The.One.troopPool.Add(gameObject);
    }
    #endregion

    #region Gameplay Methods
    
    // look in the forward zone for an enemy only
    // for melee, as melee never wants to attack a friendly in front of its face
    public TroopSprite GetNearestTarget(bool isSurprise = false)
    {
        // Scans from the troop's own zone toward the enemy to the lane end and returns the first
        // enemy that the battlefield lists as a valid target in this lane; with isSurprise the
        // first enemy found is returned regardless. Zones without an enemy are skipped, not
        // treated as blocking. Returns null when nothing qualifies.
        Zone z = zone;

        while (z != null)
        {
            if (z.ContainsEnemy(_team))
            {
                if (The.One.battleMgr.battlefield.validTargets[z.LaneID].Contains(z.Occupant) || isSurprise)
                    return z.Occupant;
            }
            
            z = _team == Team.BlueTeam ? z.RightNeighbor : z.LeftNeighbor;
        }

        return null;
    }

    // gets a list of healers (with missing health) behind this troop, sorted by proximity to self, 
    // will target vehicle if soldier and soldier if vehicle if available
    public List<TroopSprite> GetHealers()
    {
        // Walks backward through an unbroken run of occupied zones using each occupant's aftZone,
        // stopping at the first empty zone or lane end. A troop is listed when any of its three
        // point pools is above zero and it carries the ability matching this troop's type: BANDAGE
        // for Soldier, REPAIR for Vehicle, MUTATE FEEDER for Mutate. The walk starts in the
        // troop's own zone and does not check team.
        List<TroopSprite> healerSprites = new List<TroopSprite>();

        // look behind
        Zone neighborZone = zone;

        while (neighborZone != null && neighborZone.Occupant != null)
        {
            if ((neighborZone.Occupant.bandagePoints > 0) || (neighborZone.Occupant.repairPoints > 0) || (neighborZone.Occupant.mutateFeederPoints > 0))
            {
                if (_card.troopType == Troop.Type.Soldier && neighborZone.Occupant.card.HasAbility("BANDAGE"))
                    healerSprites.Add(neighborZone.Occupant);

                if (_card.troopType == Troop.Type.Vehicle && neighborZone.Occupant.card.HasAbility("REPAIR"))
                    healerSprites.Add(neighborZone.Occupant);

                if (_card.troopType == Troop.Type.Mutate && neighborZone.Occupant.card.HasAbility("MUTATE FEEDER"))
                    healerSprites.Add(neighborZone.Occupant);
            }

            neighborZone = neighborZone.Occupant.aftZone;
        }

        return healerSprites;
    }

    /// <summary>
    /// Switches side and re-faces the run and shoot sprites. For a double troop zone moves one
    /// step, because zone always names the front half: a Blue double covering zones 5 and 6 has
    /// zone 6, and after becoming Yellow it still covers both but zone is 5. _card and zone must be
    /// set.
    /// </summary>
    public void ChangeTeam(Team team)
    {
        _team = team;

        // set positions of the run and shoot sprites
        if (_card.troopSize == 1)
        {
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(9, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(-9, 25, 0);
                shootSprite.transform.localPosition = new Vector3(-9, 25, 0);
            }
        }
        else // size 2
        {
            if (_team == Team.BlueTeam)
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
            else
            {
                runSprite.transform.localPosition = new Vector3(0, 25, 0);
                shootSprite.transform.localPosition = new Vector3(0, 25, 0);
            }
        }

        // re-flip the sprites
        if (_team == Team.BlueTeam)
        {
            runSprite.transform.localScale = new Vector3(1, 1, 1);
            shootSprite.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            runSprite.transform.localScale = new Vector3(-1, 1, 1);
            shootSprite.transform.localScale = new Vector3(-1, 1, 1);
        }

        // adjust the double zone so it sits on the right side of the current zone
        if (_card.troopSize == 2)
        {
            if (_team == Team.BlueTeam)
                zone = zone.RightNeighbor;
            else
                zone = zone.LeftNeighbor;
        }
    }
    #endregion

    #region State Machine Methods

    /// <summary>
    /// Resolves one attack. A stunned troop only logs. When canAttackBase holds, the opposing
    /// commander takes the troop's AP with C4 and REMEMBER T-ZAN! modifiers. Otherwise
    /// GetNearestTarget picks the victim: IMPLANT converts a living Soldier into FUNGOIDS and
    /// recycles the attacker, while a normal hit applies its modifiers, lets PENETRATE and SPLASH
    /// reach troops behind the target, and waits for casualty effects, scavengers and deaths in the
    /// lane. With no target nothing further happens.
    /// </summary>
    public IEnumerator Attack(int overrideAP = -1, bool isSurprise = false)
    {
        string logString = string.Empty;
        string modifiersLogString = string.Empty;

        if (_isStunned)
        {
            The.One.logMgr.Game(_team + " " + name + " is stunned and can't attack");
        }
        else
        {
            logString = _team + " " + name + " attacked";

            if (canAttackBase) // won't attack the base if it can instead attack another friendly in front
            {
                // StartShooting sets State.Shooting, which makes Update blink the boxes until
                // StopShooting.
                StartShooting();
                
                // Order matters on this path: C4's +2 is added before the T-ZAN doubling, so AP 3
                // with both deals (3 + 2) * 2 = 10. overrideAP is not applied to base attacks.
                int damage = _troop.attackPoints; // set the initial damage to the troops ap

                // C4
                if (_card.HasAbility("C4"))
                {
                    damage += 2;
                    modifiersLogString += "[C4]";
                }

                // REMEMBER T-ZAN!
                if (The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!"))
                {
                    // activeEffects is keyed by lane and then team, so the doubling applies only
                    // to attackers whose own team holds the effect in this lane.
                    damage *= 2;
                    modifiersLogString += "[REMEMBER T-ZAN!]";
                }

                logString += " the enemy base with " + damage + " total AP " + modifiersLogString;

                The.One.logMgr.Game(logString);

                // show the damage indicator
                if (_team == Team.BlueTeam)
                {
                    // The speech line plays at most once per team per turn; the flag on turnMgr is
                    // shared by every attacker.
                    if (!The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn)
                    {
                        The.One.battleMgr.turnMgr.yellowDamageDialogThisTurn = true;

                        if(!The.One.persistenceMgr.isTurboMode)
                            StartCoroutine(The.One.speechMgr.SpeakLoop("AI DAMAGED", false));
                    }

                    // Blue troops damage the Yellow commander and Yellow troops the Blue one; the
                    // attack waits for the commander's damage coroutine to finish.
                    yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(damage));
                }
                else
                {
                    if (!The.One.battleMgr.turnMgr.blueDamageDialogThisTurn)
                    {
                        The.One.battleMgr.turnMgr.blueDamageDialogThisTurn = true;

                        if (!The.One.persistenceMgr.isTurboMode)
                            StartCoroutine(The.One.speechMgr.SpeakLoop("PLAYER DAMAGED", false));
                    }

                    yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(damage));
                }

                StopShooting();
                StopShouting();

            } else {
                // isSurprise lets a deploy-time SURPRISE attack hit an enemy that is not yet a
                // valid target.
                TroopSprite target = GetNearestTarget(isSurprise);

                if (target != null)
                {
                    logString += " " + target.name;
                }

                // IMPLANT turns a living soldier target into FUNGOIDS on the attacker's team, which
                // checks its zone for enemy mines, and then recycles the attacker.
                if (target != null && target.troop.healthPoints > 0 && target.card.troopType == Troop.Type.Soldier && _card.HasAbility("IMPLANT"))
                {
                    logString += " and implanting an egg";

                    The.One.logMgr.Game(logString);
                    // No damage is dealt and nothing is added to casualties on this path; the
                    // converted target checks its zone for mines before the attacker recycles
                    // itself.
                    yield return StartCoroutine(target.Morph(The.One.csvMgr.GetCard("FUNGOIDS")));

                    yield return StartCoroutine(target.CheckForEnemyLandMine());
                    Recycle();
                }
                else if(target != null)
                {
                    StartShooting();

                    bool ignoreArmor = false;

                    if (_card.HasAbility("ARMOR PIERCING"))
                    {
                        // ignoreArmor is passed to the main hit and to every PENETRATE and SPLASH
                        // hit below.
                        ignoreArmor = true;
                        modifiersLogString += "[ARMOR PIERCING]";
                    }

                    // set the initial damage to the troops ap
                    int damage = _troop.attackPoints;

                    // OVERRIDE DAMAGE (used for SURPRISE)
                    if (overrideAP >= 0)
                    {
                        // overrideAP replaces AP before every other modifier, and here T-ZAN
                        // doubles before the slayer bonuses: SURPRISE 3 under T-ZAN against a
                        // soldier with SOLDIER SLAYER deals 3 * 2 + 2 = 8.
                        damage = overrideAP;
                    }

                    // REMEMBER T-ZAN!
                    if (The.One.battleMgr.battlefield.activeEffects[zone.LaneID][_team].Contains("REMEMBER T-ZAN!"))
                    {
                        damage *= 2;
                        modifiersLogString += "[REMEMBER T-ZAN!]";
                    }

                    // SOLDIER SLAYER
                    if (target.card.troopType == Troop.Type.Soldier && _card.HasAbility("SOLDIER SLAYER"))
                    {
                        damage += 2;
                        ShoutAbility("SOLDIER SLAYER");
                        modifiersLogString += "[SOLDIER SLAYER]";
                    }

                    // MUTATE SLAYER
                    if (target.card.troopType == Troop.Type.Mutate && _card.HasAbility("MUTATE SLAYER"))
                    {
                        damage += 2;
                        ShoutAbility("MUTATE SLAYER");
                        modifiersLogString += "[MUTATE SLAYER]";
                    }

                    // VEHICLE SLAYER
                    if (target.card.troopType == Troop.Type.Vehicle && _card.HasAbility("VEHICLE SLAYER"))
                    {
                        damage += 2;
                        ShoutAbility("VEHICLE SLAYER");
                        modifiersLogString += "[VEHICLE SLAYER]";
                    }

                    // FLYING SLAYER
                    if (target._card.HasAbility("FLYING") && _card.HasAbility("FLYING SLAYER"))
                    {
                        damage += 2;
                        ShoutAbility("FLYING SLAYER");
                        modifiersLogString += "[FLYING SLAYER]";
                    }

                    // leftoverDamage is taken from raw damage against current health, before armor
                    // is applied in AdjustHealth. Example: 7 damage into a 4 HP target leaves 3
                    // for the troop behind.
                    int leftoverDamage = damage - target.troop.healthPoints;
                    logString += " with " + damage + " total AP " + modifiersLogString;

                    The.One.logMgr.Game(logString);

                    // Not awaited: damage animations on all victims run together, and the casualty
                    // wait further down collects them.
                    StartCoroutine(target.AdjustHealth(-damage, ignoreArmor));

                    // casualties is the battlefield's shared list; every victim goes in so later
                    // loops can wait on it, clear its bubble and check it for death.
                    The.One.battleMgr.battlefield.casualties.Add(target);
                    TroopSprite nextVictim = target;

                    // PENETRATE
                    if (leftoverDamage > 0 && _card.HasAbility("PENETRATE"))
                    {
                        ShoutAbility("PENETRATE");

                        // PENETRATE follows up to four troops behind the target, each time only
                        // while damage remains and the next occupant is on the victim's team.
                        // Example: 9 damage through troops with 4, 3 and 5 HP deals 9, 5 and 2,
                        // leaving -3, so the chain stops there.
                        if (nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
                        {
                            nextVictim = target.aftZone.Occupant;
                            damage = leftoverDamage;

                            The.One.logMgr.Game(damage + " AP penetrated to " + nextVictim.name);

                            leftoverDamage -= nextVictim.troop.healthPoints;

                            StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));

                            The.One.battleMgr.battlefield.casualties.Add(nextVictim);

                            if (leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
                            {
                                nextVictim = nextVictim.aftZone.Occupant;
                                damage = leftoverDamage;

                                The.One.logMgr.Game(damage + " AP penetrated to " + nextVictim.name);

                                leftoverDamage -= nextVictim.troop.healthPoints;

                                StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));

                                The.One.battleMgr.battlefield.casualties.Add(nextVictim);

                                if (leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
                                {
                                    nextVictim = nextVictim.aftZone.Occupant;
                                    damage = leftoverDamage;

                                    The.One.logMgr.Game(damage + " AP penetrated to " + nextVictim.name);

                                    leftoverDamage -= nextVictim.troop.healthPoints;

                                    StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));

                                    The.One.battleMgr.battlefield.casualties.Add(nextVictim);

                                    if (leftoverDamage > 0 && nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null && nextVictim.aftZone.Occupant.team == nextVictim.team)
                                    {
                                        nextVictim = nextVictim.aftZone.Occupant;
                                        damage = leftoverDamage;

                                        The.One.logMgr.Game(damage + " AP penetrated to " + nextVictim.name);

                                        leftoverDamage -= nextVictim.troop.healthPoints;

                                        StartCoroutine(nextVictim.AdjustHealth(-damage, ignoreArmor));

                                        The.One.battleMgr.battlefield.casualties.Add(nextVictim);
                                    }
                                }
                            }
                        }
                    }

                    // SPLASH starts again from the main target no matter how far PENETRATE went.
                    nextVictim = target;

                    // SPLASH
                    if (_card.HasAbility("SPLASH"))
                    {
                        ShoutAbility("SPLASH");
                        // SPLASH deals its fixed ability value, not the attack's damage, to up to
                        // three occupants behind the target without checking their team. FLYING
                        // troops shout and take nothing but are still added to casualties.
                        int splashDamage = _card.abilityValues["SPLASH"];

                        if (nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
                        {
                            nextVictim = target.aftZone.Occupant;

                            if (nextVictim.card.HasAbility("FLYING"))
                            {
                                nextVictim.ShoutAbility("FLYING");
                            }
                            else
                            {
                                The.One.logMgr.Game(splashDamage + " AP splashed to " + nextVictim.name);

                                StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
                            }

                            The.One.battleMgr.battlefield.casualties.Add(nextVictim);

                            if (nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
                            {
                                nextVictim = nextVictim.aftZone.Occupant;

                                if (nextVictim.card.HasAbility("FLYING"))
                                {
                                    nextVictim.ShoutAbility("FLYING");
                                }
                                else
                                {
                                    The.One.logMgr.Game(splashDamage + " AP splashed to " + nextVictim.name);

                                    StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
                                }

                                The.One.battleMgr.battlefield.casualties.Add(nextVictim);


                                if (nextVictim.aftZone != null && nextVictim.aftZone.Occupant != null)
                                {
                                    nextVictim = nextVictim.aftZone.Occupant;

                                    if (nextVictim.card.HasAbility("FLYING"))
                                    {
                                        nextVictim.ShoutAbility("FLYING");
                                    }
                                    else
                                    {
                                        The.One.logMgr.Game(splashDamage + " AP splashed to " + nextVictim.name);

                                        StartCoroutine(nextVictim.AdjustHealth(-splashDamage, ignoreArmor));
                                    }

                                    The.One.battleMgr.battlefield.casualties.Add(nextVictim);
                                }
                            }
                        }

                        // SPLASH BASE ATTACKS
                        if (target.team == Team.YellowTeam && (int)target.aftZone.ZoneID >= 18)
                        {
                            // Base splash depends on the numeric id of the target's aftZone
                            // crossing a fixed bound for each side, and target.aftZone must be
                            // non-null here; the base takes the SPLASH value and the attack waits
                            // for it.
                            The.One.logMgr.Game(splashDamage + " AP splashed to Yellow Base");

                            yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SPLASH"]));
                        }
                        else if (target.team == Team.BlueTeam && (int)target.aftZone.ZoneID <= 2)
                        {
                            The.One.logMgr.Game(splashDamage + " AP splashed to Blue Base");

                            yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SPLASH"]));
                        }
                    }

                    // (optionally) wait until all effects on casualties (including the target) are resolved
                    if (The.One.battleMgr.battlefield.casualties.Count > 0)
                    {
                        // Walks casualties from the end, waiting first for each one's effect
                        // sprite and then for its AnimatingEffect state; null entries are skipped.
                        for (int i = The.One.battleMgr.battlefield.casualties.Count - 1; i >= 0; i--)
                        {
                            TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];

                            while (casualty != null && casualty.effectSprite.IsAnimating())
                            {
                                yield return null;
                            }

                            while (casualty != null && casualty.state == State.AnimatingEffect)
                            {
                                yield return null;
                            }
                        }
                    }

                    StopShooting();
					
					StopShouting();

                    // Clears ability bubbles raised on victims, such as ARMOR values and FLYING.
                    for (int i = The.One.battleMgr.battlefield.casualties.Count - 1; i >= 0; i--)
                    {
                        TroopSprite casualty = The.One.battleMgr.battlefield.casualties[i];

                        if (casualty != null)
                        {
                            casualty.StopShouting();
                        }
                    }

                    // SCAVENGE
                    yield return The.One.battleMgr.battlefield.StartCoroutine(The.One.battleMgr.battlefield.CheckForScavengers(zone.LaneID));

                    // now that the animation is resolved and damage is applied, update the targets and rest of ap indicators if not animating
                    foreach (TroopSprite casualty in The.One.battleMgr.battlefield.casualties)
                    {
                        if (casualty != null)
                        {
                            // Death checks run on the battlefield's MonoBehaviour rather than this
                            // troop's and are not awaited; the loop below waits for the lane to
                            // settle instead. A null zone, as after this troop is recycled, also
                            // ends that wait.
                            The.One.battleMgr.battlefield.StartCoroutine(casualty.CheckForDeath());
                        }
                    }

                    // wait until no troop in the lane is self-destructing (a blast chain included) or
                    // playing an effect before proceeding
                    while (zone != null && The.One.battleMgr.battlefield.GetTroopsInLane(zone.LaneID).Exists(troopSprite => troopSprite.isSelfDestructing ||
                           (troopSprite.effectSprite.gameObject.activeInHierarchy && (troopSprite.effectSprite.IsAnimating() || troopSprite.state == TroopSprite.State.AnimatingEffect))))
                    {
                        yield return null;
                    }
                } // end if target != null
            } // end else can attack base
        } // end else not stunned
    }

    /// <summary>
    /// Applies a health change and plays its number effect. Damage is first reduced by ARMOR unless
    /// ignoreArmor, and can never turn into healing: 2 damage against ARMOR 3 gives +1, which
    /// becomes 0. The result is clamped to 0..maxHealthPoints, so netAdjustment is the real change:
    /// 6 damage on a 4 HP troop shows 4. Death is not checked here; callers run CheckForDeath after
    /// waiting.
    /// </summary>
    public IEnumerator AdjustHealth(int amount, bool ignoreArmor = false)
    {
        // armor only reduces damage that doesn't ignore it
        if (!ignoreArmor && amount < 0)
        {
            // armor handling
            if (_card.HasAbility("ARMOR"))
            {
                amount += _card.abilityValues["ARMOR"];

                ShoutAbility("ARMOR " + _card.abilityValues["ARMOR"]);
            }

            // ZERO POISON
            if (amount > 0)
            {
                amount = 0;
            }
        }

        int originalHealth = _troop.healthPoints;

        _troop.healthPoints = Mathf.Clamp(_troop.healthPoints + amount, 0, _card.maxHealthPoints);

        int netAdjustment = _troop.healthPoints - originalHealth;

        if (netAdjustment > 0)
        {
            The.One.logMgr.Game(_team + " " + name + " healed " + netAdjustment);
        }
        else
        {
            string logString = _team + " " + name + " took " + netAdjustment * -1 + " damage";

            if (_card.HasAbility("ARMOR"))
            {
                logString += " (blocked " + _card.abilityValues["ARMOR"] + " with ARMOR)";
            }
            
            The.One.logMgr.Game(logString);
        }

        // Only damage dealt to Yellow troops during Blue's turn counts toward the medal total.
        if (netAdjustment < 0 && The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam && _team == Team.YellowTeam)
        {
            The.One.medalMgr.damageDoneThisTurn += (netAdjustment * -1);
        }

        if (!The.One.persistenceMgr.isTurboMode)
        {
            // AnimatingEffect covers the animation and the 0.2 second pause; turbo mode skips
            // both, so troops waiting on this state pass at once.
            _state = State.AnimatingEffect;
            effectSprite.gameObject.SetActive(true);

            if (netAdjustment < 0) // damage
            {
                // Animation names exist for each number up to 9 and larger changes use the big
                // variant. A zero change plays the armor animation only on ARMOR troops.
                if (netAdjustment < -9)
                {
                    effectSprite.PlayAnim("damage big");
                }
                else
                {
                    effectSprite.PlayAnim("damage " + (netAdjustment * -1).ToString());
                }
            }
            else if (netAdjustment > 0) // heal
            {
                if (netAdjustment > 9)
                {
                    effectSprite.PlayAnim("heal big");
                }
                else
                {
                    effectSprite.PlayAnim("heal " + netAdjustment.ToString());
                }
                
                if (_team == Team.BlueTeam)
                    The.One.medalMgr.pointsHealedBlueTotal += netAdjustment;
                
            }
            else if (netAdjustment == 0 && _card.HasAbility("ARMOR"))
            {
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Armor);

                effectSprite.PlayAnim("armor zero");
            }

            while (effectSprite.IsAnimating())
            {
                yield return null;
            }

            // hang on a sec
            yield return new WaitForSeconds(0.2f);
        }

        UpdateApHpText();

        effectSprite.gameObject.SetActive(false);

        StopShouting();
        _state = State.Default;
    }

    /// <summary>
    /// Runs AnimateDeath and waits for it when health is 0 or less; a troop already recycled has no
    /// Troop and only logs a warning.
    /// </summary>
    public IEnumerator CheckForDeath()
    {
        if (_troop != null)
        {
            if (_troop.healthPoints <= 0)
            {
                yield return StartCoroutine(AnimateDeath());
            }
        }
        else
            Debug.LogWarning(name + " has a null troop");
    }

    /// <summary>
    /// Plays the troop's death once, scores Yellow deaths, and ends in Recycle. With SELF DESTRUCT
    /// the troop blasts up to three zones each way, hurting occupants that neither fly nor are
    /// exploding themselves, and damages the nearby commander at most once when a step runs off the
    /// lane end. Victims are then checked for death, which can set off further blasts before this
    /// troop recycles.
    /// </summary>
    public IEnumerator AnimateDeath()
    {
        // A troop dies once; a blast or an attack that finds it dying starts no second death.
        if (_state == State.AnimatingDeath || _isSelfDestructing)
        {
            yield break;
        }
        _state = State.AnimatingDeath;

        The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Death);

        The.One.logMgr.Game(_team + " " + name + " died");

        // add score for killing the enemy troops
        if (_team == Team.YellowTeam)
        {
            // Kill score grows with kills this turn: the first kill reads UNIT_KILLED_1, the ninth
            // UNIT_KILLED_9, and every kill from the tenth on reads UNIT_KILLED_10 and sets the
            // master killer medal flag.
            The.One.battleMgr.scoreMgr.TroopsKilledThisTurn++;

            if (The.One.battleMgr.scoreMgr.TroopsKilledThisTurn > 0 && The.One.battleMgr.scoreMgr.TroopsKilledThisTurn < 10)
            {
                The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_" + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn.ToString()]);
            }
            else if (The.One.battleMgr.scoreMgr.TroopsKilledThisTurn >= 10)
            {
                The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["UNIT_KILLED_10"]);

                The.One.medalMgr.isMasterKiller = true;
            }
            else
                Debug.LogWarning("no score for the kill; troops killed this turn = " + The.One.battleMgr.scoreMgr.TroopsKilledThisTurn);
                
        }
        // Any Blue death clears the indestructible medal flag.
        if (team == Team.BlueTeam)
            The.One.medalMgr.isIndestructible = false;

        runSprite.gameObject.SetActive(false);
        shootSprite.gameObject.SetActive(false);

        // SELF DESTRUCT
        if (_card.HasAbility("SELF DESTRUCT"))
        {
            // Both flags are set before the blast, so Attack's lane wait holds and other blasts
            // leave this troop out.
            _state = State.AnimatingEffect;
            _isSelfDestructing = true;

            The.One.logMgr.Game(_team + " " + name + " exploded");

            // Takes a bomb effect from bombEffectPool, plays the team's big explosion at this
            // position and returns it to the pool once the animation ends.
            GameObject bombEffectGO = The.One.bombEffectPool.Pop();

            bombEffectGO.transform.position = this.transform.position;
            bombEffectGO.GetComponent<FixedSpriteLayer>().UpdateZ();
            PackedSprite bombEffect = bombEffectGO.GetComponent<PackedSprite>();
            bombEffect.PlayAnim(team + " big");
            The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);

            while (bombEffect.IsAnimating())
            {
                yield return null;
            }

            The.One.bombEffectPool.Add(bombEffectGO);

            List<TroopSprite> splodees = new List<TroopSprite>();
            Zone zoneTemp = zone;
            bool affectedBaseAlready = false;

            // For i from 1 to 3 this checks the zone i steps ahead and i steps behind, with behind
            // counted past a double troop's back half. A double victim seen in two zones is added
            // once because of the Contains check.
            for (int i = 1; i <= 3; i++)
            {
                zoneTemp = getNeighborZone(i, true);

                if (zoneTemp != null)
                {
                    if (zoneTemp.Occupant != null && !splodees.Contains(zoneTemp.Occupant) && !zoneTemp.Occupant._card.HasAbility("FLYING") && !zoneTemp.Occupant.isSelfDestructing)
                        splodees.Add(zoneTemp.Occupant);
                }
                else if (!affectedBaseAlready)
                {
                    // When a step runs off the lane end, the commander to hit is chosen by
                    // comparing this troop's numeric zone id with fixed bounds; if that commander
                    // is still taking earlier damage, the amount is queued instead of awaited.
                    if ((int)zone.ZoneID <= 3)
                    {
                        if (The.One.battleMgr.CommanderBlue.damageLeftToTake > 0)
                            The.One.battleMgr.CommanderBlue.QueueUpDamage( _card.abilityValues["SELF DESTRUCT"]);
                        else
                            yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"]));

                        affectedBaseAlready = true;
                    }
                    else if ((int)zone.ZoneID >= 17)
                    {
                        if (The.One.battleMgr.CommanderYellow.damageLeftToTake > 0)
                            The.One.battleMgr.CommanderYellow.QueueUpDamage( _card.abilityValues["SELF DESTRUCT"]);
                        else
                            yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"]));

                        affectedBaseAlready = true;
                    }
                }

                zoneTemp = getNeighborZone(i, false);

                if (zoneTemp != null)
                {
                    if (zoneTemp.Occupant != null && !splodees.Contains(zoneTemp.Occupant) && !zoneTemp.Occupant._card.HasAbility("FLYING") && !zoneTemp.Occupant.isSelfDestructing)
                        splodees.Add(zoneTemp.Occupant);
                }
                else if (!affectedBaseAlready)
                {
                    if ((int)zone.ZoneID <= 3)
                    {
                        if (The.One.battleMgr.CommanderBlue.damageLeftToTake > 0)
                            The.One.battleMgr.CommanderBlue.QueueUpDamage( _card.abilityValues["SELF DESTRUCT"]);
                        else
                            yield return StartCoroutine(The.One.battleMgr.CommanderBlue.Damage(_card.abilityValues["SELF DESTRUCT"]));

                        affectedBaseAlready = true;
                    }
                    else if ((int)zone.ZoneID >= 17)
                    {
                        if (The.One.battleMgr.CommanderYellow.damageLeftToTake > 0)
                            The.One.battleMgr.CommanderYellow.QueueUpDamage( _card.abilityValues["SELF DESTRUCT"]);
                        else
                            yield return StartCoroutine(The.One.battleMgr.CommanderYellow.Damage(_card.abilityValues["SELF DESTRUCT"]));

                        affectedBaseAlready = true;
                    }
                }
            }

            int damageAmount = 0;

            if (_card != null)
            {
                // The SELF DESTRUCT value becomes negative for AdjustHealth, which still applies
                // each victim's ARMOR.
                damageAmount = _card.abilityValues["SELF DESTRUCT"] * -1;
            }

            foreach (TroopSprite troopSprite in splodees)
            {
                // A victim already recycled during the blast has no Troop and is skipped here and
                // in the waits below.
                if (troopSprite.troop != null)
                {
                    StartCoroutine(troopSprite.AdjustHealth(damageAmount));
                }
            }

            foreach (TroopSprite troopSprite in splodees)
            {
                while (troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating())
                {
                    yield return null;
                }

                while (troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == State.AnimatingEffect)
                {
                    yield return null;
                }
            }

            // now that the play is resolved and damage is applied, update the targets and rest of ap indicators if not animating

            aphpButtonRed.gameObject.SetActive(false);
            aphpButtonGreen.gameObject.SetActive(false);
            aphpButtonBlue.gameObject.SetActive(false);
            aphpButtonYellow.gameObject.SetActive(false);

            foreach (TroopSprite troopSprite in splodees)
            {
                if (troopSprite.troop != null)
                {
                    // Victims' death checks can start their own SELF DESTRUCT; the guard at the
                    // top of AnimateDeath stops a troop from dying twice.
                    StartCoroutine(troopSprite.CheckForDeath());
                }
            }

            // wait for all effects to resolve from the splode
            foreach (TroopSprite troopSprite in splodees)
            {
                while (troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.effectSprite.IsAnimating())
                {
                    yield return null;
                }

                while (troopSprite.troop != null && troopSprite.effectSprite.gameObject.activeInHierarchy && troopSprite.state == State.AnimatingEffect)
                {
                    yield return null;
                }
            }

            // now recycle self at the end
            Recycle();
        }
        else
        {
            // Turbo mode skips the death animation and recycles at once.
            if (!The.One.persistenceMgr.isTurboMode)
            {
                effectSprite.gameObject.SetActive(true);
                
                if (team == Team.BlueTeam)
                {
                    effectSprite.PlayAnim("death blue");
                }
                else
                {
                    effectSprite.PlayAnim("death yellow");
                }
                
                while (effectSprite.IsAnimating())
                {
                    yield return null;
                }
            }

            Recycle();
        }
    }

    /// <summary>
    /// Changes AP or HP on both the live Troop and its card copy, clamping each at 0; an HP change
    /// also moves maxHealthPoints so the new health survives later clamps. Example: an HP buff of 2
    /// on a 3/5 troop gives 5 of 7. A positive amount then plays the buff animation, zero or
    /// negative the debuff one.
    /// </summary>
    public IEnumerator BuffDebuff(BuffDebuffType buffDebuffType, int amount)
    {
        switch (buffDebuffType)
        {
            case BuffDebuffType.AP:
                _troop.attackPoints += amount;

                if (_troop.attackPoints < 0)
                    _troop.attackPoints = 0;
                    
                _card.attackPoints += amount;
                
                if (_card.attackPoints < 0)
                    _card.attackPoints = 0;
                
                UpdateApHpText();
                break;
            case BuffDebuffType.HP:
                _troop.healthPoints += amount;

                if (_troop.healthPoints < 0)
                    _troop.healthPoints = 0;
                    
                _card.healthPoints += amount;
                
                if (_card.healthPoints < 0)
                    _card.healthPoints = 0;

                _card.maxHealthPoints += amount;

                if (_card.maxHealthPoints < 0)
                    _card.maxHealthPoints = 0;

                UpdateApHpText();
                break;
        }

        if (amount > 0)
        {
            yield return StartCoroutine(AnimateBuff());
        }
        else
        {
            yield return StartCoroutine(AnimateDebuff());
        }
    }

    /// <summary>
    /// AnimateBuff and AnimateDebuff do nothing in turbo mode; otherwise they hold AnimatingEffect
    /// until the effect ends, which the waits in Deploy rely on.
    /// </summary>
    public IEnumerator AnimateBuff()
    {
        if (!The.One.persistenceMgr.isTurboMode)
        {
            _state = State.AnimatingEffect;
            effectSprite.gameObject.SetActive(true);
            effectSprite.PlayAnim("buff");

            while (effectSprite.IsAnimating())
            {
                yield return null;
            }

            effectSprite.gameObject.SetActive(false);
            _state = State.Default;
        }
    }

    public IEnumerator AnimateDebuff()
    {
        if (!The.One.persistenceMgr.isTurboMode)
        {
            _state = State.AnimatingEffect;
            effectSprite.gameObject.SetActive(true);
            effectSprite.PlayAnim("debuff");

            while (effectSprite.IsAnimating())
            {
                yield return null;
            }

            effectSprite.gameObject.SetActive(false);
            _state = State.Default;
        }
    }

    /// <summary>
    /// Unlike the buff animations, this one also plays in turbo mode; ABDUCT waits on it before
    /// recycling the candidate.
    /// </summary>
    public IEnumerator AnimateMagic()
    {
        _state = State.AnimatingEffect;
        effectSprite.gameObject.SetActive(true);
        effectSprite.PlayAnim("magic");

        while (effectSprite.IsAnimating())
        {
            yield return null;
        }

        effectSprite.gameObject.SetActive(false);
        _state = State.Default;
    }

    public void ShowBuffIcon()
    {
        aphpBuffIconSprite.gameObject.SetActive(true);
    }

    public void ShowDebuffIcon()
    {
        aphpDebuffIconSprite.gameObject.SetActive(true);
    }

    public void HideBuffIcon()
    {
        aphpBuffIconSprite.gameObject.SetActive(false);
    }

    public void HideDebuffIcon()
    {
        aphpDebuffIconSprite.gameObject.SetActive(false);
    }

    public void RemoveAbility(string abilityName)
    {
        _card.RemoveAbility(abilityName);
    }

    public void StopShouting()
    {
		abilityBubbleGO.SetActive(false);
	}

    /// <summary>
    /// Freezes the run sprite on its first frame, hides the shoot sprite and shows the sleep icon
    /// after the optional magic effect. _isStunned is set first, so an Attack in the meantime
    /// already fails. AnimatingEffect is not set, which is why PSYBLAST also waits on the effect
    /// sprite.
    /// </summary>
    public IEnumerator Stun(bool animate = true)
    {
        _isStunned = true;

        runSprite.StopAnim();
        runSprite.gameObject.SetActive(true);
        shootSprite.StopAnim();
        shootSprite.gameObject.SetActive(false);
        runSprite.SetFrame(card.cardName + " run", 0);

        if (animate)
        {
            effectSprite.gameObject.SetActive(true);
            effectSprite.PlayAnim( "magic" );

            while (effectSprite.IsAnimating())
            {
                yield return null;
            }

            effectSprite.gameObject.SetActive(false);
        }

        zzzSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called from TurnStartedEventHandler when a turn starts for the other team; restarts the run
    /// animation before clearing the flag.
    /// </summary>
    public void UnStun()
    {
        zzzSprite.gameObject.SetActive(false);
        StartRunning();
        _isStunned = false;
    }

    /// <summary>
    /// Shows the bubble and plays the animation named exactly as given, including composed names
    /// such as ARMOR followed by its value; a name with no animation still shows the bubble but
    /// plays nothing new. Only DOUBLE TIME and PUSHBACK mirror the icon for Yellow.
    /// </summary>
    public void ShoutAbility(string abilityName)
    {
        // animate the dialogs for the special cards (flip left for double time and pushback)
        if (abilityName == "DOUBLE TIME" || abilityName == "PUSHBACK")
        {
            if (team == Team.YellowTeam)
            {
                abilityIconSprite.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                abilityIconSprite.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        else
        {
            abilityIconSprite.transform.localScale = new Vector3(1, 1, 1);
        }

        abilityBubbleGO.SetActive(true);
        if (abilityIconSprite.GetAnim(abilityName) != null)
        {
            abilityIconSprite.PlayAnim(abilityName);
        }
    }

    #endregion

    #region Input Handling

    /// <summary>
    /// A press is a double tap when it comes within the threshold of the previous press and double
    /// taps are allowed. FunctionMode then decides the action: ChangeTeam flips the troop's side,
    /// the other listed modes do nothing, and any other mode shows the expanded card.
    /// _lastClickTime updates on every enabled press, so three quick presses make two double taps.
    /// </summary>
    private void Clicked(ref POINTER_INFO ptr)
    {	// Touch DOWN events only. 2nd click within threshold is 2-click.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS && _tapEnabled)
        {
            if (ptr.activeTime - _lastClickTime <= _dblClickThreshold && _doubleTapEnabled)
            {
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Button);

                switch (The.One.functionMode)
                {
                    case FunctionMode.ChangeTeam:
                        ChangeTeam(Util.GetOtherTeam(_team));
                        break;
                    case FunctionMode.Advance:
                        break;
                    case FunctionMode.Retreat:
                        break;
                    case FunctionMode.Attack:
                        break;
                    case FunctionMode.Heal:
                        break;
                    case FunctionMode.Stun:
                        break;
                    default:
                        The.One.expandedCard.Show(_card, true, false);
                        break;
                }
            }
            _lastClickTime = ptr.activeTime;
        }
    }

    /// <summary>
    /// Formats attack and health as, for example, 3/5; does nothing once the troop has been
    /// recycled.
    /// </summary>
    public void UpdateApHpText()
    {
		if (_troop != null)
		{
			aphpText.Text = _troop.attackPoints.ToString() + "/" + _troop.healthPoints.ToString();
		}
	}

    // reset the bonus points for healing and other things
    public void TurnStartedEventHandler()
    {
        // Healing pools refill to their full ability value. The troop is unstunned only when this
        // runs while the other team is current, so a stunned troop stays asleep through its own
        // team's turn.
        if (_card != null)
        {
            if (_card.HasAbility("BANDAGE"))
            {
                _bandagePoints = _card.abilityValues["BANDAGE"];
            }

            if (_card.HasAbility("REPAIR"))
            {
                _repairPoints = _card.abilityValues["REPAIR"];
            }

            if (_card.HasAbility("MUTATE FEEDER"))
            {
                _mutateFeederPoints = _card.abilityValues["MUTATE FEEDER"];
            }

            if (The.One.battleMgr.turnMgr.currentTeam != _team)
            {
                UnStun();
            }
        }
    }

    #endregion

    #region Game Mechanics

    /// <summary>
    /// Steps one zone toward the enemy unless the zone ahead is missing or a base zone. A MINE
    /// LAYER troop drops its mine in the zone it leaves before the occupancy check, unless its team
    /// already has one there. With push, a friendly ahead is advanced and an enemy ahead retreated,
    /// then this troop retries without push and stays if still blocked. The move runs as an
    /// unawaited coroutine.
    /// </summary>
    public void Advance(bool push = false)
    {
        // Advancing stops at the lane ends; BlueBase and YellowBase are not valid places to move
        // into.
        if (ForwardZone != null && ForwardZone.ZoneID != ZoneID.BlueBase && ForwardZone.ZoneID != ZoneID.YellowBase)
        {
            _state = State.Moving;

            // handle the minelayer ability
            if (hasLandMine && !zone.hasLandMine[_team]) // stay in back away from switches for minelayer
            {
                ShoutAbility("MINE LAYER");
                zone.DropLandMine(_team, _card.abilityValues["MINE LAYER"]);
                hasLandMine = false;
            }

            if (!ForwardZone.IsOccupied)
            {
                StartCoroutine(AnimateAdvancing());
            }
            else
            {
                TroopSprite occupant = ForwardZone.Occupant;

                if (push)
                {
                    if (occupant.team == _team)
                    {
                        occupant.Advance(true);
                        Advance(false);
                    }
                    else
                    {
                        occupant.Retreat(true);
                        Advance(false);
                    }
                }
                else
                    _state = State.Default;
            }
        }
    }

    /// <summary>
    /// Mirrors Advance backward through aftZone, which skips a double troop's own back half; a
    /// pushed retreat pushes the occupant behind further back whatever its team.
    /// </summary>
    public void Retreat(bool push = false)
    {
        if (aftZone != null)
        {
            _state = State.Moving;

            if (!aftZone.IsOccupied)
            {
                StartCoroutine(AnimateRetreating());
            }
            else
            {
                TroopSprite occupant = aftZone.Occupant;

                if (push)
                {
                    occupant.Retreat(true);
                    Retreat(false);
                }
                else
                    _state = State.Default;
            }
        }
    }

    /// <summary>
    /// The destination is one step ahead of zone; for a double troop the back half follows into the
    /// old front zone when AnimateMoving registers occupants.
    /// </summary>
    public IEnumerator AnimateAdvancing()
    {
        Zone destinationZone = _team == Team.BlueTeam ? zone.RightNeighbor : zone.LeftNeighbor;

        yield return StartCoroutine(AnimateMoving(destinationZone, false));
    }

    /// <summary>
    /// The destination is one step behind zone, the front half, not aftZone.
    /// </summary>
    public IEnumerator AnimateRetreating()
    {
        Zone destinationZone = _team == Team.BlueTeam ? zone.LeftNeighbor : zone.RightNeighbor;

        yield return StartCoroutine(AnimateMoving(destinationZone, true));
    }

    /// <summary>
    /// Frees the current zone or zones first, then slides in steps of 4 times Time.timeScale every
    /// 0.025 seconds until the next step would pass the target x, snaps onto it and claims the
    /// destination zones. Example: from x 0 toward 10 it steps to 4 and 8, then snaps to 10. Turbo
    /// mode skips the slide; only x changes.
    /// </summary>
    public IEnumerator AnimateMoving(Zone destinationZone, bool retreating = false)
    {
        // clear out the zone data to start
        zone.Occupant = null;

        if (_card.troopSize == 2)
        {
            if (_team == Team.BlueTeam)
            {
                zone.LeftNeighbor.Occupant = null;
            }
            else
            {
                zone.RightNeighbor.Occupant = null;
            }
        }

        // move the troop this much to the left or right so it is centered over the double zone it will occupy
        int xOffset = (_card.troopSize - 1) * (_team == Team.BlueTeam ? -11 : 11 );

        // stepDistance is recomputed after each wait so a timeScale change during a move takes
        // effect on the next step.
        float stepDistance = 4 * Time.timeScale;

        if (!The.One.persistenceMgr.isTurboMode)
        {
            // step right when blue advances or yellow retreats, otherwise step left
            if ((_team == Team.BlueTeam && !retreating) || (_team == Team.YellowTeam && retreating))
            {
                while (transform.position.x + stepDistance < destinationZone.transform.position.x + xOffset)
                {
                    transform.Translate(new Vector3(stepDistance, 0, 0));
                    yield return new WaitForSeconds(0.025f);
                    stepDistance = 4 * Time.timeScale;
                }
            }
            else
            {
                while (transform.position.x - stepDistance > destinationZone.transform.position.x + xOffset)
                {
                    transform.Translate(new Vector3(-stepDistance, 0, 0));
                    yield return new WaitForSeconds(0.025f);
                    stepDistance = 4 * Time.timeScale;
                }
            }
        }

        // snap to the final position
        transform.position = new Vector3(destinationZone.transform.position.x + xOffset, transform.position.y, transform.position.z);

        // set the new zone
        zone = destinationZone;

        // register the occupants - left zone
        destinationZone.Occupant = this;
		
		if (_card != null)
		{
			if (_card.troopSize == 2)
			{
				if (_team == Team.BlueTeam)
				{
					destinationZone.LeftNeighbor.Occupant = this;
				}
				else
				{
					destinationZone.RightNeighbor.Occupant = this;
				}
			}
		}
		else
		{
			Debug.LogWarning("card is null for " + name + " while trying to move");
		}
        
        // The name carries lane and zone, so it is refreshed after every move.
        RefreshGameObjectName();

        _state = State.Default;
    }

    /// <summary>
    /// Sets off an enemy mine in the troop's zone and, for a double troop, in its back-half zone,
    /// waiting on each zone's own coroutine. If the first blast leaves the troop recycled, _card is
    /// null and the back half is not checked.
    /// </summary>
    public IEnumerator CheckForEnemyLandMine()
    {
        Team enemyTeam = Util.GetOtherTeam(_team);

        if (zone.hasLandMine[enemyTeam])
        {
            The.One.logMgr.Game(_team + " " + name + " triggered an enemy land mine");
            yield return zone.StartCoroutine(zone.SplodeLandMine(this));
        }

        if (_card != null && _card.troopSize == 2)
        {
            if (_team == Team.BlueTeam && zone.LeftNeighbor.hasLandMine[enemyTeam])
            {
                The.One.logMgr.Game(_team + " " + name + " triggered an enemy land mine");
                yield return zone.LeftNeighbor.StartCoroutine(zone.LeftNeighbor.SplodeLandMine(this));
            }
            else if (_team == Team.YellowTeam && zone.RightNeighbor.hasLandMine[enemyTeam])
            {
                The.One.logMgr.Game(_team + " " + name + " triggered an enemy land mine");
                yield return zone.RightNeighbor.StartCoroutine(zone.RightNeighbor.SplodeLandMine(this));
            }
        }
    }

    /// <summary>
    /// Switches to the run sprite and plays the card name followed by run; a missing animation only
    /// logs a warning. card must be set.
    /// </summary>
    public void StartRunning()
    {
        shootSprite.gameObject.SetActive(false);
        runSprite.gameObject.SetActive(true);
        string animName = card.cardName + " run";

        if (runSprite.GetAnim(animName) != null)
        {
            runSprite.PlayAnim(animName);
        }	// These can be NULL! If you have garbage in your SpriteLibrary.
        else
        {
            Debug.LogWarning("no run animation found for " + animName);
        }
    }

    /// <summary>
    /// Sets State.Shooting, which starts the box blink in Update, moves the troop to local z -500
    /// until StopShooting restores its layer depth, and starts the shot sound loop.
    /// </summary>
    public void StartShooting()
    {
        _state = State.Shooting;
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -500);
        runSprite.gameObject.SetActive(false);
        shootSprite.gameObject.SetActive(true);
        string animName = card.cardName + " shoot";

        if (shootSprite.GetAnim(animName) != null)
        {
            shootSprite.PlayAnim(animName);
        }	// These can be NULL! If you have garbage in your SpriteLibrary.
        else
        {
            Debug.LogWarning("no shoot animation found for " + animName);
        }
        StartCoroutine(ShootSoundLoop());
    }

    public IEnumerator ShootSoundLoop()
    {

        // Plays one shot sound per cycle of the animation current when the loop began: a 10 fps,
        // 5-frame animation sounds every 0.5 seconds. The loop ends once the shoot sprite is
        // hidden, after its current wait.
        UVAnimation currentUVAnimation = shootSprite.animations[shootSprite.CurAnimIndex];

        while (shootSprite.gameObject.activeSelf)
        {
                The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Shoot1);
                yield return new WaitForSeconds((1f/currentUVAnimation.framerate) * currentUVAnimation.GetFrameCount() );
        }

    }

    /// <summary>
    /// Restores depth through the layer's UpdateZ, returns to Default and running, and leaves the
    /// role box showing with the team box hidden.
    /// </summary>
    public void StopShooting()
    {
        GetComponent<FixedSpriteLayer>().UpdateZ();
        _state = State.Default;
        StartRunning();

        GameObject myBox = _team == Team.BlueTeam ? aphpButtonBlue.gameObject : aphpButtonYellow.gameObject;
        GameObject otherBox = _card.role == CardRole.Push ? aphpButtonGreen.gameObject : aphpButtonRed.gameObject;

        otherBox.SetActive(true);
        myBox.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Spaces become underscores and the enum names are appended: a card named Scout Team in lane A
    /// at YellowTube gives Scout_Team_LaneA_ZoneYellowTube. Needs both _card and zone.
    /// </summary>
    public void RefreshGameObjectName()
    {
        name = _card.cardName.Replace(" ", "_") + "_Lane" + zone.LaneID + "_Zone" + zone.ZoneID;
    }
}
