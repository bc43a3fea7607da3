/*
 * Describes downloadable bundles: each entry carries a name, version, CRC, load type and size, and
 * BundleControls groups the entries with build-wide flags.
 */
using System.Collections.Generic;

public class BundleContent
{
    public enum LoadTypes {Start, User};


    public string   bundleName;
    public int      version = 1;
    public string   CRC = string.Empty;
    public string   loadType = "Start";
    public float    dataSize;

    public BundleContent()
    { }
    public BundleContent(string bundleName)
    {
        this.bundleName = bundleName;
    }

}
public class BundleControls
{
    public int                      build;
    public bool                     resetControl;
    public bool                     cleanCache;
    public List<BundleContent>      bundleContents = new List<BundleContent>();

    public BundleControls()
    { }

    public BundleContent GetBundleContent(string bundleName)
    {
        // Scans the list in order with an exact, case-sensitive name match; the earliest match
        // wins, and null means no entry has that name.
        for (int i=0; i<bundleContents.Count; i++)
        {
            if (bundleContents[i].bundleName == bundleName)
                return bundleContents[i];
        }
        return null;
    }
}
