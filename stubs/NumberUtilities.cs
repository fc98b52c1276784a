// Stand-in for the unavailable Sage.VELNENIX.NumberUtilities library (MBNumber). Only what SageVELNENIXAPI calls.
using System;

namespace Sage.VELNENIX.NumberUtilities
{
  public static class MBNumber
  {
    /// <summary>
    /// Rounds d to the given count of decimals, halves away from zero as amounts are rounded to cents
    /// (2.345 gives 2.35, -2.345 gives -2.35).
    /// </summary>
    public static decimal Rnd_Num(decimal d, int places)
    {
      return Math.Round(d, Math.Min(Math.Max(places, 0), 28), MidpointRounding.AwayFromZero);
    }
  }
}
