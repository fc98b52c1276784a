/*
 * Builds commitment records through submitXML and checks both their stored totals and their
 * refusals. The constructor loads one set of shared rows into Demo the first time any test here
 * runs. Each test then adds its own records by record number and reads them back through the
 * Submit, Ok and Qry helpers. The 7xx numbers keep these rows apart from the other tests' data in
 * the same company.
 */
using System.Linq;
using System.Xml;
using Xunit;

// Purchase orders, subcontracts, requests for proposal, change orders and work orders through submitXML: each with its
// computed totals, then the rules they answer with a code: over budget, change orders carried into their subcontract.
[Collection("api")]
public class CommitmentTests
{
    /// <summary>
    /// Static so the rows go in once per process: xUnit builds a new instance for every test, and
    /// without the flag each test would insert the shared rows again into the same Demo company.
    /// </summary>
    private static bool prepared;
    private readonly ApiFixture api;

    // Vendors 701 (Ontario) and 702; job 701 (phase 1) with a budget of cost code 700 (material 1000, subcontract 5000),
    // job 702 (phase 1); tax district 701 at 6% + 1.5%; client 701 (discount 2%) with location 1 and equipment 1; A/P
    // account 7020; a serialized part 701. On job 701, phase 1, cost code 700, material: cost 300 (and a voided 500), an
    // approved change of 100 (and an unapproved one), an open order 743 of which 5 x 20 remain (and a complete one), a
    // contracted subcontract with 200 left (and a bid). Bid subcontract 751 of vendor 702 (job 702) has a changed line.
    // Over budget: purchase orders by more than 50, subcontracts by more than 10%.
    public CommitmentTests(ApiFixture api)
    {
        this.api = api;
        if (!prepared)
        {
            // The c7- identifiers tie child rows to their parents through _idref, for example
            // phase c7-p701 to job c7-j701 and subcontract line c7-s745 to subcontract 745.
            api.Execute(@"insert into actpay (_idnum, recnum, vndnme, state_) values ('c7-v701', 701, 'Framers', 'ON'), ('c7-v702', 702, 'Lumber yard', '');
                insert into actrec (_idnum, recnum, jobnme) values ('c7-j701', 701, 'Budgeted'), ('c7-j702', 702, 'Open');
                insert into jobphs (_idnum, _idref, recnum, phsnum, phsnme) values ('c7-p701', 'c7-j701', 701, 1, 'Framing'), ('c7-p702', 'c7-j702', 702, 1, 'Framing');
                insert into cstcde (_idnum, recnum, cdenme) values ('c7-c700', 700, 'Framing');
                insert into csttyp (_idnum, recnum, typnme) values ('c7-t1', 1, 'Material'), ('c7-t4', 4, 'Subcontract');
                insert into taxent (_idnum, recnum, entnme, taxrt1) values ('c7-e701', 701, 'State', 6), ('c7-e702', 702, 'City', 1.5);
                insert into taxdst (_idnum, recnum, dstnme, entty1, entty2) values ('c7-d701', 701, 'Metro', 701, 702);
                insert into reccln (_idnum, recnum, clnnme, dscrte) values ('c7-r701', 701, 'Landlord', 2);
                insert into srvloc values ('c7-l701', 'c7-r701', 701, 1, 'Office', '', '');
                insert into srveqp values ('c7-q701', 'c7-r701', 701, 1, 'Boiler', 1);
                insert into lgract (_idnum, recnum, lngnme) values ('c7-a7020', 7020, 'Payables');
                insert into lgrded values (2, 7020);
                insert into tkfprt (recnum, serinv) values (701, 1);
                insert into bdgwrn values ('PurchaseOrder', 0, 1, 2, 50, 0, 0), ('ContractorSubcontract', 0, 1, 3, 0, 10, 0);
                insert into bdglin (recnum, phsnum, cstcde, matbdg, subbdg) values (701, 1, 700, 1000, 5000);
                insert into jobcst (jobnum, phsnum, cstcde, csttyp, cstamt, status) values (701, 1, 700, 1, 300, 1), (701, 1, 700, 1, 500, 2);
                insert into prmchg (_idnum, recnum, jobnum, phsnum, status) values ('c7-h741', 741, 701, 1, 1), ('c7-h742', 742, 701, 1, 2);
                insert into sbcgln (_idref, recnum, cstcde, csttyp, bdgprc) values ('c7-h741', 741, 700, 1, 100), ('c7-h742', 742, 700, 1, 999);
                insert into pchord (_idnum, recnum, jobnum, phsnum, status, taxdst) values ('c7-o743', 743, 701, 1, 1, 701), ('c7-o744', 744, 701, 1, 4, 0);
                insert into pcorln (_idref, recnum, cstcde, csttyp, linqty, rcvdte, cancel, linprc) values ('c7-o743', 743, 700, 1, 10, 4, 1, 20), ('c7-o744', 744, 700, 1, 50, 0, 0, 20);
                insert into subcon (_idnum, recnum, vndnum, jobnum, phsnum, status) values ('c7-s745', 745, 702, 701, 1, 3), ('c7-s746', 746, 702, 701, 1, 1), ('c7-s751', 751, 702, 702, 1, 1);
                insert into sbcnln (_idref, recnum, linnum, cstcde, csttyp, amount, change, remain) values ('c7-s745', 745, 1, 700, 1, 200, 0, 200), ('c7-s746', 746, 1, 700, 1, 900, 0, 900), ('c7-s751', 751, 1, 700, 4, 100, 100, 200);");
            prepared = true;
        }
    }

    /// <summary>
    /// Returns every response element of the message set in order, so a test that sends one request
    /// takes index 0.
    /// </summary>
    private XmlElement[] Submit(string requests)
    {
        return api.Submit(requests).SelectNodes("/MBXML/MBXMLMsgsRs/*").Cast<XmlElement>().ToArray();
    }

    private XmlElement Ok(string request)
    {
        // Only the first response is checked, which covers every caller because each one sends a
        // single request.
        XmlElement rs = Submit(request)[0];
        Assert.Equal("0", rs.GetAttribute("statusCode"));
        return rs;
    }

    private XmlElement Qry(string obj, string record)
    {
        // Queries by RecordNumber and requires status 0, so a missing record fails here rather
        // than later at a null node.
        return Ok("<" + obj + "QryRq requestID=\"1\"><ObjectRef><RecordNumber>" + record + "</RecordNumber></ObjectRef></" + obj + "QryRq>");
    }

    private static string Value(XmlElement e, string path)
    {
        // SelectSingleNode gives null when the path matches nothing, so a missing element fails
        // the test with an exception.
        return e.SelectSingleNode(path).InnerText;
    }

    [Fact]
    public void PurchaseOrderTotalsItsLinesWithSalesTaxAndKeepsTheVendorOnceIssued()
    {
        Ok("<PurchaseOrderAddRq requestID=\"1\"><RecordNumber>711</RecordNumber><VendorNumber>701</VendorNumber><Status>1</Status><TaxDistrict>701</TaxDistrict><PurchaseOrderLineAdd><Quantity>100</Quantity><Price>3.5</Price></PurchaseOrderLineAdd><PurchaseOrderLineAdd><Quantity>10</Quantity><Price>12</Price><Canceled>4</Canceled><Taxable>N</Taxable></PurchaseOrderLineAdd></PurchaseOrderAddRq>");
        XmlElement qry = Qry("PurchaseOrder", "711");
        Assert.Equal(new[] { "422", "26.25", "448.25", "48", "422", "Y" }, new[] { "Subtotal", "SalesTax", "Total", "Canceled", "Balance", "PurchaseOrderLine/Taxable" }.Select(p => Value(qry, p)));

        // The vendor may change while there is no issue date; once IssueDate is set, changing it
        // back to 701 is refused with 14201.
        Ok("<PurchaseOrderModRq requestID=\"1\"><ObjectRef><RecordNumber>711</RecordNumber></ObjectRef><VendorNumber>702</VendorNumber></PurchaseOrderModRq>");
        Ok("<PurchaseOrderModRq requestID=\"1\"><ObjectRef><RecordNumber>711</RecordNumber></ObjectRef><IssueDate>2024-03-01</IssueDate></PurchaseOrderModRq>");
        XmlElement mod = Submit("<PurchaseOrderModRq requestID=\"1\"><ObjectRef><RecordNumber>711</RecordNumber></ObjectRef><VendorNumber>701</VendorNumber></PurchaseOrderModRq>")[0];
        Assert.Equal("14201", mod.GetAttribute("statusCode"));
        Assert.Contains("the PO already has an Issued Date.", mod.GetAttribute("statusMessage"));
    }

    [Fact]
    public void SubcontractTotalsItsLines()
    {
        Ok("<SubcontractAddRq requestID=\"1\"><RecordNumber>712</RecordNumber><VendorNumber>701</VendorNumber><JobNumber>702</JobNumber><PhaseNumber>1</PhaseNumber><Status>3</Status><SubcontractLineAdd><Description>Walls</Description><Amount>5000</Amount></SubcontractLineAdd><SubcontractLineAdd><Description>Roof</Description><Amount>2500</Amount></SubcontractLineAdd></SubcontractAddRq>");
        Assert.Equal("7500", Value(Qry("Subcontract", "712"), "ContractTotal"));
        Ok("<SubcontractModRq requestID=\"1\"><ObjectRef><RecordNumber>712</RecordNumber></ObjectRef><SubcontractLineMod><ObjectRef><LineNumber>2</LineNumber></ObjectRef><Amount>3000</Amount></SubcontractLineMod></SubcontractModRq>");
        XmlElement qry = Qry("Subcontract", "712");
        Assert.Equal(new[] { "8000", "8000", "3000" }, new[] { "OriginalTotal", "RemainingTotal", "SubcontractLine[2]/Remaining" }.Select(p => Value(qry, p)));
        // LineReference is filled in on the add and is 32 characters long.
        Assert.Equal(32, Value(qry, "SubcontractLine/LineReference").Length);
        // Removed at the end so subcontract 712 does not stay in the shared company.
        Ok("<SubcontractDelRq requestID=\"1\"><ObjectRef><RecordNumber>712</RecordNumber></ObjectRef></SubcontractDelRq>");
    }

    // Only the taxable line is taxed (7.5%) in the totals.
    [Fact]
    public void RequestForProposalLinesAreTaxableUnlessSaidOtherwise()
    {
        Ok("<RequestForProposalAddRq requestID=\"1\"><RecordNumber>713</RecordNumber><JobNumber>702</JobNumber><TaxDistrict>701</TaxDistrict><RequestForProposalLineAdd><Quantity>4</Quantity><Price>25</Price></RequestForProposalLineAdd><RequestForProposalLineAdd><Quantity>8</Quantity><Price>50</Price><Taxable>N</Taxable></RequestForProposalLineAdd></RequestForProposalAddRq>");
        XmlElement qry = Qry("RequestForProposal", "713");
        Assert.Equal(new[] { "100", "Y", "400", "N" }, new[] { "RequestForProposalLine[1]/ExtendedTotal", "RequestForProposalLine[1]/Taxable", "RequestForProposalLine[2]/ExtendedTotal", "RequestForProposalLine[2]/Taxable" }.Select(p => Value(qry, p)));
        Assert.Equal(new[] { "500", "7.5", "507.5" }, new[] { "Subtotal", "SalesTax", "Total" }.Select(p => Value(qry, p)));
    }

    // Requested prices add overhead and then profit to the estimate; the cost carries the first line's overhead.
    [Fact]
    public void ChangeOrderPricesItsLines()
    {
        Ok("<ChangeOrderAddRq requestID=\"1\"><RecordNumber>714</RecordNumber><JobNumber>702</JobNumber><ChangeOrderLineAdd><EstimatedAmount>1000</EstimatedAmount><Overhead>10</Overhead><Profit>5</Profit><ApprovedPrice>1200</ApprovedPrice></ChangeOrderLineAdd><ChangeOrderLineAdd><EstimatedAmount>200</EstimatedAmount><Profit>10</Profit><ApprovedPrice>230</ApprovedPrice></ChangeOrderLineAdd><ChangeOrderSubcontractLineAdd><Amount>1000</Amount></ChangeOrderSubcontractLineAdd></ChangeOrderAddRq>");
        XmlElement qry = Qry("ChangeOrder", "714");
        Assert.Equal(new[] { "1155", "1375", "100", "75", "1000", "100", "330", "30.07" }, new[] { "ChangeOrderLine/RequestedPrice", "RequestedAmount", "EstimatedOverhead", "RequestedProfit", "CostAmount", "OverheadAmount", "ProfitAmount", "Margin" }.Select(p => Value(qry, p)));
        // Removed at the end so change order 714 does not stay in the shared company.
        Ok("<ChangeOrderDelRq requestID=\"1\"><ObjectRef><RecordNumber>714</RecordNumber></ObjectRef></ChangeOrderDelRq>");
    }

    // A kit of 2 (2 x 50), 3 filters a kit (6 x 10), 2 clips a filter (12 x 1.25), all taxed, and labor (1.5 x 80):
    // taxable 175 at 6% (10.50) and 1.5% (2.625, 2.63); 2% discount on 295.
    [Fact]
    public void WorkOrderTotalsItsKitsWithSalesTax()
    {
        // The record number is assigned by the add and read from its ObjectRef for the query.
        string record = Value(Ok("<WorkOrderAddRq requestID=\"1\"><ClientNumber>701</ClientNumber><LocationNumber>1</LocationNumber><TaxDistrict>701</TaxDistrict><WorkOrderLineAdd><AssemblyNumber>701</AssemblyNumber><Quantity>2</Quantity><Price>50</Price><Taxable>Y</Taxable></WorkOrderLineAdd><WorkOrderLineAdd><KitPart>L</KitPart><Quantity>3</Quantity><Price>10</Price><Taxable>Y</Taxable></WorkOrderLineAdd><WorkOrderLineAdd><KitPart>R</KitPart><Quantity>2</Quantity><Price>1.25</Price><Taxable>Y</Taxable></WorkOrderLineAdd><WorkOrderLineAdd><EquipmentNumber>1</EquipmentNumber><Quantity>1.5</Quantity><Price>80</Price></WorkOrderLineAdd></WorkOrderAddRq>"), "ObjectRef/RecordNumber");
        XmlElement qry = Qry("WorkOrder", record);
        Assert.Equal(new[] { "175", "120", "13.13", "308.13", "308.13", "5.9", "12", "701" }, new[] { "Taxable", "NonTaxable", "SalesTax", "Total", "Balance", "DiscountAvailable", "WorkOrderLine[3]/ExtendedQuantity", "WorkOrderLine[4]/ClientNumber" }.Select(p => Value(qry, p)));
        Assert.Equal(Value(qry, "OrderNumber"), Value(qry, "InvoiceNumber"));
    }

    // The change order's approved subcontract lines change the contract: one an existing line, one a new line (the
    // first of subcontract 722); moved to subcontract 721, the new line leaves 722's totals as they were before it.
    [Fact]
    public void ChangeOrderCarriesItsChangesIntoTheSubcontract()
    {
        // Subcontract 721 starts at 5000 + 2500 = 7500 and 722 starts with no lines, so every
        // later change in their totals comes from the change order.
        Ok("<SubcontractAddRq requestID=\"1\"><RecordNumber>721</RecordNumber><VendorNumber>701</VendorNumber><JobNumber>702</JobNumber><PhaseNumber>1</PhaseNumber><Status>3</Status><SubcontractLineAdd><Description>Walls</Description><Amount>5000</Amount></SubcontractLineAdd><SubcontractLineAdd><Description>Roof</Description><Amount>2500</Amount></SubcontractLineAdd></SubcontractAddRq>");
        Ok("<SubcontractAddRq requestID=\"1\"><RecordNumber>722</RecordNumber><VendorNumber>701</VendorNumber><JobNumber>702</JobNumber><PhaseNumber>1</PhaseNumber><Status>3</Status></SubcontractAddRq>");
        Ok("<ChangeOrderAddRq requestID=\"1\"><RecordNumber>721</RecordNumber><JobNumber>702</JobNumber><PhaseNumber>1</PhaseNumber><Status>1</Status><ChangeOrderSubcontractLineAdd><VendorNumber>701</VendorNumber><Subcontract>721</Subcontract><SubcontractLine>1</SubcontractLine><Amount>800</Amount><ChangeStatus>1</ChangeStatus></ChangeOrderSubcontractLineAdd><ChangeOrderSubcontractLineAdd><Description>Porch</Description><VendorNumber>701</VendorNumber><Subcontract>722</Subcontract><Amount>300</Amount><ChangeStatus>1</ChangeStatus></ChangeOrderSubcontractLineAdd></ChangeOrderAddRq>");
        XmlElement qry = Qry("Subcontract", "721");
        Assert.Equal(new[] { "800", "8300", "8300", "5800" }, new[] { "ChangesTotal", "ContractTotal", "RemainingTotal", "SubcontractLine[1]/Contract" }.Select(p => Value(qry, p)));
        qry = Qry("Subcontract", "722");
        Assert.Equal(new[] { "300", "Porch", "300" }, new[] { "ContractTotal", "SubcontractLine[1]/Description", "SubcontractLine[1]/Remaining" }.Select(p => Value(qry, p)));
        Assert.Equal("1", Value(Qry("ChangeOrder", "721"), "ChangeOrderSubcontractLine[2]/SubcontractLine"));

        Ok("<ChangeOrderModRq requestID=\"1\"><ObjectRef><RecordNumber>721</RecordNumber></ObjectRef><ChangeOrderSubcontractLineMod><ObjectRef><LineNumber>1</LineNumber></ObjectRef><Amount>650</Amount></ChangeOrderSubcontractLineMod><ChangeOrderSubcontractLineMod><ObjectRef><LineNumber>2</LineNumber></ObjectRef><Subcontract>721</Subcontract><SubcontractLine>0</SubcontractLine></ChangeOrderSubcontractLineMod></ChangeOrderModRq>");
        qry = Qry("Subcontract", "721");
        Assert.Equal(new[] { "650", "950", "8450", "Porch" }, new[] { "SubcontractLine[1]/Change", "ChangesTotal", "ContractTotal", "SubcontractLine[3]/Description" }.Select(p => Value(qry, p)));
        Assert.Equal(new[] { "0", "0" }, new[] { "ContractTotal", "SubcontractLine[1]/Remaining" }.Select(p => Value(Qry("Subcontract", "722"), p)));
        Ok("<ChangeOrderDelRq requestID=\"1\"><ObjectRef><RecordNumber>721</RecordNumber></ObjectRef></ChangeOrderDelRq>");
        // Deleting the change order takes both changes out of 721, which returns to 7500.
        Assert.Equal("7500", Value(Qry("Subcontract", "721"), "ContractTotal"));
    }

    // Budget 1000 + changes 100; cost 300 + order 743 (100 + 7.50 tax) + subcontract 200 = 607.50: an order may add 542.50.
    [Fact]
    public void PurchaseOrderOverTheBudgetAndItsToleranceIsRefused()
    {
        string order = "<PurchaseOrderAddRq requestID=\"1\"><RecordNumber>{0}</RecordNumber><VendorNumber>701</VendorNumber><JobNumber>701</JobNumber><PhaseNumber>1</PhaseNumber><TaxDistrict>701</TaxDistrict><PurchaseOrderLineAdd><Quantity>1</Quantity><Price>{1}</Price><CostCode>700</CostCode><CostType>1</CostType></PurchaseOrderLineAdd></PurchaseOrderAddRq>";
        // 510 plus 7.5% tax is 548.25; 607.50 + 548.25 = 1155.75, which is 55.75 over 1100 and
        // 5.75 beyond the 50 tolerance, so the order is refused with 14054.
        XmlElement rs = Submit(string.Format(order, 731, 510))[0];
        Assert.Equal("14054", rs.GetAttribute("statusCode"));
        Assert.Contains("Actual + Committed Cost: 1,155.75, Budget + Changes: 1,100.00, Tolerance Amount: 50.00, Over Tolerance: 5.75", rs.GetAttribute("statusMessage"));
        // 500 x 1.075 = 537.50 stays within the room that is left, so order 732 is added.
        Ok(string.Format(order, 732, 500));
    }

    [Theory]
    [InlineData("<PurchaseOrderAddRq requestID=\"1\"><RecordNumber>741</RecordNumber><VendorNumber>701</VendorNumber><PurchaseOrderLineAdd><Quantity>1</Quantity><Price>5</Price><LedgerAccount>7020</LedgerAccount></PurchaseOrderLineAdd></PurchaseOrderAddRq>", "14201")]
    [InlineData("<PurchaseOrderAddRq requestID=\"1\"><RecordNumber>742</RecordNumber><VendorNumber>701</VendorNumber><PurchaseOrderLineAdd><PartNumber>701</PartNumber><Quantity>2</Quantity><Price>5</Price></PurchaseOrderLineAdd></PurchaseOrderAddRq>", "14201")]
    [InlineData("<PurchaseOrderAddRq requestID=\"1\"><RecordNumber>747</RecordNumber><VendorNumber>701</VendorNumber><Status>2</Status><IssueDate>2024-03-01</IssueDate></PurchaseOrderAddRq>", "14201")]
    [InlineData("<SubcontractAddRq requestID=\"1\"><RecordNumber>744</RecordNumber><VendorNumber>701</VendorNumber><JobNumber>701</JobNumber><PhaseNumber>1</PhaseNumber><Status>3</Status><SubcontractLineAdd><CostCode>700</CostCode><CostType>4</CostType><Amount>5501</Amount></SubcontractLineAdd></SubcontractAddRq>", "14055")]
    [InlineData("<SubcontractModRq requestID=\"1\"><ObjectRef><RecordNumber>751</RecordNumber></ObjectRef><SubcontractLineDel><ObjectRef><LineNumber>1</LineNumber></ObjectRef></SubcontractLineDel></SubcontractModRq>", "14201")]
    [InlineData("<SubcontractDelRq requestID=\"1\"><ObjectRef><RecordNumber>751</RecordNumber></ObjectRef></SubcontractDelRq>", "14201")]
    [InlineData("<ChangeOrderAddRq requestID=\"1\"><RecordNumber>745</RecordNumber><JobNumber>702</JobNumber><PhaseNumber>1</PhaseNumber><ChangeOrderSubcontractLineAdd><VendorNumber>702</VendorNumber><Subcontract>751</Subcontract><Amount>5</Amount></ChangeOrderSubcontractLineAdd></ChangeOrderAddRq>", "14201")]
    [InlineData("<ChangeOrderModRq requestID=\"1\"><ObjectRef><RecordNumber>741</RecordNumber></ObjectRef><AccountingPeriod>3</AccountingPeriod></ChangeOrderModRq>", "14201")]
    [InlineData("<WorkOrderAddRq requestID=\"1\"><ClientNumber>701</ClientNumber><LocationNumber>9</LocationNumber></WorkOrderAddRq>", "14051")]
    public void ARequestThatBreaksARuleAnswersWithItsCode(string request, string code)
    {
        // The cases are a line on the A/P account 7020, a line for the serialized part 701, an
        // order added with Status 2 and an issue date, and a subcontract line of 5501 against a
        // 5000 subcontract budget whose 10% tolerance stops at 5500. The rest are a line deleted
        // from, the deletion of, and a change order line against the bid subcontract 751, a period
        // change on the approved change order 741, and location 9, which client 701 lacks.
        XmlElement rs = Submit(request)[0];
        Assert.Equal(code, rs.GetAttribute("statusCode"));
        Assert.Equal("Error", rs.GetAttribute("statusSeverity"));
        Assert.NotEqual("", rs.GetAttribute("statusMessage"));
    }
}
