/*
 * Checks FInt's arithmetic, rounding, text output and XML parsing by comparing RawValue, the value
 * in thousandths, against worked results.
 */
using System.Collections.Generic;
using System.Xml;
using IxsaTia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FInt is 1/1000 fixed point: sim math truncates toward zero, GetNearestIntPreferringHigher
    /// rounds halves up, and XML text with up to three decimals parses exactly.
    /// </summary>
    public class FIntTests
    {
        /// <summary>
        /// The sign comes from Whole, or from Thousandths when Whole is 0: F(-1, 500) is -1.5 and
        /// F(0, -250) is -0.25.
        /// </summary>
        private static FInt F( int Whole, int Thousandths )
        {
            return FInt.FromParts( Whole, Thousandths );
        }

        [Fact]
        public void MultiplicationIsExactToAThousandthAndTruncatesTowardZero()
        {
            // 1500 × 1500 / 1000 = 2250, which is 2.25.
            Assert.Equal( 2250L, ( F( 1, 500 ) * F( 1, 500 ) ).RawValue );
            Assert.Equal( -2250L, ( F( -1, 500 ) * F( 1, 500 ) ).RawValue );
            Assert.Equal( 1002L, ( F( 1, 1 ) * F( 1, 1 ) ).RawValue ); //1.002001
            // 0.001 × 0.5 is 0.0005; truncation gives 0, and the negative case below also gives 0,
            // not -0.001.
            Assert.Equal( 0L, ( F( 0, 1 ) * F( 0, 500 ) ).RawValue );
            Assert.Equal( 0L, ( F( 0, -1 ) * F( 0, 500 ) ).RawValue );
            // Multiplying by an int scales the raw value directly: 333 × 3 = 999.
            Assert.Equal( 999L, ( F( 0, 333 ) * 3 ).RawValue );
            Assert.Equal( -999L, ( 3 * F( 0, -333 ) ).RawValue );
            //the int form does not scale the int first, so this stays inside a long
            Assert.Equal( 4000000000000000000L, ( (FInt)1000000000 * 4000000 ).RawValue );
        }

        [Fact]
        public void DivisionTruncatesTowardZero()
        {
            // 1000 × 1000 / 3000 = 333.33..., which truncates to 333; the negative case gives
            // -333.
            Assert.Equal( 333L, ( (FInt)1 / (FInt)3 ).RawValue );
            Assert.Equal( -333L, ( (FInt)( -1 ) / (FInt)3 ).RawValue );
            Assert.Equal( 4000L, ( (FInt)2 / F( 0, 500 ) ).RawValue );
            // An int divisor divides the raw value: 10000 / 4 = 2500.
            Assert.Equal( 2500L, ( (FInt)10 / 4 ).RawValue );
            // -7 / 4 is -1.75, which truncates toward zero to -1.
            Assert.Equal( -1L, ( F( 0, -7 ) / 4 ).RawValue );
        }

        [Fact]
        public void IntValueTruncatesAndGetNearestIntPrefersHigher()
        {
            Assert.Equal( 1, F( 1, 999 ).IntValue );
            Assert.Equal( -1, F( -1, 999 ).IntValue );
            Assert.Equal( -1, (int)F( -1, 999 ) );

            Assert.Equal( 3, F( 2, 500 ).GetNearestIntPreferringHigher() );
            Assert.Equal( 2, F( 2, 499 ).GetNearestIntPreferringHigher() );
            // A half rounds toward positive infinity: -2.5 gives -2, while -2.501 goes to -3.
            Assert.Equal( -2, F( -2, 500 ).GetNearestIntPreferringHigher() );
            Assert.Equal( -3, F( -2, 501 ).GetNearestIntPreferringHigher() );
            Assert.Equal( 0, F( 0, -400 ).GetNearestIntPreferringHigher() );
            Assert.Equal( -1, F( 0, -600 ).GetNearestIntPreferringHigher() );
        }

        [Fact]
        public void IntsMixWithFIntsAsWholeNumbers()
        {
            // An int converts implicitly as a whole number, 7 becoming raw 7000.
            FInt seven = 7;
            Assert.Equal( 7000L, seven.RawValue );
            Assert.True( seven > 6 && seven < 8 && seven == 7 && seven != 6 );
            Assert.True( 6 < seven && seven <= 7 );
            Assert.Equal( 5500L, ( seven - F( 1, 500 ) ).RawValue );
            Assert.Equal( -500L, ( 1 - F( 1, 500 ) ).RawValue );
            Assert.Equal( 1500L, F( -1, 500 ).Abs().RawValue );
            // The smallest step is one raw unit, 0.001.
            Assert.Equal( 1L, FInt.Smallest.RawValue );
        }

        [Fact]
        public void ReadableStringDropsTrailingZeros()
        {
            Assert.Equal( "1.5", F( 1, 500 ).ReadableString );
            Assert.Equal( "-0.25", F( 0, -250 ).ReadableString );
            Assert.Equal( "-12.005", F( -12, 5 ).ReadableString );
            Assert.Equal( "2", ( (FInt)2 ).ReadableString );
            Assert.Equal( "0", FInt.Zero.ToString() );
        }

        [Fact]
        public void NonSimConversionsRoundToTheNearestThousandth()
        {
            //0.7f is 0.69999998..., which truncation would turn into 0.699
            Assert.Equal( 700L, FInt.CreateFromDoubleNonSim( 0.7f ).RawValue );
            // Rounding works the same way for negatives, so -0.7f is not turned into -0.699.
            Assert.Equal( -700L, FInt.CreateFromDoubleNonSim( -0.7f ).RawValue );
            Assert.Equal( 1.25, F( 1, 250 ).ToDoubleNonSim() );
            Assert.Equal( -0.5f, F( 0, -500 ).ToFloatNonSim() );
        }

        [Fact]
        public void XmlTextParsesExactly()
        {
            XmlDocument document = new XmlDocument();
            // In "0.05" the digits after the point are read as hundredths, giving raw 50, not 5.
            document.LoadXml( "<row a=\"1.5\" b=\"-1.5\" c=\"-0.25\" d=\"0.05\" e=\"3\" f=\"2.125\" list=\"0.9,-0.001,10\" />" );
            ZenmevelXMLElement element = ZenmevelXMLElement.GetFor( document.DocumentElement );

            Assert.Equal( 1500L, element.GetFInt( "a" ).RawValue );
            Assert.Equal( -1500L, element.GetFInt( "b" ).RawValue );
            Assert.Equal( -250L, element.GetFInt( "c" ).RawValue );
            Assert.Equal( 50L, element.GetFInt( "d" ).RawValue );
            Assert.Equal( 3000L, element.GetFInt( "e" ).RawValue );
            Assert.Equal( 2125L, element.GetFInt( "f" ).RawValue );

            List<FInt> list = new List<FInt>();
            element.FillList( "list", list, true, true );
            // "10" in the list becomes 10000, a whole number like attribute e.
            Assert.Equal( new long[] { 900, -1, 10000 }, list.ConvertAll( x => x.RawValue ) );
        }
    }
}
