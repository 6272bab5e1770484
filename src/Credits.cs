/*
 * Runs the ending and credits screen. PlayEnding or PlayOnlyCredits activates the object, lays it
 * out and starts PlayEndingLoop, which may first type out an ending message and fade in a rainbow,
 * then appends the credit lines and sets isScrolling. Update then moves the label and sprite
 * upward until the label passes a height, may pick a random next commander, stores that the ending
 * was seen, and goes to the victory debrief or the main menu. Reset clears the state and
 * deactivates the object, and Awake calls it so the screen starts hidden.
 */
using UnityEngine;
using System.Collections;

public class Credits : MonoBehaviour {

	public UIButton skipButton;

	// i know...but it's for hacky stuff so it's just for me
	public PackedSprite hateBitSprite;

	public bool isVictory { get; set; }
	public bool isScrolling { get; set; }
	
	/// <summary>
	/// slowTextDelay is the gap between typed characters; scrollDelay is both the scroll step
	/// interval and the alpha step of the rainbow fade.
	/// </summary>
	public const float slowTextDelay = .15f;
	public const float scrollDelay = .1f;
	
	public SpriteText creditsLabel;
	public PackedSprite rainbowSprite;

	public void Awake() {
		Reset();
	}
	
	private float timeSinceLastScroll;
	private bool _isEnding;
	public void Update() {
		if(isScrolling) {
			timeSinceLastScroll += Time.deltaTime;
			// One unit every 0.1 s.
			if(timeSinceLastScroll>=scrollDelay) {
				// Setting the timer to zero rather than subtracting the delay drops any overshoot,
				// so at low frame rates the scroll runs slower than ten units a second.
				timeSinceLastScroll = 0;
				hateBitSprite.transform.Translate(Vector3.up);
				creditsLabel.transform.Translate(Vector3.up);
			}

			// This block runs once per show, since isScrolling is cleared first and Reset then
			// deactivates the object.
			if (creditsLabel.transform.position.y>600) {
				isScrolling = false;
				
				// completing credits with no opponent set picks a random commander for next time
				if(The.One.gameMgr.opposingCommander==EnemyCommander.None) {
					// Random.Range with float bounds includes its upper bound, so the cast gives 2
					// to 6, and 7 only when exactly 7.0 is returned.
					The.One.gameMgr.opposingCommander = (EnemyCommander)(int)Random.Range(2f,7f);
				}
				
				if (_isEnding) {
					// Only the full ending path sets _isEnding, so credits alone never store this
					// flag.
					PlayerPrefs.SetInt("credits",1);
				}
				
				if(isVictory){
					The.One.soundMgr.StopAll();
					StartCoroutine(The.One.debrief.Victory()); 
				}else{
					The.One.mainMenu.Show();
				}
				Reset();
			}
		}
	}

	public void InitLayout() {
		// screen size and positions
		skipButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		skipButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		skipButton.UpdateCamera();
		
		// Places the rainbow at the positive-x, negative-y corner of the magnified screen, keeping
		// its depth.
		rainbowSprite.transform.position = new Vector3(The.One.mainCamera.screenHalfWidthMagnified,-The.One.mainCamera.screenHalfHeightMagnified,rainbowSprite.transform.position.z);

		hateBitSprite.transform.localPosition = new Vector3(0,0,-10);
		creditsLabel.transform.localPosition = new Vector3(0,-44,-10);
	}

	public void Reset() {
		// Activating first and deactivating last leaves the object hidden, which also stops Update
		// and any coroutine running on it, such as a PlayEndingLoop in progress.
		gameObject.SetActive(true);
		_isEnding = false;
		isVictory = false;
		isScrolling = false;
		rainbowSprite.SetColor(new Color(.5f,.5f,.5f,0f));
		creditsLabel.Text = string.Empty;
		gameObject.SetActive(false);
	}

	public void PlayEnding() {
		// The object has to be active before StartCoroutine, since Unity cannot start a coroutine
		// on an inactive object.
		gameObject.SetActive(true);
		InitLayout();
		StartCoroutine(PlayEndingLoop(true));
	}
	
	public void PlayOnlyCredits() {
		gameObject.SetActive(true);
		InitLayout();
		StartCoroutine(PlayEndingLoop(false));
	}

	public IEnumerator PlayEndingLoop(bool ending=false) {
		The.One.starfield.SetPosition(new Vector2(0,350)); // opening
		
		
		if(ending) {
			_isEnding = true;
			// credits alone hide it, so the ending shows it again
			hateBitSprite.gameObject.SetActive(true);

			yield return new WaitForSeconds(2);
			string endingText = "CONGRATULATION!" + System.Environment.NewLine + System.Environment.NewLine;
			endingText += "YOU ARE KILL HATE BIT!" + System.Environment.NewLine + System.Environment.NewLine;
			endingText += "GALAXY IS RESCUED.";
			creditsLabel.Text = string.Empty;

			// show text
			while(endingText.Length>0) {
				// Moves the first remaining character onto the label every 0.15 s; newline
				// characters take a step too.
				creditsLabel.Text += endingText.Substring(0,1);
				if(endingText.Length==1) {
					endingText = string.Empty;
				} else {
					endingText = endingText.Substring(1);
				}
				yield return new WaitForSeconds(slowTextDelay);
			}

			// rainbows
			float newAlpha = 0;
			// Alpha rises by 0.1 every 0.4 s, so the fade reaches full after about ten steps,
			// roughly four seconds.
			while(newAlpha<=1) {
				newAlpha+=scrollDelay;
				rainbowSprite.SetColor(new Color(1,1,1,newAlpha));
				yield return new WaitForSeconds(.4f);
			}
		} else {
			// isn't ending, so have to reset this...
			_isEnding = false;

			// credits only, take out the ending specific things
			hateBitSprite.gameObject.SetActive(false);
		}
		
		// credits
       	creditsLabel.Text += System.Environment.NewLine;
		// These blank lines put space between any ending text and the first heading; with credits
		// alone the label was emptied by Reset, so they open it.
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;

		creditsLabel.Text += "CONCEIVED, DESIGNED, AND DRAWN BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "DANA VOSS" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		
		creditsLabel.Text += "PROGRAMMED BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "LEE HARTWELL"+ System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "SAM OKAFOR" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;

		creditsLabel.Text += "MUSIC BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "WAVEFORM FOX" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		
		creditsLabel.Text += "SOUND DESIGN BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "DANA VOSS" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "LEE HARTWELL" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;

		creditsLabel.Text += "QA BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "ROBIN ESTES" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;

		creditsLabel.Text += "PRODUCED BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "JORDAN PIKE" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		
		creditsLabel.Text += "DEVELOPED BY:" + System.Environment.NewLine;
		creditsLabel.Text += System.Environment.NewLine;
		creditsLabel.Text += "EXAMPLE STUDIO";
		
		// Hands the rest to Update, which scrolls until the label passes the height threshold.
		isScrolling = true;
	}

	/// <summary>
	/// Skipping leads on as the end of the scroll does, to the victory debrief after a win, else
	/// the main menu; the credits flag and random commander pick in Update never happen.
	/// </summary>
	public void SkipButtonTapped() {
		if (isVictory) {
			The.One.soundMgr.StopAll();
			StartCoroutine(The.One.debrief.Victory());
		} else {
			The.One.mainMenu.Show();
		}
		Reset();
	}
}
