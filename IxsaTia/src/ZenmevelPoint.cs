/*
 * An integer grid point stored as a mutable struct, with value equality, vector-style addition and
 * subtraction, four-direction stepping, bounding rectangles, several distance measures and angle
 * queries. Angle queries apply Atan2 to the coordinate differences and pass the result to the
 * angle structs. Degree results from points are wrapped into [0, 360), but those from the Vector2
 * extensions are not. Point movement and random placement go through Mat helpers, and the
 * extension class turns Unity Vector2 values back into points by rounding.
 */
using System;
using System.Linq;

namespace IxsaTia
{
    //a point at a specific integer x,y location
    //These are not read-only, meaning that you can change X and Y if you have an instance of them. 
    public struct ZenmevelPoint
    {
        public static readonly ZenmevelPoint ZeroZeroPoint = ZenmevelPoint.Create(0, 0);
        public static readonly ZenmevelPoint OutOfRange = ZenmevelPoint.Create(242343455, 253464546);

        #region Instance Data
        /// <summary>
        /// Public mutable fields, so a copy of a point can be changed without affecting the
        /// original, which the operators and movement methods do.
        /// </summary>
        public int X, Y;
        #endregion
        #region Creation
        public static ZenmevelPoint Create(int X, int Y) {
            ZenmevelPoint lNew = new ZenmevelPoint();
            lNew.X = X;
            lNew.Y = Y;
            return lNew;
        }
        #endregion
        #region Methods
        #region Static
        #region Overloads
        /// <summary>
        /// Compares coordinates only; null and boxed values of any other type are unequal.
        /// </summary>
        public override bool Equals(object obj) {
            if ( obj == null || !(obj is ZenmevelPoint ))
                return false;
            ZenmevelPoint lPoint = (ZenmevelPoint)obj;
            return this.X == lPoint.X && this.Y == lPoint.Y;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        public static bool operator ==(ZenmevelPoint one, ZenmevelPoint other) {
            return one.X == other.X && one.Y == other.Y;
        }
        public static bool operator !=(ZenmevelPoint one, ZenmevelPoint other) {
            return one.X != other.X || one.Y != other.Y;
        }
        /// <summary>
        /// one arrives as a copy, so changing its fields leaves the caller's point untouched: (2,3)
        /// + (1,-5) gives (3,-2).
        /// </summary>
        public static ZenmevelPoint operator +(ZenmevelPoint one, ZenmevelPoint other) {
            one.X += other.X;
            one.Y += other.Y;
            return one;
        }
        public static ZenmevelPoint operator -(ZenmevelPoint one, ZenmevelPoint other) {
            one.X -= other.X;
            one.Y -= other.Y;
            return one;
        }
        #endregion
        #endregion
        #region Instance
        #region Overloads
        /// <summary>
        /// North lowers Y and South raises it, so Y grows southward. A direction outside the four
        /// cases returns the point unchanged.
        /// </summary>
        public ZenmevelPoint GetPointInDirection(FourDirection Direction, int Distance) {
            ZenmevelPoint lCopy = this;
            switch ( Direction ) {
                case FourDirection.North:
                    lCopy.Y -= Distance;
                    break;
                case FourDirection.East:
                    lCopy.X += Distance;
                    break;
                case FourDirection.South:
                    lCopy.Y += Distance;
                    break;
                case FourDirection.West:
                    lCopy.X -= Distance;
                    break;
            }
            return lCopy;
        }
        public override string ToString() {
            return "(" + X.ToString() + "," + Y.ToString() + ")";
        }
        #endregion
        #region Conversions
        public UnityEngine.Vector2 ToVector2() {
            UnityEngine.Vector2 lCopy;
            lCopy.x = X;
            lCopy.y = Y;
            return lCopy;
        }
        #endregion

        #region Rectangle Methods
        public ZenmevelRectangle GetRectangleEncapsulatingThisAnd(ZenmevelPoint Other) {
            //start by flipping the min and max by x and y, in case one is the reverse of the other
            int lXMin = Math.Min(this.X, Other.X);
            int lYMin = Math.Min(this.Y, Other.Y);
            int lXMax = Math.Max(this.X, Other.X);
            int lYMax = Math.Max(this.Y, Other.Y);
            //convert that into a rectangle
            return ZenmevelRectangle.Create(lXMin, lYMin, (lXMax - lXMin) + 1, (lYMax - lYMin) + 1);
        }
        #endregion

        #region Distance Calculation
        //Manhattan distance using the real, 0,0 being the origin
        public int GetManhattanDistanceTo(ZenmevelPoint Other) {
            // Example: from (1,2) to (4,-2) the sum is 3 + 4 = 7.
            int lDistBetweenX = X - Other.X; if (lDistBetweenX < 0) lDistBetweenX = -lDistBetweenX;
            int lDistBetweenY = Y - Other.Y; if (lDistBetweenY < 0) lDistBetweenY = -lDistBetweenY;
            return lDistBetweenX + lDistBetweenY;
        }
        /// <summary>
        /// When the flag is true it uses Mat.DistanceBetweenPointsImprecise; when false it uses
        /// Mat.ApproxDistanceBetweenPointsFast with a last argument of 0.
        /// </summary>
        public int GetDistanceTo(ZenmevelPoint Other, bool ForbidApproximationsButUseImprecise) {
            if (ForbidApproximationsButUseImprecise)
                return Mat.DistanceBetweenPointsImprecise(this, Other);
            else
                return Mat.ApproxDistanceBetweenPointsFast(this, Other, 0);
        }
        /// <summary>
        /// Returns the larger axis gap, which for (1,2) to (4,-2) is 4, and never more than the
        /// Manhattan value.
        /// </summary>
        public int GetExtremelyRoughDistanceTo(ZenmevelPoint Other) {
            int lDistBetweenX = X - Other.X; if (lDistBetweenX < 0) lDistBetweenX = -lDistBetweenX;
            int lDistBetweenY = Y - Other.Y; if (lDistBetweenY < 0) lDistBetweenY = -lDistBetweenY;
            return lDistBetweenX > lDistBetweenY ? lDistBetweenX : lDistBetweenY;
        }
        /// <summary>
        /// Square test: a point passes when both axis gaps are at most Range, so the square's
        /// corners pass even beyond Range in straight-line distance. X is tested first, so a far X
        /// skips the Y work.
        /// </summary>
        public bool GetHasAnyChanceOfBeingInRange(ZenmevelPoint Other, int Range) {
            int lDistBetweenX = X - Other.X; if (lDistBetweenX < 0) lDistBetweenX = -lDistBetweenX;
            if (lDistBetweenX > Range) return false;
            int lDistBetweenY = Y - Other.Y; if (lDistBetweenY < 0) lDistBetweenY = -lDistBetweenY;
            if (lDistBetweenY > Range) return false;
            return true; //its plausible
        }
        #endregion
        #region Angle, Point Calculation
        /// <summary>
        /// Atan2 gives radians from -PI to PI, and AngleDegrees.Create wraps the converted value,
        /// so a target straight along negative Y gives 270 rather than -90.
        /// </summary>
        public AngleDegrees GetAngleToDegrees(ZenmevelPoint Other) {
            return GetAngleToRadians(Other).ToDegrees();
        }
        /// <summary>
        /// The radians are not wrapped and can be negative. If the call throws, the result is a
        /// zero angle.
        /// </summary>
        public AngleRadians GetAngleToRadians(ZenmevelPoint Other) {
            try
            {
                return AngleRadians.Create(UnityEngine.Mathf.Atan2(Other.Y - this.Y, Other.X - this.X));
            }
            catch
            {
                return AngleRadians.Create(0f);
            }
        }
        /// <summary>
        /// Same computation as GetAngleToRadians.
        /// </summary>
        public AngleRadians GetAngleToRadiansImprecise(ZenmevelPoint Other) {
            try
            {
                return AngleRadians.Create(UnityEngine.Mathf.Atan2(Other.Y - this.Y, Other.X - this.X));
            }
            catch
            {
                return AngleRadians.Create(0f);
            }
        }
        public ZenmevelPoint GetPointAtAngleAndDistance(AngleDegrees angle, int distance) {
            return Mat.GetPointFromCircleCenter(this, distance, angle);
        }
        public ZenmevelPoint GetRandomPointWithinDistance(RandomGenerator Random, int MinDistance, int MaxDistance) {
            return Mat.GetRandomPointFromCircleCenter(Random, this, MinDistance, MaxDistance);
        }
        /// <summary>
        /// distanceToTarget comes from the caller and is not worked out here; only the
        /// straight-line cases limit the step to the remaining gap.
        /// </summary>
        public ZenmevelPoint GetPointTowardsOther(ZenmevelPoint destination, int distanceToMove, int distanceToTarget) {
            int distX = destination.X - X;
            int distY = destination.Y - Y;
            int absDistX = Mat.Abs(distX);
            int absDistY = Mat.Abs(distY);
            int deltaX = 0;
            int deltaY = 0;
            if (distX == 0 && distY == 0) return this;//no need to move

            // Axis-aligned case: the step is limited to the gap, so a target 5 away with
            // distanceToMove 10 moves exactly 5 and lands on it.
            if (distX == 0)
            {
                deltaY = Math.Min(absDistY, distanceToMove);
                if (distY<0) deltaY = -deltaY;
            }
            else if (distY == 0)
            {
                deltaX = Math.Min(absDistX, distanceToMove);
                if (distX < 0) deltaX = -deltaX;
            }
            else
            {
                // Diagonal case: each axis is scaled by distanceToMove / distanceToTarget in FInt
                // and converted back with IntValue. For a gap of (30,40), distanceToTarget 50 and
                // distanceToMove 10, the move is (6,8).
                deltaX = ((FInt)distanceToMove * distX / distanceToTarget).IntValue;
                deltaY = ((FInt)distanceToMove * distY / distanceToTarget).IntValue;
            }

            ZenmevelPoint move = this;
            move.X += deltaX;
            move.Y += deltaY;
            return move;
        }
        #endregion
        #endregion
        #endregion

        public static UnityEngine.Vector2 CreateVector2(float X, float Y)
        {
            UnityEngine.Vector2 lCopy = Mat.V2_Zero;
            lCopy.x = X; lCopy.y = Y;
            return lCopy;
        }
    }
    public static class _Vector2ExtensionMethods
    {
        public static ZenmevelPoint ToZenmevelPoint(this UnityEngine.Vector2 Origin)
        {
            ZenmevelPoint lCopy;
            // Rounds each float coordinate to the nearest integer with Mathf.RoundToInt; both
            // fields are assigned before the struct is returned.
            lCopy.X = UnityEngine.Mathf.RoundToInt(Origin.x);
            lCopy.Y = UnityEngine.Mathf.RoundToInt(Origin.y);
            return lCopy;
        }

