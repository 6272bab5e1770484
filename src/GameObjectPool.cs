using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out live copies of the prefab at prefabPath and parks the ones given back, hidden under
/// the pool, until they are popped again.
/// </summary>
public class GameObjectPool : MonoBehaviour {
	public string prefabPath;
	/// <summary>
	/// When false, the pool stops refilling its stock: instances given back are destroyed, not parked.
	/// Pop always hands out an instance, making one when the stock is empty.
	/// </summary>
	public bool allowRegenerate = true;

	private GameObject _prefab;
	private List<GameObject> _parked = new List<GameObject>();

	/// <summary>
	/// The object comes back active (so Awake has run) and with no parent.
	/// </summary>
	public GameObject Pop() {
		GameObject go;
		if (_parked.Count > 0) {
			go = _parked[_parked.Count - 1];
			_parked.RemoveAt(_parked.Count - 1);
		} else {
			if (_prefab == null) {
				_prefab = (GameObject)Resources.Load(prefabPath);
			}
			go = (GameObject)Instantiate(_prefab);
		}
		go.transform.parent = null;
		go.SetActive(true);
		return go;
	}

	public void Add(GameObject go) {
		if (!allowRegenerate) {
			Destroy(go);
			return;
		}
		go.transform.parent = transform;
		go.SetActive(false);
		_parked.Add(go);
	}

	/// <summary>
	/// Destroys the parked instances; those handed out are left to their users.
	/// </summary>
	public void Clear() {
		foreach (GameObject go in _parked) {
			if (go != null) {
				Destroy(go);
			}
		}
		_parked.Clear();
	}
}
