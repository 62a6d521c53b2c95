/*
 * Keeps one Unity mesh with room for a fixed number of sprite quads. Each quad owns four
 * consecutive vertex, UV and colour slots and six triangle indices. The WriteIntoBuffer variants
 * validate input and turn a draw anchor, scale and rotation into a position and quaternion. They
 * then hand off to WriteIntoBufferRaw, which fills the quad's UVs, colour and transformed corners
 * in CPU-side arrays. Nothing reaches the mesh until PublishDataIntoMesh assigns those arrays
 * back, so callers write any number of quads and publish once. Rejected or unused quads are
 * collapsed to zero size by ZeroQuad or ZeroAllQuads.
 */
using System;
using UnityEngine;

namespace IxsaTia.Sprites.MeshBased {
  /// <summary>Instance of a mesh (with a single material) for holding a bunch of sprites together by their atlas</summary>
  public class ZenmevelSpriteMesh {
    public readonly Mesh mesh;
    /// <summary>
    /// Fixed at construction; every buffer holds four slots per sprite, so valid sprite indices run
    /// from 0 to SpriteCountInMesh - 1.
    /// </summary>
    public readonly int SpriteCountInMesh;
    /// <summary>
    /// CPU-side working copies, edited in place by the write methods and handed to the mesh by
    /// PublishDataIntoMesh.
    /// </summary>
    protected readonly Vector3[] vertices;
    protected readonly Vector2[] uvs;
    protected readonly Color[] colors;
    public ZenmevelSpriteMesh(int BaseSpriteCount) {
      this.SpriteCountInMesh = BaseSpriteCount;
      mesh = new Mesh();
      vertices = new Vector3[SpriteCountInMesh * 4];
      uvs = new Vector2[SpriteCountInMesh * 4];
      colors = new Color[SpriteCountInMesh * 4];
      int[] triangles = new int[SpriteCountInMesh * 6];
      for (int loop = 0; loop < SpriteCountInMesh; loop++) {
        // Corners are laid out as v0 top-left, v1 bottom-left, v2 bottom-right, v3 top-right (see
        // CalcSizePos), and the quad is split into triangles (0,3,1) and (3,2,1). For example,
        // sprite 2 uses vertices 8..11 and index slots 12..17, which hold 8,11,9,11,10,9.
        triangles[loop * 6 + 0] = (loop * 4);
        triangles[loop * 6 + 1] = (loop * 4) + 3;
        triangles[loop * 6 + 2] = (loop * 4) + 1;
        triangles[loop * 6 + 3] = (loop * 4) + 3;
        triangles[loop * 6 + 4] = (loop * 4) + 2;
        triangles[loop * 6 + 5] = (loop * 4) + 1;
      }
      // The still-zeroed arrays are assigned before SetIndices so the mesh already has a vertex
      // for every index it is given.
      mesh.vertices = vertices;
      mesh.uv = uvs;
      mesh.SetIndices(triangles, MeshTopology.Triangles, 0);
      mesh.colors = colors;
      // MarkDynamic is Unity's hint that this mesh's data will be replaced often.
      mesh.MarkDynamic();
      // Every colour slot starts white, so a quad whose colour is never written carries an opaque
      // white tint.
      for (int loop = 0; loop < colors.Length; loop++) colors[loop] = ColorMath.White;
    }
    /// <summary>
    /// ItemIndex is already a vertex slot (sprite index times four), and the same colour goes to
    /// all four corners.
    /// </summary>
    private void SetColor(Color Diffuse, int ItemIndex) {
      for (int Index = ItemIndex; Index < ItemIndex + 4; Index++) colors[Index] = Diffuse;
    }
    /// <summary>Must call this every time after the WriteIntoBuffer methods are called if these items are dirty, to push the data into the mesh</summary>
    public void PublishDataIntoMesh() {
      // Triangle indices never change after construction, so only vertices, UVs and colours are
      // re-sent. RecalculateBounds keeps the mesh bounds matching the moved corners.
      mesh.vertices = vertices;
      mesh.uv = uvs;
      mesh.colors = colors;
      mesh.RecalculateBounds();
    }
    /// <summary>Writes the uvs, colors and transformed vertices of one sprite quad into the buffers at the given index.</summary>
    public void WriteIntoBufferRaw(ZenmevelSprite Sprite, int BufferIndex, Color Diffuse, bool FlipX, bool FlipY, Vector3 LocalPosition, Quaternion LocalQuaternion, Vector3 LocalScale) {
      // This path only logs and returns, leaving the quad's previous contents in place, whereas
      // the WriteIntoBuffer variants zero the quad on a null sprite.
      if (Sprite == null) {
        ZenmevelDebugging.ZenmevelDebugLog("No sprite passed into WriteIntoBufferRaw!", Verbosity.ShowAsError);
        return;
      }
      // BufferIndex is a sprite index, and doubling it twice gives its first vertex slot, e.g.
      // sprite 3 → 6 → 12. There is no range check here: an index at or past SpriteCountInMesh
      // makes the array writes throw IndexOutOfRangeException, so the WriteIntoBuffer variants
      // check first.
      int FinalBufferIndex = BufferIndex;
      if (BufferIndex > 0) {
        FinalBufferIndex = BufferIndex + BufferIndex; //this is probably faster than the alternative
        FinalBufferIndex = FinalBufferIndex + FinalBufferIndex;
      }
      // The matrix applies scale, then rotation, then translation to each quad corner in
      // CalcSizePos.
      Matrix4x4 TRS = Matrix4x4.TRS(LocalPosition, LocalQuaternion, LocalScale);
      SetUVs(Sprite, FlipX, FlipY, FinalBufferIndex);
      SetColor(Diffuse, FinalBufferIndex); //Diffuse

      CalcSizePos(Sprite, FinalBufferIndex, TRS); //Position
    }
    /// <summary>
    /// Builds the quad in sprite pixel units with the origin at its bottom-left corner, then maps
    /// each corner through the matrix. For a 32x16 sprite at scale 2 with no rotation placed at
    /// (10,5,0), the corners become v0 (10,37), v1 (10,5), v2 (74,5), v3 (74,37). All three
    /// components of each corner are overwritten, so the values read first don't affect the result.
    /// </summary>
    public void CalcSizePos(ZenmevelSprite Sprite, int ItemIndex, Matrix4x4 Matrix) {
      Vector3 v0 = vertices[ItemIndex + 0];
      Vector3 v1 = vertices[ItemIndex + 1];
      Vector3 v2 = vertices[ItemIndex + 2];
      Vector3 v3 = vertices[ItemIndex + 3];

      v0.x = 0;
      v0.y = Sprite.Height;
      v0.z = 0;

      v1.x = 0;
      v1.y = 0;
      v1.z = 0;

      v2.x = Sprite.Width;
      v2.y = 0;
      v2.z = 0;

      v3.x = Sprite.Width;
      v3.y = Sprite.Height;
      v3.z = 0;

      v0 = Matrix.MultiplyPoint3x4(v0);
      v1 = Matrix.MultiplyPoint3x4(v1);
      v2 = Matrix.MultiplyPoint3x4(v2);
      v3 = Matrix.MultiplyPoint3x4(v3);

      vertices[ItemIndex + 0] = v0;
      vertices[ItemIndex + 1] = v1;
      vertices[ItemIndex + 2] = v2;
      vertices[ItemIndex + 3] = v3;
    }

