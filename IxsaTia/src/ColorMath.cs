/*
 * Holds a fixed palette of Unity Color values plus the conversions and blends that build and
 * adjust them. Most palette entries go through FromRGB or FromARGB, which scale 0..255 integers
 * into Unity's 0..1 floats. Some palette entries are packed into signed ARGB ints by
 * SerializeToInt, and DeserializeFromInt unpacks such ints. Brightness and hue changes go through
 * RGBToHSV, a shift in HSV space, and then HSVToRGB back again. The lerp, texture and hex helpers
 * stand alone apart from using CreateColor, the palette's White, or Unity's Color.Lerp.
 */
using System;
using UnityEngine;

namespace IxsaTia
{
    public class ColorMath
    {
        /// <summary>
        /// Every palette field is static readonly and is set when the class is first used, in
        /// declaration order. Any field built from another field must therefore come after it. The
        /// Serialized ints, LightViolet and A64Gold all depend on this order.
        /// </summary>
        public static readonly Color ShipMovementColor = ColorMath.FromARGB(64, 131, 244, 235);
        public static readonly Color WhiteHalfA = ColorMath.FromARGB(128, 255, 255, 255);
        public static readonly Color WhiteThreeQuartersA = ColorMath.FromARGB(196, 255, 255, 255);
        public static readonly Color WhiteQuarterA = ColorMath.FromARGB(64, 255, 255, 255);
        public static readonly Color AlmostBlack = ColorMath.FromRGB(1, 1, 1);
        public static readonly Color AlmostWhite = ColorMath.FromRGB(254, 254, 254);
        /// <summary>
        /// AlmostWhite is (254,254,254,255), so this packs to 0xFEFEFEFF as a signed int, a
        /// negative value because alpha fills the top byte.
        /// </summary>
        public static readonly int AlmostWhiteSerialized = ColorMath.SerializeToInt(ColorMath.AlmostWhite);

        public static readonly Color DropdownTextColor = ColorMath.FromRGB(255, 224, 196);
        public static readonly Color MenuTextColor = ColorMath.FromRGB(255, 224, 196);
        public static readonly Color Pink = ColorMath.FromRGB(255, 70, 255);
        public static readonly Color LightPink = ColorMath.FromRGB(255, 171, 198);
        public static readonly Color DarkOrange = ColorMath.FromRGB(230, 114, 0);
        public static readonly Color LightOrange = ColorMath.FromRGB(255, 205, 33);
        public static readonly Color LightOrangeHalfA = ColorMath.FromARGB(128, 255, 205, 33);
        public static readonly Color LightYellow = ColorMath.FromRGB(255, 255, 144);
        /// <summary>
        /// These bracketed hex strings are plain text values, not Color values, and nothing in this
        /// class parses or checks them against the Color fields.
        /// </summary>
        public static readonly string LightYellowString = "[#fffc26]";
        public static readonly Color LightYellowHalfA = ColorMath.FromARGB(128, 255, 255, 144);
        public static readonly Color DeepYellow = ColorMath.FromRGB(250, 235, 101);
        public static readonly Color DeepOrangeYellow = ColorMath.FromRGB(244, 197, 33);
        public static readonly Color Yellow = ColorMath.FromRGB(220, 220, 144);
        public static readonly Color YellowHalfA = ColorMath.FromARGB(128, 220, 220, 144);
        public static readonly Color YellowThreeQuartersA = ColorMath.FromARGB(192, 220, 220, 144);
        public static readonly string YellowString = "[#dcdc26]";
        public static readonly Color YellowFull = ColorMath.FromRGB(255, 255, 60);
        public static readonly int YellowFullSerialized = ColorMath.SerializeToInt(ColorMath.YellowFull);
        public static readonly Color YellowPlain = ColorMath.FromRGB(255, 255, 0);
        public static readonly Color DarkYellow = ColorMath.FromRGB(140, 140, 60);
        public static readonly Color LighterRed = ColorMath.FromRGB(255, 150, 150);
        public static readonly Color LightRed = ColorMath.FromRGB(255, 120, 120);
        public static readonly Color LessLightRed = ColorMath.FromRGB(255, 50, 50);
        public static readonly string LightRedString = "[#ff2626]";
        public static readonly string LightGreenString = "[#26ff26]";
        public static readonly Color LightRedHalfA = ColorMath.FromARGB(128, 255, 120, 120);
        public static readonly Color LightRedQuarterA = ColorMath.FromARGB(60, 255, 120, 120);
        public static readonly Color DarkKhaki = ColorMath.FromRGB(152, 152, 79);
        public static readonly Color Khaki = ColorMath.FromRGB(191, 181, 119);
        public static readonly Color LightGray = ColorMath.FromRGB(188, 188, 188);
        public static readonly Color ReallyLightGray = ColorMath.FromRGB(225, 225, 225);
        public static readonly Color DarkGray = ColorMath.FromRGB(78, 78, 78);
        public static readonly Color DarkGray_More1 = ColorMath.FromRGB(48, 48, 48);
        public static readonly Color DarkGray_More2 = ColorMath.FromRGB(18, 18, 18);
        public static readonly Color SemiDarkGray = ColorMath.FromRGB(108, 108, 108);
        public static readonly Color FogOfWarGray = ColorMath.FromRGB(48, 48, 48);
        public static readonly Color LessDarkGray = ColorMath.FromRGB(168, 168, 168);
        public static readonly Color DarkestGray = ColorMath.FromRGB(44, 44, 44);
        public static readonly Color DarkerGray = ColorMath.FromRGB(48, 48, 48);
        public static readonly Color DarkerGrayRed = ColorMath.FromRGB(58, 38, 38);
        public static readonly Color LightestGray = ColorMath.FromRGB(230, 230, 230);
        public static readonly Color DarkBlue = ColorMath.FromRGB(0, 39, 108);

