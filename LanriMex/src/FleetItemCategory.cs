using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// One category of a fleet design template; from its weighted bag of items, MinTypes to
    /// MaxTypes distinct items are drawn.
    /// </summary>
    public class FleetItemCategory
    {
        public readonly FleetItemDrawBagCategory Category;
        public readonly ZenmevelRandomDrawBag<FleetItem> DrawBag = new ZenmevelRandomDrawBag<FleetItem>();
        public int MinTypes;
        public int MaxTypes;

        public FleetItemCategory( FleetItemDrawBagCategory Category )
        {
            this.Category = Category;
        }
    }
}
