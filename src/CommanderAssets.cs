using UnityEngine;

/// <summary>
/// Per-commander sprites used by other screens.
/// </summary>
public class CommanderAssets : MonoBehaviour {

	// sprites
	public PackedSprite avatar;

	// background image for killhatebit
	public PackedSprite background;
	
	public CommanderAvatar commanderAvatar;
	
}
