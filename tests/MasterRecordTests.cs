/*
 * Runs each master record through Add, Mod and Qry, checking both the values sent and the values
 * the server fills in or derives, then deletes it and confirms that a query answers 12802. Ok
 * sends a submission that may hold several requests and requires status 0 on every response. Qry
 * builds an ObjectRef request from an object name and verb and returns the first response
 * unchecked. DelThenQryFails chains the two. Records referenced by others, such as a vendor type,
 * payroll calculation or tax entities, are added earlier in the same submission.
 */
using System.Linq;
using System.Xml;
using Xunit;

// Add, Qry, Mod and Del of the master records through submitXML: clients, client areas, vendor remit-to lines and
// vendor types, employees, jobs, and objects that only the generic handler serves.
[Collection("api")]
public class MasterRecordTests
{
    /// <summary>
    /// No seeding here; each test adds the rows it reads, apart from the job statuses inserted in
    /// the job test.
    /// </summary>
    private readonly ApiFixture api;

    public MasterRecordTests(ApiFixture api)
    {
        this.api = api;
    }

    // The responses to the requests, each of which must have succeeded.
    private XmlElement[] Ok(string requests)
    {
        // Every child of MBXMLMsgsRs is one response. With no responses at all, Assert.All has
        // nothing to check and passes.
        XmlElement[] responses = api.Submit(requests).SelectNodes("/MBXML/MBXMLMsgsRs/*").Cast<XmlElement>().ToArray();
        Assert.All(responses, r => Assert.Equal("0", r.GetAttribute("statusCode")));
        return responses;
    }

    private XmlElement Qry(string obj, string objectRef, string verb = "Qry")
    {
        // With obj "Job" and verb "QryWithCustomJobStatus", this yields a
        // JobQryWithCustomJobStatusRq wrapping the ObjectRef. The status is left unchecked so that
        // callers can read error codes.
        return (XmlElement)api.Submit("<" + obj + verb + "Rq requestID=\"1\"><ObjectRef>" + objectRef + "</ObjectRef></" + obj + verb + "Rq>").SelectSingleNode("/MBXML/MBXMLMsgsRs/*");
    }

    private void DelThenQryFails(string obj, string objectRef)
    {
        Ok("<" + obj + "DelRq requestID=\"1\"><ObjectRef>" + objectRef + "</ObjectRef></" + obj + "DelRq>");
        // 12802 is what a query of the just-deleted record answers.
        Assert.Equal("12802", Qry(obj, objectRef).GetAttribute("statusCode"));
    }

    [Fact]
    public void ClientWithContactLocationAndEquipment()
    {
        // The contact line is sent without a LineReference; the query checks below that one of 32
        // characters was filled in.
        Ok("<ClientAddRq requestID=\"1\"><ClientNumber>501</ClientNumber><Name>Acme</Name><ClientContactAdd><ContactName>Pat</ContactName></ClientContactAdd><ClientLocationAdd><LocationNumber>1</LocationNumber><Name>Main</Name></ClientLocationAdd></ClientAddRq>");
        // Location 1 is modified by its number, and the new equipment can name location 1 because
        // that location belongs to client 501.
        Ok("<ClientModRq requestID=\"1\"><ObjectRef><ClientNumber>501</ClientNumber></ObjectRef><Name>Acme Inc</Name><ClientLocationMod><ObjectRef><LocationNumber>1</LocationNumber></ObjectRef><City>Springfield</City></ClientLocationMod><ClientEquipmentAdd><EquipmentNumber>1</EquipmentNumber><Name>Boiler</Name><LocationNumber>1</LocationNumber></ClientEquipmentAdd></ClientModRq>");

        XmlElement qry = Qry("Client", "<ClientNumber>501</ClientNumber>");
        Assert.Equal("Acme Inc", qry.SelectSingleNode("Name").InnerText);
        Assert.Equal("Pat", qry.SelectSingleNode("ClientContact/ContactName").InnerText);
        Assert.Equal(32, qry.SelectSingleNode("ClientContact/LineReference").InnerText.Length);
        Assert.Equal("Springfield", qry.SelectSingleNode("ClientLocation/City").InnerText);
        Assert.Equal("Boiler", qry.SelectSingleNode("ClientEquipment/Name").InnerText);
        DelThenQryFails("Client", "<ClientNumber>501</ClientNumber>");
    }

