// Stand-in for the unavailable Sage.Diagnostics (Log) and Sage.ApplicationTelemetry (AppTel) libraries.
// Only what 001_SageVELNENIXAPI calls; telemetry is a plain stand-in that sends nothing.
using System;
using System.Collections.Generic;
using Sage.ApplicationTelemetry.Datum;

namespace Sage.Diagnostics
{
  public static class Log
  {
    public static void Exception(Exception ex, string a = null, string b = null)
    {
      Console.Error.WriteLine(ex);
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
