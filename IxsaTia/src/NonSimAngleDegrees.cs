using System;

namespace IxsaTia
{
    //this is a pretty main class.
    //it has a glyph of all of the math-related functions as well
    //this is the NON-SIM version of the AngleDegrees class, so it uses doubles and not FInt!
    public struct NonSimAngleDegrees 
    {
        public const double MaxValue = 360;
        public static readonly NonSimAngleDegrees MaxAngle = Create(MaxValue);

        #region Instance Data
        private double Angle;
        #endregion

        #region Creation
        /// <summary>
        /// Does not wrap, unlike AngleDegrees.Create. Only Add normalises into [0, 360).
        /// </summary>
        public static NonSimAngleDegrees Create(double Angle) {
            NonSimAngleDegrees lNew = new NonSimAngleDegrees();
            lNew.Angle = Angle;
            return lNew;
        }
        public NonSimAngleDegrees Add( NonSimAngleDegrees Other) {
            NonSimAngleDegrees lNew = this;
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
        public NonSimAngleRadians ToRadians() {
            return NonSimAngleRadians.Create(Angle * 0.017453292519943295 /* Math.PI/180 */);
        }

        public double Cos() {
            return this.ToRadians().Cos();
        }
        public double Sin() {
            return this.ToRadians().Sin();
        }
        #endregion

        #region Static Methods
        public static bool operator ==(NonSimAngleDegrees one, NonSimAngleDegrees other) {
            return one.Angle == other.Angle;
        }
        public static bool operator !=(NonSimAngleDegrees one, NonSimAngleDegrees other) {
            return !(one.Angle == other.Angle);
        }
        public static NonSimAngleDegrees operator *(NonSimAngleDegrees one, double multiplier) {
            return NonSimAngleDegrees.Create(one.Angle * multiplier);
        }
        public static NonSimAngleDegrees operator /(NonSimAngleDegrees one, double divisor) {
            return NonSimAngleDegrees.Create(one.Angle / divisor);
        }
        public override bool Equals(object obj) {
            if (!(obj is NonSimAngleDegrees)) return false;

            return Angle.Equals(((NonSimAngleDegrees)obj).Angle);
        }
        public override int GetHashCode() {
            return Angle.GetHashCode();
        }
        public bool GetIsZero() {
            return Angle == 0;
        }
        /// <summary>
        /// Negated and cast to float. Precision is lost beyond float range and digits.
        /// </summary>
        public float GetNegatedRawAngleAsFloatForRendering() {
            return (float)-this.Angle;
        }
        //negative results means that you should add that angle to this one to reach
        //equivalency with the passed in angle
        public NonSimAngleDegrees GetDeltaNeededToGetToOther(NonSimAngleDegrees Other) {
            double lCounter, lClockwise;
            if (Angle <= Other.Angle) {
                lCounter = Other.Angle - Angle;
                lClockwise = Angle + (MaxValue - Other.Angle);
            } else {
                lCounter = (MaxValue - Angle) + Other.Angle;
                lClockwise = Angle - Other.Angle;
            }
            if (Mat.Abs(lCounter) <= Mat.Abs(lClockwise))
                return NonSimAngleDegrees.Create(lCounter);
            else
                return NonSimAngleDegrees.Create(-lClockwise);
        }
        public override string ToString() {
            return Angle.ToString();
        }
        #endregion
    }
}
