/*
 * Treats a missing file as writable. An existing file counts as writable unless its read-only
 * attribute is set.
 */
using System.IO;

public class DORNEMEXFileUtil
{
    public static bool CanWriteFile(string path)
    {
        if (File.Exists(path) == false)
            return true;

        FileInfo f = new FileInfo(path);
        return !f.IsReadOnly;
    }
}
