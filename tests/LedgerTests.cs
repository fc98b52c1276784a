/*
 * Seeds accounts, ledger defaults, a client, jobs, vendors, purchase orders and open invoices
 * once, then posts documents and checks what the handlers stored. Response returns the first
 * message response for a given user. Ok also requires status 0 and returns the new record number,
 * and Qry reads a document back by that number. Text flattens chosen fields into one
 * space-separated string, so most assertions compare whole strings. Entry, Invoice and Payment
 * build balanced, in-limit requests by default, and the refused-posting theory varies their
 * arguments to break one rule each.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;

// Ledger postings through submitXML: a general ledger entry, A/R and A/P invoices, an A/P payment and a cash receipt,
// each read back with a Qry; then the rules that refuse a posting. Fiscal year 2025, current period 3 (March);
// periods up to February are locked.
[Collection("api")]
public class LedgerTests
{
    /// <summary>
    /// Static because xUnit creates a new instance per test, so the seeding runs for the first
    /// instance only.
    /// </summary>
    private static bool prepared;
    private readonly ApiFixture api;

    public LedgerTests(ApiFixture api)
    {
        this.api = api;
        if (!prepared)
        {
            // The settings row is inserted only when lgrset is empty; the later update gives it
            // holdback account 910. The lgrded rows tie 902, 903, 907 and 906 to the receivables,
            // payables, sales tax and discount postings read back below. Phase 1 of job 901
            // retains 10%, and PO-901 has a balance of 200 for the over-PO case. AP invoice 990
            // has a balance of 400 with 40 retained for the over-balance case.
            api.Execute(@"insert into lgrset (fscyrd, cmpper, vfyprd, lckdte) select '2025', 3, 0, '2025-02-28' where not exists (select 1 from lgrset);
                insert into lgrprd values (2025, 2, '2025-02-01', '2025-02-28'), (2025, 3, '2025-03-01', '2025-03-31');
                insert into lgract (_idnum, recnum, lngnme, acttyp, subact) values ('l8-a901', 901, 'Cash', 1, 0), ('l8-a902', 902, 'Receivables', 2, 1), ('l8-a903', 903, 'Payables', 6, 1), ('l8-a904', 904, 'Contract income', 10, 0), ('l8-a905', 905, 'Job materials', 3, 0), ('l8-a906', 906, 'Discounts taken', 11, 0), ('l8-a907', 907, 'Sales tax', 6, 1), ('l8-a908', 908, 'PST payable', 6, 0), ('l8-a909', 909, 'GST payable', 6, 0), ('l8-a910', 910, 'Holdback receivable', 2, 0);
                insert into lgrded values (1, 902), (6, 903), (8, 907), (11, 906);
                insert into lgrsub (_idnum, ctract, recnum, subnme) values ('l8-s907', 907, 901, 'County');
                insert into taxent (_idnum, recnum, entnme, taxrt1) values ('l8-e901', 901, 'County', 5);
                insert into taxdst (_idnum, recnum, dstnme, entty1) values ('l8-d901', 901, 'County', 901);
                insert or ignore into jobsts values ('00000000-0000-0000-0000-000000000004', 4, 'Current', 4);
                insert into reccln (_idnum, recnum, clnnme) values ('l8-c901', 901, 'Owner');
                insert into actrec (_idnum, recnum, jobnme, clnnum, status, state_) values ('l8-j901', 901, 'Warehouse', 901, 4, ''), ('l8-j902', 902, 'Winnipeg depot', 901, 4, 'MB');
                insert into ca_tax (prvabr, gstrte, pstrte, hstrte, ptclac, gtclac) values ('MB', 5, 7, 0, 908, 909);
                update lgrset set ar_hld = 910;
                insert into jobphs (_idnum, _idref, recnum, phsnum, phsnme, retain) values ('l8-p901', 'l8-j901', 901, 1, 'Shell', 10);
                insert into cstcde (_idnum, recnum, cdenme) values ('l8-k901', 901, 'Concrete');
                insert into actpay (_idnum, recnum, vndnme) values ('l8-v901', 901, 'Supply house'), ('l8-v902', 902, 'Rebar mill');
                insert into pchord (_idnum, recnum, ordnum, vndnum, jobnum, phsnum, status, pchbal) values ('l8-o901', 901, 'PO-901', 902, 901, 1, 1, 200);
                insert into pchord (_idnum, recnum, ordnum, vndnum, jobnum, phsnum, status, pchbal) values ('l8-o902', 902, 'PO-902', 902, 901, 1, 1, 300);
                insert into pcorln (_idnum, _idref, recnum, linnum, prtdsc, linqty, linprc, rcvdte, cancel) values ('l8-ol1', 'l8-o902', 902, 1, 'Rebar', 1, 100, 0, 0), ('l8-ol2', 'l8-o902', 902, 2, 'Mesh', 1, 100, 0, 0), ('l8-ol3', 'l8-o902', 902, 3, 'Ties', 1, 100, 0, 0);
                insert into bdgwrn values ('AccountsPayableInvoice', 902, 2, 1, 0, 0, 0);
                insert into acrinv (_idnum, recnum, jobnum, invnum, status, invttl, invbal) values ('l8-r990', 990, 901, 'AR-990', 1, 1000, 1000);
                insert into acpinv (_idnum, recnum, vndnum, invnum, status, actper, postyr, invttl, retain, invbal) values ('l8-i990', 990, 901, 'R-990', 1, 3, 2025, 400, 40, 400);
                insert into usrlst (usrnme, group1) values ('Journal', '1'); insert into glssec values ('Journal', 1);");
            prepared = true;
        }
    }

    /// <summary>
    /// user defaults to Supervisor. No status is checked here, so callers can inspect refused
    /// requests.
    /// </summary>
    private XmlElement Response(string request, string user = "Supervisor")
    {
        return (XmlElement)api.Submit(request, user).SelectSingleNode("/MBXML/MBXMLMsgsRs/*");
    }

    // The record number of what a request that must succeed added.
    private string Ok(string request)
    {
        // A response without ObjectRef/RecordNumber makes InnerText throw.
        XmlElement response = Response(request);
        Assert.Equal("0", response.GetAttribute("statusCode"));
        return response.SelectSingleNode("ObjectRef/RecordNumber").InnerText;
    }

    private XmlElement Qry(string obj, string record)
    {
        // The query's status is not checked; fields of a refused query show up as "-" through
        // Text.
        return Response("<" + obj + "QryRq requestID=\"1\"><ObjectRef><RecordNumber>" + record + "</RecordNumber></ObjectRef></" + obj + "QryRq>");
    }

    private static string Text(XmlNode node, string tags)
    {
        // tags holds XPath paths separated by single spaces, each read relative to node. A path
        // that matches nothing gives "-", so a missing subaccount would read as "905 -" for
        // "AccountNumber SubaccountNumber".
        return string.Join(" ", tags.Split(' ').Select(t => node.SelectSingleNode(t) == null ? "-" : node.SelectSingleNode(t).InnerText));
    }

    // account, subaccount, debit, credit of each line of a ledger transaction
    private string[] LedgerLines(string record)
    {
        // record is the ledger transaction's own number, which the document tests take from their
        // LedgerRecordNumber field.
        return Qry("GeneralLedger", record).SelectNodes("GeneralLedgerLine").Cast<XmlNode>().Select(l => Text(l, "AccountNumber SubaccountNumber DebitAmount CreditAmount")).ToArray();
    }

    private static string Entry(string date, decimal credit, decimal cost = 500, string more = "")
    {
        // The 500 debit to account 905 is fixed, while the credit to cash 901 and the job cost
        // vary. The defaults balance; a credit of 400 unbalances the entry, and a cost of 400
        // leaves job cost short of the ledger amount. more goes just before the closing tag.
        return "<GeneralLedgerAddRq requestID=\"1\"><TransactionNumber>JE-901</TransactionNumber><TransactionDate>" + date + "</TransactionDate><Description>Concrete paid in cash</Description>"
            + "<GeneralLedgerLineAdd><AccountNumber>905</AccountNumber><DebitAmount>500</DebitAmount></GeneralLedgerLineAdd><GeneralLedgerLineAdd><AccountNumber>901</AccountNumber><CreditAmount>" + credit + "</CreditAmount></GeneralLedgerLineAdd>"
            + "<GeneralLedgerJobCostAdd><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber><CostCode>901</CostCode><CostAmount>" + cost + "</CostAmount></GeneralLedgerJobCostAdd>" + more + "</GeneralLedgerAddRq>";
    }

    // 10 x 25 of job materials on job 901, with as much job cost
    private static string Invoice(string number, int vendor, string more = "")
    {
        // more lands after the header's phase and before the lines, where DiscountAvailable or
        // PurchaseOrderNumber fit. The invoice total is 10 x 25 = 250.
        return "<APInvoiceAddRq requestID=\"1\"><VendorNumber>" + vendor + "</VendorNumber><InvoiceNumber>" + number + "</InvoiceNumber><InvoiceDate>2025-03-10</InvoiceDate><Status>1</Status><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber>" + more
            + "<APInvoiceLineAdd><Description>Rebar</Description><Quantity>10</Quantity><Price>25</Price><AccountNumber>905</AccountNumber></APInvoiceLineAdd>"
            + "<APInvoiceJobCostAdd><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber><CostCode>901</CostCode><CostAmount>250</CostAmount></APInvoiceJobCostAdd></APInvoiceAddRq>";
    }

    private static string Payment(string invoice, decimal amount, decimal discount)
    {
        // Pays one invoice, given by record number, for vendor 901 out of cash account 901.
        return "<APInvoicePayAddRq requestID=\"1\"><VendorNumber>901</VendorNumber><CheckNumber>1901</CheckNumber><PaymentDate>2025-03-25</PaymentDate><PaymentMethod>1</PaymentMethod><AccountNumber>901</AccountNumber>"
            + "<APInvoicePayLineAdd><InvoiceRecordNumber>" + invoice + "</InvoiceRecordNumber><Amount>" + amount + "</Amount><DiscountTaken>" + discount + "</DiscountTaken></APInvoicePayLineAdd></APInvoicePayAddRq>";
    }

    [Fact]
    public void GeneralLedgerEntryPostsItsLinesJobCostAndAttachments()
    {
        // The attachment files are written into the fixture's folder first, and their paths are
        // sent as Target.
        string quote = Path.Combine(api.Folder, "quote.txt"), receipt = Path.Combine(api.Folder, "receipt.txt");
        File.WriteAllText(quote, "quote");
        File.WriteAllText(receipt, "receipt");
        string record = Ok(Entry("2025-03-14", 500, 500, "<GeneralLedgerAttachmentAdd><Description>Quote</Description><Target>" + quote + "</Target></GeneralLedgerAttachmentAdd><GeneralLedgerAttachmentAdd><Description>Receipt</Description><Target>" + receipt + "</Target></GeneralLedgerAttachmentAdd>"));

        XmlElement entry = Qry("GeneralLedger", record);
        // The March date posts to period 3 of 2025, and the entry reads back with source 3.
        Assert.Equal("JE-901 3 2025 3", Text(entry, "TransactionNumber Source PostingYear PostingPeriod"));
        Assert.Equal(new[] { "905 0 500 0", "901 0 0 500" }, LedgerLines(record));
        // The job cost line carries the same source and points back to the entry through its
        // ledger record number.
        Assert.Equal("901 1 500 3 " + record, Text(entry, "GeneralLedgerJobCost/JobNumber GeneralLedgerJobCost/PhaseNumber GeneralLedgerJobCost/CostAmount GeneralLedgerJobCost/Source GeneralLedgerJobCost/LedgerRecordNumber"));
        Assert.Equal(new[] { "Quote", "Receipt" }, entry.SelectNodes("GeneralLedgerAttachment/Description").Cast<XmlNode>().Select(n => n.InnerText));
    }

    [Fact]
    public void ARInvoiceWithSalesTaxKeepsTheRetentionAndPostsToReceivables()
    {
        string record = Ok("<ARInvoiceAddRq requestID=\"1\"><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber><InvoiceNumber>AR-901</InvoiceNumber><InvoiceDate>2025-03-20</InvoiceDate><Status>1</Status><TaxDistrict>901</TaxDistrict><ARInvoiceLineAdd><Description>Progress billing</Description><Quantity>2</Quantity><Price>600</Price><AccountNumber>904</AccountNumber><Taxable>Y</Taxable></ARInvoiceLineAdd></ARInvoiceAddRq>");

        XmlElement invoice = Qry("ARInvoice", record);
        // 2 x 600 = 1200 is taxable, county tax at 5% is 60, and the total is 1260. Phase 1
        // retains 10% of 1200 = 120, so the net is 1260 - 120 = 1140 while the balance stays 1260.
        Assert.Equal("1200 60 1260 120 1260 1140 3 2025", Text(invoice, "Taxable SalesTax InvoiceTotal Retention InvoiceBalance InvoiceNet PostingPeriod PostingYear"));
        Assert.Equal("901 1200 5 60", Text(invoice, "ARInvoiceTaxDetail/ObjectRef/TaxEntity ARInvoiceTaxDetail/SubjectToTax ARInvoiceTaxDetail/TaxRate ARInvoiceTaxDetail/TaxAmount"));
        // Receivables are debited the full 1260, income 904 is credited 1200, and sales tax 907 is
        // credited 60 under the County subaccount 901.
        Assert.Equal(new[] { "902 901 1260 0", "904 0 0 1200", "907 901 0 60" }, LedgerLines(invoice.SelectSingleNode("LedgerRecordNumber").InnerText));
    }

    [Fact]
    public void APInvoicePostsToPayablesAndJobCost()
    {
        XmlElement invoice = Qry("APInvoice", Ok(Invoice("INV-901", 901, "<DiscountAvailable>5</DiscountAvailable>")));
        Assert.Equal("250 250 5 3 2025", Text(invoice, "InvoiceTotal InvoiceBalance DiscountAvailable PostingPeriod PostingYear"));
        // The job cost carries source 11 and the invoice number as its transaction number.
        Assert.Equal("901 250 11 INV-901", Text(invoice, "APInvoiceJobCost/JobNumber APInvoiceJobCost/CostAmount APInvoiceJobCost/Source APInvoiceJobCost/TransactionNumber"));
        // Job materials 905 are debited 250, and payables 903 are credited 250 under subaccount
        // 901.
        Assert.Equal(new[] { "905 0 250 0", "903 901 0 250" }, LedgerLines(invoice.SelectSingleNode("LedgerRecordNumber").InnerText));
    }

    [Fact]
    public void APPaymentWithDiscountPaysThePostedInvoice()
    {
        string invoice = Ok(Invoice("INV-902", 901, "<DiscountAvailable>5</DiscountAvailable>"));
        // 245.10 paid plus a 4.90 discount, under the 5 available, make up the whole 250.
        XmlElement payment = Qry("APInvoicePay", Ok(Payment(invoice, 245.1m, 4.9m)));

        Assert.Equal("4 0 245.1 4.9", Text(Qry("APInvoice", invoice), "Status InvoiceBalance AmountPaid DiscountTaken"));
        // Payables are debited the full 250, while cash is credited 245.1 and discounts taken 906
        // are credited 4.9.
        Assert.Equal(new[] { "903 901 250 0", "901 0 0 245.1", "906 0 0 4.9" }, LedgerLines(payment.SelectSingleNode("LedgerRecordNumber").InnerText));
    }

    // An invoice of the first of three order lines leaves the other two on the order's balance.
    [Fact]
    public void APInvoiceOfPartOfAPurchaseOrderKeepsTheRestOnItsBalance()
    {
        Ok("<APInvoiceAddRq requestID=\"1\"><VendorNumber>902</VendorNumber><InvoiceNumber>INV-904</InvoiceNumber><InvoiceDate>2025-03-10</InvoiceDate><Status>1</Status><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber><PurchaseOrderNumber>PO-902</PurchaseOrderNumber>"
            + "<APInvoiceLineAdd><Description>Rebar</Description><Quantity>1</Quantity><Price>100</Price><AccountNumber>905</AccountNumber></APInvoiceLineAdd>"
            + "<APInvoiceJobCostAdd><JobNumber>901</JobNumber><PhaseNumber>1</PhaseNumber><CostCode>901</CostCode><CostAmount>100</CostAmount></APInvoiceJobCostAdd></APInvoiceAddRq>");
        // PO-902 starts with a balance of 300 from three lines of 100. Invoicing 100 moves 100 to
        // Received and leaves 200.
        Assert.Equal("100 200", Text(Qry("PurchaseOrder", "902"), "Received Balance"));
    }

    [Fact]
    public void CashReceiptIsSavedAndReadBack()
    {
        // Receipt of 900 against seeded A/R invoice 990, whose balance is 1000.
        string record = Ok("<CashReceiptAddRq requestID=\"1\"><InvoiceRecordNumber>990</InvoiceRecordNumber><CheckNumber>5521</CheckNumber><ReceiptDate>2025-03-28</ReceiptDate><Amount>900</Amount></CashReceiptAddRq>");
        Assert.Equal("990 5521 2025-03-28 900", Text(Qry("CashReceipt", record), "InvoiceRecordNumber CheckNumber ReceiptDate Amount"));
    }

    // The Canadian edition (switched for this test only) keeps a holdback and charges GST and PST on the rest.
    [Fact]
    public void CanadianARInvoicePostsItsHoldbackAndSalesTaxes()
    {
        api.Submit("");
        System.Environment.SetEnvironmentVariable("VELNENIX_EDITION", "Canada");
        try
        {
            Assert.Equal(0, api.Api.IntializeAPI());
            // Job 902 is in MB, with GST at 5% and PST at 7%. The 1000 line keeps a 10% holdback
            // of 100, and both taxes apply to the 900 left: GST 45, PST 63, total 1000 - 100 + 45
            // + 63 = 1008.
            string record = Ok("<ARInvoiceAddRq requestID=\"1\"><JobNumber>902</JobNumber><InvoiceNumber>AR-902</InvoiceNumber><InvoiceDate>2025-03-20</InvoiceDate><Status>1</Status><ARInvoiceLineAdd><Description>Slab</Description><Quantity>1</Quantity><Price>1000</Price><AccountNumber>904</AccountNumber><HoldbackRate>10</HoldbackRate><GSTSubject>Y</GSTSubject><PSTSubject>Y</PSTSubject></ARInvoiceLineAdd></ARInvoiceAddRq>");
            XmlElement invoice = Qry("ARInvoice", record);
            Assert.Equal("1000 100 45 63 1008", Text(invoice, "Subtotal HoldbackAmount GSTAmount PSTAmount InvoiceTotal"));
            // Debits of 1008 to receivables and 100 to holdback 910 match credits of 1000 income,
            // 63 PST to 908 and 45 GST to 909, giving 1108 on each side.
            Assert.Equal(new[] { "902 902 1008 0", "910 0 100 0", "904 0 0 1000", "908 0 0 63", "909 0 0 45" }, LedgerLines(invoice.SelectSingleNode("LedgerRecordNumber").InnerText));

            // a discount available of 2.5% of 1000.30 is kept in cents
            api.Execute("update actrec set dsccnt = 2.5 where recnum = 902");
            record = Ok("<ARInvoiceAddRq requestID=\"1\"><JobNumber>902</JobNumber><InvoiceNumber>AR-903</InvoiceNumber><InvoiceDate>2025-03-20</InvoiceDate><Status>1</Status><ARInvoiceLineAdd><Description>Steps</Description><Quantity>1</Quantity><Price>1000.30</Price><AccountNumber>904</AccountNumber></ARInvoiceLineAdd></ARInvoiceAddRq>");
            // 2.5% of 1000.30 is 25.0075, which reads back as 25.01.
            Assert.Equal("25.01", Text(Qry("ARInvoice", record), "DiscountAvailable"));
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("VELNENIX_EDITION", null);
            api.Api.IntializeAPI();
        }
    }

    // With an inventory method, a stocked part posted to the inventory account (lgrded 3) moves its quantity on hand:
    // 10 bought, then a return of 20 refused (only 10 on hand), then a return of 4 leaves 6, so one of 7 is refused.
    [Fact]
    public void APInvoiceMovesStockedPartsInAndOutOfInventory()
    {
        // The finally block turns the inventory method off and removes the lgrded 3 row, so the
        // other ledger tests post without inventory.
        api.Execute(@"insert into lgract (_idnum, recnum, lngnme, acttyp, subact) values ('l8-a950', 950, 'Inventory', 1, 0);
            insert into lgrded values (3, 950); update lgrset set invmth = 1;
            insert into tkfprt (_idnum, recnum, prtnme, stkitm) values ('l8-t950', 950, 'Anchor bolt', 1);");
        try
        {
            // Each call builds an invoice of part 950 at 2 each into location 1, posted to account
            // 950; a negative quantity is a return.
            System.Func<string, decimal, string> stock = (number, quantity) => "<APInvoiceAddRq requestID=\"1\"><VendorNumber>901</VendorNumber><InvoiceNumber>" + number + "</InvoiceNumber><InvoiceDate>2025-03-10</InvoiceDate><Status>1</Status>"
                + "<APInvoiceLineAdd><PartNumber>950</PartNumber><Description>Bolts</Description><Quantity>" + quantity + "</Quantity><Price>2</Price><AccountNumber>950</AccountNumber><InventoryLocation>1</InventoryLocation></APInvoiceLineAdd></APInvoiceAddRq>";
            Ok(stock("INV-950", 10));
            // The refused response is kept and checked later, so the on-hand counts asserted below
            // follow the order of these calls.
            XmlElement refused = Response(stock("INV-951", -20));
            Ok(stock("INV-952", -4));

            Assert.Equal("14201", refused.GetAttribute("statusCode"));
            Assert.Contains("has only 10 on hand", refused.GetAttribute("statusMessage"));
            Assert.Contains("has only 6 on hand", Response(stock("INV-953", -7)).GetAttribute("statusMessage"));
        }
        finally
        {
            api.Execute("update lgrset set invmth = 0; delete from lgrded where dednum = 3");
        }
    }

    [Theory]
    [InlineData("unbalanced", "14400", "Total debits do not equal total credits")]
    [InlineData("job cost short", "14322", "The job cost does not equal the ledger amount")]
    [InlineData("locked", "14308", "The accounting period is locked")]
    [InlineData("over PO", "14335", "Purchase Order Balance:  200.00")]
    [InlineData("over balance", "14365", "The payment exceeds the invoice balance less discount and retention")]
    [InlineData("no source right", "14201", "You need GL Transaction Source Security permission")]
    public void APostingThatBreaksARuleIsRefused(string rule, string code, string text)
    {
        // Each rule changes one thing: a credit of 400, a job cost of 400, a date in locked
        // February, a 250 invoice on PO-901 whose balance is 200, or the warning variant of the
        // entry. Any other rule, here only "over balance", pays 400 against AP invoice 990, whose
        // 400 balance less 40 retention leaves 360.
        string request = rule == "unbalanced" ? Entry("2025-03-14", 400)
            : rule == "job cost short" ? Entry("2025-03-14", 500, 400)
            : rule == "locked" ? Entry("2025-02-14", 500)
            : rule == "over PO" ? Invoice("INV-903", 902, "<PurchaseOrderNumber>PO-901</PurchaseOrderNumber>")
            : rule == "no source right" ? Entry("2025-03-14", 500).Replace("GeneralLedgerAddRq", "GeneralLedgerAddWithWarningRq")
            : Payment("990", 400, 0);
        // Only the no-source-right case runs as Journal, the user the constructor gives a glssec
        // row; the others run as Supervisor.
        XmlElement response = Response(request, rule == "no source right" ? "Journal" : "Supervisor");
        Assert.Equal(code, response.GetAttribute("statusCode"));
        Assert.Contains(text, response.GetAttribute("statusMessage"));
    }
}
