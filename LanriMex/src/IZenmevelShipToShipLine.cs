/*
 * Pooled line object that Activate aims at a target squad and offset point, with a line type.
 */
using IxsaTia;

namespace LanriMex
{
    public interface IZenmevelShipToShipLine : IZenmevelGameObjectResourcePoolable
    {
        void Activate( ZenmevelGameObjectResourcePool fromPool, GameEntity_Squad ToEntity, ZenmevelPoint ToOffsetPoint, EntityLineType LineType );
    }
}
