/*
 * Declares an empty MonoBehaviour base type with no members of its own.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class SpecialEffectLODGroupBase : MonoBehaviour
    {
    }
}
