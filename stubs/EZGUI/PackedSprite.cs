// Stand-in for EZ GUI's PackedSprite: an animated sprite from an atlas (see AutoSpriteBase).
public class PackedSprite : AutoSpriteBase {
}
