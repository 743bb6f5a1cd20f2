/*
 * Looks up exact-match flags and their values on the process command line, skipping entry 0, which
 * holds the program path.
 */
using System;

public static class CommandLineArgumentHelper
{
    public static bool ArgExists (string key)
    {
        string[] args = Environment.GetCommandLineArgs();
        for (int idx = 1; idx < args.Length; ++idx)
        {
            if (args[idx] != key)
                continue;
            return true;
        }
        return false;
    }

    public static string GetArgParameter (string key)
    {
        string[] args = Environment.GetCommandLineArgs();
        // The loop stops one short of the end so args[idx+1] exists. A key given as the last
        // argument returns null, the same as an absent key.
        for (int idx = 1; idx < args.Length-1; ++idx)
        {
            if (args[idx] != key)
                continue;
            return args[idx+1];

        }
        return null;
    }
}