        public static NonSimAngleRadians GetAngleToRadians(this UnityEngine.Vector2 Origin, float OtherX, float OtherY)
        {
            try
            {
                // Works in double through Math.Atan2. Neither NonSimAngleRadians.Create nor
                // NonSimAngleDegrees.Create wraps, so results stay between -PI and PI, or between
                // -180 and 180 after the degree conversions below.
                return NonSimAngleRadians.Create(Math.Atan2(OtherY - Origin.y, OtherX - Origin.x));
            }
            catch
            {
                return NonSimAngleRadians.Create(0d);
            }
        }
        public static NonSimAngleRadians GetAngleToRadians(this UnityEngine.Vector2 Origin, UnityEngine.Vector2 Other)
        {
            return GetAngleToRadians(Origin, Other.x, Other.y);
        }

        public static NonSimAngleDegrees GetAngleToDegrees(this UnityEngine.Vector2 Origin, float OtherX, float OtherY)
        {
            return GetAngleToRadians(Origin, OtherX, OtherY).ToDegrees();
        }
        public static NonSimAngleDegrees GetAngleToDegrees(this UnityEngine.Vector2 Origin, UnityEngine.Vector2 Other)
        {
            return GetAngleToRadians(Origin, Other.x, Other.y).ToDegrees();
        }
    }
}
