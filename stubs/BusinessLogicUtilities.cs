// Stand-in for the database-free parts of the unavailable Sage.VELNENIX.BusinessLogic library: Date and RegistryIO.
// Only what 001_SageVELNENIXAPI calls.
using System;

namespace Sage.VELNENIX.BusinessLogic
{
  public static class Date
  {
    public static bool IsCanadaDateFormat()
    {
      throw new NotImplementedException();
    }

    public static void SetCompanyCanadaDateFormat()
    {
      throw new NotImplementedException();
    }
  }

  public static class RegistryIO
  {
    public enum RegistryItems
    {
      Edition
    }

    public static string GetProductValueFromRegistry(RegistryItems item)
    {
      throw new NotImplementedException();
    }
  }
}
