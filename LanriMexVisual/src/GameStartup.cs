using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;
using UnityEngine;

/// <summary>
/// The scene's start-up component. It holds the game controller with its three view modes, wires
/// the game into the engine, runs the engine's loading routine and then drives every frame. On quit
/// the scene's camera wrappers call Engine_Universal.OnPreQuit.
/// </summary>
public class GameStartup : MonoBehaviour
{
    public ThisGameController GameController;

    void Awake()
    {
        // Wired before the loading routine runs, since the first table that names a plug-in
        // already reaches the front end.
        Engine_AIW2.Instance.PresentationLayer = new PresentationLayer_AIW2();
        Engine_AIW2.Instance.FrontEnd = new FrontEnd_AIW2();
        Engine_Universal.GameSpecificEngine = Engine_AIW2.Instance;
        // The engine's own console commands; a plug-in's are registered when its DLL loads.
        Engine_AIW2.Instance.Uniterm_ProcessAssemblyForCommandsAndConVars(typeof(EngineCommands).Assembly);
        StartCoroutine(Engine_Universal.LoadEverything());
    }

    void Update()
    {
        Engine_Universal.DoPerFrameUpdate();
        if (SteamworksControllerBase.Instance != null)
            SteamworksControllerBase.Instance.PerCycleCheck();
    }

    void OnApplicationFocus(bool HasFocus)
    {
        Engine_Universal.HasFocus = HasFocus;
    }
}
