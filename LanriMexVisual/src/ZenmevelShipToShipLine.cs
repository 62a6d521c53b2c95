using IxsaTia;
using LanriMex;
using UnityEngine;

/// <summary>
/// This represents a line to or from a ship to another ship, but it cannot represent lines to planets or LZs
/// </summary>
public class ZenmevelShipToShipLine : MonoBehaviour, IZenmevelShipToShipLine, IZenmevelGameObjectResourcePoolable {

    public LineRenderer Line;

    private IShipToShipLineVisualizer visualizer = null;
    public IShipToShipLineVisualizer Visualizer {
        get {
            if ( visualizer == null ) {
                visualizer = ExternalVisualConstants.Instance.ShipToShipLinesClass.CreateNewInstance();
                visualizer.Init( this );
            }
            return visualizer;
        }
    }

    /// <summary>
    /// Copies the look of the line type's prototype onto this pooled instance, since a recycled
    /// line may still carry another type's material and width.
    /// </summary>
    public void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Squad ToEntity, ZenmevelPoint ToOffsetPoint, EntityLineType LineType ) {
        // The cast assumes the line type's pool prototype is always a ZenmevelShipToShipLine; any
        // other type throws here.
        ZenmevelShipToShipLine prototype = (ZenmevelShipToShipLine)LineType.CorePoolableObject;
        LineRenderer otherLine = prototype.Line;
        this.Line.sharedMaterial = otherLine.sharedMaterial;
        this.Line.widthMultiplier = otherLine.widthMultiplier;
        this.Line.widthCurve = otherLine.widthCurve;
        this.Line.loop = otherLine.loop;
        Visualizer.Activate( fromPool, ToEntity, ToOffsetPoint );
    }

    public void DeactivateAndReturnToPool() {
        Visualizer.DeactivateAndReturnToPool();
    }
    public GameObject GetGameObject() {
        return this.gameObject;
    }

    /// <summary>
    /// Lines come from the shared pool, unlike special effects and generic objects.
    /// </summary>
    public bool GetIsToUseSharedPool() {
        return true;
    }

    public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData ) {
        //none
    }

}
