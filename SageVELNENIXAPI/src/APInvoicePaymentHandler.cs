/*
 * Validates and posts a vendor payment against one or more invoices. Header values come from
 * "apipay." fields and line values from "apipyl." fields of the data handler given to setbase, and
 * extra validation is delegated to the handler given to setdef. validateObj checks the posting
 * period, ledger accounts, payment method and the vendor's preferred method, then runs a warning
 * handshake. validateFields checks each filled payment line against its invoice and caps the
 * amount that line may pay. postTrans sends the lines to one of three APPayments posting routines
 * chosen by payment method, and postCalcs copies the resulting ledger record onto the stored
 * apipay row.
 */
using System;
using System.Collections.Generic;
using Sage.S100C.SQL;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.BusinessObjects;
using Sage.VELNENIX.BusinessObjects.AP;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.PathUtilities;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.ApplicationTelemetry;
using System.Linq;
namespace Sage.VELNENIX.API
{
    internal class APInvoicePaymentHandler : MBObjStateHandler, GLObjStateHandler
    {
        /// <summary>
        /// The static constructor runs before this initializer, so an mbAPIGlobal already exists
        /// when GetFldLib is called.
        /// </summary>
        mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        /// <summary>
        /// Shared by both validation methods. validateObj clears it on entry, and validateFields
        /// appends to it, joining separate messages with "(#)".
        /// </summary>
        private string warningMessage = String.Empty;
        /// <summary>
        /// Filled by validateObj from actpay.vndnme and used in every message validateFields
        /// builds, so those messages show an empty or earlier name unless validateObj has run for
        /// this vendor first.
        /// </summary>
        private string vendorName = String.Empty;

        /// <summary>
        /// Runs once, the first time the type is used, so an mbAPIGlobal is constructed before any
        /// instance reads global state.
        /// </summary>
        static APInvoicePaymentHandler()
        {  new mbAPIGlobal(); }

        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        /// <summary>
        /// Only the first call takes effect; later calls leave the stored handler unchanged. Every
        /// other method reads baseDH without a null check, so this must be called before them.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        {
            if (this.baseDH == null)
                this.baseDH = dh;
        }
        /// <summary>
        /// Only the first call takes effect. validateObj and validateFields call defHandler
        /// directly, so it must be set before validation runs.
        /// </summary>
        public void setdef(MBObjStateHandler def)
        {
            if (this.defHandler == null)
                this.defHandler = def;
        }

