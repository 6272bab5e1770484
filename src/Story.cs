/*
 * Slides the story sprite in from the right, holds it three seconds, slides it out left, then
 * starts the title animation. InitLayout must run first, since it sets the three x stops that
 * PlayAnim and PlayAnimHideStory compare against and parks the object off screen until PlayAnim
 * recenters it.
 */
using UnityEngine;
using System.Collections;

public class Story : MonoBehaviour {
	public PackedSprite storySprite;
	public UIButton overlayButton;
	private float originX;
	private float centerX;
	private float destinationX;

	public void InitLayout() {
		Util.CenterOnScreen(gameObject);
		originX = The.One.mainCamera.screenHalfWidthMagnified;
		centerX = -The.One.mainCamera.screenHalfWidthMagnified;
		destinationX = -The.One.mainCamera.screenHalfWidthMagnified - storySprite.width;
		
		overlayButton.width = The.One.mainCamera.screenWidthMagnified + 20;
		overlayButton.height = The.One.mainCamera.screenHeightMagnified + 20;
		storySprite.transform.position = new Vector3(originX, 0, 0);
		
		Util.MoveOffScreen(gameObject);
	}
	
	public IEnumerator PlayAnim() {
		Util.CenterOnScreen(gameObject);
		float animTime = 0.75f;
		while(storySprite.transform.position.x > centerX) {
			// Moves one screen width per 0.75 s; at 60 fps on a 1000-unit-wide screen that is
			// about 22 units a frame.
			float xDelta = Time.deltaTime / animTime * The.One.mainCamera.screenWidthMagnified;
			storySprite.transform.Translate(new Vector3(-xDelta, 0, 0));
			// Clamps so the sprite stops exactly at centerX instead of overshooting it.
			if(storySprite.transform.position.x < centerX) {
				storySprite.transform.position = new Vector3(centerX, 0, storySprite.transform.position.z);
				break;
			}
			yield return null;
		}
		yield return new WaitForSeconds(3f);
		StartCoroutine(PlayAnimHideStory());
	}
	
	public IEnumerator PlayAnimHideStory() {
		float animTime = 0.75f;
		while(storySprite.transform.position.x > destinationX) {
			float xDelta = Time.deltaTime / animTime * The.One.mainCamera.screenWidthMagnified;
			storySprite.transform.Translate(new Vector3(-xDelta, 0, 0));
			if(storySprite.transform.position.x < destinationX) {
				// Runs once: the loop condition then fails and the coroutine ends.
				SkipStory();
			}
			yield return null;
		}
	}
	
	public void SkipStory() {
		The.One.title.InitLayout();
		The.One.title.StartCoroutine(The.One.title.PlayAnim());
		The.One.UnloadStory();
	}
}
