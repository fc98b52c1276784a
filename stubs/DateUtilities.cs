// Stand-in for the unavailable Sage.VELNENIX.DateUtilities library (MBDate). Only what 001_SageVELNENIXAPI calls.
using System;
using System.Globalization;

namespace Sage.VELNENIX.DateUtilities
{
  public static class MBDate
  {
    public static void SetDateFormat(string s)
    {
      throw new NotImplementedException();
    }

    public static string ConvertToCodebase(string s)
    {
      throw new NotImplementedException();
    }

    public static string FormatDate(string s)
    {
      throw new NotImplementedException();
    }

    public static DateTime CurDateTimeNow()
    {
      return DateTime.Now;
    }

    public static string CurDte()
    {
      throw new NotImplementedException();
    }

    public static int GetYearValue(string s)
    {
      throw new NotImplementedException();
    }

    public static bool MbIsDate(string s)
    {
      throw new NotImplementedException();
    }

    public static DateTime Parse(string s)
    {
      throw new NotImplementedException();
    }
  }
}
