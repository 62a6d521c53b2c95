namespace IxsaTia {
    public interface IZenmevelUI_Element_Controller {
        void OnUpdate();
        bool GetShouldBeHidden();
        /// <summary>
        /// Returning true keeps OnUpdate running even while GetShouldBeHidden is true.
        /// </summary>
        bool GetShouldRunUpdatesEvenWhenHidden();
        void SetElement(ZenmevelUI_Element Element);

        /// <summary>
        /// This is called once per render loop for each element, so it must stay cheap.
        /// </summary>
        void HandleMouseover(); //calls when needed to ask if there should be a spawned tooltip; called once per render loop per element

        void OnMainThreadUpdate();
    }
}
