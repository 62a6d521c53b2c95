/*
 * Unity components for drawing ships and their icons. A single-mesh ship takes a camera distance,
 * picks a level-of-detail index from its distance thresholds in AlterLODIfNeeded, then
 * UpdateForLODIfNeeded either swaps the filter's mesh or hides the renderer once the index passes
 * the last mesh; it also reports prefab setup problems as a newline-separated string. A gimbal
 * sprite gathers shader values in a MaterialPropertyBlock and picks a mesh from four draw flags,
 * and it needs StartChanges, then the setters, then EndChanges, in that order. The placement
 * gimbal creates and feeds one such sprite and scales itself by camera distance. The effect LOD
 * group picks a level from squared distances and hands out pooled effects for that level.
 */
using LanriMex;
using IxsaTia;
using IxsaTia.Sprites;
using System;
using UnityEngine; using TMPro;
using UnityEngine.Rendering;

/// <summary>
/// A class to represent a version of a ship that has a single mesh, as opposed 
/// to a solosquad with multiple ships in one space.
/// </summary>
public class ZenmevelVisualSolomeshShip : MonoBehaviour, ISingleShip, IZenmevelGameObjectResourcePoolable
{
    /// <summary>
    /// LOD last chosen by AlterLODIfNeeded, kept apart from the private lastLODShown that
    /// UpdateForLODIfNeeded compares against. Both start at 0, so a first call that computes LOD 0
    /// outside the editor and without ForceUpdate returns early and leaves the filter's mesh as it
    /// already is.
    /// </summary>
    public int LastLODShown = 0;

    #region Testing stuff
    /// <summary>
    /// Only takes effect when AlterLODIfNeeded is called with IsInEditor; any value of 0 or more
    /// replaces the distance-based LOD, and -1 leaves the computed one in place.
    /// </summary>
    public int OverridingTestLOD = -1;
    #endregion






    #region Init
    private int lastLODShown = 0;
    private MeshFilter filter;
    private Renderer renderer;
    /// <summary>
    /// True while the renderer is off because the LOD is past the last mesh, so renderer.enabled is
    /// only written when the state actually flips.
    /// </summary>
    private bool isVisuallyDisabled = false;
    /// <summary>
    /// The mesh to use for each LOD.  These generally use a decimator
    /// to make them gradually simpler.
    /// </summary>
    public Mesh[] MeshesPerLOD;
    /// <summary>
    /// The distance at which each LODmesh swaps in - useful ONLY for non-manual updates like in-game
    /// </summary>
    public float[] LODDistances;

    Transform rendererTrans;
    /// <summary>
    /// Own transform, filled on first use in HandleLoneShipLODsAndShipPartAnimations and reused
    /// after that.
    /// </summary>
    Transform selfT;
    #endregion






    #region LODCalcs
    /// <summary>
    /// Swaps out LOD levels if needed.
    /// </summary>
    public void UpdateForLODIfNeeded( int DesiredLOD, bool IsInEditor, bool ForceUpdate )
    {
        // Components are looked up lazily; if either is still missing after lookup the call does
        // nothing, so a ship without a MeshFilter and a Renderer never changes LOD.
        if ( renderer == null || filter == null )
        {
            filter = GetComponent<MeshFilter>();
            renderer = GetComponent<Renderer>();
            if ( renderer == null || filter == null ) return;
        }

        // In the editor the flag is re-read from the renderer first, so the hide and show steps
        // below compare against the renderer's actual state rather than a stale flag.
        if ( IsInEditor )
            this.isVisuallyDisabled = !renderer.enabled;

        //to cache the transform via the accessor even in editor mode
        if ( Application.isEditor )
            rendererTrans = renderer.transform;
        else
        {
            //accessing transforms is so slow we can cache it
            if ( !rendererTrans )
                rendererTrans = renderer.transform;
        }

        //if game is loading, don't allow it to be less than LOD0
        if ( DesiredLOD < 0 )
            DesiredLOD = 0;

        // Negative input has already been raised to 0, so -1 and 0 count as the same LOD here;
        // ForceUpdate skips this check and re-applies the mesh.
        if ( lastLODShown == DesiredLOD && !ForceUpdate )
            return;

        lastLODShown = DesiredLOD;

        // An index one past the last mesh means culled: with three meshes, LOD 3 turns the
        // renderer off instead of indexing the array.
        if ( DesiredLOD >= MeshesPerLOD.Length )
        {
            if ( this.isVisuallyDisabled )
                return;

            this.isVisuallyDisabled = true;
            renderer.enabled = false;
        }
        else
        {
            // Coming back into range turns the renderer on again before the mesh is picked.
            if ( this.isVisuallyDisabled )
            {
                this.isVisuallyDisabled = false;
                renderer.enabled = true;
            }

            Mesh desiredMesh = this.MeshesPerLOD[DesiredLOD];

            // A null slot leaves whatever mesh the filter already had, while the LOD is still
            // recorded as shown.
            if ( desiredMesh != null )
                filter.sharedMesh = desiredMesh;
        }
    }
    /// <summary>
    /// This version is for use with individual ships.  Do not use this for planets!  Will crash!
    /// </summary>
    public void HandleLoneShipLODsAndShipPartAnimations( Vector3 CameraPos, float DeltaTime, bool IsInEditor, bool ForceUpdate )
    {
        // Without a mesh array there is nothing to swap, so even the distance is not computed.
        if ( this.MeshesPerLOD == null )
            return;

        //MAIN THREAD
        if (!this.selfT) this.selfT = this.transform;
        // A plain distance, not a squared one, because LODDistances holds plain distances and
        // AlterLODIfNeeded compares them directly.
        float distance = Mat.MagnitudeFastestMainThread(CameraPos - this.selfT.position);
        UpdateLODsAndShipPartAnimations( distance, DeltaTime, IsInEditor, ForceUpdate );
    }
    /// <summary>
    /// On the theory that the total amount of scenery will be thousands - possibly tens of thousands,
    /// any and all performance optimizations here are valuable.
    /// Do not use this to handle the solosquad version of ships - solosquad uses a different approach,
    /// which batches up all presentations in a solosquad visual Range into one mesh for all ships of that type.
    /// </summary>
    public void UpdateLODsAndShipPartAnimations( float DistanceFromCamera, float DeltaTime, bool IsInEditor, bool ForceUpdate )
    {
        // Only LOD selection happens here; the distance and flags are handed on unchanged.
        AlterLODIfNeeded( DistanceFromCamera, IsInEditor, ForceUpdate );
    }
    /// <summary>
    /// Figures out what LOD to use.
    /// Does NOT update the final visual!
    /// It sometimes does make an initial call to UpdateForLODIfNeeded though.
    /// </summary>
    public void AlterLODIfNeeded( float DistanceFromCamera, bool IsInEditor, bool ForceUpdate )
    {
        int desiredLOD = 0;
        // Counts how many thresholds the distance lies beyond. Example with {100, 500, 3000}: 50
        // gives 0, exactly 100 gives 0 because the test is <=, 300 gives 1, and 4000 gives 3,
        // which equals a three-mesh array's length and so hides the ship.
        for ( int i = 0; i < LODDistances.Length; i++ )
        {
            if ( DistanceFromCamera <= LODDistances[i] )
            {
                break;
            }
            desiredLOD++;
        }
        if ( IsInEditor && this.OverridingTestLOD >= 0 )
            desiredLOD = this.OverridingTestLOD;

        // In the editor this early-out never fires, so UpdateForLODIfNeeded always runs and makes
        // its own comparison against lastLODShown.
        if ( this.LastLODShown == desiredLOD && !IsInEditor && !ForceUpdate )
            return;

        this.LastLODShown = desiredLOD;


        UpdateForLODIfNeeded( desiredLOD, IsInEditor, ForceUpdate );
    }
    #endregion

