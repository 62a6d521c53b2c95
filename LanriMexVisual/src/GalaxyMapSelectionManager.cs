using UnityEngine;
using IxsaTia;
using LanriMex;
using Zenmevel.AIW2.External;

/// <summary>
/// Galaxy-view bridge. The external logic writes isSelecting, mousePosition, the selection bounds
/// and raycastHit; this class draws the drag box and answers bounds and ray queries with the galaxy
/// camera.
/// </summary>
public class GalaxyMapSelectionManager : MonoBehaviour, IUpdateSource
{
    //basically our gap-filler class which we call into the external to relax some permissions

    #region Object references
    [System.NonSerialized]
    public bool isSelecting = false;
    [System.NonSerialized]
    public Vector3 mousePosition = Vector3.zero;
    public LayerMask clickableLayersOneOnly; 
    [System.NonSerialized]
    public RaycastHit raycastHit;
    public LayerMask hoverLayers;
    public LayerMask planetLinkLayerMaskOnly;
    #endregion

    [System.NonSerialized]
    public Bounds selectionViewportBounds = new Bounds();

    #region Singleton management
    // Singleton instance is public, so other scripts (and other threads!)
    // can access it
    public static GalaxyMapSelectionManager Instance;

    public GalaxyMapSelectionManager()
    {
        // Registers the instance of this class to the public accessor for
        // access from external sources
        Instance = this;
    }
    #endregion

    #region startup
    private IUpdateCycler externalLogic = null; //this gets set ONCE by init()

    public IUpdateCycler ExternalLogic
    {
        get
        {
            // Created on first access from the class set in the visual constants, then given this
            // object through Init.
            if (externalLogic == null)
            {
                externalLogic = ExternalVisualConstants.Instance.GalaxySelectionManagerClass.CreateNewInstance();
                externalLogic.Init(this);
            }
            return externalLogic;
        }
    }
    public void ClearStuffForWhenNotInGalaxyMapView()
    {
        isSelecting = false;
        // Only clears logic that already exists and never creates it.
        if (externalLogic != null)
            externalLogic.ClearWhenNotInThisMode();
    }
    #endregion

    private void Update()
    {
        if (!Engine_Universal.HasFinishedInitialization) return;
        // Until the engine, camera, input and data table are all ready, the external logic is not
        // even created.
        if (!ZenmevelMainGameVisuals.GalaxyViewCamera) return; //no camera, out of here, is zoomed out too much, whatever
        if (ZenmevelInput.IsGeneralGameInputBlocked) return;
        if (!InputActionTypeDataTable.IsInitialized) return;//until initialized, nothing to do anyway

        ExternalLogic.RunUpdate(); //call this every frame to let the logic update the two public variables on this object

    }

    void OnGUI()
    {
        if (isSelecting)
        {
            // Create a rect from both mouse positions
            var rect = Utils.GetScreenRect(mousePosition, Input.mousePosition);
            Utils.DrawScreenRect(rect, new Color(0.2f, 0.2f, 0.8f, 0.25f));
            Utils.DrawScreenRectBorder(rect, 1f, new Color(0.2f, 0.2f, 0.8f));
        }
    }
    /// <summary>
    /// The bounds are in viewport space, x and y 0..1 across the screen and z the depth, so the
    /// position is projected with the galaxy camera first.
    /// </summary>
    public bool IsWithinSelectionBounds(GameObject gameObject)
    {
        return selectionViewportBounds.Contains(
            ZenmevelMainGameVisuals.GalaxyViewCamera.WorldToViewportPoint(gameObject.transform.position));
    }

    public bool IsWithinSelectionBounds(System.Numerics.Vector3 CurrentPosition)
    {
        return selectionViewportBounds.Contains(
            ZenmevelMainGameVisuals.GalaxyViewCamera.WorldToViewportPoint(CurrentPosition.ToUnityVector3()));
    }

    public bool SimpleRaycast(LayerMask layerMask)
    {
        try
        {
            // Trigger colliders also count. The hit is stored in raycastHit for the external logic
            // to read.
            return Physics.Raycast(ZenmevelMainGameVisuals.GalaxyViewCamera.ScreenPointToRay(Input.mousePosition), out raycastHit, 16000f, layerMask, QueryTriggerInteraction.Collide);
        }
        catch
        {
            return false; //This is mostly for when we're starting to manage focus changes
        }
    }
}