    /// <summary>
    /// Picks which corner gets each texture edge: FlipX swaps the left and right pairs (slots 0↔2,
    /// 1↔3) for u, and FlipY swaps the top and bottom pairs for v. Despite the names, BottomLeftY
    /// holds the v of the sprite's top edge and TopRightY that of its bottom edge. For a 32x32
    /// sprite at pixel (64,0) in a 256x256 atlas, u runs 0.25..0.375 and v runs 0.875..1.
    /// Unflipped, that gives v0 (0.25,1), v1 (0.25,0.875), v2 (0.375,0.875) and v3 (0.375,1).
    /// </summary>
    public void SetUVs(ZenmevelSprite Sprite, bool FlipX, bool FlipY, int ItemIndex) {
      int BottomLeftOffset = (FlipX ? 2 : 0); //bottom left
      int BottomRightOffset = (FlipX ? 3 : 1); //bottom right
      int TopLeftOffset = (FlipX ? 0 : 2); //top left
      int TopRightOffset = (FlipX ? 1 : 3); //top right

      int BottomLeftOffsetY = (!FlipY ? 2 : 0); //bottom left
      int BottomRightOffsetY = (!FlipY ? 3 : 1); //bottom right
      int TopLeftOffsetY = (!FlipY ? 0 : 2); //top left
      int TopRightOffsetY = (!FlipY ? 1 : 3); //top right

      float BottomLeftX = Sprite.XPercentForDraw;
      float BottomLeftY = Sprite.YPercentForDraw;
      float TopRightX = BottomLeftX + Sprite.WidthPercentForDraw;
      float TopRightY = BottomLeftY - Sprite.HeightPercentForDraw;

      uvs[ItemIndex + BottomLeftOffset].x = BottomLeftX;
      uvs[ItemIndex + BottomLeftOffsetY].y = TopRightY;

      uvs[ItemIndex + BottomRightOffset].x = BottomLeftX;
      uvs[ItemIndex + BottomRightOffsetY].y = BottomLeftY;

      uvs[ItemIndex + TopLeftOffset].x = TopRightX;
      uvs[ItemIndex + TopLeftOffsetY].y = BottomLeftY;

      uvs[ItemIndex + TopRightOffset].x = TopRightX;
      uvs[ItemIndex + TopRightOffsetY].y = TopRightY;
    }
    /// <summary>
    /// Converts the sprite index to a vertex slot the same way WriteIntoBufferRaw does, then
    /// range-checks the slot. This lets the WriteIntoBuffer early returns call it even with a bad
    /// index, e.g. sprite 40 in a 40-sprite mesh gives 160, which is ignored. A collapsed quad has
    /// no area, so it draws nothing; its UVs and colour are left as they were.
    /// </summary>
    public void ZeroQuad(int BufferIndex) {
      BufferIndex = BufferIndex + BufferIndex;
      BufferIndex = BufferIndex + BufferIndex;
      if (BufferIndex < 0 || BufferIndex >= vertices.Length) return;
      vertices[BufferIndex + 0] = vertices[BufferIndex + 1] = vertices[BufferIndex + 2] = vertices[BufferIndex + 3] = Mat.V3_Zero;
    }
    /// <summary>
    /// Collapses every quad at once; like all buffer edits, it reaches the mesh only after
    /// PublishDataIntoMesh.
    /// </summary>
    public void ZeroAllQuads() {
      for (int Index = 0; Index < vertices.Length; Index++) {
        vertices[Index] = Mat.V3_Zero;
      }
    }
    #region BaseSprite
    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBuffer(int BufferIndex, ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float RotationDegrees, 
      float Scale, DrawFrom DrawFrom) {
        // Defaults to no flips, the Center rotation anchor and a zero rotation offset.
        return WriteIntoBuffer(
        BufferIndex, Sprite, LocalPostionInWorldParent, DiffuseColor, RotationDegrees, Scale, false, false, 
        DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint);
    }
    
    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBuffer(int BufferIndex, ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float RotationDegrees,
      float Scale, bool FlipX, bool FlipY, DrawFrom DrawFrom, AnchorLocation RotationAnchor) {
        // Same as the full overload with a zero rotation offset.
        return WriteIntoBuffer(
        BufferIndex, Sprite, LocalPostionInWorldParent, DiffuseColor, RotationDegrees, Scale, FlipX, FlipY,
        DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint);
    }

    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBuffer(int BufferIndex, ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float RotationDegrees, 
      float Scale, bool FlipX, bool FlipY, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint RotationOffset) {
      // Checks run in this order: scale, sprite, index range, then alpha. Any failure zeroes the
      // quad and returns the matching result without writing UVs or colour. An alpha of exactly
      // 0.01 counts as too transparent.
      if (Scale <= 0f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_ScaleZero;
      }
      if (Sprite == null) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_ImageNull;
      }
      if (BufferIndex < 0 || BufferIndex >= this.SpriteCountInMesh) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_BufferOutOfRange;
      }
      if (DiffuseColor.a <= 0.01f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_DiffuseTooTransparent;
      }
      // Only one turn is added or removed, e.g. -90 → 270 and 450 → 90, while 720 stays 360.
      if (RotationDegrees > 360) RotationDegrees -= 360;
      if (RotationDegrees < 0) RotationDegrees += 360;

