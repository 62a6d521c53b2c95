namespace IxsaTia {
	/// <summary> Keeps track of an array with ints for the maximum amount over the course of HowManyEntries*TimeBetweenIncrements </summary>
	public class MaxIntValueOverTimeList
	{
		#region Variables and Properties
		private int[] array;
		private readonly float timeBetweenIncrements;
		private float timeRemainingForCurrent;
		private int currentIndex = 0;
		#endregion

		#region Constructors

		/// <summary> Keeps track of an array with ints for the maximum amount over the course of HowManyEntries*TimeBetweenIncrements </summary>
		public MaxIntValueOverTimeList( int NumberOfEntries, float TimeBetweenIncrements)
		{
			// Slots start at 0, so a max taken over only negative values still reports 0.
			array=new int[NumberOfEntries];
			timeBetweenIncrements = TimeBetweenIncrements;
			timeRemainingForCurrent = timeBetweenIncrements;
		}
		#endregion

		#region Methods
		/// <summary> Logs the current value into the max-per-time entry </summary>
		public void LogCurrentValue( int Value, float DeltaTime )
		{
			//Test
			if ( Value > array[ currentIndex ] )
				array[ currentIndex ] = Value;

			//Subtract
			timeRemainingForCurrent -= DeltaTime;

			//Increment index?
			if ( timeRemainingForCurrent <= 0 ) {
				//Add
				currentIndex++;

				//Test
				if ( currentIndex >= array.Length )
					currentIndex = 0; //loop

				//Reset max
				array[ currentIndex ] = Value;

				//loop
				timeRemainingForCurrent = timeBetweenIncrements;
			}
		}

		/// <summary> Loops over all values and gets the max of the array </summary>
		public int GetCurrentMax()
		{
			// The result is never below 0, because max starts there.
			int max = 0;
			int val;
			for(int i=0;i<array.Length;i++) {
				val = array[i];
				if ( val > max )
					max = val;
			}

			return max;
		}

		#endregion
	}
}
