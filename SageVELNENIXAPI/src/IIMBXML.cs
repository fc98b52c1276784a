/*
 * Exposes the API to COM clients as a dual interface. XML requests go in as strings with a
 * password through submitXML or SubmitCustomFieldsXML, and the responses come back as strings. The
 * other calls initialise and shut down the API and pick the data source. They also turn request
 * handling on and off and check users, companies, exclusive access, posting periods and
 * application access.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Sage.VELNENIX.API
{
  /// <summary>
  /// Existing COM clients bind to the fixed GUID and the DispIds. Changing either one, or reusing a
  /// DispId, breaks callers built against them, so each new member needs a DispId not used before.
  /// </summary>
  [ComVisible(true)]
  [InterfaceType(ComInterfaceType.InterfaceIsDual)]
  [Guid("48234175-8715-4B7A-A359-C3B52D24E277")]
  public interface IIMBXML
  {
    [DispId(1)]
    string submitXML(string strRQXML, string strPassword);

    [DispId(2)]
    string apiVersion();

    [DispId(3)]
    Int32 IntializeAPI();

    /// <summary>
    /// COM has no overloading, so interop exports this second IntializeAPI under a decorated name.
    /// [Obsolete] only raises a compile-time warning for .NET callers.
    /// </summary>
    [DispId(4)]
    [Obsolete("This is equivalent to calling InitailizeAPI with no argument: the 'disableTransactionProcessing' argument is no longer used.")]
    Int32 IntializeAPI(bool disableTransactionProcessing);

    /// <summary>
    /// Kept under its own DispId so that older late-bound callers still resolve it. New code goes
    /// through SetDataSource (DispId 12).
    /// </summary>
    [DispId(5)]
    [Obsolete("Deprecated method. Use SetDataSource.")]
    Int32 SetDataDrive(string dataDrive);

    [DispId(6)]
    [Obsolete("Deprecated method. Use GetDataSource.")]
    string GetDataDrive();

    [DispId(7)]
    Int32 EnableRequests();

    [DispId(8)]
    void DisableRequests();

    [DispId(9)]
    void DeIntializeAPI();

    [DispId(10)]
    bool IsValidUser(string companyName, string userName, string password);

    [DispId(11)]
    Int32 GetProductEdition();

    [DispId(12)]
    Int32 SetDataSource(string dataSource);

    [DispId(13)]
    string GetDataSource();

    /// <summary>
    /// COM callers receive the out parameters as by-reference arguments that the method fills in
    /// alongside the bool result.
    /// </summary>
    [DispId(14)]
    bool IsValidSCAConnection(string companyName, string userName, string password, out bool sqlServerNotMinimumVersion, out bool isAdminUser, out bool companyIsOpenedExclusivly, out bool companyIsInvalidVersion);

    [DispId(15)]
    Int32 GetExclusiveAccess(string companyName, string userName, string password);

    [DispId(16)]
    void ReleaseExclusiveAccess();

    [DispId(17)]
    Int32 GetCompanyAvailability(string companyName, string userName, string password);

    [DispId(18)]
    string SubmitCustomFieldsXML(string customFieldsXMLRequest, string password);

    [DispId(19)]
    bool CustomFieldExists(string companyName, string userName, string password, string customFieldObjectName, string customFieldXMLTag, out bool sqlServerNotMinimumVersion, out bool companyIsInvalidVersion, out bool isInvalidUser);

    [DispId(20)]
    Int32 GetPostingPeriodAndYearFromDate(string companyName, string userName, string password, string postingDate, out Int32 postingPeriod, out Int32 postingYear);

    [DispId(21)]
    Int32 IsApplicationAllowed(string userName, string password);
  }
}
