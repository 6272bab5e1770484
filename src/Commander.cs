/*
 * Tracks one team's commander hit points, shows them in a label, and moves them one point at a
 * time in coroutines. Damage takes a point per pass with a bomb effect and the avatar's hurt
 * animation, Heal adds a point per pass with a heal animation, and IncrementHp counts up to maxHp
 * on a timer. The public flags let idle checks see whether any of these is running. Turbo mode
 * skips the per-point animations but keeps the per-point bookkeeping, and save and restore keep
 * only current HP under a key chosen by team.
 */
using UnityEngine;
using System.Collections;

public class Commander : MonoBehaviour {
	
	// assets
	public PackedSprite avatarHealSprite; // scale up then down while animating
	public SpriteText hpText; 

	// for idle state checks
	private bool _isAnimating;
	public bool isAnimating{
		get{
			return _isAnimating;
		}
	}
	/// <summary>
	/// Damage loops while this stays above zero, so QueueUpDamage adds to a pass that is already
	/// running; a game-over break leaves the remainder in place until Reset zeroes it.
	/// </summary>
	public bool isTakingDamage{get;set;}
	public int damageLeftToTake{get;set;}
	public bool isHealing{get;set;}

	public Team team;

	public CommanderAvatar avatar; // just for some read only fun

	private int _maxHp;
	public int maxHp{
		get{
			return _maxHp;
		}
		set{
			_maxHp = value;
		}
	}
	private int _currentHp;
	public int currentHp{
		get{
			return _currentHp;
		}
		set{
			_currentHp = value;
		}
	}

	public void Awake() {
		damageLeftToTake = 0;
	}

	public void Reset() {
		StopAllCoroutines();
		isTakingDamage = isHealing = _isAnimating = false;
		damageLeftToTake = 0;
		_currentHp = 0;
		UpdateHpText();
		avatarHealSprite.gameObject.SetActive(false);
	}

	/// <summary>
	/// A team other than blue or yellow writes nothing here and reads nothing in RestoreState.
	/// </summary>
	public void SaveState(ES2Writer writer) {
		if(team == Team.BlueTeam){
			writer.Write(_currentHp, "cmdr-chpb");
		}
		if(team == Team.YellowTeam){
			writer.Write(_currentHp,"cmdr-chpy");
		}
	}

	public void RestoreState(ES2Reader reader) {
		if(team == Team.BlueTeam){
			_currentHp = reader.Read<int>("cmdr-chpb");
		}
		if(team == Team.YellowTeam){
			_currentHp = reader.Read<int>("cmdr-chpy");
		}
		UpdateHpText();
	}
	
	public void AddHp(int hpToAdd) {
		_currentHp += hpToAdd;		
		UpdateHpText();
	}
	
	public void QueueUpDamage(int hpToSubtract) {
		damageLeftToTake += hpToSubtract;
	}
	
	public IEnumerator Damage(int hpToSubtract, string source="") {
		damageLeftToTake += hpToSubtract;
		if(team == Team.BlueTeam) {
			The.One.medalMgr.isBorderGuard = false;
		}
		isTakingDamage = true;
		// Each pass removes one point. Example: yellow at 1 taking 3 from a source not in the list
		// below goes to 0 without ending, then to -1 and -2, calling Overkill on each of those two
		// passes.
		while(damageLeftToTake>0) {
			// medal check
			if(The.One.battleMgr.turnMgr.currentTeam == Team.BlueTeam) if(team == Team.YellowTeam) The.One.medalMgr.damageDoneThisTurn++;
			if(team == Team.YellowTeam) The.One.battleMgr.scoreMgr.AddPoints(The.One.csvMgr.scoreAmountDict["ENEMY_BASE_1_DAMAGE"]);
			// The label is refreshed before the decrement, so during the animation it still shows
			// the old value; the refresh after the loop shows the final one.
			UpdateHpText();
			if(!The.One.persistenceMgr.isTurboMode) {
				_isAnimating = true;
				// syncing this to screenshake is hard to do
				// from pre-authored .mov files, so just weighting it towards the front end of screenshake seems to read well enough
				GameObject bombEffectGO = The.One.bombEffectPool.Pop();
				bombEffectGO.transform.parent = avatar.transform;
				bombEffectGO.transform.localPosition = Vector3.zero;
				bombEffectGO.transform.Translate(Vector3.back);
				bombEffectGO.GetComponent<PackedSprite>().PlayAnim(team+" big");
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Bomb1);
				yield return StartCoroutine(avatar.Hurt());
				while(bombEffectGO.GetComponent<PackedSprite>().IsAnimating()) {
					yield return null;
				}
				The.One.bombEffectPool.Add(bombEffectGO);
			}
			// The checks below read the blue and yellow commanders through battleMgr rather than
			// this instance, so they apply whichever commander is being damaged.
			_currentHp--;

			// player one lost the game
			if (The.One.battleMgr.CommanderBlue.currentHp <= 0) {
				// set "GAME OVER" and exit to the map screen
				The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
				break;
			}

			// detonation?  no chaining floories
			if (The.One.battleMgr.CommanderYellow.currentHp == 0) {
				if (source == "QUANTUM OVERLOAD" ||
				    source == "UNSTABLE PHASER!" ||
				    source == "MUTATE INTRUDER!" ||
				    source == "SPACE GARBAGE") {
					The.One.gameMgr.StartCoroutine(The.One.gameMgr.GameOverMan());
					break;
				}
			} 

			// overkills
			if (The.One.battleMgr.CommanderYellow.currentHp < 0) {
				The.One.gameMgr.Overkill();
				
			}
			
			damageLeftToTake--;
		}

		// just to make sure
		UpdateHpText();
		isTakingDamage = false;
		_isAnimating = false;

	}
	
	public IEnumerator Heal(int hpToAdd) {

		avatarHealSprite.gameObject.SetActive(true);
		isHealing = true;

		// animate the numbers
		for(int i=0;i<hpToAdd;i++) {
			_currentHp++;
			UpdateHpText();
			
			if(!The.One.persistenceMgr.isTurboMode) {
				_isAnimating = true;
				The.One.soundMgr.PlayOneShot(SoundMgr.SoundName.Heal);
				avatarHealSprite.PlayAnim(0);
				while(avatarHealSprite.IsAnimating()) {
					yield return null;
				}
			}
		}
		
		avatarHealSprite.gameObject.SetActive(false);
		isHealing = false;
		_isAnimating = false;

		if(team == Team.BlueTeam) {
			The.One.medalMgr.pointsHealedBlueTotal += hpToAdd;
		}
	}
	
	public void StartIncrementingHp() {
		StartCoroutine("IncrementHp");
	}
	
	/// <summary>
	/// Adds one point every 0.04 s, so going from 0 to 20 takes about 0.8 s, and nothing is added
	/// if current HP already meets maxHp; Reset's StopAllCoroutines halts it.
	/// </summary>
	private IEnumerator IncrementHp() {
		while(_currentHp < _maxHp) {
			
			yield return new WaitForSeconds(.04f);
			AddHp(1);
		}
		yield return null;
	}

	public void UpdateHpText() {
		hpText.Text = _currentHp.ToString();
	}
}
