using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Speaks the commanders' lines in the battle's speech bubble. A line is typed out letter by
/// letter while the speaker's avatar talks, then stays up until it is hidden. The bubble's button
/// calls BubbleTapped.
/// </summary>
public class SpeechManager : MonoBehaviour {
	public enum State {
		Idle,
		Talking
	}
	
	private State _state = State.Idle;
	/// <summary>
	/// Talking while a line is being typed out.
	/// </summary>
	public State state {
		get { return _state; }
	}
	
	public float secondsPerLetter = 0.02f;
	/// <summary>
	/// How long a line from SpeakLoop stays up once it is typed out.
	/// </summary>
	public float secondsToHold = 3f;
	
	/// <summary>
	/// Bumped by every new line and every hide, so a loop still running for an older line sees it
	/// and quits.
	/// </summary>
	private int _lineCount = 0;
	
	/// <summary>
	/// The bubble the current line is in. A bubble destroyed with its battle reads as null.
	/// </summary>
	private GameObject _bubbleGO;
	
	/// <summary>
	/// Shows the text in the speech bubble and finishes once it is all typed out. The bubble stays
	/// up until HideAllSpeech, a tap on it, or the next line.
	/// </summary>
	public IEnumerator SayThisAndWait(Team speaker, string text) {
		_lineCount++;
		int lineCount = _lineCount;
		CommanderAvatar avatar = AvatarFor(speaker);
		
		_bubbleGO = The.One.battleMgr.yellowBubbleGO;
		_bubbleGO.SetActive(true);
		The.One.battleMgr.yellowSpriteText.Text = string.Empty;
		_state = State.Talking;
		if (avatar != null) {
			avatar.Talking();
		}
		
		float startTime = Time.time;
		int lettersShown = 0;
		while (lettersShown < text.Length) {
			lettersShown = (int)Mathf.Min(text.Length, 1 + (Time.time - startTime) / secondsPerLetter);
			The.One.battleMgr.yellowSpriteText.Text = text.Substring(0, lettersShown);
			if (lettersShown < text.Length) {
				yield return null;
			}
			// Hidden or replaced while typing: the newer call has taken over the bubble.
			if (lineCount != _lineCount) {
				yield break;
			}
		}
		
		StopTalking(avatar);
	}
	
	/// <summary>
	/// The opponent says a line from the dialog CSV for the situation (a card name, or "AI
	/// DAMAGED" / "PLAYER DAMAGED"), holds it for secondsToHold and hides it. Lines do not repeat
	/// until all of them have been said. Unless interrupt is set, nothing is said while another
	/// line is up.
	/// </summary>
	public IEnumerator SpeakLoop(string situation, bool interrupt = false) {
		if (!interrupt && _bubbleGO != null && _bubbleGO.activeSelf) {
			yield break;
		}
		List<string> quotes = The.One.csvMgr.GetDialog(The.One.gameMgr.opposingCommanderSpriteName, situation);
		if (quotes.Count == 0) {
			yield break;
		}
		string quote = quotes[Random.Range(0, quotes.Count)];
		The.One.csvMgr.UseDialog(quote);
		
		yield return StartCoroutine(SayThisAndWait(Team.YellowTeam, quote));
		
		int lineCount = _lineCount;
		float hideTime = Time.time + secondsToHold;
		while (Time.time < hideTime) {
			if (lineCount != _lineCount) {
				yield break;
			}
			yield return null;
		}
		if (lineCount == _lineCount) {
			HideAllSpeech();
		}
	}
	
	public void HideAllSpeech() {
		_lineCount++;
		_bubbleGO = null;
		if (!The.One.battleMgrExists) {
			_state = State.Idle;
			return;
		}
		The.One.battleMgr.yellowSpriteText.Text = string.Empty;
		The.One.battleMgr.yellowBubbleGO.SetActive(false);
		StopTalking(AvatarFor(Team.YellowTeam));
		StopTalking(AvatarFor(Team.BlueTeam));
	}
	
	/// <summary>
	/// A tap on the bubble puts it away.
	/// </summary>
	public void BubbleTapped() {
		HideAllSpeech();
	}
	
	/// <summary>
	/// A hurt or defeated avatar is left as it is; Hurt itself goes back to idle or talk.
	/// </summary>
	private void StopTalking(CommanderAvatar avatar) {
		_state = State.Idle;
		if (avatar != null && avatar.currentAvatarType == CommanderAvatar.AvatarType.Talking) {
			avatar.Idle();
		}
	}
	
	private CommanderAvatar AvatarFor(Team speaker) {
		Commander commander = speaker == Team.BlueTeam ? The.One.battleMgr.CommanderBlue : The.One.battleMgr.CommanderYellow;
		if (commander == null) {
			return null;
		}
		return commander.avatar;
	}
}