        public static readonly Color DarkRed = ColorMath.FromRGB(108, 0, 0);
        public static readonly int DarkRedSerialized = ColorMath.SerializeToInt(ColorMath.DarkRed);
        public static readonly Color DarkerRed = ColorMath.FromRGB(48, 0, 0);
        public static readonly Color LightestRed = ColorMath.FromRGB(255, 230, 230);

        public static readonly Color DarkGreen = ColorMath.FromRGB(0, 65, 0);

        public static readonly Color LessLightGreen = ColorMath.FromRGB(50, 255, 50);
        public static readonly Color LightGreen = ColorMath.FromRGB(70, 255, 70);
        public static readonly Color LightGreenHalfA = ColorMath.FromARGB(130, 70, 255, 70);
        public static readonly Color LighterGreen = ColorMath.FromRGB(150, 255, 150);
        public static readonly Color LightSkyBlue = ColorMath.FromRGB(140, 140, 255);
        public static readonly Color RoyalBlue = ColorMath.FromRGB(36, 128, 187);
        public static readonly Color FreeButtonOrange = ColorMath.FromRGB(187, 95, 36);

        public static readonly Color PotionBlue = ColorMath.FromRGB(137, 118, 161);
        public static readonly Color IceBlue = ColorMath.FromRGB(95, 245, 255);
        public static readonly Color SnowBlue = ColorMath.FromRGB(200, 255, 255);
        public static readonly Color SeaSliderBlue = ColorMath.FromRGB(13, 103, 125);
        public static readonly Color DarkTeal = ColorMath.FromRGB(23, 42, 51);
        public static readonly Color IceWhipBlue = ColorMath.FromRGB(107, 154, 214);
        public static readonly Color OrangeBrown = ColorMath.FromRGB(184, 121, 33);
        public static readonly Color MintGreen = ColorMath.FromRGB(108, 194, 100);
        public static readonly Color LightTurquoise = ColorMath.FromRGB(139, 244, 210);
        public static readonly Color HazeGray = ColorMath.FromRGB(155, 172, 185);
        public static readonly Color TiffanyBlue = ColorMath.FromRGB(87, 163, 206);
        public static readonly Color Coral = ColorMath.FromRGB(255, 173, 147);
        public static readonly Color NavyBlue = ColorMath.FromRGB(41, 62, 191);
        public static readonly Color PaleYellow = ColorMath.FromRGB(255, 255, 124);
        public static readonly Color LightWhipBlue = ColorMath.FromRGB(138, 174, 248);
        public static readonly Color PalePurple = ColorMath.FromRGB(152, 160, 199);
        public static readonly Color LightPurple = ColorMath.FromRGB(234, 161, 255);
        public static readonly string LightPurpleString = "[#EAA1FF]";
        public static readonly Color BlueTopaz = ColorMath.FromRGB(72, 188, 242);
        public static readonly Color Chartreuse = ColorMath.FromRGB(72, 188, 242);

        public static readonly Color GridLineBlue1 = ColorMath.FromARGB(150, 44, 157, 189);
        public static readonly Color GridLineBlue2 = ColorMath.FromARGB(100, 77, 167, 192);
        public static readonly Color GridMouseoverBGBlue = ColorMath.FromARGB(75, 44, 157, 189);
        public static readonly Color GridLineYellow1 = ColorMath.FromARGB(150, 214, 212, 28);
        public static readonly Color GridLineYellow2 = ColorMath.FromARGB(150, 219, 217, 7);

        public static readonly Color MenuTabSelected = ColorMath.FromRGB(255, 177, 66);

        public static readonly Color EffectBronze = ColorMath.FromRGB(212, 150, 13);
        public static readonly Color EffectCopper = ColorMath.FromRGB(204, 185, 1);
        public static readonly Color EffectIron = ColorMath.FromRGB(61, 201, 103);
        public static readonly Color EffectSteel = ColorMath.FromRGB(56, 152, 255);

        /// <summary>
        /// The FromARGB overload that takes a Color keeps Unity's built-in red, green and blue and
        /// only replaces alpha. Here 120/255 gives about 0.47.
        /// </summary>
        public static readonly Color A120White = ColorMath.FromARGB(120, Color.white);
        public static readonly Color Black = Color.black;
        public static readonly Color BlackHalfA = ColorMath.FromARGB(128, Color.black);
        public static readonly Color BlackQuarterA = ColorMath.FromARGB(64, Color.black);
        public static readonly Color BlackThreeQuartersA = ColorMath.FromARGB(192, Color.black);
        /// <summary>
        /// Color.black is (0,0,0,1), so alpha 255 lands in the top byte and the packed int is
        /// 0xFF000000, which is -16777216.
        /// </summary>
        public static readonly int BlackSerialized = ColorMath.SerializeToInt(ColorMath.Black);
        /// <summary>
        /// Unity's three-argument Color constructor sets alpha to 1, so this is opaque.
        /// </summary>
        public static readonly Color SemiBlack = new Color(0.3f, 0.3f, 0.3f);
        public static readonly int SemiBlackSerialized = ColorMath.SerializeToInt(ColorMath.SemiBlack);
        public static readonly Color Gray = Color.gray;