    #region ISingleShip methods
    public void Activate( Transform parentObject, ZenmevelGameObjectResourcePool fromPool, GameEntityTypeData TypeData, bool IsToBeLoose, EntityTypeFactionVisualData FactionTypeData )
    {
        //nothing extra needed here - used for bullets
    }
    public void DeactivateAndReturnToPool()
    {
        //nothing extra needed here - used for bullets
    }
    /// <summary>
    /// The flag sits on the shared type data and is set before checking, so the check runs once per
    /// type rather than once per instance.
    /// </summary>
    public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData )
    {
        if ( RelatedTypeData == null )
            return;
        if ( !RelatedTypeData.HasDoneErrorCheckingForVisualSquad )
        {
            RelatedTypeData.HasDoneErrorCheckingForVisualSquad = true;
            DoErrorCheckInner( RelatedTypeData );
        }
    }
    public void Init( MonoBehaviour Unused )
    {
    }
    public void DoGeneralUpdate( float DeltaTime )
    {
        //nothing extra needed here - used for bullets
    }
    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    
    #endregion



    #region Error Checking
    /// <summary>
    /// An empty result means no problems were found; otherwise each problem already starts with a
    /// newline and the whole list goes into one log call at DoNotShow verbosity, named by the
    /// type's InternalName or, with no type data, by the object's name.
    /// </summary>
    public void DoErrorCheckInner( GameEntityTypeData RelatedTypeData )
    {
        string toReturn = GetThingsWrongWithModel();
        if ( toReturn.Length > 0 )
            ZenmevelDebugging.ZenmevelDebugLog( "Errors on " + (RelatedTypeData == null ? this.name : RelatedTypeData.InternalName ) + " :" + toReturn, Verbosity.DoNotShow );
    }
    /// <summary>
    /// The processor sees the root first and then the children; the change flag is a local and its
    /// final value is discarded.
    /// </summary>
    public void TraverseChildrenAndSelf( GameObjectProcessor Processor )
    {
        bool MadeChanges = false;
        Processor( this.gameObject, ref MadeChanges );
        ZenmevelGameObjectMethods.TraverseChildren( this.gameObject, ref MadeChanges, Processor );
    }
    public string GetThingsWrongWithModel()
    {
        string text = string.Empty;

        bool isAnyWrongLayer = false;
        bool isAnyStatic = false;
        // The delegate only raises the captured flags, so each problem is reported once however
        // many objects share it.
        this.TraverseChildrenAndSelf( delegate ( GameObject obj, ref bool L_MadeChanges )
        {
            if ( obj.layer != ZenmevelMainGameVisuals.SelectableShipID )
                isAnyWrongLayer = true;
            if ( obj.isStatic )
                isAnyStatic = true;
        } );
        if ( isAnyWrongLayer)
            text += "\nLayer is not set to SelectableShip on obj or child";

        if ( isAnyStatic)
            text += "\nObj or child is set to static";


        // Collider checks and the renderer settings further down run only outside play mode; the
        // animator, material and LOD checks run in both.
        if ( !Application.isPlaying)
        {
            Collider[] colliders = this.GetComponents<Collider>();
            if ( colliders.Length == 0 )
                text += "\nNo colliders directly on this object!";
            // Equal lengths mean every collider sits on the root itself; a root with none and a
            // child with one gives lengths 0 and 1 and reports both problems.
            Collider[] childLessColliders = GetComponentsInChildren<Collider>();//GetComponentsInChildren also grabs itself
            if ( colliders.Length != childLessColliders.Length )
                text += "\nCollider(s) on children of this object!";
        }

        Animator[] animator = GetComponentsInChildren<Animator>();
        if ( animator.Length > 0 )
            text += "\nAnimator(s) on object or children!";

        //renderers
        MeshRenderer[] allMeshRenders = this.GetComponentsInChildren<MeshRenderer>();
        foreach ( MeshRenderer mesh in allMeshRenders )
        {
            // Every material slot is checked, so one renderer with two empty slots adds the
            // missing-material line twice.
            foreach (Material mat in mesh.sharedMaterials)
            {
                if ( mat == null)
                    text += "\nMissing material on renderer!";
                else
                {
                    if ( !mat.enableInstancing )
                        text += "\nInstancing not enabled on material " + mat.name + " on renderer!";
                }
            }
            if (!Application.isPlaying)
            {
                if ( mesh.lightProbeUsage != LightProbeUsage.Off)
                    text += "\nLight probe usage not off on renderer!";
                if (mesh.reflectionProbeUsage != ReflectionProbeUsage.Off)
                    text += "\nReflection probe usage not off on renderer!";
                if (mesh.motionVectorGenerationMode != MotionVectorGenerationMode.ForceNoMotion)
                    text += "\nMotion Vector Generation not set to Force No Motion on renderer!";
                if (mesh.shadowCastingMode != ShadowCastingMode.Off)
                    text += "\nShadow Casting Mode not set to off on renderer!";
                if (mesh.receiveShadows)
                    text += "\nReceiveShadows not set to off on renderer!";
                if (mesh.allowOcclusionWhenDynamic )
                    text += "\nDynamic Occlusion not set to off on renderer!";
            }
        }
        // Lod Distance's/meshes
        if ( LODDistances == null || LODDistances.Length == 0 )
            text += "\nNo LODDistances set!  There must be at least one.";
        else
        {
            if ( LODDistances.Length > 6 )
                text += "\nWhoah, there are more than 6 LODDistances entries.  There's no way you need more than that!";
            else
            {
                // Starting at 1 means the first entry must be greater than 1: {1, 50} reports
                // index 0 as not ascending, and {0, 50} reports index 0 as not positive.
                float previousDistance = 1f;
                float currentDistance = 0f;
                for ( int i=0; i < LODDistances.Length; i++)
                {
                    currentDistance = LODDistances[i];
                    if ( currentDistance <= 0f )
                        text += "\nLODDistance index " + i + " is <= 0!  This should always be positive.  For the first entry, it should be 'how long this shows LOD0.'  For the last entry, it should be 'how long this shows at all.'";
                    else if ( currentDistance <= previousDistance )
                        text += "\nLODDistance index " + i + " is <= the distance prior to it!  These should always be ascending!";
                    previousDistance = currentDistance;
                }
            }

            // Runs even when there are more than six entries, since only the ordering scan is
            // skipped in that case.
            if ( LODDistances[LODDistances.Length - 1] < 2000)
                text += "\nThe last LODDistance is less than 2000, which is very low even for non-tiny ships.  This final distance value states when the ships starts being culled (not drawing at all), so it should be a pretty big number.";

            if ( MeshesPerLOD == null || MeshesPerLOD.Length == 0 )
                text += "\nNo MeshesPerLOD set!  There must be at least one.";
            else
            {
                if ( MeshesPerLOD.Length != LODDistances.Length)
                    text += "\nMeshesPerLOD count does not equal LODDistances count.  These should be equal!  The last value of LODDistances is when culling starts.";
                // More than six meshes skips the per-slot null scan, so null slots go unreported
                // in that case.
                if ( MeshesPerLOD.Length > 6 )
                    text += "\nWhoah, there are more than 6 MeshesPerLOD entries.  There's no way you need more than that!";
                else
                {
                    for ( int i=0; i < MeshesPerLOD.Length; i++ )
                    {
                        if ( MeshesPerLOD[i] == null )
                            text += "\nMeshesPerLOD index " + i + " is null or missing.  This will cause problems!";
                    }
                }
            }
        }


        return text;
    }
    #endregion





    #region Misc helpers
    public bool GetIsToUseSharedPool()
    {
        return true;
    }
    #endregion
}






