using UnityEngine;
using System.Collections;

public class CommanderAvatar : MonoBehaviour {

	public enum AvatarType{
		Portrait,
		Idle,
		Talking,
		Hurt,
		Defeated
	};

	private AvatarType _currentAvatarType;
	public AvatarType currentAvatarType{
		get{
			return _currentAvatarType;
		}
	}

	public PackedSprite sprite;

	public EnemyCommander commander;

	public void Portrait() {
		PlayAnim("portrait");				
		_currentAvatarType = AvatarType.Portrait;
	}

	public void Idle() {
		PlayAnim("idle");
		_currentAvatarType = AvatarType.Idle;
	}
	
	/// <summary>
	/// Does not replace a hurt anim; Hurt chooses talk or idle once it finishes.
	/// </summary>
	public void Talking() {
		if(_currentAvatarType!=AvatarType.Hurt) {
			if (commander == EnemyCommander.CplKrak) { // he doesn't get a talk...
				Idle();
			} else {
				PlayAnim("talk");
				_currentAvatarType = AvatarType.Talking;
			}
		}
	}

	// hurt looks better if it's opening, so we don't do the talk vs idle check...seems lame but fine because i'm a hack
	public IEnumerator Hurt() {
		PlayAnim("hurt");
		_currentAvatarType = AvatarType.Hurt;
		// Ends early, and leaves the new state, when another state change replaces Hurt during the anim.
		while(_currentAvatarType==AvatarType.Hurt && sprite.IsAnimating()) {
			yield return null;
		}
		if(_currentAvatarType!=AvatarType.Hurt) {
			yield break;
		}
		_currentAvatarType = AvatarType.Idle;

		if(The.One.speechMgr.state == SpeechManager.State.Talking && commander!=EnemyCommander.None) {
			Talking();
		} else {
			Idle();
		}
	}

	public void Defeated() {
		if (commander == EnemyCommander.SgtSlam) {
			PlayAnim("portrait");
			_currentAvatarType = AvatarType.Portrait;
		} else {
			PlayAnim("defeated");
			_currentAvatarType = AvatarType.Defeated;
		}
	}

	/// <summary>
	/// Anim names are "&lt;sprite prefix&gt; &lt;suffix&gt;"; the player uses the prefix "PLAYER".
	/// </summary>
	private void PlayAnim(string suffix) {
		if(commander==EnemyCommander.None) {
			sprite.PlayAnim("PLAYER " + suffix);
		} else {
			sprite.PlayAnim(GameMgr.SpriteNameForCommander(commander) + " " + suffix);
		}
	}
}
