/*
 * Sorts EntityBehaviorType values into attacker categories: each check matches exactly one member,
 * and GetIsLimitedAttackerType returns false for every input.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public static class ExtensionMethodsFor_EntityBehaviorType
    {

        public static bool GetIsAttackerType_Full(this EntityBehaviorType Item) {
            switch ( Item ) {
                case EntityBehaviorType.Attacker_Full: return true;
            }
            return false;
        }

        /// <summary>
        /// Attacker_Full is not counted here, so the two checks never both hold.
        /// </summary>
        public static bool GetIsAttackerType_OnlyInRange(this EntityBehaviorType Item) {
            switch ( Item ) {
                case EntityBehaviorType.Attacker_PursueOnlyInRange: return true;
            }
            return false;
        }

        public static bool GetIsLimitedAttackerType(this EntityBehaviorType Item) {
            return false;
        }

    }

}
