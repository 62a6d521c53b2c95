using UnityEngine;
using IxsaTia;
using LanriMex;
using Zenmevel.AIW2.External; 

/// <summary>
/// Planet-view counterpart of GalaxyMapSelectionManager, using the main view camera and its own
/// external logic class.
/// </summary>
public class SelectionManager : MonoBehaviour, IUpdateSource
{
    //basically our gap-filler class which we call into the external to relax some permissions

    #region Object references
        public GameObject unitsContainer;
        [System.NonSerialized]
        public bool isSelecting = false;
        [System.NonSerialized]
        public Vector3 mousePosition = Vector3.zero;
        public Vector3 worldPointUnderCursor = Vector3.zero;
        public Vector3 worldUnitsPointUnderCursor = Vector3.zero;
        public int selectedLayerInt;
        public LayerMask selectedLayerOneOnly; //pretty much just used for "unselect old objects when clicking a new one" and when dragging a selection around
        [System.NonSerialized]
        public RaycastHit raycastHit;
        public ZenmevelPoint simPointUnderCursor = ZenmevelPoint.ZeroZeroPoint;
        public LayerMask targetLayers;
        public LayerMask hoverLayers;
        public LayerMask wormholeLayerOneOnly;
        public LayerMask planeLayerMaskOnly;
    #endregion
        [System.NonSerialized]
        public Bounds selectionViewportBounds = new Bounds();

    #region Singleton management
        // Singleton instance is public, so other scripts (and other threads!)
        // can access it
        public static SelectionManager Instance;

        public SelectionManager()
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
                if (externalLogic == null)
                {
                    // Created on first access from the planetary class in the visual constants,
                    // then given this object through Init.
                    externalLogic = ExternalVisualConstants.Instance.PlanetarySelectionManagerClass.CreateNewInstance();
                    externalLogic.Init(this);
                }
                return externalLogic;
            }
        }
        public void ClearStuffForWhenNotInMainView()
        {
            this.isSelecting = false;
            // Only clears logic that already exists and never creates it.
            if (externalLogic != null)
                externalLogic.ClearWhenNotInThisMode();
        }
    #endregion
        
    private void Update()
    {
        if (!Engine_Universal.HasFinishedInitialization) return;
        // Unlike the galaxy manager, there are no camera or input checks here, so the logic runs
        // every frame once the engine is initialized.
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
    /// The bounds are in viewport space, so the position is projected with the main view camera
    /// first.
    /// </summary>
    public bool IsWithinSelectionBounds(GameObject gameObject)
    {
        return selectionViewportBounds.Contains(
            ZenmevelMainGameVisuals.MainViewCamera.WorldToViewportPoint(gameObject.transform.position));
    }

    public bool IsWithinSelectionBounds(System.Numerics.Vector3 CurrentPosition)
    {
        return selectionViewportBounds.Contains(
            ZenmevelMainGameVisuals.MainViewCamera.WorldToViewportPoint(CurrentPosition.ToUnityVector3()));
    }

    public bool SimpleRaycast(LayerMask layerMask)
    {
        try
        {
            // Trigger colliders also count, up to 16000 units away. The hit lands in raycastHit.
            return Physics.Raycast(ZenmevelMainGameVisuals.MainViewCamera.ScreenPointToRay(Input.mousePosition), out raycastHit, 16000f, layerMask, QueryTriggerInteraction.Collide);
        }
        catch
        {
            return false; //This is mostly for when we're starting to manage focus changes
        }
    }   
}
