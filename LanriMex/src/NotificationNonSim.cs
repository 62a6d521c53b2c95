/*
 * Wraps one on-screen notification as a poolable object whose click, content and mouseover
 * behaviour come from delegates given to Assign. Each handler method calls its delegate if one is
 * set; otherwise it returns false or MouseHandlingResult.None, so a null delegate acts as a no-op.
 * Pooled instances are reused, and Clear resets nothing, so Assign has to set every field each
 * time.
 */
namespace LanriMex
{
    public class NotificationNonSim : IxsaTia.BasicPoolable
    {
        private ClickHandler            Click;
        private NoteContentGetter       Content;
        private NoteMouseoverHandler    Mouseover;
        /// <summary>
        /// Assign does not set Priority, so a reused instance keeps whatever priority it last had.
        /// </summary>
        public NotificationPriority     Priority = NotificationPriority.P3_Normal;
        /// <summary>
        /// BuildListsForDisplay stores the entry's message here and the entry's GameSecond in
        /// IntForComparison2.
        /// </summary>
        public string                   StringForComparison1 = string.Empty;
        public int                      IntForComparison2 = 0;
        public string                   IDStringForDebugging;


        public void Assign(ClickHandler C,
                           NoteContentGetter T,
                           NoteMouseoverHandler M,
                           string StringForComparison1,
                           int IntForComparison2,
                           string IDStringForDebugging)
        {
            this.Click = C;
            this.Content = T;
            this.Mouseover = M;
            this.StringForComparison1 = StringForComparison1;
            this.IntForComparison2 = IntForComparison2;
            this.IDStringForDebugging = IDStringForDebugging;
        }

        public bool UpdateContentFromVolatile(IxsaTia.ZenmevelUIWrapperedUnityImage Image, IxsaTia.ZenmevelUI_Image.SubImageGroup SubImages, IxsaTia.SubTextGroup SubTexts)
        {
            if (Content != null)
                return Content(Image, SubImages, SubTexts);

            return false;
        }

        public bool HandleMouseover()
        {
            if (Mouseover != null)
                return Mouseover();

            return false;
        }

        public MouseHandlingResult HandleClick()
        {
            if (Click != null)
                return Click();

            return MouseHandlingResult.None;
        }

        /// <summary>
        /// Returns a blank instance, not a copy of this one's delegates or fields.
        /// </summary>
        public IxsaTia.BasicPoolable DuplicateSelf()
        {
            return new NotificationNonSim();
        }
        /// <summary>
        /// Empty, so when the pool clears, the delegates and fields stay in place until the next
        /// Assign overwrites them.
        /// </summary>
        public void Clear()
        {
        }

        /// <summary>
        /// Builds the notifications to show from the world's message log, newest entry first, in
        /// Engine_AIW2.NonSimNotificationList_Building, then swaps the two lists so that one is
        /// displayed and the old display list is built next time. Each shows its entry's message;
        /// a click on one whose entry names a planet views that planet.
        /// </summary>
        public static void BuildListsForDisplay()
        {
            IxsaTia.BasicPool<NotificationNonSim> building = Engine_AIW2.NonSimNotificationList_Building;
            // After the previous swap this pool is the former display list, so it is emptied
            // before being refilled.
            building.Clear();
            System.Collections.Generic.List<IxsaTia.MessageLogEntry> entries = IxsaTia.World.Instance.MessageLog.Entries;
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                // entry and data are declared inside the loop, so each pair of delegates captures
                // its own entry and not the last one.
                IxsaTia.MessageLogEntry entry = entries[i];
                // This is a direct cast, so GameSpecificData of any other type throws here.
                MessageLogEntryGameSpecificData data = (MessageLogEntryGameSpecificData)entry.GameSpecificData;
                building.GetOrAddEntry().Assign(delegate ()
                {
                    // A negative index means the entry names no planet; the click then changes
                    // nothing but still returns None.
                    if (data.RelatedPlanetIndex >= 0)
                        World_AIW2.Instance.SwitchViewToPlanet(World_AIW2.Instance.GetPlanetByIndex(data.RelatedPlanetIndex));
                    return MouseHandlingResult.None;
                }, delegate (IxsaTia.ZenmevelUIWrapperedUnityImage Image, IxsaTia.ZenmevelUI_Image.SubImageGroup SubImages, IxsaTia.SubTextGroup SubTexts)
                {
                    // Only the first sub-text is written; the image and sub-images are left
                    // unchanged, and true is always returned.
                    SubTexts[0].Text.StartWritingToBuffer().Add(entry.Message);
                    SubTexts[0].Text.FinishWritingToBuffer();
                    return true;
                }, null, entry.Message, data.GameSecond, "MessageLog " + entry.Index);
            }
            Engine_AIW2.NonSimNotificationList_Building = Engine_AIW2.NonSimNotificationList_Display;
            Engine_AIW2.NonSimNotificationList_Display = building;
        }

        public delegate MouseHandlingResult ClickHandler();
        public delegate bool NoteContentGetter(IxsaTia.ZenmevelUIWrapperedUnityImage Image, IxsaTia.ZenmevelUI_Image.SubImageGroup SubImages, IxsaTia.SubTextGroup SubTexts);
        public delegate bool NoteMouseoverHandler();
    }


}