        public static readonly Color A120Crimson = ColorMath.FromARGB(120, 220, 20, 60);
        public static readonly Color A120DarkSlateGray = ColorMath.FromARGB(120, 47, 79, 79);
        public static readonly Color A140Gray = ColorMath.FromARGB(140, Color.gray);
        public static readonly Color A150Gray = ColorMath.FromARGB(150, Color.gray);
        public static readonly Color A160Gray = ColorMath.FromARGB(160, Color.gray);
        public static readonly Color A100Gray = ColorMath.FromARGB(100, Color.gray);
        public static readonly Color A80Gray = ColorMath.FromARGB(80, Color.gray);
        public static readonly Color A40Gray = ColorMath.FromARGB(40, Color.gray);
        public static readonly Color A180Gray160 = ColorMath.FromARGB(180, 160, 160, 160);
        public static readonly Color A230Gray30 = ColorMath.FromARGB(230, 30, 30, 30);
        public static readonly Color A160White = ColorMath.FromARGB(160, 255, 255, 255);
        public static readonly Color A140White = ColorMath.FromARGB(140, 255, 255, 255);

        public static readonly Color A60Plum = ColorMath.FromARGB(60, 221, 160, 221);
        public static readonly Color A80Brown = ColorMath.FromARGB(80, 93, 64, 40);
        public static readonly Color YouBlue = ColorMath.FromRGB(110, 180, 252);
        public static readonly Color AlliesYellow = ColorMath.FromRGB(246, 221, 80);
        public static readonly Color EnemyRed = ColorMath.FromRGB(246, 123, 100);


        //Map Colors-------------
        public static readonly Color ZoomIndicator = ColorMath.FromARGB(190, 0, 0, 0);

        public static readonly Color A180Gray40 = ColorMath.FromARGB(180, 40, 40, 40);
        public static readonly Color FogOfWar = ColorMath.FromARGB(140, 10, 10, 10);
        public static readonly Color HalfGrayHalfA = ColorMath.FromARGB(128, 128, 128, 128);

        public static readonly Color HealthGreenOuter = ColorMath.FromARGB(255, 29, 70, 29);
        public static readonly Color HealthGreenInner = ColorMath.FromARGB(255, 79, 255, 76);
        public static readonly Color HealthYellowOuter = ColorMath.FromARGB(255, 69, 70, 29);
        public static readonly Color HealthYellowInner = ColorMath.FromARGB(255, 255, 249, 76);
        public static readonly Color HealthRedOuter = ColorMath.FromARGB(255, 70, 29, 29);
        public static readonly Color HealthRedInner = ColorMath.FromARGB(255, 255, 122, 76);

        public static readonly Color ProductivityGreen = ColorMath.FromRGB(186, 255, 52);
        public static readonly Color EXPOuter = ColorMath.FromRGB(72, 35, 206);
        public static readonly Color EXPInner = ColorMath.FromRGB(182, 153, 233);
        public static readonly Color ChargeOuter = ColorMath.FromRGB(54, 38, 0);
        public static readonly Color ChargeInner = ColorMath.FromRGB(246, 150, 0);
        public static readonly Color DangerOuter = ColorMath.FromRGB(70, 22, 0);
        public static readonly Color DangerInner = ColorMath.FromRGB(228, 72, 0);

        public static readonly Color White = ColorMath.FromARGB(255, 255, 255, 255);
        public static readonly Color White75A = ColorMath.FromARGB(192, 255, 255, 255);
        /// <summary>
        /// An alpha of 26/255 comes to about 0.102, roughly ten percent.
        /// </summary>
        public static readonly Color White10A = ColorMath.FromARGB(26, 255, 255, 255);
        public static readonly Color White50A = ColorMath.FromARGB(128, 255, 255, 255);
        public static readonly string WhiteString = "[#ffffff]";
        public static readonly string GrayString = "[#999999]";


        public static readonly Color MinimapBox = ColorMath.FromRGB(133, 214, 253);
        public static readonly Color MinimapCanBuildCircle = ColorMath.FromARGB(64, 0, 255, 0);
        public static readonly Color MinimapCanMoveWithoutPenaltyCircle = ColorMath.FromARGB(64, 255, 255, 0);

