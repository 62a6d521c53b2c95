namespace LanriMex
{
    /// <summary>
    /// Pooled wrapper around a notification entry; its behaviour comes from the three delegates set
    /// in Assign, so one pooled instance can be reused for different notifications.
    /// </summary>
    public class NotificationNonSim : IxsaTia.BasicPoolable
    {
        private ClickHandler            Click;
        private NoteContentGetter       Content;
        private NoteMouseoverHandler    Mouseover;
        public NotificationPriority     Priority = NotificationPriority.P3_Normal;
        public string                   StringForComparison1 = string.Empty;
        public int                      IntForComparison2 = 0;
        public string                   IDStringForDebugging;


        /// <summary>
        /// Overwrites every field, so a reused instance keeps nothing from its previous assignment
        /// except Priority, which is not reset here.
        /// </summary>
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

        /// <summary>
        /// Returns false when no content getter was assigned, so callers can treat an unassigned
        /// entry as having nothing to show.
        /// </summary>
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

        /// <summary>
        /// With no click handler the click is reported as MouseHandlingResult.None rather than
        /// consumed.
        /// </summary>
        public MouseHandlingResult HandleClick()
        {
            if (Click != null)
                return Click();

            return MouseHandlingResult.None;
        }

        /// <summary>
        /// Returns a fresh, unassigned instance; Assign must be called before it does anything
        /// useful.
        /// </summary>
        public IxsaTia.BasicPoolable DuplicateSelf()
        {
            return new NotificationNonSim();
        }
        /// <summary>
        /// Does nothing, so delegates and comparison fields stay set until the next Assign.
        /// </summary>
        public void Clear()
        {
        }

        public delegate MouseHandlingResult ClickHandler();
        public delegate bool NoteContentGetter(IxsaTia.ZenmevelUIWrapperedUnityImage Image, IxsaTia.ZenmevelUI_Image.SubImageGroup SubImages, IxsaTia.SubTextGroup SubTexts);
        public delegate bool NoteMouseoverHandler();
    }


}
