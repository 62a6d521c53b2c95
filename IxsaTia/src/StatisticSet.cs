/*
 * Keeps the counters of one statistics set: creation date, seconds played and unlocked
 * achievements with their unlock times. It also provides static helpers for the two live sets.
 * RecordSecondPlayed adds time to both GameSettings.Current.AllTimeStatistics and
 * World.Instance.InGameStatistics, then saves the settings once 58 seconds of game time have
 * passed since the last save. Only per-installation sets take achievements. SerializeTo and
 * DeserializeFrom share one field layout.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
    public class StatisticSet
    {
        public StatisticsSetType Type = StatisticsSetType.PerInstallation;
        public readonly Dictionary<Achievement, DateTime> Achievements = new Dictionary<Achievement, DateTime>();

        public Int32 YearCreated = 0;
        public Int32 DayOfYearCreated = 0;
        /// <summary>
        /// Starts at 0, so the first save check fires once ZenmevelTime.TimeSinceStartF reaches 58.
        /// </summary>
        public static Single TimeOfLastSaveAllSetsToDisk = 0;

        public Int32 SecondsPlayed = 0;
		public StatisticSet(StatisticsSetType Type)
		{
            // The creation date stamped here is overwritten when DeserializeFrom reads the saved
            // one.
            YearCreated = DateTime.Now.Year;
            DayOfYearCreated = DateTime.Now.DayOfYear;
            this.Type = Type;
        }
		public static void RecordSecondPlayed(Int32 Seconds)
        {
            ProcessStatisticSetDelegate Processor = ( Stats =>
			{
                Stats.SecondsPlayed += Seconds;
			});
            DoForStatisticSets( Processor );

            //at the end of every tick, we check if we need to save, since we're tracking things,
            // sure, but we don't want to save every tick if there's not anything to be done
            CheckForNeedingToSaveStatisticsToDisk();
        }

        private static void CheckForNeedingToSaveStatisticsToDisk()
        {
            if ( ZenmevelTime.TimeSinceStartF - TimeOfLastSaveAllSetsToDisk >= 58 ) //at least once every 58 seconds, just to be safe
                SaveAllSetsToDisk();
        }
        public static void SaveAllSetsToDisk()
        {
            //only call GameSettings.SaveToDisk, since that covers all our player data files
            GameSettings.SaveToDisk();

            TimeOfLastSaveAllSetsToDisk = ZenmevelTime.TimeSinceStartF;
        }
        public static void AddAchievement(Achievement AchievementType)
        {
            GameSettings.Current.AllTimeStatistics.AddAchievement_Instance(AchievementType);
        }
        /// <summary>
        /// Clears the achievements in memory only; nothing is saved here, so the empty set reaches
        /// disk at the next settings save.
        /// </summary>
        public static void ClearAllAchievements()
        {
            GameSettings.Current.AllTimeStatistics.Achievements.Clear();
            Engine_Universal.GameSpecificEngine.ShowInfoMessage("Cleared All Local Achievements");
        }
        /// <summary>
        /// Returns true only when a per-installation set gains a new entry; other set types and
        /// repeat unlocks leave the dictionary as it was and return false.
        /// </summary>
        private Boolean AddAchievement_Instance(Achievement AchievementType)
        {
            if ( Type == StatisticsSetType.PerInstallation )
            {
                if (!Achievements.ContainsKey(AchievementType))
                {
                    Achievements[AchievementType] = DateTime.Now;
                    return true; //was new
                }
            }
            return false;
        }

        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(YearCreated);
            Buffer.AddItem(DayOfYearCreated);
            Buffer.AddItem(SecondsPlayed);
            Buffer.AddItem(Achievements.Keys.Count);
            foreach ( Achievement Data in Achievements.Keys)
            {
				AchievementTable.Instance.SerializeByInternalName(Data, Buffer);
                // The unlock time is stored as DateTime.ToBinary and restored with FromBinary.
                Buffer.AddItem(Achievements[Data].ToBinary());
            }
        }
        public static StatisticSet DeserializeFrom(StatisticsSetType Type, ZenmevelDeserializationBuffer Buffer, String PlaceOfDeserializationForDebugging)
        {
            StatisticSet ReturnData = new StatisticSet( Type );
            ReturnData.YearCreated = Buffer.ReadInt32();
            ReturnData.DayOfYearCreated = Buffer.ReadInt32();
            ReturnData.SecondsPlayed = Buffer.ReadInt32();

            Int32 Count = Buffer.ReadInt32();
            for ( Int32 i = 0; i < Count; i++ )
            {
				Achievement AchievementType = AchievementTable.Instance.DeserializeByInternalName(Buffer, PlaceOfDeserializationForDebugging + "_StatisticSetDeser");
				DateTime DateCompleted = DateTime.FromBinary(Buffer.ReadInt64());
				// An achievement name that no longer resolves is dropped, but its date has already
				// been read, so the stream stays aligned for the next entry.
				if (AchievementType != null)
                    ReturnData.Achievements[AchievementType] = DateCompleted;
            }

            return ReturnData;
        }
        public static void DoForStatisticSets(ProcessStatisticSetDelegate Processor)
        {
            Processor(GameSettings.Current.AllTimeStatistics);
            Processor(World.Instance.InGameStatistics);
        }
    }
}
