// Stand-in for the unavailable Sage.VELNENIX.BusinessObjects library (and its .AP part: A/P payments). Only what
// 001_SageVELNENIXAPI calls; the work that needs the company database is not written yet and throws
// NotImplementedException.
using System;
using System.Collections.Generic;
using Sage.S100C.SQL;

namespace Sage.VELNENIX.BusinessObjects
{
  // only imported (using static) by the project
  public static class MBGlobals
  {
  }
}

namespace Sage.VELNENIX.BusinessObjects.AP
{
  public enum enumPaymentMethod
  {
    ePayByCreditCard,
    ePayByOnlineBanking,
    ePayByManualCheck
  }

  public enum enumInvoiceStatus
  {
    eVoid,
    eCanceled
  }

  public class APInvoiceToPay
  {
    public decimal InvoiceRecordNumber { get; set; }

    public decimal Amount { get; set; }

    public decimal DiscountTaken { get; set; }
  }

  public static class APPayments
  {
    public static string GetPaymentDescription(int paymentMethod, bool a, bool canada)
    {
      throw new NotImplementedException();
    }

    public static decimal Api_Lgr_Pst_Vnd_Chk(Transaction transaction, string a, string b, string c, decimal d, int per, int yr, string e, bool canada, string payee, string ad1, string ad2, string city, string state, string zip)
    {
      throw new NotImplementedException();
    }

    public static decimal Api_Lgr_Pst_Vnd_CreditCard(Transaction transaction, string a, string b, string c, decimal d, decimal e, decimal f, List<APInvoiceToPay> invoices, decimal g, decimal h, int per, int yr, string i, bool canada, string payee, string ad1, string ad2, string city, string state, string zip)
    {
      throw new NotImplementedException();
    }

    public static decimal Api_Lgr_Pst_Vnd_DirectDeposit(Transaction transaction, string a, string b, string c, decimal d, decimal e, decimal f, List<APInvoiceToPay> invoices, decimal g, int per, int yr, string h, string i, bool canada, string payee, string ad1, string ad2, string city, string state, string zip, string depositDate)
    {
      throw new NotImplementedException();
    }
  }
}
