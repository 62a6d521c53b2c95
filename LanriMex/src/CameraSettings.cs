/*
 * Exposes camera tuning values for one of two cameras as read-only properties. Each property uses
 * IsMain to pick between a main-camera key and a galaxy-camera key, then reads that key through
 * GameSettings_AIW2.Current. Nothing is cached here: every access goes back to the current
 * settings store, so a changed option takes effect on the next read without rebuilding this
 * object.
 */
namespace LanriMex
{
    public class CameraSettings
    {
        /// <summary>
        /// Chooses the key set for every property: true reads the CameraMain_ keys and false reads
        /// the CameraGalaxy_ keys. Because it is a public field, changing it after construction
        /// switches all properties at once.
        /// </summary>
        public bool IsMain;
        public CameraSettings( bool IsMain )
        {
            this.IsMain = IsMain;
        }

        /// <summary>
        /// Each getter resolves GameSettings_AIW2.Current on every call, so the value follows
        /// whichever settings object is current at read time. If the by-name lookup for the chosen
        /// key yields null, GetFloat logs and returns 0f, so a misnamed key shows up as a zero
        /// multiplier.
        /// </summary>
        public float PanSpeedMultiplierFast { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_PanSpeedMultiplierFast : ZenmevelFloatSetting_AIW2.CameraGalaxy_PanSpeedMultiplierFast ); } }
        public float ZoomSpeedMultiplierFast { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_ZoomSpeedMultiplierFast : ZenmevelFloatSetting_AIW2.CameraGalaxy_ZoomSpeedMultiplierFast ); } }
        public float RotateSpeedMultiplierFast { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_RotateSpeedMultiplierFast : ZenmevelFloatSetting_AIW2.CameraGalaxy_RotateSpeedMultiplierFast ); } }
        public float SpeedMultiplierSlow { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_SpeedMultiplierSlow : ZenmevelFloatSetting_AIW2.CameraGalaxy_SpeedMultiplierSlow ); } }
        /// <summary>
        /// The two bool properties go through GetBool, which returns false when the setting entry
        /// is null, so edge panning and edge rotation end up off in that case.
        /// </summary>
        public bool AllowScreenEdgePanning { get { return GameSettings_AIW2.Current.GetBool( this.IsMain ? ZenmevelBoolSetting_AIW2.CameraMain_AllowScreenEdgePanning : ZenmevelBoolSetting_AIW2.CameraGalaxy_AllowScreenEdgePanning ); } }
        public bool AllowFreelookEdgeRotation { get { return GameSettings_AIW2.Current.GetBool( this.IsMain ? ZenmevelBoolSetting_AIW2.CameraMain_AllowFreelookEdgeRotation : ZenmevelBoolSetting_AIW2.CameraGalaxy_AllowFreelookEdgeRotation ); } }

        /// <summary>
        /// Per-input speeds for keyboard, mouse edge, drag and zoom use a separate key for each
        /// camera, so main and galaxy values can differ.
        /// </summary>
        public float KeyboardMoveSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_KeyboardMoveSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_KeyboardMoveSpeed ); } }
        public float MouseEdgeMoveSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_MouseEdgeMoveSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_MouseEdgeMoveSpeed ); } }
        public float MouseGrabDragSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_MouseGrabDragSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_MouseGrabDragSpeed ); } }
        public float KeyboardRotateSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_KeyboardRotateSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_KeyboardRotateSpeed ); } }
        public float KeyboardZoomSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_KeyboardZoomSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_KeyboardZoomSpeed ); } }
        public float MouseZoomSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_MouseZoomSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_MouseZoomSpeed ); } }


        /// <summary>
        /// Smoothing rates are returned exactly as stored, with no clamping or scaling applied
        /// here.
        /// </summary>
        public float MovementLerpSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_MovementLerpSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_MovementLerpSpeed ); } }
        public float RotationLerpSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_RotationLerpSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_RotationLerpSpeed ); } }
        public float ZoomLerpSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_ZoomLerpSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_ZoomLerpSpeed ); } }


        public float FreelookMoveSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_FreelookMoveSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_FreelookMoveSpeed ); } }
        public float FreelookRotationSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_FreelookRotationSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_FreelookRotationSpeed ); } }
        public float FreelookMouseZoomAmount { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_FreelookMouseZoomAmount : ZenmevelFloatSetting_AIW2.CameraGalaxy_FreelookMouseZoomAmount ); } }
        public float FreelookKeyboardZoomSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_FreelookKeyboardZoomSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_FreelookKeyboardZoomSpeed ); } }

        /// <summary>
        /// Adding a property means adding both a CameraMain_ and a CameraGalaxy_ member to the
        /// float enum. Their names must match entries in the settings table, because GetFloat looks
        /// each one up by the enum member's name.
        /// </summary>
        public float FreelookEdgeRotationSpeed { get { return GameSettings_AIW2.Current.GetFloat( this.IsMain ? ZenmevelFloatSetting_AIW2.CameraMain_FreelookEdgeRotationSpeed : ZenmevelFloatSetting_AIW2.CameraGalaxy_FreelookEdgeRotationSpeed ); } }
    }
}
