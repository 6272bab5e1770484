using UnityEngine;

/// <summary>
/// The game's own button: the kit's UIButton, sized, offset and moved in whole units by the
/// layout code. The kit already has every member that code uses.
/// </summary>
public class BTButton : UIButton {
}
