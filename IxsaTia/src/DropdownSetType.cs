/*
 * Records what caused a dropdown selection change; HandleSelectionChanged receives it with the
 * chosen option.
 */
namespace IxsaTia {
    public enum DropdownSetType {
        FromMismatch = 0,
        ProbablyFromClick,
        FromExternalData,
        FromSelectAsAdded,
        FromClear
    } //DropdownSetType
}
