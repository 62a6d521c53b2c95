namespace IxsaTia {
    /// <summary>
    /// A disappearing panel only calls the members every element controller has.
    /// </summary>
    public interface IZenmevelUI_DisappearingPanel_Controller : IZenmevelUI_Element_Controller {
    }
}
