namespace IxsaTia
{
    /// <summary>
    /// Receives the lines of a diff made by IFrontEndLink_AIW2.GenerateDiff, in order. A line found
    /// in both texts is unchanged, one only in the original was removed, one only in the new text
    /// was added.
    /// </summary>
    public delegate void DiffCreationHandler( string Line, bool IsInOriginal, bool IsInNew );
}
