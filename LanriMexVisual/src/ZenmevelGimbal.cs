using UnityEngine;
using IxsaTia;
using LanriMex;
using Zenmevel.AIW2.External;

/// <summary>
/// Carries the interaction collider and an optional visualizer reference.
/// </summary>
[System.Serializable]
public class ZenmevelGimbal : MonoBehaviour
{
    [System.NonSerialized]
    public IGimbal Visualizer = null; //may be unused for standard mode

    public BoxCollider BoxColl;
}
