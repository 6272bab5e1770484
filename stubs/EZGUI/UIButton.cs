// Stand-in for EZ GUI's UIButton: a sprite button that calls methodToInvoke when tapped (see AutoSpriteControlBase).
public class UIButton : AutoSpriteControlBase {
}
