/*
 * Button layouts for modal popups: OK, a taller OK, or Yes/No.
 */
namespace IxsaTia {
	public enum ModalPopupStyle {
		Ok,
		OkTall,
		YesNo
	} //ModalPopupStyle
}
