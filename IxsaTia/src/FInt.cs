using System;
using System.Globalization;

namespace IxsaTia
{
    /// <summary>
    /// The fixed-point number of the simulation. All of its sim math is integer math on a long
    /// raw value, so every machine gets the same result from the same inputs; only the members
    /// named NonSim touch floating point, and those are for display and for non-sim conversion.
    /// Division and multiplication truncate toward zero, as does IntValue; use
    /// GetNearestIntPreferringHigher to round instead.
    /// </summary>
    public struct FInt
    {
        /// <summary>
        /// Raw units per 1. This is a decimal scale of 1000 and not a power of two because the
        /// callers speak in thousandths: FromParts takes a whole part and thousandths, and the XML
        /// reader accepts up to three decimal places and refuses a fourth as not fitting, so every
        /// value written in data (0.1, 0.05, 0.85) must be exact, which a scale of 1024 would not
        /// give.
        /// </summary>
        private const long SCALE = 1000;

        /// <summary>
        /// The value times 1000, so 1.5 is 1500. This is what the serialization buffers write.
        /// </summary>
        public readonly long RawValue;

        public static readonly FInt Zero = new FInt( 0 );
        public static readonly FInt One = new FInt( SCALE );
        /// <summary>
        /// The smallest positive value, 0.001.
        /// </summary>
        public static readonly FInt Smallest = new FInt( 1 );

        private FInt( long RawValue )
        {
            this.RawValue = RawValue;
        }

        /// <summary>
        /// Used by ZenmevelDeserializationBuffer to turn a stored raw value back into a number.
        /// </summary>
        internal static FInt FromRaw( long RawValue )
        {
            return new FInt( RawValue );
        }

        /// <summary>
        /// Builds Whole plus Thousandths/1000. The sign of a non-zero Whole applies to both
        /// parts, so FromParts(-1, 500) is -1.5; for a zero Whole the sign comes from
        /// Thousandths, so FromParts(0, -500) is -0.5. This is how ZenmevelXMLElement hands over
        /// "-1.5" and "-0.5".
        /// </summary>
        public static FInt FromParts( int Whole, int Thousandths )
        {
            long raw = (long)Whole * SCALE;
            if( Whole < 0 )
                raw -= Thousandths;
            else
                raw += Thousandths;
            return new FInt( raw );
        }

        /// <summary>
        /// Rounds to the nearest thousandth, halves away from zero. Not for sim math: the result
        /// depends on floating point.
        /// </summary>
        public static FInt CreateFromDoubleNonSim( double Value )
        {
            return new FInt( (long)Math.Round( Value * SCALE, MidpointRounding.AwayFromZero ) );
        }

        /// <summary>
        /// Truncated toward zero, so 1.999 gives 1 and -1.999 gives -1.
        /// </summary>
        public int IntValue
        {
            get { return (int)( RawValue / SCALE ); }
        }

        public float ToFloatNonSim()
        {
            return (float)( (double)RawValue / SCALE );
        }

        public double ToDoubleNonSim()
        {
            return (double)RawValue / SCALE;
        }

        /// <summary>
        /// Rounds to the nearest int, and a value exactly halfway goes up: 2.5 gives 3 and -2.5
        /// gives -2.
        /// </summary>
        public int GetNearestIntPreferringHigher()
        {
            long shifted = RawValue + SCALE / 2;
            long result = shifted / SCALE;
            if( shifted % SCALE < 0 )
                result--; //division truncated toward zero, and here we need the floor
            return (int)result;
        }

        public FInt Abs()
        {
            return RawValue < 0 ? new FInt( -RawValue ) : this;
        }

        /// <summary>
        /// Up to three decimals with trailing zeros dropped, invariant culture: 1.5, -0.25, 2.
        /// </summary>
        public string ReadableString
        {
            get
            {
                long magnitude = RawValue < 0 ? -RawValue : RawValue;
                long whole = magnitude / SCALE;
                long thousandths = magnitude % SCALE;
                string result = ( RawValue < 0 ? "-" : string.Empty ) + whole.ToString( CultureInfo.InvariantCulture );
                if( thousandths == 0 )
                    return result;
                return result + "." + thousandths.ToString( "000", CultureInfo.InvariantCulture ).TrimEnd( '0' );
            }
        }

        public override string ToString()
        {
            return ReadableString;
        }

        public static implicit operator FInt( int Value )
        {
            return new FInt( Value * SCALE );
        }

        /// <summary>
        /// Same as IntValue: truncated toward zero.
        /// </summary>
        public static explicit operator int( FInt Value )
        {
            return Value.IntValue;
        }

        public static FInt operator +( FInt Left, FInt Right )
        {
            return new FInt( Left.RawValue + Right.RawValue );
        }

        public static FInt operator -( FInt Left, FInt Right )
        {
            return new FInt( Left.RawValue - Right.RawValue );
        }

        /// <summary>
        /// Truncated toward zero: 0.001 * 0.5 is 0.
        /// </summary>
        public static FInt operator *( FInt Left, FInt Right )
        {
            return new FInt( ( Left.RawValue * Right.RawValue ) / SCALE );
        }

        /// <summary>
        /// Exact; kept apart from the FInt * FInt form so an int factor is not first scaled by
        /// 1000, which would bring overflow of the long intermediate closer.
        /// </summary>
        public static FInt operator *( FInt Left, int Right )
        {
            return new FInt( Left.RawValue * Right );
        }

        public static FInt operator *( int Left, FInt Right )
        {
            return new FInt( Left * Right.RawValue );
        }

        /// <summary>
        /// Truncated toward zero: 1 / 3 is 0.333 and -1 / 3 is -0.333.
        /// </summary>
        public static FInt operator /( FInt Left, FInt Right )
        {
            return new FInt( ( Left.RawValue * SCALE ) / Right.RawValue );
        }

        public static FInt operator /( FInt Left, int Right )
        {
            return new FInt( Left.RawValue / Right );
        }

        public static bool operator ==( FInt Left, FInt Right )
        {
            return Left.RawValue == Right.RawValue;
        }

        public static bool operator !=( FInt Left, FInt Right )
        {
            return Left.RawValue != Right.RawValue;
        }

        public static bool operator <( FInt Left, FInt Right )
        {
            return Left.RawValue < Right.RawValue;
        }

        public static bool operator >( FInt Left, FInt Right )
        {
            return Left.RawValue > Right.RawValue;
        }

        public static bool operator <=( FInt Left, FInt Right )
        {
            return Left.RawValue <= Right.RawValue;
        }

        public static bool operator >=( FInt Left, FInt Right )
        {
            return Left.RawValue >= Right.RawValue;
        }
    }
}