      ZenmevelSprite FinalSprite = Sprite;

      // HalfWidth and HalfHeight are integers, so odd sizes lose half a pixel, e.g. a 33-wide
      // sprite is offset by 16 × Scale.
      float SpriteHalfWidthTimesScale = FinalSprite.HalfWidth * Scale;
      float SpriteHalfHeightTimesScale = FinalSprite.HalfHeight * Scale;
      // The z scale stays 1 so the quad's depth is untouched.
      Vector3 ScaleVector = new Vector3(Scale, Scale, 1); //scale vector

      Vector3 LocalPosition;
      // Converts the caller's anchor point into the bottom-left corner that CalcSizePos treats as
      // origin. For example, a 33x20 sprite at scale 1 drawn from Center at (100,50) gets its
      // corner at (84,40).
      switch (DrawFrom) {
        case DrawFrom.Center:
          LocalPosition = new Vector3(
             LocalPostionInWorldParent.x - SpriteHalfWidthTimesScale,
              LocalPostionInWorldParent.y - SpriteHalfHeightTimesScale,
              LocalPostionInWorldParent.z
            );
          break;
        case DrawFrom.BottomCenter:
          LocalPosition = new Vector3(
              LocalPostionInWorldParent.x - SpriteHalfWidthTimesScale,
              LocalPostionInWorldParent.y,
              LocalPostionInWorldParent.z
            );
          break;
        default: //For backwards-compatibility, mostly
          // Here the given point is treated as the top-left corner; with an odd height, two
          // half-heights come to one pixel less than Height.
          LocalPosition = new Vector3(
            LocalPostionInWorldParent.x,
            LocalPostionInWorldParent.y - (SpriteHalfHeightTimesScale + SpriteHalfHeightTimesScale),
            LocalPostionInWorldParent.z
          );
          break;
      }

