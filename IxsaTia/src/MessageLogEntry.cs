using System;

using IxsaTia;

namespace IxsaTia
{
    public class MessageLogEntry : IZenmevelSerializable
    {
        /// <summary>
        /// Our index into the log.  This doesn't actually matter other than as a debugging hook.
        /// </summary>
        public int Index;
        /// <summary>
        /// For sorting, just to ensure that it goes out in precisely the order we want it to initially.
        /// </summary>
        public DateTime RealTime; 
        public string Message = string.Empty;

        public object GameSpecificData;


        /// <summary>
        /// Write order must match DeserializeFrom exactly: Index, Message, RealTime, then the
        /// game-specific data.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(Index);
            Buffer.AddItem(Message);
            // ToBinary keeps the DateTimeKind along with the ticks, so FromBinary gives back a UTC
            // time as UTC.
            Buffer.AddItem(RealTime.ToBinary());
            World.Instance.GameSpecificSubObject.SerializeGameSpecificDataForMessageLogEntry(this, Buffer);
        }

        public void DeserializeFrom(ZenmevelDeserializationBuffer Buffer)
        {
            Buffer.Fill(ref Index);
            Buffer.Fill(out Message);
            RealTime = DateTime.FromBinary(Buffer.ReadInt64());
            World.Instance.GameSpecificSubObject.DeserializeGameSpecificDataForMessageLogEntry(this, Buffer);
        }
    }
}
