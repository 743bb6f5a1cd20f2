/*
 * Converts the assembly version into a build timestamp.
 */
using System;
using System.Reflection;

namespace DORNEMEX
{
    public static class Version
    {
        public static DateTime GetBuildDateTime()
        {
            System.Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            DateTime ddd = new DateTime(2000, 1, 1, 0, 0, 0);
            // Build counts days and Revision two-second steps: Build 3, Revision 100 adds three
            // days and 200 seconds.
            TimeSpan dts = new TimeSpan((int)ver.Build, 0, 0, (int)ver.Revision * 2);
            return ddd.Add(dts);
        }
    }
}
