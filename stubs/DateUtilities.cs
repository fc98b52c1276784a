// Stand-in for the unavailable Sage.VELNENIX.DateUtilities library (MBDate). Only what SageVELNENIXAPI calls.
// Dates are kept as text in the program's date format: MM/DD/YYYY, or DD/MM/YYYY once the Canada format is set.
using System;
using System.Globalization;

namespace Sage.VELNENIX.DateUtilities
{
  public static class MBDate
  {
    private static volatile bool canadaFormat;

    // True while dates are written day first (the Canada format); read by BusinessLogic.Date.
    internal static bool CanadaFormat
    {
      get { return canadaFormat; }
      set { canadaFormat = value; }
    }

    private static string Pattern
    {
      get { return canadaFormat ? "dd/MM/yyyy" : "MM/dd/yyyy"; }
    }

    /// <summary>"CA" selects the Canada date format (day first), anything else the US format (month first).</summary>
    public static void SetDateFormat(string s)
    {
      canadaFormat = string.Equals((s ?? string.Empty).Trim(), "CA", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A date as the dBASE/CodeBase layer stores it: YYYYMMDD; empty when s is not a date.</summary>
    public static string ConvertToCodebase(string s)
    {
      DateTime date;
      return TryParse(s, out date) ? date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) : string.Empty;
    }

    /// <summary>A date written in the program's date format; empty when s is not a date.</summary>
    public static string FormatDate(string s)
    {
      DateTime date;
      return TryParse(s, out date) ? date.ToString(Pattern, CultureInfo.InvariantCulture) : string.Empty;
    }

    public static DateTime CurDateTimeNow()
    {
      return DateTime.Now;
    }

    /// <summary>Today in the program's date format.</summary>
    public static string CurDte()
    {
      return DateTime.Today.ToString(Pattern, CultureInfo.InvariantCulture);
    }

    /// <summary>The year of a date, or of a plain year number; 0 when s is neither.</summary>
    public static int GetYearValue(string s)
    {
      DateTime date;
      if (TryParse(s, out date))
      {
        return date.Year;
      }
      int year;
      string text = (s ?? string.Empty).Trim();
      if (text.Length == 4 && int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out year))
      {
        return year;
      }
      return 0;
    }

    public static bool MbIsDate(string s)
    {
      DateTime date;
      return TryParse(s, out date);
    }

    /// <summary>The date that s names; FormatException when it names none.</summary>
    public static DateTime Parse(string s)
    {
      DateTime date;
      if (!TryParse(s, out date))
      {
        throw new FormatException("Not a date: " + s);
      }
      return date;
    }

    // Reads a date written in the program's format (with /, - or . between the parts, two-digit years allowed),
    // year first (YYYY-MM-DD, as in XML), as YYYYMMDD, or as 6 or 8 digits in the program's order. A time after
    // the date (a blank or a T) is ignored.
    private static bool TryParse(string s, out DateTime date)
    {
      date = DateTime.MinValue;
      string text = (s ?? string.Empty).Trim().Trim('#').Trim();
      int cut = text.IndexOfAny(new[] { ' ', 'T' });
      if (cut > 0)
      {
        text = text.Substring(0, cut);
      }
      if (text.Length == 0)
      {
        return false;
      }

      string[] parts = text.Split('/', '-', '.');
      if (parts.Length == 1)
      {
        if (text.Length == 8 && (text.StartsWith("19") || text.StartsWith("20"))
          && TryMake(text.Substring(0, 4), text.Substring(4, 2), text.Substring(6, 2), out date))
        {
          return true;
        }
        if (text.Length == 6 || text.Length == 8)
        {
          parts = new[] { text.Substring(0, 2), text.Substring(2, 2), text.Substring(4) };
        }
        else
        {
          return false;
        }
      }
      if (parts.Length != 3)
      {
        return false;
      }
      if (parts[0].Length == 4)
      {
        return TryMake(parts[0], parts[1], parts[2], out date);
      }
      return canadaFormat ? TryMake(parts[2], parts[1], parts[0], out date) : TryMake(parts[2], parts[0], parts[1], out date);
    }

    private static bool TryMake(string yearText, string monthText, string dayText, out DateTime date)
    {
      date = DateTime.MinValue;
      int year, month, day;
      if (yearText.Length != 2 && yearText.Length != 4 || monthText.Length == 0 || monthText.Length > 2
        || dayText.Length == 0 || dayText.Length > 2
        || !int.TryParse(yearText, NumberStyles.None, CultureInfo.InvariantCulture, out year)
        || !int.TryParse(monthText, NumberStyles.None, CultureInfo.InvariantCulture, out month)
        || !int.TryParse(dayText, NumberStyles.None, CultureInfo.InvariantCulture, out day))
      {
        return false;
      }
      if (yearText.Length == 2)
      {
        year = CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(year);
      }
      if (year < 1 || month < 1 || month > 12 || day < 1 || day > DateTime.DaysInMonth(year, month))
      {
        return false;
      }
      date = new DateTime(year, month, day);
      return true;
    }
  }
}