        public static readonly Color Red = ColorMath.FromRGB(255, 0, 0);
        public static readonly Color RedHalfA = ColorMath.FromARGB(128, 255, 0, 0);
        public static readonly Color RedThirdA = ColorMath.FromARGB(85, 255, 0, 0);
        /// <summary>
        /// Red packs to 0xFFFF0000, which as a signed int is -65536. DeserializeFromInt turns that
        /// back into (255,255,0,0) as A,R,G,B.
        /// </summary>
        public static readonly int RedSerialized = ColorMath.SerializeToInt(ColorMath.Red);
        public static readonly Color Green = ColorMath.FromRGB(0, 128, 0);
        public static readonly Color Blue = ColorMath.FromRGB(0, 0, 255);
        public static readonly Color Tomato = ColorMath.FromRGB(255, 99, 71);
        public static readonly Color YellowGreen = ColorMath.FromRGB(154, 205, 50);
        public static readonly int YellowGreenSerialized = ColorMath.SerializeToInt(ColorMath.YellowGreen);
        public static readonly Color PowderBlue = ColorMath.FromRGB(176, 224, 230);
        public static readonly int PowderBlueSerialized = ColorMath.SerializeToInt(ColorMath.PowderBlue);
        public static readonly Color DarkViolet = ColorMath.FromRGB(148, 0, 211);
        public static readonly int DarkVioletSerialized = ColorMath.SerializeToInt(ColorMath.DarkViolet);
        /// <summary>
        /// Worked through ConditionallyAdjustBrightness0To1: 150/255 ≈ 0.588 is positive, and the
        /// lowest channel of DarkViolet is 0, so Diff is 0.588. Value 211/255 ≈ 0.827 plus 0.588
        /// clamps to 1. Hue and saturation stay the same, so every channel is scaled by 1/0.827,
        /// giving about (0.70, 0, 1).
        /// </summary>
        public static readonly Color LightViolet = ColorMath.ConditionallyAdjustBrightness0To255(DarkViolet, 150);
        public static readonly Color HotPink = ColorMath.FromRGB(255, 105, 180);
        public static readonly int HotPinkSerialized = ColorMath.SerializeToInt(ColorMath.HotPink);
        public static readonly Color Turquoise = ColorMath.FromRGB(64, 224, 208);
        public static readonly int TurquoiseSerialized = ColorMath.SerializeToInt(ColorMath.Turquoise);
        public static readonly Color LightBlue = ColorMath.FromRGB(173, 216, 230);
        public static readonly Color LightBlueHalfA = ColorMath.FromARGB(128, 173, 216, 230);
        public static readonly string LightBlueString = "[#ADD8E6]";
        public static readonly Color LessLightBlue = ColorMath.FromRGB(123, 166, 250);
        public static readonly int LightBlueSerialized = ColorMath.SerializeToInt(ColorMath.LightBlue);
        /// <summary>
        /// Alpha 0 with white channels packs to 0x00FFFFFF, which is 16777215, the only positive
        /// value among these packed whites.
        /// </summary>
        public static readonly Color Transparent = ColorMath.FromARGB(0, 255, 255, 255);
        public static readonly int TransparentSerialized = ColorMath.SerializeToInt(ColorMath.Transparent);
        public static readonly Color DarkMagenta = ColorMath.FromRGB(139, 0, 139);
        public static readonly Color LightMagenta = ColorMath.FromRGB(200, 46, 215);
        public static readonly Color VeryLightMagenta = ColorMath.FromRGB(154, 123, 237);
        public static readonly Color Maroon = ColorMath.FromRGB(128, 0, 0);
        public static readonly Color Crimson = ColorMath.FromRGB(220, 20, 60);
        public static readonly Color SlateGray = ColorMath.FromRGB(112, 128, 144);
        public static readonly Color DarkSlateGray = ColorMath.FromRGB(47, 79, 79);
        public static readonly Color DarkSlateBlue = ColorMath.FromRGB(72, 61, 139);
        public static readonly Color Lime = ColorMath.FromRGB(0, 255, 0);
        public static readonly Color DarkOliveGreen = ColorMath.FromRGB(85, 107, 47);
        public static readonly Color SeaGreen = ColorMath.FromRGB(46, 139, 87);
        public static readonly Color Orange = ColorMath.FromRGB(255, 165, 0);
        public static readonly Color OrangeEmber = ColorMath.FromRGB(255, 109, 0);
        public static readonly Color OrangeRed = ColorMath.FromRGB(255, 69, 0);
        public static readonly Color Plum = ColorMath.FromRGB(221, 160, 221);
        public static readonly Color Cyan = ColorMath.FromRGB(0, 255, 255);
        public static readonly Color LightCyan = ColorMath.FromRGB(125, 252, 250);
        public static readonly Color DeepSkyBlue = ColorMath.FromRGB(0, 191, 255);
        public static readonly Color Brown = ColorMath.FromRGB(165, 42, 42);
        public static readonly Color DarkBrown = ColorMath.FromRGB(56, 37, 0);
        public static readonly Color Chocolate = ColorMath.FromRGB(56, 37, 0);
        public static readonly Color Beige = ColorMath.FromRGB(245, 245, 220);
        public static readonly Color Salmon = ColorMath.FromRGB(250, 128, 114);
        public static readonly Color LightSalmon = ColorMath.FromRGB(255, 160, 122);
        public static readonly Color Gold = ColorMath.FromRGB(255, 215, 0);
        public static readonly Color A64Gold = ColorMath.FromARGB(64, ColorMath.Gold);
        public static readonly Color SkyBlue = ColorMath.FromRGB(135, 206, 235);
        public static readonly Color SkyBlueHalfA = ColorMath.FromARGB(128, 135, 206, 235);
        public static readonly Color LimeGreen = ColorMath.FromRGB(50, 205, 50);
        public static readonly Color Purple = ColorMath.FromRGB(128, 0, 128);
        public static readonly Color IndianRed = ColorMath.FromRGB(205, 92, 92);
        public static readonly Color Tan = ColorMath.FromRGB(210, 180, 140);
        public static readonly Color DarkTan = ColorMath.FromRGB(123, 114, 77);
        public static readonly Color Thistle = ColorMath.FromRGB(216, 191, 216);
        public static readonly Color RosyBrown = ColorMath.FromRGB(188, 143, 143);
        public static readonly Color SandyBrown = ColorMath.FromRGB(244, 164, 96);
        public static readonly Color PaleVioletRed = ColorMath.FromRGB(219, 112, 147);
        public static readonly Color Orchid = ColorMath.FromRGB(218, 112, 214);
        public static readonly Color Firebrick = ColorMath.FromRGB(178, 34, 34);
        public static readonly Color VeryLightBlue = ColorMath.FromRGB(180, 255, 255);
        public static readonly Color Banana = ColorMath.FromRGB(233, 233, 74);
        public static readonly Color LightLeafGreen = ColorMath.FromRGB(123, 181, 74);
        public static readonly Color LeafGreen = ColorMath.FromRGB(24, 155, 26);
        public static readonly Color BrightLeaf = ColorMath.FromRGB(0, 222, 0);
        public static readonly Color DarkLeaf = ColorMath.FromRGB(52, 92, 11);
        public static readonly Color Stone = ColorMath.FromRGB(158, 142, 92);
        public static readonly Color DarkStone = ColorMath.FromRGB(138, 110, 62);
        public static readonly Color StoneYellow = ColorMath.FromRGB(255, 248, 162);
        public static readonly Color Clay = ColorMath.FromRGB(154, 106, 92);
        public static readonly Color Sand = ColorMath.FromRGB(253, 229, 210);
        public static readonly Color LightCobalt = ColorMath.FromRGB(92, 115, 214);
        public static readonly Color MapRoomBasic = ColorMath.FromRGB(0, 91, 136);
        public static readonly Color MapRoomDanger = ColorMath.FromRGB(128, 8, 68);
        public static readonly Color MapRoomSafe = ColorMath.FromRGB(41, 162, 207);
        public static readonly Color MapRoomSecret = ColorMath.FromRGB(56, 56, 56);


