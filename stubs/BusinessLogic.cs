// Stand-in for the unavailable Sage.VELNENIX.BusinessLogic library (GL posting and checks, ledger setup, periods, job
// budget warnings, inventory, Canadian sales tax, vendor certificates, purchase order rules and their enums); Date and
// RegistryIO are in BusinessLogicUtilities.cs. Only what SageVELNENIXAPI calls; posting periods come from the company
// table lgrprd, the ledger setup from the company tables lgrset and lgrded, ledger transactions go to lgrtrn and lgtnln,
// Canadian sales tax rates come from ca_tax, over-budget settings from bdgwrn and the job totals they are checked against
// from the budgets, change orders, job costs, purchase orders and subcontracts, inventory quantities from invqty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;

namespace Sage.VELNENIX.BusinessLogic
{
  // only imported (using static) by the project
  public static class ControlLogic
  {
  }

  // the numbers of these accounts in the ledger setup (lgrded)
  public enum GLDistribution
  {
    JobCostInventory = 3,
    WorkersCompensationAccount = 9
  }

  // actpay.wrndft; 0: the vendor's invoices need neither
  public enum InvoiceMethod
  {
    PORequired = 1,
    PORequiredAllowValidated,
    SubcontractRequired,
    SubcontractRequiredAllowValidated,
    POOrSubcontractRequired,
    POOrSubcontractRequiredAllowValidated
  }

  // acpinv.status: an invoice is valid from Unpaid to Paid, 4 is the paid status (APInvoiceHandler.cs)
  public enum InvoiceStatus
  {
    Unpaid = 1,
    Paid = 4,
    Void
  }

  // acpinv.invtyp of an invoice that bills a subcontract (SubContractHandler.cs sums those with invtyp 1)
  public enum InvoiceType
  {
    Subcontract = 1
  }

  // the A/P invoice ledger header is written with srcnum 11 (APInvoiceHandler.cs)
  public enum JournalSource
  {
    AccountsPayableInvoice = 11
  }

  // an order closed by the A/P invoice gets pchord.status 4 (APInvoiceHandler.cs)
  public enum PurchaseOrderStatus
  {
    Complete = 4
  }

  // subcon.status, numbered as the system statuses of jobs
  public enum SubcontractStatus
  {
    Bid = 1,
    Complete = 5,
    Closed
  }

  public static class GL
  {
    public enum CanadaSalesTaxPostingAccountType
    {
      PST,
      GST
    }

    // Applies the credit rec to the invoice refRec of the same table: the invoice takes the credit's balance off its
    // own, the credit is left with none, and each gets a payment row in pmtTable.
    public static bool ApplyInvoice(Transaction transaction, string a, string b, decimal c, decimal d, int e, int f)
    {
      string row = MiddleMan.GetField(transaction, a, "invbal,invnum,invdte", c.ToString(CultureInfo.InvariantCulture), "recnum");
      if (row.Length == 0 || !MiddleMan.RecordExists(transaction, a, d.ToString(CultureInfo.InvariantCulture), "recnum"))
      {
        return false;
      }
      string[] credit = row.Split('\t');
      decimal amount = MiddleMan.Number(credit[0]);
      string user = DatabaseConnection.singleton.UserName;
      Pay(transaction, a, b, d, -amount, 0, credit[1], credit[2], e, f, 0, user);
      Pay(transaction, a, b, c, amount, 0, credit[1], credit[2], e, f, 0, user);
      return true;
    }

    // Records a payment of an invoice in the payment table and takes it, with the discount, off the invoice's balance;
    // an invoice left with no balance is paid (status 4).
    internal static void Pay(Transaction transaction, string invoices, string payments, decimal invoice, decimal amount, decimal discount, string reference, string date, int per, int yr, decimal lgrRec, string user)
    {
      string guid;
      MiddleMan.AddNewParentRecord(transaction, payments, new List<RecordDataInfo> { new RecordDataInfo("invrec", invoice.ToString(CultureInfo.InvariantCulture)), new RecordDataInfo("chknum", reference), new RecordDataInfo("trndte", date), new RecordDataInfo("amount", amount.ToString(CultureInfo.InvariantCulture)), new RecordDataInfo("dsctkn", discount.ToString(CultureInfo.InvariantCulture)), new RecordDataInfo("actper", per.ToString()), new RecordDataInfo("postyr", yr.ToString()), new RecordDataInfo("lgrrec", lgrRec.ToString(CultureInfo.InvariantCulture)), new RecordDataInfo("usrnme", user), new RecordDataInfo("entdte", MBDate.CurDte()) }, out guid);
      transaction.Connection.Execute("update " + invoices + " set amtpad = ifnull(amtpad, 0) + @p0, dsctkn = ifnull(dsctkn, 0) + @p1, ttlpad = ifnull(ttlpad, 0) + @p0 + @p1, invbal = round(ifnull(invbal, 0) - @p0 - @p1, 2), invnet = round(ifnull(invbal, 0) - @p0 - @p1 - ifnull(retain, 0), 2), status = case when round(ifnull(invbal, 0) - @p0 - @p1, 2) = 0 then 4 else status end where recnum = @p2", amount, discount, invoice);
    }

