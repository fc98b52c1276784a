/*
 * Checks that a request breaking a master-record rule answers with status severity Error, its own
 * status code and a non-empty message. It also checks that SQL runs leave out jobs and employees
 * the user may not see, that AddNext numbers continue after the highest, and that deprecated
 * fields still succeed but with a Warning. The constructor seeds the shared fixture database once.
 * The cases then name the seeded rows by number. Submit sends one request as a given user, by
 * default Supervisor, and returns the first response element.
 */
using System.Xml;
using Xunit;

// The rules that master records rest on: a request that breaks one answers with its code and text; AddNext numbering;
// deprecated contact and payment fields answer with a warning.
[Collection("api")]
public class MasterRecordRuleTests
{
    /// <summary>
    /// Static, so the flag outlives the fresh instance xUnit builds for every test, and the seed
    /// runs only for the first test of this class in the process.
    /// </summary>
    private static bool prepared;
    /// <summary>
    /// Fixture shared by the "api" collection. Its database also holds MasterRecordTests' rows,
    /// which use numbers in the 500s, apart from the 800s seeded here.
    /// </summary>
    private readonly ApiFixture api;

    // Clients 801 (active) and 802 (inactive, with location 5); jobs 801 (phase 1) and 802 (the clerk's); custom job status 17; a reserved
    // equipment number 877; a locked ledger account 8010; a rule on tax rates; vendor type 81 used by vendor 81; a
    // restricted employee 801; employee number 881 in the payroll snapshot; users Clerk (group 2, job security), Payclerk
    // (group 1) and Boss (group 1, payroll administrator); employees only for group 1, job retention only for group 1.
    public MasterRecordRuleTests(ApiFixture api)
    {
        this.api = api;
        if (!prepared)
        {
            // Only jobsts uses insert or ignore, because MasterRecordTests inserts status 17 the
            // same way, so either class may run first. Location 5 belongs to client 802, so
            // equipment on client 801 at location 5 answers 14051. The condtn row ties the constr
            // message to taxrt1 > 20 on taxent. The last two usrlst flags give Clerk job security
            // and Boss payroll administration.
            api.Execute(@"insert into reccln (_idnum, recnum, clnnme, inactv) values ('00000000-0000-0000-0000-000000000801', 801, 'Active', 'N'), ('00000000-0000-0000-0000-000000000802', 802, 'Gone', 'Y');
                insert into actrec (_idnum, recnum, jobnme, usrlst) values ('00000000-0000-0000-0000-000000000801', 801, 'Others', ''), ('00000000-0000-0000-0000-000000000802', 802, 'Clerks', '|CLERK|');
                insert into srvloc values ('00000000-0000-0000-0000-000000000825', '00000000-0000-0000-0000-000000000802', 802, 5, 'Yard', '', '');
                insert into jobphs (_idnum, _idref, recnum, phsnum, phsnme) values ('00000000-0000-0000-0000-000000000811', '00000000-0000-0000-0000-000000000801', 801, 1, 'Sitework');
                insert or ignore into jobsts values ('00000000-0000-0000-0000-000000000017', 17, 'Punch list', 4);
                insert into reserv values ('eqpmnt.recnum', '877');
                insert into lgract (_idnum, recnum, lngnme, lckedt) values ('00000000-0000-0000-0000-000000008010', 8010, 'Closed', 1);
                insert into objrul values (801, 'taxent');
                insert into constr values (801, 'A tax rate may not exceed 20.', 801, 'T', 0, 'F');
                insert into condtn values (801, 'taxent', 'taxrt1', '', '>', '20', '');
                insert into vndtyp values ('00000000-0000-0000-0000-000000000081', 81, 'Subcontractor');
                insert into actpay (_idnum, recnum, vndnme, vndtyp) values ('00000000-0000-0000-0000-000000000081', 81, 'Used', 81);
                insert into employ (_idnum, recnum, lstnme, admacs) values ('00000000-0000-0000-0000-000000000801', 801, 'Restricted', 'Y');
                insert into usrlst values ('Clerk', '2', '', '', '', '', 'Y', 'N'), ('Payclerk', '1', '', '', '', '', 'N', 'N'), ('Boss', '1', '', '', '', '', 'N', 'Y');
                insert into grplst values (1, 'Office', 'Y', 'Y', 'Y', 'Y'), (2, 'Field', 'Y', 'N', 'N', 'N');
                insert into mnusec values (5, 0, 0, 1);
                insert into fldsec values ('actrec', 'retain', 1);");
            // Employee 881 exists only in the attached snapshot's employ table, yet the rule case
            // expects adding it to answer 12001, the same code as the reserved equipment number
            // 877.
            api.Execute("attach database '" + System.IO.Path.Combine(api.Folder, "Demo.snapshot") + "' as snap; create table snap.employ (recnum numeric); insert into snap.employ values (881)");
            // Set only after both statements succeed, so if either throws, the next test's
            // constructor runs the seed again.
            prepared = true;
        }
    }

    /// <summary>
    /// Returns null rather than throwing when the answer has no element under MBXMLMsgsRs.
    /// </summary>
    private XmlElement Submit(string request, string user = "Supervisor")
    {
        return (XmlElement)api.Submit(request, user).SelectSingleNode("/MBXML/MBXMLMsgsRs/*");
    }

    /// <summary>
    /// Traced against the seed: client 801 exists (12000); client 899 was never added (14050);
    /// client 802 has inactv Y (14057); job 801 has only phase 1, not 9 (14051). Status 17 through
    /// the plain JobAddRq gives 14215, while MasterRecordTests sets it through
    /// JobModWithCustomJobStatusRq. Clerk, in group 2, is stopped by the restricted employee
    /// (12801), by the retain field limited to group 1 (12803) and by job 801's empty user list
    /// (14202). Payclerk, who is not payroll administrator, gets 14205.
    /// </summary>
    [Theory]
    [InlineData("<ClientAddRq requestID=\"1\"><ClientNumber>811</ClientNumber><Name>No yard number</Name><ClientLocationAdd><Name>Yard</Name></ClientLocationAdd></ClientAddRq>", "Supervisor", "14056")]
    [InlineData("<JobAddRq requestID=\"1\"><JobNumber>811</JobNumber><Name>Unknown client</Name><ClientNumber>899</ClientNumber></JobAddRq>", "Supervisor", "14050")]
    [InlineData("<JobAddRq requestID=\"1\"><JobNumber>812</JobNumber><Name>Inactive client</Name><ClientNumber>802</ClientNumber></JobAddRq>", "Supervisor", "14057")]
    [InlineData("<EquipmentAddRq requestID=\"1\"><EquipmentNumber>811</EquipmentNumber><Name>Loader</Name><JobNumber>801</JobNumber><PhaseNumber>9</PhaseNumber></EquipmentAddRq>", "Supervisor", "14051")]
    [InlineData("<ClientModRq requestID=\"1\"><ObjectRef><ClientNumber>801</ClientNumber></ObjectRef><ClientEquipmentAdd><EquipmentNumber>1</EquipmentNumber><LocationNumber>5</LocationNumber></ClientEquipmentAdd></ClientModRq>", "Supervisor", "14051")]
    [InlineData("<PayTypeAddRq requestID=\"1\"><PayTypeNumber>811</PayTypeNumber><Name>Overtime</Name><LedgerAccount>8010</LedgerAccount><Subaccount>99</Subaccount></PayTypeAddRq>", "Supervisor", "14051")]
    [InlineData("<ClientAddRq requestID=\"1\"><ClientNumber>801</ClientNumber><Name>Again</Name></ClientAddRq>", "Supervisor", "12000")]
    [InlineData("<EquipmentAddRq requestID=\"1\"><EquipmentNumber>877</EquipmentNumber><Name>Reserved</Name></EquipmentAddRq>", "Supervisor", "12001")]
    [InlineData("<EmployeeAddRq requestID=\"1\"><EmployeeNumber>881</EmployeeNumber><LastName>Former</LastName></EmployeeAddRq>", "Supervisor", "12001")]
    [InlineData("<LedgerAccountModRq requestID=\"1\"><ObjectRef><AccountNumber>8010</AccountNumber></ObjectRef><Name>Reopened</Name></LedgerAccountModRq>", "Supervisor", "12804")]
    [InlineData("<TaxEntityAddRq requestID=\"1\"><TaxEntityNumber>811</TaxEntityNumber><Name>Greedy</Name><TaxRate>25</TaxRate></TaxEntityAddRq>", "Supervisor", "14200")]
    [InlineData("<JobAddRq requestID=\"1\"><JobNumber>813</JobNumber><Name>Custom status</Name><JobStatus>17</JobStatus></JobAddRq>", "Supervisor", "14215")]
    [InlineData("<VendorTypeDelRq requestID=\"1\"><ObjectRef><VendorTypeNumber>81</VendorTypeNumber></ObjectRef></VendorTypeDelRq>", "Supervisor", "14053")]
    [InlineData("<EmployeeQryRq requestID=\"1\"><ObjectRef><EmployeeNumber>801</EmployeeNumber></ObjectRef></EmployeeQryRq>", "Clerk", "12801")]
    [InlineData("<JobModRq requestID=\"1\"><ObjectRef><JobNumber>802</JobNumber></ObjectRef><RetentionRate>5</RetentionRate></JobModRq>", "Clerk", "12803")]
    [InlineData("<JobQryRq requestID=\"1\"><ObjectRef><JobNumber>801</JobNumber></ObjectRef></JobQryRq>", "Clerk", "14202")]
    [InlineData("<JobAddWithWarningRq requestID=\"1\"><JobNumber>814</JobNumber><Name>Unchecked</Name></JobAddWithWarningRq>", "Supervisor", "12800")]
    [InlineData("<EmployeeQryRq requestID=\"1\"><ObjectRef><EmployeeNumber>801</EmployeeNumber></ObjectRef></EmployeeQryRq>", "Payclerk", "14205")]
    public void ARequestThatBreaksARuleAnswersWithItsCode(string request, string user, string code)
    {
        XmlElement rs = Submit(request, user);
        // Codes are compared as attribute strings, so "0" means success throughout these tests.
        Assert.Equal(code, rs.GetAttribute("statusCode"));
        Assert.Equal("Error", rs.GetAttribute("statusSeverity"));
        // Only the presence of a message is checked, not its text.
        Assert.NotEqual("", rs.GetAttribute("statusMessage"));
    }

    [Fact]
    public void AUserUnderJobSecurityReachesHisJobsAndListsHimselfOnTheJobsHeAdds()
    {
        // Job 802's seeded user list holds |CLERK|, so Clerk reaches it, whereas job 801 with an
        // empty list answers 14202 in the rule cases.
        Assert.Equal("0", Submit("<JobQryRq requestID=\"1\"><ObjectRef><JobNumber>802</JobNumber></ObjectRef></JobQryRq>", "Clerk").GetAttribute("statusCode"));
        Assert.Equal("0", Submit("<JobAddRq requestID=\"1\"><JobNumber>831</JobNumber><Name>Clerks own</Name></JobAddRq>", "Clerk").GetAttribute("statusCode"));
        // Queried as Supervisor. The job Clerk added lists him in the same upper-case, bar-wrapped
        // form that was seeded on job 802.
        Assert.Equal("|CLERK|", Submit("<JobQryRq requestID=\"1\"><ObjectRef><JobNumber>831</JobNumber></ObjectRef></JobQryRq>").SelectSingleNode("Users").InnerText);
    }

    /// <summary>
    /// Comparison operators are written as XML entities because the SQL is placed inside an XML
    /// element. Of jobs 801 and 802, Clerk sees only 802. Payclerk gets no rows for restricted
    /// employee 801, which joins to an empty string, and Boss gets 801.
    /// </summary>
    [Theory]
    [InlineData("select JobNumber from Job where JobNumber &gt;= 801 and JobNumber &lt;= 802", "Clerk", "802")]
    [InlineData("select EmployeeNumber from Employee where EmployeeNumber = 801", "Payclerk", "")]
    [InlineData("select EmployeeNumber from Employee where EmployeeNumber = 801", "Boss", "801")]
    public void SqlRunLeavesOutTheJobsAndEmployeesTheUserMayNotSee(string sql, string user, string numbers)
    {
        XmlElement rs = Submit("<SQLRunRq requestID=\"1\"><SQL>" + sql + "</SQL></SQLRunRq>", user);
        Assert.Equal("0", rs.GetAttribute("statusCode"));
        // Each row is a child of the element whose local name is data; the first attribute of each
        // row holds the selected column, and the values are joined in document order.
        Assert.Equal(numbers, string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Cast<XmlElement>(rs.SelectNodes("xml/*[local-name()='data']/*")), row => row.Attributes[0].Value)));
    }

    [Fact]
    public void AddNextTakesTheNumberAfterTheHighest()
    {
        // The status is not checked. The case relies on 4 being the highest cost type in the
        // shared database before the two AddNext requests.
        Submit("<CostTypeAddRq requestID=\"1\"><CostTypeNumber>4</CostTypeNumber><Name>Labor</Name></CostTypeAddRq>");
        // Both AddNext requests go in one submission, so the second takes 6 only because it sees
        // the 5 assigned to the first.
        XmlNodeList next = api.Submit("<CostTypeAddNextRq requestID=\"1\"><Name>Material</Name></CostTypeAddNextRq><CostTypeAddNextRq requestID=\"2\"><Name>Equipment</Name></CostTypeAddNextRq>").SelectNodes("/MBXML/MBXMLMsgsRs/*/ObjectRef/CostTypeNumber");
        Assert.Equal("5", next[0].InnerText);
        Assert.Equal("6", next[1].InnerText);
    }

    /// <summary>
    /// Each row pairs a request carrying a deprecated contact, payment or activity field with a
    /// fragment the warning message must contain.
    /// </summary>
    [Theory]
    [InlineData("<JobAddRq requestID=\"1\"><JobNumber>821</JobNumber><Name>Old form</Name><Phone>555-0100</Phone></JobAddRq>", "job contact")]
    [InlineData("<ClientAddRq requestID=\"1\"><ClientNumber>821</ClientNumber><Name>Old form</Name><Contact>Pat</Contact></ClientAddRq>", "client contact")]
    [InlineData("<VendorAddRq requestID=\"1\"><VendorNumber>821</VendorNumber><Name>Old form</Name><Email>pat@example.com</Email></VendorAddRq>", "vendor contact")]
    [InlineData("<VendorAddRq requestID=\"1\"><VendorNumber>822</VendorNumber><Name>Old form</Name><YearToDateActivity>10</YearToDateActivity></VendorAddRq>", "payment and activity")]
    public void DeprecatedFieldsAreClearedWithAWarning(string request, string message)
    {
        XmlElement rs = Submit(request);
        Assert.Equal("0", rs.GetAttribute("statusCode"));
        Assert.Equal("Warning", rs.GetAttribute("statusSeverity"));
        Assert.Contains(message, rs.GetAttribute("statusMessage"));
        // An ObjectRef in the answer shows the record was still added despite the warning.
        Assert.NotNull(rs.SelectSingleNode("ObjectRef"));
    }
}
