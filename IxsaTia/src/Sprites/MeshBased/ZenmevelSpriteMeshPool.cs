/*
 * Recycles sprite meshes by their fixed capacity, keeping one stack per count from 1 to 40, each
 * created on first use. GetFromPool pops the most recently returned mesh of that size or builds a
 * new one; for counts outside 1..40 it logs and returns null. PutBackInPool pushes a mesh back
 * without clearing it, so a reused mesh keeps its old quads until the caller overwrites or zeroes
 * them.
 */
using System.Collections.Generic;
using UnityEngine;


namespace IxsaTia.Sprites.MeshBased {
  public static class ZenmevelSpriteMeshPool {
    public const int MAX_SPRITES_PER_MESH = 40;
    /// <summary>
    /// Sized 41 so each count indexes its own slot directly; slot 0 is never filled because counts
    /// below 1 are refused.
    /// </summary>
    private static List<ZenmevelSpriteMesh>[] listsByItemCount = new List<ZenmevelSpriteMesh>[MAX_SPRITES_PER_MESH+1];
    public static ZenmevelSpriteMesh GetFromPool(int SpriteCount) {
      if (SpriteCount <= 0) {
        ZenmevelDebugging.ZenmevelDebugLog("Only " + SpriteCount + " sprites were requested!", Verbosity.ShowAsError);
        return null;
      }
      if (SpriteCount >= listsByItemCount.Length) {
        ZenmevelDebugging.ZenmevelDebugLog(SpriteCount + " sprites were requested, but max is " + MAX_SPRITES_PER_MESH, Verbosity.ShowAsError);
        return null;
      }
      List<ZenmevelSpriteMesh> listForCount = listsByItemCount[SpriteCount];
      if (listForCount == null) listForCount = listsByItemCount[SpriteCount] = new List<ZenmevelSpriteMesh>();
      if (listForCount.Count > 0) {
        ZenmevelSpriteMesh Result = listForCount[listForCount.Count - 1];
        listForCount.RemoveAt(listForCount.Count - 1);
        return Result;
      } else {
        ZenmevelSpriteMesh Result = new ZenmevelSpriteMesh(SpriteCount);
        return Result;
      }
    }
    public static void PutBackInPool(ZenmevelSpriteMesh SpriteMesh) {
      if (SpriteMesh == null) {
        ZenmevelDebugging.ZenmevelDebugLog("Null SpriteMesh was put back in pool!", Verbosity.ShowAsError);
        return;
      }
      List<ZenmevelSpriteMesh> listForCount = listsByItemCount[SpriteMesh.SpriteCountInMesh];
      if (listForCount == null) listForCount = listsByItemCount[SpriteMesh.SpriteCountInMesh] = new List<ZenmevelSpriteMesh>();
      listForCount.Add(SpriteMesh);
    }
  }
}
