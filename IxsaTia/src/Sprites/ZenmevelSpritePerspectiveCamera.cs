/*
 * Unity component whose Start publishes it as the static Instance and passes the Camera on the
 * same GameObject to ZenmevelSpriteManager.Instance.SpriteCamera; both stay unset until Start
 * runs. ZenmevelSpriteManager.ResetForNextFrame empties DebugText when DrawDebugOutput is on.
 */
using UnityEngine;
namespace IxsaTia.Sprites {
  /// <summary>Holds the reference to the camera for calculating sizes.</summary>
  public class ZenmevelSpritePerspectiveCamera : MonoBehaviour {
    #region Instance Data
    [System.NonSerialized] 
    public Camera cam;
    /// <summary>Assign this the singleton instance</summary>
    public static ZenmevelSpritePerspectiveCamera Instance;
    #endregion
    #region Lifetime Methods
    private void Start() {
      Instance = this;
      cam = GetComponent<Camera>();
      ZenmevelSpriteManager.Instance.SpriteCamera = this.cam;
    }
    #endregion
    #region Other Methods
    public bool DrawDebugOutput = false;
    [TextArea(3, 10)] 
    public string DebugText;

    private void LateUpdate() {
    }
    #endregion
  }
}
