// Stand-in for the unavailable Sage.VELNENIX.BusinessLogic library (GL posting and checks, ledger setup, periods, job
// budget warnings, inventory, Canadian sales tax, vendor certificates, purchase order rules and their enums); Date and
// RegistryIO are in BusinessLogicUtilities.cs. Only what 001_SageVELNENIXAPI calls; posting periods come from the company
// table lgrprd, the ledger setup from the company tables lgrset and lgrded, Canadian sales tax rates from ca_tax,
// over-budget settings from bdgwrn and the job totals they are checked against from the budgets, change orders, job
// costs, purchase orders and subcontracts; the rest of the work that needs the company database is not written yet and
// throws NotImplementedException.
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

  public enum GLDistribution
  {
    JobCostInventory,
    WorkersCompensationAccount
  }

  public enum InvoiceMethod
  {
    PORequired,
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

  public enum InvoiceType
  {
    Subcontract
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

  public enum SubcontractStatus
  {
    Bid,
    Complete,
    Closed
  }

  public static class GL
  {
    public enum CanadaSalesTaxPostingAccountType
    {
      PST,
      GST
    }

    public static bool ApplyInvoice(Transaction transaction, string a, string b, decimal c, decimal d, int e, int f)
    {
      throw new NotImplementedException();
    }

    public static void Dbs_Lgr_Grd(Transaction transaction, string guid, string drs, decimal lgr, int per, int yr, decimal[] lgrDed)
    {
      throw new NotImplementedException();
    }

    public static decimal Dbs_Lgr_Rcd(Transaction transaction, string head, ref decimal rec, out string guid)
    {
      throw new NotImplementedException();
    }

    public static int Lgr_Inv_Method(Connection connection, ref string offsetAcct)
    {
      throw new NotImplementedException();
    }

    public static int Lgr_Vfy_Act(Connection connection, decimal[] lgrDed, int src, decimal act, decimal sub, int line, bool b, out string msg)
    {
      throw new NotImplementedException();
    }

    public static bool Lgr_Vfy_Is_Unique_Serial_Number(bool b, out string err, int line, decimal part, string serial, ref List<string> list)
    {
      throw new NotImplementedException();
    }

    public static int Lgr_Vfy_Prt(Connection connection, bool b, decimal[] lgrDed, int src, int i, decimal part, decimal act, decimal invLoc, decimal retLoc, ref decimal qty, ref string serial, ref string igd, int line, decimal ext, ref decimal jobCost, ref decimal cost, ref decimal amt, bool b2, decimal[] a1, decimal[] a2, decimal[] a3, int i2, ref decimal r1, ref decimal r2, out string msg)
    {
      throw new NotImplementedException();
    }

    public static void Upd_Vnd_Act(Transaction transaction, decimal vendor, decimal amt, int yr)
    {
      throw new NotImplementedException();
    }

    public static bool VerifyCanadaSalesTaxPostingAccount(Connection connection, string state, decimal acct, CanadaSalesTaxPostingAccountType type, bool a, bool b, out string msg)
    {
      throw new NotImplementedException();
    }

    public static bool VerifyPostingAccount(Connection connection, decimal acct, int sub, string a, string b, bool c, out string msg)
    {
      throw new NotImplementedException();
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

  public static class InventoryProcessor
  {
    public struct InvPartQtyTotal
    {
    }

    public static void Consolidate_Part_Qty(decimal part, double qty, ref bool b, ref InvPartQtyTotal[] totals)
    {
      throw new NotImplementedException();
    }

    public static void Inv_Hst(Transaction transaction, string igd, decimal rec, decimal lgr, int src, string inv, string dte, int per, int yr)
    {
      throw new NotImplementedException();
    }

    public static void Mov_Inv(Transaction transaction, bool b, int src, decimal lgr, string igd, string dte, int per)
    {
      throw new NotImplementedException();
    }

    public static bool Vfy_Total_Qty(Connection connection, bool b, InvPartQtyTotal[] totals, bool b2, out string msg)
    {
      throw new NotImplementedException();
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

  public static class Ledger
  {
    public static bool IsPaymentPeriodBeforeInvoicePeriod(Connection connection, decimal inv, string table, int per, int yr, out string a, out string b)
    {
      throw new NotImplementedException();
    }

    public static bool PostedUseTax(Transaction transaction, decimal lgrRec, decimal lgr, string guid, int per, int yr, decimal a, decimal b, int dst, out string err)
    {
      throw new NotImplementedException();
    }

    public static void SpreadUseTaxExpensePosting(decimal a, decimal b, decimal c, decimal d, decimal e, out decimal o1, out decimal o2, out decimal o3, out decimal o4)
    {
      throw new NotImplementedException();
    }

    public static bool VerifiedUseTaxPostingAccounts(Transaction transaction, decimal a, decimal b, decimal c, decimal d, out bool o, out string msg)
    {
      throw new NotImplementedException();
    }
  }

  public static class LedgerProps
  {
    // The posting accounts of the open company's ledger setup, by number.
    public static decimal[] LgrDed
    {
      get
      {
        decimal[] lgrDed = new decimal[26];
        string fscYrd = "";
        int cmpPer = 0, vfyPrd = 0, avgHrl = 0, req = 0;
        using (Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
        {
          LedgerSetup.GetLedgerSetUp(connection, ref lgrDed, ref fscYrd, ref cmpPer, ref vfyPrd, ref avgHrl, ref req);
        }
        return lgrDed;
      }
    }

    public static int RequireCostTypeOnExpenseAccount
    {
      get { throw new NotImplementedException(); }
    }

    public static int VerifyPeriod
    {
      get { throw new NotImplementedException(); }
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
    public static string GetCalendarMonthAndYearForPeriod(Connection connection, int yr, int per)
    {
      throw new NotImplementedException();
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

    public static bool Is_Period_Locked(Connection connection, int per, int yr)
    {
      throw new NotImplementedException();
    }

    public static bool IsFiscalYearAvailable(Connection connection, int yr, bool b = false)
    {
      throw new NotImplementedException();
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
    public static string GetMessageForExpiredVendorCertificates(Connection connection, decimal vendor, decimal job, bool all, bool stopPay)
    {
      throw new NotImplementedException();
    }
  }
}