        /// <summary>
        /// Further bracketed hex strings, kept as text only like the others above.
        /// </summary>
        public static readonly string RarityGreenString = "[#1eff00]";
        public static readonly string RarityBlueString = "[#0080ff]";
        public static readonly string RarityPurpleString = "[#b048f8]";
        public static readonly string RarityOrangeString = "[#ff8000]";

        /// <summary>
        /// Integer channels are divided by 255.0f, so 255 becomes 1 and 128 becomes about 0.502.
        /// Values outside 0..255 are not clamped and yield floats outside 0..1.
        /// </summary>
        public static Color FromRGB(int R, int G, int B)
        {
            return CreateColor(R / 255.0f, G / 255.0f, B / 255.0f, 1.0f);
        }
        /// <summary>
        /// Same scaling as FromRGB, but alpha is given first. For example, FromARGB(128,255,0,0)
        /// gives red at about 0.502 alpha.
        /// </summary>
        public static Color FromARGB(int A, int R, int G, int B)
        {
            return CreateColor(R / 255.0f, G / 255.0f, B / 255.0f, A / 255.0f);
        }
        /// <summary>
        /// Copies only the rgb of C, so C's own alpha is discarded rather than blended.
        /// </summary>
        public static Color FromARGB(int A, Color C)
        {
            float a = A / 255f;
            return CreateColor(C.r, C.g, C.b, a);
        }
        /// <summary>
        /// Unpacks A in the top byte down to B in the bottom byte. Each left shift moves the wanted
        /// byte to the top, and the arithmetic right shift by 24 brings it down. The &amp; 255
        /// removes the sign bits that the signed shift copies in, so 0xFF bytes come out as 255
        /// rather than -1.
        /// </summary>
        public static Color DeserializeFromInt(int ARGB)
        {
            int A = (ARGB >> 24) & 255;
            int R = (ARGB << 8 >> 24) & 255;
            int G = (ARGB << 16 >> 24) & 255;
            int B = (ARGB << 24 >> 24) & 255;

            return FromARGB(A, R, G, B);
        }
        /// <summary>
        /// Each channel is multiplied by 255 and cast to byte, which truncates rather than rounds.
        /// The alpha byte goes into bits 24..31, so any alpha of 128 or more gives a negative int.
        /// </summary>
        public static int SerializeToInt(Color C)
        {
            byte A = (byte)(C.a * 255), R = (byte)(C.r * 255), G = (byte)(C.g * 255), B = (byte)(C.b * 255);
            int ARGB = (A << 24) + (R << 16) + (G << 8) + B;
            return ARGB;
        }
        /// <summary>
        /// Replaces alpha outright. The three-argument overload can multiply it instead.
        /// </summary>
        public static Color FromAlphaAndColor(Color C, float A)
        {
            return FromAlphaAndColor(C, A, false);
        }
        /// <summary>
        /// With BlendAlphas set, the alpha values multiply: C.a 0.5 and A 0.5 give 0.25. Without
        /// it, the result's alpha is just 0.5.
        /// </summary>
        public static Color FromAlphaAndColor(Color C, float A, bool BlendAlphas)
        {
            if (BlendAlphas)
                return CreateColor(C.r, C.g, C.b, C.a * A);
            else
                return CreateColor(C.r, C.g, C.b, A);
        }
        /// <summary>
        /// Adds AdjustmentAmount to the HSV value (the largest channel), clamped to 0..1, while hue
        /// and saturation are kept.
        /// </summary>
        public static Color AdjustBrightness0To1(Color C, float AdjustmentAmount)
        {
            return ShiftColorHSV(C, 0f, 0f, AdjustmentAmount);
        }
        /// <summary>
        /// The HSV value is the largest of r, g and b, so (0.2,0.9,0.4) returns 0.9.
        /// </summary>
        public static float GetBrightness0To1(Color C)
        {
            return RGBToHSV(new Vector3(C.r, C.g, C.b)).z;
        }
        /// <summary>
        /// Assigns the struct fields directly, with no clamping of any channel.
        /// </summary>
        public static Color CreateColor(float R, float G, float B, float A)
        {
            Color C;
            C.r = R;
            C.g = G;
            C.b = B;
            C.a = A;
            return C;
        }
        /// <summary>
        /// Scales a 0..255 level to 0..1 the same way FromRGB does, then defers to the float
        /// version.
        /// </summary>
        public static Color ConditionallyAdjustBrightness0To255(Color C, int OptimalLevel)
        {
            return ConditionallyAdjustBrightness0To1(C, (float)OptimalLevel / 255.0f);
        }
        /// <summary>
        /// A positive level adds (level minus the lowest channel) to the HSV value, so the dimmest
        /// channel would rise to the level if nothing clamped. A zero or negative level subtracts
        /// the largest channel and adds the level's magnitude, which moves the value to exactly
        /// |level|. For example, -0.2 on a color whose largest channel is 0.9 gives Diff -0.7, so
        /// value 0.9 drops to 0.2. A level of 0 takes the else branch and yields black.
        /// </summary>
        public static Color ConditionallyAdjustBrightness0To1(Color C, float OptimalLevel)
        {
            float Diff = OptimalLevel;
            if (OptimalLevel > 0)
            {
                float Min = Math.Min(C.r, C.g);
                Min = Math.Min(Min, C.b);
                Diff -= Min;
            }
            else
            {
                Diff *= -1;

                float Max = Math.Max(C.r, C.g);
                Max = Math.Max(Max, C.b);
                Diff -= Max;
            }

            // The shift is applied in HSV space, so hue and saturation are kept and only the
            // clamped value changes.
            return AdjustBrightness0To1(C, Diff);
        }
        /// <summary>
        /// Adds offsets per channel and caps each sum at 1. Alpha always comes from C, and the
        /// offsets' alpha is ignored.
        /// </summary>
        public static Color AddColors(Color C, Color DiffuseOffsets)
        {
            // With all three offsets zero, C is returned as is, including any channel already
            // above 1 that the cap below would otherwise lower.
            if (DiffuseOffsets.r == 0 &&
                DiffuseOffsets.g == 0 &&
                DiffuseOffsets.b == 0)
            {
                return C; //no math needed
            }

            float R = C.r + DiffuseOffsets.r;
            float G = C.g + DiffuseOffsets.g;
            float B = C.b + DiffuseOffsets.b;

            // Only the upper limit is clamped here.
            if (R > 1) R = 1;
            if (G > 1) G = 1;
            if (B > 1) B = 1;

            return CreateColor(R, G, B, C.a);
        }
        /// <summary>
        /// Hue wraps around by a single 1.0, so a hue of 0.9 shifted by 0.3 becomes 0.2. Saturation
        /// and value are clamped instead of wrapped. Alpha passes through unchanged.
        /// </summary>
        public static Color ShiftColorHSV(Color C, float HueShift, float SaturationShift, float ValueShift)
        {
            Vector3 HSV = RGBToHSV(new Vector3(C.r, C.g, C.b));

            HSV.x += HueShift;
            if (HSV.x > 1.0) HSV.x -= 1.0f;
            if (HSV.x < 0.0) HSV.x += 1.0f;

            HSV.y += SaturationShift;
            if (HSV.y > 1.0) HSV.y = 1.0f;
            if (HSV.y < 0.0) HSV.y = 0.0f;

            HSV.z += ValueShift;
            if (HSV.z > 1.0) HSV.z = 1.0f;
            if (HSV.z < 0.0) HSV.z = 0.0f;

            HSV = HSVToRGB(HSV);

            return new Color(HSV.x, HSV.y, HSV.z, C.a);
        }

