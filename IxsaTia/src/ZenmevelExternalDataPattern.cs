using System.Collections.Generic;

namespace IxsaTia
{
    //Implements a lot so that this can access GetStringAndComplainIfMissing, etc.
    public class ZenmevelExternalDataPattern : ZenmevelDynamicTableRow
    {
        /// <summary>
        /// Set by ZenmevelExternalDataPatternTable.NodeProcessor from the row's dll_name and
        /// type_name.
        /// </summary>
        public IZenmevelExternalDataPatternImplementation Implementation;

        internal Dictionary<string, bool> SavedInitializeOnAnswers = new Dictionary<string, bool>();
    }
}