public class ZenmevelCameraPreCuller : MonoBehaviour
{
}




/// <summary>
/// Used for the ship placement indicator - this is effectively modelled after Gimbal, but it is its own thing.
/// Another major difference is that this will have collision and can be dragged around.
/// </summary>
public class ZenmevelGimbalSprite : MonoBehaviour
{
    /// <summary>
    /// The renderer receives the property block and the filter receives the mesh chosen by
    /// SwitchMeshIfNeeded.
    /// </summary>
    public MeshRenderer rend;
    public MeshFilter filt;
    public TextMeshPro GimbalText;

    [Header( "In-game only." )]
    //gimbal meshes
    public Mesh Mesh_FlairOnly;
    /// <summary>
    /// One mesh per combination of the draw flags; SwitchMeshIfNeeded chooses among them and
    /// nothing else reads them.
    /// </summary>
    public Mesh Mesh_FullSetLargeHealth;
    public Mesh Mesh_FullSetNoHealth;
    public Mesh Mesh_FullSetSmallHealth;
    public Mesh Mesh_NoFlairLargeHealth;
    public Mesh Mesh_NoFlairNoHealth;
    public Mesh Mesh_NoFlairSmallHealth;

    public Mesh Mesh_IconOnly;
    public Mesh Mesh_IconOnlyLargeHealth;
    public Mesh Mesh_IconOnlySmallHealth;

