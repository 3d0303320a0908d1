using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using log4net;

namespace CmnGeneral
{
  /// <summary>
  /// Times a block and reports it to the callback when it takes longer than the threshold.
  /// </summary>
  public class Profiler : IDisposable
  {
    private readonly string m_Description;
    private readonly int m_ThresholdMs;
    private readonly Action<string> m_Report;
    private readonly Stopwatch m_Timer = Stopwatch.StartNew();

    public Profiler(string description, int thresholdMs, Action<string> report)
    {
      m_Description = description;
      m_ThresholdMs = thresholdMs;
      m_Report = report;
    }

    public void Dispose()
    {
      if( m_Timer.IsRunning )
      {
        m_Timer.Stop();
        if( m_Report != null && m_Timer.ElapsedMilliseconds > m_ThresholdMs )
        {
          m_Report(string.Format(CultureInfo.InvariantCulture, "{0} took {1} ms", m_Description, m_Timer.ElapsedMilliseconds));
        }
      }
    }
  }

  /// <summary>
  /// A scope that logs at debug level how long a block took.
  /// </summary>
  public static class LogProfiler
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    public static IDisposable Format(string fmt, params object[] args)
    {
      string description = args.Length == 0 ? fmt : string.Format(CultureInfo.InvariantCulture, fmt, args);
      return new Profiler(description, -1, s => log.Debug(s));
    }
  }
}
