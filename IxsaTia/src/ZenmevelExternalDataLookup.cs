/*
 * Keeps at most one external data block per pattern for a parent object. They live in an array
 * slotted by pattern position and sized to the pattern table's row count at construction. Blocks
 * are created lazily on first request. Saving writes the number of filled slots and then each
 * block; loading reads that many blocks and stores each one in the slot given by its pattern's
 * RowIndex.
 */
using System;

namespace IxsaTia
{
    //This is the container for all ExternalData, attached to a project for now, might be attached to a Game or a Team eventually (but I don't think players are going to need that for the moment)
    public class ZenmevelExternalDataLookup
    {
        private readonly ZenmevelExternalData[] CollectionsByPatternIndex;
        private object ParentObject;

        public ZenmevelExternalDataLookup(object ParentObject)
        {
            CollectionsByPatternIndex = new ZenmevelExternalData[ZenmevelExternalDataPatternTable.Instance.Rows.Count];
            this.ParentObject = ParentObject;
        }

        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            int number = 0;
            // The first pass counts filled slots so the reader knows how many blocks follow. Empty
            // slots write nothing.
            for ( int i = 0; i < CollectionsByPatternIndex.Length; i++ )
            {
                ZenmevelExternalData externalData = CollectionsByPatternIndex[i];
                if ( externalData == null )
                    continue;
                number++;
            }

            Buffer.AddItem(number);
            for ( int i = 0; i < CollectionsByPatternIndex.Length; i++ )
            {
                ZenmevelExternalData externalData = CollectionsByPatternIndex[i];
                if ( externalData == null )
                    continue;
                externalData.SerializeTo(Buffer);
            }
        }
        public void DeserializeFrom(object ParentObject, ZenmevelDeserializationBuffer Buffer)
        {
            // Replaces the parent object, so blocks created lazily after loading receive the newly
            // loaded owner. Slots not present in the save keep whatever they already held.
            this.ParentObject = ParentObject;

            int number = Buffer.ReadInt32();

            for ( int i = 0; i < number; i++ )
            {
                ZenmevelExternalData externalData = ZenmevelExternalData.DeserializeFrom(ParentObject, Buffer);
                if ( externalData == null )
                    continue;
                CollectionsByPatternIndex[externalData.Pattern.RowIndex] = externalData;
            }
        }

        public bool GetCollectionByPatternIndexIsFilled(int Index)
        {
            ZenmevelExternalData existingAED = CollectionsByPatternIndex[Index];
            return existingAED != null;
        }

        public ZenmevelExternalData GetCollectionByPatternIndex(int Index)
        {
            ZenmevelExternalData existingAED = CollectionsByPatternIndex[Index];
            if ( existingAED != null )
                return existingAED;

            // Creates the block from the pattern at position Index in the pattern table's Rows.
            existingAED = new ZenmevelExternalData(ZenmevelExternalDataPatternTable.Instance.Rows[Index], ParentObject);
            CollectionsByPatternIndex[Index] = existingAED;
            return existingAED;
        }

        public void Clear()
        {
            for ( int i = 0; i < this.CollectionsByPatternIndex.Length; i++ )
            {
                this.CollectionsByPatternIndex[i] = null;
            }
        }
    }
}
