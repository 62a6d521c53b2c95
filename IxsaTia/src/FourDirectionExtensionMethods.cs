namespace IxsaTia
{
    /// <summary>
    /// Directions turn clockwise North, East, South, West; any value outside those four is returned
    /// unchanged.
    /// </summary>
    public static class FourDirectionExtensionMethods
    {
        /// <summary>
        /// This will return the direction that is opposite of the one provided.
        /// </summary>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static FourDirection GetOpposite( this FourDirection Direction )
        {
            switch ( Direction )
            {
                case FourDirection.North:
                    return FourDirection.South;
                case FourDirection.East:
                    return FourDirection.West;
                case FourDirection.South:
                    return FourDirection.North;
                case FourDirection.West:
                    return FourDirection.East;
                default: return Direction;
            }
        }

        /// <summary>
        /// This will return the direction that is the right angle of the one provided.
        /// </summary>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static FourDirection GetDirectionAt90Degrees( this FourDirection Direction )
        {
            switch ( Direction )
            {
                case FourDirection.North:
                    return FourDirection.East;
                case FourDirection.East:
                    return FourDirection.South;
                case FourDirection.South:
                    return FourDirection.West;
                case FourDirection.West:
                    return FourDirection.North;
                default: return Direction;
            }
        }

        /// <summary>
        /// This will return the direction that is the left angle of the one provided.
        /// </summary>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static FourDirection GetDirectionAt270Degrees( this FourDirection Direction )
        {
            switch ( Direction )
            {
                case FourDirection.North:
                    return FourDirection.West;
                case FourDirection.East:
                    return FourDirection.North;
                case FourDirection.South:
                    return FourDirection.East;
                case FourDirection.West:
                    return FourDirection.South;
                default: return Direction;
            }
        }

        /// <summary>
        /// This will return true if the direction that is provided is vertical.
        /// This means it is either North or South.
        /// </summary>
        /// <param name="Direction"></param>
        /// <returns></returns>
        public static bool GetIsVertical( this FourDirection Direction )
        {
            // East, West and any other value count as not vertical.
            switch ( Direction )
            {
                case FourDirection.North:
                case FourDirection.South:
                    return true;
                default: return false;
            }
        }
    }
}
