using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;
using Color = UnityEngine.Color;
//if you are not using System.Numerics then these two aliases need to be changed to UnityEngine
using Vector3N = System.Numerics.Vector3;
using QuaternionN = System.Numerics.Quaternion;
//#SPECIALCS: comment out any using directives that are not going to be supported on all platforms you are trying to deploy to

namespace IxsaTia {
	/// <summary>
	/// A utility class for very basic calculations and for floats.
	/// </summary>
	public static class Mat {
		//If you need /more/ precision, use the one in System.Math directly
		public const double PID = System.Math.PI; //this is the same for most circle based stuff, and is at the full precision

		//These three are the same for circle based stuff
		public readonly static float PI = (float)System.Math.PI;
		public readonly static float TwoPI = (float)System.Math.PI * 2;
		public readonly static float PIOver180 = (float)System.Math.PI / 180f;

		public readonly static float Sqrt2 = Mathf.Sqrt( 2f ); //1.41421356237309514547462185873883f;

		public readonly static Vector2 V2_Zero = Vector2.zero;
		public readonly static Vector3 V3_Zero = Vector3.zero;
		public readonly static Vector3 V3_One = Vector3.one;
		public readonly static Quaternion Quater_Ident = Quaternion.identity;
        //if you are not using System.Numerics then these lines need to be changed to UnityEngine
        public readonly static Vector3N V3N_Zero = Vector3N.Zero;
        public readonly static Vector3N V3N_One = Vector3N.One;
        public readonly static QuaternionN QuaterN_Ident = QuaternionN.Identity;
        public readonly static Vector3N V3N_Up = new Vector3N( 0f, 1f, 0f );
        public readonly static Vector3N V3N_Down = new Vector3N( 0f, -1f, 0f );
        public readonly static Vector3N V3N_Forward = new Vector3N( 0f, 0f, 1f );
        public readonly static Vector3N V3N_Backward = new Vector3N( 0f, 0f, -1f );
        public readonly static Vector3N V3N_Left = new Vector3N( -1f, 0f, 0f );
        public readonly static Vector3N V3N_Right = new Vector3N( 1f, 0f, 0f );
        
        public readonly static Vector4 V4_Zero = Vector4.zero;
        /// <summary>
        /// Width 100100 exceeds Rect_Invalid_WidthCheck, so a width check against that constant can
        /// tell this sentinel apart from real rects.
        /// </summary>
        public readonly static Rect Rect_Invalid = new Rect( -1, -1, 100100, 100100 );
        public const float Rect_Invalid_WidthCheck = 100000;
		public readonly static Vector3 Vector3_Invalid = new Vector3( 100100, 100100, 100100 );

