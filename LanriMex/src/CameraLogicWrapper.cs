/*
 * Sits on a camera GameObject, caches its Transform and Camera, and lazily builds a camera-logic
 * object once engine initialization has finished, picking the main or galaxy camera settings and
 * camera type from IsMainGameCamera. Update and every public entry point first call
 * TryToInitIfNeeded. That call creates the logic on first use and rebuilds it whenever the
 * selected camera type setting changes, and the caller then forwards to it. When no logic exists,
 * the callers fall back to fixed defaults.
 */
using System;
using UnityEngine;

using IxsaTia;

namespace LanriMex
{
    public class CameraLogicWrapper : MonoBehaviour
    {
        public bool IsMainGameCamera;
        [NonSerialized]
        public Transform selfT;
        [NonSerialized]
        public Camera cam;
        [NonSerialized]
        public ICameraLogic CamLogic;
        /// <summary>
        /// Camera type index that the current CamLogic was built from; it is compared on every init
        /// check, so a changed setting swaps in a new implementation.
        /// </summary>
        private int lastCameraHandlerIndex;

        void Awake()
        {
            selfT = base.transform;
            cam = GetComponent<Camera>();
        }

        private void TryToInitIfNeeded()
        {
            if ( !Engine_Universal.HasFinishedInitialization )
                return;
            CameraSettings cameraSettings =  IsMainGameCamera ? GameSettings_AIW2.Current.CameraMain : GameSettings_AIW2.Current.CameraGalaxy;
            int Index = GameSettings_AIW2.Current.GetInt( IsMainGameCamera ? ZenmevelIntSetting_AIW2.CameraMain_CameraTypeClass : ZenmevelIntSetting_AIW2.CameraGalaxy_CameraTypeClass );
            // A null CamLogic forces the first build even though lastCameraHandlerIndex starts at
            // 0. For example, if the setting changes from 0 to 2, the next call builds entry 2 and
            // runs Init again.
            if ( CamLogic == null || lastCameraHandlerIndex != Index )
            {
                lastCameraHandlerIndex = Index;
                CamLogic = ( IsMainGameCamera ? ZenmevelCameraTypeTable.Instance.OrderedCameraTypesForMain : ZenmevelCameraTypeTable.Instance.OrderedCameraTypesForGalaxyMap )[ Index ].GenerateImplementation();
                CamLogic.Init( IsMainGameCamera, this.selfT, cam, cameraSettings );
            }
        }

        void Update()
        {
            // Unity null check: this stops work once the object has been destroyed, or before
            // Awake has cached the Transform.
            if ( !selfT )
                return;

            if ( !Engine_Universal.HasFinishedInitialization )
                return;
            TryToInitIfNeeded();

            if ( CamLogic != null )
                CamLogic.RunUpdate();
        }

        public void SetCameraToLocation( float x, float z, bool DoImmediately )
        {
            if ( !selfT )
                return;
            TryToInitIfNeeded();

            if ( CamLogic != null )
                CamLogic.SetCameraToLocation( x, z, DoImmediately );
        }

        public float GetCameraZoomOutAs01PercentForCursorScale()
        {
            // 0.5 is the midpoint of the 0..1 range and is returned whenever no camera logic is
            // available.
            if ( !selfT )
                return 0.5f;
            TryToInitIfNeeded();

            if ( CamLogic != null )
                return CamLogic.GetCameraZoomOutAs01PercentForCursorScale();

            return 0.5f;
        }

        public void ToggleFreelook()
        {
            if ( !selfT )
                return;
            TryToInitIfNeeded();

            if ( CamLogic != null )
                CamLogic.ToggleFreelook();
        }

        public bool GetIsFreelook( bool IsMainThread )
        {
            if ( !selfT )
                return false;
            // Off the main thread the logic is never built or swapped here; the call only reads
            // whatever CamLogic already exists.
            if ( IsMainThread )
                TryToInitIfNeeded();

            if ( CamLogic != null )
                return CamLogic.GetIsFreelook();

            return false;
        }

        public void OnApplicationQuit()
        {
            Engine_Universal.OnPreQuit();
        }

    }
}
