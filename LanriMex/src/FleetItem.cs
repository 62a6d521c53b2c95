namespace LanriMex
{
    /// <summary>
    /// One entity type in a fleet design template, added by the type's fleet_membership element.
    /// </summary>
    public class FleetItem
    {
        public GameEntityTypeData TypeData;
        public FleetItemDrawBagCategory Category;
        public int WeightInDrawBags;
        /// <summary>
        /// The cap granted is picked from MinCap to MaxCap inclusive; when MaxCap is at most MinCap,
        /// MaxCap is used.
        /// </summary>
        public int MinCap;
        public int MaxCap;
    }
}
