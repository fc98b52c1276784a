// Stand-in for the unavailable Sage.VELNENIX.NumberUtilities library (MBNumber). Only what 001_SageVELNENIXAPI calls.
using System;

namespace Sage.VELNENIX.NumberUtilities
{
  public static class MBNumber
  {
    public static decimal Rnd_Num(decimal d, int places)
    {
      return Math.Round(d, places, MidpointRounding.AwayFromZero);
    }
  }
}
