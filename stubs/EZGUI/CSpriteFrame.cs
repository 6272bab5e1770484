// Stand-in for EZ GUI's CSpriteFrame: one frame of a sprite's atlas (the stand-in draws no art).
public class CSpriteFrame {
}