    // Adds lines to a ledger transaction, one per "description\taccount\tsubaccount\tdebit\tcredit[\ttax id]" row
    // ending in \r; rows without an account or an amount are left out.
    public static void Dbs_Lgr_Grd(Transaction transaction, string guid, string drs, decimal lgr, int per, int yr, decimal[] lgrDed)
    {
      int line = (int)MiddleMan.Number(MiddleMan.GetField(transaction, "lgtnln", "count(*)", lgr.ToString(CultureInfo.InvariantCulture), "recnum"));
      foreach (string row in drs.Split('\r'))
      {
        string[] v = (row + "\t\t\t\t\t").Split('\t');
        if (MiddleMan.Number(v[1]) != 0 || MiddleMan.Number(v[3]) != 0 || MiddleMan.Number(v[4]) != 0)
        {
          line++;
          MiddleMan.AddNewChildRecord(transaction, "lgtnln", new List<RecordDataInfo> { new RecordDataInfo("_idref", guid), new RecordDataInfo("recnum", lgr.ToString(CultureInfo.InvariantCulture)), new RecordDataInfo("linnum", line.ToString()), new RecordDataInfo("dscrpt", v[0]), new RecordDataInfo("lgract", v[1]), new RecordDataInfo("subact", v[2]), new RecordDataInfo("dbtamt", v[3]), new RecordDataInfo("crdamt", v[4]), new RecordDataInfo("usrdf1", v[5]) });
        }
      }
    }

    // Writes a ledger transaction header from "field\tvalue\t" pairs; its ledger record number (rec) is its record
    // number, which it returns.
    public static decimal Dbs_Lgr_Rcd(Transaction transaction, string head, ref decimal rec, out string guid)
    {
      string[] items = head.Split('\t');
      List<RecordDataInfo> data = new List<RecordDataInfo>();
      for (int i = 0; i + 1 < items.Length; i += 2)
      {
        data.Add(new RecordDataInfo(items[i], items[i + 1]));
      }
      rec = MiddleMan.Number(MiddleMan.GetNextField(transaction.Connection, "lgrtrn", "recnum"));
      data.Add(new RecordDataInfo("recnum", rec.ToString(CultureInfo.InvariantCulture)));
      data.Add(new RecordDataInfo("lgrrec", rec.ToString(CultureInfo.InvariantCulture)));
      return MiddleMan.AddNewParentRecord(transaction, "lgrtrn", data, out guid);
    }

    // The company's inventory method (lgrset.invmth, 0 when the ledger keeps no inventory) and the account that takes
    // the difference when returned parts are valued at their cost (lgrset.invoff).
    public static int Lgr_Inv_Method(Connection connection, ref string offsetAcct)
    {
      string[] setup = (MiddleMan.GetField(connection, "lgrset", "invmth,invoff", "", "") + "\t").Split('\t');
      offsetAcct = MiddleMan.Number(setup[1]) == 0 ? "" : MiddleMan.Number(setup[1]).ToString(CultureInfo.InvariantCulture);
      return (int)MiddleMan.Number(setup[0]);
    }

    // 0 when a line may post to the account and subaccount: the account is in the chart of accounts and active, and a
    // subaccount of it is given (and exists) exactly when the account has subaccounts. Otherwise 1 and the message.
    public static int Lgr_Vfy_Act(Connection connection, decimal[] lgrDed, int src, decimal act, decimal sub, int line, bool b, out string msg)
    {
      string row = MiddleMan.GetField(connection, "lgract", "subact,inactv", act.ToString(CultureInfo.InvariantCulture), "recnum");
      string[] account = (row + "\t").Split('\t');
      Dictionary<string, string> subaccount = new Dictionary<string, string> { { "ctract", act.ToString(CultureInfo.InvariantCulture) }, { "recnum", sub.ToString(CultureInfo.InvariantCulture) } };
      msg = row.Length == 0 ? "is not in the chart of accounts"
        : account[1].StartsWith("Y") ? "is inactive"
        : MiddleMan.Number(account[0]) != 0 && sub == 0 ? "needs a subaccount"
        : MiddleMan.Number(account[0]) == 0 && sub != 0 ? "has no subaccounts"
        : sub != 0 && !MiddleMan.RecordExists(connection, "lgrsub", subaccount) ? "has no subaccount " + sub.ToString(CultureInfo.InvariantCulture) : "";
      msg = msg.Length == 0 ? "" : "Ledger account " + act.ToString(CultureInfo.InvariantCulture) + " on line " + line + " " + msg + ".";
      return msg.Length == 0 ? 0 : 1;
    }

