/*
 * Abstract base behaviour for UI elements: it holds an element's layout in UI space, its owning
 * window and its controller, and drives the per-cycle updates. Elements are created in several
 * ways: from a prefab by name, from a create directive (often read from XML), by cloning or
 * duplicating, or by attaching to a custom UI. Each way registers the element in its window's
 * Elements list and, where a type is known, creates a controller and hands it the element.
 * UpdateFromUI takes visibility from the controller and the window's current tab, then runs the
 * subclass update and mouseover handling. Pointer enter and exit events set a hover flag that
 * stays in effect for two update cycles after the pointer leaves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

namespace IxsaTia
{
    public abstract class ZenmevelUI_Element : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        #region private fields and properties
        /// <summary>
        /// Layout in UI space, where X grows rightward from the left edge and Y grows downward from
        /// the top. It is written only through the UISpace properties, so any change sets
        /// IsPositionOrSizeDirty.
        /// </summary>
        private float uiSpaceX;
        private float uiSpaceY;
        private float uiSpaceWidth;
        private float uiSpaceHeight;
        #endregion

        #region public fields and properties
        /// <summary>
        /// When true and Controller is null, UpdateFromUI, HandleMouseoverchecksOnly and
        /// OnMainThreadUpdate return quietly, and creation skips the missing-controller error.
        /// </summary>
        public bool IsOkayHavingNullController = false;

        /// <summary>
        /// Only hiding is passed on: SetActiveIfNeeded deactivates RelatedObjects when the element
        /// hides, but does not reactivate them when it shows.
        /// </summary>
        public bool HidesRelatedWhenHidingSelf = false;

        /// <summary>
        /// When true, UpdatePositionAndSizeMainThreadOnly clears the dirty flag and returns without
        /// touching size, position or anchoring.
        /// </summary>
        public bool SkipSetWidthHeight = false;

        [NonSerialized]
        public ZenmevelUI_ElementType Type = ZenmevelUI_ElementType.Unknown;
        /// <summary>
        /// Index into Window.Tabs. A value of -1 means the element is not tied to a tab and shows
        /// on any tab.
        /// </summary>
        [NonSerialized]
        public int ParentTabIndex = -1;

        [NonSerialized]
        public float SkipGetTextUntilTime = 0f;
        [NonSerialized]
        public string ElementName = string.Empty;

        [NonSerialized]
        public bool IsDisabledInPool = false;
        [Header( "Only For Use During Game OR Custom UIs" )]
        public string ControllerTypeName;
        [NonSerialized]
        public bool IsConsideredActive = true;

        [NonSerialized]
        public bool IsFromCustomUIInsteadOfPrefab = false;

        /// <summary>
        /// Set by pointer enter and cleared by pointer exit, hiding or pool-disabling. Each clear
        /// stamps lastUpdateCycleStoppedHavingMouseWithin, so LastHadMouseWithin can lag behind the
        /// pointer.
        /// </summary>
        private bool isConsideredToHaveMouseWithinRightNow = false;
        /// <summary>
        /// True while hovered and for two more cycles after the hover ended. Example: an exit at
        /// cycle 50 gives true at cycles 50, 51 and 52, and false from cycle 53 on.
        /// </summary>
        public bool LastHadMouseWithin
        {
            get
            {
                if ( isConsideredToHaveMouseWithinRightNow )
                    return true;
                return this.lastUpdateCycleStoppedHavingMouseWithin >= ZenmevelUI.UpdateCycle - 2; //the minus 2 would work even if it never got set, but I don't want to assume ZenmevelUI.UpdateCycle is always >= 0
            }
        }
        /// <summary>
        /// Starts at -10, so an element that was never hovered reads as not hovered once
        /// UpdateCycle passes -8.
        /// </summary>
        private int lastUpdateCycleStoppedHavingMouseWithin = -10;
        private Vector3 startingPositionDoNotChange = Mat.Vector3_Invalid;

        /// <summary>
        /// When true, SizeTransform reaches the target size by scaling the transform relative to
        /// the rect's sizeDelta instead of resizing the rect.
        /// </summary>
        [NonSerialized]
        public bool SetTransformScaleInsteadOfRectSize = false; //used for vector based backgrounds at least


        [Header( "To Be Filled In During Setup In Inspector" )]
        public RectTransform RelevantRect; //SUPER IMPORTANT -- this guy needs set!!!!!!!!!!!!!!!!1

        public string NonsimName;

        public UnityEngine.GameObject[] RelatedObjects;

        public Image[] RelatedImages;
        public Sprite[] RelatedSprites;

        [NonSerialized]
        public bool IsPositionOrSizeDirty = true;
        [NonSerialized]
        public Rect lastPosSizeRect = Mat.Rect_Invalid;
        [NonSerialized]
        public ZenmevelUI_Element ReferenceChildPrefab;
        [NonSerialized]
        public ZenmevelUI_Window Window;
        [NonSerialized]
        public IZenmevelUI_Element_Controller Controller;
        [NonSerialized]
        public float FontSize;
        [NonSerialized]
        public Transform selfT;
        [NonSerialized]
        public GameObject GO;
        [NonSerialized]
        public ZenmevelUI_CreateElementDirective CreatedByCodeDirective;


        /// <summary>
        /// Visibility applied on the previous UpdateFromUI. SetActiveIfNeeded runs only when this
        /// changes or when a full update is asked for.
        /// </summary>
        private bool lastShouldShow = false;

        [NonSerialized]
        public bool IsConsideredInitialized = false;
        [NonSerialized]
        public bool Debug = false;
        #endregion

        #region properties
        /// <summary>
        /// Each setter ignores an unchanged value, so assigning the same bounds every cycle does
        /// not mark the element dirty.
        /// </summary>
        public float UISpaceX
        {
            get { return uiSpaceX; }
            set
            {
                if ( uiSpaceX == value ) return;
                uiSpaceX = value;
                this.IsPositionOrSizeDirty = true;
            }
        }
        public float UISpaceY
        {
            get { return uiSpaceY; }
            set
            {
                if ( uiSpaceY == value ) return;
                uiSpaceY = value;
                this.IsPositionOrSizeDirty = true;
            }
        }
        public float UISpaceWidth
        {
            get { return uiSpaceWidth; }
            set
            {
                if ( uiSpaceWidth == value ) return;
                uiSpaceWidth = value;
                this.IsPositionOrSizeDirty = true;
            }
        }
        public float UISpaceHeight
        {
            get { return uiSpaceHeight; }
            set
            {
                if ( uiSpaceHeight == value ) return;
                uiSpaceHeight = value;
                this.IsPositionOrSizeDirty = true;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Clears hover and stamps the cycle only if hover was set, so repeated calls do not push
        /// the two-cycle grace window forward.
        /// </summary>
        public void MarkAsNotHavingMouseWithin()
        {
            if ( isConsideredToHaveMouseWithinRightNow )
            {
                isConsideredToHaveMouseWithinRightNow = false;
                lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
            }
        }
        /// <summary>
        /// GO.SetActive is called on every call, not only on a change, and IsConsideredActive
        /// mirrors the last request. Going inactive also drops any hover state, so a hidden element
        /// stops handling mouseover once the grace cycles pass.
        /// </summary>
        public void SetActiveIfNeeded( bool shouldBeActive )
        {
            IsConsideredActive = shouldBeActive;
            GO.SetActive( shouldBeActive );

            if ( this.HidesRelatedWhenHidingSelf )
            {
                if ( RelatedObjects != null )
                {
                    // An exception from a related object is logged and the rest of the loop is
                    // skipped. The hover reset below still runs.
                    try
                    {
                        if ( !shouldBeActive )
                        {
                            for ( int i = 0; i < RelatedObjects.Length; i++ )
                                RelatedObjects[i].SetActive( shouldBeActive );
                        }
                    }
                    catch ( System.Exception e )
                    {
                        ZenmevelDebugging.ZenmevelDebugLog( this.ElementName + ": " + this.NonsimName + ": " + "Error in SetActiveIfNeeded HidesRelatedWhenHidingSelf: " + e, Verbosity.ShowAsError );
                    }
                }
            }

            if ( !shouldBeActive )
            {
                if ( isConsideredToHaveMouseWithinRightNow )
                {
                    isConsideredToHaveMouseWithinRightNow = false;
                    lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
                }
            }
        }
        /// <summary>
        /// Resolves the controller in two steps: first the window type from Window.DllName and
        /// Window.TypeName, then the type named by ControllerTypeName inside it. It then creates
        /// the instance and gives it this element. Returns false on a missing type or on any
        /// exception outside SetElement; an exception from SetElement is logged but still returns
        /// true. Window must be set beforehand.
        /// </summary>
        public bool LoadControllerFromControllerTypeNameAndWindow()
        {
            // Records how far loading got, so the outer catch log shows which stage threw.
            int debugPoint = 0;
            try
            {
                Type windowType = ZenmevelExternalTypeManager.LoadTypeItself( Window.DllName, Window.TypeName );
                if ( windowType == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null windowType on IZenmevelUI_Element_Controller '" + ControllerTypeName + "' for window '" + Window.TypeName + "' in dll '" + Window.DllName + "'.", Verbosity.ShowAsError );
                    return false;
                }
                debugPoint = 1;
                Type typeInsideWindow = ZenmevelExternalTypeManager.LoadTypeItself( windowType, this.ControllerTypeName );
                if ( typeInsideWindow == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null typeInsideWindow on IZenmevelUI_Element_Controller '" + ControllerTypeName + "' for window '" + Window.TypeName + "' in dll '" + Window.DllName + "' for ControllerTypeName '" + ControllerTypeName + "'.", Verbosity.ShowAsError );
                    return false;
                }
                debugPoint = 2;

                Controller = ZenmevelExternalTypeManager.InstantiateType<IZenmevelUI_Element_Controller>( typeInsideWindow );
                try
                {
                    Controller.SetElement( this );
                }
                catch ( Exception e )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Exception when calling SetElement on IZenmevelUI_Element_Controller '" + ControllerTypeName + "' for window '" + Window.TypeName + "' in dll '" + Window.DllName + "'. XML\n\nStack Trace:\n\n" + e, Verbosity.ShowAsError );
                }
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "LoadControllerFromControllerTypeNameAndWindow: debugPoint " + debugPoint + " ControllerTypeName:" + ControllerTypeName + "   " + e, Verbosity.ShowAsError );
                return false;
            }
            return true;
        }
        /// <summary>
        /// Attaches an element built in a custom UI rather than from a prefab. It does nothing if a
        /// window is already set, so calling it twice does not add the element to Elements twice.
        /// </summary>
        public void AssignWindowIfNullForCustom( ZenmevelUI_Window NewWindow )
        {
            if ( Window != null )
                return;

            this.IsFromCustomUIInsteadOfPrefab = true;
            this.Window = NewWindow;
            this.Window.Elements.Add( this );

            this.selfT = this.transform;
            this.GO = this.gameObject;
            // Clears the dirty flag so the custom UI's existing layout is not treated as a pending
            // change.
            this.IsPositionOrSizeDirty = false;
        }
        /// <summary>
        /// Looks up a prefab by name in ZenmevelUIPrefabTable; a missing name is logged and gives
        /// null.
        /// </summary>
        public static ZenmevelUIPrefab GetPrefabObject( string prefabName )
        {
            if ( !ZenmevelUIPrefabTable.PrefabObjectsByName.ContainsKey( prefabName ) )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ZenmevelUIPrefabTable.GameObjectsByName does not contain an entry for '" + prefabName + "'.", Verbosity.ShowAsError );
                return null;
            }
            return ZenmevelUIPrefabTable.PrefabObjectsByName[prefabName];
        }
        /// <summary>
        /// Instantiates the named prefab under Parent, caches the transform and GameObject, links
        /// the window and registers the element in Window.Elements. Returns null when Parent is
        /// null or destroyed (Unity's object truth test) or when the prefab or its object is
        /// missing. No controller is created here.
        /// </summary>
        public static ZenmevelUI_Element InstantiatePrefabObjectIntoParent( string prefabName, Transform Parent, ZenmevelUI_Window Window )
        {
            if ( !Parent )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ParentTransform for '" + prefabName + "' in window '" + Window + "'.", Verbosity.ShowAsError );
                return null;
            }

            ZenmevelUIPrefab prefab = GetPrefabObject( prefabName );
            if ( prefab == null || !prefab.PrefabObject )
                return null;

            GameObject copiedObject = GameObject.Instantiate( prefab.PrefabObject, Parent );

            ZenmevelUI_Element element = copiedObject.GetComponent<ZenmevelUI_Element>();
            element.selfT = element.transform;
            element.GO = copiedObject;
            element.ReferenceChildPrefab = prefab.PrefabChild; //do this last!
            element.Window = Window;
            Window.Elements.Add( element );
            return element;
        }
        /// <summary>
        /// Copies this element's GameObject under NewParent into NewWindow and attaches
        /// NewController as given. Unlike the other creation paths, an exception from SetElement
        /// here is not caught.
        /// </summary>
        public ZenmevelUI_Element CloneExistingObjectIntoNewParent( Transform NewParent, ZenmevelUI_Window NewWindow, IZenmevelUI_Element_Controller NewController )
        {
            if ( !NewParent )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ParentTransform for '" + this.NonsimName + "' in window '" + Window + "'.", Verbosity.ShowAsError );
                return null;
            }

            GameObject copiedObject = GameObject.Instantiate( this.gameObject, NewParent );

            ZenmevelUI_Element element = copiedObject.GetComponent<ZenmevelUI_Element>();
            element.selfT = element.transform;
            element.GO = copiedObject;
            element.Window = NewWindow;
            NewWindow.Elements.Add( element );
            element.Controller = NewController;
            if ( element.Controller != null )
                element.Controller.SetElement( element );
            return element;
        }

        /// <summary>
        /// Puts anchors and pivot at (0, 1), the top-left corner, so positions are measured from
        /// the parent's top-left just as UI space is.
        /// </summary>
        public void DoAnchoring()
        {
            float MinAndMaxX = 0f;
            float MinAndMaxY = 1f;

            RelevantRect.anchorMin = Vector2Extensions.CreateVector2( MinAndMaxX, MinAndMaxY );
            RelevantRect.anchorMax = Vector2Extensions.CreateVector2( MinAndMaxX, MinAndMaxY );
            RelevantRect.pivot = Vector2Extensions.CreateVector2( MinAndMaxX, MinAndMaxY );
        }
        /// <summary>
        /// Example with scaling: a sizeDelta of 50 by 20 and a target of 100 by 10 give a
        /// localScale of (2, 0.5, 1). Without scaling, the rect itself is resized.
        /// </summary>
        private void SizeTransform( float Width, float Height )
        {
            if ( SetTransformScaleInsteadOfRectSize )
            {
                Vector2 sizeDelta = RelevantRect.sizeDelta;
                Vector3 newScale = new Vector3( Width / sizeDelta.x, Height / sizeDelta.y, 1f );
                selfT.localScale = newScale;
            }
            else
            {
                RelevantRect.UI_SetWidth( Width );
                RelevantRect.UI_SetHeight( Height );
            }
        }
        /// <summary>
        /// Applies the UISpace bounds to the transform. Size is reapplied when it differs from
        /// lastPosSizeRect, while position moves by the difference, because localPosition is
        /// adjusted relatively. Example: last x,y of 10,20 and new 15,30 move localPosition by +5
        /// in x and -10 in y, with Y flipped because UI-space Y grows downward. On the first pass
        /// the whole x,y is added to the current localPosition, and anchoring runs afterwards.
        /// </summary>
        public void UpdatePositionAndSizeMainThreadOnly()
        {
            IsPositionOrSizeDirty = false;
            if ( SkipSetWidthHeight )
                return;

            // The first-pass case: size and position are both reapplied in full, and DoAnchoring
            // runs at the end.
            bool recalculateAnchoringToo = lastPosSizeRect.width > 100000f;
            bool updateSize = recalculateAnchoringToo || lastPosSizeRect.width != UISpaceWidth || lastPosSizeRect.height != UISpaceHeight;
            if ( updateSize )
                SizeTransform( UISpaceWidth, UISpaceHeight );
            float newUISpaceX = this.UISpaceX;
            float newUISpaceY = this.UISpaceY;
            if ( recalculateAnchoringToo || lastPosSizeRect.x != newUISpaceX || lastPosSizeRect.y != newUISpaceY )
            {
                if ( startingPositionDoNotChange.x > 100000f )
                    startingPositionDoNotChange = base.transform.localPosition;

                Vector3 oldPosition = base.transform.localPosition;
                //the X=0 mark is the leftmost part of the screen, the Y=0 mark is the TOPMOST part of the screen -- so that stuff on the top does not need to know the size of the screen!
                float xPos = newUISpaceX;
                float yPos = newUISpaceY;
                if ( !recalculateAnchoringToo )
                {
                    xPos -= lastPosSizeRect.x;
                    yPos -= lastPosSizeRect.y;
                }
                float xPosFinal = xPos;
                float yPosFinal = -yPos;
                Vector3 newPosition = Vector3Extensions.CreateVector3( oldPosition.x + xPosFinal, oldPosition.y + yPosFinal, oldPosition.z );
                base.transform.localPosition = newPosition;
            }
            // Recorded after the move, so the next call computes its delta against what was just
            // applied.
            lastPosSizeRect.x = newUISpaceX;
            lastPosSizeRect.y = newUISpaceY;
            lastPosSizeRect.width = UISpaceWidth;
            lastPosSizeRect.height = UISpaceHeight;
            if ( recalculateAnchoringToo )
                DoAnchoring();
        }


        /// <summary>
        /// Per-cycle update. A pool-disabled element only drops its hover state. Otherwise
        /// visibility comes from the controller and, when ParentTabIndex is set, from whether it
        /// equals Window.CurrentTabIndex; for example, ParentTabIndex 2 with the window on tab 0
        /// hides the element. A hidden element stops here unless its controller asks for updates
        /// while hidden. A shown element runs the subclass update, then mouseover handling, then
        /// the non-throttled hook. A controller is required unless IsOkayHavingNullController is
        /// set.
        /// </summary>
        public void UpdateFromUI( bool ShouldDoFullUpdate, float DeltaTime )
        {
            if ( IsDisabledInPool )
            {
                //this is a proper version of the old root-based code from ZenmevelUICache, with all its weird logic removed -- hopefully does the same thing
                if ( isConsideredToHaveMouseWithinRightNow )
                {
                    isConsideredToHaveMouseWithinRightNow = false;
                    lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
                }
                return;
            }

            if ( IsOkayHavingNullController && Controller == null )
                return;

            bool shouldShow = !Controller.GetShouldBeHidden();
            if ( shouldShow && this.ParentTabIndex >= 0 )
            {
                if ( this.ParentTabIndex != this.Window.CurrentTabIndex )
                    shouldShow = false;
            }

            // Active state is touched only on a full update or a change, so visible elements are
            // not reactivated every cycle.
            if ( ShouldDoFullUpdate || this.lastShouldShow != shouldShow )
            {
                this.lastShouldShow = shouldShow;
                SetActiveIfNeeded( shouldShow );
                if ( !shouldShow )
                {
                    //this is a proper version of the old root-based code from ZenmevelUICache, with all its weird logic removed -- hopefully does the same thing
                    if ( isConsideredToHaveMouseWithinRightNow )
                    {
                        isConsideredToHaveMouseWithinRightNow = false;
                        lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
                    }

                    if ( !Controller.GetShouldRunUpdatesEvenWhenHidden() )
                        return;
                }
            }

            OnUpdate_Subclass( DeltaTime );

            // Hover also counts during the two-cycle grace period, so HandleMouseover keeps firing
            // briefly after the pointer leaves.
            if ( this.LastHadMouseWithin )
            {
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle; //this looks like a duplicate of the below, but this is on the main thread, and the below is for multithreaded, so that's important
                if ( Controller != null )
                    Controller.HandleMouseover();
            }

            OnUpdateNonThrottled_Subclass();
        }
        /// <summary>
        /// Only the mouseover part of UpdateFromUI, with the same pool and null-controller guards
        /// but no visibility or subclass update.
        /// </summary>
        public void HandleMouseoverchecksOnly()
        {
            if ( IsDisabledInPool )
            {
                //this is a proper version of the old root-based code from ZenmevelUICache, with all its weird logic removed -- hopefully does the same thing
                if ( isConsideredToHaveMouseWithinRightNow )
                {
                    isConsideredToHaveMouseWithinRightNow = false;
                    lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
                }
                return;
            }

            if ( IsOkayHavingNullController && Controller == null )
                return;

            if ( this.LastHadMouseWithin )
            {
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle; //this looks like a duplicate of the below, but this is on the main thread, and the below is for multithreaded, so that's important
                if ( Controller != null )
                    Controller.HandleMouseover();
            }

        }
        /// <summary>
        /// Forwards to the controller's main-thread update; a null controller is logged as an error
        /// unless it is allowed.
        /// </summary>
        public void OnMainThreadUpdate()
        {
            if ( IsOkayHavingNullController && Controller == null )
                return;

            if ( this.Controller == null )
                ZenmevelDebugging.ZenmevelDebugLogErrorWrapper( "Null controller on "+this.ElementName );
            else
                this.Controller.OnMainThreadUpdate();
        }
        /// <summary>
        /// Destroys the whole GameObject; the element is not removed from Window.Elements here.
        /// </summary>
        public void DestroyMeExpensive()
        {
            UnityEngine.Object.Destroy( this.GO );
        }
        /// <summary>
        /// Binds the pointer delegates; until this runs, OnPointerEnter and OnPointerExit do
        /// nothing. ZenmevelUI_Image calls it last and returns its result.
        /// </summary>
        public virtual bool Initialize()
        {
            this.onEnter = new MouseHandlingDelegate( this.OnEnter );
            this.onExit = new MouseHandlingDelegate( this.OnExit );

            return true;
        }
        #region subclass API
        public abstract void OnUpdateVolatileDataFromMainThread();
        public abstract void SetupForPrefabOnly();
        public abstract void OnUpdate_Subclass( float DeltaTime );

        /// <summary>
        /// Called at the end of UpdateFromUI, after mouseover handling; empty by default.
        /// </summary>
        public virtual void OnUpdateNonThrottled_Subclass()
        {

        }

        /// <summary>
        /// Hook for subclass-specific directive fields. CreateFromDirective calls it after the
        /// controller exists.
        /// </summary>
        public virtual void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive )
        {

        }
        #endregion
        /// <summary>
        /// Builds an element from a directive. It instantiates the prefab under
        /// Window.ParentTForControlAdditions, copies bounds, font size and tab, creates the
        /// controller and finally reads subclass fields. If the controller type is missing and that
        /// is not allowed, the bare element is returned after logging, with no bounds set.
        /// </summary>
        public static ZenmevelUI_Element CreateFromDirective( ZenmevelUI_CreateElementDirective directive, ZenmevelUI_Window Window )
        {
            ZenmevelUI_Element el = ZenmevelUI_Element.InstantiatePrefabObjectIntoParent( directive.Identifier.prefabName, Window.ParentTForControlAdditions, Window );
            if ( directive.Identifier.ControllerType == null && !el.IsOkayHavingNullController )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Called CreateFromDirective when Identifier.ControllerType==null; means we were unable to find controller type " + directive.RawControllerTypeName + " for window " + Window.InternalName, Verbosity.ShowAsError );
                return el;
            }
            if ( directive.Identifier.ControllerType != null )
                el.ControllerTypeName = directive.Identifier.ControllerType.Name;
            el.UISpaceWidth = directive.UISpaceBounds.width;
            el.UISpaceHeight = directive.UISpaceBounds.height;
            el.UISpaceX = directive.UISpaceBounds.x;
            el.UISpaceY = directive.UISpaceBounds.y;
            el.FontSize = directive.FontSize;
            // An empty ParentTabName leaves ParentTabIndex at -1. An unknown name also gives -1
            // through IndexOf, after a warning.
            if ( directive.ParentTabName.Length > 0 )
            {
                el.ParentTabIndex = Window.Tabs.IndexOf( directive.ParentTabName );
                if ( el.ParentTabIndex < 0 )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Warning: element with controller " + ( directive.Identifier.ControllerType == null ? "null" : directive.Identifier.ControllerType.Name ) + " had parent tab name " + directive.ParentTabName + " but that was not found in the tab list of window " + Window.InternalName, Verbosity.ShowAsError );
            }

            if ( directive.Identifier.ControllerType != null )
                el.CreateFreshControllerForSelf( directive.Identifier.ControllerType );
            el.ReadSubclassFieldsFromDirective( directive ); //ORDER MATTERS HERE -- in many cases will try to pull a Parent out of the spatial tree
            return el;
        }
        /// <summary>
        /// Creates a new controller from ControllerType and hands it this element; a SetElement
        /// exception is logged, not thrown. A null type is an error only when
        /// IsOkayHavingNullController is false, and with a null type any existing Controller is
        /// left in place.
        /// </summary>
        protected void CreateFreshControllerForSelf( Type ControllerType )
        {
            if ( ControllerType == null && !this.IsOkayHavingNullController )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Called CreateFromDirective when Identifier.ControllerType==null; means we were unable to find controller type ???CreateFreshControllerForSelf??? for window " + Window.InternalName, Verbosity.ShowAsError );
                return;
            }
            if ( ControllerType != null )
                this.ControllerTypeName = ControllerType.Name;
            if ( ControllerType != null )
                this.Controller = ZenmevelExternalTypeManager.InstantiateType<IZenmevelUI_Element_Controller>( ControllerType );
            if ( this.Controller == null )
            {
                if ( !this.IsOkayHavingNullController )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not find IZenmevelUI_Element_Controller '" + ControllerTypeName + "' for window '" + Window.TypeName + "' in dll '" + Window.DllName + "'.", Verbosity.ShowAsError );
            }
            else
            {
                try
                {
                    this.Controller.SetElement( this );
                }
                catch ( Exception e )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Exception when calling SetElement on IZenmevelUI_Element_Controller '" + ControllerTypeName + "' for window '" + Window.TypeName + "' in dll '" + Window.DllName + "'. XML\n\nStack Trace:\n\n" + e, Verbosity.ShowAsError );
                }
            }
        }
        /// <summary>
        /// Makes a sibling copy: the object is instantiated without a parent, then given the
        /// original's parent and local transform. Width and height are copied explicitly, position
        /// comes from the transform copy, and a new controller of the same type as this one is
        /// created. this.Controller must be non-null.
        /// </summary>
        public ZenmevelUI_Element DuplicateSelf()
        {
            GameObject copiedObject = GameObject.Instantiate( this.gameObject );
            ZenmevelUI_Element element = copiedObject.GetComponent<ZenmevelUI_Element>();
            SetParentOfDuplicatedObject( this.gameObject, element.gameObject );
            element.UISpaceWidth = this.UISpaceWidth;
            element.UISpaceHeight = this.UISpaceHeight;
            element.IsPositionOrSizeDirty = false;
            element.DoAfterCreationOrDuplicate( this.Window, this.Controller.GetType(), true );

            return element;
        }
        /// <summary>
        /// SetParent with worldPositionStays false keeps the local values, which are then set to
        /// match the original exactly.
        /// </summary>
        public static void SetParentOfDuplicatedObject( GameObject Original, GameObject Duplicate )
        {
            Duplicate.transform.SetParent( Original.transform.parent, false );
            Duplicate.transform.localScale = Original.transform.localScale;
            Duplicate.transform.localRotation = Original.transform.localRotation;
            Duplicate.transform.localPosition = Original.transform.localPosition;
        }
        /// <summary>
        /// Shared finishing step: it optionally registers with the window, creates the controller,
        /// runs Initialize and marks the element initialized whatever Initialize returned.
        /// </summary>
        public void DoAfterCreationOrDuplicate( ZenmevelUI_Window Wind, System.Type ControllerType, bool DoAddToWindow )
        {
            if ( DoAddToWindow )
            {
                this.Window = Wind;
                Window.Elements.Add( this );
            }
            this.CreateFreshControllerForSelf( ControllerType );
            this.Initialize();
            IsConsideredInitialized = true;

            GO = this.gameObject;

        }
        /// <summary>
        /// Refreshes only the bounds; the setters mark the element dirty only for values that
        /// changed.
        /// </summary>
        public void UpdateFromDirective( ZenmevelUI_CreateElementDirective directive )
        {
            UISpaceWidth = directive.UISpaceBounds.width;
            UISpaceHeight = directive.UISpaceBounds.height;
            UISpaceX = directive.UISpaceBounds.x;
            UISpaceY = directive.UISpaceBounds.y;
        }
        /// <summary>
        /// Parses the XML into a directive, then builds the element through CreateFromDirective.
        /// </summary>
        public static ZenmevelUI_Element ReadElementFromXML( ZenmevelXMLElement elementData, ZenmevelUI_Window Window )
        {
            ZenmevelUI_CreateElementDirective directive = ZenmevelUI_CreateElementDirective.Create( elementData, Window );
            ZenmevelUI_Element el = ZenmevelUI_Element.CreateFromDirective( directive, Window );
            return el;
        }
        #region event handling - vastly simplified by building directly into the elements - FINALLY
        public MouseHandlingDelegate onEnter;
        public MouseHandlingDelegate onExit;
        /// <summary>
        /// Entering always restamps the cycle as well as setting the flag.
        /// </summary>
        private MouseHandlingResult OnEnter( PointerEventData eventData )
        {
            isConsideredToHaveMouseWithinRightNow = true;
            lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
            return MouseHandlingResult.None;
        }
        /// <summary>
        /// Only an exit that ends a recorded hover restamps the cycle.
        /// </summary>
        private MouseHandlingResult OnExit( PointerEventData eventData )
        {
            if ( isConsideredToHaveMouseWithinRightNow )
            {
                isConsideredToHaveMouseWithinRightNow = false;
                lastUpdateCycleStoppedHavingMouseWithin = ZenmevelUI.UpdateCycle;
            }
            return MouseHandlingResult.None;
        }

        /// <summary>
        /// The delegates are null before Initialize, so pointer events on an uninitialized element
        /// are ignored.
        /// </summary>
        public void OnPointerEnter (PointerEventData eventData)
        {
            if ( onEnter == null )
                return;
            onEnter( eventData );
        }
        public void OnPointerExit( PointerEventData eventData )
        {
            if ( onExit == null )
                return;
            onExit( eventData );
        }
        #endregion
        #endregion
    }
}
