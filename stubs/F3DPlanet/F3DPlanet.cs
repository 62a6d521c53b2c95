// Stand-in for the Forge3D planet asset (see README): type names only.
using UnityEngine;

/// <summary>
/// The asset's planet component; the game only holds a reference to one from the scene.
/// </summary>
public class F3DPlanet : MonoBehaviour
{
}
