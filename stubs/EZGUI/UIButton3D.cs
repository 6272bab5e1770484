// Stand-in for EZ GUI's UIButton3D: a button on a 3D object, taking taps like UIButton (see AutoSpriteControlBase).
public class UIButton3D : AutoSpriteControlBase {
}
