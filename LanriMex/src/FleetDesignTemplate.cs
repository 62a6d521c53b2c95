using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// A design a fleet is filled from. The categories start empty; each GameEntity row's
    /// fleet_membership elements add that type to the category named by ship_cap_group.
    /// </summary>
    public class FleetDesignTemplate : ZenmevelDynamicTableRow
    {
        /// <summary>
        /// Which random draw bag of FleetDesignTemplateTable this template goes in, with weight
        /// WeightInDrawBag; None puts it in none of them.
        /// </summary>
        public FleetDesignLogic Logic = FleetDesignLogic.None;
        public int WeightInDrawBag = 1;
        public bool IsInitialPlayerFleet = false;
        public bool IsInitialPlayerBattlestation = false;
        public bool IsInitialPlayerSupportFleet = false;
        /// <summary>
        /// When true, a fleet gets every item of every category at its MaxCap instead of a random
        /// draw.
        /// </summary>
        public bool IncludeFullCapOfEachType = false;

        public readonly FleetItemCategory Strikecraft = new FleetItemCategory( FleetItemDrawBagCategory.Strikecraft );
        public readonly FleetItemCategory Frigates = new FleetItemCategory( FleetItemDrawBagCategory.Frigates );
        public readonly FleetItemCategory Turrets = new FleetItemCategory( FleetItemDrawBagCategory.Turrets );
        public readonly FleetItemCategory OtherDefenses = new FleetItemCategory( FleetItemDrawBagCategory.OtherDefenses );
        public readonly FleetItemCategory Civilians = new FleetItemCategory( FleetItemDrawBagCategory.Civilians );

        public FleetItemCategory GetCategory( FleetItemDrawBagCategory Category )
        {
            switch ( Category )
            {
                case FleetItemDrawBagCategory.Strikecraft:
                    return Strikecraft;
                case FleetItemDrawBagCategory.Frigates:
                    return Frigates;
                case FleetItemDrawBagCategory.Turrets:
                    return Turrets;
                case FleetItemDrawBagCategory.OtherDefenses:
                    return OtherDefenses;
                case FleetItemDrawBagCategory.Civilians:
                    return Civilians;
            }
            return null;
        }
    }
}
