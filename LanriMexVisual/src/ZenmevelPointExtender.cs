/*
 * Maps a two-dimensional game point into the three-dimensional visual scene, with the point's X on
 * the scene's x axis and its Y on the scene's z axis. Combat positions are measured from the
 * engine's combat center and divided by a scale divisor. Galaxy-map positions are measured from
 * the galaxy center and multiplied by a scale multiplier. Each mapping has a Unity form and a
 * System.Numerics form that use the same math.
 */
using LanriMex;
using IxsaTia;

using UnityEngine;
public static class ZenmevelPointExtender
{
    public static Vector3 ToVisualMainGameCoordinates_Unity(this ZenmevelPoint Pt)
    {
        // For example, with X 1500, a combat center X of 1000 and a divisor of 100, x becomes 5.
        // Height is fixed at 0, so the point lies on the flat plane.
        return new Vector3((Pt.X - Engine_AIW2.Instance.CombatCenter.X) / ExternalConstants.Instance.CombatVisualScaleDivisor, 0, (Pt.Y - Engine_AIW2.Instance.CombatCenter.Y) / ExternalConstants.Instance.CombatVisualScaleDivisor);
    }
    public static System.Numerics.Vector3 ToVisualMainGameCoordinates_Numerics(this ZenmevelPoint Pt)
    {
        return new System.Numerics.Vector3((Pt.X - Engine_AIW2.Instance.CombatCenter.X) / ExternalConstants.Instance.CombatVisualScaleDivisor, 0, (Pt.Y - Engine_AIW2.Instance.CombatCenter.Y) / ExternalConstants.Instance.CombatVisualScaleDivisor);
    }
    /// <summary>
    /// Same mapping, but the caller chooses the height instead of 0.
    /// </summary>
    public static Vector3 ToVisualMainGameCoordinates_Unity(this ZenmevelPoint Pt, float Y)
    {
        return new Vector3((Pt.X - Engine_AIW2.Instance.CombatCenter.X) / ExternalConstants.Instance.CombatVisualScaleDivisor, Y, (Pt.Y - Engine_AIW2.Instance.CombatCenter.Y) / ExternalConstants.Instance.CombatVisualScaleDivisor);
    }
    public static System.Numerics.Vector3 ToVisualMainGameCoordinates_Numerics(this ZenmevelPoint Pt, float Y)
    {
        return new System.Numerics.Vector3((Pt.X - Engine_AIW2.Instance.CombatCenter.X) / ExternalConstants.Instance.CombatVisualScaleDivisor, Y, (Pt.Y - Engine_AIW2.Instance.CombatCenter.Y) / ExternalConstants.Instance.CombatVisualScaleDivisor);
    }

    public static Vector3 ToVisualGalaxyMapPlanetCoordinates_Unity(this ZenmevelPoint Pt)
    {
        return new Vector3((Pt.X - Engine_AIW2.Instance.GalaxyMapOnly_GalaxyCenter.X) * ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier, 0, (Pt.Y - Engine_AIW2.Instance.GalaxyMapOnly_GalaxyCenter.Y) * ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier);
    }
    public static System.Numerics.Vector3 ToVisualGalaxyMapPlanetCoordinates_Numerics(this ZenmevelPoint Pt)
    {
        return new System.Numerics.Vector3((Pt.X - Engine_AIW2.Instance.GalaxyMapOnly_GalaxyCenter.X) * ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier, 0, (Pt.Y - Engine_AIW2.Instance.GalaxyMapOnly_GalaxyCenter.Y) * ExternalVisualConstants.Instance.GalaxyMapVisualPositionScaleMultiplier);
    }
}
