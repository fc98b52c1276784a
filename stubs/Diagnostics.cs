// Stand-in for the unavailable Sage.Diagnostics library (Log) and for the unavailable Sage.ApplicationTelemetry
// library (AppTel, Datum.ScopeType). Only what SageVELNENIXAPI calls. Telemetry is not rebuilt: AppTel sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using Sage.ApplicationTelemetry.Datum;
using Sage.VELNENIX.PathUtilities;

namespace Sage.Diagnostics
{
  public static class Log
  {
    private static readonly object Sync = new object();

    /// <summary>
    /// Appends the exception, with the optional message and source, to Sage.Diagnostics.log in
    /// PathHelper.CommonApplicationDataFolderSQL; when that file cannot be written, to the standard error.
    /// Never throws, as it is called from catch blocks.
    /// </summary>
    public static void Exception(Exception ex, string message = null, string source = null)
    {
      string text = string.Format("{0:yyyy-MM-dd HH:mm:ss}{1}{2}: {3}{4}", DateTime.Now,
        string.IsNullOrEmpty(source) ? string.Empty : " [" + source + "]",
        string.IsNullOrEmpty(message) ? string.Empty : " " + message,
        ex == null ? "(no exception)" : ex.ToString(), Environment.NewLine);
      lock (Sync)
      {
        try
        {
          File.AppendAllText(Path.Combine(PathHelper.CommonApplicationDataFolderSQL, "Sage.Diagnostics.log"), text);
        }
        catch (System.Exception)
        {
          try
          {
            Console.Error.Write(text);
          }
          catch (System.Exception)
          {
          }
        }
      }
    }
  }
}

namespace Sage.ApplicationTelemetry
{
  public static class AppTel
  {
    public static void Event(ScopeType scope, string name, Dictionary<string, object> data)
    {
    }
  }
}

namespace Sage.ApplicationTelemetry.Datum
{
  public enum ScopeType
  {
    Party
  }
}