    // A part's serial number may appear once on a document; list keeps the ones seen.
    public static bool Lgr_Vfy_Is_Unique_Serial_Number(bool b, out string err, int line, decimal part, string serial, ref List<string> list)
    {
      string key = part.ToString(CultureInfo.InvariantCulture) + "\t" + serial.Trim().ToUpperInvariant();
      err = list.Contains(key) ? "Serial number " + serial + " of part " + part.ToString(CultureInfo.InvariantCulture) + " on line " + line + " is already on this document." : "";
      if (err.Length == 0)
      {
        list.Add(key);
      }
      return err.Length == 0;
    }

    // Checks a line's part (it must be in tkfprt); with an inventory method, a line on the inventory account (lgrDed[3])
    // adds "part\tlocation\tquantity\tprice\tserial" to the inventory grid igd and is valued at quantity x price.
    public static int Lgr_Vfy_Prt(Connection connection, bool b, decimal[] lgrDed, int src, int i, decimal part, decimal act, decimal invLoc, decimal retLoc, ref decimal qty, ref string serial, ref string igd, int line, decimal ext, ref decimal jobCost, ref decimal cost, ref decimal amt, bool b2, decimal[] a1, decimal[] a2, decimal[] a3, int i2, ref decimal r1, ref decimal r2, out string msg)
    {
      msg = "";
      if (part == 0)
      {
        return 0;
      }
      if (!MiddleMan.RecordExists(connection, "tkfprt", part.ToString(CultureInfo.InvariantCulture), "recnum"))
      {
        msg = "Part " + part.ToString(CultureInfo.InvariantCulture) + " on line " + line + " does not exist.";
        return 1;
      }
      if (i2 != 0 && act == lgrDed[3])
      {
        igd += part.ToString(CultureInfo.InvariantCulture) + "\t" + (qty < 0 ? invLoc : retLoc).ToString(CultureInfo.InvariantCulture) + "\t" + qty.ToString(CultureInfo.InvariantCulture) + "\t" + ext.ToString(CultureInfo.InvariantCulture) + "\t" + serial + "\r";
        jobCost = Math.Round(qty * ext, 2);
        r1 += jobCost;
      }
      return 0;
    }

    // Adds an A/P invoice to its vendor's activity of the current fiscal year (actpay.ytdact) or of the year before
    // (actpay.lstact).
    public static void Upd_Vnd_Act(Transaction transaction, decimal vendor, decimal amt, int yr)
    {
      int year = MBDate.GetYearValue(MiddleMan.GetField(transaction, "lgrset", "fscyrd", "", ""));
      string column = yr == year ? "ytdact" : yr == year - 1 ? "lstact" : "";
      if (column.Length > 0)
      {
        transaction.Connection.Execute("update actpay set " + column + " = ifnull(" + column + ", 0) + @p0 where recnum = @p1", amt, vendor);
      }
    }

    // A province's PST or GST account (ca_tax) must be set and in the chart of accounts.
    public static bool VerifyCanadaSalesTaxPostingAccount(Connection connection, string state, decimal acct, CanadaSalesTaxPostingAccountType type, bool a, bool b, out string msg)
    {
      return VerifyPostingAccount(connection, acct, 0, type + " account of " + state, type + " collected", b, out msg);
    }

    // A ledger setup account must be set and in the chart of accounts; a is the account's name, b what it takes.
    public static bool VerifyPostingAccount(Connection connection, decimal acct, int sub, string a, string b, bool c, out string msg)
    {
      msg = acct == 0 ? "The " + a + " posting account for the " + b + " is not set."
        : !MiddleMan.RecordExists(connection, "lgract", acct.ToString(CultureInfo.InvariantCulture), "recnum") ? "Posting account " + acct.ToString(CultureInfo.InvariantCulture) + " (" + a + ") is not in the chart of accounts." : "";
      return msg.Length == 0;
    }
  }

  // The rates (percent) of a province are its row of ca_tax; compounded: the PST is charged on the amount plus the GST.
  // A vendor charges the rates of the province of its address (actpay.state_).
  public static class CanadaSalesTax
  {
    public static void GetCanadaSalesTaxRates(Connection connection, string state, out decimal gst, out decimal pst, out decimal hst, out bool compounded)
    {
      bool paid;
      Rates(connection, "upper(@p0)", state.Trim(), out gst, out pst, out hst, out compounded, out paid);
    }

    public static void GetVendorCanadaSalesTaxRates(Connection connection, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded)
    {
      bool paid;
      GetVendorCanadaSalesTaxRates(connection, vendor, out gst, out pst, out vat, out compounded, out paid);
    }

    // paid: the province pays the PST back to the buyer (ca_tax.qstpad = 1), so it is no cost.
    public static void GetVendorCanadaSalesTaxRates(Connection connection, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded, out bool paid)
    {
      Rates(connection, "(select upper(state_) from actpay where recnum = @p0)", vendor, out gst, out pst, out vat, out compounded, out paid);
    }

