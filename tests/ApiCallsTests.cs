/*
 * Checks the API's direct calls against the shared fixture: which users a company accepts, how
 * exclusive access to one company shuts out the others and gives way to an outside holder, and how
 * a date maps to a posting period. All tests share one API and one data source, so each test
 * undoes what it changes before it ends.
 */
using System.IO;
using Xunit;

[Collection("api")]
public class ApiCallsTests
{
    private readonly ApiFixture api;

    public ApiCallsTests(ApiFixture api)
    {
        this.api = api;
    }

    /// <summary>
    /// Sends a company names request for the given company, with no password element, and returns
    /// only the session status code, so a refusal shows before any request runs.
    /// </summary>
    private string Submit(string company)
    {
        string response = api.Api.submitXML("<MBXML><MBXMLSessionRq><Company>" + company + "</Company><User>Supervisor</User></MBXMLSessionRq><MBXMLMsgsRq messageSetID=\"1\"><CompanyNamesGetRq requestID=\"1\"/></MBXMLMsgsRq></MBXML>", "");
        return ApiFixture.Load(response).SelectSingleNode("/MBXML/MBXMLSessionRs/@statusCode").Value;
    }

    [Fact]
    public void UsersAreCheckedAgainstTheCompany()
    {
        bool sqlOld, admin, exclusive, badVersion;
        Assert.True(api.Api.IsValidUser("Demo", "Supervisor", ""));
        Assert.False(api.Api.IsValidUser("Demo", "Stranger", ""));
        Assert.True(api.Api.IsValidSCAConnection("Demo", "Supervisor", "", out sqlOld, out admin, out exclusive, out badVersion));
        Assert.True(admin);
        Assert.False(api.Api.IsValidSCAConnection("Nowhere", "Supervisor", "", out sqlOld, out admin, out exclusive, out badVersion));
        // IsApplicationAllowed answers with codes rather than a flag: 15034 for Supervisor and
        // 10002 for a blank user, the same code the envelope gives an empty user.
        Assert.Equal(15034, api.Api.IsApplicationAllowed("Supervisor", ""));
        Assert.Equal(10002, api.Api.IsApplicationAllowed(" ", ""));
    }

    [Fact]
    public void ExclusiveAccessRefusesOtherCompaniesAndOtherHolders()
    {
        ApiFixture.CreateCompany(Path.Combine(api.Folder, "Other.db"));
        string holder = Path.Combine(api.Folder, "Demo.exclusive");
        try
        {
            Assert.Equal(0, api.Api.GetCompanyAvailability("Demo", "Supervisor", ""));
            Assert.Equal(0, api.Api.GetExclusiveAccess("Demo", "Supervisor", ""));
            Assert.Equal("0", Submit("Demo"));
            // While Demo is held exclusively, the same API may still use Demo, but another company
            // is refused until the release.
            Assert.Equal("10013", Submit("Other"));
            api.Api.ReleaseExclusiveAccess();
            Assert.Equal("0", Submit("Other"));

            // A Demo.exclusive file beside the company counts as a different holder: submitXML,
            // GetExclusiveAccess and GetCompanyAvailability all then answer 10006.
            File.WriteAllText(holder, "another program");
            Assert.Equal("10006", Submit("Demo"));
            Assert.Equal(10006, api.Api.GetExclusiveAccess("Demo", "Supervisor", ""));
            Assert.Equal(10006, api.Api.GetCompanyAvailability("Demo", "Supervisor", ""));
        }
        finally
        {
            // Runs even when an assertion fails, so later tests in the collection find Demo free
            // and no stray Other company in the folder.
            api.Api.ReleaseExclusiveAccess();
            File.Delete(holder);
            File.Delete(Path.Combine(api.Folder, "Other.db"));
        }
    }

    [Fact]
    public void PostingPeriodComesFromTheCompanyPeriods()
    {
        int period, year;
        // Period 3 of 2024 is added here; 2030-01-01 falls in no period row and answers 14307.
        api.Execute("insert into lgrprd values (2024, 3, '2024-03-01', '2024-03-31')");
        Assert.Equal(0, api.Api.GetPostingPeriodAndYearFromDate("Demo", "Supervisor", "", "2024-03-15", out period, out year));
        Assert.Equal(3, period);
        Assert.Equal(2024, year);
        Assert.Equal(14307, api.Api.GetPostingPeriodAndYearFromDate("Demo", "Supervisor", "", "2030-01-01", out period, out year));
    }
}
