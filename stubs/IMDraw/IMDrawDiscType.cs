// Stand-in for the IMDraw drawing asset (see README): type names only.

/// <summary>
/// How a wire disc is drawn; the game only passes it on.
/// </summary>
public enum IMDrawDiscType
{
}
