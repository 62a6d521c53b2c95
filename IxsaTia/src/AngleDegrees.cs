using System;
using System.Linq;

namespace IxsaTia
{
    //this is a pretty main class. Its accuracy is to two decimal places
    //it has a glyph of all of the math-related functions as well
    public struct AngleDegrees : IComparable
    {
        //must be defined in degrees. Keeping it as a float here since the Unity math library uses floats for its degree stuff, so its easier to keep everything consistent with floats
        public static readonly float MaxValue = 360f;
        /// <summary>
        /// Create wraps 360 down to 0, so MaxAngle holds 0, not 360.
        /// </summary>
        public static readonly AngleDegrees MaxAngle = Create(MaxValue);
        private static readonly float HalfValue = 180f;

        #region Instance Data
        private float Angle;
        #endregion

        #region Creation
        /// <summary>
        /// Normalises the angle into [0, 360) by repeated steps. Example: -30 gives 330 and 725
        /// gives 5. Very large inputs loop many times, and NaN passes through unchanged.
        /// </summary>
        public static AngleDegrees Create(float Angle) {
            AngleDegrees lNew = new AngleDegrees();
            lNew.Angle = Angle;
            //mod the angle until it falls in the appropriate range
            while (lNew.Angle < 0)
                lNew.Angle += MaxValue;
            while (lNew.Angle >= MaxValue)
                lNew.Angle -= MaxValue;

            return lNew;
        }
        public AngleDegrees Add(AngleDegrees Other) {
            AngleDegrees lNew = this;
            lNew.Angle += Other.Angle;//add that to it
            //mod the angle until it falls in the appropriate range
            while (lNew.Angle < 0)
                lNew.Angle += MaxValue;
            while (lNew.Angle >= MaxValue)
                lNew.Angle -= MaxValue;
            return lNew;
        }
        public AngleDegrees Add(float Other) {
            AngleDegrees lNew = this;
            lNew.Angle += Other;//add that to it
            //mod the angle until it falls in the appropriate range
            while (lNew.Angle < 0)
                lNew.Angle += MaxValue;
            while (lNew.Angle >= MaxValue)
                lNew.Angle -= MaxValue;
            return lNew;
        }
        #endregion

        #region Instance Methods
        public AngleRadians ToRadians() {
            // Mat.PIOver180 converts degrees to radians, e.g. 90 gives about 1.5708.
            return AngleRadians.Create(Angle * Mat.PIOver180);
        }

        public float Cos() {
            return this.ToRadians().Cos();
        }
        public float Sin() {
            return this.ToRadians().Sin();
        }