    /// <summary>
    /// Created in StartChanges; every setter writes into it, so StartChanges has to run before the
    /// first setter on a new instance.
    /// </summary>
    MaterialPropertyBlock props;

    //internal gimbal things used to speed things up
    bool hasHadAnyChanges = false;



    //gimbal drawish stuff
    private bool _drawFlair       = true;
    /// <summary>
    /// These public fields can be written directly, but only the properties below raise
    /// hasHadAnyChanges, so a direct write is not applied until some other change or a forced
    /// EndChanges happens.
    /// </summary>
    public bool _drawHealth_Large = true;
    public bool _drawHealth_Small = true;
    public bool _drawMarkLevel    = true;

	/// <summary>
	/// With mark level on, flair picks the full set or the no-flair set, and large health wins over
	/// small. With mark level off and flair on it is always the flair-only mesh. With both off it
	/// is one of the icon-only meshes.
	/// </summary>
	public void SwitchMeshIfNeeded()
	{
        Mesh desiredMesh = null;
        if ( this._drawMarkLevel )
		{
            if (this._drawFlair)
			{
                if (this._drawHealth_Large)
                    desiredMesh = Mesh_FullSetLargeHealth;
                else if (this._drawHealth_Small)
                    desiredMesh = Mesh_FullSetSmallHealth;
                else
                    desiredMesh = Mesh_FullSetNoHealth;
            }
			else
			{
                if (this._drawHealth_Large)
                    desiredMesh = Mesh_NoFlairLargeHealth;
                else if (this._drawHealth_Small)
                    desiredMesh = Mesh_NoFlairSmallHealth;
                else
                    desiredMesh = Mesh_NoFlairNoHealth;
            }
		}
        else
		{
            if (this._drawFlair)
			{
                if (this._drawHealth_Large)
                {
                    // Health was asked for but this branch has no mesh with a health bar, so it
                    // logs and falls back to the flair-only mesh.
                    ZenmevelDebugging.ZenmevelDebugLog("No mesh version for drawing health but not mark level!", Verbosity.DoNotShow);
                    desiredMesh = Mesh_FlairOnly;
                }
                else if (this._drawHealth_Small)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("No mesh version for drawing health but not mark level!", Verbosity.DoNotShow);
                    desiredMesh = Mesh_FlairOnly;
                }
                else
                    desiredMesh = Mesh_FlairOnly;
            }
			else
			{
                if (this._drawHealth_Large)
                    desiredMesh = Mesh_IconOnlyLargeHealth;
                else if (this._drawHealth_Small)
                    desiredMesh = Mesh_IconOnlySmallHealth;
                else
                    desiredMesh = Mesh_IconOnly;
            }
		}

