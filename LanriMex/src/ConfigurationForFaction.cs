using System;
using System.Collections.Generic;
using System.Text;
using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// This stores all of the data needed by the UI to preset a nice wee welcome screen for players to set 
	/// up their game the way they want.  Once the game actually starts, most of the data that matters will get 
	/// copied into a unit or PlanetFaction data.
	/// </summary>
	public class ConfigurationForFaction
	{
		public SpecialFactionData FactionData;
		public TeamColorDefinition
			ChosenCenterColor,
			ChosenBorderColor;
		public const int
			AUTO_PICK_PLANET_NEAR_PLANET_ZERO = -2;
		public FleetDesignTemplate
			InitialFleet, 
			InitialBattlestation,
			InitialSupportFleet;
		/// <summary>
		/// False is entirely for PvP or Solo Campaign Attacker.. it makes it so this faction just slides off to AI 
		/// shortly after setup start.  Since different PvP setups conflict on this, we allow it to be changed in the 
		/// world settings panel.
		/// </summary>
		public bool AllowRemoval = true;
		public readonly ZenmevelSparseLookup<string, string> CustomFieldValues = new ZenmevelSparseLookup<string, string>();
		public int StartingPlanetIndex = -1;
		public string LookupNameForTutorialsAndSuch = string.Empty;
		/// <summary>
		/// This can only be used in lobbies, and is for having one player control 
		/// multiple factions, typically swarm or a gravemind.  If you want to add additional support,
		/// talk to new engine team.
		/// </summary>
		public List<int> ControlledByPlayerAccounts_OnlyUseInLobby = new List<int>();
		public int LobbyOnly_SortIndex = 0;
		public bool MustBeAwakenedByPlayer = false;
		ConfigurationForFaction()
		{

		}

		public static ConfigurationForFaction Create( string LookupNameForTutorialsAndSuch, SpecialFactionData FactionData )
		{
			// New configurations start from the faction's default colours and the first entry of
			// each initial fleet list, so those lists must not be empty.
			ConfigurationForFaction result = new ConfigurationForFaction();
			result.LookupNameForTutorialsAndSuch = LookupNameForTutorialsAndSuch;
			result.FactionData = FactionData;
			result.ChosenCenterColor = FactionData.DefaultTeamCenterColor;
			result.ChosenBorderColor = FactionData.DefaultTeamBorderColor;
			result.InitialFleet = FleetDesignTemplateTable.InitialPlayerFleets[0];
			result.InitialBattlestation = FleetDesignTemplateTable.InitialPlayerBattlestations[0];
			result.InitialSupportFleet = FleetDesignTemplateTable.InitialPlayerSupportFleets[0];
			#region Default values for fields
			for ( int i = 0; i < FactionData.CustomFields.Count; i++ )
			{
				DataForFaction_CustomFieldDefinition field = FactionData.CustomFields[i];
				// Null field definitions are logged and skipped, leaving no entry for that field.
				if ( field == null )
				{
					ZenmevelDebugging.ZenmevelDebugLog("Null field at index " + i + " for faction " + FactionData.InternalName, Verbosity.DoNotShow );
					continue;
				}
				string defaultVal = string.Empty;
				// A field whose default throws is stored as an empty string rather than aborting
				// creation of the whole faction.
				try {
				defaultVal = field.GetDefaultOption();
				}
				catch ( Exception )
				{
					defaultVal = string.Empty;
					ZenmevelDebugging.ZenmevelDebugLog("Null GetDefaultOption for custom field " + field.InternalName + " for faction " + FactionData.InternalName, Verbosity.DoNotShow );
				}
				result.CustomFieldValues[field.InternalName] = defaultVal;
			}

			#endregion
			return result;
		}
		/// <summary>
		/// Field order here must match the read order in DeserializeFrom exactly, since the reader
		/// has no tags and any mismatch shifts every later value.
		/// </summary>
		public void SerializeTo( ZenmevelSerializationBuffer Buffer )
		{
			Buffer.AddItem( this.LookupNameForTutorialsAndSuch );
			SpecialFactionDataTable.Instance.SerializeByInternalName( this.FactionData, Buffer );
			TeamColorDefinitionTable.Instance.SerializeByInternalName( this.ChosenCenterColor, Buffer );
			TeamColorDefinitionTable.Instance.SerializeByInternalName( this.ChosenBorderColor, Buffer );
			FleetDesignTemplateTable.Instance.SerializeByInternalName(this.InitialFleet, Buffer);
			FleetDesignTemplateTable.Instance.SerializeByInternalName(this.InitialBattlestation, Buffer);
			FleetDesignTemplateTable.Instance.SerializeByInternalName(this.InitialSupportFleet, Buffer);
			Buffer.AddItem( AllowRemoval );
			Buffer.AddItem( StartingPlanetIndex );
			// The count and names come from the faction's current field definitions, but the
			// reader takes the pairs as written, so stored keys can include fields no longer
			// defined.
			Buffer.AddItem( FactionData.CustomFields.Count );
			for ( int i = 0; i < FactionData.CustomFields.Count; i++ )
			{
				DataForFaction_CustomFieldDefinition field = FactionData.CustomFields[i];
				Buffer.AddItem( field.InternalName );
				Buffer.AddItem( CustomFieldValues[field.InternalName] );
			}
			// Controlling player accounts are written only for network buffers, so disk saves
			// never store them, and the reader skips them on the same flag.
			if ( Buffer.IsNetworkInsteadOfDisk )
			{
				Buffer.AddItem( ControlledByPlayerAccounts_OnlyUseInLobby.Count );
				for ( int i = 0; i < ControlledByPlayerAccounts_OnlyUseInLobby.Count; i++ )
					Buffer.AddItem( ControlledByPlayerAccounts_OnlyUseInLobby[i] );
			}
			Buffer.AddItem( MustBeAwakenedByPlayer );
		}

		/// <summary>
		/// Fields added in later versions are read only when the saving version is new enough, so
		/// older saves still line up; anything absent keeps its default or gets a fallback.
		/// </summary>
		public static ConfigurationForFaction DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
		{
			ConfigurationForFaction result = new ConfigurationForFaction();
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 879 ) )
				result.LookupNameForTutorialsAndSuch = Buffer.ReadString();
			result.FactionData = SpecialFactionDataTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser" );
			result.ChosenCenterColor = TeamColorDefinitionTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser" );
			result.ChosenBorderColor = TeamColorDefinitionTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser" );
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 859 ) )
				result.InitialFleet = FleetDesignTemplateTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser" );
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 868 ) )
				result.InitialBattlestation = FleetDesignTemplateTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser");
			else
				result.InitialBattlestation = FleetDesignTemplateTable.InitialPlayerBattlestations[Engine_Universal.PermanentQualityRandom.Next( 0, FleetDesignTemplateTable.InitialPlayerBattlestations.Count )]; // always pick at random for initial.  That way if the player doesn't interact with the dropdown it still xisn't always pre-sekted
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 871 ) )
				result.InitialSupportFleet = FleetDesignTemplateTable.Instance.DeserializeByInternalName( Buffer, "FactionConfigDeser");
			else
				result.InitialSupportFleet = FleetDesignTemplateTable.InitialPlayerSupportFleets[Engine_Universal.PermanentQualityRandom.Next( 0, FleetDesignTemplateTable.InitialPlayerSupportFleets.Count )]; // always pick at random for initial.  That way if the player doesn't interact with the dropdown it still xisn't always pre-sekted
			result.AllowRemoval = Buffer.ReadBool();
			result.StartingPlanetIndex = Buffer.ReadInt32();
			int count = Buffer.ReadInt32();
			for ( int i = 0 ; i < count; i++ )
			{
				result.CustomFieldValues[Buffer.ReadString()] = Buffer.ReadString();
			}
			// Saves older than 0.862 hold one extra bool at this spot; it is read and thrown away
			// only to keep the following reads aligned.
			if ( Buffer.FromGameVersion.GetLessThan( 0, 862 ) )
				Buffer.ReadBool(); //was Can Win

			if ( Buffer.IsNetworkInsteadOfDisk )
			{
				count = Buffer.ReadInt32();
				for ( int i = 0; i < count; i++ )
					result.ControlledByPlayerAccounts_OnlyUseInLobby.Add( Buffer.ReadInt32() );
			}
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 880 ) )
				result.MustBeAwakenedByPlayer = Buffer.ReadBool();
			return result;
		}

		/// <summary>
		/// Returns the stored value first, then the field definition's default, and null when the
		/// faction has no field by that name.
		/// </summary>
		public string GetValueForCustomFieldOrDefaultValue( string CustomFieldName )
		{
			if ( CustomFieldValues.GetHasKey( CustomFieldName ) )
				return CustomFieldValues[CustomFieldName];

			//now try as a fallsback
			for ( int i = 0; i < FactionData.CustomFields.Count; i++ )
			{
				DataForFaction_CustomFieldDefinition field = FactionData.CustomFields[i];
				if ( field.InternalName == CustomFieldName )
					return field.GetDefaultValueOfWhateverSort();
			}
			return null;
		}

		/// <summary>
		/// Copies references to the shared table data rather than the data itself; only the custom
		/// values and the player list belong to the copy.
		/// </summary>
		public ConfigurationForFaction GetCopy()
		{
			ConfigurationForFaction result = new ConfigurationForFaction();
			result.LookupNameForTutorialsAndSuch = this.LookupNameForTutorialsAndSuch;
			result.FactionData = this.FactionData;
			result.ChosenCenterColor = this.ChosenCenterColor;
			result.ChosenBorderColor = this.ChosenBorderColor;
			result.AllowRemoval = this.AllowRemoval;
			result.MustBeAwakenedByPlayer = this.MustBeAwakenedByPlayer;
			result.StartingPlanetIndex = this.StartingPlanetIndex;
			result.InitialFleet = this.InitialFleet;
			result.InitialBattlestation = this.InitialBattlestation;
			result.InitialSupportFleet = this.InitialSupportFleet;
			for ( int i = 0; i < this.FactionData.CustomFields.Count; i++ )
			{
				DataForFaction_CustomFieldDefinition field = this.FactionData.CustomFields[i];
				result.CustomFieldValues[field.InternalName] = this.CustomFieldValues[field.InternalName];
			}
			// The new object's list is already empty, so this only guards against a non-empty
			// default.
			result.ControlledByPlayerAccounts_OnlyUseInLobby.Clear();
			if ( this.ControlledByPlayerAccounts_OnlyUseInLobby.Count > 0 )
				result.ControlledByPlayerAccounts_OnlyUseInLobby.AddRange( this.ControlledByPlayerAccounts_OnlyUseInLobby );
			return result;
		}

		/// <summary>
		/// The colour tag wraps only the faction name line, and only when asked, so plain text
		/// output carries no markup.
		/// </summary>
		public void WriteDetailsToStringBuilder(StringBuilder builder, bool IncludeColors)
		{
			if ( IncludeColors )
				builder.Append( "<color=#c1fdaa>" );
			builder.Append( "FactionData: " ).Append( this.FactionData == null ? "null" : this.FactionData.InternalName ).Append( "\n" );
			if ( IncludeColors )
				builder.Append( "</color>" );
			builder.Append( "LookupNameForTutorialsAndSuch: " ).Append( this.LookupNameForTutorialsAndSuch == null ? "null" : this.LookupNameForTutorialsAndSuch ).Append( "\n" );
			builder.Append( "ChosenCenterColor: " ).Append( this.ChosenCenterColor == null ? "null" : this.ChosenCenterColor.InternalName ).Append( "\n" );
			builder.Append( "ChosenBorderColor: " ).Append( this.ChosenBorderColor == null ? "null" : this.ChosenBorderColor.InternalName ).Append( "\n" );
			builder.Append( "InitialFleet: " ).Append( this.InitialFleet == null ? "null" : this.InitialFleet.InternalName ).Append( "\n" );
			builder.Append( "InitialBattlestation: " ).Append( this.InitialBattlestation == null ? "null" : this.InitialBattlestation.InternalName ).Append( "\n" );
			builder.Append( "InitialSupportFleet: " ).Append( this.InitialSupportFleet == null ? "null" : this.InitialSupportFleet.InternalName ).Append( "\n" );
			builder.Append( "AllowRemoval: " ).Append( this.AllowRemoval ).Append( "\n" );
			builder.Append( "StartingPlanetIndex: " ).Append( this.StartingPlanetIndex ).Append( "\n" );
			builder.Append( "ControlledByPlayerAccounts_OnlyUseInLobby: " );
			if ( this.ControlledByPlayerAccounts_OnlyUseInLobby.Count == 0 )
				builder.Append( "None" );
			for ( int i = 0; i < ControlledByPlayerAccounts_OnlyUseInLobby.Count; i++ )
			{
				if ( i > 0 )
					builder.Append( ", " );
				builder.Append( ControlledByPlayerAccounts_OnlyUseInLobby[i] );
			}
			builder.Append( "\n" );
			builder.Append( "CustomFieldValues: " );
			int count = CustomFieldValues.GetPairCount();
			if ( count == 0 )
				builder.Append( "None" );
			for ( int i = 0; i < count; i++ )
			{
				ZenmevelSparseLookupPair<string,string> pair = this.CustomFieldValues.GetPairByIndex( i );
				if ( i > 0 )
					builder.Append( ",   " );
				builder.Append( pair.Key );
				builder.Append( " - '" );
				builder.Append( pair.Value );
				builder.Append( "'" );
			}
			builder.Append( "\n" );
		}

		/// <summary>
		/// Order in the setup list decides which AI counts as first; only that AI pushes its
		/// colours onto factions marked to take the first AI's colours.
		/// </summary>
		public void SyncTeamColorToAndFromOthersIfNeeded( WorldSetup SetupToUse, int IndexOfMyselfInSetup )
		{
			//check to see if we might need to use the first AI colors
			bool needsToTakeCenterColorOfFirstAIFaction = false;
			if ( this.FactionData.Type == FactionType.AI )
			{
				needsToTakeCenterColorOfFirstAIFaction = true;
				for ( int i = 0 ; i < SetupToUse.FactionConfigurations.Count; i++ )
				{
					ConfigurationForFaction config = SetupToUse.FactionConfigurations[i];
					if ( config == null )
						continue;
					// Reaching ourselves before any other AI means this faction is the first AI.
					if ( config == this ) //we went down before finding another, so take no action
						break;
					// An earlier AI exists, so this one is not first and changes nothing.
					if ( config.FactionData.Type == FactionType.AI ) //did not reach us first, so take no action
					{
						needsToTakeCenterColorOfFirstAIFaction = false;
						break;
					}
				}
				if ( !needsToTakeCenterColorOfFirstAIFaction )
				{
					return;
				}
			}

			//if we get here, we're not an AI, or we are the first AI.. so scan down the list and set any that
			//need to match
			for ( int i = 0 ; i < SetupToUse.FactionConfigurations.Count; i++ )
			{
				ConfigurationForFaction config = SetupToUse.FactionConfigurations[i];
				if ( config == null || config == this )
					continue;
				if ( needsToTakeCenterColorOfFirstAIFaction )
				{
					if ( config.FactionData != null && config.FactionData.TakesOnColorOfTheFirstAIFaction )
					{
						config.ChosenCenterColor = this.ChosenCenterColor;
						config.ChosenBorderColor = this.ChosenBorderColor;
					}
					continue;
				}
			}

			if ( this.FactionData != null )
			{
				// Walks back from our own index so the nearest earlier AI wins; with no earlier AI
				// the centre colour is left unchanged.
				if ( this.FactionData.TakesOnCenterColorOfThePrecedingAIFaction ) //need to go backwards!
				{
					for ( int i = IndexOfMyselfInSetup - 1; i >= 0; i-- )
					{
						ConfigurationForFaction config = SetupToUse.FactionConfigurations[i];
						if ( config == null || config == this )
							continue;
						if ( config.FactionData.Type == FactionType.AI ) //set it and bail
						{
							this.ChosenCenterColor = config.ChosenCenterColor;
							break;
						}
					}
				}
			}
		}
	}
}