        public static Color ShiftColorHue(Color C, float HueShift)
        {
            // Colors that are almost fully transparent are returned untouched, which skips the HSV
            // round trip when the change could not be seen.
            if (C.a <= 0.01f)
                return C;

            Vector3 HSV = RGBToHSV(new Vector3(C.r, C.g, C.b));

            // Only a hue above 1 is wrapped here. No lower wrap or clamp happens, and saturation
            // and value are kept as they are.
            HSV.x += HueShift;
            if (HSV.x > 1.0) HSV.x -= 1.0f;

            HSV = HSVToRGB(HSV);

            return new Color(HSV.x, HSV.y, HSV.z, C.a);
        }


        /// <summary>
        /// Returns hue, saturation and value, each in 0..1. When two channels tie for the maximum,
        /// the later check wins: blue over green, and green over red. Example: red (1,0,0) gives d
        /// = 1 and channelDeltas = (3,4,4)/6, so the hue is 4/6 - 4/6 = 0.
        /// </summary>
        public static Vector3 RGBToHSV(Vector3 RGB)
        {
            Vector3 HSV = new Vector3(0, 0, 0);

            float MinRGB, MaxRGB;


            // Pairs the first two channels, then folds in blue, to get the largest and smallest
            // channel.
            MaxRGB = Mathf.Max(RGB.x, RGB.y);
            MinRGB = Mathf.Min(RGB.x, RGB.y);


            MaxRGB = Mathf.Max(RGB.z, MaxRGB);
            MinRGB = Mathf.Min(RGB.z, MinRGB);


            HSV.z = MaxRGB;
            float d = (MaxRGB - MinRGB);
            Vector3 triple = new Vector3(d * 3.0f, d * 3.0f, d * 3.0f);
            float maxD6 = d * 6.0f;
            // Black has a value of 0, so saturation is set to 0 rather than dividing by zero.
            HSV.y = HSV.z == 0 ? 0 : d / HSV.z;
            if (d == 0)
                return HSV; //gray has no hue

            // Each entry becomes (V - channel)/(6d) + 0.5. The 0.5 terms cancel in the differences
            // below, leaving the distance of each channel from the maximum in sixths of a turn.
            Vector3 channelDeltas = new Vector3(HSV.z, HSV.z, HSV.z) - RGB + triple;
            channelDeltas.x /= maxD6;
            channelDeltas.y /= maxD6;
            channelDeltas.z /= maxD6;
            // Green (0,1,0) gives deltas (4,3,4)/6, so the green branch sets hue to 1/3 + 4/6 -
            // 4/6 = 1/3.
            if (RGB.x == HSV.z) HSV.x = channelDeltas.z - channelDeltas.y;
            if (RGB.y == HSV.z) HSV.x = 0.33333334f + channelDeltas.x - channelDeltas.z;
            if (RGB.z == HSV.z) HSV.x = 0.6666667f + channelDeltas.y - channelDeltas.x;
            // Red-dominant colors leaning toward blue come out negative. For example, (1,0,0.5)
            // gives 3.5/6 - 4/6 ≈ -0.083, which this turns into about 0.917.
            if (HSV.x < 0) HSV.x += 1.0f;

            return HSV;
        }

