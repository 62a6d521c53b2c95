namespace LanriMex
{
    public interface IFleetFormationImplementation
    {
        /// <summary>
        /// Called when the formation row is loaded, so the implementation can read its own data
        /// from the row.
        /// </summary>
        void LoadCustomData( FleetFormationTypeData TypeData );
    }
}
