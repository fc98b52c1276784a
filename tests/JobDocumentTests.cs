/*
 * Seeds one shared set of job, part, tax, payroll and takeoff records the first time the class is
 * constructed. Each test then submits request XML through the fixture, requires status 0 with Ok,
 * and reads fields back with Qry to compare them with totals worked out by hand. Ok and Qry both
 * read only children of /MBXML/MBXMLMsgsRs. Qry returns a lookup function so a test can pull
 * several fields from one query. Tests that switch the edition restore it in finally, because
 * every test in the api collection shares the same fixture.
 */
using System;
using System.Linq;
using System.Xml;
using Xunit;

// Job documents through submitXML: assemblies, budgets, proposals, unitary proposals, takeoffs, schedules, daily field
// reports and daily payroll, with the totals their handlers compute and the rules that refuse a request.
[Collection("api")]
public class JobDocumentTests
{
    /// <summary>
    /// Static because xUnit builds a new instance of the class for every test; the flag limits the
    /// seeding below to the first instance.
    /// </summary>
    private static bool prepared;
    private readonly ApiFixture api;

    // Job 601 (phase 1, bid item 1); parts 601-603 of cost types 1-3 and 604 sold by the dozen; cost code 601 in sqft;
    // tax district 601 at 6%; employee 601; pay types 1, 7 and 8 of the same system types and 601 of system type 1;
    // equipment 601 by the hour; vendor 601; work order 6001 of job 601; takeoff package quantities on; assembly 602
    // used by a takeoff line; a daily payroll entry of 2024-06-02.
    public JobDocumentTests(ApiFixture api)
    {
        this.api = api;
        if (!prepared)
        {
            // The pay types 7 and 8, the 2024-06-02 payroll entry and the takeoff line on assembly
            // 602 exist for the refused-request cases at the end of the class. Work order 6001 and
            // equipment 601 feed the daily payroll test.
            api.Execute(@"insert into actrec (_idnum, recnum, jobnme) values ('00000000-0000-0000-0000-000000000601', 601, 'Docs');
                insert into jobphs (_idnum, _idref, recnum, phsnum, phsnme) values ('00000000-0000-0000-0000-000000000611', '00000000-0000-0000-0000-000000000601', 601, 1, 'Sitework');
                insert into biditm values ('00000000-0000-0000-0000-000000000612', '00000000-0000-0000-0000-000000000601', 601, 1, 'Base');
                insert into tkfprt (_idnum, recnum, prtnme, prtunt, prtcst, csttyp, pkgqty) values ('00000000-0000-0000-0000-000000000601', 601, 'Stud', 'ea', 2.5, 1, 0),
                 ('00000000-0000-0000-0000-000000000602', 602, 'Carpenter', 'hr', 40, 2, 0), ('00000000-0000-0000-0000-000000000603', 603, 'Lift', 'day', 100, 3, 0),
                 ('00000000-0000-0000-0000-000000000604', 604, 'Sheet', 'ea', 2.5, 1, 12);
                insert into cstcde (_idnum, recnum, cdenme, untdsc) values ('00000000-0000-0000-0000-000000000601', 601, 'Framing', 'sqft');
                insert into taxent (_idnum, recnum, entnme, taxrt1) values ('00000000-0000-0000-0000-000000000601', 601, 'State', 6);
                insert into taxdst (_idnum, recnum, dstnme, entty1, sumrte) values ('00000000-0000-0000-0000-000000000601', 601, 'Metro', 601, 6);
                insert into employ (_idnum, recnum, lstnme) values ('00000000-0000-0000-0000-000000000601', 601, 'Doe');
                insert into paytyp (_idnum, recnum, typnme, systyp) values ('00000000-0000-0000-0000-000000000601', 1, 'Regular', 1),
                 ('00000000-0000-0000-0000-000000000607', 7, 'Piece work', 7), ('00000000-0000-0000-0000-000000000608', 8, 'Paid break', 8), ('00000000-0000-0000-0000-000000000609', 601, 'Site pay', 1);
                insert into eqpmnt (_idnum, recnum, eqpnme, unttyp) values ('00000000-0000-0000-0000-000000000601', 601, 'Loader', 'hour');
                insert into actpay (_idnum, recnum, vndnme) values ('00000000-0000-0000-0000-000000000601', 601, 'Concrete');
                insert into srvinv (_idnum, recnum, ordnum, jobnum) values ('00000000-0000-0000-0000-000000000601', 601, '6001', 601);
                insert into msctbl values ('M9M5MNUDEF', '¥¥¥¥¥¥¥¥false¥true¥false');
                insert into assemb (_idnum, recnum, asmnme) values ('00000000-0000-0000-0000-000000000602', 602, 'Used');
                insert into ptotkf (_idnum, recnum) values ('00000000-0000-0000-0000-000000000699', 699);
                insert into tkflin (_idref, recnum, asmnum) values ('00000000-0000-0000-0000-000000000699', 699, 602);
                insert into dlypyr (_idnum, paydte, linnum, empnum, paytyp) values ('00000000-0000-0000-0000-000000000601', '2024-06-02', 1000, 601, 1);");
            // Set only after the batch has run, so a batch that throws leaves the flag false and
            // the next constructor runs it again.
            prepared = true;
        }
    }

    /// <summary>
    /// Several requests may share one body, and every response child must carry statusCode 0.
    /// Responses come back in document order, which the daily payroll test relies on to match line
    /// numbers to requests. With no response children, Assert.All passes and an empty array is
    /// returned.
    /// </summary>
    private XmlElement[] Ok(string requests)
    {
        XmlElement[] responses = api.Submit(requests).SelectNodes("/MBXML/MBXMLMsgsRs/*").Cast<XmlElement>().ToArray();
        Assert.All(responses, r => Assert.Equal("0", r.GetAttribute("statusCode")));
        return responses;
    }

    // The answer to a query, with a function giving the text at a path in it.
    private Func<string, string> Qry(string obj, string objectRef)
    {
        XmlElement rs = (XmlElement)api.Submit("<" + obj + "QryRq requestID=\"1\"><ObjectRef>" + objectRef + "</ObjectRef></" + obj + "QryRq>").SelectSingleNode("/MBXML/MBXMLMsgsRs/*");
        Assert.Equal("0", rs.GetAttribute("statusCode"));
        return path => rs.SelectSingleNode(path).InnerText;
    }

    [Fact]
    public void AssemblyTotalsItsPartsByCostTypeAtTheCurrentPrices()
    {
        // Parts 601-603 carry cost types 1-3, so the totals split as material 10 x 2.50 = 25,
        // labor 2 x 40 = 80 and equipment 1 x 100 = 100. Nothing falls under other, and the total
        // is 205.
        Ok("<AssemblyAddRq requestID=\"1\"><AssemblyNumber>601</AssemblyNumber><Name>Wall</Name><AssemblyPartAdd><PartNumber>601</PartNumber><Quantity>10</Quantity></AssemblyPartAdd><AssemblyPartAdd><PartNumber>602</PartNumber><Quantity>2</Quantity></AssemblyPartAdd><AssemblyPartAdd><PartNumber>603</PartNumber><Quantity>1</Quantity></AssemblyPartAdd></AssemblyAddRq>");
        Func<string, string> added = Qry("Assembly", "<AssemblyNumber>601</AssemblyNumber>");
        Assert.Equal(new[] { "25", "80", "100", "0", "205" }, new[] { "MaterialCost", "LaborCost", "EquipmentCost", "OtherCost", "TotalCost" }.Select(added));
        // No description was sent for the second part, so Carpenter is read back from part 602's
        // name.
        Assert.Equal("Carpenter", added("AssemblyPart[2]/Description"));

        // Labor quantity 2 x 3 by formula, the lift at its new price 120.
        api.Execute("update tkfprt set prtcst = 120 where recnum = 603");
        // Only the header and labor-line formulas are sent, yet the equipment total follows the
        // price changed in the table just before. Material stays 25, so the total becomes 25 + 240
        // + 120 = 385.
        Ok("<AssemblyModRq requestID=\"1\"><ObjectRef><AssemblyNumber>601</AssemblyNumber></ObjectRef><Formula>H=2</Formula><AssemblyPartMod><ObjectRef><LineNumber>2</LineNumber></ObjectRef><Formula>Q=H*3</Formula></AssemblyPartMod></AssemblyModRq>");
        Func<string, string> modified = Qry("Assembly", "<AssemblyNumber>601</AssemblyNumber>");
        Assert.Equal(new[] { "25", "240", "120", "385" }, new[] { "MaterialCost", "LaborCost", "EquipmentCost", "TotalCost" }.Select(modified));
    }

    [Fact]
    public void BudgetLinesTotalTheirCostsWithAUnitCost()
    {
        Ok("<BudgetAddRq requestID=\"1\"><BudgetNumber>601</BudgetNumber><JobNumber>601</JobNumber><BudgetLineAdd><PhaseNumber>1</PhaseNumber><CostCode>601</CostCode><EstimatedUnits>8</EstimatedUnits><Material>100</Material><Labor>50.5</Labor><CostType9>9.5</CostType9></BudgetLineAdd><BudgetLineAdd><PhaseNumber>1</PhaseNumber><Equipment>20</Equipment></BudgetLineAdd></BudgetAddRq>");
        Func<string, string> qry = Qry("Budget", "<BudgetNumber>601</BudgetNumber>");
        Assert.Equal(new[] { "160", "20", "sqft", "2", "20" }, new[] { "BudgetLine[1]/Total", "BudgetLine[1]/UnitCost", "BudgetLine[1]/Unit", "BudgetLine[2]/ObjectRef/LineNumber", "BudgetLine[2]/Total" }.Select(qry));
    }

    [Fact]
    public void ProposalLinesTotalTheirCosts()
    {
        Ok("<ProposalAddRq requestID=\"1\"><ProposalNumber>601</ProposalNumber><JobNumber>601</JobNumber><ProposalLineAdd><PhaseNumber>1</PhaseNumber><Material>100</Material><Labor>50.5</Labor></ProposalLineAdd><ProposalLineAdd><Other>7</Other><CostType6>3</CostType6></ProposalLineAdd></ProposalAddRq>");
        Func<string, string> qry = Qry("Proposal", "<ProposalNumber>601</ProposalNumber>");
        Assert.Equal(new[] { "150.5", "10" }, new[] { "ProposalLine[1]/Total", "ProposalLine[2]/Total" }.Select(qry));
    }

    [Fact]
    public void UnitaryProposalTotalsUnitsTimesPrices()
    {
        // Each line is units times unit price, 12 x 2.5 = 30 and 3 x 10 = 30, and the header total
        // is their sum, 60.
        Ok("<UnitaryProposalAddRq requestID=\"1\"><ProposalNumber>601</ProposalNumber><JobNumber>601</JobNumber><UnitaryProposalLineAdd><PhaseNumber>1</PhaseNumber><Units>12</Units><UnitPrice>2.5</UnitPrice></UnitaryProposalLineAdd><UnitaryProposalLineAdd><PhaseNumber>1</PhaseNumber><Units>3</Units><UnitPrice>10</UnitPrice></UnitaryProposalLineAdd></UnitaryProposalAddRq>");
        Func<string, string> qry = Qry("UnitaryProposal", "<ProposalNumber>601</ProposalNumber>");
        Assert.Equal(new[] { "30", "30", "60" }, new[] { "UnitaryProposalLine[1]/Total", "UnitaryProposalLine[2]/Total", "Total" }.Select(qry));
    }

    // The line deleted is the first of phase 1, though second of all lines; the header total agrees with those left.
    [Fact]
    public void UnitaryProposalLineIsDeletedByItsLineNumberWithinItsPhase()
    {
        // The first line, without a phase, is worth 12 x 2.5 = 30. The phase 1 line is worth 4 x
        // 10 = 40, and that is the line the deletion removes, leaving 30 on both the remaining
        // line and the header.
        Ok("<UnitaryProposalAddRq requestID=\"1\"><ProposalNumber>602</ProposalNumber><JobNumber>601</JobNumber><UnitaryProposalLineAdd><Units>12</Units><UnitPrice>2.5</UnitPrice></UnitaryProposalLineAdd><UnitaryProposalLineAdd><PhaseNumber>1</PhaseNumber><Units>4</Units><UnitPrice>10</UnitPrice></UnitaryProposalLineAdd></UnitaryProposalAddRq>");
        Ok("<UnitaryProposalModRq requestID=\"1\"><ObjectRef><ProposalNumber>602</ProposalNumber></ObjectRef><UnitaryProposalLineDel><ObjectRef><PhaseNumber>1</PhaseNumber><LineNumber>1</LineNumber></ObjectRef></UnitaryProposalLineDel></UnitaryProposalModRq>");
        Func<string, string> qry = Qry("UnitaryProposal", "<ProposalNumber>602</ProposalNumber>");
        Assert.Equal(new[] { "30", "30" }, new[] { "UnitaryProposalLine[last()]/Total", "Total" }.Select(qry));
    }

    // 10 x 2.50 = 25.00, tax 6% 1.50, overhead 10% of 26.50 = 2.65, profit 5% of 29.15 = 1.46, bid 30.61; the second
    // line's quantity comes from the variable W = 3.
    [Fact]
    public void TakeoffLineGetsItsTaxMarkupsAndBidPrice()
    {
        // The variable W appears after the lines in the request, yet the second line's formula
        // Q=W*2 resolves to 6. That line has no tax district or markups, so its bid price is 6 x
        // 40 = 240 and it is numbered 2.
        Ok("<TakeoffAddRq requestID=\"1\"><TakeoffNumber>601</TakeoffNumber><JobNumber>601</JobNumber><TakeoffLineAdd><BidItemNumber>1</BidItemNumber><PhaseNumber>1</PhaseNumber><PartNumber>601</PartNumber><Quantity>10</Quantity><Price>2.5</Price><TaxDistrict>601</TaxDistrict><OverheadPercent>10</OverheadPercent><ProfitPercent>5</ProfitPercent></TakeoffLineAdd><TakeoffLineAdd><BidItemNumber>1</BidItemNumber><PhaseNumber>1</PhaseNumber><PartNumber>602</PartNumber><Formula>Q=W*2</Formula><Price>40</Price></TakeoffLineAdd><TakeoffVariableAdd><Name>W</Name><Value>3</Value></TakeoffVariableAdd></TakeoffAddRq>");
        Func<string, string> qry = Qry("Takeoff", "<TakeoffNumber>601</TakeoffNumber>");
        Assert.Equal(new[] { "25", "1.5", "2.65", "1.46", "30.61" }, new[] { "ExtendedTotal", "SalesTax", "OverheadAmount", "ProfitAmount", "BidPrice" }.Select(f => qry("TakeoffLine[1]/" + f)));
        Assert.Equal(new[] { "6", "240", "2" }, new[] { "TakeoffLine[2]/Quantity", "TakeoffLine[2]/BidPrice", "TakeoffLine[2]/ObjectRef/LineNumber" }.Select(qry));
    }

    // 10 sheets sold by the dozen: 12 x 2.50 = 30, tax 1.80, overhead 3.18, profit 1.749, bid 36.73. A second line of
    // 5 sheets, once deleted, no longer counts towards the dozens.
    [Fact]
    public void TakeoffRoundsAPartUpToWholePackages()
    {
        Ok("<TakeoffAddRq requestID=\"1\"><TakeoffNumber>602</TakeoffNumber><TakeoffLineAdd><PartNumber>604</PartNumber><Quantity>10</Quantity><Price>2.5</Price><TaxDistrict>601</TaxDistrict><OverheadPercent>10</OverheadPercent><ProfitPercent>5</ProfitPercent></TakeoffLineAdd></TakeoffAddRq>");
        Func<string, string> qry = Qry("Takeoff", "<TakeoffNumber>602</TakeoffNumber>");
        // Quantity keeps the 10 sent, while ExtendedQuantity rounds up to the package of 12 and
        // every money field follows from the 12.
        Assert.Equal(new[] { "10", "12", "30", "1.8", "3.18", "1.749", "36.73" }, new[] { "Quantity", "ExtendedQuantity", "ExtendedTotal", "SalesTax", "OverheadAmount", "ProfitAmount", "BidPrice" }.Select(f => qry("TakeoffLine/" + f)));

        Ok("<TakeoffModRq requestID=\"1\"><ObjectRef><TakeoffNumber>602</TakeoffNumber></ObjectRef><TakeoffLineAdd><PartNumber>604</PartNumber><Quantity>5</Quantity><Price>2.5</Price></TakeoffLineAdd></TakeoffModRq>");
        // The added line had no bid item or phase, so the deletion addresses it with zero for both
        // and line number 2.
        Ok("<TakeoffModRq requestID=\"1\"><ObjectRef><TakeoffNumber>602</TakeoffNumber></ObjectRef><TakeoffLineDel><ObjectRef><BidItemNumber>0</BidItemNumber><PhaseNumber>0</PhaseNumber><LineNumber>2</LineNumber></ObjectRef></TakeoffLineDel></TakeoffModRq>");
        Assert.Equal("12", Qry("Takeoff", "<TakeoffNumber>602</TakeoffNumber>")("TakeoffLine/ExtendedQuantity"));
    }

    // In the Canadian edition a line's PST is at its vendor's rate (6%), even when the vendor's number is also the
    // takeoff's record number, whose own job's rate (7%) is for lines without a vendor.
    [Fact]
    public void CanadianTakeoffLineTakesItsVendorsPST()
    {
        // Vendor 621 is in province T6 at 6% PST and job 621 is in T7 at 7%; both share record
        // number 621.
        api.Execute("insert into ca_tax (prvabr, gstrte, pstrte, hstrte) values ('T6', 5, 6, 0), ('T7', 5, 7, 0); insert into actpay (_idnum, recnum, vndnme, state_) values ('00000000-0000-0000-0000-000000000621', 621, 'Glass', 'T6'); insert into actrec (_idnum, recnum, jobnme, state_) values ('00000000-0000-0000-0000-000000000621', 621, 'North', 'T7')");
        api.Submit("");
        // The variable is set before IntializeAPI, which must return 0. The finally block clears
        // it and initializes again, so later tests in the shared collection run without it.
        Environment.SetEnvironmentVariable("VELNENIX_EDITION", "Canada");
        try
        {
            Assert.Equal(0, api.Api.IntializeAPI());
            Ok("<TakeoffAddRq requestID=\"1\"><TakeoffNumber>621</TakeoffNumber><JobNumber>621</JobNumber><TakeoffLineAdd><PartNumber>601</PartNumber><Quantity>10</Quantity><Price>10</Price><VendorNumber>621</VendorNumber><SubjectToPST>Y</SubjectToPST></TakeoffLineAdd><TakeoffLineAdd><PartNumber>601</PartNumber><Quantity>10</Quantity><Price>10</Price><SubjectToPST>Y</SubjectToPST></TakeoffLineAdd></TakeoffAddRq>");
            Func<string, string> qry = Qry("Takeoff", "<TakeoffNumber>621</TakeoffNumber>");
            // Each line is 10 x 10 = 100, so 6% gives 6 on the vendor's line and 7% gives 7 on the
            // line without a vendor.
            Assert.Equal(new[] { "6", "7" }, new[] { "TakeoffLine[1]/SalesTax", "TakeoffLine[2]/SalesTax" }.Select(qry));
        }
        finally
        {
            Environment.SetEnvironmentVariable("VELNENIX_EDITION", null);
            api.Api.IntializeAPI();
        }
    }

    [Fact]
    public void ScheduleTasksTakeTheirEmployeesAndDatesOnceStored()
    {
        // Only task 1 gets a start date here. The modification then attaches an employee to task 1
        // and a date to task 2, both tasks stored by this add.
        Ok("<ScheduleAddRq requestID=\"1\"><JobNumber>601</JobNumber><ScheduleTaskAdd><PhaseNumber>1</PhaseNumber><TaskNumber>1</TaskNumber><StartDate>2024-03-01</StartDate></ScheduleTaskAdd><ScheduleTaskAdd><PhaseNumber>1</PhaseNumber><TaskNumber>2</TaskNumber></ScheduleTaskAdd></ScheduleAddRq>");
        Ok("<ScheduleModRq requestID=\"1\"><ObjectRef><JobNumber>601</JobNumber></ObjectRef><ScheduleEmployeeAdd><PhaseNumber>1</PhaseNumber><TaskNumber>1</TaskNumber><EmployeeNumber>601</EmployeeNumber></ScheduleEmployeeAdd><ScheduleDateAdd><PhaseNumber>1</PhaseNumber><TaskNumber>2</TaskNumber><Date>2024-03-08</Date></ScheduleDateAdd></ScheduleModRq>");
        Func<string, string> qry = Qry("Schedule", "<JobNumber>601</JobNumber>");
        Assert.Equal(new[] { "2024-03-01", "601", "2024-03-08" }, new[] { "ScheduleTask[1]/StartDate", "ScheduleEmployee/ObjectRef/EmployeeNumber", "ScheduleDate/ObjectRef/Date" }.Select(qry));
    }

    [Fact]
    public void FieldReportUnitsTakeTheReportsJob()
    {
        // Neither unit sends a job, yet both read back job 601 from the report header. The first
        // unit sends no bid item and reads back 0; the second keeps bid item 1.
        Ok("<DailyFieldReportAddRq requestID=\"1\"><ReportNumber>601</ReportNumber><JobNumber>601</JobNumber><DailyFieldReportUnitAdd><Units>12</Units></DailyFieldReportUnitAdd><DailyFieldReportUnitAdd><BidItemNumber>1</BidItemNumber><Units>3</Units></DailyFieldReportUnitAdd><DailyFieldReportLaborAdd><EmployeeNumber>601</EmployeeNumber><PayType>1</PayType><Hours>8</Hours></DailyFieldReportLaborAdd></DailyFieldReportAddRq>");
        Func<string, string> qry = Qry("DailyFieldReport", "<ReportNumber>601</ReportNumber>");
        Assert.Equal(new[] { "601", "0", "601", "1" }, new[] { "DailyFieldReportUnit[1]/JobNumber", "DailyFieldReportUnit[1]/BidItemNumber", "DailyFieldReportUnit[2]/JobNumber", "DailyFieldReportLabor/PayTypeRef/ObjectID" }.Select(qry));
    }

    [Fact]
    public void DailyPayrollNumbersEntriesByThousandsAndFillsPhaseEquipmentUnitAndWorkOrderJob()
    {
        // Three requests share one body: a plain add with equipment 601, a plain add naming only
        // work order 6001, and a custom-pay-type add with pay type 601, which the plain add
        // refuses with 14207 in the theory below. Pay date 2024-06-01 has no seeded entries.
        XmlElement[] added = Ok("<DailyPayrollAddRq requestID=\"1\"><PayDate>2024-06-01</PayDate><EmployeeNumber>601</EmployeeNumber><JobNumber>601</JobNumber><PayType>1</PayType><Hours>8</Hours><PayRate>30</PayRate><OperatedEquipment>601</OperatedEquipment></DailyPayrollAddRq><DailyPayrollAddRq requestID=\"2\"><PayDate>2024-06-01</PayDate><EmployeeNumber>601</EmployeeNumber><WorkOrder>6001</WorkOrder><PayType>1</PayType><Hours>2</Hours></DailyPayrollAddRq><DailyPayrollAddWithCustomPayTypesRq requestID=\"3\"><PayDate>2024-06-01</PayDate><EmployeeNumber>601</EmployeeNumber><PayType>601</PayType><Hours>1</Hours></DailyPayrollAddWithCustomPayTypesRq>");
        // Entries of one pay date are numbered 1000, 2000 and 3000 in request order.
        Assert.Equal(new[] { "1000", "2000", "3000" }, added.Select(r => r.SelectSingleNode("ObjectRef/LineNumber").InnerText));
        Func<string, string> first = Qry("DailyPayroll", "<PayDate>2024-06-01</PayDate><LineNumber>1000</LineNumber>");
        // The first entry sent no phase and reads back 0, and its equipment unit is equipment
        // 601's unit, hour.
        Assert.Equal(new[] { "0", "hour", "1" }, new[] { "PhaseNumber", "EquipmentUnit", "PayTypeRef/ObjectID" }.Select(first));
        Assert.Equal(32, first("LineId").Length);
        // The second entry named only work order 6001, whose seeded row belongs to job 601.
        Assert.Equal("601", Qry("DailyPayroll", "<PayDate>2024-06-01</PayDate><LineNumber>2000</LineNumber>")("JobNumber"));
    }

    [Theory]
    [InlineData("<DailyFieldReportAddRq requestID=\"1\"><ReportNumber>611</ReportNumber><JobNumber>601</JobNumber><DailyFieldReportLaborAdd><EmployeeNumber>601</EmployeeNumber><PayType>601</PayType></DailyFieldReportLaborAdd></DailyFieldReportAddRq>", "14207")]
    [InlineData("<DailyPayrollAddRq requestID=\"1\"><PayDate>2024-06-03</PayDate><EmployeeNumber>601</EmployeeNumber><PayType>601</PayType></DailyPayrollAddRq>", "14207")]
    [InlineData("<DailyPayrollModRq requestID=\"1\"><ObjectRef><PayDate>2024-06-02</PayDate><LineNumber>1000</LineNumber></ObjectRef><PayType>601</PayType></DailyPayrollModRq>", "14207")]
    [InlineData("<DailyPayrollAddRq requestID=\"1\"><PayDate>2024-06-03</PayDate><EmployeeNumber>601</EmployeeNumber><PayType>8</PayType><Hours>2</Hours></DailyPayrollAddRq>", "14208")]
    [InlineData("<DailyPayrollAddRq requestID=\"1\"><PayDate>2024-06-03</PayDate><EmployeeNumber>601</EmployeeNumber><PayType>7</PayType><PayRate>2</PayRate></DailyPayrollAddRq>", "14209")]
    [InlineData("<DailyPayrollAddRq requestID=\"1\"><PayDate>2024-06-03</PayDate><EmployeeNumber>601</EmployeeNumber><PayType>1</PayType><PieceRate>2</PieceRate></DailyPayrollAddRq>", "14211")]
    [InlineData("<TakeoffAddRq requestID=\"1\"><TakeoffNumber>611</TakeoffNumber><TakeoffVariableAdd><Name>W</Name></TakeoffVariableAdd><TakeoffVariableAdd><Name>W</Name></TakeoffVariableAdd></TakeoffAddRq>", "12000")]
    [InlineData("<TakeoffAddRq requestID=\"1\"><TakeoffNumber>612</TakeoffNumber><TakeoffLineAdd><PartNumber>601</PartNumber><Formula>Q=X*2</Formula></TakeoffLineAdd></TakeoffAddRq>", "14201")]
    [InlineData("<ScheduleAddRq requestID=\"1\"><JobNumber>601</JobNumber><ScheduleEmployeeAdd><PhaseNumber>1</PhaseNumber><TaskNumber>9</TaskNumber><EmployeeNumber>601</EmployeeNumber></ScheduleEmployeeAdd></ScheduleAddRq>", "14051")]
    [InlineData("<AssemblyDelRq requestID=\"1\"><ObjectRef><AssemblyNumber>602</AssemblyNumber></ObjectRef></AssemblyDelRq>", "14053")]
    public void ARequestThatBreaksARuleAnswersWithItsCode(string request, string code)
    {
        XmlElement rs = (XmlElement)api.Submit(request).SelectSingleNode("/MBXML/MBXMLMsgsRs/*");
        Assert.Equal(code, rs.GetAttribute("statusCode"));
        Assert.Equal("Error", rs.GetAttribute("statusSeverity"));
    }
}
