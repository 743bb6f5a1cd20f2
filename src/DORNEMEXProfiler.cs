/*
 * Times repeated events with Stopwatch ticks and sorts the durations into a fixed histogram. Dump
 * writes that histogram as a tab-separated log in the ProfileData folder of temp storage. Each
 * measurement is a Start call followed by a Stop call.
 */
using System.Diagnostics;
using DORNEMEX;
using DORNEMEX.Debug;
using System.IO;

public class DORNEMEXProfiler
{
    string m_name;
    long m_min_ns, m_max_ns, m_ns_per_bucket, m_max_observed_ns, m_event_count;
    bool m_log_long_events;
    int[] m_histogram;
    int m_events_over_max;
    long m_start_ticks;

    public DORNEMEXProfiler(string name, long min_ns = 0, long max_ns = 40000000, long ns_per_bucket = 10000, bool log_long_events = true)
    {
        m_name = name;
        m_min_ns = min_ns;
        m_max_ns = max_ns;
        m_ns_per_bucket = ns_per_bucket;
        m_log_long_events = log_long_events;

        // The defaults give 40,000,000 / 10,000 = 4000 buckets of 10 microseconds each, covering 0
        // to 40 ms.
        m_histogram = new int[(max_ns - min_ns) / ns_per_bucket];

        m_event_count = 0;
    }

    public void Start()
    {
        m_start_ticks = Stopwatch.GetTimestamp();
    }

    public long Stop()
    {
        var t = Stopwatch.GetTimestamp() - m_start_ticks;
        var ns = t * 1000000000 / Stopwatch.Frequency;
        // With the defaults, a 25,000 ns event lands in bucket 2, and anything under min_ns is
        // counted in bucket 0.
        long bucket = (ns - m_min_ns) / m_ns_per_bucket;

        if (bucket < 0) bucket = 0;
        else if (bucket >= m_histogram.Length)
        {
            // Events past the last bucket go only into the over-max count, and only they can raise
            // the longest observed time.
            if (ns > m_max_observed_ns) m_max_observed_ns = ns;

            ++m_events_over_max;
            ++m_event_count;

            return ns;
        }

        ++m_histogram[bucket];
        ++m_event_count;

        return ns;
    }

    public void Dump()
    {
        // Dump returns without writing if no temp location or ProfileData folder is available.
        var location = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
        if (location == null) return;
        var profiledir = location.GetSubdir("ProfileData");
        if (profiledir == null) return;
        var logger = FileLoggerAndRotator.CreateLog(Path.Combine(profiledir, m_name));
        logger.Log(LogLevel.Report, null, "Nanoseconds\tCount");
        for (int i = 0; i < m_histogram.Length; ++i)
        {
            logger.Log(LogLevel.Report, null, "{0}\t{1}", (m_min_ns + i * m_ns_per_bucket), m_histogram[i]);
        }
        if (m_events_over_max > 0)
        {
            logger.Log(LogLevel.Report, null, ">{0}\t{1}", m_max_ns, m_events_over_max);
        }
        if (m_max_observed_ns > 0)
        {
            logger.Log(LogLevel.Report, null, "{0}\t{1}", m_max_observed_ns, 1);
        }
        logger.Close();
    }
}
