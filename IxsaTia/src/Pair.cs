/*
 * Holds two, three or four values together, each in a struct form that is copied on assignment and
 * built through a static Create, and a class form that is shared by reference and has a
 * constructor, Create and Clone. RefPairCollection keeps a list of RefPair entries in which no two
 * entries match on both items, because every addition first scans the list for an equal pair.
 */
using System;
using IxsaTia;
using System.Collections.Generic;

namespace IxsaTia {
	public struct Pair<LeftType, RightType> {
		public LeftType LeftItem;
		public RightType RightItem;

		#region Constructors

		/// <summary>
		/// Create assigns every field of an unassigned local before returning it, which C# requires
		/// for a struct local, so a field added to this struct must also be assigned here or the
		/// method will not compile.
		/// </summary>
		public static Pair<LeftType, RightType> Create( LeftType LeftTypeItem, RightType RightTypeItem) {
			Pair<LeftType, RightType> result;
			result.LeftItem = LeftTypeItem;
			result.RightItem = RightTypeItem;
			return result;
		}
		#endregion
	}

	public class RefPair<LeftType, RightType>
	{
		public LeftType LeftItem;
		public RightType RightItem;
		#region Constructors

		public RefPair( LeftType LeftItem, RightType RightItem )
		{
			this.LeftItem = LeftItem;
			this.RightItem = RightItem;
		}
		public static RefPair<LeftType, RightType> Create( LeftType LeftItem, RightType RightItem )
		{
			RefPair<LeftType, RightType> result = new RefPair<LeftType, RightType>( LeftItem, RightItem );
			return result;
		}
		#endregion
		/// <summary>
		/// Clone builds a new RefPair from the current fields, so reassigning LeftItem on the copy
		/// leaves this one alone, while reference-type items stay shared by both.
		/// </summary>
		public RefPair<LeftType, RightType> Clone(){
			return Create( LeftItem, RightItem );
		}
	}

	/// <summary> As combinations are checked against this list of pairs, I noticed
	/// that it would double-add some things for naval at least, because of the shared land-sea free spaces
	/// and could also mess up territorial claims, so this boxes that off by always checking to see if we already
	/// have a pair like this first before adding one. </summary>
	public class RefPairCollection<LeftType,RightType>{
		/// <summary>
		/// A match needs both items to be Equals to the stored ones in the same positions, so a
		/// stored (A, B) does not match a query for (B, A); the scan is linear in the list length.
		/// </summary>
		public bool HasPair(LeftType LeftItem, RightType RightItem){
			RefPair<LeftType,RightType> pair;
			for (int i=0;i<internalCollection.Count;i++){
				pair = internalCollection[i];
				if (pair.LeftItem.Equals(LeftItem) && pair.RightItem.Equals(RightItem))
					return true;
			}
			return false;
		}
		/// <summary>
		/// The same scan as HasPair, but it appends a new RefPair only when no entry matched, so
		/// calling it twice with (3, 7) leaves a single (3, 7) entry.
		/// </summary>
		public void EnsureContains(LeftType LeftItem, RightType RightItem){
			RefPair<LeftType,RightType> pair;
			for (int i=0;i<internalCollection.Count;i++){
				pair = internalCollection[i];
				if (pair.LeftItem.Equals(LeftItem) && pair.RightItem.Equals(RightItem))
					return;
			}
			internalCollection.Add( new RefPair<LeftType, RightType>( LeftItem, RightItem ) );
		}
		/// <summary>
		/// Returns the live internal list rather than a copy, so entries added through it bypass
		/// the duplicate check in EnsureContains.
		/// </summary>
		public System.Collections.Generic.List<RefPair<LeftType,RightType>> GetCollectionAsList(){
			return internalCollection;
		}
		private System.Collections.Generic.List<RefPair<LeftType, RightType>> internalCollection = new System.Collections.Generic.List<RefPair<LeftType, RightType>>();
	}

