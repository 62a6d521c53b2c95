using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// This is used by the EnergyUseScroller.  It's separated here as part of our attempt to prevent garbage collection hitches.
	/// </summary>
	public class EnergyUsageData
	{
		public GameEntityTypeData TypeData;
		public int numUnits;
		public int energyConsumed;
		/// <summary>
		/// Reused per unit type so the scroller can refill entries instead of allocating new ones,
		/// keeping garbage collection low.
		/// </summary>
		public EnergyUsageData()
		{
			TypeData = null;
			numUnits = 0;
			energyConsumed = 0;
		}
		public EnergyUsageData( GameEntityTypeData typedata )
		{
			TypeData = typedata;
			numUnits = 0;
			energyConsumed = 0;
		}
	}
}
