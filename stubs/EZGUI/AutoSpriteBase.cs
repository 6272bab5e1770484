// Stand-in for EZ GUI's AutoSpriteBase: a sprite with named animations.
using UnityEngine;

/// With no art, a sprite has the anims its placeholder names (see Resources) and those the game plays or shows on it,
/// each added blank when first played; an anim plays for its frames at its frame rate (0.5 s unless set), which
/// IsAnimating() reports.
public class AutoSpriteBase : SpriteRoot {
	public UVAnimation[] animations = new UVAnimation[0];

	int curAnimIndex = -1;
	bool animating;
	float animEndTime;

	public int CurAnimIndex {
		get { return curAnimIndex; }
	}

	/// Every frame of the sprite: here the frames of the current anim.
	public CSpriteFrame[] SpriteFrames {
		get {
			int count = curAnimIndex < 0 ? 0 : animations[curAnimIndex].GetFrameCount();
			CSpriteFrame[] frames = new CSpriteFrame[count];
			for (int i = 0; i < count; i++) {
				frames[i] = new CSpriteFrame();
			}
			return frames;
		}
	}

	/// The anim of that name, or null when the sprite has none.
	public UVAnimation GetAnim(string name) {
		for (int i = 0; i < animations.Length; i++) {
			if (animations[i].name == name) {
				return animations[i];
			}
		}
		return null;
	}

	/// The anim of that name, added when the sprite has none.
	internal UVAnimation AnimNamed(string name) {
		UVAnimation anim = GetAnim(name);
		if (anim == null) {
			anim = AddAnim();
			anim.name = name;
		}
		return anim;
	}

	UVAnimation AnimAt(int index) {
		while (animations.Length <= index) {
			AddAnim();
		}
		return animations[index];
	}

	UVAnimation AddAnim() {
		UVAnimation anim = new UVAnimation();
		anim.index = animations.Length;
		anim.name = "anim " + anim.index;
		System.Array.Resize(ref animations, animations.Length + 1);
		animations[anim.index] = anim;
		return anim;
	}

	public void PlayAnim(string name) {
		PlayAnim(AnimNamed(name).index);
	}

	public void PlayAnim(int index) {
		UVAnimation anim = AnimAt(index);
		curAnimIndex = index;
		animating = true;
		animEndTime = Time.time + anim.Duration(0);
	}

	public bool IsAnimating() {
		return animating && Time.time < animEndTime;
	}

	public void StopAnim() {
		animating = false;
	}

	/// Shows a still frame of that anim: the anim is current and not playing.
	public void SetFrame(string anim, int frame) {
		curAnimIndex = AnimNamed(anim).index;
		animating = false;
	}

	/// Jumps the current anim to that frame; a playing anim goes on from there.
	public void SetCurFrame(int index) {
		if (animating && curAnimIndex >= 0) {
			animEndTime = Time.time + animations[curAnimIndex].Duration(index);
		}
	}
}
