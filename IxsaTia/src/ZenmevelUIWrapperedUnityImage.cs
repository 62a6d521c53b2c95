/*
 * Buffers requested changes to a Unity Image (sprite or bundle path, show/hide state, color,
 * offset and size) in Next* fields that the setters write, and applies them in OnUpdate by
 * comparing each one against its Last* counterpart. Only real differences touch the Image or its
 * transform, so repeating an identical request costs nothing. A new bundle name and path loads a
 * sprite through ZenmevelAssetBundleManager, and that sprite then goes through the same step as
 * one set directly. Size is applied as a local scale relative to the current sprite's pixel rect,
 * so a sprite change can force a rescale even when the requested size is unchanged. OnUpdate
 * returns true when visibility, bundle, sprite, color or offset changed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxsaTia {
  /// <summary>
  /// Allows us to do extra threading-safe things like setting sprites, colors, offsets and sizes.
  /// </summary>
  public class ZenmevelUIWrapperedUnityImage {
    private ZenmevelUIWrapperedUnityImage() { }

    /// <summary>
    /// Returns null for a null image; otherwise it caches the image and its GameObject in GO.
    /// Because the constructor is private, the Create overloads are the only way to get an
    /// instance.
    /// </summary>
    public static ZenmevelUIWrapperedUnityImage Create( Image ImageObject ) {
      if ( ImageObject == null )
        return null;

      ZenmevelUIWrapperedUnityImage returnThis = new ZenmevelUIWrapperedUnityImage();
      returnThis.ReferenceImage = ImageObject;
      returnThis.GO = ImageObject.gameObject;

      return returnThis;
    }
    public static ZenmevelUIWrapperedUnityImage Create( Image ImageObject, ZenmevelUI_Element Element ) {
      return Create( ImageObject );
    }

    private Image ReferenceImage;
    /// <summary>
    /// Each Last/Next pair holds what was applied and what was requested; OnUpdate copies Next into
    /// Last once it has applied the change.
    /// </summary>
    private Sprite LastSprite;
    private Sprite NextSprite;
    private Vector2 LastOffset;
    private Vector2 NextOffset;
    private Vector2 LastSize;
    private Vector2 NextSize;
    private string LastSpriteBundleName;
    private string NextSpriteBundleName;
    private string LastSpritePathInBundle;
    private string NextSpritePathInBundle;
    
    /// <summary>
    /// Both start transparent, so a first SetColor with a transparent color counts as no change and
    /// is never written to the Image.
    /// </summary>
    private Color LastColor = ColorMath.Transparent;
    private Color NextColor = ColorMath.Transparent;
    /// <summary>
    /// Whatever means visibility follows whether a sprite has been applied.
    /// </summary>
    private ShowOrHideStatus LastShowStatus = ShowOrHideStatus.Whatever;
    private ShowOrHideStatus NextShowStatus = ShowOrHideStatus.Whatever;
    /// <summary>
    /// Mirrors ReferenceImage.enabled so that enabled is written only when it flips; it starts true
    /// and is never read back from the image.
    /// </summary>
    private bool wasEnabledBefore = true;
    /// <summary>
    /// Pixel width and height of the current sprite's rect, used as the denominators when size is
    /// turned into scale; zero when there is no sprite.
    /// </summary>
    private Vector2 SizeForScaleComputations;
    public GameObject GO;

    public bool OnUpdate() {
      bool returnThis = false;
      // Visibility is handled first; with Whatever, the image is enabled only if a sprite was
      // applied on an earlier pass.
      if ( LastShowStatus != NextShowStatus ) {
        switch( NextShowStatus ) {
          case ShowOrHideStatus.Show:
            if ( wasEnabledBefore == false ) {
              wasEnabledBefore = true;
              ReferenceImage.enabled = true;
            }
            break;
          case ShowOrHideStatus.Hide:
            if ( wasEnabledBefore ) {
              wasEnabledBefore = false;
              ReferenceImage.enabled = false;
            }
            break;
          case ShowOrHideStatus.Whatever:
            if ( LastSprite ) {
              if ( wasEnabledBefore == false ) {
                wasEnabledBefore = true;
                ReferenceImage.enabled = true;
              }
            } else {
              if ( wasEnabledBefore ) {
                wasEnabledBefore = false;
                ReferenceImage.enabled = false;
              }
            }
            break;
        }
        LastShowStatus = NextShowStatus;
        returnThis = true;
      }
      // While hidden, every later pending change stays queued and is applied on the first update
      // after the status leaves Hide.
      if ( LastShowStatus == ShowOrHideStatus.Hide )
        return returnThis;

      // A changed bundle or path overwrites NextSprite, replacing any sprite set through
      // UpdateWith before this pass; the loaded result then goes through the sprite step below.
      if ( NextSpriteBundleName != LastSpriteBundleName || NextSpritePathInBundle != LastSpritePathInBundle ) {
        LastSpritePathInBundle = NextSpritePathInBundle;
        LastSpriteBundleName = NextSpriteBundleName;
        NextSprite = ZenmevelAssetBundleManager.LoadUnitySpriteFromBundle( LastSpriteBundleName, LastSpritePathInBundle );
        returnThis = true;
      }

      bool needsReScalingAnyway = false;
      // True when either the requested or the applied size is nonzero, meaning there is a size
      // whose scale must be worked out again.
      bool sizesAreEmpty = NextSize != Vector2.zero || LastSize != Vector2.zero;
      // A non-null sprite enables the image and a null one disables it, whatever the show status
      // is, since Hide has already returned above.
      if ( NextSprite != LastSprite ) {
        LastSprite = NextSprite;
        ReferenceImage.sprite = LastSprite;
        if ( LastSprite ) {
          if ( wasEnabledBefore == false ) {
            wasEnabledBefore = true;
            ReferenceImage.enabled = true;
          }
          Rect rect = LastSprite.rect;
          // Only a different rect size forces a rescale; swapping one 64x64 sprite for another
          // 64x64 sprite keeps the current scale.
          if ( rect.width != SizeForScaleComputations.x || rect.height != SizeForScaleComputations.y ) {
            SizeForScaleComputations.x = rect.width;
            SizeForScaleComputations.y = rect.height;
            needsReScalingAnyway = sizesAreEmpty;
          }
        } else {
          if ( wasEnabledBefore ) {
            wasEnabledBefore = false;
            ReferenceImage.enabled = false;
          }
          if ( SizeForScaleComputations != Vector2.zero ) {
            SizeForScaleComputations = Vector2.zero;
            needsReScalingAnyway = sizesAreEmpty;
          }
        }
        returnThis = true;

      }
      if ( NextColor != LastColor ) {
        LastColor = NextColor;
        ReferenceImage.color = LastColor;
        returnThis = true;
      }

      // Offsets are added as a delta to the world position with Y inverted: moving NextOffset from
      // (0,0) to (10,5) shifts position by +10 in x and -5 in y. Any other movement of the
      // transform is kept, because only the difference is added.
      if ( NextOffset != LastOffset ) {
        Vector2 diff = NextOffset - LastOffset;
        LastOffset = NextOffset;
        Vector3 pos = ReferenceImage.transform.position;
        pos.x += diff.x;
        pos.y -= diff.y;
        ReferenceImage.transform.position = pos;
        returnThis = true;
      }
      if ( NextSize != LastSize || needsReScalingAnyway ) {
        LastSize = NextSize;
        Vector3 localScale = ReferenceImage.transform.localScale;
        // Scale is the requested size divided by the sprite's pixel size, so a 128x64 request on a
        // 64x64 sprite gives scale (2, 1). A zero or negative value on either side collapses that
        // axis to 0, and z is left as it was.
        if ( LastSize.x <= 0f || SizeForScaleComputations.x <= 0f )
          localScale.x = 0f;
        else
          localScale.x = LastSize.x / SizeForScaleComputations.x;
        if ( LastSize.y <= 0f || SizeForScaleComputations.y <= 0f )
          localScale.y = 0f;
        else
          localScale.y = LastSize.y / SizeForScaleComputations.y;
        ReferenceImage.transform.localScale = localScale;
      }

      return returnThis;
    }

    public void UpdateWith( Sprite sprite ) {
      NextSprite = sprite;
    }
    /// <summary>
    /// With the flag set, a null sprite hides the image and any other sprite shows it, replacing a
    /// Whatever status.
    /// </summary>
    public void UpdateWith( Sprite sprite, bool SetShowHideStatusBasedOnNull ) {
      NextSprite = sprite;
      if ( SetShowHideStatusBasedOnNull )
        NextShowStatus = sprite == null ? ShowOrHideStatus.Hide : ShowOrHideStatus.Show;
    }
    public void UpdateWith( Sprite sprite, ShowOrHideStatus Status ) {
      NextSprite = sprite;
      NextShowStatus = Status;
    }
    public void UpdateToShowOrHide( ShowOrHideStatus Status ) {
      NextShowStatus = Status;
    }
    public void UpdateToShowOrHide( bool Status ) {
      NextShowStatus = Status ? ShowOrHideStatus.Show : ShowOrHideStatus.Hide;
    }

    public void SetColor( Color NewColor ) {
      NextColor = NewColor;
    }
    /// <summary>
    /// These setters only record values; nothing visible changes until the next OnUpdate.
    /// </summary>
    public void SetOffset( float NewX, float NewY ) {
      NextOffset.x = NewX;
      NextOffset.y = NewY;
    }
    public void SetOffsetX( float NewX ) {
      NextOffset.x = NewX;
    }
    public void SetOffsetY( float NewY ) {
      NextOffset.y = NewY;
    }
    /// <summary>
    /// Returns the requested offset, which may not have been applied yet; GetSize works the same
    /// way.
    /// </summary>
    public Vector2 GetOffset() {
      return NextOffset;
    }
    public void SetSize( float NewWidth, float NewHeight ) {
      NextSize.x = NewWidth;
      NextSize.y = NewHeight;
    }
    public void SetSizeWidth( float NewWidth ) {
      NextSize.x = NewWidth;
    }
    public void SetSizeHeight( float NewHeight ) {
      NextSize.y = NewHeight;
    }
    public Vector2 GetSize() {
      return NextSize;
    }

    public void SetBundleAndPathInBundle( string NewBundleName, string NewPathInBundle ) {
      NextSpriteBundleName = NewBundleName;
      NextSpritePathInBundle = NewPathInBundle;
      // The image is shown only when both strings are non-empty, so clearing either one hides it;
      // the status set here replaces any status requested earlier.
      NextShowStatus = ( NewBundleName.Length > 0 && NewPathInBundle.Length > 0 ) ? ShowOrHideStatus.Show : ShowOrHideStatus.Hide;
    }

    public enum ShowOrHideStatus {
      Whatever,
      Show,
      Hide
    }
  }
}
