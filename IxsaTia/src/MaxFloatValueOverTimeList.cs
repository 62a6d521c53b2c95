namespace IxsaTia {
	/// <summary> Keeps track of an array with floats for the maximum amount over the course of HowManyEntries*TimeBetweenIncrements </summary>
	public class MaxFloatValueOverTimeList
	{
		#region Variables and Properties
		private float[] array;
		private readonly float timeBetweenIncrements;
		private float timeRemainingForCurrent;
		private int currentIndex = 0;
		#endregion

		#region Constructors

		/// <summary> Keeps track of an array with floats for the maximum amount over the course of HowManyEntries*TimeBetweenIncrements </summary>
		public MaxFloatValueOverTimeList( int NumberOfEntries, float TimeBetweenIncrements)
		{
			// Slots start at 0, so a max taken over only negative values still reports 0.
			array=new float[NumberOfEntries];
			timeBetweenIncrements = TimeBetweenIncrements;
			timeRemainingForCurrent = timeBetweenIncrements;
		}
		#endregion

		#region Methods
		/// <summary> Logs the current value into the max-per-time entry </summary>
		public void LogCurrentValue( float Value, float DeltaTime )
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
		public float GetCurrentMax()
		{
			// The result is never below 0, because max starts there.
			float max = 0;
			float val;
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
