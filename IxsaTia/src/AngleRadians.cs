/*
 * Holds a float angle in radians, with conversion to AngleDegrees, sine and cosine through
 * UnityEngine.Mathf, serialization as an FInt, and equality and shortest-turn helpers. Only Add
 * wraps its result into [0, Mat.TwoPI); Create and the multiply operators store the raw value, so
 * an instance can hold a negative or larger angle until it is added to or converted to degrees,
 * where AngleDegrees.Create wraps it.
 */
using System;

using UnityEngine;

namespace IxsaTia
{
    //this is a limited angle class... it has some of the huge number of methods that the angledegrees one has,
    //just for the most common situations that use a radian-based angle
    public struct AngleRadians
    {//must be in radians
        public static readonly float MaxValue = Mat.TwoPI;
        public static readonly AngleRadians MaxAngle = Create(MaxValue);

        #region Instance Data
        private float Angle;
        #endregion

        #region Creation
        /// <summary>
        /// Stores the value as given, so Create(-1.57f) keeps -1.57 rather than about 4.71.
        /// </summary>
        public static AngleRadians Create(float Angle) {
            AngleRadians lNew = new AngleRadians();
            lNew.Angle = Angle;

            return lNew;
        }
        /// <summary>
        /// Each loop pass adds or subtracts one full turn, so a sum of 7.0 becomes about 0.717.
        /// </summary>
        public AngleRadians Add(AngleRadians Other) {
            AngleRadians lNew = this;
            lNew.Angle += Other.Angle;//add that to it
            //mod the angle until it falls in the appropriate range
            while (lNew.Angle < 0)
                lNew.Angle += MaxValue;
            while (lNew.Angle >= MaxValue)
                lNew.Angle -= MaxValue;
            return lNew;
        }
        #endregion

        #region Instance Methods
        public AngleDegrees ToDegrees() {
            // AngleDegrees.Create wraps the converted value, so -PI/2 comes out as 270.
            return AngleDegrees.Create(Angle * (180f / Mat.PI));
        }
        #region Mathematics Methods
        public float Cos() {
            return Mathf.Cos(Angle);
        }
        public float Sin() {
            return Mathf.Sin(Angle);
        }
        #endregion
        #region Serialization
        /// <summary>
        /// DeserializeFrom reads back exactly the one FInt written here, so both must stay in step.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer) {
            Buffer.AddItem(FInt.CreateFromDoubleNonSim(Angle));
        }
        public static AngleRadians DeserializeFrom(ZenmevelDeserializationBuffer Buffer) {
            return AngleRadians.Create(Buffer.ReadFInt().ToFloatNonSim());
        }
        #endregion
        #endregion

        #region Static Methods
        #region Operators And Such
        public static bool operator ==(AngleRadians one, AngleRadians other) {
            return one.Angle == other.Angle;
        }
        public static bool operator !=(AngleRadians one, AngleRadians other) {
            return !(one.Angle == other.Angle);
        }
        /// <summary>
        /// Scaling does not wrap: PI times 4 stays 4PI until it goes through Add or ToDegrees.
        /// </summary>
        public static AngleRadians operator *(AngleRadians one, float multiplier) {
            return AngleRadians.Create(one.Angle * multiplier);
        }
        public static AngleRadians operator *(AngleRadians one, int multiplier) {
            return AngleRadians.Create(one.Angle * multiplier);
        }
        public override bool Equals(object obj) {
            if (!(obj is AngleRadians)) return false;

            return Angle.Equals(((AngleRadians)obj).Angle);
        }
        public bool Equals(AngleRadians obj) {
            return Angle.Equals(obj.Angle);
        }
        public override int GetHashCode() {
            return Angle.GetHashCode();
        }
        public bool GetIsZero() {
            return Angle == 0;
        }
        //negative results means that you should add that angle to this one to reach
        //equivalency with the passed in angle
        public AngleRadians GetDeltaNeededToGetToOther(AngleRadians Other) {
            // Assumes both angles lie in [0, Mat.TwoPI). It measures the gap each way round and
            // returns the shorter one, positive for the counter direction and negative for
            // clockwise, with ties going counter.
            float lCounter, lClockwise;
            if (Angle <= Other.Angle) {
                lCounter = Other.Angle - Angle;
                lClockwise = Angle + (MaxValue - Other.Angle);
            } else {
                lCounter = (MaxValue - Angle) + Other.Angle;
                lClockwise = Angle - Other.Angle;
            }
            // Example: from 0.5 to 6.0, lCounter is 5.5 and lClockwise is about 0.783, so the
            // result is about -0.783.
            if (Mat.Abs(lCounter) <= Mat.Abs(lClockwise))
                return AngleRadians.Create(lCounter);
            else
                return AngleRadians.Create(-lClockwise);
        }
        public NonSimAngleRadians ToNonSim() {
            return NonSimAngleRadians.Create(Angle);
        }
        public override string ToString() {
            return Angle.ToString("0.##");
        }
        #endregion
        #endregion
    }
}