        // The filter is only written when the choice changes; lastMeshUsed starts null, so the
        // first call with a non-null result always assigns it.
        if ( this.lastMeshUsed != desiredMesh )
		{
            this.lastMeshUsed = desiredMesh;
            this.filt.sharedMesh = desiredMesh;
        }
    }
    /// <summary>
    /// Each setter raises the change flag only when the value really differs, so re-sending the
    /// same flags each frame costs nothing at EndChanges.
    /// </summary>
    public bool DrawFlair { set { if ( _drawFlair == value ) return; _drawFlair = value; hasHadAnyChanges = true; } }
    public bool DrawHealth_Large { set { if (_drawHealth_Large == value) return; _drawHealth_Large = value; hasHadAnyChanges = true; } }
    public bool DrawHealth_Small { set { if (_drawHealth_Small == value) return; _drawHealth_Small = value; hasHadAnyChanges = true; } }
    public bool DrawMarkLevel { set { if (_drawMarkLevel == value) return; _drawMarkLevel = value; hasHadAnyChanges = true; } }

    /// <summary>
    /// Clears the flag so only changes made between this call and EndChanges count.
    /// </summary>
    public void StartChanges()
	{
        this.hasHadAnyChanges = false;
        if ( this.props == null )
            this.props = new MaterialPropertyBlock();
	}
    Mesh lastMeshUsed = null;
    public void EndChanges()
	{
        // Also applies when no mesh has been picked yet, so the first EndChanges always pushes the
        // block and sets a mesh even if every setter was skipped.
        if ( this.hasHadAnyChanges || !this.lastMeshUsed )
		{
            this.rend.SetPropertyBlock( this.props );
            SwitchMeshIfNeeded();
        }
	}
    Color lastDiffuse = ColorMath.White;
    public void SetDiffuseIfNeeded(Color newDiffuse)
    {
        // Alpha is not compared, so a color that differs only in alpha is not re-sent; and since
        // the cache starts white, a first call with white is skipped and leaves _Diffuse unset in
        // the block.
        if ( newDiffuse.r == lastDiffuse.r && newDiffuse.g == lastDiffuse.g && newDiffuse.b == lastDiffuse.b )
            return;
        hasHadAnyChanges = true;
        lastDiffuse = newDiffuse;
        this.props.SetColor( "_Diffuse", newDiffuse );
    }
    Color lastBorderDiffuse = ColorMath.White;
    /// <summary>
    /// Same rule as the diffuse setter, for _DiffuseBorder: RGB only, starting from white.
    /// </summary>
    public void SetBorderDiffuseIfNeeded( Color newBorderDiffuse )
    {
        if (newBorderDiffuse.r == lastBorderDiffuse.r && newBorderDiffuse.g == lastBorderDiffuse.g && newBorderDiffuse.b == lastBorderDiffuse.b)
            return;
        hasHadAnyChanges = true;
        lastBorderDiffuse = newBorderDiffuse;
        this.props.SetColor("_DiffuseBorder", newBorderDiffuse);
    }
    Color lastOtherDiffuse = ColorMath.White;
    /// <summary>
    /// Same rule again, for _DiffuseOther.
    /// </summary>
    public void SetOtherDiffuseIfNeeded( Color newOtherDiffuse )
	{
        if (newOtherDiffuse.r == lastOtherDiffuse.r && newOtherDiffuse.g == lastOtherDiffuse.g && newOtherDiffuse.b == lastOtherDiffuse.b)
            return;
        hasHadAnyChanges = true;
        lastOtherDiffuse = newOtherDiffuse;
        this.props.SetColor("_DiffuseOther", newOtherDiffuse);
    }
    /// <summary>
    /// The cache starts at all ones, so a first call with (1, 1, 1, 1) is skipped and the block
    /// never receives that value.
    /// </summary>
    Vector4 lastAddedDiffuseAndMultipliedA = new Vector4(1f, 1f, 1f, 1f);
    public void SetAddedDiffuseAndMultipliedA( Vector4 newAddedDiffuseAndMultipliedA )
    {
        if ( newAddedDiffuseAndMultipliedA.x == lastAddedDiffuseAndMultipliedA.x 
            && newAddedDiffuseAndMultipliedA.y == lastAddedDiffuseAndMultipliedA.y 
            && newAddedDiffuseAndMultipliedA.z == lastAddedDiffuseAndMultipliedA.z 
            && newAddedDiffuseAndMultipliedA.w == lastAddedDiffuseAndMultipliedA.w )
            return;
        hasHadAnyChanges = true;
        lastAddedDiffuseAndMultipliedA = newAddedDiffuseAndMultipliedA;
        this.props.SetVector( "_AddedDiffuseAndMultipliedA", newAddedDiffuseAndMultipliedA );
    }

    /// <summary>
    /// Each box cache starts at zero, so a first call with a zero box is skipped; the same holds
    /// for the other box setters below.
    /// </summary>
    Vector4 lastBoxMainIcon = Mat.V4_Zero;
    public void SetBoxMainIconIfNeeded(Vector4 newBoxMainIcon)
    {
        if ( newBoxMainIcon.x == lastBoxMainIcon.x 
            && newBoxMainIcon.y == lastBoxMainIcon.y 
            && newBoxMainIcon.z == lastBoxMainIcon.z
            && newBoxMainIcon.w == lastBoxMainIcon.w )
            return;
        hasHadAnyChanges = true;
        lastBoxMainIcon = newBoxMainIcon;
        this.props.SetVector("_BoxMainIcon", newBoxMainIcon);
    }
    Vector4 lastBoxBorder = Mat.V4_Zero;
    public void SetBoxBorderIfNeeded(Vector4 newBoxBorder)
    {
        if (newBoxBorder.x == lastBoxBorder.x
            && newBoxBorder.y == lastBoxBorder.y
            && newBoxBorder.z == lastBoxBorder.z
            && newBoxBorder.w == lastBoxBorder.w )
            return;
        hasHadAnyChanges = true;
        lastBoxBorder = newBoxBorder;
        this.props.SetVector("_BoxBorder", newBoxBorder);
    }

    Vector4 lastBoxFlair = Mat.V4_Zero;
    public void SetBoxFlairIfNeeded(Vector4 newBoxFlair)
    {
        if (newBoxFlair.x == lastBoxFlair.x
            && newBoxFlair.y == lastBoxFlair.y
            && newBoxFlair.z == lastBoxFlair.z
            && newBoxFlair.w == lastBoxFlair.w )
            return;
        hasHadAnyChanges = true;
        lastBoxFlair = newBoxFlair;
        this.props.SetVector("_BoxFlair", newBoxFlair);
    }
    Vector4 lastBoxMarkLevel = Mat.V4_Zero;
    public void SetBoxMarkLevelIfNeeded(Vector4 newBoxMarkLevel)
    {
        if (newBoxMarkLevel.x == lastBoxMarkLevel.x
            && newBoxMarkLevel.y == lastBoxMarkLevel.y
            && newBoxMarkLevel.z == lastBoxMarkLevel.z
            && newBoxMarkLevel.w == lastBoxMarkLevel.w )
            return;
        hasHadAnyChanges = true;
        lastBoxMarkLevel = newBoxMarkLevel;
        this.props.SetVector("_BoxMarkLevel", newBoxMarkLevel);
    }
    Vector4 lastBoxHealthBar = Mat.V4_Zero;
    public void SetBoxHealthBarIfNeeded(Vector4 newBoxHealthBar)
    {
        if (newBoxHealthBar.x == lastBoxHealthBar.x
            && newBoxHealthBar.y == lastBoxHealthBar.y
            && newBoxHealthBar.z == lastBoxHealthBar.z
            && newBoxHealthBar.w == lastBoxHealthBar.w)
            return;
        hasHadAnyChanges = true;
        lastBoxHealthBar = newBoxHealthBar;
        this.props.SetVector("_BoxHealthBar", newBoxHealthBar);
    }
    Vector4 lastBoxShieldBar = Mat.V4_Zero;
    public void SetBoxShieldBarIfNeeded(Vector4 newBoxShieldBar)
    {
        if (newBoxShieldBar.x == lastBoxShieldBar.x
            && newBoxShieldBar.y == lastBoxShieldBar.y
            && newBoxShieldBar.z == lastBoxShieldBar.z
            && newBoxShieldBar.w == lastBoxShieldBar.w)
            return;
        hasHadAnyChanges = true;
        lastBoxShieldBar = newBoxShieldBar;
        this.props.SetVector("_BoxShieldBar", newBoxShieldBar);
    }
    Vector4 lastBoxOverlay = Mat.V4_Zero;
    public void SetBoxOverlayIfNeeded(Vector4 newBoxOverlay)
    {
        if (newBoxOverlay.x == lastBoxOverlay.x
            && newBoxOverlay.y == lastBoxOverlay.y
            && newBoxOverlay.z == lastBoxOverlay.z
            && newBoxOverlay.w == lastBoxOverlay.w )
            return;
        hasHadAnyChanges = true;
        lastBoxOverlay = newBoxOverlay;
        this.props.SetVector("_BoxOverlay", newBoxOverlay);
    }
    /// <summary>
    /// A negative group or one past the end of SpriteControlGroupNumbers falls back to the blank
    /// sprite. Going through SetBoxOverlayIfNeeded means it overwrites the same _BoxOverlay slot as
    /// a type's overlay and shares its change check.
    /// </summary>
    public void SetBoxControlGroupForOverlayIfNeeded(int ControlGroup)
    {
        Vector4 box = ExternalVisualConstants.Instance.Sprite_Blank.SpritePixelBox;
        ZenmevelSpriteSize size = ExternalVisualConstants.Instance.SpritesLarge;

        if (ControlGroup >= 0 )
        {
            if ( ControlGroup < size.SpriteControlGroupNumbers.Length)
                box = size.SpriteControlGroupNumbers[ControlGroup].SpritePixelBox;
        }
        this.SetBoxOverlayIfNeeded( box );
    }

    /// <summary>
    /// Starts at -1 so the first call runs even for a count of 0.
    /// </summary>
    int lastStackCount = -1;
    public void SetBoxStackCountIfNeeded( int StackCount )
    {
        // Compares the count rather than the resulting box, so two counts that map to the same
        // sprite still re-send it.
        if ( lastStackCount == StackCount )
            return;
        lastStackCount = StackCount;
        hasHadAnyChanges = true;

        Vector4 box = ExternalVisualConstants.Instance.Sprite_Blank.SpritePixelBox;
        ZenmevelSpriteSize size = ExternalVisualConstants.Instance.SpritesLarge;

        // A count of 0 or less keeps the blank box. Otherwise the tier is chosen by comparing
        // against the first threshold of hundreds, then fifties, then tens, and the loop inside
        // that tier scans from the last entry down for the largest threshold not above the count.
        // Say the tens thresholds were 10, 20 and 30: a count of 25 below the fifties would pick
        // the 20 entry.
        if ( StackCount > 0 )
        {
            if (StackCount >= size.SpriteCount_Hundreds[0].LeftItem)
            {
                for (int i = size.SpriteCount_Hundreds.Length-1; i >= 0; i--)
                {
                    if (StackCount < size.SpriteCount_Hundreds[i].LeftItem)
                        continue;
                    box = size.SpriteCount_Hundreds[i].RightItem.SpritePixelBox;
                    break;
                }
            }
            else if (StackCount >= size.SpriteCount_Fifties[0].LeftItem)
            {
                for (int i = size.SpriteCount_Fifties.Length - 1; i >= 0; i--)
                {
                    if (StackCount < size.SpriteCount_Fifties[i].LeftItem)
                        continue;
                    box = size.SpriteCount_Fifties[i].RightItem.SpritePixelBox;
                    break;
                }
            }
            else if (StackCount >= size.SpriteCount_Tens[0].LeftItem)
            {
                for (int i = size.SpriteCount_Tens.Length - 1; i >= 0; i--)
                {
                    if (StackCount < size.SpriteCount_Tens[i].LeftItem)
                        continue;
                    box = size.SpriteCount_Tens[i].RightItem.SpritePixelBox;
                    break;
                }
            }
            else
            {
                // If no ones threshold is at or below the count, the blank box stays.
                for (int i = size.SpriteCount_Ones.Length - 1; i >= 0; i--)
                {
                    if (StackCount < size.SpriteCount_Ones[i].LeftItem)
                        continue;
                    box = size.SpriteCount_Ones[i].RightItem.SpritePixelBox;
                    break;
                }
            }
            
        }
        // Written even when the box is blank, so a count dropping to 0 clears the previous number.
        this.props.SetVector( "_BoxStackCount", box );
    }
}






