/*
 * Runs the versus screen, in which a blue and a yellow door panel slide in from the screen edges
 * to meet in the middle and then slide back out. Awake and InitLayout park the object off screen.
 * CloseDoors builds the striped backing, shows the opposing commander's name and avatar, animates
 * the doors shut and plays a slam. OpenDoors snaps both doors to the center, animates them apart
 * and asks The.One to unload the screen.
 */
using UnityEngine;
using System.Collections;

public class VS : MonoBehaviour {
	public GameObject blue;
	public GameObject yellow;
	public BTButton backgroundTemplateBlue;
	public BTButton backgroundTemplateYellow;
	public PackedSprite vsSprite;
	public PackedSprite[] yellowNameSprites;
	public PackedSprite[] yellowAvatarSprites;

	public void Awake() {
		Util.MoveOffScreen( this.gameObject );
	}
	
	public void InitLayout() {
		Util.CenterOnScreen( this.gameObject );

		// This is the number of 64-unit copies needed to cover half the screen height, plus one
		// spare. With a half height of 128 it comes to 3, so i runs from -3 to 3 and seven copies
		// of each template are made.
		int halfMaxColors = Mathf.CeilToInt( The.One.mainCamera.screenHalfHeightMagnified / 64 );
		halfMaxColors += 1;
		
		GameObject backingBlue = null;
		GameObject backingYellow = null;
		for( int i = -halfMaxColors; i <= halfMaxColors; i++ )
		{
			backingBlue = (GameObject) Instantiate( backgroundTemplateBlue.gameObject );
			backingBlue.transform.parent = backgroundTemplateBlue.transform.parent;
			backingBlue.transform.localPosition = Vector3.zero;
			// Each copy moves 64 up and 16 sideways per index, forming a diagonal stripe; blue
			// sits 8 right of the template origin and yellow 8 left.
			backingBlue.transform.Translate( new Vector3( (i * 16) + 8, i * 64, 0 ) );
			
			backingYellow = (GameObject) Instantiate( backgroundTemplateYellow.gameObject );
			backingYellow.transform.parent = backgroundTemplateYellow.transform.parent;
			backingYellow.transform.localPosition = Vector3.zero;
			backingYellow.transform.Translate( new Vector3( (i * 16) - 8, i * 64, 0 ) );
		}
		
		// The templates are hidden so only the copies show, and every name and avatar is hidden so
		// CloseDoors can show just the opponent's.
		backgroundTemplateBlue.gameObject.SetActive( false );
		backgroundTemplateYellow.gameObject.SetActive( false );
		for( int i = yellowNameSprites.Length - 1; i >= 0; i-- ) {
			if( yellowNameSprites[i] != null ) {
				yellowNameSprites[i].gameObject.SetActive( false );
			}
		}
		for( int i = yellowAvatarSprites.Length - 1; i >= 0; i-- ) {
			if( yellowAvatarSprites[i] != null ) {
				yellowAvatarSprites[i].gameObject.SetActive( false );
			}
		}
		
		Util.MoveOffScreen( this.gameObject );
	}
	
	public IEnumerator CloseDoors() {
		InitLayout();
		Util.CenterOnScreen( this.gameObject );
		vsSprite.gameObject.SetActive( false );

		// Both arrays are indexed by the EnemyCommander value, so their order must follow that
		// enum.
		yellowNameSprites[ (int)(The.One.gameMgr.opposingCommander) ].gameObject.SetActive( true );
		yellowAvatarSprites[ (int)(The.One.gameMgr.opposingCommander) ].gameObject.SetActive( true );
		
		// The doors start 41 units beyond each screen edge, the same distance the loops use as
		// their full travel.
		blue.transform.localPosition = new Vector3( -The.One.mainCamera.screenHalfWidthMagnified - 41, 0, 0 );
		yellow.transform.localPosition = new Vector3( The.One.mainCamera.screenHalfWidthMagnified + 41, 0, 0 );
		
		yield return null;
		
		float animTime = 0.2f;
		while( blue.transform.localPosition.x < 0 && yellow.transform.localPosition.x > 0 ) {
			// Each frame moves a share of the full travel scaled by deltaTime, so closing takes
			// about animTime, 0.2 seconds, at any frame rate.
			float xDelta = Time.deltaTime / animTime * ( The.One.mainCamera.screenHalfWidthMagnified + 41 );
			
			blue.transform.Translate( new Vector3( xDelta, 0, 0 ) );
			yellow.transform.Translate( new Vector3( -xDelta, 0, 0 ) );

			// If a door overshoots the center, both doors snap to 0 before the loop ends, so they
			// never cross.
			if( blue.transform.localPosition.x > 0 || yellow.transform.localPosition.x < 0 ) {
				blue.transform.localPosition = new Vector3( 0, 0, 0 );
				yellow.transform.localPosition = new Vector3( 0, 0, 0 );
				yield return null;
				break;
			}
			
			yield return null;
		}
		
		vsSprite.gameObject.SetActive( true );
		The.One.soundMgr.PlayOneShot( SoundMgr.SoundName.DoorSlam );
	}
	
	public IEnumerator OpenDoors() {
		blue.transform.localPosition = new Vector3( 0, 0, 0 );
		yellow.transform.localPosition = new Vector3( 0, 0, 0 );
		vsSprite.gameObject.SetActive( false );
		
		yield return null;
		
		float animTime = 0.5f;
		// Opening reverses the motion over 0.5 seconds until either door gets back to its
		// off-screen start.
		while( blue.transform.localPosition.x > -The.One.mainCamera.screenHalfWidthMagnified - 41 && yellow.transform.localPosition.x < The.One.mainCamera.screenHalfWidthMagnified + 41 ) {
			float xDelta = Time.deltaTime / animTime * ( The.One.mainCamera.screenHalfWidthMagnified + 41 );

			blue.transform.Translate( new Vector3( -xDelta, 0, 0 ) );
			yellow.transform.Translate( new Vector3( xDelta, 0, 0 ) );
			
			if( blue.transform.localPosition.x >= 0 || yellow.transform.localPosition.x <= 0 ) {
				The.One.UnloadVS();
			}
			
			yield return null;
		}
		
		// UnloadVS runs once the loop ends with the doors fully open.
		The.One.UnloadVS();
	}
}
