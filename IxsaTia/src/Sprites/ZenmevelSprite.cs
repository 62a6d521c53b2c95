/*
 * Describes one rectangle inside an atlas read from XML. The constructor takes the name, pixel
 * position and size from attributes n, x, y, w and h. It precomputes half sizes and the UV
 * fractions that ZenmevelSpriteMesh.SetUVs reads, and assigns a new sequential ID. The static
 * lookups resolve a sprite name, read from an XML attribute or given directly, through
 * ZenmevelSpriteManager.Instance.SpriteLookup; they log when the name is absent and return null in
 * unit-test mode.
 */
using UnityEngine;

namespace IxsaTia.Sprites {
  /// <summary>
  ///   An individual sprite within an external icon dictionary
  /// </summary>
  public class ZenmevelSprite {
    /// <summary>
    /// Shared by all sprites; the pre-increment makes the first ID 1.
    /// </summary>
    private static int LAST_ID_USED = 0;

    #region Instance Data
    public int ID;
    public string Name = string.Empty;
    public ExternalIconDictionary Parent;
    public float X = 0f;
    public float Y = 0f;
    public int Width = 0;
    public int Height = 0;
    public int HalfWidth = 0;
    public int HalfHeight = 0;
    public float XPercentForDraw;
    public float YPercentForDraw;
    public float WidthPercentForDraw;
    public float HeightPercentForDraw;
    public Vector4 SpritePixelBox;
    #endregion
    #region Constructor
    public ZenmevelSprite(ZenmevelXMLElement Data, ExternalIconDictionary Parent) {
      Data.SuppressUnreqeuestedCheckOnThisNode = true; //This is just known
      ID = ++LAST_ID_USED;
      // The result has the form "<parent InternalName>/<n>", the same key FillSpriteLookup stores
      // in SpriteLookup.
      Name = Parent.InternalName + "/" + Data.GetStringAndComplainIfMissing("n");
      this.Parent = Parent;
      X = Data.GetInt32AndComplainIfMissing("x");
      Y = Data.GetInt32AndComplainIfMissing("y");
      Width = Data.GetInt32AndComplainIfMissing("w");
      Height = Data.GetInt32AndComplainIfMissing("h");
      // Shifting floors for non-negative sizes, e.g. 33 → 16.
      HalfWidth = Width >> 1; //shifting is faster
      HalfHeight = Height >> 1;
      // X is a float, so this is float division; the parent's Width and Height must be set to
      // non-zero values before any sprite is built, or these fractions become infinite or NaN.
      XPercentForDraw = X / this.Parent.Width;
      YPercentForDraw = Y / this.Parent.Height;
      // For example, y = 64 in a 256-high atlas gives 0.25 and then 0.75, which is the v of the
      // sprite's top edge.
      YPercentForDraw = 1f - YPercentForDraw; //Need to be from the bottom left though, not top left
      // The casts keep integer division from truncating the fraction to 0.
      WidthPercentForDraw = (float)Width / (float)this.Parent.Width;
      HeightPercentForDraw = (float)Height / (float)this.Parent.Height;
      SpritePixelBox = new Vector4(X, Y, Width, Height);
    }
    #endregion
    #region Lookup Methods
    /// <summary>
    /// Returns the sprite, or null when the attribute is absent (logged only if ComplainIfMissing),
    /// in unit-test mode, or when the lookup misses (logged).
    /// </summary>
    public static ZenmevelSprite ReadSprite(string AttributeName, ZenmevelXMLElement Data, string DebugName, bool ComplainIfMissing) {
      if (Data.HasAttribute(AttributeName)) {
        string SpriteNameBase = string.Empty;
        Data.Fill(AttributeName, ref SpriteNameBase, ComplainIfMissing);
        if (SpriteNameBase == null || SpriteNameBase.Length < 0) ZenmevelDebugging.ZenmevelDebugLog("No " + AttributeName + " set for " + DebugName, Verbosity.ShowAsError); else {
          if (!Engine_Universal.InUnitTestMode) {
            // TryGetValue leaves Result null on a miss, and that null is what gets returned.
            if (!ZenmevelSpriteManager.Instance.SpriteLookup.TryGetValue(SpriteNameBase, out ZenmevelSprite Result)) ZenmevelDebugging.ZenmevelDebugLog("Could not find sprite in lookup with name '" + SpriteNameBase + "' for object " + DebugName, Verbosity.ShowAsError);
            return Result;
          }
        }
      } else if (ComplainIfMissing) ZenmevelXML.Log("is missing float attribute " + AttributeName);
      return null;
    }
    /// <summary>
    /// Does the same as the overload above, except the attribute text has AppendToDataValue added
    /// to its end before the lookup.
    /// </summary>
    public static ZenmevelSprite ReadSprite(string AttributeName, string AppendToDataValue, ZenmevelXMLElement Data, string DebugName, bool ComplainIfMissing) {
      if (Data.HasAttribute(AttributeName)) {
        string SpriteNameBase = string.Empty;
        Data.Fill(AttributeName, ref SpriteNameBase, ComplainIfMissing);
        if (SpriteNameBase == null || SpriteNameBase.Length < 0) ZenmevelDebugging.ZenmevelDebugLog("No " + AttributeName + " set for " + DebugName, Verbosity.ShowAsError); else {
          if (!Engine_Universal.InUnitTestMode) {
            SpriteNameBase += AppendToDataValue; //append necessary pieces
            if (!ZenmevelSpriteManager.Instance.SpriteLookup.TryGetValue(SpriteNameBase, out ZenmevelSprite Result)) ZenmevelDebugging.ZenmevelDebugLog("Could not find sprite in lookup with name '" + SpriteNameBase + "' for object " + DebugName, Verbosity.ShowAsError);
            return Result;
          }
        }
      } else if (ComplainIfMissing) ZenmevelXML.Log("is missing float attribute " + AttributeName);
      return null;
    }
    /// <summary>
    /// Looks up a full sprite name directly, with no XML step; it returns null in unit-test mode
    /// and logs when the lookup misses.
    /// </summary>
    public static ZenmevelSprite Get(string SpriteNameBase) {
      if (Engine_Universal.InUnitTestMode) return null; else {
        if (!ZenmevelSpriteManager.Instance.SpriteLookup.TryGetValue(SpriteNameBase, out ZenmevelSprite Result)) ZenmevelDebugging.ZenmevelDebugLog("Could not find sprite in lookup with name '" + SpriteNameBase + "'", Verbosity.ShowAsError);
        return Result;
      }
    }
    #endregion
  }
}