[Serializable]
public class ZenmevelPlacementGimbal : MonoBehaviour
{
    /// <summary>
    /// Created by UpdateValues on first use; DoScaleCheck does nothing until then.
    /// </summary>
    ZenmevelGimbalSprite Icon;
    /// <summary>
    /// Set by UpdateValues and then read by DoScaleCheck, so UpdateValues has to run first.
    /// </summary>
    [NonSerialized]
    public Transform selfT;

    /// <summary>
    /// -1 never matches a real scale, so the next DoScaleCheck always applies;
    /// SetActiveStateIfNeeded resets it for that reason.
    /// </summary>
    float lastScale = -1f;
    bool IsConsideredActive = false;
    bool HasEverSetName = false;






    /// <summary>
    /// Scales the gimbal by distance to the main camera, then applies the ShipIconScale setting and
    /// the type's multiplier when that is above 0. lastScale keeps the scale before those
    /// multipliers, so a change to either multiplier alone shows up only once the distance-based
    /// scale moves by at least 0.001.
    /// </summary>
    public void DoScaleCheck( Vector3 currentPos, GameEntityTypeData TypeData)
	{
        if ( !this.Icon ) return;
        ZenmevelMainGameVisuals visuals = ZenmevelMainGameVisuals.Instance;
        Vector3 pos = currentPos;
        float distance = Mat.MagnitudeFastestMainThread(visuals.MainCameraPos - pos);
        if (distance > ExternalVisualConstants.Instance.gimbal_starts_scaling_up_at_distance)
        {//scales up if too far away
            // Grows linearly beyond the threshold: with the threshold at 100 and a multiplier of
            // 0.01, a distance of 300 gives 1 + 200 × 0.01 = 3.
            float scaleValue = 1f + (distance- ExternalVisualConstants.Instance.gimbal_starts_scaling_up_at_distance) * ExternalVisualConstants.Instance.gimbal_scaling_up_multiplier;
            if (Mat.Abs(lastScale - scaleValue) < 0.001f)
                return;
            lastScale = scaleValue;
            scaleValue *= GameSettings.Current.GetFloatBySetting("ShipIconScale");
            if (TypeData != null && TypeData.GimbalIconSizeMultiplier > 0)
                scaleValue *= TypeData.GimbalIconSizeMultiplier;
            this.selfT.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
        }
        else
        {//also shrinks if too close!  Just not as much
            // Shrinks in proportion inside the threshold: a distance of 50 against a threshold of
            // 100 with a down multiplier of 1 gives 0.5, and a distance equal to the threshold
            // lands here with a proportion of 1.
            float distanceProportion = distance / ExternalVisualConstants.Instance.gimbal_starts_scaling_up_at_distance;
            float scaleValue = distanceProportion* ExternalVisualConstants.Instance.gimbal_scaling_down_multiplier;
            //before it gets too small, we should just cap it off
            if ( scaleValue < ExternalVisualConstants.Instance.gimbal_scaling_absolute_min )
                scaleValue = ExternalVisualConstants.Instance.gimbal_scaling_absolute_min;

            if (Mat.Abs(lastScale- scaleValue) < 0.001f )
                return;
            lastScale = scaleValue;
            scaleValue *= GameSettings.Current.GetFloatBySetting("ShipIconScale");
            if (TypeData != null && TypeData.GimbalIconSizeMultiplier > 0)
                scaleValue *= TypeData.GimbalIconSizeMultiplier;
            this.selfT.localScale = new Vector3(scaleValue, scaleValue, scaleValue);
        }
    }

