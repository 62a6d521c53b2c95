/*
 * Once engine initialization has finished, each frame looks up the main and galaxy cameras from
 * the visual organizer and copies their positions and up vectors into public fields. It also
 * pushes the galaxy camera height into Galaxy.GalaxyCamY, reads two camera settings and switches
 * the sprite camera on or off by height. It then drives the battlefield handler's per-frame
 * update. Awake publishes the static Instance, and other code, including the organizer's continue
 * click, reaches the battlefield handler through it.
 */
using UnityEngine;
using IxsaTia;
using LanriMex;

public class ZenmevelMainGameVisuals : MonoBehaviour {
    public static Camera MainViewCamera;
    public static Camera GalaxyViewCamera;
    public Vector3 MainCameraPos;
    public Vector3 MainUpVector;
    public Vector3 GalaxyCameraPos;
    public Vector3 GalaxyUpVector;

    [System.NonSerialized]
    public SpaceboxDefinition MainCameraSpacebox;
    [System.NonSerialized]
    public SpaceboxDefinition GalaxyCameraSpacebox;
    [System.NonSerialized]
    public SpaceboxDefinition MenuCameraSpacebox;

    /// <summary>
    /// Set in Awake; if several of these components wake, the last one to wake wins.
    /// </summary>
    public static ZenmevelMainGameVisuals Instance;

    private IBattlefieldVisualHandler battlefieldHandler = null;

    /// <summary>
    /// The first get builds the handler from the type held by ExternalVisualConstants.Instance and
    /// calls Init exactly once, so ExternalVisualConstants must be ready by then.
    /// </summary>
    public IBattlefieldVisualHandler BattlefieldHandler {
        get {
            if ( battlefieldHandler == null ) {
                battlefieldHandler = ExternalVisualConstants.Instance.BattlefieldVisualClass.CreateNewInstance();
                battlefieldHandler.Init();
            }
            return battlefieldHandler;
        }
    }

    void Awake() {
        Instance = this;
    }

    void Update() {
        // Until initialization ends nothing is refreshed, and the position fields keep whatever
        // values they already had.
        if ( !Engine_Universal.HasFinishedInitialization )
            return;

        // Unity's bool test treats a destroyed camera as missing too, so the lookup is retried
        // every frame until a wrapper is present.
        if ( !MainViewCamera ) {
            if ( ZenmevelVisualOrganizer.Instance.MainViewCameraWrapper )
                MainViewCamera = ZenmevelVisualOrganizer.Instance.MainViewCameraWrapper.cam;
        }
        if ( !GalaxyViewCamera ) {
            if ( ZenmevelVisualOrganizer.Instance.GalaxyMapCameraWrapper )
                GalaxyViewCamera = ZenmevelVisualOrganizer.Instance.GalaxyMapCameraWrapper.cam;
        }

        // With no main camera, MainCameraPos keeps its last value (zero at start), and the icon
        // height test below still uses it.
        if ( MainViewCamera ) {
            MainCameraPos = MainViewCamera.transform.position;
            MainUpVector = MainViewCamera.transform.up;
        } else
            ZenmevelDebugging.ZenmevelDebugLog( "No MainViewCamera found!!", Verbosity.DoNotShow );
        if ( GalaxyViewCamera ) {
            GalaxyCameraPos = GalaxyViewCamera.transform.position;
            GalaxyUpVector = GalaxyViewCamera.transform.up;
            Galaxy.GalaxyCamY = GalaxyCameraPos.y;
        } else
            ZenmevelDebugging.ZenmevelDebugLog( "No GalaxyViewCamera found!!", Verbosity.DoNotShow );

        // The setting is inverted: when it is true, offsets are disallowed.
        AllowYOffsetsForGimbals = !GameSettings.Current.GetBoolBySetting( "CameraMain_IgnoreIconYOffsets" );

        //this is something of a hack, but it does actually work fine
        bool shouldNormalIconsBeShowing = MainCameraPos.y > GameSettings.Current.GetIntBySetting( "CameraMain_IconsDisappearWhenCameraLowerThan" );
        // Example: a setting of 300 with camera y of 250 disables the sprite camera; because the
        // test is a strict greater-than, y of exactly 300 also hides it.
        if ( ZenmevelVisualOrganizer.Instance.MainViewSpriteCamera )
            ZenmevelVisualOrganizer.Instance.MainViewSpriteCamera.enabled = shouldNormalIconsBeShowing;

        // This runs every frame after initialization, even when neither camera was found.
        BattlefieldHandler.RunUpdate();
    }
    public static int SelectableShipID = 17;
    /// <summary>
    /// This is static and is rewritten on every Update, so any value assigned elsewhere lasts only
    /// until the next frame.
    /// </summary>
    public static bool AllowYOffsetsForGimbals = false;    
}
