/*
 * Holds one product's entitlement details as plain fields; Modules stays null until Initialize
 * allocates its six flags.
 */
namespace Sage.VELNENIX.API
{
  public struct EntitlementProductInfoType
  {
    public string FullProdName;
    public bool[] Modules;
    public bool KeyAcquired;
    public string Product;
    public string ExpirationDate;
    public string LicenseServerConnectionState;

    public void Initialize()
    {
      Modules = new bool[6];
    }
  }
}
