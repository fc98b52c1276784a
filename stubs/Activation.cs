// Stand-in for the licence server that Sage.View.Activation asks, which cannot be had here: it always refuses, with
// licence not found (15034). Nothing here grants a licence.
namespace Sage.View.Activation
{
  public static class LicenseServer
  {
    public const int LicenseNotFound = 15034;

    public static int RequestLicense(string userName, string password)
    {
      return LicenseNotFound;
    }
  }
}
