/*
 * Full-screen tap catcher. Show points its button at a method name on a given script, sizes it 20
 * beyond the magnified screen and sets its sprite layer. Hide clears that target before
 * deactivating, so the button no longer names any method.
 */
using UnityEngine;

public class Overlay : MonoBehaviour {
    public UIButton button;
    public FixedSpriteLayer fixedSpriteLayer;

    public void Show(MonoBehaviour scriptWithMethodToInvoke, 
                     string methodToInvoke,
                     SpriteLayer spriteLayer = SpriteLayer.GUI) {
        gameObject.SetActive(true);
        button.scriptWithMethodToInvoke = scriptWithMethodToInvoke;
        button.methodToInvoke = methodToInvoke;
        button.width = The.One.mainCamera.screenWidthMagnified + 20;
        button.height = The.One.mainCamera.screenHeightMagnified + 20;
        fixedSpriteLayer.layer = spriteLayer;
        fixedSpriteLayer.UpdateZ();
    }

    public void Hide() {
        button.scriptWithMethodToInvoke = null;
        button.methodToInvoke = string.Empty;
        gameObject.SetActive(false);
    }
}
