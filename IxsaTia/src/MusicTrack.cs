/*
 * Table row for one music track with its bundle location, type and sub-tag; GetClipOrNull gives
 * null once the path is flagged as failed, and otherwise loads the clip.
 */
using System;
using UnityEngine;

namespace IxsaTia {
    public class MusicTrack : ZenmevelDynamicTableRow {
        public ZenmevelAssetBundlePath Filename = new ZenmevelAssetBundlePath();
        public MusicType Type;
        public string SubTag;

        public MusicTrack() {
        }

        public AudioClip GetClipOrNull() {
            if ( Filename.HasEverFailedToFind )
                return null;

            return ZenmevelAssetBundleManager.LoadMusicAudioClipFromBundle( Filename );
        }

    }
}
