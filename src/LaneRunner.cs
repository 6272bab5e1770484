using UnityEngine;

/// <summary>
/// A sprite that runs along a lane from one tube to the other, for the lane-runner tactics. The
/// run anim spans runFrames frames from end to end, so the run's speed, in frames per second,
/// sets how long it takes.
/// </summary>
public class LaneRunner : MonoBehaviour {
	public float runFrames = 19f;
	
	private Vector3 _startPos;
	private Vector3 _endPos;
	private float _elapsed;
	
	private float _adjustedAnimLength;
	/// <summary>
	/// Seconds from start to end at the speed of the last StartRun.
	/// </summary>
	public float AdjustedAnimLength {
		get { return _adjustedAnimLength; }
	}
	
	private bool _isAnimating;
	public bool isAnimating {
		get { return _isAnimating; }
	}
	
	public void StartRun(Vector3 startPos, Vector3 endPos, float speed) {
		_startPos = startPos;
		_endPos = endPos;
		_elapsed = 0;
		_adjustedAnimLength = runFrames / speed;
		gameObject.SetActive(true);
		// The runner keeps its own z, so it draws at its own depth over the lane.
		transform.position = new Vector3(startPos.x, startPos.y, transform.position.z);
		_isAnimating = true;
	}
	
	public void Update() {
		if (_isAnimating) {
			_elapsed += Time.deltaTime;
			float t = Mathf.Min(1f, _elapsed / _adjustedAnimLength);
			transform.position = new Vector3(_startPos.x + (_endPos.x - _startPos.x) * t,
			                                 _startPos.y + (_endPos.y - _startPos.y) * t,
			                                 transform.position.z);
			if (t >= 1f) {
				_isAnimating = false;
				gameObject.SetActive(false);
			}
		}
	}
}