	public struct ThreeTuple<FirstType, SecondType, ThirdType> {
		public FirstType FirstItem;
		public SecondType SecondItem;
		public ThirdType ThirdItem;

		#region Constructors

		/// <summary>
		/// Like Pair.Create, this must assign all three fields of the local before returning it.
		/// </summary>
		public static ThreeTuple<FirstType, SecondType, ThirdType> Create( FirstType FirstItem,SecondType SecondItem,ThirdType ThirdItem ) {
			ThreeTuple<FirstType, SecondType, ThirdType> result;
			result.FirstItem = FirstItem;
			result.SecondItem = SecondItem;
			result.ThirdItem = ThirdItem;
			return result;
		}
		#endregion
	}

	public class RefThreeTuple<FirstType, SecondType, ThirdType>
	{
		public FirstType FirstItem;
		public SecondType SecondItem;
		public ThirdType ThirdItem;
		#region Constructors

		public RefThreeTuple( FirstType FirstItem, SecondType SecondItem, ThirdType ThirdItem )
		{
			this.FirstItem = FirstItem;
			this.SecondItem = SecondItem;
			this.ThirdItem = ThirdItem;
		}
		public static RefThreeTuple<FirstType, SecondType, ThirdType> Create( FirstType FirstItem, SecondType SecondItem, ThirdType ThirdItem )
		{
			RefThreeTuple<FirstType, SecondType, ThirdType> result = new RefThreeTuple<FirstType, SecondType, ThirdType>( FirstItem, SecondItem, ThirdItem );
			return result;
		}
		#endregion
		/// <summary>
		/// Clone copies the three fields into a new object; reference-type items remain shared
		/// between the original and the copy.
		/// </summary>
		public RefThreeTuple<FirstType, SecondType, ThirdType> Clone(){
			return Create( FirstItem, SecondItem, ThirdItem );
		}
	}

	public struct FourTuple<FirstType, SecondType, ThirdType, FourthType> {
		public FirstType FirstItem;
		public SecondType SecondItem;
		public ThirdType ThirdItem;
		public FourthType FourthItem;

		#region Constructors

		/// <summary>
		/// All four fields are assigned before the struct is returned, so a new field needs its own
		/// assignment here.
		/// </summary>
		public static FourTuple<FirstType, SecondType, ThirdType,FourthType> Create( FirstType FirstItem,SecondType SecondItem,ThirdType ThirdItem,FourthType FourthItem ) {
			FourTuple<FirstType, SecondType, ThirdType, FourthType> result;
			result.FirstItem = FirstItem;
			result.SecondItem = SecondItem;
			result.ThirdItem = ThirdItem;
			result.FourthItem = FourthItem;
			return result;
		}
		#endregion
	}

	public class RefFourTuple<FirstType, SecondType, ThirdType, FourthType>
	{
		public FirstType FirstItem;
		public SecondType SecondItem;
		public ThirdType ThirdItem;
		public FourthType FourthItem;
		#region Constructors

		public RefFourTuple( FirstType FirstItem, SecondType SecondItem, ThirdType ThirdItem, FourthType FourthItem )
		{
			this.FirstItem = FirstItem;
			this.SecondItem = SecondItem;
			this.ThirdItem = ThirdItem;
			this.FourthItem = FourthItem;
		}
		public static RefFourTuple<FirstType, SecondType, ThirdType, FourthType> Create( FirstType FirstItem, SecondType SecondItem, ThirdType ThirdItem, FourthType FourthItem )
		{
			RefFourTuple<FirstType, SecondType, ThirdType, FourthType> result = new RefFourTuple<FirstType, SecondType, ThirdType, FourthType>( FirstItem, SecondItem, ThirdItem, FourthItem );
			return result;
		}
		#endregion
		/// <summary>
		/// Clone produces a separate holder with the same four values, so reassigning a field on
		/// one does not affect the other.
		/// </summary>
		public RefFourTuple<FirstType, SecondType, ThirdType, FourthType> Clone(){
			return Create( FirstItem, SecondItem, ThirdItem, FourthItem );
		}
	}
}
