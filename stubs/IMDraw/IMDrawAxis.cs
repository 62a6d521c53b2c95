// Stand-in for the IMDraw drawing asset (see README): type names only.

/// <summary>
/// The axis a disc is drawn around; the game only passes it on.
/// </summary>
public enum IMDrawAxis
{
}
