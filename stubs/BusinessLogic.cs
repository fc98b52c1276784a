// Stand-in for the unavailable Sage.VELNENIX.BusinessLogic library (GL posting and checks, ledger setup, periods, job
// budget warnings, inventory, Canadian sales tax, vendor certificates, purchase order rules and their enums); Date and
// RegistryIO are in BusinessLogicUtilities.cs. Only what 001_SageVELNENIXAPI calls; posting periods come from the company
// table lgrprd, the ledger setup from the company tables lgrset and lgrded; the rest of the work that needs the company
// database is not written yet and throws NotImplementedException.
using System;
using System.Collections.Generic;
using System.Globalization;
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

  public static class CanadaSalesTax
  {
    public static void GetCanadaSalesTaxRates(Connection connection, string state, out decimal gst, out decimal pst, out decimal hst, out bool compounded)
    {
      throw new NotImplementedException();
    }

    public static void GetVendorCanadaSalesTaxRates(Connection connection, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded)
    {
      throw new NotImplementedException();
    }

    public static void GetVendorCanadaSalesTaxRates(Connection connection, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded, out bool b)
    {
      throw new NotImplementedException();
    }

    public static void GetVendorCanadaSalesTaxRates(Transaction transaction, decimal vendor, out decimal gst, out decimal pst, out decimal vat, out bool compounded)
    {
      throw new NotImplementedException();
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

    public static bool BudgetExistsAndWarningIsSet(Connection connection, TransactionType type, decimal job, decimal phase)
    {
      throw new NotImplementedException();
    }

    public static decimal BudgetTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      throw new NotImplementedException();
    }

    public static decimal ChangeTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      throw new NotImplementedException();
    }

    public static decimal CostTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType)
    {
      throw new NotImplementedException();
    }

    public static decimal PurchaseOrderTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType, int exclude)
    {
      throw new NotImplementedException();
    }

    public static decimal SubcontractTotal(Connection connection, decimal job, decimal phase, decimal costCode, int costType, decimal exclude)
    {
      throw new NotImplementedException();
    }

    public static decimal CalculateCanadaPST(decimal amt, bool gstSubject, bool pstSubject, bool pstComponent, decimal gst, decimal pst)
    {
      throw new NotImplementedException();
    }

    public static decimal CalculateSalesTax(Connection connection, decimal taxDistrict, decimal amt)
    {
      throw new NotImplementedException();
    }

    public static int GetJobSystemStatus(Connection connection, decimal job)
    {
      throw new NotImplementedException();
    }

    public static void GetOverBudgetSetting(Connection connection, TransactionType type, ref WarningMessageType message, ref WarningToleranceType tolerance, ref decimal amt, ref decimal pct, ref decimal max, decimal vendor = 0)
    {
      throw new NotImplementedException();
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
    public static decimal[] LgrDed
    {
      get { throw new NotImplementedException(); }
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

    public static bool IsJobChangeAllowed(Connection connection, decimal rec, string issueDate, List<POJobChangeAllowedRule> reasons)
    {
      throw new NotImplementedException();
    }

    public static bool IsVendorChangeAllowed(Connection connection, decimal rec, string issueDate, string orderNumber, decimal received, List<POVendorChangeAllowedRule> reasons)
    {
      throw new NotImplementedException();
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