    [Fact]
    public void ClientAreaGetsItsDefaultColour()
    {
        // No Color is sent, so the query shows the default Blue until the Mod sets Red.
        Ok("<ClientAreaAddRq requestID=\"1\"><AreaNumber>501</AreaNumber><Name>North</Name></ClientAreaAddRq>");
        Assert.Equal("Blue", Qry("ClientArea", "<AreaNumber>501</AreaNumber>").SelectSingleNode("Color").InnerText);
        Ok("<ClientAreaModRq requestID=\"1\"><ObjectRef><AreaNumber>501</AreaNumber></ObjectRef><Color>Red</Color></ClientAreaModRq>");
        Assert.Equal("Red", Qry("ClientArea", "<AreaNumber>501</AreaNumber>").SelectSingleNode("Color").InnerText);
        DelThenQryFails("ClientArea", "<AreaNumber>501</AreaNumber>");
    }

    [Fact]
    public void VendorWithRemitToAddressAndType()
    {
        // The vendor type is added ahead of the vendor that names it, in the same submission.
        Ok("<VendorTypeAddRq requestID=\"1\"><VendorTypeNumber>51</VendorTypeNumber><Name>Supplier</Name></VendorTypeAddRq><VendorAddRq requestID=\"2\"><VendorNumber>51</VendorNumber><Name>Acme Supply</Name><VendorType>51</VendorType><VendorRemitToAdd><Name>Acme Lockbox</Name><City>Chicago</City></VendorRemitToAdd></VendorAddRq>");
        Ok("<VendorModRq requestID=\"1\"><ObjectRef><VendorNumber>51</VendorNumber></ObjectRef><VendorRemitToMod><ObjectRef><LineNumber>1</LineNumber></ObjectRef><City>Dallas</City></VendorRemitToMod></VendorModRq>");

        XmlElement qry = Qry("Vendor", "<VendorNumber>51</VendorNumber>");
        Assert.Equal("51", qry.SelectSingleNode("VendorType").InnerText);
        Assert.Equal("Acme Lockbox", qry.SelectSingleNode("VendorRemitTo/Name").InnerText);
        Assert.Equal("Dallas", qry.SelectSingleNode("VendorRemitTo/City").InnerText);
        // The vendor is deleted before its type, because deleting a type still used by a vendor
        // answers 14053 in the rule cases.
        DelThenQryFails("Vendor", "<VendorNumber>51</VendorNumber>");
        DelThenQryFails("VendorType", "<VendorTypeNumber>51</VendorTypeNumber>");
    }

    [Fact]
    public void EmployeeNamesAndW4ExemptionReachTheCalculationLines()
    {
        // Calculation 501 precedes the employee whose calculation line refers to it, and the line
        // starts Active Y.
        Ok("<PayrollCalculationAddRq requestID=\"1\"><CalculationNumber>501</CalculationNumber><Name>Federal tax</Name><TaxType>5</TaxType></PayrollCalculationAddRq><EmployeeAddRq requestID=\"2\"><EmployeeNumber>501</EmployeeNumber><LastName>Doe</LastName><FirstName>Jo</FirstName><MiddleInitial>Q</MiddleInitial><W4FilingStatus>1</W4FilingStatus><W4Date>2024-01-15</W4Date><EmployeeCalculationAdd><CalculationNumber>501</CalculationNumber><Active>Y</Active></EmployeeCalculationAdd></EmployeeAddRq>");
        Ok("<EmployeeModRq requestID=\"1\"><ObjectRef><EmployeeNumber>501</EmployeeNumber></ObjectRef><W4Exempt>1</W4Exempt></EmployeeModRq>");

        XmlElement qry = Qry("Employee", "<EmployeeNumber>501</EmployeeNumber>");
        // Both names are derived from the parts: first, initial, last gives "Jo Q Doe"; last, then
        // first and initial gives "Doe, Jo Q".
        Assert.Equal("Jo Q Doe", qry.SelectSingleNode("FullName").InnerText);
        Assert.Equal("Doe, Jo Q", qry.SelectSingleNode("FullNameLastFirst").InnerText);
        Assert.Equal("2024-01-15", qry.SelectSingleNode("W4Date").InnerText);
        // The line added as Active Y reads N after the Mod that set only W4Exempt to 1.
        Assert.Equal("N", qry.SelectSingleNode("EmployeeCalculation/Active").InnerText);
        DelThenQryFails("Employee", "<EmployeeNumber>501</EmployeeNumber>");
    }