        /// <summary>
        /// Ignores the verb and always succeeds.
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler eh)
        {

            // lgrrec starts at zero here; postCalcs later writes the real ledger record onto the
            // stored apipay row once posting has produced one.
            baseDH.PutValue("apipay.lgrrec", "0");
            return 0;
        }

        /// <summary>
        /// Runs the header-level checks in a fixed order and stops at the first error, returning
        /// its number after setting it on eh. Warnings are collected along the way. A non-zero
        /// return means failure, and zero is returned only when every check passes and the warning
        /// handshake is satisfied.
        /// </summary>
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            warningMessage = String.Empty;

            decimal vendorNumber;
            int curPostingPeriod = 0;
            int curPostingYear = 0;

            // A missing or non-numeric value becomes 0 here, which triggers the date-based
            // derivation below.
            curPostingPeriod = (int)(MBString.Str_Num_Val(baseDH.GetValue("apipay.actper")));
            curPostingYear = (int)(MBString.Str_Num_Val(baseDH.GetValue("apipay.postyr")));
            // If either value is zero, both are replaced. For example, actper 3 with postyr 0
            // discards the 3 and takes both period and year from trndte.
            if ((curPostingPeriod == 0) || (curPostingYear == 0))
            {
                // Set the period/year from the transaction date.
                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, baseDH.GetValue("apipay.trndte"), out curPostingPeriod, out curPostingYear, false);
                // -1 for the year means no period could be found for the transaction date.
                if (curPostingYear == -1)
                {
                    eh.SetError((int)enumErrorNumber.ePeriodMissing);
                    return (int)enumErrorNumber.ePeriodMissing;
                }

                // Writing the derived values back makes validateFields and postTrans read the same
                // period and year.
                baseDH.PutValue("apipay.postyr", curPostingYear.ToString());
                baseDH.PutValue("apipay.actper", curPostingPeriod.ToString());
            }

            vendorNumber = MBString.Str_Num_Val(baseDH.GetValue("apipay.vndnum"));

            // Get vendor name and preferred payment method for warnings (only and error if verb=ADD)
            int prfPay = 0;
            vendorName = String.Empty;
            // A vendor number of zero or less skips the lookup, so prfPay stays 0 and the
            // preferred-method warning further down never fires.
            if (vendorNumber > decimal.Zero)
            {
                string Fields_Plus;
                // The two tab-separated values come back in the order requested, paymth first and
                // then vndnme, and Str_Nxt_Stx takes them in that order.
                Fields_Plus = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actpay", "paymth,vndnme", vendorNumber.ToString(), "recnum");
                prfPay = (int)(MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields_Plus, "\t")));
                vendorName = MBString.Str_Nxt_Stx(ref Fields_Plus, "\t");
            }
            // The default handler's checks run before this handler's period and account checks,
            // and any non-zero result from it ends validation at once.
            int defVal = defHandler.validateObj(strVerb, eh);
            if (defVal != 0)
                return defVal;

            if (warningMessage.Length > 0)
            {
               // have to replace the "This vendor" on items that the GUI hasn't added the VndNme and VndNum inforamtion to
                warningMessage = warningMessage.Replace("This vendor", "Vendor " + vendorNumber.ToString() + " - " + vendorName);
                eh.SetWarning(999, warningMessage);
            }

            // Check the fiscal year.
            if (!PeriodHelper.IsFiscalYearAvailable(mbAPIGlobal.GetController().Session.Connection, curPostingYear, false))
            {
                // Also reached when the year was derived from the date above but has no fiscal
                // year set up.
                eh.SetError((int)enumErrorNumber.ePeriodMissing);
                return (int)enumErrorNumber.ePeriodMissing;
            }

            // Check whether the posting period is locked.
            if (PeriodHelper.Is_Period_Locked(mbAPIGlobal.GetController().Session.Connection, curPostingPeriod, curPostingYear))
            {
                // A locked period is a hard error, unlike a period that merely differs from the
                // current one.
                eh.SetError((int)enumErrorNumber.ePeriodLocked);
                return (int)enumErrorNumber.ePeriodLocked;
            }

            // Posting outside the company's current period or year is allowed and only adds a
            // warning.
            if (mbGlobals.CmpPer() != curPostingPeriod || mbGlobals.CurrentFiscalYear() != curPostingYear)
            {
                // "(#)" separates individual warnings inside the one combined message string.
                if (warningMessage.Length > 0)
                    warningMessage += "(#)";
                warningMessage += "Posting period/year does not match the current posting period/year.";
                eh.SetWarning(999, warningMessage);
            }

            // Validating posting account in the chart of accounts.
            if (!Sage.VELNENIX.DataAccess.MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "LgrAct", mbGlobals.LgrDed(6).ToString(), "recnum"))
            {
                // The account number returned by LgrDed(6) must exist as a recnum in LgrAct before
                // any payment can be posted.
                eh.SetError((int)enumErrorNumber.eLedgerAccount, "Posting account " + mbGlobals.LgrDed(6).ToString() + " is designated in Ledger Setup but not found in the chart of accounts.");
                return (int)enumErrorNumber.eLedgerAccount;
            }


            // A missing value reads as 0, so a blank paymth is treated as whatever enum member has
            // the value 0.
            decimal cashAccount = MBString.Str_Num_Val(baseDH.GetValue("apipay.actnum"));
            decimal subAccount = MBString.Str_Num_Val(baseDH.GetValue("apipay.subact"));
            enumPaymentMethod paymentMethod = (enumPaymentMethod)MBString.Str_Num_Val(baseDH.GetValue("apipay.paymth"));

            switch (paymentMethod)
            {
                // A credit-card payment needs a cash account flagged iscrcd and a non-zero
                // subaccount.
                case enumPaymentMethod.ePayByCreditCard:
                    string Fields = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgract", "iscrcd", cashAccount.ToString(), "recnum");
                    int curActType = (int)(MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t")));

                    // An iscrcd value of 0, or a value that reads as 0 because the account row was
                    // not found, rejects the account.
                    if (curActType == 0)
                    {
                        // Only the first of the three message slots is filled; it names the
                        // rejected account.
                        string[] arrMsg = new string[3];
                        arrMsg[0] = "ledger account# " + cashAccount.ToString() + ".";
                        eh.setErrorWithMsgs((int)enumErrorNumber.eNotCreditCardAccount, ref arrMsg);
                        return (int)enumErrorNumber.eNotCreditCardAccount;
                    }

                    // postTrans passes this subaccount to the credit-card posting routine, which
                    // is why zero is rejected here.
                    if (subAccount == decimal.Zero)
                        {
                        eh.SetError((int)enumErrorNumber.eCreditCardPaymentMethodWithoutSubledgerAccount);
                        return (int)enumErrorNumber.eCreditCardPaymentMethodWithoutSubledgerAccount;
                    }

                    break;
                default:
                    // Every method other than credit card, including values outside the enum,
                    // requires the account's acttyp to be exactly 1.
                    int actType = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgract", "acttyp", cashAccount.ToString(), "recnum"));
                    if (actType != 1)
                    {
                        eh.SetError((int)enumErrorNumber.eCashOrBankAccountIsRequired);
                        return (int)enumErrorNumber.eCashOrBankAccountIsRequired;
                    }
                    break;
            }

            // Fires only when the vendor has a stored preference and the chosen method differs
            // from it; this is a warning, not an error.
            if (prfPay > 0 && prfPay != (int)paymentMethod)
            {
                string pPay = String.Empty;

                // Methods not listed here leave pPay empty, so the warning ends with "You are
                // paying by ." in that case.
                switch (paymentMethod)
                {
                    case enumPaymentMethod.ePayByCreditCard:
                        pPay = "Credit Card";
                        break;
                    case enumPaymentMethod.ePayByOnlineBanking:
                        pPay = "Online Banking";
                        break;
                    case enumPaymentMethod.ePayByManualCheck:
                        String sCheck = "Check";
                        // The Canada edition uses the spelling "Cheque".
                        if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                        {
                            sCheck = "Cheque";
                        }
                        pPay = "Manual " + sCheck;
                        break;
                }

                // The vendor's preferred method is described by APPayments with the edition flag,
                // so its wording follows the same spelling rule.
                String prfPayWord = APPayments.GetPaymentDescription(prfPay, false, Mod_Gate.GetProductEdition() == ProductEdition.Canada);

                if (warningMessage.Length > 0)
                    warningMessage += "(#)";
                warningMessage += "Vendor " + vendorNumber.ToString() + " - " + vendorName + " prefers payment by " + prfPayWord + ". ";
                warningMessage += "You are paying by " + pPay + ".";
                eh.SetWarning(999, warningMessage);
            }

            // From here on the combined warning text held by eh is used, including any warnings
            // the default handler set.
            warningMessage = eh.GetFormattedWarningMessage();
            String wrnLast = baseDH.GetValue("apipay.wrnnte");
            if (warningMessage.Length > 0) // The user will receive a warning
            {
                // The caller must re-send the verb AddWithWarning with apipay.wrnnte holding
                // exactly the warning text returned on the earlier attempt. For example, a first
                // Add that only warns fails with eWarned, and the resubmission passes only if
                // wrnnte matches this text character for character.
                if (strVerb == "AddWithWarning")
                {
                    // Any difference, including a warning that appeared or changed since the first
                    // attempt, is treated as a program error.
                    if (warningMessage != wrnLast)
                    {
                        // Programmer has not passed the right string back in AddWithWarning
                        eh.SetError((int)enumErrorNumber.eProgram);
                        return (int)enumErrorNumber.eProgram;
                    }
                }
                else
                {
                    // Any verb other than AddWithWarning stops at eWarned whenever at least one
                    // warning exists.
                    eh.SetError((int)enumErrorNumber.eWarned);
                    return (int)enumErrorNumber.eWarned;
                }
                // Only an accepted AddWithWarning reaches this line, so the acknowledged warning
                // text is kept with the record.
                baseDH.PutValue("apipay.wrnnte", warningMessage); // Store in the DB anyway
            }

            // defVal is always 0 here, because a non-zero value returned earlier.
            return defVal;
        }

        /// <summary>
        /// Walks every filled row of the apipyl line table and stops at the first failing check for
        /// any row. The checks run in this order: the invoice must exist and be usable, the vendor
        /// must match, the invoice must have no set-pay lock, the period must be allowed, the
        /// subcontract and certificate rules must pass, the discount must be valid, and the amount
        /// must fit under a cap. Afterwards the payment total must be positive before the default
        /// handler's line validation runs.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            int curLineRow = 0;
            decimal vendorNumber = MBString.Str_Num_Val(baseDH.GetValue("apipay.vndnum"));
            int postingPeriod = (int)MBString.Str_Num_Val(baseDH.GetValue("apipay.actper"));
            int postingYear = (int)MBString.Str_Num_Val(baseDH.GetValue("apipay.postyr"));
            string postingDate = baseDH.GetValue("apipay.trndte");
            decimal paymentTotal = 0;
            bool isCanada = (Mod_Gate.GetProductEdition() == ProductEdition.Canada);
            bool hasTakenDiscount = false;
            string expiredWarningMessage = String.Empty;

            // Remembers a vendor once an expired-certificate warning has been added for it, so the
            // warning is not repeated on later rows.
            List<decimal> listOfVendors = new List<decimal>();
            for (int i = 0; i <= baseDH.LinesTableCount - 1; i++)
            {
                // The table name is compared case-insensitively; all other line tables are
                // ignored.
                if ((baseDH.get_LinesTableName(i)).ToLower() == "apipyl")
                {
                    // CurrentLine is 1-based while RowHasData takes a 0-based index, hence
                    // curLineRow - 1 below.
                    curLineRow = 1;
                    while (curLineRow <= (baseDH.get_LinesRowCount(i)))
                    {
                        if (baseDH.RowHasData(i, curLineRow - 1))
                        {
                            // Setting CurrentLine selects which row the following "apipyl." reads
                            // return.
                            baseDH.CurrentLine = curLineRow;
                            decimal invoiceNumber = MBString.Str_Num_Val(baseDH.GetValue("apipyl.invrec"));
                            decimal paymentAmount = MBString.Str_Num_Val(baseDH.GetValue("apipyl.amount"));
                            decimal discountAmount = MBString.Str_Num_Val(baseDH.GetValue("apipyl.dsctkn"));
                            // This two-part message (vendor, invoice) is reused by several of the
                            // checks that follow.
                            string[] errLine = new string[2];
                            errLine[0] = "vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                            errLine[1] = "invoice record# " + invoiceNumber.ToString() + ".";

                            // Check whether the invoice exists.
                            if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "acpinv", invoiceNumber.ToString(), "recnum"))
                            {
                                // A line pointing at an invoice record that does not exist fails
                                // before any of its values are read.
                                eh.setErrorWithMsgs((int)enumErrorNumber.eInconsistentLines, ref errLine);
                                return (int)enumErrorNumber.eInconsistentLines;
                            }
                            
                            string Fields = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "acpinv", "status,vndnum,jobnum,ctcnum,invttl,invbal,dscavl,retain,setpay,dscdte", invoiceNumber.ToString(), "recnum");
                            // The ten tab-separated values are taken in the exact order of the
                            // column list above; adding or reordering a column means changing this
                            // sequence too.
                            int curStatus = (int)(MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t")));
                            decimal curVendorRecordNo = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));
                            decimal curJobRecordNo = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));
                            string curSubcontractRecordNo = MBString.Str_Nxt_Stx(ref Fields, "\t");
                            decimal curInvoiceTotal = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));
                            decimal invoiceBalance = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));
                            decimal curDiscAmtAvail = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));
                            decimal curRetentionAmt = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));   // Need to know retention
                            decimal curSetPayAmount = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref Fields, "\t"));   // Need to know set pay amount
                            string discountDate = MBString.Str_Nxt_Stx(ref Fields, "\t");
                         
                            // Invoices in either the void or the canceled status cannot receive
                            // payment.
                            if (curStatus == (int)enumInvoiceStatus.eVoid)
                            {
                                eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentOnCanceledInvoice, ref errLine);
                                return (int)enumErrorNumber.ePaymentOnCanceledInvoice;
                            }
                            if (curStatus == (int)enumInvoiceStatus.eCanceled)
                            {
                                eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentOnUnpostedInvoice, ref errLine);
                                return (int)enumErrorNumber.ePaymentOnUnpostedInvoice;
                            }

                            // The invoice's vendor number must be the same.
                            if (curVendorRecordNo != vendorNumber)
                            {
                                // The message names both the vendor being paid and the vendor the
                                // invoice belongs to.
                                string[] errLineLocal = new string[3];
                                errLineLocal[0] = "payment to vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                                errLineLocal[1] = "invoice record# " + invoiceNumber.ToString() + ",";
                                errLineLocal[2] = "invoiced to vendor# " + curVendorRecordNo.ToString() + ".";
                                eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentVendorMismatch, ref errLineLocal);
                                return (int)enumErrorNumber.ePaymentVendorMismatch;
                            }

                            // Based on the invoice's lock amount, we can or we cannot pay.
                            if (curSetPayAmount != decimal.Zero)
                            {
                                // block apInvoice from linking to paybles with SetPay is greater than zero
                                string[] errLocal = new string[2];
                                // Any non-zero set-pay amount on the invoice blocks the line,
                                // regardless of the amount being paid.
                                errLocal[0] = "See vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                                errLocal[1] = "invoice record# " + invoiceNumber.ToString() + ".";
                                eh.setErrorWithMsgs((int)enumErrorNumber.eInvoicePaymentIsLocked, ref errLocal);
                                return (int)enumErrorNumber.eInvoicePaymentIsLocked;
                            }

                            // Check whether the posting period is in the invoice date's fiscal year and period.
                            string tempYear, tempPeriod;
                            // The payment's period and year are compared with the invoice's
                            // posting; tempYear and tempPeriod come back filled for use in the
                            // message.
                            if (Ledger.IsPaymentPeriodBeforeInvoicePeriod(mbAPIGlobal.GetController().Session.Connection, invoiceNumber, "acpinv", postingPeriod, postingYear, out tempYear, out tempPeriod))
                            {
                                // This should give error not warning
                                string err = "Payments cannot be posted to periods prior to the invoice. You selected " + tempPeriod + " for posting the payments, but invoice record " + invoiceNumber.ToString() + " for vendor " + vendorNumber.ToString()
                                            + " is posted to " + tempYear + ". The selected period needs to be " + tempYear + " or later.";
                                // This reuses the eLedgerAccount number but supplies its own
                                // message text.
                                eh.SetError((int)enumErrorNumber.eLedgerAccount , err);
                                return (int)enumErrorNumber.eLedgerAccount;
                            }

                            // Check whether the invoice has been linked to a subcontract with an AIA form.
                            if (!String.IsNullOrEmpty(curSubcontractRecordNo))
                            {
                                // The subcontract is looked up by its ctcnum in upper case, and a
                                // paysts of 1 blocks payment of the invoice.
                                int curPayStatus = (int)(MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "subcon", "paysts", curSubcontractRecordNo.ToUpper(), "ctcnum")));
                                if (curPayStatus == 1)
                                {
                                    string[] errLocal = new string[3];
                                    errLocal[0] = "vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                                    errLocal[1] = "invoice record# " + invoiceNumber.ToString() + ",";
                                    errLocal[2] = "subcontract# " + curSubcontractRecordNo + ".";
                                    eh.setErrorWithMsgs((int)enumErrorNumber.eInvoicePaidForSubcontractWithPRFormWithoutContractor, ref errLocal);
                                    return (int)enumErrorNumber.eInvoicePaidForSubcontractWithPRFormWithoutContractor;
                                }
                            }

                            string wString = String.Empty;
                            // Unlike the warning check below, this runs on every row with that
                            // row's job, and a hit is a hard error.
                            if (HasStopPayForExpiredCertificates(vendorNumber, curJobRecordNo, out wString))
                            {
                                eh.SetError((int)enumErrorNumber.eLedgerAccount, wString);
                                return (int)enumErrorNumber.eLedgerAccount;

                            }

                            // vendorNumber is the same for every row, so once one warning has been
                            // added, later rows' jobs are no longer checked for warnings.
                            if (!listOfVendors.Contains(vendorNumber))
                            {
                                if (HasWarningForExpiredCertificates(vendorNumber, curJobRecordNo, out expiredWarningMessage))
                                {
                                    listOfVendors.Add(vendorNumber);
                                    if (warningMessage.Length > 0)
                                        warningMessage += "(#)";
                                    warningMessage += expiredWarningMessage;
                                }
                            }

                            // Validate the discount.
                            if (discountAmount > decimal.Zero )
                            {
                                // The discount posting account is checked only once per call, on
                                // the first row that takes a discount.
                                if (!hasTakenDiscount)
                                {
                                    hasTakenDiscount = true;
                                    // Validating discount taken posting account in the chart of accounts.
                                    if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "LgrAct", mbGlobals.LgrDed(11).ToString(), "recnum"))
                                    {
                                        eh.SetError((int)enumErrorNumber.eLedgerAccount, "Posting account " + mbGlobals.LgrDed(11).ToString() + " for discounts is designated in Ledger Setup but not found in the chart of accounts.");
                                        return (int)enumErrorNumber.eLedgerAccount;
                                    }
                                }

                                // It is not allowed to take a larger discount.
                                if (discountAmount > curDiscAmtAvail)
                                {
                                    // The discount on a row may equal, but not exceed, the
                                    // discount available on the invoice.
                                    string[] errLocal = new string[3];
                                    errLocal[0] = "vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                                    errLocal[1] = "invoice record# " + invoiceNumber.ToString() + ",";
                                    errLocal[2] = "discount available " + MBString.Str_Fmt_Cur(curDiscAmtAvail) + ".";

                                    eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentGreaterDiscountAllowed, ref errLocal);
                                    return (int)enumErrorNumber.ePaymentGreaterDiscountAllowed;
                                }

                                // Warns you when the taken discount is after the discount date.
                                if (MBDate.MbIsDate(discountDate) && MBDate.MbIsDate(postingDate))
                                {
                                    // The difference is discount date minus posting date. For
                                    // example, a discount date of the 10th and a posting date of
                                    // the 12th give -2, which adds a warning but does not stop the
                                    // payment.
                                    DateTime date_work_variable = MBDate.Parse(postingDate);
                                    DateTime date2_work_variable = MBDate.Parse(discountDate);

                                    TimeSpan span = date2_work_variable - date_work_variable;
                                    // The cast truncates toward zero, so a difference of less than
                                    // one whole day counts as 0 and gives no warning.
                                    int elapsedDays = (int)span.TotalDays;
                                    if (elapsedDays < 0)
                                    {
                                        if (warningMessage.Length > 0)
                                            warningMessage += "(#)";
                                        String wrn = "The discount taken is after the discount date for vendor " + vendorNumber.ToString() + " - " + vendorName + ", invoice record# " + invoiceNumber.ToString() + ".";
                                        warningMessage += wrn;
                                    }
                                }
                            }

                            // Linking an AP Payment to an Invalid AP Invoice
                            decimal amountTotal, amountPaidTotal, balanceTotal, setPayTotal;

                            // Get the totals amounts from SCDPAY for the current record
                            Dbs_Scd_Pay_Totals(mbAPIGlobal.GetController().Session.Connection, invoiceNumber, out amountTotal, out amountPaidTotal, out balanceTotal, out setPayTotal);

                            // Get the maximum payment amount allowed for the invoice.
                            decimal ctrlMaxPayment;
                            decimal newPaymentAmount;
                            // A positive amount total from scdpay means part of the invoice
                            // balance is held there, so that balance is taken off the cap.
                            if (amountTotal > decimal.Zero)
                            {
                                // Decrease the invoice balance by the balance total from SCDPAY.
                                decimal workVariable = invoiceBalance - balanceTotal;
                                // The cap limits payment and discount together.
                                newPaymentAmount = paymentAmount + discountAmount;

                                // The Canada edition does not take retention off the cap; other
                                // editions do.
                                if (isCanada)
                                {
                                    ctrlMaxPayment = workVariable;
                                }
                                else
                                {
                                    // Decrease the maximum payment amount by the retention amount.
                                    ctrlMaxPayment = workVariable - curRetentionAmt;
                                }
                            }
                            else
                            {
                                // With no scdpay rows the cap starts from the full invoice
                                // balance.
                                newPaymentAmount = paymentAmount + discountAmount; 
                                if (isCanada)
                                {
                                    // If we have no invoice lines in SCDPAY for current invoice, set the maximum payment amount to
                                    // the invoice balance.
                                    ctrlMaxPayment = invoiceBalance;
                                }
                                else
                                {
                                    // Decrease the maximum payment amount by the retention amount.
                                    ctrlMaxPayment = invoiceBalance - curRetentionAmt;
                                }
                            }

                            // Example for a non-Canada edition: a balance of 1000, retention of
                            // 100 and no scdpay rows give a cap of 900, so paying 850 with a 60
                            // discount (910) is rejected.
                            if (newPaymentAmount > ctrlMaxPayment)
                            {     
                                string[] errLocal = new string[2];
                                errLocal[0] = "See vendor " + vendorNumber.ToString() + " - " + vendorName + ",";
                                errLocal[1] = "invoice record# " + invoiceNumber.ToString() + ".";

                                // When new payment amount is bigger than maximum payment amount, return an error.
                                if (Mod_Gate.GetProductEdition() != ProductEdition.Canada)
                                {
                                    // The two editions report the overflow under different error
                                    // numbers with the same message parts.
                                    eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentsAndDiscountsBlockedByRetention, ref errLocal);
                                    return (int)enumErrorNumber.ePaymentsAndDiscountsBlockedByRetention;
                                }
                                else
                                {
                                    eh.setErrorWithMsgs((int)enumErrorNumber.ePaymentsAndDiscountsBlockedByRetentionB, ref errLocal);
                                    return (int)enumErrorNumber.ePaymentsAndDiscountsBlockedByRetentionB;
                                }
                            }
                            // Only payment amounts are totalled; discounts do not count toward the
                            // positive-total check below.
                            paymentTotal += paymentAmount;
                        }
                        // The row counter advances for empty rows as well, so empty rows are
                        // skipped without ending the loop.
                        curLineRow++;
                    }

                    // Rejects a payment whose lines add up to zero or less. The check runs only
                    // when an apipyl table is present.
                    if (paymentTotal <= decimal.Zero)
                    {
                        // Only the first message slot is used here; it names the vendor.
                        string[] errLine = new string[2];
                        errLine[0] = "vendor " + vendorNumber.ToString() + " - " + vendorName + ".";

                        eh.setErrorWithMsgs((int)enumErrorNumber.eInvalidPayment, ref errLine);
                        return (int)enumErrorNumber.eInvalidPayment;
                    }
                }
            }
            // Runs only after every line on this payment has passed the checks above.
            return defHandler.validateFields(strVerb, eh);
        }

        /// <summary>
        /// Gathers the header values and the filled payment lines, then posts through the
        /// APPayments routine that matches the payment method. The routine's result becomes
        /// ledgerRecord. ledgerGUID is always returned empty.
        /// </summary>
        public int postTrans(Sage.S100C.SQL.Transaction transaction, out decimal ledgerRecord, out string ledgerGUID)
        {
            // Both out values start at their defaults, so a payment method with no case below
            // returns a ledger record of 0.
            ledgerRecord = default(decimal);
            ledgerGUID = String.Empty;

            string payee = baseDH.GetValue("apipay.payee1");
            string addrs1 = baseDH.GetValue("apipay.addrs1");
            string addrs2 = baseDH.GetValue("apipay.addrs2");
            string city = baseDH.GetValue("apipay.ctynme");
            string state = baseDH.GetValue("apipay.state_");
            string zipCode = baseDH.GetValue("apipay.zipcde");
            int paymentMethod = (int)MBString.Str_Num_Val(baseDH.GetValue("apipay.paymth"));
            string pdate = baseDH.GetValue("apipay.trndte");
            string reference = baseDH.GetValue("apipay.trnnum");
            string remark = baseDH.GetValue("apipay.dscrpt");
            decimal vendorRec = MBString.Str_Num_Val(baseDH.GetValue("apipay.vndnum"));
            int period = (int)MBString.Str_Num_Val(baseDH.GetValue("apipay.actper"));
            int curYear = (int)MBString.Str_Num_Val(baseDH.GetValue("apipay.postyr"));
            decimal casha = MBString.Str_Num_Val(baseDH.GetValue("apipay.actnum"));
            decimal ecASubact = MBString.Str_Num_Val(baseDH.GetValue("apipay.subact"));
            string depositDate = baseDH.GetValue("apipay.depdte");

            // rowh is the index of the apipyl table, used with RowHasData's 0-based row index
            // while CurrentLine uses i.
            int rowh = baseDH.findLineTable("apipyl");
            decimal paymentTotal = default(decimal);
            decimal discountTotal = default(decimal);
            List<APInvoiceToPay> invoicesToPay = new List<APInvoiceToPay>();

            for (int i = 1; i <= baseDH.getLinesRowCount("apipyl"); i++)
            {
                if (baseDH.RowHasData(rowh, i - 1))
                {
                    baseDH.CurrentLine = i;
                    decimal invoiceNumber = MBString.Str_Num_Val(baseDH.GetValue("apipyl.invrec"));
                    decimal paymentAmount = MBString.Str_Num_Val(baseDH.GetValue("apipyl.amount"));
                    decimal discountAmount = MBString.Str_Num_Val(baseDH.GetValue("apipyl.dsctkn"));

                    // Both totals include every filled row, whatever its amount.
                    paymentTotal += paymentAmount;
                    discountTotal += discountAmount;

                    APInvoiceToPay invToPay = new APInvoiceToPay()
                    {
                        InvoiceRecordNumber = invoiceNumber,
                        Amount = paymentAmount,
                        DiscountTaken = discountAmount,
                    };
                    invoicesToPay.Add(invToPay);
                }
            }

            // Methods other than the three handled here post nothing.
            switch (paymentMethod)
            {
                case (int)enumPaymentMethod.ePayByCreditCard:
                    // Credit card is the only route that receives the subaccount validated in
                    // validateObj.
                    ledgerRecord = APPayments.Api_Lgr_Pst_Vnd_CreditCard(
                      transaction, pdate, reference, remark, vendorRec, paymentTotal, discountTotal, invoicesToPay,
                      casha, ecASubact, curYear, period, mbAPIGlobal.GetSession().userName,
                      Mod_Gate.GetProductEdition() == ProductEdition.Canada, payee, addrs1, addrs2, city, state, zipCode);
                    break;

                case (int)enumPaymentMethod.ePayByOnlineBanking:
                    // Online banking falls back to the transaction date when no deposit date was
                    // given.
                    if (String.IsNullOrEmpty(depositDate))
                        depositDate = pdate;
                    ledgerRecord = APPayments.Api_Lgr_Pst_Vnd_DirectDeposit(
                        transaction, pdate, reference, remark, vendorRec, paymentTotal, discountTotal, invoicesToPay,
                        casha, curYear, period, string.Empty, mbAPIGlobal.GetSession().userName,
                        Mod_Gate.GetProductEdition() == ProductEdition.Canada, payee, addrs1, addrs2, city, state, zipCode, depositDate);
                    break;

                case (int)enumPaymentMethod.ePayByManualCheck:
                    // For a manual check, the entered payee is used as-is when present; otherwise
                    // the payee and address are rebuilt from stored vendor data.
                    string sPayee = baseDH.GetValue("apipay.payee1");
                    payee = sPayee;
                    // No account ID is set, so the details string always carries an empty field in
                    // this position.
                    string manAcctID = String.Empty;
                    if (String.IsNullOrEmpty(sPayee))
                    {
                        // The default remittance address first, the vendor details after.
                        string Address_Details_From_RmtAddress = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "vndrmt", "rmtnme,rmtad1,rmtad2,rmtcty,rmtzip", vendorRec.ToString(), "recnum");
                        // A non-empty remittance record wins; only when none is returned are the
                        // vendor's own address fields used.
                        if (!String.IsNullOrEmpty(Address_Details_From_RmtAddress))
                        {
                            // The values are taken in the order rmtnme, rmtad1, rmtad2, rmtcty,
                            // rmtzip.
                            sPayee = MBString.Str_Nxt_Stx(ref Address_Details_From_RmtAddress, "\t");
                            addrs1 = MBString.Str_Nxt_Stx(ref Address_Details_From_RmtAddress, "\t");
                            addrs2 = MBString.Str_Nxt_Stx(ref Address_Details_From_RmtAddress, "\t");
                            city = MBString.Str_Nxt_Stx(ref Address_Details_From_RmtAddress, "\t").Trim();
                            // The remittance city can carry the state at its end. For example,
                            // "Springfield, IL" yields "IL"; if MBString accepts it as a US or
                            // Canadian code, state becomes "IL" and the city, with the trailing
                            // comma removed, becomes "Springfield".
                            if (city.Length >= 2)
                            {
                                // Get the value of the last two characters (could be state or a part of the city name)
                                string sState = city.Substring(city.Length - 2);
                                if (MBString.IsUSAddress(sState) || MBString.IsCanadaAddress(sState))
                                {
                                    state = sState;
                                    city = city.Substring(0, city.Length - 2).Trim();
                                    if (city.EndsWith(","))
                                    {
                                        city = city.Substring(0, city.Length - 1).Trim();
                                    }
                                }
                                else
                                {
                                    // When the last two characters are not accepted as a state
                                    // code, the whole text stays as the city and state is cleared.
                                    state = String.Empty;
                                }
                            }
                            else
                            {
                                state = String.Empty;
                            }
                            // The zip code is read last because rmtzip comes last in the column
                            // list.
                            zipCode = MBString.Str_Nxt_Stx(ref Address_Details_From_RmtAddress, "\t");
                        }
                        else
                        {
                            // Use database vendor for information.
                            string Address_Details = MiddleMan.GetField(transaction, "actpay", "vndnme,addrs1,addrs2,ctynme,state_,zipcde", vendorRec.ToString(), "recnum");
                            // This fallback reads actpay through the posting transaction rather
                            // than the session connection.
                            sPayee = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                            addrs1 = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                            addrs2 = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                            city = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                            state = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                            zipCode = MBString.Str_Nxt_Stx(ref Address_Details, "\t");
                        }
                        payee = sPayee;
                    }
                    // The string holds six tab-separated header values (reference, payment total,
                    // discount total, vendor, payee, account ID) followed by one tab-terminated
                    // entry per invoice.
                    string paymentDetails = reference + "\t" + paymentTotal.ToString() + "\t" +
                                            discountTotal.ToString() + "\t" + vendorRec.ToString() +
                                            "\t" + sPayee + "\t" + manAcctID + "\t";
                    foreach (APInvoiceToPay payment in invoicesToPay)
                    {
                        // Each entry is invoice, amount and discount separated by CHR165. Lines
                        // whose amount is zero or less are left out even if they carry a discount,
                        // though their discount is still part of discountTotal.
                        if (payment.Amount > decimal.Zero)
                            paymentDetails += payment.InvoiceRecordNumber.ToString() + MBString.CHR165 + payment.Amount.ToString() + MBString.CHR165 + payment.DiscountTaken.ToString() + "\t";
                    }
                    ledgerRecord = APPayments.Api_Lgr_Pst_Vnd_Chk(
                        transaction, paymentDetails, remark, pdate, casha, period, curYear,
                        mbAPIGlobal.GetSession().userName,
                        Mod_Gate.GetProductEdition() == ProductEdition.Canada, payee, addrs1, addrs2, city, state, zipCode);

                    break;
            }
            // Always returns 0; failure is reported only through whatever the posting routines
            // themselves do.
            return 0;
        }
        /// <summary>
        /// Looks up lgrtrn.lgrrec for the recnum returned by postTrans and passes it to
        /// MiddleMan.IsUpdatedField for the apipay row whose recnum matches the header. The result
        /// of that call is not checked, so the method always returns eSuccess with an empty
        /// message.
        /// </summary>
        public enumErrorNumber postCalcs(Sage.S100C.SQL.Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
        {
            enumErrorNumber errorNr = enumErrorNumber.eSuccess;
            errorMessage = String.Empty;

            decimal ledgerRec = MBString.Str_Num_Val(MiddleMan.GetField(transaction, "lgrtrn", "lgrrec", ledgerRecord.ToString(), "recnum"));
            decimal recNum = MBString.Str_Num_Val(baseDH.GetValue("apipay.recnum"));

            MiddleMan.IsUpdatedField(transaction, "apipay", "lgrrec", ledgerRec.ToString(), recNum.ToString(), "recnum", false);

            return errorNr;
        }

        /// <summary>
        /// Asks VendorCertificates for warning-level expired-certificate text for the vendor and
        /// job, and reports true when any text comes back. The text is flattened to one line for
        /// use inside the combined warning.
        /// </summary>
        private bool HasWarningForExpiredCertificates(decimal vendorNumber, decimal jobNumber, out string WrnLst)
        {
            bool foundCertificateProblems = false;
            string certMsg = VendorCertificates.GetMessageForExpiredVendorCertificates(mbAPIGlobal.GetController().Session.Connection, vendorNumber, jobNumber, true, false);
            if (certMsg.Length > 0)
            {
                foundCertificateProblems = true;
                // Replacement order matters: double line breaks become a space first, so they do
                // not turn into ", , ". For example, "A\r\nB\r\n" becomes "A, B, ", then "A, B,"
                // after Trim, then "A, B".
                WrnLst = certMsg.Replace("\r\n\r\n", " ").Replace("\r\n", ", ").Replace("\t", " ").Trim().TrimEnd(',');
            }
            else
                WrnLst = String.Empty;

            return foundCertificateProblems;
        }
            
        /// <summary>
        /// Uses the same lookup and flattening as the warning check but with the two flags swapped,
        /// so a non-empty result here is treated by validateFields as a blocking error.
        /// </summary>
        private bool HasStopPayForExpiredCertificates(decimal vendorNumber, decimal jobNumber, out string WrnLst)
        {
            bool foundCertificateProblems = false;
            string certMsg = VendorCertificates.GetMessageForExpiredVendorCertificates(mbAPIGlobal.GetController().Session.Connection, vendorNumber, jobNumber, false, true);
            if (certMsg.Length > 0)
            {
                foundCertificateProblems = true;
                WrnLst = certMsg.Replace("\r\n\r\n", " ").Replace("\r\n", ", ").Replace("\t", " ").Trim().TrimEnd(',');
            }
            else
                WrnLst = String.Empty;

            return foundCertificateProblems;

        }
    
        /// <summary>
        /// Sums four columns across all scdpay rows whose recnum equals the invoice record number.
        /// With no matching rows, all four totals stay zero, and validateFields then caps payment
        /// from the invoice balance alone.
        /// </summary>
        private void Dbs_Scd_Pay_Totals(Sage.S100C.SQL.Connection connection, decimal curInvRecNum, out decimal curAmountTotal, out decimal curAmtPadTotal, out decimal curBalnceTotal, out decimal curSetPayTotal)
        {
            string[] rows = new string[5];
            curAmountTotal = default(decimal);
            curAmtPadTotal = default(decimal);
            curBalnceTotal = default(decimal);
            curSetPayTotal = default(decimal);

            string Fields = "amount, amtpad, balnce, setpay";
            // The record number is inserted into the query text directly as a decimal string.
            string SELECT = "Select " + Fields + " from scdpay where recnum = " + curInvRecNum.ToString();


            DataAccess.RowData rowData = connection.ReadData(SELECT);
            List<String> fielddata = rowData.GetFieldData();
            foreach (String item in fielddata)
            {
                // Each row's text is split by MBString.ConvertToStringArray, and positions 1 to 4
                // are added to the amount, amtpad, balnce and setpay totals in that order.
                rows = MBString.ConvertToStringArray(item);
                curAmountTotal = curAmountTotal + MBString.Str_Num_Val(rows[1]);
                curAmtPadTotal = curAmtPadTotal + MBString.Str_Num_Val(rows[2]);
                curBalnceTotal = curBalnceTotal + MBString.Str_Num_Val(rows[3]);
                curSetPayTotal = curSetPayTotal + MBString.Str_Num_Val(rows[4]);
            }
        }

        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool publishData()
        {
            return false;
        }
    }
}
