using UnityEngine;

/// <summary>
/// The drag-selection box: its screen-space drawing, for the selection managers' OnGUI, and its
/// viewport bounds, for the selection logic.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The box spanned by two screen points, whichever corners they are. Screen points in pixels
    /// become viewport points from 0 to 1; depth spans the camera's clip range.
    /// </summary>
    public static Bounds GetViewportBounds(Camera Camera, Vector3 ScreenPosition1, Vector3 ScreenPosition2)
    {
        Vector3 start = new Vector3(ScreenPosition1.x / Camera.pixelWidth, ScreenPosition1.y / Camera.pixelHeight, Camera.nearClipPlane);
        Vector3 end = new Vector3(ScreenPosition2.x / Camera.pixelWidth, ScreenPosition2.y / Camera.pixelHeight, Camera.farClipPlane);
        Bounds bounds = new Bounds();
        bounds.SetMinMax(Vector3.Min(start, end), Vector3.Max(start, end));
        return bounds;
    }

    /// <summary>
    /// The rect spanned by two screen points, whichever corners they are. Screen points count y up
    /// from the bottom and GUI rects count it down from the top, so y is flipped.
    /// </summary>
    public static Rect GetScreenRect(Vector3 ScreenPosition1, Vector3 ScreenPosition2)
    {
        float top1 = Screen.height - ScreenPosition1.y;
        float top2 = Screen.height - ScreenPosition2.y;
        return new Rect(Mathf.Min(ScreenPosition1.x, ScreenPosition2.x), Mathf.Min(top1, top2),
            Mathf.Abs(ScreenPosition1.x - ScreenPosition2.x), Mathf.Abs(top1 - top2));
    }

    /// <summary>
    /// Fills the rect with the colour; the GUI colour is put back afterwards.
    /// </summary>
    public static void DrawScreenRect(Rect ScreenRect, Color FillColor)
    {
        Color previous = GUI.color;
        GUI.color = FillColor;
        GUI.DrawTexture(ScreenRect, Texture2D.whiteTexture);
        GUI.color = previous;
    }

    /// <summary>
    /// Draws the four edges of the rect, each Thickness wide, inside the rect.
    /// </summary>
    public static void DrawScreenRectBorder(Rect ScreenRect, float Thickness, Color BorderColor)
    {
        DrawScreenRect(new Rect(ScreenRect.xMin, ScreenRect.yMin, ScreenRect.width, Thickness), BorderColor);
        DrawScreenRect(new Rect(ScreenRect.xMin, ScreenRect.yMax - Thickness, ScreenRect.width, Thickness), BorderColor);
        DrawScreenRect(new Rect(ScreenRect.xMin, ScreenRect.yMin, Thickness, ScreenRect.height), BorderColor);
        DrawScreenRect(new Rect(ScreenRect.xMax - Thickness, ScreenRect.yMin, Thickness, ScreenRect.height), BorderColor);
    }
}