        public static Vector3 HSVToRGB(Vector3 HSV)
        {
            // hPrime selects one of six 60-degree sectors. a is the lowest channel, b falls and c
            // rises across a sector by the fractional part of hPrime.
            float hPrime = HSV.x * 6f;
            float a = HSV.z * (1.0f - HSV.y);
            float b = HSV.z * (1.0f - (HSV.y * (hPrime - Mathf.Floor(hPrime))));
            float c = HSV.z * (1.0f - (HSV.y * (1.0f - (hPrime - Mathf.Floor(hPrime)))));


            // The checks run from the highest sector to the lowest, and each overwrites RGB, so
            // the last true test, the smallest bound above hPrime, decides. Example: HSV (1/3,1,1)
            // gives hPrime 2, which fails "< 2" but passes "< 3". With a 0 and c 0, the result is
            // (0,1,0).
            Vector3 RGB = new Vector3(HSV.z, a, b);
            if (hPrime < 5) RGB = new Vector3(c, a, HSV.z);
            if (hPrime < 4) RGB = new Vector3(a, b, HSV.z);
            if (hPrime < 3) RGB = new Vector3(a, HSV.z, c);
            if (hPrime < 2) RGB = new Vector3(b, HSV.z, a);
            if (hPrime < 1) RGB = new Vector3(HSV.z, c, a);


            return RGB;
        }

        /// <summary>
        /// Subtracts per channel and floors each result at 0. Only the lower limit is clamped, and
        /// alpha comes from C.
        /// </summary>
        public static Color SubtractColors(Color C, Color DiffuseOffsets)
        {
            // Zero offsets return C directly without flooring its channels.
            if (DiffuseOffsets.r == 0 &&
                DiffuseOffsets.g == 0 &&
                DiffuseOffsets.b == 0)
                return C; //no math needed

            float R = C.r - DiffuseOffsets.r;
            float G = C.g - DiffuseOffsets.g;
            float B = C.b - DiffuseOffsets.b;

            if (R < 0) R = 0;
            if (G < 0) G = 0;
            if (B < 0) B = 0;

            return new Color(R, G, B, C.a);
        }
        /// <summary>
        /// Offsets are scaled by PercentageStrength first: r 0.8 minus 0.5 × 0.4 gives 0.6. The
        /// zero-offset shortcut checks only the offsets, not the strength.
        /// </summary>
        public static Color SubtractColors(Color C, Color DiffuseOffsets, float PercentageStrength)
        {
            if (DiffuseOffsets.r == 0 &&
                DiffuseOffsets.g == 0 &&
                DiffuseOffsets.b == 0)
                return C; //no math needed

            float R = C.r - (PercentageStrength * DiffuseOffsets.r);
            float G = C.g - (PercentageStrength * DiffuseOffsets.g);
            float B = C.b - (PercentageStrength * DiffuseOffsets.b);

            if (R < 0) R = 0;
            if (G < 0) G = 0;
            if (B < 0) B = 0;

            return new Color(R, G, B, C.a);
        }

