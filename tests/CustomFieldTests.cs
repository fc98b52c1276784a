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

    private XmlElement AddVendorField(string tag)
    {
        string request = "<CFXML><CFXMLSessionRq><Company>Demo</Company><User>Supervisor</User></CFXMLSessionRq><CFXMLMsgsRq messageSetID=\"1\"><VendorCFAddRq requestID=\"1\"><ObjectRef><XmlTag>" + tag + "</XmlTag></ObjectRef><FieldDescription>" + tag + "</FieldDescription><FieldType>C</FieldType><CharacterLength>10</CharacterLength></VendorCFAddRq></CFXMLMsgsRq></CFXML>";
        return (XmlElement)ApiFixture.Load(api.Api.SubmitCustomFieldsXML(request, "")).SelectSingleNode("/CFXML/CFXMLMsgsRs/VendorCFAddRs");
    }

    [Fact]
    public void AddedVendorFieldIsWrittenAndReadThroughTheVendor()
    {
        XmlElement add = AddVendorField("Rating");
        Assert.Equal("0", add.GetAttribute("statusCode"));
        Assert.Equal("Rating", add.SelectSingleNode("ObjectRef/XmlTag").InnerText);

        api.Submit("<VendorAddRq requestID=\"1\"><VendorNumber>41</VendorNumber><Name>Graded</Name><VendorCustomFieldAdd><Rating>Gold</Rating></VendorCustomFieldAdd></VendorAddRq>");
        XmlNode qry = api.Submit("<VendorQryRq requestID=\"1\"><ObjectRef><VendorNumber>41</VendorNumber></ObjectRef></VendorQryRq>").SelectSingleNode("/MBXML/MBXMLMsgsRs/VendorQryRs");
        Assert.Equal("Gold", qry.SelectSingleNode("VendorCustomField/Rating").InnerText);

        bool sqlOld, badVersion, badUser;
        Assert.True(api.Api.CustomFieldExists("Demo", "Supervisor", "", "VendorCF", "Rating", out sqlOld, out badVersion, out badUser));
        Assert.False(api.Api.CustomFieldExists("Demo", "Supervisor", "", "VendorCF", "Missing", out sqlOld, out badVersion, out badUser));
    }

    [Fact]
    public void ATagAlreadyInUseIsRefused()
    {
        AddVendorField("Grade");
        Assert.Equal("12000", AddVendorField("Grade").GetAttribute("statusCode"));
    }
}
