using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia.Sprites {
  /// <summary>Parses and holds the information about sprite info, and the sprite camera.</summary>
  public class ZenmevelSpriteManager {
    public static ZenmevelSpriteManager Instance = new ZenmevelSpriteManager();
    private ZenmevelSpriteManager() { //presently part of the singleton pattern, even though doesn't need to be, just for legacy code compatibility.
    }
    /// <summary>This is the width of the sprite camera.</summary>
    public static float Width = 0;
    /// <summary>This is half of the width of the sprite camera.</summary> 
    public static float HalfWidth = 0;
    /// <summary>This is the height of the sprite camera.</summary>  
    public static float Height = 0;
    /// <summary>This is half of the height of the sprite camera.</summary>  
    public static float HalfHeight = 0;

    /// <summary>This is the layer that we typically put sprites on. Bit 23</summary>
    public static int LayerForSprites = 23;

    /// <summary>Multiplied against the UI scale being used to figure out how big to make sprites.</summary>
    public static float MultiplierForWorldScale = 0.05f;

    #region Sprite Camera Access
    public Camera SpriteCamera;
    #endregion
    #region Data Holding Structures
    /// <summary>Maps from combined name-iconname to sprite</summary>
    public Dictionary<string, ZenmevelSprite> SpriteLookup = new Dictionary<string, ZenmevelSprite>();
    #endregion

    #region Setup Methods
    /// <summary>Must be done during loading, ideally during SetupSpriteLookups</summary>
    public void FillSpriteLookup(ExternalIconDictionary Dictionary) {
      bool hasProcessedFirst = false;
      // The callback runs once per sprite row; the root size is read only on the first row because
      // every sprite's draw percentages need it before they are computed.
      ZenmevelXML.ImportAndProcessXmlFile(Engine_Universal.CurrentGameDataDirectory + "ExternalIcons/" + Dictionary.XmlPath, new XmlGeneralRowProcessor(delegate (ZenmevelXMLElement Root, ZenmevelXMLElement Data) {
        Root.SuppressUnreqeuestedCheckOnThisNode = true; //This is just known
        if (!hasProcessedFirst) {
          hasProcessedFirst = true;
          Dictionary.Width = Root.GetInt32AndComplainIfMissing("width");
          Dictionary.Height = Root.GetInt32AndComplainIfMissing("height");
        }
        ZenmevelSprite Sprite = new ZenmevelSprite(Data, Dictionary);
        Dictionary.SpriteList.Add(Sprite);
        // A duplicate name overwrites the earlier lookup entry, but both sprites stay in
        // SpriteList.
        SpriteLookup[Sprite.Name] = Sprite;
        return DelReturn.Continue;
      }));
    }
    #endregion
    #region Lifetime Management
    public static GameObject MeshBased_RenderHostPrefab = null;
    public static GameObject Instanced_SpritePrefab = null;
    public void ResetForNextFrame() {
      // The Unity null check also covers a camera object that has been destroyed.
      if (!ZenmevelSpritePerspectiveCamera.Instance) return;
      if (ZenmevelSpritePerspectiveCamera.Instance.DrawDebugOutput)
        ZenmevelSpritePerspectiveCamera.Instance.DebugText = string.Empty;
    }
    /// <summary>
    /// Does nothing until the perspective camera's Start has set SpriteCamera.
    /// </summary>
    public void SetSizesFromSpriteCamera() {
      if (!SpriteCamera) return;
      float WidthAsFloat = (float)SpriteCamera.pixelWidth;
      float HeightAsFloat = (float)SpriteCamera.pixelHeight;
      Width = WidthAsFloat;
      Height = HeightAsFloat;
      HalfWidth = Width / 2f;
      HalfHeight = Height / 2f;
    }
    #endregion
  }
}