    /// <summary>
    /// Rebuilds every sprite value in one StartChanges and EndChanges batch; the sprite's own
    /// change checks keep repeated calls with the same team and type cheap.
    /// </summary>
    public void UpdateValues( TeamColorDefinition TeamColor, GameEntityTypeData TypeData )
    {
        if ( TypeData == null ) return;
        if ( TeamColor == null ) return;
        if ( !this.selfT ) this.selfT = this.transform;

        ZenmevelSprite useThis;

        if ( !this.Icon )
        {
            // The sprite object is created once, as a child of this gimbal, and its
            // ZenmevelGimbalSprite is kept.
            GameObject iconToUse = GameObject.Instantiate(ExternalVisualConstants.Instance.GimbalSpriteObject, base.transform, false);
            iconToUse.transform.SetDefaultTRS();
            this.Icon = iconToUse.GetComponent<ZenmevelGimbalSprite>();
        }
        this.Icon.StartChanges();
        this.Icon.SetDiffuseIfNeeded(TeamColor.TeamColor);

        useThis = TypeData.SpriteIcon;
        this.Icon.SetBoxMainIconIfNeeded(useThis.SpritePixelBox);

        TeamColorDefinition BlackColor = TeamColorDefinitionTable.Black;
        this.Icon.SetBorderDiffuseIfNeeded(BlackColor.TeamColor);
        useThis = TypeData.SpriteIconBorder;
        this.Icon.SetBoxBorderIfNeeded(useThis.SpritePixelBox);

        this.Icon.DrawFlair = false;

        if (!ExternalVisualConstants.Instance.SuppressMarkLevelIcons || !GameSettings_AIW2.Current.GetBool(ZenmevelBoolSetting_AIW2.ShowMarkLevelsOnShipIcons))
        {
            this.Icon.DrawMarkLevel = false;
        }
        else
            this.Icon.DrawMarkLevel = false;

        // With flair, mark level and both health flags off, SwitchMeshIfNeeded resolves to
        // Mesh_IconOnly.
        this.Icon.DrawHealth_Small = false;
        this.Icon.DrawHealth_Large = false;

        // A type without an overlay gets the blank sprite, which also clears any overlay left from
        // earlier.
        this.Icon.SetBoxOverlayIfNeeded((TypeData.SpriteIconOverlay == null ? ExternalVisualConstants.Instance.Sprite_Blank : TypeData.SpriteIconOverlay).SpritePixelBox);

        // A count of 0 makes SetBoxStackCountIfNeeded write the blank box.
        this.Icon.SetBoxStackCountIfNeeded(0);

        this.Icon.EndChanges();

        if (!this.HasEverSetName)
        {
            this.HasEverSetName = true;
            this.name = "Placement Mode Gimbal";
        }
    }


