using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Looks down on the plane at a fixed tilt. The "Horizontal" and "Vertical" axes pan, the
    /// "Mouse ScrollWheel" axis zooms (the camera's height), Shift speeds both up and Control slows
    /// them down, and in freelook the "Mouse X" axis turns the view. The camera eases toward where it
    /// is sent at the lerp speeds from its CameraSettings.
    /// </summary>
    public class CameraLogic_Standard : ICameraLogic
    {
        private const float TiltDegrees = 60f;

        private Transform cameraTransform;
        private CameraSettings settings;
        private float minHeight;
        private float maxHeight;
        private Vector3 targetCenter;
        private Vector3 currentCenter;
        private float targetHeight;
        private float currentHeight;
        private float targetYaw;
        private float currentYaw;
        private bool isFreelook;

        /// <summary>
        /// Starts over the point below the camera, a quarter of the way out from fully zoomed in.
        /// </summary>
        public void Init( bool IsMainGameCamera, Transform CameraTransform, Camera Cam, CameraSettings Settings )
        {
            cameraTransform = CameraTransform;
            settings = Settings;
            minHeight = IsMainGameCamera ? 20f : 50f;
            maxHeight = IsMainGameCamera ? 600f : 2000f;
            targetCenter = currentCenter = new Vector3( CameraTransform.position.x, 0f, CameraTransform.position.z );
            targetHeight = currentHeight = Mathf.Lerp( minHeight, maxHeight, 0.25f );
            Apply();
        }

        public void RunUpdate()
        {
            float deltaTime = Time.deltaTime;
            float panMultiplier = 1f;
            float zoomMultiplier = 1f;
            float rotateMultiplier = 1f;
            if ( Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift ) )
            {
                panMultiplier = settings.PanSpeedMultiplierFast;
                zoomMultiplier = settings.ZoomSpeedMultiplierFast;
                rotateMultiplier = settings.RotateSpeedMultiplierFast;
            }
            else if ( Input.GetKey( KeyCode.LeftControl ) || Input.GetKey( KeyCode.RightControl ) )
                panMultiplier = zoomMultiplier = rotateMultiplier = settings.SpeedMultiplierSlow;

            Quaternion yaw = Quaternion.Euler( 0f, targetYaw, 0f );
            float moveSpeed = ( isFreelook ? settings.FreelookMoveSpeed : settings.KeyboardMoveSpeed ) * panMultiplier * deltaTime;
            targetCenter += ( yaw * Vector3.right ) * ( Input.GetAxis( "Horizontal" ) * moveSpeed );
            targetCenter += ( yaw * Vector3.forward ) * ( Input.GetAxis( "Vertical" ) * moveSpeed );

            float zoomSpeed = isFreelook ? settings.FreelookMouseZoomAmount * 10f : settings.MouseZoomSpeed;
            targetHeight = Mathf.Clamp( targetHeight - Input.GetAxis( "Mouse ScrollWheel" ) * zoomSpeed * zoomMultiplier, minHeight, maxHeight );

            if ( isFreelook )
                targetYaw += Input.GetAxis( "Mouse X" ) * settings.FreelookRotationSpeed * rotateMultiplier * deltaTime;

            currentCenter = Vector3.Lerp( currentCenter, targetCenter, settings.MovementLerpSpeed * deltaTime );
            currentHeight = Mathf.Lerp( currentHeight, targetHeight, settings.ZoomLerpSpeed * deltaTime );
            currentYaw = Mathf.Lerp( currentYaw, targetYaw, settings.RotationLerpSpeed * deltaTime );
            Apply();
        }

        public void SetCameraToLocation( float x, float z, bool DoImmediately )
        {
            targetCenter = new Vector3( x, 0f, z );
            if ( DoImmediately )
            {
                currentCenter = targetCenter;
                Apply();
            }
        }

        public float GetCameraZoomOutAs01PercentForCursorScale()
        {
            return Mathf.Clamp01( ( currentHeight - minHeight ) / ( maxHeight - minHeight ) );
        }

        public void ToggleFreelook()
        {
            isFreelook = !isFreelook;
        }

        public bool GetIsFreelook()
        {
            return isFreelook;
        }

        /// <summary>
        /// Places the camera at the current height, backed off along its view so that it looks at
        /// the current center.
        /// </summary>
        private void Apply()
        {
            Quaternion rotation = Quaternion.Euler( TiltDegrees, currentYaw, 0f );
            cameraTransform.rotation = rotation;
            cameraTransform.position = currentCenter - ( rotation * Vector3.forward ) * ( currentHeight / Mathf.Sin( TiltDegrees * Mathf.Deg2Rad ) );
        }
    }
}
