/*
 * Holds the game time and the optional planet, map point, faction and entity references attached
 * to a message log entry, and moves them through a serialization buffer as six ints.
 */
using System;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class MessageLogEntryGameSpecificData : IZenmevelSerializable
    {
        public int GameSecond = 0;

        public int RelatedPlanetIndex = -1;
        public ZenmevelPoint RelatedPoint;
        public int RelatedFactionIndex = -1;
        public int RelatedEntityID = 0;

        public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
            Buffer.AddItem( GameSecond );
            Buffer.AddItem( RelatedPlanetIndex );
            Buffer.AddItem( RelatedPoint.X );
            Buffer.AddItem( RelatedPoint.Y );
            Buffer.AddItem( RelatedFactionIndex );
            Buffer.AddItem( RelatedEntityID );
        }
        /// <summary>
        /// Fields must be read in exactly the order SerializeTo writes them, with the point's X
        /// before its Y; reordering either side shifts every later value.
        /// </summary>
        public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
            Buffer.Fill( ref GameSecond );
            Buffer.Fill( ref RelatedPlanetIndex );
            Buffer.Fill( ref RelatedPoint.X );
            Buffer.Fill( ref RelatedPoint.Y );
            Buffer.Fill( ref RelatedFactionIndex );
            Buffer.Fill( ref RelatedEntityID );
        }

    }

}
