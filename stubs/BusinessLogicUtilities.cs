// Stand-in for the parts of the unavailable Sage.VELNENIX.BusinessLogic library that need no database: Date and
// RegistryIO. Only what SageVELNENIXAPI calls. RegistryIO reads settings, not the Windows registry.
using System;
using Sage.VELNENIX.DateUtilities;

namespace Sage.VELNENIX.BusinessLogic
{
  public static class Date
  {
    /// <summary>True while dates are written in the Canada format (day first).</summary>
    public static bool IsCanadaDateFormat()
    {
      return MBDate.CanadaFormat;
    }

    /// <summary>Makes the open company use the Canada date format, whatever the machine's locale.</summary>
    public static void SetCompanyCanadaDateFormat()
    {
      MBDate.SetDateFormat("CA");
    }
  }

  public static class RegistryIO
  {
    public enum RegistryItems
    {
      Edition
    }

    /// <summary>
    /// The product setting named by item, from the environment variable VELNENIX_ followed by the item's name in
    /// capitals (VELNENIX_EDITION: "Canada" for the Canadian edition); empty when it is not set.
    /// </summary>
    public static string GetProductValueFromRegistry(RegistryItems item)
    {
      string value = Environment.GetEnvironmentVariable("VELNENIX_" + item.ToString().ToUpperInvariant());
      return (value ?? string.Empty).Trim();
    }
  }
}
