/*
 * Yes or No for allowing a lookup swap; Yes is zero and so the default.
 */
using UnityEngine;

namespace IxsaTia {
    public enum LookupSwapAllowed {
        Yes = 0,
        No = 1
    } //LookupSwapAllowed
}