        /// <summary>
        /// Raises every channel to at least (highest - MaxDifference), pulling the color toward
        /// gray from below. For example, (0.9,0.2,0.5) with 0.3 gives a floor of 0.6 and the result
        /// (0.9,0.6,0.6).
        /// </summary>
        public static Color ReduceStaturation(Color C, float MaxDifference)
        {
            float R = C.r;
            float G = C.g;
            float B = C.b;

            float Highest = Math.Max(R, Math.Max(G, B));
            float MinAllowed = Highest - MaxDifference;
            // A MaxDifference larger than the highest channel would give a negative floor, which
            // is held at 0 so no channel moves.
            if (MinAllowed < 0)
                MinAllowed = 0;

            if (R < MinAllowed)
                R = MinAllowed;
            if (G < MinAllowed)
                G = MinAllowed;
            if (B < MinAllowed)
                B = MinAllowed;

            return CreateColor(R, G, B, C.a);
        }
        /// <summary>
        /// Mirror of ReduceStaturation: every channel is lowered to at most (lowest +
        /// MaxDifference). For example, (0.9,0.2,0.5) with 0.3 caps at 0.5 and gives (0.5,0.2,0.5).
        /// </summary>
        public static Color ReduceStaturation2(Color C, float MaxDifference)
        {
            float R = C.r;
            float G = C.g;
            float B = C.b;

            float Lowest = Math.Min(R, Math.Min(G, B));
            float MaxAllowed = Lowest + MaxDifference;
            if (MaxAllowed > 1)
                MaxAllowed = 1;

            if (R > MaxAllowed)
                R = MaxAllowed;
            if (G > MaxAllowed)
                G = MaxAllowed;
            if (B > MaxAllowed)
                B = MaxAllowed;

            return CreateColor(R, G, B, C.a);
        }
        /// <summary>
        /// Builds a texture without a mip chain and fills every one of its Width × Height pixels
        /// with the same color through one SetPixels call.
        /// </summary>
        public static Texture2D CreateColoredTexture(int Width, int Height, Color ColorToUse, bool Compress)
        {
            Texture2D Texture = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
            Texture.filterMode = FilterMode.Point;

            Color[] Colors = new Color[Width * Height];
            for (int i = 0; i < Colors.Length; i++)
                Colors[i] = ColorToUse;

            Texture.SetPixels(Colors);

            Texture.filterMode = FilterMode.Bilinear;
            // The first false skips mipmap updates, and the second keeps the pixel data readable
            // on the CPU after upload.
            Texture.Apply(false, false);
            return Texture;
        }
        /// <summary>
        /// A linear blend done channel by channel without clamping the portion. Left 0.2 and Right
        /// 0.6 give 0.4 at 0.5, and 0.8 at 1.5, since values outside 0..1 extrapolate. This differs
        /// from Unity's Color.Lerp, which clamps.
        /// </summary>
        public static Color ZenmevelLerp(Color Left, Color Right, float PortionTowardsRightOutOfOne)
        {
            float Alpha1 = Left.a, Alpha2 = Right.a, Alpha3 = Alpha2 - Alpha1;
            float R1 = Left.r, R2 = Right.r, R3 = R2 - R1;
            float G1 = Left.g, G2 = Right.g, G3 = G2 - G1;
            float B1 = Left.b, B2 = Right.b, B3 = B2 - B1;

            // White is only a starting value, and all four channels are overwritten below.
            Color C = White;
            C.a = Alpha1 + (Alpha3 * PortionTowardsRightOutOfOne);
            C.r = R1 + (R3 * PortionTowardsRightOutOfOne);
            C.g = G1 + (G3 * PortionTowardsRightOutOfOne);
            C.b = B1 + (B3 * PortionTowardsRightOutOfOne);
            return C;
        }
        /// <summary>
        /// At or below Tier1 the flat Tier0 color is returned. Between Tier1 and Tier2 the result
        /// blends StartingTier1 to StartingTier2, and above Tier2 it blends StartingTier2 to
        /// StartingTier3. With tiers 10, 20 and 40, a level of 30 gives a portion of 0.5 in the
        /// upper band. Color.Lerp clamps, so levels past Tier3 stay at StartingTier3.
        /// </summary>
        public static Color ThreeToneTieredColorLerp(float Level, float Tier1, float Tier2, float Tier3, Color Tier0,
                                                        Color StartingTier1, Color StartingTier2, Color StartingTier3)
        {
            if (Level <= Tier1)
                return Tier0;


            Color C;
            if (Level <= Tier2)
            {
                // If Tier1 equals Tier2, any level that reaches here was already returned above,
                // so this division never has a zero width.
                double Portion = ((Level - Tier1) / (Tier2 - Tier1));
                C = Color.Lerp(StartingTier1, StartingTier2, (float)Portion);
            }
            else
            {
                double Portion = ((Level - Tier2) / (Tier3 - Tier2));
                C = Color.Lerp(StartingTier2, StartingTier3, (float)Portion);
            }

            return C;
        }
        /// <summary>
        /// Needs at least six hex characters once "0x" and "#" are removed, or Substring throws.
        /// Non-hex characters make byte.Parse throw. Alpha is read as a trailing pair only when
        /// exactly eight characters remain, which is RRGGBBAA order, unlike the ARGB packing of
        /// SerializeToInt. "#FF8000" gives (255,128,0,255), converted to a 0..1 Color from Color32.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            hex = hex.Replace("0x", ""); //in case the string is formatted 0xFFFFFF
            hex = hex.Replace("#", ""); //in case the string is formatted #FFFFFF
            byte a = 255; //assume fully visible unless specified in hex
            byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
            //Only use alpha if the string has enough characters
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
            }
            return new Color32(r, g, b, a);
        }
        /// <summary>
        /// Give it two colors to lerp between, and a cycle length in milliseconds, and it will shift between them over the
        /// course of that time. Used for cycling between active color for things that need to change color over time
        /// </summary>
        /// <param name="lerpFromColor"></param>
        /// <param name="lerpToColor"></param>
        /// <param name="totalCycleLength"></param>
        /// <returns></returns>
        public static Color GetTimeLerpedColor(Color lerpFromColor, Color lerpToColor, int totalCycleLength)
        {

            // lerpFromColor is the default in case no section below matches.
            Color color = lerpFromColor;
            // The cycle is split into a third holding the from color, a sixth fading to the other
            // color, a third holding it, and the remainder fading back. A cycle of 1200 splits
            // into 400, 200, 400 and 200.
            int sectionOne = totalCycleLength / 3;
            int sectionTwo = totalCycleLength / 6;
            int sectionThree = totalCycleLength / 3;
            int sectionFour = totalCycleLength - sectionOne - sectionTwo - sectionThree;

            // totalCycleLength must be positive, because % by zero throws DivideByZeroException.
            // The position comes from CurrentSecond and CurrentMillisecond on ZenmevelUI.Instance.
            int currentSpot = (ZenmevelUI.Instance.CurrentSecond * 1000 + ZenmevelUI.Instance.CurrentMillisecond) % totalCycleLength; //it's worth noting this is only going to go from 0 to 999 unless the cycle time is over 1 second. Wrapping with % prevents spilling into higher ranges



            if (currentSpot < sectionOne)
                color = lerpFromColor;
            // Each section's length is subtracted in turn, so currentSpot becomes the offset into
            // the next section and is negative once an earlier section has matched.
            currentSpot -= sectionOne;

            if(currentSpot >= 0 && currentSpot < sectionTwo)
            {
                // With a cycle of 1200, a position of 500 is 100 into this 200-long fade, giving
                // portion 0.5. When the cycle is under 6, sectionTwo is 0 and the range check
                // above never passes, so this division never sees zero.
                float portion = (float)currentSpot / (float)sectionTwo;
                color = Color.Lerp(lerpFromColor, lerpToColor, portion);
            }
            currentSpot -= sectionTwo;


            if (currentSpot >= 0 && currentSpot < sectionThree)
                color = lerpToColor;
            currentSpot -= sectionThree;


            if (currentSpot >= 0 && currentSpot < sectionFour)
            {
                // With a cycle of 1200, a position of 1100 is left at 100 after subtracting 400,
                // 200 and 400, so the fade back is halfway.
                float portion = (float)currentSpot / (float)sectionFour;
                color = Color.Lerp(lerpToColor, lerpFromColor, portion);
            }
            currentSpot -= sectionFour;


            return color;
        }
    }
}
