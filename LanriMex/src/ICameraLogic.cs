using UnityEngine;

namespace LanriMex
{
    public interface ICameraLogic
    {
        /// <summary>
        /// Called once right after the logic is built by CameraLogicWrapper, before any RunUpdate.
        /// </summary>
        void Init( bool IsMainGameCamera, Transform CameraTransform, Camera Cam, CameraSettings Settings );
        /// <summary>
        /// Called every frame by CameraLogicWrapper.Update.
        /// </summary>
        void RunUpdate();
        void SetCameraToLocation( float x, float z, bool DoImmediately );
        /// <summary>
        /// 0 is fully zoomed in, 1 fully zoomed out.
        /// </summary>
        float GetCameraZoomOutAs01PercentForCursorScale();
        void ToggleFreelook();
        bool GetIsFreelook();
    }
}
