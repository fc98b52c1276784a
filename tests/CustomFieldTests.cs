/*
 * Adds custom fields through the custom-field XML entry point and checks each result three ways:
 * by status code, by writing and querying a value under the new tag on a vendor or job, and by
 * CustomFieldExists. Every test goes through AddField. It always names company Demo and builds a
 * character field of length 10 whose description equals its tag. Each test uses its own tag
 * because all tests share one fixture.
 */
using System.Xml;
using Xunit;

[Collection("api")]
public class CustomFieldTests
{
    private readonly ApiFixture api;

    public CustomFieldTests(ApiFixture api)
    {
        this.api = api;
    }

    /// <summary>
    /// obj is spliced into both the request and response element names, so "Vendor" sends
    /// VendorCFAddRq and reads VendorCFAddRs. When no such response element is present, the session
    /// response element is returned instead, so callers can still read a statusCode.
    /// </summary>
    private XmlElement AddField(string tag, string obj = "Vendor", string user = "Supervisor")
    {
        string request = "<CFXML><CFXMLSessionRq><Company>Demo</Company><User>" + user + "</User></CFXMLSessionRq><CFXMLMsgsRq messageSetID=\"1\"><" + obj + "CFAddRq requestID=\"1\"><ObjectRef><XmlTag>" + tag + "</XmlTag></ObjectRef><FieldDescription>" + tag + "</FieldDescription><FieldType>C</FieldType><CharacterLength>10</CharacterLength></" + obj + "CFAddRq></CFXMLMsgsRq></CFXML>";
        XmlDocument rs = ApiFixture.Load(api.Api.SubmitCustomFieldsXML(request, ""));
        return (XmlElement)(rs.SelectSingleNode("/CFXML/CFXMLMsgsRs/" + obj + "CFAddRs") ?? rs.SelectSingleNode("/CFXML/CFXMLSessionRs"));
    }

    [Fact]
    public void AddedVendorFieldIsWrittenAndReadThroughTheVendor()
    {
        XmlElement add = AddField("Rating");
        Assert.Equal("0", add.GetAttribute("statusCode"));
        Assert.Equal("Rating", add.SelectSingleNode("ObjectRef/XmlTag").InnerText);

        // The new tag becomes an element name inside VendorCustomFieldAdd, and the query returns
        // the stored value under VendorCustomField with the same tag.
        api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>41</VendorNumber><Name>Graded</Name><VendorCustomFieldAdd><Rating>Gold</Rating></VendorCustomFieldAdd></VendorAddRq>");
        XmlNode qry = api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>41</VendorNumber></ObjectRef></VendorQryRq>").SelectSingleNode("/MBXML/MBXMLMsgsRs/VendorQryRs");
        Assert.Equal("Gold", qry.SelectSingleNode("VendorCustomField/Rating").InnerText);

        bool sqlOld, badVersion, badUser;
        Assert.True(api.Api.CustomFieldExists("Demo", "Supervisor", "", "VendorCF", "Rating", out sqlOld, out badVersion, out badUser));
        Assert.False(api.Api.CustomFieldExists("Demo", "Supervisor", "", "VendorCF", "Missing", out sqlOld, out badVersion, out badUser));
    }

    [Fact]
    public void AddedJobFieldIsWrittenAndReadThroughTheJob()
    {
        Assert.Equal("0", AddField("Permit", "Job").GetAttribute("statusCode"));
        api.Submit("<JobAddRq requestID=\"1\"><JobNumber>41</JobNumber><Name>Permitted</Name><JobCustomFieldAdd><Permit>P-7</Permit></JobCustomFieldAdd></JobAddRq>");
        XmlNode qry = api.Submit("<JobQryRq requestID=\"1\"><ObjectRef><JobNumber>41</JobNumber></ObjectRef></JobQryRq>").SelectSingleNode("/MBXML/MBXMLMsgsRs/JobQryRs");
        Assert.Equal("P-7", qry.SelectSingleNode("JobCustomField/Permit").InnerText);
    }

    [Fact]
    public void OnlyTheCompanyAdministratorAddsFields()
    {
        api.Execute("insert into usrlst (usrnme, group1) values ('Designer', '1')");
        bool sqlOld, badVersion, badUser;
        // Designer is inserted straight into usrlst just before this call. The add as that user
        // answers 10014, and no Shade field exists afterwards.
        Assert.Equal("10014", AddField("Shade", "Vendor", "Designer").GetAttribute("statusCode"));
        Assert.False(api.Api.CustomFieldExists("Demo", "Supervisor", "", "VendorCF", "Shade", out sqlOld, out badVersion, out badUser));
    }

    [Fact]
    public void ATagAlreadyInUseIsRefused()
    {
        // The first add's response is not checked; only the second add of the same tag must answer
        // 12000.
        AddField("Grade");
        Assert.Equal("12000", AddField("Grade").GetAttribute("statusCode"));
    }
}
