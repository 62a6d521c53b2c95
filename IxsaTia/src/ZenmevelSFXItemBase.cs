/*
 * Common base for sound items: it declares the play entry points that each subclass implements,
 * passes a request on to a fallback item when the subclass chooses to, and looks items up by name
 * in SFXItemTable.ItemsByName.
 */
using UnityEngine;

namespace IxsaTia
{
    public abstract class ZenmevelSFXItemBase : MonoBehaviour
    {
        public static Vector3 MainCameraPos;

        [System.NonSerialized]
        public SFXItem FallbackItem;

        public abstract void Initialize(SFXBus Bus, string Name);
        public abstract bool TryToPlayRandom(Vector3 AtLocation, float CurrentTime);
        public abstract bool TryToPlayRandomAfterDelay(Vector3 AtLocation, float CurrentTime, float Delay);
        public abstract bool TryToPlayRandomAtCamera(float CurrentTime);
        public abstract bool TryToPlayRandomAtCameraAfterDelay(float CurrentTime, float Delay);

        protected bool TryFallbackInstead(Vector3 AtLocation, float CurrentTime)
        {
            if (FallbackItem == null)
                return false;

            // Blocks a direct pair: if the fallback item's own fallback is this item, nothing
            // plays, so two items that fall back to each other cannot call one another without
            // end.
            if (FallbackItem.Item != null && FallbackItem.Item.FallbackItem != null && FallbackItem.Item.FallbackItem.Item == this)
                return false; //this protects against an infinite loop of infinite loops.

            // The fallback plays right away at the same location, through its own cooldown and
            // source checks; a delay or camera placement from the original call is not passed on.
            return FallbackItem.Item != null && FallbackItem.Item.TryToPlayRandom(AtLocation, CurrentTime);
        }

        public static ZenmevelSFXItemBase GetByName(string Name, bool ComplainIfCannotBeFound)
        {
            // In unit test mode there is no sound table to read, so every lookup returns null.
            if (Engine_Universal.InUnitTestMode)
                return null;

            if (!SFXItemTable.ItemsByName.ContainsKey(Name))
            {
                if (Name != null && Name.Length > 0 && ComplainIfCannotBeFound)
                    ZenmevelDebugging.ZenmevelDebugLog("No ZenmevelSFXItem found in table SFXItemTable with name '" + Name + "'", Verbosity.ShowAsError);

                // A missing name is stored as null, so later lookups find the key, return null,
                // and do not log the error again.
                SFXItemTable.ItemsByName[Name] = null;
            }

            return SFXItemTable.ItemsByName[Name];
        }

        public abstract string GetDebuggingData_Wasteful();
    }
}
