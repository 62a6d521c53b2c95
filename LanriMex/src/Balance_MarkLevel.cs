/*
 * Holds one mark level's balance values: multipliers, a guardian count and display strings. The
 * two writer methods are meant to be called as a pair around a piece of text, and both do nothing
 * when ColorHex is empty, so a level with no color adds nothing at either end.
 */
using IxsaTia;
using System;

namespace LanriMex
{
	public class Balance_MarkLevel : IxsaTia.ZenmevelDynamicTableRow
	{
		public string Abbreviation = string.Empty;
		public int Ordinal;

		public FInt AttackMultiplier;
		public FInt SquadCapMultiplier;
		public FInt HullPointsMultiplier;
		public int PlanetDireGuardianCount;
		public FInt AIPlanetDefenseMultiplier;
		public FInt AssistRangeMultiplier;
		public FInt ShieldRadiusMultiplier;

		public string ColorHex = string.Empty;
		public string ColorHexStart = string.Empty;
		public string MapDisplay = string.Empty;
		public string MapDisplayWithColor = string.Empty;

		public Balance_MarkLevel()
		{
		}

		public void WriteStartColorHexTo(ZenmevelDoubleCharacterBuffer Buffer)
		{
			if (this.ColorHex.Length <= 0)
				return;
			Buffer.Add( this.ColorHexStart );
		}

		public void WriteEndColorHexTo(ZenmevelDoubleCharacterBuffer Buffer)
		{
			if (this.ColorHex.Length <= 0)
				return;
			// The closing tag is only written under the same ColorHex test as the opening text, so
			// every ColorHexStart written gets exactly one "</color>".
			Buffer.Add( "</color>" );
		}
	}
}