    [Fact]
    public void JobWithPhasesBidItemsContactsAndACustomStatus()
    {
        // Insert or ignore, because the rule tests seed status 17 too and either class may run
        // first.
        api.Execute("insert or ignore into jobsts values ('00000000-0000-0000-0000-000000000004', 4, 'Current', 4), ('00000000-0000-0000-0000-000000000017', 17, 'Punch list', 4)");
        Ok("<JobAddRq requestID=\"1\"><JobNumber>501</JobNumber><Name>House</Name><JobStatus>4</JobStatus><JobPhaseAdd><PhaseNumber>1</PhaseNumber><Name>Sitework</Name></JobPhaseAdd><JobBidItemAdd><BidItemNumber>1</BidItemNumber><Description>Base bid</Description></JobBidItemAdd><JobContactAdd><ContactName>Sam</ContactName></JobContactAdd></JobAddRq>");
        // The custom-status verb carries status 17; the plain JobAddRq with 17 answers 14215 in
        // the rule cases.
        Ok("<JobModWithCustomJobStatusRq requestID=\"1\"><ObjectRef><JobNumber>501</JobNumber></ObjectRef><JobStatus>17</JobStatus><JobPhaseMod><ObjectRef><PhaseNumber>1</PhaseNumber></ObjectRef><Name>Earthwork</Name></JobPhaseMod></JobModWithCustomJobStatusRq>");

        // The custom status is reported only through this verb, as JobStatusRef/ObjectID, while
        // the plain query below still shows 4.
        Assert.Equal("17", Qry("Job", "<JobNumber>501</JobNumber>", "QryWithCustomJobStatus").SelectSingleNode("JobStatusRef/ObjectID").InnerText);
        XmlElement qry = Qry("Job", "<JobNumber>501</JobNumber>");
        Assert.Equal("4", qry.SelectSingleNode("JobStatus").InnerText);
        Assert.Equal("Earthwork", qry.SelectSingleNode("JobPhase/Name").InnerText);
        Assert.Equal("Base bid", qry.SelectSingleNode("JobBidItem/Description").InnerText);
        Assert.Equal(32, qry.SelectSingleNode("JobContact/LineReference").InnerText.Length);
        DelThenQryFails("Job", "<JobNumber>501</JobNumber>");
    }

    [Fact]
    public void GenericTaxDistrictSumsItsEntitiesRates()
    {
        // Both entities are added ahead of the district that names them, in the same submission.
        Ok("<TaxEntityAddRq requestID=\"1\"><TaxEntityNumber>501</TaxEntityNumber><Name>State</Name><TaxRate>6.25</TaxRate></TaxEntityAddRq><TaxEntityAddRq requestID=\"2\"><TaxEntityNumber>502</TaxEntityNumber><Name>City</Name><TaxRate>1.5</TaxRate></TaxEntityAddRq><TaxDistrictAddRq requestID=\"3\"><TaxDistrictNumber>501</TaxDistrictNumber><Name>Metro</Name><TaxEntity1>501</TaxEntity1><TaxEntity2>502</TaxEntity2></TaxDistrictAddRq>");
        Ok("<TaxDistrictModRq requestID=\"1\"><ObjectRef><TaxDistrictNumber>501</TaxDistrictNumber></ObjectRef><Name>Metro area</Name></TaxDistrictModRq>");

        XmlElement qry = Qry("TaxDistrict", "<TaxDistrictNumber>501</TaxDistrictNumber>");
        Assert.Equal("Metro area", qry.SelectSingleNode("Name").InnerText);
        // TotalTaxRate is never sent: it is the sum of the entities' rates, 6.25 + 1.5 = 7.75, and
        // it survives the Mod that changed only the name.
        Assert.Equal("7.75", qry.SelectSingleNode("TotalTaxRate").InnerText);
        DelThenQryFails("TaxDistrict", "<TaxDistrictNumber>501</TaxDistrictNumber>");
    }
}