    /// <summary>
    /// Do not set gameObject.SetActive() yourself!
    /// </summary>
    public void SetActiveStateIfNeeded( bool shouldBeActive )
    {
        // Repeated calls with the same state skip SetActive entirely.
        if ( this.IsConsideredActive == shouldBeActive )
            return;
        this.IsConsideredActive = shouldBeActive;
        this.gameObject.SetActive( shouldBeActive );

        // Forces the next DoScaleCheck to apply its scale even if the distance has not changed
        // while the object was inactive.
        this.lastScale = -1f;
    }
}







[Serializable]
/// <summary>
/// A class for use by VisualEffects to handle a LOD-based special effect.
/// For the time being, these do not have the option for detaching - they copy the position of the parent,
/// but do not move with the parent.  Thus, they should not have particle trails.
/// </summary>
public class ZenmevelSpecialEffectLODGroup : SpecialEffectLODGroupBase
{
    public GameObject[] lods;
    public float[] LODDistances;
    /// <summary>
    /// Thresholds squared, so CalculateLODToUseAtPosition can compare against a squared distance
    /// without a square root; built by InitOrReinit.
    /// </summary>
    float[] LODDistancesSquared; 

    /// <summary>
    /// One pool per entry in lods, created on first request; a null entry in lods leaves a null
    /// pool at that index.
    /// </summary>
    ZenmevelGameObjectResourcePool[] Pools = null;


    /// <summary>
    /// A null distance array becomes empty, and then every position returns LOD 0.
    /// </summary>
    public void InitOrReinit()
    {
        if ( this.LODDistances == null )
            this.LODDistances = new float[0];
        this.LODDistancesSquared = new float[this.LODDistances.Length];
        float dist;
        for (int i=0; i<this.LODDistances.Length; i++ )
        {
            dist = this.LODDistances[i];
            this.LODDistancesSquared[i] = dist * dist;
        }
    }
    public int CalculateLODToUseAtPosition( Vector3 CameraPos, Vector3 MyPos, bool IsInEditor )
    {
        // Squared distance against squared thresholds: with LODDistances {10, 40}, a camera 20
        // away gives 400 against {100, 1600} and so LOD 1, while 50 away gives 2500 and LOD 2, one
        // past the last threshold.
        float distance = Mat.MagnitudeSquared(CameraPos- MyPos);

        if ( this.LODDistancesSquared == null )
            InitOrReinit();
        // In the editor the squares are rebuilt on every call, so edits to LODDistances take
        // effect at once.
        if ( IsInEditor )
            InitOrReinit();

        int desiredLOD = 0;
        for (int i = 0; i < this.LODDistancesSquared.Length; i++)
        {
            if (distance <= this.LODDistancesSquared[i])
            {
                break;
            }
            desiredLOD++;
        }
        return desiredLOD;
    }


    void InitPoolsIfNeeded()
    {
        // Pools are built only once, so later changes to lods are not picked up; while lods is
        // null, Pools stays null and the setup is tried again on each request.
        if ( this.Pools == null && this.lods != null )
        {
            this.Pools = new ZenmevelGameObjectResourcePool[this.lods.Length];
            GameObject option;
            for ( int i = 0; i < this.Pools.Length; i++ )
            {
                option = this.lods[i];
                if ( !option )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "Null option at index " + i + " on VisualEffect " + this.name, Verbosity.DoNotShow);
                    continue;
                }
                this.Pools[i] = new ZenmevelGameObjectResourcePool( option, ZenmevelGameObjectResourcePool.ParentType.EffectPools, (GameEntityTypeData)null, 3, (string)null );
            }
        }
    }
    public ISpecialEffect GetAndActivateISpecialEffect(int LOD)
    {
        InitPoolsIfNeeded();

        if ( this.Pools == null || this.Pools.Length == 0 )
            return null;
        // An LOD outside the pool range, such as the one past the last distance threshold, gets no
        // effect and returns null.
        if ( LOD < 0 || LOD >= this.Pools.Length )
            return null;
        return this.Pools[LOD].GetAndActivateISpecialEffect();
    }
}
