/*
 * Drives submitXML end to end through the shared fixture: company listing, vendor add, change,
 * delete and query, repeated request ids, envelope errors, an unreadable company file and a
 * disabled API. Each test reads the outcome from the statusCode attribute, either of the session
 * or of the request's own response element. The vendor tests each use their own vendor numbers, 11
 * to 15, because every test writes to the same Demo company.
 */
using System.Xml;
using Xunit;

[Collection("api")]
public class ApiStartTests
{
    private readonly ApiFixture api;

    public ApiStartTests(ApiFixture api)
    {
        this.api = api;
    }

    /// <summary>
    /// Returns the first response of that name under MBXMLMsgsRs, or null when there is none; the
    /// cast assumes the match is an element.
    /// </summary>
    private static XmlElement Response(XmlDocument document, string name)
    {
        return (XmlElement)document.SelectSingleNode("/MBXML/MBXMLMsgsRs/" + name);
    }

    [Fact]
    public void CompanyNamesGetListsTheCompaniesAndTheArchive()
    {
        XmlDocument rs = api.Submit("<CompanyNamesGetRq requestID=\"1\"/><ArchiveCompanyNamesGetRq requestID=\"2\"/>");
        // Demo is expected as the first company of the data source, and Old, kept in the Archive
        // folder, as the first answer of the archive request; both requests are answered in one
        // envelope.
        Assert.Equal("Demo", Response(rs, "CompanyNamesGetRs/Company").InnerText);
        Assert.Equal("Old", Response(rs, "ArchiveCompanyNamesGetRs/Company").InnerText);
    }