        public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
            // Stored as an FInt, so a round trip can lose precision. DeserializeFrom normalises
            // again.
            Buffer.AddItem(FInt.CreateFromDoubleNonSim(Angle));
        }
        public static AngleDegrees DeserializeFrom(ZenmevelDeserializationBuffer Buffer) {
            return AngleDegrees.Create(Buffer.ReadFInt().ToFloatNonSim());
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// Exact float equality. Angles that differ only by rounding compare unequal.
        /// </summary>
        public static bool operator ==(AngleDegrees one, AngleDegrees other) {
            return one.Angle == other.Angle;
        }
        public static bool operator !=(AngleDegrees one, AngleDegrees other) {
            return !(one.Angle == other.Angle);
        }
        public static AngleDegrees operator +(AngleDegrees one, AngleDegrees other) {
            return AngleDegrees.Create(one.Angle + other.Angle);
        }
        public static AngleDegrees operator +(AngleDegrees one, float other) {
            return AngleDegrees.Create(one.Angle + other);
        }
        public static AngleDegrees operator -(AngleDegrees one, AngleDegrees other) {
            return AngleDegrees.Create(one.Angle - other.Angle);
        }
        public static AngleDegrees operator -(AngleDegrees one, float other) {
            return AngleDegrees.Create(one.Angle - other);
        }
        public static AngleDegrees operator -(AngleDegrees one) {
            return AngleDegrees.Create(-one.Angle);
        }
        public static AngleDegrees operator *(AngleDegrees one, float multiplier) {
            return AngleDegrees.Create(one.Angle * multiplier);
        }
        public static AngleDegrees operator *(AngleDegrees one, int multiplier) {
            return AngleDegrees.Create(one.Angle * multiplier);
        }
        public static AngleDegrees operator /(AngleDegrees one, float divisor) {
            return AngleDegrees.Create(one.Angle / divisor);
        }
        public static AngleDegrees operator /(AngleDegrees one, int divisor) {
            return AngleDegrees.Create(one.Angle / divisor);
        }
        /// <summary>
        /// 180 degrees away, wrapped. Example: 270 gives 90.
        /// </summary>
        public AngleDegrees GetOpposite() {
            return Add(AngleDegrees.Create(HalfValue));
        }
        public bool GetIsZero() {
            return Angle == 0;
        }
        public override bool Equals(object obj) {
            if (!(obj is AngleDegrees)) return false;

            return Angle.Equals(((AngleDegrees)obj).Angle);
        }
        public bool Equals(AngleDegrees obj) {
            return Angle.Equals(obj.Angle);
        }
        public override int GetHashCode() {
            return Angle.GetHashCode();
        }
        //negative results means that you should add that angle to this one to reach
        //equivalency with the passed in angle
        public AngleDegrees GetDeltaNeededToGetToOther(AngleDegrees Other) {
            float lCounter, lClockwise;
            if (Angle <= Other.Angle) {
                lCounter = Other.Angle - Angle;
                lClockwise = Angle + (MaxValue - Other.Angle);
            } else {
                lCounter = (MaxValue - Angle) + Other.Angle;
                lClockwise = Angle - Other.Angle;
            }
            // On a tie at exactly 180 apart, the counter-clockwise direction wins.
            if (Mat.Abs(lCounter) <= Mat.Abs(lClockwise))
                return AngleDegrees.Create(lCounter);
            else
                return AngleDegrees.Create(-lClockwise);
        }

        //Use this if you only care about whether they're far away or not, not about direction.
        public float GetAbsoluteDeltaNeededToGetToOther(AngleDegrees Other) {
            float lCounter, lClockwise;
            if (Angle <= Other.Angle) {
                lCounter = Other.Angle - Angle;
                lClockwise = Angle + (MaxValue - Other.Angle);
            } else {
                lCounter = (MaxValue - Angle) + Other.Angle;
                lClockwise = Angle - Other.Angle;
            }
            if (Mat.Abs(lCounter) <= Mat.Abs(lClockwise))
                return lCounter < 0 ? -lCounter : lCounter;
            else
                return lClockwise < 0 ? -lClockwise : lClockwise;
        }

        //note that this DOES handle cases where the beginning is a higher number than the ending, and vice versa
        public bool GetIsBetween(AngleDegrees BeginAngle, AngleDegrees EndAngle) {
            float lTotalRange = BeginAngle.GetAbsoluteDeltaNeededToGetToOther(EndAngle);
            float lDistanceFromBegin = this.GetAbsoluteDeltaNeededToGetToOther(BeginAngle);
            //see if our distance from the beginning is greater than the distance from beginning to ending
            if (lDistanceFromBegin > lTotalRange) return false;
            float lDistanceFromEnd = this.GetAbsoluteDeltaNeededToGetToOther(EndAngle);
            //see if our distance from the ending is greater than the distance from beginning to ending
            //if not, then we're in-between
            if (lDistanceFromEnd > lTotalRange) return false;
            return true;
        }

        public float Tofloat() {
            return Angle;
        }
        public NonSimAngleDegrees ToNonSim() {
            return NonSimAngleDegrees.Create(Angle);
        }
        public override string ToString() {
            return Angle.ToString("0.##");
        }
        /// <summary>
        /// A non-AngleDegrees object compares as equal (0) instead of throwing.
        /// </summary>
        public int CompareTo(object obj) {
            if (!(obj is AngleDegrees)) return 0;
            return Angle.CompareTo(((AngleDegrees)obj).Angle);
        }
        #endregion
    }
}
