namespace LanriMex
{
    /// <summary>
    /// Camera settings for one of two views. IsMain picks the main-view setting, otherwise the
    /// galaxy-view counterpart, so each main setting needs a matching galaxy entry.
    /// </summary>
    public class CameraSettings
    {
        public bool IsMain;
        /// <summary>
        /// Nothing is cached here. Every property reads the live settings store, so a change made
        /// in the options applies on the next read.
        /// </summary>
        public CameraSettings( bool IsMain )
        {
            this.IsMain = IsMain;
        }

        /// <summary>
        /// The fast multipliers are kept per action (pan, zoom, rotate), but there is a single
        /// shared slow multiplier.
        /// </summary>
        public float PanSpeedMultiplierFast { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraPanSpeedMultiplier_Fast : ZenmevelFloatSetting_AIW2.GalaxyCameraPanSpeedMultiplier_Fast ); } }
        public float ZoomSpeedMultiplierFast { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraZoomSpeedMultiplier_Fast : ZenmevelFloatSetting_AIW2.GalaxyCameraZoomSpeedMultiplier_Fast ); } }
        public float RotateSpeedMultiplierFast { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraRotateSpeedMultiplier_Fast : ZenmevelFloatSetting_AIW2.GalaxyCameraRotateSpeedMultiplier_Fast ); } }
        public float SpeedMultiplierSlow { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraSpeedMultiplier_Slow : ZenmevelFloatSetting_AIW2.GalaxyCameraSpeedMultiplier_Slow ); } }
        /// <summary>
        /// The two edge options are on/off values read through GetBool. Everything else in this
        /// class is a float read through GetFloat.
        /// </summary>
        public bool AllowScreenEdgePanning { get { return Core.GameSettings_AIW2.Current.GetBool( this.IsMain ? ZenmevelBoolSetting_AIW2.Camera_AllowScreenEdgePan : ZenmevelBoolSetting_AIW2.GalaxyCamera_AllowScreenEdgePan ); } }
        public bool AllowFreelookEdgeRotation { get { return Core.GameSettings_AIW2.Current.GetBool( this.IsMain ? ZenmevelBoolSetting_AIW2.Camera_AllowFreelookEdgeRotation : ZenmevelBoolSetting_AIW2.GalaxyCamera_AllowFreelookEdgeRotation ); } }

        public float KeyboardMoveSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraKeyboardMoveSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraKeyboardMoveSpeed ); } }
        public float MouseEdgeMoveSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMouseEdgeMoveSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraMouseEdgeMoveSpeed ); } }
        public float MouseGrabDragSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMouseGrabDragSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraMouseGrabDragSpeed ); } }
        public float KeyboardRotateSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraKeyboardRotateSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraKeyboardRotateSpeed ); } }
        public float KeyboardZoomSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraKeyboardZoomSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraKeyboardZoomSpeed ); } }
        public float MouseZoomSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMouseZoomSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraMouseZoomSpeed ); } }


        /// <summary>
        /// The lerp speeds set how quickly the camera eases toward its target position, rotation
        /// and zoom.
        /// </summary>
        public float MovementLerpSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMovementLerpSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraMovementLerpSpeed ); } }
        public float RotationLerpSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraRotationLerpSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraRotationLerpSpeed ); } }
        public float ZoomLerpSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraZoomLerpSpeed : ZenmevelFloatSetting_AIW2.GalaxyCameraZoomLerpSpeed ); } }


        /// <summary>
        /// The freelook values have their own settings, separate from the normal keyboard and mouse
        /// speeds above.
        /// </summary>
        public float FreelookMoveSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.Camera_FreelookMoveSpeed : ZenmevelFloatSetting_AIW2.GalaxyCamera_FreelookMoveSpeed ); } }
        public float FreelookRotationSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.Camera_FreelookRotationSpeed : ZenmevelFloatSetting_AIW2.GalaxyCamera_FreelookRotationSpeed ); } }
        public float FreelookMouseZoomAmount { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.Camera_FreelookMouseZoomAmount : ZenmevelFloatSetting_AIW2.GalaxyCamera_FreelookMouseZoomAmount ); } }
        public float FreelookKeyboardZoomSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.Camera_FreelookKeyboardZoomSpeed : ZenmevelFloatSetting_AIW2.GalaxyCamera_FreelookKeyboardZoomSpeed ); } }

        /// <summary>
        /// The property name puts "Edge" last, while the setting it reads is named
        /// ...FreelookRotationEdgeSpeed. Searches by either name will miss the other.
        /// </summary>
        public float FreelookEdgeRotationSpeed { get { return Core.GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.Camera_FreelookRotationEdgeSpeed : ZenmevelFloatSetting_AIW2.GalaxyCamera_FreelookRotationEdgeSpeed ); } }
    }
}
