/*
 * Names an asset by bundle file and path inside it, and carries a failure flag that the bundle
 * cache and manager set when loading fails and then check to skip later attempts.
 */
namespace IxsaTia
{
    public class ZenmevelAssetBundlePath
    {
        public string BundleName;
        public string PathInBundle;

        public bool HasEverFailedToFind = false;

        public ZenmevelAssetBundlePath()
        {
            BundleName = string.Empty;
            PathInBundle = string.Empty;
        }

        public ZenmevelAssetBundlePath( string BundleName )
        {
            this.BundleName = BundleName;
            PathInBundle = string.Empty;
        }

        public ZenmevelAssetBundlePath( string BundleName, string PathInBundle )
        {
            this.BundleName = BundleName;
            this.PathInBundle = PathInBundle;
        }
    }
}
