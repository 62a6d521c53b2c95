using System;

using UnityEngine;

namespace IxsaTia
{
    //this is a limited angle class... it has some of the huge number of methods that the angledegrees one has,
    //just for the most common situations that use a radian-based angle
    //this is the NON-SIM version of the AngleRadians class, so it uses doubles and not FInt!
    public struct NonSimAngleRadians
    {//must be in radians
        /// <summary>
        /// 2π in double precision.
        /// </summary>
        public const double MaxValue = 6.283185307179586;
        public static readonly NonSimAngleRadians MaxAngle = Create(MaxValue);

        #region Instance Data
        private double Angle;
        #endregion

        #region Creation
        /// <summary>
        /// No wrapping; atan2 results in (-π, π] are kept as they are.
        /// </summary>
        public static NonSimAngleRadians Create(double Angle) {
            NonSimAngleRadians lNew = new NonSimAngleRadians();
            lNew.Angle = Angle;

            return lNew;
        }
        public NonSimAngleRadians Add(NonSimAngleRadians Other) {
            NonSimAngleRadians lNew = this;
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
        public NonSimAngleDegrees ToDegrees() {
            return NonSimAngleDegrees.Create(Angle * 57.29577951308232 /* 180 / Math.PI */);
        }
        #region Mathematics Methods
        public double Cos() {
            return Math.Cos(Angle);
        }
        public double Sin() {
            return Math.Sin(Angle);
        }
        #endregion
        #endregion

        #region Static Methods
        #region Operators And Such
        public static bool operator ==(NonSimAngleRadians one, NonSimAngleRadians other) {
            return one.Angle == other.Angle;
        }
        public static bool operator !=(NonSimAngleRadians one, NonSimAngleRadians other) {
            return !(one.Angle == other.Angle);
        }
        public static NonSimAngleRadians operator *(NonSimAngleRadians one, double multiplier) {
            return NonSimAngleRadians.Create(one.Angle * multiplier);
        }
        public override bool Equals(object obj) {
            if (!(obj is NonSimAngleRadians)) return false;

            return Angle.Equals(((NonSimAngleRadians)obj).Angle);
        }
        public override int GetHashCode() {
            return Angle.GetHashCode();
        }
        public bool GetIsZero() {
            return Angle == 0;
        }
        //negative results means that you should add that angle to this one to reach
        //equivalency with the passed in angle
        public NonSimAngleRadians GetDeltaNeededToGetToOther(NonSimAngleRadians Other) {
            double lCounter, lClockwise;
            if (Angle <= Other.Angle) {
                lCounter = Other.Angle - Angle;
                lClockwise = Angle + (MaxValue - Other.Angle);
            } else {
                lCounter = (MaxValue - Angle) + Other.Angle;
                lClockwise = Angle - Other.Angle;
            }
            if (Mat.Abs(lCounter) <= Mat.Abs(lClockwise))
                return NonSimAngleRadians.Create(lCounter);
            else
                return NonSimAngleRadians.Create(-lClockwise);
        }
        /// <summary>
        /// Compares raw stored values with no wrapping, so -0.1 is less than 6.2 even though they
        /// are nearly the same direction.
        /// </summary>
        public bool Raw_GetIsGreaterThan(NonSimAngleRadians Other) {
            return Angle > Other.Angle;
        }
        public override string ToString() {
            return Angle.ToString();
        }
        #endregion
        #endregion
    }
}
