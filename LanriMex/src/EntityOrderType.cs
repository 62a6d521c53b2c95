using IxsaTia;
using UnityEngine;
using System;

namespace LanriMex
{
    public enum EntityOrderType : int
    {
        None = 0,

        Move_Normal = 1,
        Move_Decollision = 2,
        Attack = 3,
        Wormhole = 4,
        Assist = 5,
        GetIntoTransport = 6,

        /// <summary>
        /// Length must stay last; it sizes every array indexed by this enum.
        /// </summary>
        Length, //7
    }

    public static class EntityOrderTypeExtensionMethods
    {
        /// <summary>
        /// Valid only after EntityOrderTypeData.Initialize has filled the lookup; before that it
        /// returns null.
        /// </summary>
        public static EntityOrderTypeData GetData( this EntityOrderType Type )
        {
            return EntityOrderTypeData.Lookup[(int)Type];
        }
    }

    //WARNING: On MP games, this caused problems on the Mac somehow.  It operates solely from an index value, and that
    //files just kept showing up as null for some reason.  No idea how or why, but changing this to simply an array
    //seems to have fixed it.  Not that it was going too slowly for use, but this definitely is far faster.
    public class ZenmevelEnumIndexedArray_EntityOrderType<T>
    {
        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_EntityOrderType()
        {
            internalArray = new T[(int)EntityOrderType.Length];
        }

        public T this[EntityOrderType key]
        {
            get
            {
                return internalArray[(int)key];
            }
            set
            {
                internalArray[(int)key] = value;
            }
        }

    }

    public class EntityOrderTypeData
    {
        public readonly EntityOrderType Type;
        public static EntityOrderTypeData[] Lookup = new EntityOrderTypeData[(int)EntityOrderType.Length];

        /// <summary>
        /// Order types without a case below keep white lines.
        /// </summary>
        public readonly Color LineColor = ColorMath.White;

        public EntityOrderTypeData( EntityOrderType Type )
        {
            this.Type = Type;

            switch ( this.Type )
            {
                case EntityOrderType.None:
                    break;
                case EntityOrderType.Length:
                    break;
                case EntityOrderType.Move_Normal:
                    LineColor = ColorMath.Yellow;
                    break;
                case EntityOrderType.Move_Decollision:
                    LineColor = ColorMath.LightOrange;
                    break;
                case EntityOrderType.Attack:
                    LineColor = ColorMath.Red;
                    break;
                case EntityOrderType.Wormhole:
                    LineColor = ColorMath.Blue;
                    break;
                case EntityOrderType.Assist:
                    LineColor = ColorMath.HealthGreenInner;
                    break;
                case EntityOrderType.GetIntoTransport:
                    LineColor = ColorMath.LightCyan;
                    break;
                // Adding an enum value without a case here makes Initialize throw, so each new
                // order type needs a color entry.
                default:
                    throw new Exception( "EntityOrderTypeData.ctor: no switch case defined for '" + Type.ToString() + "'!" );
            }
        }

        /// <summary>
        /// Must run before GetData is used. Fills one entry per enum value from None up to, but not
        /// including, Length.
        /// </summary>
        public static void Initialize()
        {
            for ( EntityOrderType eot = EntityOrderType.None; eot < EntityOrderType.Length; eot += 1 )
                Lookup[(int)eot] = new EntityOrderTypeData( eot );
        }
    }
}