    public static void GetVendorCanadaSalesTaxRates(Transaction transaction, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded)
    {
      GetVendorCanadaSalesTaxRates(transaction.Connection, vendor, out gst, out pst, out vat, out compounded);
    }

    private static void Rates(Connection connection, string province, object key, out decimal gst, out decimal pst, out decimal hst, out bool compounded, out bool paid)
    {
      string fieldList;
      List<string> rows = connection.Query("select gstrte, pstrte, hstrte, pstcmp, qstpad from ca_tax where upper(prvabr) = " + province, out fieldList, key).GetFieldData();
      string[] v = (rows.Count > 0 ? rows[0] : "\t\t\t\t").Split('\t');
      gst = MiddleMan.Number(v[0]);
      pst = MiddleMan.Number(v[1]);
      hst = MiddleMan.Number(v[2]);
      compounded = MiddleMan.Number(v[3]) == 1;
      paid = MiddleMan.Number(v[4]) == 1;
    }
  }

  // Parts are moved when the company has an inventory method (lgrset.invmth) and a line posts a part to the inventory
  // account: quantities on hand per part and location are kept in invqty, their moves in invhst.
  public static class InventoryProcessor
  {
    public struct InvPartQtyTotal
    {
      public decimal Part;
      public double Quantity;
    }

    // Adds a quantity to the part's total (totals[0] is not used); b tells that there is a total to check.
    public static void Consolidate_Part_Qty(decimal part, double qty, ref bool b, ref InvPartQtyTotal[] totals)
    {
      int i = Array.FindIndex(totals, 1, t => t.Part == part);
      if (i < 0)
      {
        Array.Resize(ref totals, totals.Length + 1);
        i = totals.Length - 1;
        totals[i].Part = part;
      }
      totals[i].Quantity += qty;
      b = true;
    }

    // Writes a history row (invhst) for each part of the inventory grid igd ("part\tlocation\tquantity\tprice\tserial"
    // lines, as Lgr_Vfy_Prt makes them).
    public static void Inv_Hst(Transaction transaction, string igd, decimal rec, decimal lgr, int src, string inv, string dte, int per, int yr)
    {
      foreach (string[] line in Grid(igd))
      {
        transaction.Connection.Execute("insert into invhst (_idnum, prtnum, locnum, qtychg, untprc, sernum, srcnum, recnum, lgrrec, invnum, trndte, actprd, postyr) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)", Guid.NewGuid().ToString(), line[0], line[1], line[2], line[3], line[4], src, rec, lgr, inv, transaction.Connection.Value("invhst", "trndte", dte), per, yr);
      }
    }

    // Moves the grid's quantities into the quantities on hand (invqty) of each part at its location.
    public static void Mov_Inv(Transaction transaction, bool b, int src, decimal lgr, string igd, string dte, int per)
    {
      foreach (string[] line in Grid(igd))
      {
        if (transaction.Connection.Execute("update invqty set qtyonh = qtyonh + @p2 where prtnum = @p0 and locnum = @p1", line[0], line[1], line[2]) == 0)
        {
          transaction.Connection.Execute("insert into invqty (prtnum, locnum, qtyonh) values (@p0, @p1, @p2)", line[0], line[1], line[2]);
        }
      }
    }

    // True, with a message, when taking a part's total out (the callers total what leaves the stock; a purchase counts
    // negative) would leave less than zero on hand.
    public static bool Vfy_Total_Qty(Connection connection, bool b, InvPartQtyTotal[] totals, bool b2, out string msg)
    {
      msg = "";
      for (int i = 1; i < totals.Length; i++)
      {
        string fieldList;
        double onHand = (double)MiddleMan.Number(connection.Query("select sum(qtyonh) from invqty where prtnum = @p0", out fieldList, (double)totals[i].Part).GetFieldData()[0]);
        if (onHand - totals[i].Quantity < 0)
        {
          msg = "Part " + totals[i].Part.ToString(CultureInfo.InvariantCulture) + " has only " + onHand.ToString(CultureInfo.InvariantCulture) + " on hand.";
          return true;
        }
      }
      return false;
    }

