using IxsaTia;
using LanriMex;
using Zenmevel.AIW2.External;
using UnityEngine;

using System;


[Serializable]
public class ThisGameController
{
    public static ThisGameController Instance;

    public GameViewModeData ModalMenu;
    public GameViewModeData MainGameView;
    public GameViewModeData GalaxyMapView;

    //We want to do billboarding to make things like cones glow more easily
    public static Vector3 MainGameMainCam_BillboardTarget;
    public static Vector3 MainGameMainCam_BillboardUp;

    public ThisGameController()
    {
        // The last constructed instance wins the static slot.
        Instance = this;//we're so early in things... I think we're safe
    }
}



/// <summary>
/// One view mode's scene roots plus the audio listener that must be on only while that mode shows.
/// </summary>
[Serializable]
public class GameViewModeData
{
    public GameObject[] RootObjects;
    public Camera Camera;
    public AudioListener listener;

    public void SetActive(bool ShouldBeActive)
    {
        // A null RootObjects array skips the listener step too.
        if (RootObjects == null)
            return;
        for (int index = 0; index < RootObjects.Length; index++)
            RootObjects[index].SetActive(ShouldBeActive);
        // The listener is looked up once from Camera and cached; Unity's destroyed-object check
        // also triggers a fresh lookup.
        if (!listener)
            listener = Camera.GetComponent<AudioListener>();
        listener.enabled = ShouldBeActive;
    }
}
