namespace IxsaTia {
	public interface IZenmevelUI_Window_Controller {
		bool GetShouldDrawThisFrame();
		void SetWindow(ZenmevelUI_Window Window);

		//This can be used by the controller to augment any dynamically made controls
		void PopulateFreeFormControls(ZenmevelUI_SetOfCreateElementDirectives Set);

		/// <summary>
		/// If this is true, then the popup darkening overlay is engaged, while this element is open, and nothing behind it can process mouse
		/// input. Not even the tooltip system.
		/// </summary>
		bool PreventsNormalInputHandlers {
			get;
		}

        /// <summary>
        /// Should be a no-op unless we have some kind of dynamic window that might need constant resizing
        /// NOTE WELL: Currently this is only used for the player overview and empire summary, which are reused as tooltips-on-steroids
        /// </summary>
        void CheckIfCanvasSizeUpdateNeeded();
        /// <summary>
        /// SetAdjustedWorldSpaceSize and PositionWindow are separate calls from the size check
        /// above.
        /// </summary>
        void SetAdjustedWorldSpaceSize();
        void PositionWindow();
    } //IZenmevelUI_Window_Controller
}
