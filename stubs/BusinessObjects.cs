// Stand-in for the unavailable Sage.VELNENIX.BusinessObjects library (and its .AP part: A/P payments). Only what
// SageVELNENIXAPI calls.
using System.Collections.Generic;
using System.Linq;
using Sage.S100C.SQL;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.BusinessObjects
{
  // only imported (using static) by the project
  public static class MBGlobals
  {
  }
}

namespace Sage.VELNENIX.BusinessObjects.AP
{
  // apipay.paymth; 0 (or any other) leaves the payment to the check run
  public enum enumPaymentMethod
  {
    ePayByManualCheck = 1,
    ePayByCreditCard,
    ePayByOnlineBanking
  }

  // acpinv.status of invoices that cannot be paid
  public enum enumInvoiceStatus
  {
    eVoid = 5,
    eCanceled
  }

  public class APInvoiceToPay
  {
    public decimal InvoiceRecordNumber { get; set; }

    public decimal Amount { get; set; }

    public decimal DiscountTaken { get; set; }
  }

  // A/P payments: each posts a ledger transaction (source 12) that debits A/P (lgrded 6, subaccount the vendor) with the
  // amounts paid and discounts taken, credits the cash or credit card account with the amounts paid and the discount
  // account (lgrded 11) with the discounts, and pays the invoices (acppmt rows, balances of acpinv).
  public static class APPayments
  {
    public static string GetPaymentDescription(int paymentMethod, bool a, bool canada)
    {
      string check = canada ? "Cheque" : "Check";
      switch ((enumPaymentMethod)paymentMethod)
      {
        case enumPaymentMethod.ePayByManualCheck:
          return "Manual " + check;
        case enumPaymentMethod.ePayByCreditCard:
          return "Credit Card";
        case enumPaymentMethod.ePayByOnlineBanking:
          return "Online Banking";
        default:
          return check;
      }
    }

    // a: "reference\ttotal\tdiscount\tvendor\tpayee\taccount id\t" and one "invoice¥amount¥discount\t" per invoice.
    public static decimal Api_Lgr_Pst_Vnd_Chk(Transaction transaction, string a, string b, string c, decimal d, int per, int yr, string e, bool canada, string payee, string ad1, string ad2, string city, string state, string zip)
    {
      string[] v = a.Split('\t');
      List<APInvoiceToPay> invoices = new List<APInvoiceToPay>();
      for (int i = 6; i < v.Length; i++)
      {
        string[] p = v[i].Split(MBString.CHR165[0]);
        if (p.Length == 3)
        {
          invoices.Add(new APInvoiceToPay { InvoiceRecordNumber = MBString.Str_Num_Val(p[0]), Amount = MBString.Str_Num_Val(p[1]), DiscountTaken = MBString.Str_Num_Val(p[2]) });
        }
      }
      return Post(transaction, c, v[0], b, MBString.Str_Num_Val(v[3]), invoices, d, 0, per, yr, e, payee, ad1, ad2, city, state, zip);
    }

    public static decimal Api_Lgr_Pst_Vnd_CreditCard(Transaction transaction, string a, string b, string c, decimal d, decimal e, decimal f, List<APInvoiceToPay> invoices, decimal g, decimal h, int yr, int per, string i, bool canada, string payee, string ad1, string ad2, string city, string state, string zip)
    {
      return Post(transaction, a, b, c, d, invoices, g, h, per, yr, i, payee, ad1, ad2, city, state, zip);
    }

    public static decimal Api_Lgr_Pst_Vnd_DirectDeposit(Transaction transaction, string a, string b, string c, decimal d, decimal e, decimal f, List<APInvoiceToPay> invoices, decimal g, int yr, int per, string h, string i, bool canada, string payee, string ad1, string ad2, string city, string state, string zip, string depositDate)
    {
      return Post(transaction, depositDate, b, c, d, invoices, g, 0, per, yr, i, payee, ad1, ad2, city, state, zip);
    }

    private static decimal Post(Transaction transaction, string date, string reference, string remark, decimal vendor, List<APInvoiceToPay> invoices, decimal account, decimal subaccount, int per, int yr, string user, string payee, string ad1, string ad2, string city, string state, string zip)
    {
      decimal paid = invoices.Sum(x => x.Amount);
      decimal discount = invoices.Sum(x => x.DiscountTaken);
      decimal[] lgrDed = Ledger.Setup(transaction.Connection);
      string head = "trnnum\t" + reference + "\ttrndte\t" + date + "\tdscrpt\t" + remark + "\tstatus\t1\tsrcnum\t12\tactprd\t" + per + "\tpostyr\t" + yr + "\tentdte\t" + MBDate.CurDte() + "\tusrnme\t" + user + "\tvndnum\t" + vendor + "\tpayee1\t" + payee + "\taddrs1\t" + ad1 + "\taddrs2\t" + ad2 + "\tctynme\t" + city + "\tstate_\t" + state + "\tzipcde\t" + zip + "\t";
      decimal rec = 0;
      string guid;
      decimal ledger = GL.Dbs_Lgr_Rcd(transaction, head, ref rec, out guid);
      GL.Dbs_Lgr_Grd(transaction, guid, "A/P Payment\t" + lgrDed[6] + "\t" + vendor + "\t" + (paid + discount) + "\t\t\rPayment\t" + account + "\t" + subaccount + "\t\t" + paid + "\t\r" + (discount == 0 ? "" : "Discounts Taken\t" + lgrDed[11] + "\t\t\t" + discount + "\t\r"), ledger, per, yr, lgrDed);
      foreach (APInvoiceToPay invoice in invoices)
      {
        GL.Pay(transaction, "acpinv", "acppmt", invoice.InvoiceRecordNumber, invoice.Amount, invoice.DiscountTaken, reference, date, per, yr, rec, user);
      }
      return ledger;
    }
  }
}
