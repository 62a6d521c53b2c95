/*
 * Keeps an ordered list of entries that is saved and loaded as one list, and appends new messages,
 * stamping each entry with its position and the UI's current UTC time before game-specific data is
 * attached.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Player accounts need a message log.  This is the root container for that.
    /// </summary>
    public class MessageLog : IZenmevelSerializable
    {
        public readonly List<MessageLogEntry> Entries = new List<MessageLogEntry>();

        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(Entries);
        }

        public void DeserializeFrom(ZenmevelDeserializationBuffer Buffer)
        {
            Buffer.FillList(Entries);
        }

        public MessageLogEntry Log(string Message)
        {
            MessageLogEntry entry = new MessageLogEntry();
            entry.Message = Message;

            Entries.Add(entry);
            // Set after Add, so the first entry gets 0.
            entry.Index = Entries.Count - 1;
            entry.RealTime = ZenmevelUI.Instance.CurrentNowUTC;
            // Runs last, so the hook sees a fully filled, already listed entry.
            World.Instance.GameSpecificSubObject.InitializeGameSpecificDataForMessageLogEntry(entry);
            return entry;
        }
    }
}
