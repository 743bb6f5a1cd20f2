using System;
using System.IO;
using UnityEngine;

// this time window:
// I find that about 18 laps is good for uphill performance investigation
// --------------------------------------------------------------------
// this design intent is to allow us to diagnose occasional 
// frame rate issues, in a whole Apid run. In a single gtrun, this 
// isn't so interesting

internal class MillisecondsPerFrameLogger
{
  private const float MAX_LAPTIME = 150.0f;

  private const float SECONDS_PER_SAMPLE = 0.5f;
  private const int MAX_SAMPLES = 300;

  private float[] m_time;
  private int m_time_cnt;
  private int m_frame_cnt;
  private float m_time_accum;
  private string m_trackname;

  public MillisecondsPerFrameLogger( string trackname )
  {
    m_time = new float[MAX_SAMPLES];
    m_time_cnt = 0;
    m_trackname = trackname;
  }

  public void NotifyUpdate()
  {
    m_frame_cnt++;
    m_time_accum += Time.deltaTime;

    // A sample covers just over half a second and stores the average ms per frame. For example,
    // 0.52 s over 31 frames gives 16.8.
    if ( m_time_accum > SECONDS_PER_SAMPLE)
    {
      // 300 samples at 0.5 s each span the 150 s MAX_LAPTIME. Later samples are dropped until
      // Reset, but the accumulators still restart.
      if (m_time_cnt < m_time.Length)
      {
        float mpf = 1000.0f * m_time_accum / (float)m_frame_cnt;
        m_time[m_time_cnt++] = mpf;
      }

      m_time_accum = 0.0f;
      m_frame_cnt = 0;
    }
      
  }

  public void Reset()
  {
    m_time_cnt = 0;
    m_frame_cnt = 0;
    m_time_accum = 0;
  }

  public void NotifyFinishLap(int lap)
  {
    // One file per track and lap; an existing file with that name is overwritten. StreamWriter
    // throws if the directory does not exist.
    using (StreamWriter outfile = new StreamWriter(String.Format(@"c:\temp\{0}-lap{1}.txt", 
      m_trackname, lap)))
    {
      outfile.WriteLine(String.Format("--- Written at {0}", DateTime.Now));
      for (int idx = 0; idx < m_time_cnt; idx++)
      {
        outfile.WriteLine(m_time[idx].ToString());
      }
    }

    // Only the counts are reset; old array values stay but are past m_time_cnt, so they are never
    // written.
    Reset();
  }
}
