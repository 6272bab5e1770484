// Stand-in for EZ GUI's UVAnimation: a named sprite animation, as frames played at a frame rate.
public class UVAnimation {
	internal string name;
	internal int index;
	public float framerate = 30f;
	/// With no art, every anim has this many frames: 15 frames at 30 fps last 0.5 s.
	internal int frameCount = 15;

	public int GetFrameCount() {
		return frameCount;
	}

	/// Seconds the anim takes from the given frame to its end.
	internal float Duration(int fromFrame) {
		return (frameCount - fromFrame) / framerate;
	}
}