      Quaternion LocalQuaternion = Mat.Quater_Ident;
      // A zero angle keeps the identity rotation and skips the pivot maths entirely.
      if (RotationDegrees > 0) {
        // The angle is negated so that a positive request turns clockwise as seen by a camera
        // looking along +z.
        RotationDegrees = -RotationDegrees;
        // RotateAround swings the bottom-left corner around a pivot and returns the same rotation
        // for the TRS matrix, so the quad turns about the pivot instead of its corner. For a 20x20
        // sprite with its corner at (0,0), Center pivots on (10,10), and 90° moves the corner to
        // (0,20). Only Down and Up add RotationOffset. CenterLeft pivots on the middle of the
        // right edge and CenterRight on the middle of the left edge.
        switch (RotationAnchor) {
          case AnchorLocation.Down:
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x + SpriteHalfWidthTimesScale + RotationOffset.X, 
              LocalPosition.y + RotationOffset.Y, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
          case AnchorLocation.Up:
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x + SpriteHalfWidthTimesScale + RotationOffset.X, 
              LocalPosition.y + SpriteHalfHeightTimesScale + SpriteHalfHeightTimesScale + RotationOffset.Y, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
          case AnchorLocation.CenterLeft:
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x + SpriteHalfWidthTimesScale + SpriteHalfWidthTimesScale, 
              LocalPosition.y + SpriteHalfHeightTimesScale, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
          case AnchorLocation.CenterRight:
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x, 
              LocalPosition.y + SpriteHalfHeightTimesScale, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
          case AnchorLocation.Center:
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x + SpriteHalfWidthTimesScale, 
              LocalPosition.y + SpriteHalfHeightTimesScale, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
          default: //For backwards-compatibility
            LocalQuaternion = RotateAround(new Vector3(
              LocalPosition.x + SpriteHalfWidthTimesScale, 
              LocalPosition.y + SpriteHalfHeightTimesScale, 
              LocalPosition.z),
              ref LocalPosition, new Vector3(0, 0, 1), ref RotationDegrees);
            break;
        }
      }
      // The sprite index, not a vertex slot, is passed on; WriteIntoBufferRaw does the times-four
      // conversion itself.
      this.WriteIntoBufferRaw(FinalSprite, BufferIndex, DiffuseColor, FlipX, FlipY, LocalPosition, LocalQuaternion, ScaleVector);
      return DrawSpriteResult.Success;
    }

    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBufferSimple(int BufferIndex, ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float Scale) {
      if (Scale <= 0f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_ScaleZero;
      }
      if (Sprite == null) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_ImageNull;
      }
      if (BufferIndex < 0 || BufferIndex >= this.SpriteCountInMesh) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_BufferOutOfRange;
      }
      if (DiffuseColor.a <= 0.01f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_DiffuseTooTransparent;
      }
      ZenmevelSprite FinalSprite = Sprite;
      float SpriteHalfWidthTimesScale = FinalSprite.HalfWidth * Scale;
      float SpriteHalfHeightTimesScale = FinalSprite.HalfHeight * Scale;
      Vector3 ScaleVector = new Vector3(Scale, Scale, 1); //scale vector
      Vector3 LocalPosition = new Vector3(
            LocalPostionInWorldParent.x - SpriteHalfWidthTimesScale,
            LocalPostionInWorldParent.y - SpriteHalfHeightTimesScale,
            LocalPostionInWorldParent.z
          );
      Quaternion LocalQuaternion = Mat.Quater_Ident;
      this.WriteIntoBufferRaw(FinalSprite, BufferIndex, DiffuseColor, false, false, LocalPosition, LocalQuaternion, ScaleVector);
      return DrawSpriteResult.Success;
    }
    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBufferSimpleWithoutMipmapping(int BufferIndex, ZenmevelSprite FinalSprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float Scale) {
      if (Scale <= 0f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_ScaleZero;
      }
      if (FinalSprite == null) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_ImageNull;
      }
      if (BufferIndex < 0 || BufferIndex >= this.SpriteCountInMesh) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_BufferOutOfRange;
      }
      if (DiffuseColor.a <= 0.01f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_DiffuseTooTransparent;
      }
      float SpriteHalfWidthTimesScale = FinalSprite.HalfWidth * Scale;
      float SpriteHalfHeightTimesScale = FinalSprite.HalfHeight * Scale;
      Vector3 ScaleVector = new Vector3(Scale, Scale, 1); //scale vector
      Vector3 LocalPosition = new Vector3(
            LocalPostionInWorldParent.x - SpriteHalfWidthTimesScale,
            LocalPostionInWorldParent.y - SpriteHalfHeightTimesScale,
            LocalPostionInWorldParent.z
          );
      Quaternion LocalQuaternion = Mat.Quater_Ident;
      this.WriteIntoBufferRaw(FinalSprite, BufferIndex, DiffuseColor, false, false, LocalPosition, LocalQuaternion, ScaleVector);
      return DrawSpriteResult.Success;
    }
    /// <summary>Draws a square sprite... Actually drawing works off of what image you would call this with, we just don't
    /// keep an instance for every sprite around.</summary>
    public DrawSpriteResult WriteIntoBufferSimpleWithoutMipmapping(int BufferIndex, ZenmevelSprite FinalSprite, Vector3 LocalPostionInWorldParent, Color DiffuseColor, float Scale, bool FlipX, bool FlipY) {
      if (Scale <= 0f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_ScaleZero;
      }
      if (FinalSprite == null) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_ImageNull;
      }
      if (BufferIndex < 0 || BufferIndex >= this.SpriteCountInMesh) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Fail_BufferOutOfRange;
      }
      if (DiffuseColor.a <= 0.01f) {
        this.ZeroQuad(BufferIndex);
        return DrawSpriteResult.Skip_DiffuseTooTransparent;
      }
      float SpriteHalfWidthTimesScale = FinalSprite.HalfWidth * Scale;
      float SpriteHalfHeightTimesScale = FinalSprite.HalfHeight * Scale;
      Vector3 ScaleVector = new Vector3(Scale, Scale, 1); //scale vector
      Vector3 LocalPosition = new Vector3(
            LocalPostionInWorldParent.x - SpriteHalfWidthTimesScale,
            LocalPostionInWorldParent.y - SpriteHalfHeightTimesScale,
            LocalPostionInWorldParent.z
          );
      Quaternion LocalQuaternion = Mat.Quater_Ident;
      this.WriteIntoBufferRaw(FinalSprite, BufferIndex, DiffuseColor, FlipX, FlipY, LocalPosition, LocalQuaternion, ScaleVector);
      return DrawSpriteResult.Success;
    }

    /// <summary>
    /// Moves position about point by angle degrees around axis, writing the result back through the
    /// ref, and returns the rotation used. The angle is passed by ref but is only read.
    /// </summary>
    private Quaternion RotateAround(Vector3 point, ref Vector3 position, Vector3 axis, ref float angle) {
      Quaternion quaternion = Quaternion.AngleAxis(angle, axis);
      Vector3 vector = position - point;
      vector = quaternion * vector;
      position = point + vector;
      return quaternion;
    }

    #endregion
  }
}
