/*
 * Loads an image file from disk into a Unity Texture2D with the given format, filter, wrap and
 * mipmap settings. A missing file or a failed read is logged as an error and gives null.
 */
using System;
using System.IO;
using UnityEngine;

namespace IxsaTia
{
    public static class ZenmevelTextureLoader
    {
        public static Texture2D LoadTexture2DFromFile( string FullPath,
            TextureFormat Compression,
            FilterMode Filter,
            TextureWrapMode Wrap,
            bool MipMap )
        {
            if ( File.Exists( FullPath ) == false )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Could not load image from location '" + FullPath + "'", Verbosity.ShowAsError );
                return null;
            }

            byte[] bytes = null;
            try { bytes = File.ReadAllBytes( FullPath ); }
            catch ( Exception e ) { ZenmevelDebugging.ZenmevelDebugLog( e.ToString(), Verbosity.ShowAsError ); }
            if ( bytes == null )
                return null;

            // LoadImage replaces the size and pixel data, so the 2 by 2 starting size does not
            // limit the image.
            Texture2D Result = new Texture2D(2, 2, Compression, MipMap, false); //2, 2 looks to be just a dummy to load into
            Result.filterMode = Filter;
            Result.wrapMode = Wrap;

            // When decoding fails, the error is logged but the texture object is still returned
            // instead of null.
            if ( Result.LoadImage( bytes ) == false )
                ZenmevelDebugging.ZenmevelDebugLog( "Failed to load the image data from '" + FullPath + "' into an actual Texture2D.", Verbosity.ShowAsError );
            return Result;
        }
    }
}