    [Fact]
    public void VendorAddThenQryShowsTheVendorAndItsContact()
    {
        XmlElement add = Response(api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>11</VendorNumber><Name>Acme Lumber</Name><VendorContactAdd><ContactName>Pat</ContactName></VendorContactAdd></VendorAddRq>"), "VendorAddRs");
        Assert.Equal("0", add.GetAttribute("statusCode"));
        Assert.Equal("11", add.SelectSingleNode("ObjectRef/VendorNumber").InnerText);

        XmlElement qry = Response(api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>11</VendorNumber></ObjectRef></VendorQryRq>"), "VendorQryRs");
        Assert.Equal("Acme Lumber", qry.SelectSingleNode("Name").InnerText);
        // EnteredBy comes from the session user, since the add request sends none.
        Assert.Equal("Supervisor", qry.SelectSingleNode("EnteredBy").InnerText);
        Assert.Equal("Pat", qry.SelectSingleNode("VendorContact/ContactName").InnerText);
    }

    [Fact]
    public void VendorModChangesFieldsAndLines()
    {
        api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>12</VendorNumber><Name>Old name</Name><VendorContactAdd><ContactName>Pat</ContactName></VendorContactAdd></VendorAddRq>");
        // The contact line is picked by its line number, 1 for the only contact added, and only
        // its Phone is changed.
        XmlElement mod = Response(api.Submit("<VendorModRq requestID=\"1\"><ObjectRef><VendorNumber>12</VendorNumber></ObjectRef><Name>New name</Name><VendorContactMod><ObjectRef><LineNumber>1</LineNumber></ObjectRef><Phone>555-0199</Phone></VendorContactMod></VendorModRq>"), "VendorModRs");
        Assert.Equal("0", mod.GetAttribute("statusCode"));

        XmlElement qry = Response(api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>12</VendorNumber></ObjectRef></VendorQryRq>"), "VendorQryRs");
        Assert.Equal("New name", qry.SelectSingleNode("Name").InnerText);
        Assert.Equal("555-0199", qry.SelectSingleNode("VendorContact/Phone").InnerText);
    }

    [Fact]
    public void VendorDelRemovesTheVendor()
    {
        api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>13</VendorNumber><Name>Gone</Name></VendorAddRq>");
        Assert.Equal("0", Response(api.Submit("<VendorDelRq requestID=\"1\"><ObjectRef><VendorNumber>13</VendorNumber></ObjectRef></VendorDelRq>"), "VendorDelRs").GetAttribute("statusCode"));
        // After the delete, a query for vendor 13 answers 12802, the same code a vendor that was
        // never added gets in the repeated id test.
        Assert.Equal("12802", Response(api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>13</VendorNumber></ObjectRef></VendorQryRq>"), "VendorQryRs").GetAttribute("statusCode"));
    }

    [Fact]
    public void ARepeatedRequestIdIsRefusedAndOnlyTheFirstRuns()
    {
        // Both adds carry requestID 1 in one message set; the first runs, the second is answered
        // 11001 with no object reference, and vendor 15 is never created.
        XmlNodeList rs = api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>14</VendorNumber><Name>First</Name></VendorAddRq><VendorAddRq requestID=\"1\"><VendorNumber>15</VendorNumber><Name>Second</Name></VendorAddRq>").SelectNodes("/MBXML/MBXMLMsgsRs/VendorAddRs");
        Assert.Equal("0", ((XmlElement)rs[0]).GetAttribute("statusCode"));
        Assert.Equal(1, rs[0].SelectNodes("ObjectRef").Count);
        Assert.Equal("11001", ((XmlElement)rs[1]).GetAttribute("statusCode"));
        Assert.Equal("12802", Response(api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>15</VendorNumber></ObjectRef></VendorQryRq>"), "VendorQryRs").GetAttribute("statusCode"));
    }

    [Theory]
    [InlineData("<MBXML><MBXMLSessionRq>", "10600")]
    [InlineData("<MBXML><MBXMLMsgsRq messageSetID=\"1\"><CompanyNamesGetRq requestID=\"1\"/></MBXMLMsgsRq></MBXML>", "10603")]
    [InlineData("<MBXML><MBXMLSessionRq><User>Supervisor</User></MBXMLSessionRq></MBXML>", "10605")]
    [InlineData("<MBXML><MBXMLSessionRq><Company> </Company><User>Supervisor</User></MBXMLSessionRq></MBXML>", "10604")]
    [InlineData("<MBXML><MBXMLSessionRq><Company>Demo</Company></MBXMLSessionRq></MBXML>", "10003")]
    [InlineData("<MBXML><MBXMLSessionRq><Company>Demo</Company><User></User></MBXMLSessionRq></MBXML>", "10002")]
    [InlineData("<MBXML><MBXMLSessionRq><Company>Demo</Company><User>Supervisor</User></MBXMLSessionRq></MBXML>", "10607")]
    [InlineData("<MBXML><MBXMLSessionRq><Company>Nowhere</Company><User>Supervisor</User></MBXMLSessionRq><MBXMLMsgsRq messageSetID=\"1\"><CompanyNamesGetRq requestID=\"1\"/></MBXMLMsgsRq></MBXML>", "10606")]
    [InlineData("<MBXML><MBXMLSessionRq><Company>Demo</Company><User>Stranger</User></MBXMLSessionRq><MBXMLMsgsRq messageSetID=\"1\"><CompanyNamesGetRq requestID=\"1\"/></MBXMLMsgsRq></MBXML>", "10005")]
    public void EnvelopeErrorsAnswerWithTheirCode(string request, string code)
    {
        // The cases break the envelope one way each: unparsable XML, no session, no company, a
        // blank company, no user element, an empty user, no message set, an unknown company and an
        // unknown user; each session answer must be an Error with a message.
        XmlElement session = (XmlElement)ApiFixture.Load(api.Api.submitXML(request, "")).SelectSingleNode("/MBXML/MBXMLSessionRs");
        Assert.Equal(code, session.GetAttribute("statusCode"));
        Assert.Equal("Error", session.GetAttribute("statusSeverity"));
        Assert.NotEqual("", session.GetAttribute("statusMessage"));
    }

    [Fact]
    public void ABrokenCompanyDatabaseIsAConnectionFailure()
    {
        // A file with the company extension but plain text inside is found as company Broken,
        // fails to open and answers 10001.
        System.IO.File.WriteAllText(System.IO.Path.Combine(api.Folder, "Broken.db"), "not a database");
        string response = api.Api.submitXML("<MBXML><MBXMLSessionRq><Company>Broken</Company><User>Supervisor</User></MBXMLSessionRq><MBXMLMsgsRq messageSetID=\"1\"><CompanyNamesGetRq requestID=\"1\"/></MBXMLMsgsRq></MBXML>", "");
        // Deleted before the assertion, so a failing check does not leave Broken in the folder for
        // the company listing test.
        System.IO.File.Delete(System.IO.Path.Combine(api.Folder, "Broken.db"));
        Assert.Equal("10001", ApiFixture.Load(response).SelectSingleNode("/MBXML/MBXMLSessionRs/@statusCode").Value);
    }

    [Fact]
    public void RequestsAreRefusedWhileDisabledOrWithoutADataSource()
    {
        // Results are captured first and checked only after the data source is restored and
        // requests are enabled again, so a failed assertion cannot leave the shared API unusable
        // for later tests.
        api.Api.DisableRequests();
        string refused = api.Api.submitXML("<MBXML/>", "");
        // Clearing the data source itself succeeds; only the later EnableRequests, user check and
        // availability check fail, with 5006 or false.
        Assert.Equal(0, api.Api.SetDataSource(""));
        int withoutSource = api.Api.EnableRequests();
        bool validWithoutSource = api.Api.IsValidUser("Demo", "Supervisor", "");
        int availableWithoutSource = api.Api.GetCompanyAvailability("Demo", "Supervisor", "");
        api.Api.SetDataSource(api.Folder);
        Assert.Equal(0, api.Api.EnableRequests());

        Assert.Equal("10007", ApiFixture.Load(refused).SelectSingleNode("/MBXML/MBXMLSessionRs/@statusCode").Value);
        Assert.Equal(5006, withoutSource);
        Assert.False(validWithoutSource);
        Assert.Equal(5006, availableWithoutSource);
    }
}
