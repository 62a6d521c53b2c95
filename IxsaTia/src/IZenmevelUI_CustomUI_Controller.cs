namespace IxsaTia {
    /// <summary>
    /// A custom UI element only calls the members every element controller has.
    /// </summary>
    public interface IZenmevelUI_CustomUI_Controller : IZenmevelUI_Element_Controller {
    }
}
