// Stand-in for EZ GUI's UISlider: a control holding a value from 0 to 1; its input delegates hear the drags and taps.
using UnityEngine;

public class UISlider : AutoSpriteControlBase {
	[SerializeField]
	float m_value;

	public float Value {
		get { return m_value; }
		set { m_value = Mathf.Clamp01(value); }
	}
}
