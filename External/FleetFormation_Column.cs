using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Ships fly in a column; the gap between them comes from the row's custom_int_formation_Spacing.
    /// </summary>
    public class FleetFormation_Column : IFleetFormationImplementation
    {
        public int Spacing;

        public void LoadCustomData( FleetFormationTypeData TypeData )
        {
            Spacing = TypeData.GetCustomData_Slow( "formation" ).GetInt_Slow( "Spacing" );
        }

        /// <summary>
        /// The first ship at the point, each next one Spacing behind the one before.
        /// </summary>
        public ZenmevelPoint GetShipLocation( ZenmevelPoint FleetLocation, int Place )
        {
            return ZenmevelPoint.Create( FleetLocation.X, FleetLocation.Y - Place * Spacing );
        }
    }
}
