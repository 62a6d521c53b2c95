/*
 * Builds popup descriptions in two shapes: a one-button OK popup and a two-button yes/no popup.
 * Each is filled with text and click handlers, appended to the shared
 * Engine_Universal.CurrentPopups list and written to the Unity log.
 */
namespace IxsaTia {
  public class ModalPopupData {
    #region Creation Methods
    public static void CreateAndLogOKStyle(bool IsTall, ModalClickHandler OnOk, string HeaderText, string BodyText, string OkButtonText) {
      ModalPopupData result = new ModalPopupData();
      // An OK popup has only one button, so its handler and label go in the no-or-close slots, and
      // OnYes and YesButtonText stay null.
      result.OnNoOrClose = OnOk;
      result.HeaderText = HeaderText;
      result.BodyText = BodyText;
      result.NoOrCloseButtonText = OkButtonText;
      // IsTall picks the tall variant; otherwise the plain Ok style is used.
      result.Style = (IsTall ? ModalPopupStyle.OkTall : ModalPopupStyle.Ok);
      // Popups are only queued here; nothing in this type removes them. No popup window is
      // drawn, so each is printed once as it is raised.
      Engine_Universal.CurrentPopups.Add(result);
      // Trim drops the joining newline when one part is empty, e.g. header "Saved" with an empty
      // body logs just "Saved".
      UnityEngine.Debug.Log((HeaderText + "\n" + BodyText).Trim());
    }
    public static void CreateAndLogYesNoStyle(ModalClickHandler OnYes, ModalClickHandler OnNo, string HeaderText, string BodyText, string YesButtonText, string NoButtonText) {
      ModalPopupData result = new ModalPopupData();
      result.OnYes = OnYes;
      result.OnNoOrClose = OnNo;
      result.HeaderText = HeaderText;
      result.BodyText = BodyText;
      result.YesButtonText = YesButtonText;
      result.NoOrCloseButtonText = NoButtonText;
      result.Style = ModalPopupStyle.YesNo;
      Engine_Universal.CurrentPopups.Add(result);
      UnityEngine.Debug.Log((HeaderText + "\n" + BodyText).Trim());
    }
    #endregion
    /// <summary>
    /// The field initializer makes Ok the style of any instance nothing else sets.
    /// </summary>
    public ModalPopupStyle Style = ModalPopupStyle.Ok;
    public ModalClickHandler OnYes;
    public ModalClickHandler OnNoOrClose;
    public string HeaderText;
    public string BodyText;
    public string YesButtonText;
    public string NoOrCloseButtonText;
  }
}
