using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace IxsaTia {
    public interface IGameSpecificEngine {
        #region Setup
        /// <summary>
        /// Called once when the program is launched
        /// </summary>
        void OnApplicationInitialization();
        /// <summary>
        /// All extension data to load early, like player sprites and assets of that sort.
        /// Called once all core data has been loaded, in LoadZenmevelDataRoutine
        /// </summary>
        IEnumerator LoadExternalDataEarly();
        /// <summary>
        /// All extension data to load late, like world templates
        /// Called once all core data has been loaded, in LoadZenmevelDataRoutine
        /// </summary>
        IEnumerator LoadExternalDataLate();
        #endregion

        #region Recurring Updates
        /// <summary>
        /// Called every frame regardless of game state
        /// NOTE WELL: Anything called here is a per-frame recurring cost, so be mindful to keep any engine logic only to things that are persistent!
        /// </summary>
        void OnUpdate_GameSpecificEngine();
        #endregion

        /// <summary>
        /// Called when the engine is about to quit the game
        /// </summary>
        void OnPreQuit();

        #region Game Object Constructors
        /// <summary>
        /// Called when ZenmevelWorld needs a sub instance
        /// </summary>
        IWorld_GameSpecific ConstructGameSpecificSubObject_World();
        /// <summary>
        /// Called when ZenmevelPlayerAccount needs a sub instance
        /// </summary>
        IPlayerAccount_GameSpecific ConstructGameSpecificSubObject_PlayerAccount();
        /// <summary>
        /// Called when ZenmevelPlayerProfile needs a sub instance
        /// </summary>
        IPlayerProfile_GameSpecific ConstructGameSpecificSubObject_PlayerProfile();
        /// <summary>
        /// Called when ZenmevelGameSettings needs a sub instance
        /// </summary>
        IGameSettings_GameSpecific ConstructGameSpecificSubObject_GameSettings();
        #endregion

        #region Game Dialog Stuff
        /// <summary>
        /// Called when you want to show an error popup
        /// </summary>
        void ShowErrorPopup(string Title, string Message);
        /// <summary>
        /// Called when you want to show an error message
        /// </summary>
        void ShowErrorMessage(string Message);
        /// <summary>
        /// Called when you want to show an info message
        /// </summary>
        void ShowInfoMessage(string Message);
        #endregion

        /// <summary>
        /// The base address and the file name without extension are separate values, so the caller
        /// can combine them.
        /// </summary>
        string GetDefaultUpdateCheckURLBase();
        string GetDefaultUpdateCheckFilenameWithoutExtension();

        void Achievement_MarkComplete( Achievement achievement );
        void ClearAllTraceOfExistingGame();
        void DoConclusionOfGame( CampaignConclusionType ConclusionType );
        void RegisterThatNextMouseUpShouldBeIgnored();

        void UpdateStreaming();
        /// <summary>
        /// Reports through the out parameter whether the step stalled while waiting on connections.
        /// </summary>
        bool ProcessSimStep( out bool StalledWaitingOnConnections );
        void UpdateAllVisuals();

        void OnPlayerJoined( PlayerAccount player );
        /// <summary>
        /// This is a separate callback from OnPlayerJoined, for when the player has received the
        /// world and is ready.
        /// </summary>
        void OnPlayerHasReceivedWorldAndIsReadyToRock( PlayerAccount player );

        /// <summary>
        /// The assembly is scanned for Uniterm commands and console variables, and the bool result
        /// is returned to the caller.
        /// </summary>
        bool Uniterm_ProcessAssemblyForCommandsAndConVars( Assembly assembly );

        /// <summary>
        /// Returns the frame size multiplier as a double, in its non-sim form.
        /// </summary>
        double GetFrameSizeMultiplierAsDoubleNonSim();
    } //IGameSpecificEngine

}
