using System;
using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// The engine's side of the current world: its identity, pause and load state, player
    /// accounts, enabled expansions and statistics. The game's own world data lives in
    /// GameSpecificSubObject.
    /// </summary>
    public class World
    {
        #region Singleton
        /// <summary>
        /// Null until the first ClearAllState. From then on there is always a world, on the main
        /// menu too, so per-frame code can ask it whether it is loaded.
        /// </summary>
        public static World Instance { get; private set; }
        #endregion

        #region Fields
        public readonly IWorld_GameSpecific GameSpecificSubObject;

        public readonly List<PlayerAccount> AllPlayerAccounts = new List<PlayerAccount>();
        /// <summary>
        /// The highest player primary key handed out or loaded so far in this world.
        /// </summary>
        public int GlobalLastPlayerPrimaryKeyID = 0;

        public readonly List<Expansion> EnabledExpansions = new List<Expansion>();
        public StatisticSet InGameStatistics = new StatisticSet( StatisticsSetType.PerWorld );

        /// <summary>
        /// True once map generation has finished, and false while the world is being cleared or
        /// generated.
        /// </summary>
        public bool IsLoaded = false;
        /// <summary>
        /// A new world starts paused and is unpaused when play begins.
        /// </summary>
        public bool IsPaused = true;
        public bool IsIronman = false;
        public bool AllowOtherPlayersToConnect = false;

        public string UniqueGameIdentifier = string.Empty;
        public string CampaignName = string.Empty;
        public string AutosaveIronmanName = string.Empty;
        public DateTime CampaignStartTime;
        /// <summary>
        /// Starts at the enum's first value, not concluded.
        /// </summary>
        public CampaignConclusionType ConclusionType;
        public int MapRandomSeed = 0;
        /// <summary>
        /// ZenmevelTime.TimeSinceStartF when play began.
        /// </summary>
        public float StartedPlayingAt = 0f;

        /// <summary>
        /// Game events as the players are told of them; saved with the world.
        /// </summary>
        public readonly MessageLog MessageLog = new MessageLog();
        #endregion

        /// <summary>
        /// Private, so worlds only come from ClearAllState. The game-specific engine must be set
        /// first, since it builds the sub-object.
        /// </summary>
        private World()
        {
            GameSpecificSubObject = Engine_Universal.GameSpecificEngine.ConstructGameSpecificSubObject_World();
        }

        /// <summary>
        /// Dismantles the current world, if there is one, with its accounts and game-specific
        /// part, and puts a fresh world in its place. This is also how the first world is made.
        /// </summary>
        public static void ClearAllState()
        {
            if ( Instance != null )
            {
                for ( int i = 0; i < Instance.AllPlayerAccounts.Count; i++ )
                    Instance.AllPlayerAccounts[i].Dismantle();
                Instance.AllPlayerAccounts.Clear();
                Instance.GameSpecificSubObject.Dismantle();
            }
            Instance = new World();
        }

        public bool GetIsLoaded()
        {
            return IsLoaded;
        }

        /// <summary>
        /// Keys start at 1 and each call gives the next one above any key handed out or loaded.
        /// </summary>
        public int GetNextPlayerPrimaryKeyID()
        {
            GlobalLastPlayerPrimaryKeyID++;
            return GlobalLastPlayerPrimaryKeyID;
        }

        #region Serialization
        /// <summary>
        /// Write order must match DeserializeFrom exactly: the engine's own fields, the player
        /// accounts (each with its external data), the game-specific world, then the message log.
        /// IsLoaded and StartedPlayingAt belong to this run of the program and are not written.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( UniqueGameIdentifier );
            Buffer.AddItem( CampaignName );
            Buffer.AddItem( AutosaveIronmanName );
            Buffer.AddItem( IsIronman );
            Buffer.AddItem( AllowOtherPlayersToConnect );
            Buffer.AddItem( CampaignStartTime.ToBinary() );
            Buffer.AddItem( (int)ConclusionType );
            Buffer.AddItem( MapRandomSeed );
            Buffer.AddItem( EnabledExpansions.Count );
            for ( int i = 0; i < EnabledExpansions.Count; i++ )
                ExpansionTable.Instance.SerializeByInternalName( EnabledExpansions[i], Buffer );
            InGameStatistics.SerializeTo( Buffer );
            Buffer.AddItem( AllPlayerAccounts.Count );
            for ( int i = 0; i < AllPlayerAccounts.Count; i++ )
                AllPlayerAccounts[i].SerializeTo( Buffer );
            GameSpecificSubObject.SerializeTo( Buffer );
            MessageLog.SerializeTo( Buffer );
        }

        /// <summary>
        /// Reads what SerializeTo wrote into this world, fresh from ClearAllState. A world from
        /// disk then has the game-specific part's load repairs and post-load logic run; one from
        /// disk or network is then announced as loaded to it. Expansions no longer known are
        /// dropped.
        /// </summary>
        public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer, bool LoadAsTemplate )
        {
            UniqueGameIdentifier = Buffer.ReadString();
            CampaignName = Buffer.ReadString();
            AutosaveIronmanName = Buffer.ReadString();
            IsIronman = Buffer.ReadBool();
            AllowOtherPlayersToConnect = Buffer.ReadBool();
            CampaignStartTime = DateTime.FromBinary( Buffer.ReadInt64() );
            ConclusionType = (CampaignConclusionType)Buffer.ReadInt32();
            MapRandomSeed = Buffer.ReadInt32();
            int expansionCount = Buffer.ReadInt32();
            for ( int i = 0; i < expansionCount; i++ )
            {
                Expansion expansion = ExpansionTable.Instance.DeserializeByInternalName( Buffer, "WorldDeser" );
                if ( expansion != null )
                    EnabledExpansions.Add( expansion );
            }
            InGameStatistics = StatisticSet.DeserializeFrom( StatisticsSetType.PerWorld, Buffer, "WorldDeser" );
            int accountCount = Buffer.ReadInt32();
            for ( int i = 0; i < accountCount; i++ )
                AllPlayerAccounts.Add( PlayerAccount.DeserializeFrom( Buffer ) );
            GameSpecificSubObject.DeserializeFrom( Buffer, LoadAsTemplate );
            MessageLog.DeserializeFrom( Buffer );

            if ( !Buffer.IsNetworkInsteadOfDisk )
                GameSpecificSubObject.OnWorldLoadedFromDiskOnly( Buffer.FromGameVersion, LoadAsTemplate );
            GameSpecificSubObject.OnWorldLoadedFromDiskOrNetwork();
            if ( !Buffer.IsNetworkInsteadOfDisk )
                GameSpecificSubObject.HandlePostSavegameLoadLogic();
        }
        #endregion

        /// <summary>
        /// Called once the world has been made or loaded here and play can start; the game-specific
        /// part decides the opening view.
        /// </summary>
        public void HandleLocalWorldStart()
        {
            GameSpecificSubObject.HandleLocalWorldStart();
        }
    }
}