    private static IEnumerable<string[]> Grid(string igd)
    {
      return igd.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('\t'));
    }
  }

  public static class JobWarnings
  {
    public enum TransactionType
    {
      AccountsPayableInvoice,
      PurchaseOrder,
      ContractorSubcontract,
      CommitmentType
    }

    // the callers name one setting with different words; the words of one meaning share its value
    public enum WarningMessageType
    {
      Off,
      None = Off,
      NoWarningMessage = Off,
      Warning,
      Show = Warning,
      Over_Budget = Warning,
      DisplayWarningAllowTemporaryUpdates = Warning,
      Invalid,
      DisplayErrorNoUpdateAllowed = Invalid
    }

    // as above: no check, any overage, an amount, a percent, or the lesser of the percent and a maximum
    public enum WarningToleranceType
    {
      None,
      Unknown = None,
      NoTolerance,
      AnyOverage = NoTolerance,
      Amount,
      AmountTolerance = Amount,
      WarningAmount = Amount,
      Percent,
      PercentTolerance = Percent,
      WarningPercentage = Percent,
      PercentAmt,
      EitherTolerance = PercentAmt,
      Amount_Or_Percent = PercentAmt,
      WarningPercentageLimit = PercentAmt
    }

    // A budget of the job's phase (bdglin) and an over-budget message for the transaction type.
    public static bool BudgetExistsAndWarningIsSet(Connection connection, TransactionType type, decimal job, decimal phase)
    {
      WarningMessageType message = WarningMessageType.Off;
      WarningToleranceType tolerance = WarningToleranceType.None;
      decimal amt = 0, pct = 0, max = 0;
      GetOverBudgetSetting(connection, type, ref message, ref tolerance, ref amt, ref pct, ref max);
      return message != WarningMessageType.Off && Total(connection, "select count(*) from bdglin where recnum = @p0 and coalesce(phsnum, 0) = @p1", job, phase) > 0;
    }

    // The budget of a cost code of the job's phase for the cost type: its column of bdglin.
    public static decimal BudgetTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      string[] columns = { "matbdg", "labbdg", "eqpbdg", "subbdg", "othbdg", "usrcs6", "usrcs7", "usrcs8", "usrcs9" };
      return costType < 1 || costType > 9 ? 0 : Total(connection, "select total(" + columns[costType - 1] + ") from bdglin where recnum = @p0 and coalesce(phsnum, 0) = @p1 and cstcde = @p2", job, phase, costCode);
    }

    // The budget changes of approved change orders (prmchg.status 1): their subcontract lines' amounts.
    public static decimal ChangeTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      return Total(connection, "select total(l.bdgprc) from sbcgln l join prmchg h on h.recnum = l.recnum where h.jobnum = @p0 and coalesce(h.phsnum, 0) = @p1 and l.cstcde = @p2 and l.csttyp = @p3 and h.status = 1", job, phase, costCode, costType);
    }

    // The posted job costs (jobcst.status 1).
    public static decimal CostTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      return Total(connection, "select total(cstamt) from jobcst where jobnum = @p0 and coalesce(phsnum, 0) = @p1 and cstcde = @p2 and csttyp = @p3 and status = 1", job, phase, costCode, costType);
    }

    // What the open purchase orders (status below 4, complete) other than the excluded one still commit: the open
    // quantities at their prices, with the sales tax of the order's tax district.
    public static decimal PurchaseOrderTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType, int exclude)
    {
      decimal total = 0;
      foreach (string[] v in Rows(connection, "select h.taxdst, l.linqty, l.rcvdte, l.cancel, l.linprc from pcorln l join pchord h on h.recnum = l.recnum where h.jobnum = @p0 and coalesce(h.phsnum, 0) = @p1 and l.cstcde = @p2 and l.csttyp = @p3 and coalesce(h.status, 0) < 4 and h.recnum <> @p4", job, phase, costCode, costType, exclude))
      {
        decimal open = (MiddleMan.Number(v[1]) - MiddleMan.Number(v[2]) - MiddleMan.Number(v[3])) * MiddleMan.Number(v[4]);
        total += open + (MiddleMan.Number(v[0]) > 0 ? CalculateSalesTax(connection, MiddleMan.Number(v[0]), open) : 0);
      }
      return total;
    }

    // What the contracted subcontracts (status 3 to 5) other than the excluded one have not billed yet.
    public static decimal SubcontractTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType, decimal exclude)
    {
      return Total(connection, "select total(l.remain) from sbcnln l join subcon h on h.recnum = l.recnum where h.jobnum = @p0 and coalesce(h.phsnum, 0) = @p1 and l.cstcde = @p2 and l.csttyp = @p3 and h.status >= 3 and h.status <= 5 and h.recnum <> @p4", job, phase, costCode, costType, exclude);
    }

    // The PST on an amount subject to it, charged on the amount plus its GST when compounded.
    public static decimal CalculateCanadaPST(decimal amt, bool gstSubject, bool pstSubject, bool pstComponent, decimal gst, decimal pst)
    {
      decimal gstAmount = gstSubject && pstComponent ? Math.Round(amt * gst / 100, 2, MidpointRounding.AwayFromZero) : 0;
      return pstSubject ? Math.Round((amt + gstAmount) * pst / 100, 2, MidpointRounding.AwayFromZero) : 0;
    }

    // The sales tax on an amount at the sum of the rates of the district's entities (taxdst.entty1-5, taxent.taxrt1).
    public static decimal CalculateSalesTax(Connection connection, decimal taxDistrict, decimal amt)
    {
      return Math.Round(amt * Total(connection, "select total(e.taxrt1) from taxent e join taxdst d on e.recnum in (d.entty1, d.entty2, d.entty3, d.entty4, d.entty5) where d.recnum = @p0", taxDistrict) / 100, 2, MidpointRounding.AwayFromZero);
    }

    // The system status (jobsts.sysjob) of the job's status.
    public static int GetJobSystemStatus(Connection connection, decimal job)
    {
      return (int)Total(connection, "select total(s.sysjob) from actrec a join jobsts s on s.recnum = a.status where a.recnum = @p0", job);
    }

    // The row of bdgwrn for the transaction type and the vendor, else for all vendors (vndnum 0); none: no message.
    public static void GetOverBudgetSetting(Connection connection, TransactionType type, ref WarningMessageType message, ref WarningToleranceType tolerance, ref decimal amt, ref decimal pct, ref decimal max, decimal vendor = 0)
    {
      string fieldList;
      List<string> rows = connection.Query("select msgtyp, toltyp, tolamt, tolpct, tolmax from bdgwrn where trntyp = @p0 and coalesce(vndnum, 0) in (0, @p1) order by coalesce(vndnum, 0) desc", out fieldList, type.ToString(), (double)vendor).GetFieldData();
      string[] v = (rows.Count > 0 ? rows[0] : "\t\t\t\t").Split('\t');
      message = (WarningMessageType)(int)MiddleMan.Number(v[0]);
      tolerance = (WarningToleranceType)(int)MiddleMan.Number(v[1]);
      amt = MiddleMan.Number(v[2]);
      pct = MiddleMan.Number(v[3]);
      max = MiddleMan.Number(v[4]);
    }

    // Numbers are bound as reals, so that they compare with numbers the functions of the queries return.
    private static List<string[]> Rows(Connection connection, string sql, params decimal[] values)
    {
      string fieldList;
      return connection.Query(sql, out fieldList, values.Select(v => (object)(double)v).ToArray()).GetFieldData().Select(r => r.Split('\t')).ToList();
    }

    private static decimal Total(Connection connection, string sql, params decimal[] values)
    {
      return MiddleMan.Number(Rows(connection, sql, values)[0][0]);
    }
  }

  // Use tax of A/P invoices: payable to lgrded 12 (by district when that account has subaccounts), expense to lgrded
  // 14, or when it is not set spread over the debit lines of the invoice's ledger transaction. A company that requires
  // use tax expense accounts (lgrset.requtx) must set 14.
  public static class Ledger
  {
    // Whether the payment's period and year come before those of the invoice (recnum inv of table); a tells the
    // invoice's period, b the payment's, as period/year.
    public static bool IsPaymentPeriodBeforeInvoicePeriod(Connection connection, decimal inv, string table, int per, int yr, out string a, out string b)
    {
      string[] posted = (MiddleMan.GetField(connection, table, "actper,postyr", inv.ToString(CultureInfo.InvariantCulture), "recnum") + "\t").Split('\t');
      int period = (int)MiddleMan.Number(posted[0]);
      int year = (int)MiddleMan.Number(posted[1]);
      a = period + "/" + year;
      b = per + "/" + yr;
      return yr < year || (yr == year && per < period);
    }

    // Posts the use tax of an A/P invoice (useTax on base, district dst) to its ledger transaction lgrRec.
    public static bool PostedUseTax(Transaction transaction, decimal lgrRec, decimal lgr, string guid, int per, int yr, decimal a, decimal b, int dst, out string err)
    {
      err = "";
      if (b == 0)
      {
        return true;
      }
      decimal[] lgrDed = Setup(transaction.Connection);
      if (lgrDed[12] == 0 || !MiddleMan.RecordExists(transaction, "lgract", lgrDed[12].ToString(CultureInfo.InvariantCulture), "recnum"))
      {
        err = "The use tax payable account (" + lgrDed[12].ToString(CultureInfo.InvariantCulture) + ") is not in the chart of accounts.";
        return false;
      }
      string fieldList;
      List<string> debits = lgrDed[14] != 0 ? new List<string> { lgrDed[14].ToString(CultureInfo.InvariantCulture) + "\t\t" + a.ToString(CultureInfo.InvariantCulture) } : transaction.Connection.Query("select lgract, subact, dbtamt from lgtnln where recnum = @p0 and dbtamt > 0 order by linnum", out fieldList, lgrRec).GetFieldData();
      string grid = "";
      decimal left = b;
      for (int i = 0; i < debits.Count; i++)
      {
        string[] v = debits[i].Split('\t');
        decimal part = i == debits.Count - 1 || a == 0 ? left : Math.Round(b * MiddleMan.Number(v[2]) / a, 2);
        left -= part;
        grid += "Use Tax\t" + v[0] + "\t" + v[1] + "\t" + part.ToString(CultureInfo.InvariantCulture) + "\t\r";
      }
      bool byDistrict = MiddleMan.Number(MiddleMan.GetField(transaction, "lgract", "subact", lgrDed[12].ToString(CultureInfo.InvariantCulture), "recnum")) != 0;
      grid += "Use Tax Payable\t" + lgrDed[12].ToString(CultureInfo.InvariantCulture) + "\t" + (byDistrict ? dst.ToString() : "") + "\t\t" + b.ToString(CultureInfo.InvariantCulture) + "\r";
      GL.Dbs_Lgr_Grd(transaction, guid, grid, lgrRec, per, yr, lgrDed);
      return true;
    }

    // Spreads the use tax a over the job cost b, subcontract job cost c, other expense d and equipment cost e in
    // proportion: o1 job cost, o2 other expense, o3 subcontract job cost, o4 equipment cost.
    public static void SpreadUseTaxExpensePosting(decimal a, decimal b, decimal c, decimal d, decimal e, out decimal o1, out decimal o2, out decimal o3, out decimal o4)
    {
      decimal total = Math.Abs(b) + Math.Abs(c) + Math.Abs(d) + Math.Abs(e);
      o1 = total == 0 ? 0 : Math.Round(a * Math.Abs(b) / total, 2);
      o3 = total == 0 ? 0 : Math.Round(a * Math.Abs(c) / total, 2);
      o4 = total == 0 ? 0 : Math.Round(a * Math.Abs(e) / total, 2);
      o2 = a - o1 - o3 - o4;
    }

    // The use tax payable account, and the expense account when the use tax is spread over kinds of cost (a-d), must be
    // set (else o) and in the chart of accounts.
    public static bool VerifiedUseTaxPostingAccounts(Transaction transaction, decimal a, decimal b, decimal c, decimal d, out bool o, out string msg)
    {
      decimal[] lgrDed = Setup(transaction.Connection);
      int[] needed = new[] { 12, a != 0 || b != 0 || c != 0 || d != 0 ? 14 : 12 };
      int missing = needed.FirstOrDefault(n => lgrDed[n] == 0);
      int unknown = needed.FirstOrDefault(n => !MiddleMan.RecordExists(transaction, "lgract", lgrDed[n].ToString(CultureInfo.InvariantCulture), "recnum"));
      o = missing != 0;
      msg = o ? "Use tax posting account " + missing + " is not set in the ledger setup." : unknown != 0 ? "Use tax posting account " + lgrDed[unknown].ToString(CultureInfo.InvariantCulture) + " is not in the chart of accounts." : "";
      return msg.Length == 0;
    }

    internal static decimal[] Setup(Connection connection)
    {
      decimal[] lgrDed = new decimal[26];
      string fscYrd = "";
      int cmpPer = 0, vfyPrd = 0, avgHrl = 0, req = 0;
      LedgerSetup.GetLedgerSetUp(connection, ref lgrDed, ref fscYrd, ref cmpPer, ref vfyPrd, ref avgHrl, ref req);
      return lgrDed;
    }
  }

  // The ledger setup of the company open now.
  public static class LedgerProps
  {
    // The posting accounts of the open company's ledger setup, by number.
    public static decimal[] LgrDed
    {
      get { return Read(c => Ledger.Setup(c)); }
    }

    // 1 when a line on a direct expense account must name a cost type (lgrset.reqcst)
    public static int RequireCostTypeOnExpenseAccount
    {
      get { return Read(c => (int)MiddleMan.Number(MiddleMan.GetField(c, "lgrset", "reqcst", "", ""))); }
    }

    // 1 when a posting period given with a document is checked against the document's date (lgrset.vfyprd)
    public static int VerifyPeriod
    {
      get { return Read(c => (int)MiddleMan.Number(MiddleMan.GetField(c, "lgrset", "vfyprd", "", ""))); }
    }

    private static T Read<T>(Func<Connection, T> read)
    {
      using (Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
      {
        return read(connection);
      }
    }
  }

  public static class LedgerSetup
  {
    // The company's ledger setup: the row of lgrset, and the posting accounts of lgrded by their number (dednum).
    public static bool GetLedgerSetUp(Connection connection, ref decimal[] lgrDed, ref string fscYrd, ref int cmpPer, ref int vfyPrd, ref int avgHrl, ref int req)
    {
      string fieldList;
      foreach (string row in connection.Query("select dednum, lgract from lgrded", out fieldList).GetFieldData())
      {
        string[] v = row.Split('\t');
        int number = (int)MiddleMan.Number(v[0]);
        if (number > 0 && number < lgrDed.Length)
        {
          lgrDed[number] = MiddleMan.Number(v[1]);
        }
      }
      List<string> setup = connection.Query("select fscyrd, cmpper, vfyprd, avghrl, requtx from lgrset", out fieldList).GetFieldData();
      if (setup.Count == 0)
      {
        return false;
      }
      string[] values = setup[0].Split('\t');
      fscYrd = values[0];
      cmpPer = (int)MiddleMan.Number(values[1]);
      vfyPrd = (int)MiddleMan.Number(values[2]);
      avgHrl = (int)MiddleMan.Number(values[3]);
      req = (int)MiddleMan.Number(values[4]);
      return true;
    }
  }

  public static class PeriodHelper
  {
    // The month and year a posting period starts in, as MM/yyyy; "" for a period the company does not have.
    public static string GetCalendarMonthAndYearForPeriod(Connection connection, int yr, int per)
    {
      string fieldList;
      List<string> rows = connection.Query("select begdte from lgrprd where postyr = @p0 and actper = @p1", out fieldList, yr, per).GetFieldData();
      return rows.Count == 0 || !MBDate.MbIsDate(rows[0]) ? "" : MBDate.Parse(rows[0]).ToString("MM/yyyy", CultureInfo.InvariantCulture);
    }

    // The posting period and fiscal year (table lgrprd) whose dates hold the date; -1 and -1 when none does.
    public static void GetPostingPeriodFromDate(Connection connection, string date, out int per, out int yr, bool b = false)
    {
      string fieldList;
      List<string> rows = MBDate.MbIsDate(date) ? connection.Query("select actper, postyr from lgrprd where begdte <= @p0 and enddte >= @p0", out fieldList, MBDate.Parse(date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).GetFieldData() : new List<string>();
      string[] found = rows.Count > 0 ? rows[0].Split('\t') : new[] { "-1", "-1" };
      per = int.Parse(found[0]);
      yr = int.Parse(found[1]);
    }

    // A period is locked when it ends on or before the ledger's lock date (lgrset.lckdte).
    public static bool Is_Period_Locked(Connection connection, int per, int yr)
    {
      string fieldList;
      return connection.Query("select 1 from lgrprd, lgrset where postyr = @p0 and actper = @p1 and enddte <= lckdte", out fieldList, yr, per).Count() > 0;
    }

    // A fiscal year is available when the company has its posting periods.
    public static bool IsFiscalYearAvailable(Connection connection, int yr, bool b = false)
    {
      string fieldList;
      return connection.Query("select 1 from lgrprd where postyr = @p0", out fieldList, yr).Count() > 0;
    }
  }

  public static class PurchaseOrderEditRules
  {
    public enum POJobChangeAllowedRule
    {
      None,
      PORecvdNonzero,
      POIssDateSet
    }

    public enum POVendorChangeAllowedRule
    {
      None,
      PORecvdNonzero,
      POIssDateSet,
      POReferencedOnAPInvoice
    }

    // An order's job or phase stays once something is received on it (pchord.rcvdte) or it is issued.
    public static bool IsJobChangeAllowed(Connection connection, decimal rec, string issueDate, List<POJobChangeAllowedRule> reasons)
    {
      if (MiddleMan.Number(MiddleMan.GetField(connection, "pchord", "rcvdte", rec.ToString(CultureInfo.InvariantCulture), "recnum")) != 0)
      {
        reasons.Add(POJobChangeAllowedRule.PORecvdNonzero);
      }
      if (issueDate.Trim().Length > 0)
      {
        reasons.Add(POJobChangeAllowedRule.POIssDateSet);
      }
      return reasons.Count == 0;
    }

    // Its vendor stays too once an A/P invoice names the order (acpinv.pchord).
    public static bool IsVendorChangeAllowed(Connection connection, decimal rec, string issueDate, string orderNumber, decimal received, List<POVendorChangeAllowedRule> reasons)
    {
      if (received != 0)
      {
        reasons.Add(POVendorChangeAllowedRule.PORecvdNonzero);
      }
      if (issueDate.Trim().Length > 0)
      {
        reasons.Add(POVendorChangeAllowedRule.POIssDateSet);
      }
      if (orderNumber.Trim().Length > 0 && MiddleMan.RecordExists(connection, "acpinv", orderNumber.Trim(), "pchord"))
      {
        reasons.Add(POVendorChangeAllowedRule.POReferencedOnAPInvoice);
      }
      return reasons.Count == 0;
    }
  }

  public static class VendorCertificates
  {
    // One line per certificate of the vendor (table vndcrt, for any job or for this one) that has expired: every such
    // certificate with all, else those that stop payment with stopPay.
    public static string GetMessageForExpiredVendorCertificates(Connection connection, decimal vendor, decimal job, bool all, bool stopPay)
    {
      string fieldList;
      string message = "";
      foreach (string row in connection.Query("select dscrpt, expdte from vndcrt where recnum = @p0 and (ifnull(jobnum, 0) = 0 or jobnum = @p1) and expdte < @p2" + (all ? "" : stopPay ? " and stppay = 1" : " and 0") + " order by expdte", out fieldList, vendor, job, DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).GetFieldData())
      {
        string[] v = row.Split('\t');
        message += "This vendor's certificate " + v[0] + " expired on " + v[1] + ".\r\n";
      }
      return message;
    }
  }
}
