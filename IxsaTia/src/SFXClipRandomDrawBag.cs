/*
 * Holds weighted sound clips and draws one at random, leaving out clips still on their own
 * cooldown. AddItem fills the main list once; each pick rebuilds a working list of off-cooldown
 * clips with their summed weight, rolls a number from 1 to that sum, and walks the list
 * subtracting weights until the roll reaches zero.
 */
using System.Collections.Generic;

namespace IxsaTia
{
    public class SFXClipRandomDrawBag
    {
        private readonly List<ZenmevelSFXItem.SFXClip> internalListMain;
        private readonly List<ZenmevelSFXItem.SFXClip> internalListWorking;
        private int totalCountWorking = 0;

        public bool UseDecrementStyleOfRemoval;

        private SFXClipRandomDrawBag(int Count)
        {
            this.internalListMain = new List<ZenmevelSFXItem.SFXClip>(Count);
            this.internalListWorking = new List<ZenmevelSFXItem.SFXClip>(Count);
        }

        public static SFXClipRandomDrawBag Create(int Count)
        {
            var bag = new SFXClipRandomDrawBag(Count);
            return bag;
        }

        public void AddItem(ZenmevelSFXItem.SFXClip Item)
        {
            // Rejecting non-positive weights keeps every weight in the working list at least 1, so
            // the working total is positive whenever the list is non-empty.
            if (Item.RandomWeight <= 0)
            {
                ZenmevelDebugging.ZenmevelDebugLog("RandomWeight <= 0 on item '" + Item.Clip.name + "'", Verbosity.ShowAsError);
                return;
            }
            this.internalListMain.Add(Item);
        }

        public void FillInternalListWorking(float CurrentTime)
        {
            if (this.internalListMain.Count == 0)
                return;

            // The working list is rebuilt from scratch on every fill, so a clip whose cooldown has
            // ended in the meantime is picked up by the next draw.
            if (this.internalListWorking.Count > 0)
                this.internalListWorking.Clear();

            this.totalCountWorking = 0;
            ZenmevelSFXItem.SFXClip item;
            for (int i = 0; i < this.internalListMain.Count; i++)
            {
                item = this.internalListMain[i];
                // A clip that has never played has timeOfLastPlay -1, so at time 0 with
                // MinTimeBetweenPlays 0.2 it gives 0 - (-1) = 1, which is past the cooldown and
                // makes it eligible.
                if (CurrentTime - item.timeOfLastPlay < item.MinTimeBetweenPlays) //if still on cooldown, skip
                    continue;

                this.internalListWorking.Add(item);
                this.totalCountWorking += item.RandomWeight;
            }
        }

        public ZenmevelSFXItem.SFXClip PickRandomItemIfAvailable(float CurrentTime, RandomGenerator RandomToUse)
        {
            FillInternalListWorking(CurrentTime);

            // An empty main list, or every clip on cooldown, returns null and leaves the caller to
            // decide what to do instead.
            if (this.totalCountWorking <= 0 || this.internalListWorking.Count == 0)
                return null;

            // Example: weights 100 and 50 give a total of 150 and a roll from 1 to 150. A roll of
            // 120 becomes 20 after the first clip and -30 after the second, so the second clip is
            // returned; any roll from 1 to 100 returns the first.
            var random = RandomToUse.NextInclus(1, this.totalCountWorking);
            ZenmevelSFXItem.SFXClip item;
            for (int i = 0; i < this.internalListWorking.Count; i++)
            {
                item = this.internalListWorking[i];
                random -= item.RandomWeight;
                if (random <= 0)
                    return item;
            }
            return null;
        }
    }
}
