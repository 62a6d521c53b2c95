/*
 * How a setting's value is rounded, either not at all or to tenths; Length is two.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxsaTia {
    public enum ZenmevelSettingRoundingType {
        None,
        Tenths,

        Length
	} //ZenmevelSettingRoundingType
}
