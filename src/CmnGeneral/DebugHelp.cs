using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using log4net;

namespace CmnGeneral
{
  /// <summary>
  /// Debug and exception helpers shared by the data layer.
  /// </summary>
  public static class DebugHelp
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()!.DeclaringType!);

    /// <summary>
    /// Builds an exception with a formatted message; callers throw it. Without arguments the text
    /// is taken as it is, so braces in it need no escaping.
    /// </summary>
    public static Exception NEW_EXCEPTION(string fmt, params object[] args)
    {
      return new Exception(FormatMessage(fmt, args));
    }

    public static void TRACE(string msg)
    {
      Trace.WriteLine(msg);
      log.Debug(msg);
    }

    /// <summary>
    /// Logs a caught exception at error level with a formatted message.
    /// </summary>
    public static void StdException(ILog log, Exception ex, string fmt, params object[] args)
    {
      log.Error(FormatMessage(fmt, args), ex);
    }

    private static string FormatMessage(string fmt, object[] args)
    {
      return (args == null || args.Length == 0) ? fmt : string.Format(CultureInfo.InvariantCulture, fmt, args);
    }
  }
}
