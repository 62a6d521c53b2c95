/*
 * Defines the rows for player commands read from the GameCommand table. Each row can load an
 * external implementation by DLL and type name, and each keeps its own locked pool of reusable
 * GameCommand objects. The table's NodeProcessor fills each row and registers it in CoreFunctions
 * under its core function when that is not None. It also adds the row once to a shared list that
 * SortAndReturnByCallCount orders by NumberSinceGameStarted.
 */
using System.Collections.Generic;
using System;

using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// These are the major ways that a player can interact with the world, issuing command to various units and selecting things.
	/// This could also be for more complex things in the future, like trading with another player, etc.
	/// </summary>
	public class GameCommandType : ZenmevelDynamicTableRow
	{
		public CoreFunction CoreFunction;
		public CommandAudioCue AudioCue;
		public float VisualEffectTTL_Clickspawn = 5f;
		public ZenmevelSpecialEffectGroup SpecialEffectGroup_Clickspawn;
		public int ExternalCode = -1;
		public string DllName = string.Empty;
		public string TypeName = string.Empty;

		public IGameCommandTypeImplementation Implementation;
		public int NumberSinceGameStarted = 0;

		/// <summary>
		/// Hands out a queued command when there is one, otherwise builds a new one bound to this
		/// type; only the dequeue is locked, and construction happens outside the lock.
		/// </summary>
		public GameCommand GetOrCreateFromPool()
		{
			lock ( commandPool )
			{
				if ( commandPool.Count > 0 )
					return commandPool.Dequeue();
			}
			return new GameCommand( this );
		}

		/// <summary>
		/// A null is ignored, and a command of another type is logged and dropped, so each pool
		/// only holds its own type's commands; a command is cleared before it is queued so the next
		/// caller gets it reset.
		/// </summary>
		public void ReturnToPool( GameCommand cmd )
		{
			if ( cmd == null )
				return;
			if ( cmd.TypeData != this )
			{
				ZenmevelDebugging.ZenmevelDebugLog( "Tried to put " + cmd.TypeData.InternalName + " game command back into " + this.InternalName + " pool!", Verbosity.DoNotShow );
				return;
			}

			cmd.ClearDataForBeingAddedBackToPool();

			lock ( commandPool )
			{
				commandPool.Enqueue( cmd );
			}
		}

		/// <summary>
		/// 300 is only the starting capacity; the queue begins empty.
		/// </summary>
		private Queue<GameCommand> commandPool = new Queue<GameCommand>( 300 );
	}

	/// <summary>
	/// Maps each CoreFunction to a slot by casting it to int, so every value used as a key must
	/// fall within 0 to 20.
	/// </summary>
	public class ZenmevelEnumIndexedArray_CoreFunction<T>
	{
		private readonly T[] internalArray = null;
		public ZenmevelEnumIndexedArray_CoreFunction()
		{
			this.internalArray = new T[21];
		}
		public T this[CoreFunction key]
		{
			get { return internalArray[(int)key]; }
			set { internalArray[(int)key] = value; }
		}
	}


	public class GameCommandTypeTable : ZenmevelDynamicTable<GameCommandType>
	{
		public static readonly GameCommandTypeTable Instance = new GameCommandTypeTable();

		public static readonly ZenmevelEnumIndexedArray_CoreFunction<GameCommandType> CoreFunctions = new ZenmevelEnumIndexedArray_CoreFunction<GameCommandType>();

		private static readonly List<GameCommandType> Sorted = new List<GameCommandType>();

		public GameCommandTypeTable() : base( "GameCommand", ZenmevelDynamicTableType.Core_TakesFromOtherFilesOutsideBaseGame, true, false )
		{

		}

		/// <summary>
		/// Sorts the shared list in place, highest NumberSinceGameStarted first, and returns that
		/// same list rather than a copy.
		/// </summary>
		public static List<GameCommandType> SortAndReturnByCallCount()
		{
			Sorted.Sort( delegate( GameCommandType Left, GameCommandType Right ) { return Right.NumberSinceGameStarted.CompareTo( Left.NumberSinceGameStarted ); } );
			return Sorted;
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, GameCommandType TypeDataObject )
		{
			Data.FillEnum<CoreFunction>( "core_function", ref TypeDataObject.CoreFunction, false ); 
			Data.FillEnum<CommandAudioCue>( "audio_cue", ref TypeDataObject.AudioCue, false ); 

			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );

			const string key = "effects_clickspawn";
			// The click-spawn effect is read when the element names it or when a full record is
			// read; an empty name leaves SpecialEffectGroup_Clickspawn as it was.
			if ( Data.HasAttribute( key ) || !ZenmevelXML.ReadingPartialRecord )
			{
				string clickspawn, bundle = "aiw2_effects";
				string Error = string.Empty; clickspawn = Error;
				Data.Fill( key, ref clickspawn, false );
				Data.Fill( "effects_clickspawn_bundle", ref bundle, false );
				if ( clickspawn.Length > 0 )
					TypeDataObject.SpecialEffectGroup_Clickspawn = Engine_AIW2.Instance.PresentationLayer.GetOrCreateSpecialEffectGroup( new ZenmevelAssetBundlePath( bundle, clickspawn ) );
			}

			TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IGameCommandTypeImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
			if ( TypeDataObject.Implementation != null )
				TypeDataObject.Implementation.LoadCustomData( TypeDataObject );

			// A later row with the same core function replaces the earlier one in CoreFunctions.
			if ( TypeDataObject.CoreFunction != CoreFunction.None )
				CoreFunctions[TypeDataObject.CoreFunction] = TypeDataObject;

			if ( !Sorted.Contains( TypeDataObject ) )
				Sorted.Add( TypeDataObject );
			return DelReturn.Continue;
		}
	}
}
