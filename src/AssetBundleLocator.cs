/// <summary>
/// Identifies an asset bundle by name and path, with value equality on both strings. The ==
/// operator settles reference identity and nulls before it compares fields. Equals rejects null and
/// any object that is not a locator. The hash joins the two strings, so equal locators always hash
/// alike, although "ab" with "c" and "a" with "bc" also hash alike.
/// </summary>
public class AssetBundleLocator
{
    public string bundleName;
    public string bundlePath;

    public AssetBundleLocator(string name, string path)
    {
        bundleName = name;
        bundlePath = path;
    }

    private bool eq(AssetBundleLocator other)
    {
        return bundleName == other.bundleName && bundlePath == other.bundlePath;
    }

    private bool eq(object obj)
    {
        return obj is AssetBundleLocator && eq((AssetBundleLocator)obj);
    }

    public override bool Equals(object obj)
    {
        return obj != null && eq(obj);
    }

    public override int GetHashCode()
    {
        return (bundleName + bundlePath).GetHashCode();
    }

    public override string ToString()
    {
        return ("Bundle:" + bundleName + " - " + "Path:" + bundlePath);
    }

    public static bool operator ==(AssetBundleLocator left, AssetBundleLocator right)
    {
        if ((object)left == (object)right) return true;
        if ((object)left == null || (object)right == null) return false;
        return left.eq(right);
    }

    public static bool operator !=(AssetBundleLocator left, AssetBundleLocator right)
    {
        return !(left == right);
    }
}
