/*
 * Two door sprites share one texture from the frontend bundle and count as closed when they sit at
 * local zero. Open means each door is shifted 10 units outward, the left one to the left and the
 * right one to the right. OpenDoors animates that shift relative to where the doors are now.
 * CloseDoors either animates both doors back from the open offsets or snaps them to zero, so all
 * three paths depend on the same 10-unit distance.
 */
using UnityEngine;

public class BAG_Frontend : MonoBehaviour {
  public SpriteRoot leftDoorSprite;
  public SpriteRoot rightDoorSprite;
  private Texture2D doorTexture;

  public UIPanelManager panelManager;

  /// <summary>
  /// Outside GAME_INIT and MAIN_MENU the doors start already 10 units apart, that is open.
  /// </summary>
  private void Awake() {
    if(Managers.Game.gameState != GameState.GAME_INIT && 
      Managers.Game.gameState != GameState.MAIN_MENU) {

      leftDoorSprite.transform.Translate(Vector3.left*10.0f, Space.World);
      rightDoorSprite.transform.Translate(Vector3.right*10.0f, Space.World);
    }
  }

  private void Start()
  {
    // Tints both door materials mid grey before the shared texture is assigned.
    leftDoorSprite.renderer.material.SetColor("_Color", new Color32(128,128,128, 255));
    rightDoorSprite.renderer.material.SetColor("_Color", new Color32(128,128,128, 255));

    doorTexture = (Texture2D)ResourceManager.frontendBundle.RetrieveAsset("BAG_UI_Main_Door");
    leftDoorSprite.SetTexture(doorTexture);
    rightDoorSprite.SetTexture(doorTexture);
  }

  private void OnDisable() {
    doorTexture = null;
  }

  public void OpenDoors(float duration) {
    // ANIM_MODE.By moves relative to the current position, so calling this on doors that are
    // already open pushes them a further 10 units outward.
    AnimatePosition.Do(leftDoorSprite.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.left*10.0f, EZAnimation.linear, duration, 0.0f, null, null);
    AnimatePosition.Do(rightDoorSprite.gameObject, EZAnimation.ANIM_MODE.By, Vector3.zero, Vector3.right*10.0f, EZAnimation.linear, duration, 0.0f, null, null);
  }

  public void CloseDoors(float duration) {
    if(duration > 0.0f) {
      // FromTo starts each door at the 10-unit open offset and ends it at zero, whatever its
      // current position.
      AnimatePosition.Do(leftDoorSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.left*10.0f, Vector3.zero, EZAnimation.linear, duration, 0.0f, null, null);
      AnimatePosition.Do(rightDoorSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, Vector3.right*10.0f, Vector3.zero, EZAnimation.linear, duration, 0.0f, null, null);
    }
    else {
      // A duration of zero or less closes the doors at once, with no animation.
      leftDoorSprite.transform.localPosition = Vector3.zero;
      rightDoorSprite.transform.localPosition = Vector3.zero;
    }
  }
}
