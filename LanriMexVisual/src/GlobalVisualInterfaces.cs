/*
 * Declares the single access point through which code here reaches front-end services:
 * immediate-mode 3D drawing (target, discs, lines, flush), text diffing, generic LINQ-style
 * helpers and macro replacement. Callers reach these through the static FrontEndLink.Instance
 * rather than through a concrete type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanriMex;
using IxsaTia;
using UnityEngine;


//Front-End provides all the necessary functions
public interface IFrontEndLink_AIW2
{
    void IMDraw_SetTarget( IMDrawCameraBase Camera );
    void IMDraw_Flush( IMDrawCameraBase Camera );
    void IMDraw_WireDisc3D( Vector3 origin, Quaternion rotation, float radius, IMDrawAxis axis, Color color, IMDrawDiscType DiscType );
    void IMDraw_SolidDisc3D( Vector3 origin, Quaternion rotation, float radius, IMDrawAxis axis, Color color );
    void IMDrawLine3D( Vector3 from, Vector3 to, Color fromColor, Color toColor );
    void DiffStringArrays( StringBuilder writeDiffs, string[] OriginalText, string[] NewText, bool WriteLastMatchingLineWithColorStartTagBeforeEachNewDiff );
    void GenerateDiff( List<string> text1, List<string> text2, DiffCreationHandler Handler );
    bool LINQ_Any<TSource>( IEnumerable<TSource> source, Func<TSource, bool> predicate );
    List<TSource> LINQ_ToList<TSource>( IEnumerable<TSource> source );
    IEnumerable<TSource> LINQ_Where<TSource>( IEnumerable<TSource> source, Func<TSource, bool> predicate );
    string ReplaceMacro( string value, object obj);
}
public static class FrontEndLink
{
    /// <summary>
    /// Has no initializer, so it stays null until something assigns an implementation; any call
    /// through it before then throws NullReferenceException.
    /// </summary>
    public static IFrontEndLink_AIW2 Instance;
}
