// Stand-in for the IMDraw drawing asset (see README): type names only.
using UnityEngine;

/// <summary>
/// The asset's camera component that immediate-mode drawing targets; the game only passes it on.
/// </summary>
public class IMDrawCameraBase : MonoBehaviour
{
}
