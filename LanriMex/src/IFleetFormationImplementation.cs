using IxsaTia;

namespace LanriMex
{
    public interface IFleetFormationImplementation
    {
        /// <summary>
        /// Called when the formation row is loaded, so the implementation can read its own data
        /// from the row.
        /// </summary>
        void LoadCustomData( FleetFormationTypeData TypeData );

        /// <summary>
        /// Where the ship at this place (from 0) in the fleet's order stands when the fleet is
        /// sent to the point.
        /// </summary>
        ZenmevelPoint GetShipLocation( ZenmevelPoint FleetLocation, int Place );
    }
}