		#region Calculations
		/// <summary>
		/// This is the built-in approach
		/// 
		/// This will return the full Vector3 magnitude between two points
		/// using the Sqrt operation.
		/// This is fairly expensive and reduces framerate if used lots and lots
		/// </summary>
		public static int DistanceBetweenPointsSIMD( ZenmevelPoint P1, ZenmevelPoint P2 ) {
            // Z is zero, so this is the 2D length rounded to the nearest int.
            Vector3N A = new Vector3N( P1.X, P1.Y, 0 );
			Vector3N B = new Vector3N( P2.X, P2.Y, 0 );
			return Mathf.RoundToInt( (A-B).Length() );
		}
		/// <summary>
		/// This is NOT the absolute distance between two points
		/// because it does not use a sqrt operation.
		/// But for the purposes of checking against other such numbers,
		/// it's still perfectly fine to use instead of MagnitudeFastest.
		/// </summary>
		public static int ApproxDistanceBetweenPointsFast( ZenmevelPoint P1, ZenmevelPoint P2, int ShortcutsBeyond ) {
			// Negating int.MinValue stays negative, so coordinates are assumed to stay well inside
			// the int range.
			int deltaX = P1.X-P2.X; if (deltaX<0) deltaX=-deltaX;
			int deltaY = P1.Y-P2.Y; if (deltaY<0) deltaY=-deltaY;

			//Exact shortcut if both are zero
			if ( deltaX == 0 && deltaY == 0 ) return 0;

			// With ShortcutsBeyond at zero or below, the shortcut is off and the weighted estimate
			// always runs. With it on, any delta above the limit returns just the larger axis
			// delta, which underestimates the true length.
			if ( ShortcutsBeyond > 0 ) {
				//shortcuts if one is larger than this will max out our range
				if (deltaX>ShortcutsBeyond || deltaY>ShortcutsBeyond) {
					if ( deltaX > deltaY ) return deltaX;
					else return deltaY;
				}
			}

			//The slower eval
			long aux2, aux1;
			if (deltaX<deltaY) {
				aux1 = deltaX;
				aux2 = deltaY;
			} else {
				aux1 = deltaY;
				aux2 = deltaX;
			}

			//Weighted blend of the larger and the smaller delta, scaled up by 1024
			long checker = ( aux2 * 1007 ) + ( aux1 * 441 );

			// When the larger delta is less than 16 times the smaller one, 40/1024 of the larger
			// delta is taken off. This corrects the overestimate near the diagonal. For (3,4),
			// checker is 4028+1323-160=5191, and (5191+512)>>10 gives 5.
			if (aux2<(aux1<<4))
				checker -= (aux2<<5) + (aux2<<3);

			//The final value
			int toReturn = (int)( ( checker + (1<<9) ) >> 10 );
			if ( toReturn < 0 )
			    return -toReturn;
			else return toReturn;
		}
		/// <summary>
		/// Parses a string made only of the characters + - . and digits, such as "1.5+2-0.25".
		/// The first number may be unsigned; every following number must start with + or -,
		/// and is added to or subtracted from the running total.
		/// Any other character makes the parse fail and logs an error.
        /// 
        /// I'd recommend against using this because there's no guarantee of replicabliity via float.ToString and float.Parse
        /// it is NOT guaranteed to match up with the original float, however close it may be
		/// </summary>
		public static bool StringToFloat( string input, out float output ) {
			// This is a compile-time false, so the debug log calls are never run.
			const bool debug=false;
			bool success = true;
			int charOffset = 0;
			output = 0f;
			if ( debug )
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Parsing '" + input + "'", Verbosity.DoNotShow );
			// A first pass checks every character before any parsing, so an invalid string adds
			// nothing to output. char.IsNumber also accepts non-ASCII numeric characters.
			for ( int i = 0; i < input.Length; i++ ) {
				if (    input[ i ] != '+'
				     && input[ i ] != '-'
				     && input[ i ] != '.'
				     && !char.IsNumber(input[i])
				) {
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "BUG: string <"+input+"> invalid character "
						+input[ i ]+" found at offset "+ i +" Valid characters are [+-.] or a number", Verbosity.DoNotShow );
					return false;
				}
			}
			while ( charOffset < input.Length ) {
				bool adding = false, subtracting = false;
				if ( input[ charOffset ] == '+' ) {
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "string offset "+charOffset+" now adding", Verbosity.DoNotShow );
					adding = true;
					charOffset++;
				} else if ( input[ charOffset ] == '-') {
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "string offset "+charOffset+" now subtracting", Verbosity.DoNotShow );
					subtracting = true;
					charOffset++;
				} else if ( char.IsNumber(input[charOffset]) && charOffset == 0 ) {
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "string offset "+charOffset+" firstNumber", Verbosity.DoNotShow );
					adding = true;
				} else {
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "BUG: unable to parse string <"+input+" at " + input[charOffset]+" offset "+charOffset, Verbosity.DoNotShow );
					return false;
				}
				float value=0f;
				// charOffset is moved past the number that was read. That is what makes the outer
				// loop end.
				bool subValue = GetNextFloat( input, ref charOffset, ref value );
				if (!subValue) {
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "BUG: unable to parse float value from string <"+input
						+"> see previous error message", Verbosity.DoNotShow );
					return false;
				}
				if ( adding ) {
					float prev = output;
					output += value;
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( prev +" + " + value +" = " + output, Verbosity.DoNotShow );
				} else if ( subtracting ) {
					float prev = output;
					output -= value;
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( prev +" - " + value +" = " + output, Verbosity.DoNotShow );
				}
			}
			return success;
		}
		private static bool GetNextFloat( string input, ref int stringOffset, ref float result ) {
			const bool debug=false;
			int wholePart = 0;
			int fractionPart = 0;
			int digits=0;
			result = 0;
			if ( debug )
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Entering getNextFloat wholePart "
					+ wholePart+" fractionalPart " + fractionPart+ "string offset" + stringOffset, Verbosity.DoNotShow );
			if (stringOffset==input.Length) {
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Bug: Entering GetNextFloat but stringOffset is the end of string "+stringOffset, Verbosity.DoNotShow );
				return false;
			}
			if (input[stringOffset]!='.') {
				if (!char.IsNumber(input[stringOffset])) {
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Bug: Entering GetNextFloat but " + input[stringOffset] +" at offset "+stringOffset+" is not a digit "+stringOffset, Verbosity.DoNotShow );
					return false;
				}
				while ( stringOffset < input.Length && char.IsNumber(input[stringOffset] )) {
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "prev wholePart: "+wholePart +" now adding "+input[stringOffset]+" string offset "+stringOffset+" digits "+ digits, Verbosity.DoNotShow );
					// Each whole part builds up in an int. More than nine or ten digits will
					// overflow silently.
					wholePart = wholePart*10 + (int)char.GetNumericValue( input[ stringOffset ] );
					stringOffset++;
					digits++;
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "post wholePart: " + wholePart +" string offset "+stringOffset, Verbosity.DoNotShow );
				}
			}
			// digits is reset so it counts only the fractional digits, which sets the 10^digits
			// divisor. For "1.25", that gives 1 + 25/100.
			digits=0;
			if ( stringOffset == input.Length ) { result=wholePart;return true;}
			if ( input[ stringOffset ] == '.' ) {
				stringOffset++;
				while ( stringOffset < input.Length && char.IsNumber(input[stringOffset] )) {
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "prev fractionPart: "+fractionPart +" now adding "+input[stringOffset] +" string offset "+stringOffset, Verbosity.DoNotShow );
					fractionPart = fractionPart*10 + (int)char.GetNumericValue( input[ stringOffset ] );
					stringOffset++;
					digits++;
					if ( debug )
						ZenmevelDebugging.ZenmevelDebugLogSingleLine( "post fractionPart: " + fractionPart+ " from  string offset "+stringOffset + " string length "+ input.Length, Verbosity.DoNotShow );
				}
			} else {
				result = wholePart;
				return true;
			}
			// A lone "." or a trailing "." has no fraction digits, so this divides 0 by 10^0 and
			// gives just the whole part.
			result = wholePart + fractionPart/ (float) System.Math.Pow( 10, digits);
			if ( debug )
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Returning " + result, Verbosity.DoNotShow );
			return true;
		}

		/// <summary>
		/// This will return the full Vector3 magnitude between two points
		/// using the Sqrt operation.
		/// This is fairly expensive and reduces framerate if used lots and lots
		/// </summary>
		public static int DistanceBetweenPointsImprecise( ZenmevelPoint P1, ZenmevelPoint P2 ) {
			return Mathf.RoundToInt( Vector3N.Distance( new Vector3N( P1.X, P1.Y, 0 ), new Vector3N( P2.X, P2.Y, 0 ) ) );
		}

		/// <summary>
		/// This will return the full Vector3 magnitude between two points
		/// using the Sqrt operation.
		/// This is fairly expensive and reduces framerate if used lots and lots
		/// </summary>
		public static int DistanceBetweenPointsImprecise( Vector3N P1, Vector3N P2 ) {
			return Mathf.RoundToInt( Vector3N.Distance( P1, P2 ) );
		}
		
		/// <summary>
		/// Here's a little bit of math that can be useful for anyone trying
		/// to note if two lines segment overlap. This can be useful for pathfinding code.
		/// The tricky part is that sometimes, the lines will overlap in floating point ways
		/// but not on a pixel level. I tried to make this resilient to such problems - hence
		/// the final parameter.
		/// </summary>
		public static bool LineSegmentIntersectsLineSegment( ZenmevelPoint Segment1_P1, ZenmevelPoint Segment1_P2, ZenmevelPoint Segment2_P1, ZenmevelPoint Segment2_P2, int ConsiderIntersectingIfWithinThisDistance ) {
			// Both segments are ordered left to right so that each delta X is zero or positive.
			// The start Y values at intersection.Left and the end Y values at Left+Width are then
			// measured in the same direction for both lines.
			if ( Segment1_P1.X > Segment1_P2.X ) {
				ZenmevelPoint swap = Segment1_P1;
				Segment1_P1 = Segment1_P2;
				Segment1_P2 = swap;
			}
			if ( Segment2_P1.X > Segment2_P2.X ) {
				ZenmevelPoint swap = Segment2_P1;
				Segment2_P1 = Segment2_P2;
				Segment2_P2 = swap;
			}

			//This part gets the common intersection, so we have a rectangle that the two line segments intersect across.
			//This is then used so we can cut off sections of the line that are beyond where its gotten to in the other line
			ZenmevelRectangle r1 = Segment1_P1.GetRectangleEncapsulatingThisAnd( Segment1_P2 );
			ZenmevelRectangle r2 = Segment2_P1.GetRectangleEncapsulatingThisAnd( Segment2_P2 );
			ZenmevelRectangle intersection = r1.GetIntersectionWith( r2 );
			// Segments whose bounding boxes do not overlap with positive width and height are
			// rejected right away. This means an exactly vertical or horizontal segment only
			// passes if ZenmevelRectangle gives its box a non-zero size.
			if ( intersection.Width <= 0 ) return false;
			if ( intersection.Height <= 0 ) return false;

			//Now get the deltas of the lines
			FInt line1_deltaX = (FInt)( Segment1_P2.X - Segment1_P1.X );
			//prevent a division by zero
			if ( line1_deltaX == 0 ) line1_deltaX = FInt.Smallest;
			FInt line1_deltaY = (FInt)( Segment1_P2.Y - Segment1_P1.Y );

			//slope can be computed by deltaY/deltaX
			FInt line1_m = line1_deltaY / line1_deltaX;
			//calculate the Y position of this line at the left of the intersectionRect so we have a start
			//bounce the x value back so it starts at zero by subtracting our intersectionRect left value from it and adding it to the line start
			int line1_xBounce = intersection.Left - Segment1_P1.X;
			//multiply line1_m by the bounce value and then add the line start y value for a true "start y" for this part of the line
			FInt line1_start_y = Segment1_P1.Y + (line1_xBounce * line1_m);
			//calculate the Y position of this line at the right
			int line1_xBounce_far = intersection.Width;
			// This projects each line to the right edge of the shared box. The crossing test
			// compares the two lines only over that shared X range.
			FInt line1_end_y = line1_start_y + (line1_xBounce_far * line1_m);


			//Repeat the above process on the second line
			FInt line2_deltaX = (FInt)( Segment2_P2.X - Segment2_P1.X );
			if ( line2_deltaX == 0 ) line2_deltaX = FInt.Smallest;
			FInt line2_deltaY = (FInt)( Segment2_P2.Y - Segment2_P1.Y );
			FInt line2_m = line2_deltaY / line2_deltaX;
			int line2_xBounce = intersection.Left - Segment2_P1.X;
			FInt line2_start_y = Segment2_P1.Y + (line2_xBounce * line2_m);
			int line2_xBounce_far = intersection.Width;
			FInt line2_end_y = line2_start_y + (line2_xBounce_far * line2_m);

			//Now we have a flat playing field with only two bounded line segments.
			//The lines cross if their vertical order is different at the two ends
			bool line1_startsAbove = line1_start_y > line2_start_y;
			bool line1_endsAbove = line1_end_y > line2_end_y;
			// If the vertical order of the two lines flips between the left and right edges of the
			// shared box, they cross inside it.
			if ( line1_startsAbove != line1_endsAbove )
				return true;
			
			// The tolerance is checked only at the two box edges. Lines that come close in the
			// middle without crossing are not caught.
			if ( ConsiderIntersectingIfWithinThisDistance > 0 ) {
				//Do a loose check if they're very close
				if ( Abs( (line1_start_y - line2_start_y).IntValue ) <= ConsiderIntersectingIfWithinThisDistance ) return true;
				if ( Abs( (line1_end_y - line2_end_y).IntValue ) <= ConsiderIntersectingIfWithinThisDistance ) return true;
			}

			//If we got here the lines did not intersect each other
			return false;
		}

		/// <summary>
		/// For a given rectangle and line, returns whether the line intersects the rectangle.
		/// Not very efficient, all things considered.
		/// </summary>
		public static bool LineIntersectsRectangle( int RectangleMinX, int RectangleMinY, int RectangleWidth, int RectangleHeight, ZenmevelPoint LineStart, ZenmevelPoint LineEnd ) {
			//This sorting in X is a bit esoteric. It little matter, but the whole point is to ensure we're going in the right direction so all our logic below is consistent. If you correspondingly change everything below, it shouldn't matter though.

			FInt point1x = (FInt) LineStart.X;
			FInt point2x = (FInt) LineEnd.X;
			// X is ordered so point1x is the left end. That lets the clamp below clip the line to
			// the rectangle's X span.
			if ( LineStart.X > LineEnd.X ) {
				point1x = (FInt) LineEnd.X;
				point2x = (FInt) LineStart.X;
			}
			//Constrain this line to the width, where applicable
			int reverselyAdjustedRectangleMaxX = RectangleMinX + RectangleWidth;
			if ( point2x > reverselyAdjustedRectangleMaxX )
				point2x = (FInt) reverselyAdjustedRectangleMaxX;//this constrains the line to the finite width of the rectangle
			if ( point1x < RectangleMinX )
				point1x = (FInt) RectangleMinX;
			// After clipping, if the left end is past the right end, the line lies completely to
			// one side of the rectangle.
			if ( point1x > point2x )
				return false;

			//We will now get both Y coordinates for the line
			FInt point1y = (FInt) LineStart.Y;
			FInt point2y = (FInt) LineEnd.Y;
			// This uses the unclipped endpoints, so the slope and intercept describe the whole
			// line. A vertical line keeps its raw Y values.
			FInt deltaX = (FInt)( LineEnd.X - LineStart.X );

			if ( deltaX.Abs() > 0 ) {
				FInt m = (FInt)( LineEnd.Y - LineStart.Y ) / deltaX;
				FInt b = LineStart.Y-(m*LineStart.X);
				
				//this adjusts our original Y values for the reduced X values, which we will use in a moment
				point1y = m*point1x+b;
				point2y = m*point2x+b;
			}

			//Here I'm making us end up with what I want: rectStart, rectEnd
			if ( point1y > point2y ) {
				//we need to swap our points so that we are going up from P1
				FInt swap = point2y;
				point2y = point1y;
				point1y = swap;
			}
			int reverselyAdjustedRectangleMaxY = RectangleMinY + RectangleHeight;
			// This clips the projected Y range to the rectangle's height. An empty range means the
			// clipped line passes above or below it.
			if ( point2y > reverselyAdjustedRectangleMaxY )
				point2y = (FInt) reverselyAdjustedRectangleMaxY;//this constrains the line to the finite height of the rectangle
			if ( point1y < RectangleMinY )
				point1y = (FInt) RectangleMinY;

			//now that everything's in place, we can determine whether the final line Y values intersects our rectangle
			if ( point1y > point2y )
				return false;
			
			return true;
		}

		private static FInt mul( FInt F1, FInt F2 ) {
			return F1*F2;
		}

		public static float Abs( float v ) {
			if ( v < 0.0f )
				return -v;
			return v;
		}
		public static int Abs( int v ) {
			if ( v < 0 )
				return -v;
			return v;
		}
		public static double Abs( double v ) {
			if ( v < 0.0 )
				return -v;
			return v;
		}

		/// <summary>
		/// Uses the approximate square root of SqrtFastMainThread.
		/// 
		/// This method is safe to call ONLY on the main thread in Unity.
		/// </summary>
		public static float MagnitudeFastMainThread( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.y != 0.0f )  sum += v.y * v.y;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return SqrtFastMainThread( sum );
		}

		/// <summary>
		/// Uses the approximate square root of SqrtFastMainThread.
		/// This discounts the Y, if for some reason you don't want to know about the vertical.
		/// 
		/// This method is safe to call ONLY on the main thread in Unity.
		/// </summary>
		public static float MagnitudeFastXZMainThread( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return SqrtFastMainThread( sum );
		}

		/// <summary>
		/// While this is marked as being "Fast", in truth it just calls Mathf.Sqrt, which on most
		/// platforms is an insanely quick CPU-level instruction anyway.
		/// 
		/// This method is safe to call on any thread in Unity
		/// </summary>
		public static float MagnitudeFastAnyThread( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.y != 0.0f )  sum += v.y * v.y;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return SqrtFastAnyThread( sum );
		}

		/// <summary>
		/// For use ONLY on the main Unity thread. Uses the rough square root
		/// approximation of SqrtFastestMainThread.
		/// </summary>
		public static float MagnitudeFastestMainThread( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.y != 0.0f )  sum += v.y * v.y;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return SqrtFastestMainThread( sum );
		}
		/// <summary>
		/// Safe for use on any Unity thread; uses Mathf.Sqrt.
		/// </summary>
		public static float MagnitudeFastestAnyThread( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.y != 0.0f )  sum += v.y * v.y;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return SqrtFastestAnyThread( sum );
		}

		/// <summary>
		/// Same as MagnitudeFastAnyThread, except it doesn't square root, so you
		/// can't use the result in calculations that depend on how far apart something is.
		///
		/// However, if you are just comparing sizes, this is significantly faster,
		/// since you are skipping the sqrt step.
		/// </summary>
		public static float MagnitudeSquared( Vector3 v ) {
			float sum = 0.0f;
			if ( v.x != 0.0f )  sum += v.x * v.x;
			if ( v.y != 0.0f )  sum += v.y * v.y;
			if ( v.z != 0.0f )  sum += v.z * v.z;
			return sum;
		}

		/// <summary>
		/// Returns a position from the Center point within the given distance,
		/// by picking a random degree angle.
		/// </summary>
		public static ZenmevelPoint GetRandomPointFromCircleCenter( RandomGenerator Rand, ZenmevelPoint Center, int DistanceMin, int DistanceMax ) {
			AngleDegrees degreeAngle = AngleDegrees.Create( Rand.Next( 0, 360 ) );
			int distance = Rand.Next( DistanceMin, DistanceMax );
			int x = Mathf.RoundToInt( distance * degreeAngle.Cos() );
			int y = Mathf.RoundToInt( distance * degreeAngle.Sin() );
			return ZenmevelPoint.Create( Center.X + x, Center.Y + y );
		}
		/// <summary>
		/// Returns a position from the Center point at the given distance,
		/// in the direction of the given degree angle.
		/// </summary>
		public static ZenmevelPoint GetPointFromCircleCenter( ZenmevelPoint Center, int DistanceFromCenter, AngleDegrees DegreesAngleFromCenter ) {
			int x = Mathf.RoundToInt( DistanceFromCenter * DegreesAngleFromCenter.Cos() );
			int y = Mathf.RoundToInt( DistanceFromCenter * DegreesAngleFromCenter.Sin() );
			return ZenmevelPoint.Create( Center.X + x, Center.Y + y );
		}

		public static int RoundToMultiple(int num, int multiple) {
			if ( multiple == 0 ) return 0;
			// sign is +1 or -1 and follows the sign of multiple. The int division truncates toward
			// zero, so for num=7 and multiple=5 the result is (7+4)/5*5 = 10, rounding away from
			// zero for positive values.
			int sign = multiple/Abs( multiple );
			return ( num + multiple - sign )/multiple * multiple;
		}

		/// <summary>
		/// Obviously not as efficient as UnityEngine.Mathf.Max, but for cases where
		/// you are using FInt or some other primitive-like struct that's not supported by Unity.
		/// </summary>
		public static FInt Max( FInt F1, FInt F2 ) {
			if ( F1 > F2 ) return F1;
			else return F2;
		}
		/// <summary>
		/// Obviously not as efficient as UnityEngine.Mathf.Min, but for cases where
		/// you are using FInt or some other primitive-like struct that's not supported by Unity.
		/// </summary>
		public static FInt Min( FInt F1, FInt F2 ) {
			if ( F1 < F2 ) return F1;
			else return F2;
		}
		
		/// <summary>
		/// Checks a line against a rectangle that contains a given radius
		/// </summary>
		public static bool LineIntersectsRectangleContainingCircle( ZenmevelPoint LineStart, ZenmevelPoint LineEnd, ZenmevelPoint CircleCenter, int CircleRadius ) {
			// A zero-length line is never counted as intersecting, even when its single point lies
			// inside the circle's box.
			if ( LineStart.X == LineEnd.X && LineStart.Y == LineEnd.Y ) return false;
			// This tests against the circle's bounding square, side 2*radius, not the circle
			// itself. Corners of the square count as hits.
			return LineIntersectsRectangle( CircleCenter.X-CircleRadius,
											CircleCenter.Y-CircleRadius,
											CircleRadius+CircleRadius,
											CircleRadius+CircleRadius,
											LineStart, LineEnd );
		}

		/// <summary>
		/// This will return the full Vector3 magnitude between two points
		/// using the Sqrt operation.
		/// This is fairly expensive and reduces framerate if used lots and lots
		/// 
		/// This method only on the main Unity thread
		/// </summary>
		public static float DistanceBetweenCollidersMainThread( Collider C1, Collider C2 ) {
			// Each collider's closest bounds point is taken toward the other's transform position,
			// not toward the other's surface. The result is an approximation based on axis-aligned
			// bounds.
			Vector3 p1 = C1.ClosestPointOnBounds(C2.transform.position);
			Vector3 p2 = C2.ClosestPointOnBounds(C1.transform.position);
            // This uses the rough bit-hack square root, so it is not exact.
            return Mat.MagnitudeFastestMainThread(p1-p2);
        }
		
		/// <summary>
		/// Same as above, except you don't have to worry about an error about it not being callable from non-main threads
		/// </summary>
		public static float DistanceBetweenCollidersAnyThread( Collider C1, Collider C2 ) {
			Vector3 p1 = C1.ClosestPointOnBounds(C2.transform.position);
			Vector3 p2 = C2.ClosestPointOnBounds(C1.transform.position);
            return Mat.MagnitudeFastestAnyThread(p1-p2);
        }

		/// <summary>
		/// The most exact thing that Unity supports in standard collisions is
		/// getting distances between the closest point in the bounds of two colliders.
		/// </summary>
		public static float SquaredDistanceBetweenColliders( Collider C1, Collider C2 ) {
			Vector3 p1 = C1.ClosestPointOnBounds(C2.transform.position);
			Vector3 p2 = C2.ClosestPointOnBounds(C1.transform.position);
			//Distance is approximately the Magnitude of the delta between the two vector 3s
			float dist_squared = Mat.MagnitudeSquared(p1-p2);
			return dist_squared;
		}
		/// <summary>
		/// Closest point on the collider, versus closest point to the given location.
		/// This takes into account the edge of the collider, not the center of the thing.
		/// </summary>
		public static float SquaredDistanceBetweenColliderAndPoint( Collider C1, Vector3 Point ) {
			return Mat.MagnitudeSquared(C1.ClosestPointOnBounds(Point)-Point);
		}
		
		/// <summary>
		/// Takes the closest points on the bounds of each collider towards the other one's position,
		/// and returns the larger of the X and Z distances between them.
		/// </summary>
		public static float MinXorZDistanceBetweenColliders( Collider C1, Collider C2 ) {
			Vector3 p1 = C1.ClosestPointOnBounds(C2.transform.position);
			Vector3 p2 = C2.ClosestPointOnBounds(C1.transform.position);
            float x = p1.x - p2.x;
            float z = p1.z - p2.z;
            if ( x < 0f ) x = -x;
            if ( z < 0f ) z = -z;
            // This returns the larger of the absolute X and Z gaps, even though the name says Min.
            if ( x < z ) return z;
            return x;
		}
		/// <summary>
		/// Closest point on the collider, versus the given location.
		/// This takes into account the edge of the collider, not the center of the thing.
		/// Returns the larger of the X and Z distances.
		/// </summary>
		public static float MinXorZDistanceBetweenColliderAndPoint( Collider C1, Vector3 Point ) {
			Vector3 p1 = C1.ClosestPointOnBounds(Point);
            float x = p1.x - Point.x;
            float z = p1.z - Point.z;
            if ( x < 0f ) x = -x;
            if ( z < 0f ) z = -z;
            if ( x < z ) return z;
            return x;
		}

		/// <summary>
		/// Dirt-simple thing, provided for consistency.
		/// This one explicitly takes into account both X and Z, and returns the larger of them.
		/// This is, for all intensive purposes, the exact same thing as MinXorZDistanceBetweenColliders,
		/// except you don't need to do the collider-based calcs.
		/// </summary>
		public static float MinXorZDistanceBetweenPoints( Vector3 Point1, Vector3 Point2 ) {
			float x = Point1.x - Point2.x;
			float z = Point1.z - Point2.z;
			if ( x < 0f ) x = -x;
			if ( z < 0f ) z = -z;
			if ( x < z ) return z;
			return x;
		}

		/// <summary>
		/// Gets the largest dimension of the bounds that contains all colliders
		/// encapsulated within the given object
		/// </summary>
		public static float GetLargestDimensionOfBoundsFromGameObjectColliders( GameObject Obj ) {
			Bounds bounds = GetWorldBoundsFromGameObjectColliders( Obj );
			Vector3 size = bounds.size;
			float toReturn = size.x;
			if ( toReturn < size.y ) toReturn = size.y;
			if ( toReturn < size.z ) toReturn = size.z;
			return toReturn;
		}

		/// <summary>
		/// Given an object, it returns all colliders, including children,
		/// and returns the world bounds that encapuslates all of their bounds.
		///
		/// I'm dubious of how well this works at scaling, but I didn't want to dig into
		/// the inner workings of Bounds since it might start allocating memory, and I don't like doing that.
		/// </summary>
		public static Bounds GetWorldBoundsFromGameObjectColliders( GameObject Obj ) {
			// Passing false skips inactive children.
			Collider[] allColliders = Obj.GetComponentsInChildren<Collider>( false );
			return GetWorldBoundsFromColliderList( allColliders );
		}
		/// <summary>
		/// Given a list of colliders, returns the world bounds that encapuslates all of their bounds.
		///
		/// I'm dubious of how well this works at scaling, but I didn't want to dig into
		/// the inner workings of Bounds since it might start allocating memory, and I don't like doing that.
		/// </summary>
		public static Bounds GetWorldBoundsFromColliderList( Collider[] allColliders ) {
			// An empty list returns a default Bounds centered at the origin with zero size. A list
			// holding only destroyed or null colliders gives the same result.
			if ( allColliders.Length == 0 ) return new Bounds();

			bool inited = false;
			Collider collider;
			Bounds toReturn = new Bounds();
			for ( int i = 0; i < allColliders.Length; i++ ) {
				collider = allColliders[ i ];
				// Unity's bool conversion also skips colliders that have been destroyed, not just
				// null entries.
				if ( !collider ) continue;

				if ( inited ) {
					toReturn.Encapsulate( collider.bounds );
				} else {
					inited = true;
					// The first valid collider sets the bounds. Encapsulating into the default
					// Bounds would otherwise wrongly pull the origin into the result.
					toReturn = collider.bounds;
				}
			}

			return toReturn;
		}
		/// <summary>
		/// Given a list of colliders, returns the world bounds that encapuslates all of their bounds.
		///
		/// I'm dubious of how well this works at scaling, but I didn't want to dig into
		/// the inner workings of Bounds since it might start allocating memory, and I don't like doing that.
		/// </summary>
		public static Bounds GetWorldBoundsFromColliderList( System.Collections.Generic.List<Collider> allColliders ) {
			if ( allColliders.Count <= 0 ) return new Bounds();

			bool inited = false;
			Collider collider;
			Bounds toReturn = new Bounds();
			for ( int i = 0; i < allColliders.Count; i++ ) {
				collider = allColliders[ i ];
				if ( !collider ) continue;

				if ( inited ) {
					toReturn.Encapsulate( collider.bounds );
				} else {
					inited = true;
					toReturn = collider.bounds;
				}
			}

			return toReturn;
		}

		public static Vector3 MultiplySizeByScale( Vector3 Sz, Vector3 Scale ) {
			// The exact check for a scale of one skips the three multiplies, and the result is the
			// same either way.
			if ( Scale == V3_One ) return Sz;
			return new Vector3( Sz.x * Scale.x, Sz.y * Scale.y, Sz.z * Scale.z );
		}

		public static Vector3 MultiplyVectorsNaize( Vector3 V1, Vector3 V2 ) {
			return new Vector3( V1.x * V2.x, V1.y * V2.y, V1.z * V2.z );
		}

		/// <summary>
		/// This just changes the alpha of whatever orig is, and does NOT modify orig itself.
		/// </summary>
		public static Color ColorFromAlphaAndColor( Color orig, float Alpha ) {
			Color newCol = orig;
			newCol.a = Alpha;
			return newCol;
		}

		/// <summary>
        /// This increments an integer, and if it gets above the max,
        /// it returns to the min. Or if you specify increment = false,
        /// it decrements it instead, and goes to max if it passes min.
        /// This is particularly useful for looping through enumeration values,
        /// or just generally if you have a player and want to iterate player IDs
        /// or similar
        /// </summary>
        public static void IncrementOrDecrement_Int( ref int Value, int Min, int Max, bool Increment ) {
            // Max is exclusive. Incrementing past Max-1 wraps to Min, and decrementing below Min
            // wraps to Max-1.
            if ( Increment ) {
                Value += 1;
                if ( Value >= Max )
                    Value = Min;
            } else {
                Value -= 1;
                if ( Value < Min )
                    Value = Max-1;
            }
        }
        /// <summary>
        /// Rounds up or down as appropriate
        /// </summary>
        public static int RoundToNearestMultipleOf( int number, int multiple ) {
            // C# % can be negative, so adding multiple moves the remainder into the range
            // 0..multiple-1. For -7 with multiple 5, the remainder becomes 3. A multiple of zero
            // throws.
            int remainder = number % multiple;
            if ( remainder < 0 ) remainder += multiple;
            // A remainder of exactly half (rounded down) goes down. For 5 with multiple 10, the
            // remainder is 5, which is not above 5, so the result is 0.
            if ( remainder > multiple/2 ) return RoundUpToNearestMultipleOf( number, multiple );
            return RoundDownToNearestMultipleOf( number, multiple );
        }
        /// <summary>
        /// Always rounds down, also for negative numbers
        /// </summary>
        public static int RoundDownToNearestMultipleOf( int number, int multiple ) {
            return number >= 0 ? 
                number / multiple * multiple 
                : ( number - multiple + 1 ) / multiple * multiple;
        }
        /// <summary>
        /// Always rounds up
        /// </summary>
        public static int RoundUpToNearestMultipleOf( int number, int multiple ) {
            // For negative numbers, truncation toward zero already rounds up. For -7 with multiple
            // 5, the result is -5.
            return number >= 0 ? 
                ( number + multiple - 1 ) / multiple * multiple
                : number / multiple * multiple;
        }

		/// <summary>
		/// this checks to make sure all of the values of a vector3 are the same within a tolerance. Unity's default approximately appears to half-tolerance some things. Can't be sure.
		/// </summary>
		public static bool Approximately( Vector3 V1, Vector3 V2 ) {
			if ( !Mathf.Approximately( V1.x, V2.x ) ) return false;
			if ( !Mathf.Approximately( V1.y, V2.y ) ) return false;
			if ( !Mathf.Approximately( V1.z, V2.z ) ) return false;
			return true;
		}
        /// <summary>
        /// Super precise version, only needed for specific calculations
        /// </summary>
        public static QuaternionN LookRotation( Vector3N dir, Vector3N up ) {
            // A zero direction has no rotation, so identity is returned instead of letting
            // FromToRotation divide by a zero length.
            if ( dir == V3N_Zero ) {
                return QuaterN_Ident;
            } else if ( up != dir ) {
                if ( up != V3N_Zero )
                    up = Vector3N.Normalize( up );
                // This strips the part of dir that lies along up, leaving the part of dir
                // perpendicular to up. q1 turns forward onto it, and the second rotation then
                // tilts it onto dir.
                Vector3N tmp = dir + up * -Vector3N.Dot( up, dir );
                QuaternionN q1 = FromToRotation( V3N_Forward, tmp );
                return FromToRotation( tmp, dir ) * q1;
            } else {
                return FromToRotation( V3N_Forward, dir );
            }
        }

        /// <summary>
        /// Super precise version, only needed for specific calculations
        /// </summary>
        public static QuaternionN FromToRotation( Vector3N u, Vector3N v ) {
            // k is |u|*|v|, worked out with one square root instead of normalizing both vectors.
            float k = Mathf.Sqrt( Vector3N.Dot( u, u ) * Vector3N.Dot( v, v ) );
            float num = k + Vector3N.Dot( u, v );
            //There was some concern about these only with "Unexpected Result in Try-Catch"
            //regarding the exceptions caused, because System.Numerics doesn't use Unity's debugging functions
            //Note that it's in the other direction...with other Unity floats it won't behave like this
            //So I had to make an impossibly high threshold for these to happen
            //and I do believe they will be impossible unless there's be numbers larger than MAX INT, which won't happen
            //since Unity Floats will cause them to bomb down into smaller buckets past that range for rendering purposes
            Vector3N vector3N;
            // Since k is the product of the two lengths (never negative), num falls below a
            // millionth of k only when u and v point in nearly opposite directions. This branch
            // then treats u and v as opposite and rotates about an axis perpendicular to u, and
            // the Cross branch handles every other pair.
            if ( num < 0.000001f * k ) {
                num = 0.0f;
                vector3N = Mathf.Abs( u.X ) > Mathf.Abs( u.Z ) ? new Vector3N( -u.Y, u.X, 0.0f ) : new Vector3N( 0.0f, -u.Z, u.Y );
            } else {
                vector3N = Vector3N.Cross(u, v);
            }
            // The real part is k plus the dot product and the vector part is the cross product.
            // Normalizing this gives the half-angle rotation from u to v without calling any trig.
            return QuaternionN.Normalize(new QuaternionN(num, vector3N.X, vector3N.Y, vector3N.Z));
        }

		/// <summary>
		/// Will Snap the given value to the step provided and will return the result to the caller
		/// The bool indicates whether or not the value was snapped at all
		/// Max shift value controls how many increments the value can shift in one call this is typically used for things like
		/// keyboard input or bump buttons where one might want to step multiple steps per action
		/// </summary>
		public static bool SnapFloatByAmount( float startingValue, float AmountToPotentiallyShift, float StepValueInWorldUnits, int MaxShifts, out float finalSnapTo ) {
			float snapTo = StepValueInWorldUnits;
			// In C#, % on floats keeps the sign of the dividend. For negative starting values,
			// "floor" therefore lies above the value, for example -2.5 with step 1 gives -2. A
			// step of zero gives NaN, so no snap happens.
			float floor = startingValue - (startingValue % snapTo);
			float ceiling = floor + snapTo;
			float amountToShift = AmountToPotentiallyShift;
			finalSnapTo = 0;
			bool usedSnapShift = false;
			if((startingValue + amountToShift) >= ceiling && amountToShift > 0){ //first see if the current value plus our shift amount is going to take the value over the _next_ snap increment
				usedSnapShift = true;
				finalSnapTo = ceiling;
				// After the first snap, what is left to move is measured from the new snapped
				// value. Moving from 0.4 by 2.0 with step 1 snaps to 1, leaves 1.4, and then the
				// loop snaps to 2.
				amountToShift -= ceiling - startingValue; //subtract off the amount we've jumped
				ceiling += snapTo; //the jump caused a floor value to shift up the list so we need to add to the ceiling as well as the floor. ie if we went 0->1 we now need to start at 1 and shift to 2 for resetting amount to shift
				int i = 0;
				// The i++ < MaxShifts test allows at most MaxShifts extra steps after the first
				// one. With MaxShifts at zero, only the first snap happens.
				while((finalSnapTo + amountToShift) >= ceiling && i++ < MaxShifts){ //while the amount we have is _still_ greater than or equal to our ceiling, we need to move up snapTo and shift the floor again
					finalSnapTo = ceiling;
					amountToShift -= snapTo;
					ceiling += snapTo;
				}
			} else if ((startingValue + amountToShift) <= floor && amountToShift < 0) { //next we see if the current value plus our shift amount is going to take the value under the _next_ snap increment
				usedSnapShift = true;
				finalSnapTo = floor;
				// amountToShift is negative here, so adding the gap already covered brings it
				// closer to zero.
				amountToShift += startingValue - floor; //we're jumping _down_ so we actually add the amount shifted to the new value
				floor -= snapTo; //the jump caused a floor value to shift down the list so we need to add to the ceiling as well as the floor. ie if we went 10->9 we now need to start at 9 and shift to 8 for resetting amount to shift
				int i = 0;
				while((finalSnapTo + amountToShift) <= floor && i++ < MaxShifts){ //while the amount remaining is still small enough to move below our "current" floor, we need to keep going until we can no longer shift below the floor
					finalSnapTo = floor;
					amountToShift += snapTo;
					floor -= snapTo;
				}
			}
			return usedSnapShift;
		}

		/// <summary>
		/// Given a floating point value and a "step" value, snaps the given floating point value
		/// to the given step so that all values that are operated upon are discrete based on the step
		/// </summary>
		public static float SnapFloatToNearestStep( float startingValue, float StepValueInWorldUnits ) {
			float snapTo = StepValueInWorldUnits;
			// Only a remainder close to zero counts as already on a step. A remainder just below
			// the step size falls through and is handled by the ceiling check below.
			if(Mathf.Approximately(startingValue % snapTo, 0)) { 	//if the starting value is divisible EXACTLY by the snapTo _and_ it is the starting position, it doesn't need to move
				return startingValue;
			} else {	//otherwise we need to find the closest floor/ceiling value and move to it
				float floor = startingValue - (startingValue % snapTo);
				float ceiling = floor + snapTo;
				if(Mathf.Approximately(startingValue, floor)){
					return floor;
				} if(Mathf.Approximately(startingValue,ceiling)){
					return ceiling;
				}
				// On an exact tie the ceiling is chosen.
				if(Mathf.Abs(startingValue - ceiling) > Mathf.Abs(startingValue - floor))
					return floor;
				else
					return ceiling;
			}
		}

		/// <summary>
		/// This is a convenience method for multiplying two Matrix4x4 structs. NOTE: It DOES NOT preserve the original value of the left hand side 
		/// (this is unlike standard operators that take two arguments and return the resulting value)
		/// This was taken it's component members directly from Unity's actual Matrix4x4 multiply function ( in Matrix4x4.cs ) and adjusted to be a
		/// reference parameter for the left hand side so we can avoid copying the data around when doing this kind of operation.
		/// </summary>
		public static void MultiplyMatrices(ref Matrix4x4 lhs, Matrix4x4 rhs) 
		{
			float v;
			float v2;
			float v3;
			float v4;
			float v5;
			float v6;
			float v7;
			float v8;
			float v9;
			float v10;
			float v11;
			float v12;
			float v13;
			float v14;
			float v15;
			float v16;
			v = ((((lhs.m00 * rhs.m00) + (lhs.m01 * rhs.m10)) + (lhs.m02 * rhs.m20)) + (lhs.m03 * rhs.m30));
			v2 = ((((lhs.m00 * rhs.m01) + (lhs.m01 * rhs.m11)) + (lhs.m02 * rhs.m21)) + (lhs.m03 * rhs.m31));
			v3 = ((((lhs.m00 * rhs.m02) + (lhs.m01 * rhs.m12)) + (lhs.m02 * rhs.m22)) + (lhs.m03 * rhs.m32));
			v4 = ((((lhs.m00 * rhs.m03) + (lhs.m01 * rhs.m13)) + (lhs.m02 * rhs.m23)) + (lhs.m03 * rhs.m33));
			v5 = ((((lhs.m10 * rhs.m00) + (lhs.m11 * rhs.m10)) + (lhs.m12 * rhs.m20)) + (lhs.m13 * rhs.m30));
			v6 = ((((lhs.m10 * rhs.m01) + (lhs.m11 * rhs.m11)) + (lhs.m12 * rhs.m21)) + (lhs.m13 * rhs.m31));
			v7 = ((((lhs.m10 * rhs.m02) + (lhs.m11 * rhs.m12)) + (lhs.m12 * rhs.m22)) + (lhs.m13 * rhs.m32));
			v8 = ((((lhs.m10 * rhs.m03) + (lhs.m11 * rhs.m13)) + (lhs.m12 * rhs.m23)) + (lhs.m13 * rhs.m33));
			v9 = ((((lhs.m20 * rhs.m00) + (lhs.m21 * rhs.m10)) + (lhs.m22 * rhs.m20)) + (lhs.m23 * rhs.m30));
			v10 = ((((lhs.m20 * rhs.m01) + (lhs.m21 * rhs.m11)) + (lhs.m22 * rhs.m21)) + (lhs.m23 * rhs.m31));
			v11 = ((((lhs.m20 * rhs.m02) + (lhs.m21 * rhs.m12)) + (lhs.m22 * rhs.m22)) + (lhs.m23 * rhs.m32));
			v12 = ((((lhs.m20 * rhs.m03) + (lhs.m21 * rhs.m13)) + (lhs.m22 * rhs.m23)) + (lhs.m23 * rhs.m33));
			v13 = ((((lhs.m30 * rhs.m00) + (lhs.m31 * rhs.m10)) + (lhs.m32 * rhs.m20)) + (lhs.m33 * rhs.m30));
			v14 = ((((lhs.m30 * rhs.m01) + (lhs.m31 * rhs.m11)) + (lhs.m32 * rhs.m21)) + (lhs.m33 * rhs.m31));
			v15 = ((((lhs.m30 * rhs.m02) + (lhs.m31 * rhs.m12)) + (lhs.m32 * rhs.m22)) + (lhs.m33 * rhs.m32));
			v16 = ((((lhs.m30 * rhs.m03) + (lhs.m31 * rhs.m13)) + (lhs.m32 * rhs.m23)) + (lhs.m33 * rhs.m33));
			lhs.m00 = v;
			lhs.m01 = v2;
			lhs.m02 = v3;
			lhs.m03 = v4;
			lhs.m10 = v5;
			lhs.m11 = v6;
			lhs.m12 = v7;
			lhs.m13 = v8;
			lhs.m20 = v9;
			lhs.m21 = v10;
			lhs.m22 = v11;
			lhs.m23 = v12;
			lhs.m30 = v13;
			lhs.m31 = v14;
			lhs.m32 = v15;
			lhs.m33 = v16;
		}

        /// <summary>
        /// Safe for use on any Unity thread. This is just Unity's Sqrt built-in
        /// function, which for most platforms gets compiled down to the CPU's own SQRT instruction. It's
        /// thus just about as fast as you'll see it get.
        /// </summary>
        public static float SqrtFastestAnyThread( float z ) {
            return Mathf.Sqrt( z );
        }
        
        /// <summary>
        /// Safe for use on any Unity thread. This is just Unity's Sqrt built-in
        /// function, which for most platforms gets compiled down to the CPU's own SQRT instruction. It's
        /// thus just about as fast as you'll see it get.
        /// </summary>
        public static float SqrtFastAnyThread( float z ) {
			return Mathf.Sqrt( z ); 
		}
        
        /// <summary>
        /// For use on the main Unity thread ONLY.
        /// 
        /// A rough square root approximation made by halving the float's exponent
        /// directly through its bits.
        /// </summary>
        public static float SqrtFastestMainThread( float z ) {
            if ( z == 0.0f ) return 0.0f;
            // Both main-thread square roots share this one static union, so two threads calling
            // them at once would overwrite each other's bits. That is why they are restricted to
            // the main thread.
            Mat.unionFloatMainThread.tmp = 0;
            Mat.unionFloatMainThread.f = z;
            // The order matters here. Subtracting 1<<23 first and adding 1<<29 after the shift is
            // what keeps the halved exponent biased correctly. For z=4, the bits 0x40800000 become
            // 0x40000000, which is exactly 2.0.
            Mat.unionFloatMainThread.tmp -= 1 << 23;//subtract one from the exponent
            Mat.unionFloatMainThread.tmp >>= 1;//halve the bits, which roughly halves the exponent
            Mat.unionFloatMainThread.tmp += 1 << 29;//add back half of the exponent bias
            return Mat.unionFloatMainThread.f;
        }

        /// <summary>
        /// For use on the main Unity thread ONLY.
        /// 
        /// Computes the inverse square root with the bit-level approximation and one Newton step,
        /// then multiplies it by the input to get the square root.
        /// </summary>
        public static float SqrtFastMainThread( float z ) {
            if ( z == 0.0f ) return 0.0f;
            Mat.unionFloatMainThread.tmp = 0;
            float sqrtHalf = 0.5f * z;//half of our float's value
            Mat.unionFloatMainThread.f = z;
            // Treats the float's bits as an int and subtracts half of them from a fixed constant,
            // which gives a rough 1/sqrt(z) estimate. The next line refines it with one Newton
            // step, and the last line multiplies by z to turn 1/sqrt into sqrt. Negative or NaN
            // input gives an undefined result.
            Mat.unionFloatMainThread.tmp = 0x5f375a86 - ( Mat.unionFloatMainThread.tmp >> 1 );//the infamous half-semi-magic
            Mat.unionFloatMainThread.f = Mat.unionFloatMainThread.f * ( 1.5f - sqrtHalf * Mat.unionFloatMainThread.f * Mat.unionFloatMainThread.f );
			return Mat.unionFloatMainThread.f * z;
		}

        /// <summary>
        /// A variant of the FloatIntUnion for use on the main Unity thread ONLY
        /// </summary>
        [StructLayout( LayoutKind.Explicit )]
        private struct FloatIntUnionMainThread {
            [FieldOffset( 0 )]
            public float f;
            [FieldOffset( 0 )]
            public int tmp;
        }
        /// <summary>
        /// A static floatint union for use ONLY on the main Unity thread.
        /// </summary>
        private static FloatIntUnionMainThread unionFloatMainThread = new FloatIntUnionMainThread();
		#endregion
	}
}
