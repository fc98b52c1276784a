/*
 * Validates, totals and posts one accounts-payable invoice held in baseDH. It reads header fields
 * named "acpinv.*" and the line tables "apivln", "jobcst", "eqpcst" and "scdpay". validateObj runs
 * the default checks and then the header checks, and its purchase order and subcontract lookups
 * fill PORec, POBal, SubconRec and RetRte. calculateFields reads those fields. It rewrites line
 * and header totals and fills Igd, curInvOffSet, strOffSetAct, inventoryLineValuation and, through
 * Vfy_Pch, apInvoiceLines. postTrans and postCalcs then post from that saved state, so one
 * instance has to carry the invoice through validation, calculation and posting in that order. If
 * a step is skipped, the later step sees zeros or empty values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.NumberUtilities;
using Str = Sage.VELNENIX.StringUtilities.MBString;
namespace Sage.VELNENIX.API {
    /// <summary>
    /// Implements both handler interfaces over one shared data handler. The private fields below
    /// are the only channel between the public steps: each public method reads what an earlier one
    /// stored on this instance.
    /// </summary>
    class APInvoiceHandler : MBObjStateHandler, GLObjStateHandler {
        /// <summary>
        /// The record under edit. Header fields are read through names such as "acpinv.invttl".
        /// Line fields are read for the row last assigned to CurrentLine, which is 1-based, while
        /// RowHasData takes a 0-based row index.
        /// </summary>
        mbAPIDataHandler baseDH;
        /// <summary>
        /// Default handler. validateObj calls it first and stops on any nonzero result.
        /// validateFields calls it last, only when none of its own checks failed.
        /// </summary>
        MBObjStateHandler defHandler;
        mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        /// <summary>
        /// PORec is the purchase order record number found by Fnd_Ord. POBal is that order's pchbal
        /// value. RetRte is the retention percentage read from the subcontract. SubconRec is the
        /// subcontract record number. All of them stay 0 until validateObj has run on this
        /// instance.
        /// </summary>
        decimal POBal, TaxDist, RetRte, PORec, SubconRec;
        /// <summary>
        /// Reset to empty at the start of each calculateFields run and passed by reference into
        /// GL.Lgr_Vfy_Prt for every nonzero-quantity line. postCalcs later hands the resulting text
        /// to the inventory movement and history calls.
        /// </summary>
        string Igd = string.Empty;
        /// <summary>
        /// Keyed by the 1-based apivln row number. Holds the curJobCost value for lines posted to
        /// the job cost inventory account with a negative quantity. postTrans uses it in place of
        /// that line's extended total.
        /// </summary>
        Dictionary<int, decimal> inventoryLineValuation = new Dictionary<int, decimal>();
        /// <summary>
        /// Running sum, for those same negative inventory lines, of extended total minus
        /// curJobCost. A nonzero sum becomes an extra "Inventory Offset" row in postTrans.
        /// </summary>
        decimal curInvOffSet = 0;
        /// <summary>
        /// Filled by reference from GL.Lgr_Inv_Method in calculateFields. A nonzero offset with a
        /// zero-valued account here stops calculateFields with 14320.
        /// </summary>
        string strOffSetAct = string.Empty;
        /// <summary>
        /// Snapshot of the invoice rows built by Vfy_Pch. SavePOLines looks up each purchase order
        /// line in it by RowNumber, so it is only filled when Vfy_Pch ran with a PORec above 0.
        /// </summary>
        List<APInvoiceLine> apInvoiceLines = new List<APInvoiceLine>();

        static APInvoiceHandler() {
            mbAPIGlobal mbgl = new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first assignment takes effect. Later calls are ignored while baseDH is
        /// non-null, so one handler instance stays bound to one record.
        /// </summary>
        public void setbase(mbAPIDataHandler dh) {
            if (baseDH == null)
                baseDH = dh;
        }
        /// <summary>
        /// Same rule as setbase: once set, the default handler cannot be replaced.
        /// </summary>
        public void setdef(MBObjStateHandler def) {
            if (defHandler == null)
                defHandler = def;
        }

        /// <summary>
        /// Recomputes totals on baseDH, then runs the checks in a fixed order. Each failure passes
        /// its code to SetError and returns that same code, and the first failure stops the rest.
        /// Warnings only accumulate. At the end, any warning text either blocks the call or has to
        /// be confirmed through acpinv.apinte, depending on verb. Several later checks read back
        /// the values this method wrote earlier, such as invbal and retain.
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler eh) {
            string txtLn = string.Empty;
            decimal retVal = 0, curExt = 0, curTup = 0, curDis = 0;
            string txtActs = string.Empty;
            string txtAct = string.Empty;
            string txtMnths = string.Empty;
            decimal curAmt = 0;
            decimal curPad = 0;
            decimal curNet = 0;
            decimal curTupp = 0;
            decimal curMchtyn = 0;
            string strBalTot = string.Empty;
            string strBallow = string.Empty;

            // obj is 0-based and data handler is 1-based
            mbAPIDataHandler pAPIDataHandler = baseDH;

            bool boolHasSalesTax = false;
            decimal curSalesTax = 0;

            // First pass over every apivln row, with or without data. It writes each extended
            // total back and sums the totals. For example, linqty 3 and linprc 12.50 give extttl
            // 37.50, which is added to curTup.
            for (int i = 1; i <= pAPIDataHandler.getLinesRowCount("apivln"); i++) {
                pAPIDataHandler.CurrentLine = i;
                curExt = (Str.Str_Num_Val(pAPIDataHandler.GetValue("apivln.linqty")) * Str.Str_Num_Val(pAPIDataHandler.GetValue("apivln.linprc")));
                pAPIDataHandler.PutValue("apivln.extttl", Str.Str_Fmt_Cur(curExt));

                // While we are here, see if sales tax exists anywhere in the lines
                string strApivlnPrtdsc = pAPIDataHandler.GetValue("apivln.prtdsc");

                // Only the first line whose description contains "SALES TAX" in any letter case
                // sets curSalesTax, and later matches are ignored. That line's amount still counts
                // in curTup as well.
                if ((strApivlnPrtdsc.ToUpper().IndexOf("SALES TAX") > -1)
                        && (!boolHasSalesTax)) {
                    boolHasSalesTax = true;
                    curSalesTax = Str.Str_Num_Val(pAPIDataHandler.GetValue("apivln.extttl"));
                }

                curTup += Str.Str_Num_Val(pAPIDataHandler.GetValue("apivln.extttl"));
            }
            // Invoice amount is the line total minus the workers' compensation deduction. For
            // example, lines summing to 1080 with cmpamt 50 give curAmt 1030.
            curAmt = curTup - Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.cmpamt"));
            // The retention and balance block runs only when the product edition value is 0.
            // Outside it, curMchtyn stays 0 and invbal is not rewritten here.
            if ((int)Mod_Gate.GetProductEdition() == 0) {
                string strRetVal = pAPIDataHandler.GetValue("acpinv.retain");
                // Retention is computed only when a subcontract supplied a rate and the caller
                // left retain empty. A value the caller sent is kept. For example, curAmt 1030 at
                // RetRte 10 gives 103.00, rounded to 2 places.
                if (RetRte > 0 && strRetVal == string.Empty) {
                    retVal = MBNumber.Rnd_Num((((curAmt) * RetRte) / 100), 2);
                    pAPIDataHandler.PutValue("acpinv.retain", Str.Str_Fmt_Cur(retVal));
                } else {
                    retVal = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.retain"));
                }

                curDis = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.dsctkn"));
                curTupp = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.amtpad"));
                // curMchtyn is the balance before retention and curNet the balance after it. For
                // example, curAmt 1030, dsctkn 20, amtpad 100 and retain 103 give invbal 910 and
                // invnet 807.
                curPad = (curDis + curTupp);
                curMchtyn = curAmt - curPad;
                curNet = curAmt - curPad - retVal;
                pAPIDataHandler.PutValue("acpinv.invttl", Str.Str_Fmt_Cur(curAmt));
                string strPadVal = pAPIDataHandler.GetValue("acpinv.status");
                // Status "4" writes the full invoice total as paid and clears the discount,
                // retention and balance fields. Any other status writes balance and net and clears
                // the paid fields. dsctkn is cleared in both branches, after its value was already
                // used above.
                if (strPadVal == "4") {
                    pAPIDataHandler.PutValue("acpinv.amtpad", Str.Str_Fmt_Cur(curAmt));
                    pAPIDataHandler.PutValue("acpinv.ttlpad", Str.Str_Fmt_Cur(curAmt));
                    pAPIDataHandler.PutValue("acpinv.dscavl", "");
                    pAPIDataHandler.PutValue("acpinv.dsctkn", "");
                    pAPIDataHandler.PutValue("acpinv.setpay", "");
                    pAPIDataHandler.PutValue("acpinv.retain", "");
                    pAPIDataHandler.PutValue("acpinv.invbal", "");
                    pAPIDataHandler.PutValue("acpinv.invnet", "");
                } else {
                    pAPIDataHandler.PutValue("acpinv.invbal", Str.Str_Fmt_Cur(curMchtyn));
                    pAPIDataHandler.PutValue("acpinv.invnet", Str.Str_Fmt_Cur(curNet));
                    pAPIDataHandler.PutValue("acpinv.amtpad", "");
                    pAPIDataHandler.PutValue("acpinv.ttlpad", "");
                    pAPIDataHandler.PutValue("acpinv.dsctkn", "");
                }
            }

            string PO = pAPIDataHandler.GetValue("acpinv.pchord");
            string strMsg = string.Empty;
            string warningMsg = string.Empty;

            // The purchase order overage check applies only when the invoice names an order and
            // the invoiced amount, excluding the first sales tax line, exceeds POBal. For example,
            // curAmt 1030 with sales tax 80 gives 950 against the balance.
            if (PO.Length > 0) {
                decimal invoicedTotal = curAmt - curSalesTax;

                if (invoicedTotal > POBal) {
                    string strJob = string.Empty;
                    string strPhase = string.Empty;
                    decimal curJob = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.jobnum"));

                    // Job and phase texts are built only for messages and only when a job is set.
                    // Otherwise both stay empty, and InvoiceAmountOverPO shows the phase as "0 -
                    // None".
                    if (curJob > 0) {
                        strJob = curJob.ToString() + " - " + MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "shtnme", curJob.ToString(),
                            "recnum");
                        decimal curPhas = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.phsnum"));
                            System.Collections.Generic.Dictionary<string, string> lstPhase = new System.Collections.Generic.Dictionary<string, string>();
                            lstPhase.Add("recnum", curJob.ToString());
                            lstPhase.Add("phsnum", curPhas.ToString());
                        strPhase = curPhas.ToString() + " - " + MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "jobphs", "phsnme", lstPhase);
                    }

                    // A true result is a hard failure (14335). A false result may still carry
                    // text, which becomes a warning.
                    if (InvoiceAmountOverPO(Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.vndnum")),
                                            invoicedTotal,
                                            PORec,
                                            POBal,
                                            strJob,
                                            strPhase,
                                            out strMsg,
                                            out warningMsg)) {
                        eh.SetError(14335, strMsg);
                        return 14335;
                    }

                    if (warningMsg.Length > 0)
                        eh.SetWarning(999, warningMsg);
                }
            }

            // Checked after the purchase order test, so an over-PO failure is reported before a
            // zero amount is.
            if (curAmt == 0) {
                eh.SetError(14300);
                return 14300;
            }

            // In edition 0, a positive balance needs non-negative discount, retention, set-to-pay
            // and use tax (else 14345). A negative balance needs none of them positive (else
            // 14303).
            if (Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.invbal")) > 0) {
                if (Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.dscavl")) < 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.retain")) < 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.setpay")) < 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.usettl")) < 0) {
                    if ((int)Mod_Gate.GetProductEdition() == 0) {
                        eh.SetError(14345);
                        return 14345;
                    }
                }
            }
            if (Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.invbal")) < 0) {
                if (Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.dscavl")) > 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.retain")) > 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.setpay")) > 0 || Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.usettl")) > 0) {
                    if ((int)Mod_Gate.GetProductEdition() == 0) {
                        eh.SetError(14303);
                        return 14303;
                    }
                }

            }
            // Discount available is taken as an absolute value, while retention and set-to-pay are
            // taken as signed values. For example, invbal 910 with dscavl 20, retain 103 and
            // setpay 800 gives 923, which exceeds 910 and fails with 14304 in edition 0.
            decimal allocatedAmount = Math.Abs(Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.dscavl")))
                                      + Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.retain"))
                                      + Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.setpay"));

            if (allocatedAmount > Math.Abs(Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.invbal"))))
                if ((int)Mod_Gate.GetProductEdition() == 0) {
                    eh.SetError(14304);
                    return 14304;
                }

            // strOffSetAct is cleared before the by-reference call so a stale account cannot
            // survive. The dictionary is cleared so that repeated runs do not call Add with keys
            // left from an earlier run.
            strOffSetAct = string.Empty;
            int LineInvVal = GL.Lgr_Inv_Method(mbAPIGlobal.GetController().Session.Connection, ref strOffSetAct);
            inventoryLineValuation.Clear();

            if (!mbAPIGlobal.Lgr_Part_Qty_Validation(mbAPIGlobal.GetController().Session.Connection, pAPIDataHandler, (int)JournalSource.AccountsPayableInvoice, LineInvVal, out warningMsg)) {
                eh.SetError(14201, warningMsg);
                return 14201;
            }

            decimal curPaysTtl = 0;
            decimal curPadsTtl = 0;
            decimal curSetpayTotal = 0;

            // Sums the scdpay lines of the current record. The payee checks below run only when
            // some payee amount is positive.
            Secondary_Payees_Totals(ref curPaysTtl, ref curPadsTtl, ref curSetpayTotal);

            if (curPaysTtl > 0) {
                // For example, curMchtyn 910 and payee balances of 300 leave 610. Subtracting
                // dscavl 20 and retain 103 gives curAvlToPay 487. A setpay of 800 minus payee
                // setpay of 200 leaves 600, which exceeds 487 and fails with 14354 in edition 0.
                decimal curAvlPays = curMchtyn - curPadsTtl;
                decimal curAvlSetPay = Str.Str_Num_Val(baseDH.GetValue("acpinv.setpay")) - curSetpayTotal;
                decimal curAvlToPay = curAvlPays - Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.dscavl")) - Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.retain"));

                if (curPaysTtl > curAmt) {
                    eh.SetError(14352);
                    return 14352;
                }

                // curMchtyn is only computed inside the edition-0 block. Elsewhere it is 0, so
                // this test compares the payee balance total with 0.
                if (curPadsTtl > curMchtyn) {
                    eh.SetError(14353);
                    return 14353;
                }

                if (curAvlSetPay > curAvlToPay)
                    if ((int)Mod_Gate.GetProductEdition() == 0) {
                        eh.SetError(14354);
                        return 14354;
                    }
            }

            List<string> Ser_Num_List = new List<string>();
            // Ten totals indexed by the cost type read from each line's LgrAct record. usedActs
            // collects accounts seen with cost type 0 and a nonzero amount, for the
            // blocked-account check after the loop.
            decimal[] arrActtyp = new decimal[10];
            List<decimal> usedActs = new List<decimal>();
            decimal TotExt = 0;
            int Non_Blnk_Ln = 0;       // Number of Non-Blank Lines
            decimal curTtlOfLns = 0;   // Total of lines with an account or where extended total was not 0
            Igd = string.Empty;

            // One-element arrays passed to GL.Lgr_Vfy_Prt on every line and shared across all
            // lines of this run.
            decimal[] curSscst = new decimal[1];
            decimal[] curSsqty = new decimal[1];
            decimal[] curSsext = new decimal[1];
            // The offset and every cost total restart at 0 on each run, so totals from an earlier
            // call never carry over.
            curInvOffSet = 0;
            decimal curJCAmtTtl = 0;
            decimal curJCExtTtl = 0;
            decimal curJCQtyTtl = 0;
            decimal curECAmtTtl = 0;
            decimal curECExtTtl = 0;
            decimal curJCSsAmtTttl = 0;
            decimal curJCSsExtTttl = 0;
            decimal curEcSsAmtTttl = 0;
            decimal curEcSsExtTttl = 0;
            decimal invValTtl = 0;
            decimal invValTax = 0;

            // Second pass: only tables named apivln (in any case) and only rows holding data. kk
            // is the 1-based row, and kk - 1 is the 0-based index RowHasData expects.
            for (int i = 0; i <= baseDH.LinesTableCount - 1; i++) {
                // Verify totals for each line
                if (baseDH.get_LinesTableName(i).ToLower() == "apivln") {
                    for (int kk = 1; kk <= baseDH.get_LinesRowCount(i); kk++) {
                        if (baseDH.RowHasData(i, kk - 1)) {
                            baseDH.CurrentLine = kk;

                            decimal curPart = Str.Str_Num_Val(baseDH.GetValue("apivln.prtnum"));
                            decimal curQty = Str.Str_Num_Val(baseDH.GetValue("apivln.linqty"));
                            decimal curAct = Str.Str_Num_Val(baseDH.GetValue("apivln.actnum"));

                            // The lookup returns "acttyp<TAB>csttyp". Each Str_Nxt_Stx call takes
                            // the next tab-separated token from txtMnths, so the order of these
                            // two reads matters.
                            txtMnths = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "LgrAct", "acttyp,csttyp", curAct.ToString(), "recnum");
                            int curActTyp = (int)Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtMnths, "\t"));

                            // Now figure the amounts for each cost type.
                            int index = (int)Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtMnths, "\t"));

                            decimal curInvLoc = 0;
                            decimal curRetLoc = 0;
                            decimal curJobCost = 0;
                            decimal curCost = 0;
                            decimal curLinAdj = 0;

                            // The same invloc field feeds curInvLoc for negative quantities and
                            // curRetLoc otherwise. The serial uniqueness test below therefore
                            // applies only to non-negative lines that name a location.
                            if (curQty < 0) {
                                curInvLoc = Str.Str_Num_Val(baseDH.GetValue("apivln.invloc"));
                            } else {
                                curRetLoc = Str.Str_Num_Val(baseDH.GetValue("apivln.invloc"));
                            }

                            // TotExt holds just this line's unit price, because it is reset on
                            // every row before being passed on.
                            TotExt = 0;

                            TotExt = TotExt + Str.Str_Num_Val(baseDH.GetValue("apivln.linprc"));

                            decimal invLine_amount = Str.Str_Num_Val(baseDH.GetValue("apivln.extttl"));

                            string serial = baseDH.GetValue("apivln.sernum");

                            // A line counts as non-blank when it has an account or a nonzero
                            // amount. Non_Blnk_Ln also serves as the position passed to the serial
                            // uniqueness check.
                            if ((curAct > 0) || (Math.Abs(invLine_amount) > 0)) {
                                Non_Blnk_Ln = Non_Blnk_Ln + 1;
                                curTtlOfLns = curTtlOfLns + invLine_amount;
                            }

                            // Only nonzero quantities are verified. curQty, serial, Igd,
                            // curJobCost, curCost and curAmt go by reference, so the later uses of
                            // curAmt (the referenced-invoice query and the use tax split) see its
                            // value after these calls. The row passed for messages is kk + 1.
                            if (curQty != 0) {
                                string strError = string.Empty;

                                if (GL.Lgr_Vfy_Prt(mbAPIGlobal.GetController().Session.Connection, true, LedgerProps.LgrDed, (int)JournalSource.AccountsPayableInvoice, 0, curPart, curAct, curInvLoc, curRetLoc, ref curQty, ref serial, ref Igd,
                                    kk + 1, TotExt, ref curJobCost, ref curCost, ref curAmt,
                                    false, curSscst, curSsqty, curSsext, LineInvVal, ref invValTtl, ref invValTax, out strError) != 0) {
                                    eh.SetError(14201, strError);
                                    return 14201;
                                }

                                // Ser_Num_List is shared by reference across lines, so a serial
                                // number repeated on two lines of one invoice can be detected.
                                if ((curInvLoc == 0) && (curRetLoc > 0) && (curPart > 0) && serial.Length > 0 && curQty > 0)
                                    if (!GL.Lgr_Vfy_Is_Unique_Serial_Number(true, out strError, Non_Blnk_Ln, curPart, serial, ref Ser_Num_List)) {
                                        eh.SetError(14319, strError);
                                        return 14319;
                                    }
                            }

                            // For a negative-quantity line on the job cost inventory account, the
                            // cost totals use curJobCost and the difference goes to the offset.
                            // For example, extttl -500 with curJobCost -450 adds -50 to
                            // curInvOffSet and stores -450 for row kk.
                            if (curAct == LedgerProps.LgrDed[(int)GLDistribution.JobCostInventory] && curQty < 0) {
                                curInvOffSet += invLine_amount - curJobCost;
                                invLine_amount = curJobCost;
                                inventoryLineValuation.Add(kk, curJobCost);

                            }

                            // Only account types 3, 13 and 14 feed totals. curLinAdj is never
                            // changed from 0 in this method, so each term reduces to the line
                            // amount. For example, type-3 lines of 400 and -100 give curJCAmtTtl
                            // 300 and curJCExtTtl 500.
                            switch (curActTyp) {
                                case 3:
                                    curJCAmtTtl += invLine_amount - curLinAdj;
                                    curJCExtTtl += Math.Abs(invLine_amount) + Math.Abs(curLinAdj);
                                    curJCQtyTtl += invLine_amount - curLinAdj;
                                    curJCSsAmtTttl += (-curJobCost + curCost);
                                    arrActtyp[index] += invLine_amount - curLinAdj;

                                    if (index == 0 && (invLine_amount != 0 || curLinAdj != 0) && !usedActs.Contains(curAct)) {
                                        usedActs.Add(curAct);
                                    }

                                    break;

                                // Type 13 adds to the same job cost amount and extended totals as
                                // type 3, but keeps its own subtotal in curJCSsExtTttl instead of
                                // curJCQtyTtl.
                                case 13:
                                    curJCAmtTtl += invLine_amount - curLinAdj;
                                    curJCExtTtl += Math.Abs(invLine_amount) + Math.Abs(curLinAdj);
                                    curJCSsExtTttl += invLine_amount - curLinAdj;
                                    curEcSsAmtTttl += -curJobCost + curCost;
                                    arrActtyp[index] += invLine_amount - curLinAdj;


                                    if (index == 0 && (invLine_amount != 0 || curLinAdj != 0) && !usedActs.Contains(curAct)) {
                                        usedActs.Add(curAct);
                                    }
                                    break;

                                // Type 14 feeds only the equipment totals and is not entered in
                                // arrActtyp or usedActs.
                                case 14:
                                    curECAmtTtl = curECAmtTtl + invLine_amount - curLinAdj;
                                    curECExtTtl = curECExtTtl + Math.Abs(invLine_amount) + Math.Abs(curLinAdj);
                                    curEcSsExtTttl = curEcSsExtTttl - curJobCost + curCost;
                                    break;
                            }
                        }
                    }
                }
            }

            // validate to see if any of the accounts used are blocked and unassigned
            if (mbAPIGlobal.BlockedAccountUnassignedCostType(mbAPIGlobal.GetController().Session.Connection, arrActtyp, usedActs, out warningMsg)) {
                eh.SetError(14305, warningMsg);
                return 14305;
            }

            // An offset needs an account to post to, and postTrans writes strOffSetAct as that
            // account.
            if (curInvOffSet != 0 && Str.Str_Num_Val(strOffSetAct) == 0) {
                eh.SetError(14320);
                return 14320;
            }

            // be sure Worker's Compensation Deduction account number refers to an existing LgrAct record
            if (Math.Abs(Str.Str_Num_Val(baseDH.GetValue("acpinv.cmpamt"))) > 0) {
                // The account checked is the workers' compensation entry of LedgerProps.LgrDed,
                // the same account postTrans uses for the deduction row.
                if (!(MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "LgrAct", LedgerProps.LgrDed[(int)GLDistribution.WorkersCompensationAccount].ToString(), "recnum"))) {
                    warningMsg = "Posting account " + (LedgerProps.LgrDed[(int)GLDistribution.WorkersCompensationAccount].ToString()).Trim() + " is designated in Ledger Setup but not found in the chart of accounts.";
                    eh.SetError(14201, warningMsg);
                    return 14201;
                }
            }

            // Check if the referenced invoice or credit of the credit/debit memo exists and its balance is sufficient.
            string refnum = baseDH.GetValue("acpinv.refnum");
            // Looks up an open invoice of the same vendor whose number matches the reference,
            // upper-cased and padded to 20 with quotes doubled, and whose balance has the opposite
            // sign and covers this amount. For example, curAmt 200 requires InvBal < -200, and
            // curAmt -150 requires InvBal > 150.
            if (refnum.Length > 0) {
                refnum = MBString.Str_Pad_Wrd(refnum.ToUpper(), 20);
                txtActs = "Select recnum,actper,postyr,invbal From AcpInv Where VndNum = " + Str.Str_Num_Val(baseDH.GetValue("acpinv.vndnum")) + " And UCase$(InvNum) = '" + refnum.Replace("'", "''") + " ' And Status < 4";

                if (curAmt > 0) {
                    txtActs += " And InvBal < " + (-curAmt);
                } else {
                    txtActs += " And InvBal > " + (-curAmt);
                }

                string[] strAcp = new string[2];

                RowData l_row = mbAPIGlobal.GetController().Session.Connection.ReadData(txtActs);

                // Only the first returned row is used. The converted array is read from index 1:
                // recnum, actper, postyr and invbal sit at 1 to 4.
                List<string> data = l_row.GetFieldData();
                bool isVal = false;
                int stYr = 0, stPer = 0;
                if (data.Count > 0) {
                    strAcp = MBString.ConvertToStringArray(data[0]);

                    stPer = (int)MBString.Str_Num_Val(strAcp[2]);
                    stYr = (int)MBString.Str_Num_Val(strAcp[3]);
                    decimal invNum = MBString.Str_Num_Val(strAcp[1]);
                    decimal invBalTot = MBString.Str_Num_Val(strAcp[4]);
                    decimal curAmountTotal = 0;
                    decimal curAmtPadTotal = 0;
                    decimal curBalnceTotal = 0;
                    decimal curSetPayTotal = 0;

                    // The referenced record's secondary payee balances are removed before the
                    // amount test is repeated. For example, invbal -300 less payee balances of
                    // -120 leaves -180, which does not cover curAmt 200, so only the warning below
                    // results.
                    this.Dbs_Scd_Pay_Totals(mbAPIGlobal.GetController().Session.Connection, invNum, ref curAmountTotal, ref curAmtPadTotal, ref curBalnceTotal, ref curSetPayTotal);

                    decimal invBalCrMemoTot = invBalTot - curBalnceTotal;

                    if (curAmt > 0) {
                        if (invBalCrMemoTot <= -curAmt) {
                            isVal = true;
                        }
                    } else {
                        if (invBalCrMemoTot >= -curAmt) {
                            isVal = true;
                        }
                    }
                }

                if (isVal) {
                    int stFscYr = (int)MBString.Str_Num_Val(baseDH.GetValue("acpinv.postyr"));
                    int stFscPer = (int)MBString.Str_Num_Val(baseDH.GetValue("acpinv.actper"));

                    // Compares year first, then period. For example, a referenced record in year Y
                    // period 6 and this invoice in year Y period 4 fail with 14306, while any
                    // later year passes.
                    if (stFscYr < stYr || (stFscYr == stYr && stFscPer < stPer)) {
                        string strCompPd = PeriodHelper.GetCalendarMonthAndYearForPeriod(mbAPIGlobal.GetController().Session.Connection, stYr, stPer);
                        string strCmpPrd = PeriodHelper.GetCalendarMonthAndYearForPeriod(mbAPIGlobal.GetController().Session.Connection, stFscYr, stFscPer);
                        warningMsg = " You selected " + strCmpPrd + " for posting this record, but the referenced invoice/credit is posted to " + strCompPd;
                        warningMsg = warningMsg + ". The selected period must be " + strCompPd + " or later.";
                        eh.SetError(14306, warningMsg);
                        return 14306;
                    }
                } else {
                    // A missing or too-small reference is only a warning, so the invoice can still
                    // be saved.
                    eh.SetWarning(999, "Referenced invoice/credit not found, not open, or remaining balance is too small.");
                }
            }

            int InvStat = (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.status"));

            string warnMsg = string.Empty;
            // The cost, equipment, budget, purchase order and use tax checks are skipped for
            // status InvoiceStatus.Paid. Vfy_Pch is then not called either, so apInvoiceLines is
            // not rebuilt.
            if (InvStat != (int)InvoiceStatus.Paid) {
                // A positive return is itself the error code passed on. warnMsg carries separate
                // non-blocking text.
                int costError = mbAPIGlobal.Lgr_Vfy_Cst(mbAPIGlobal.GetController().Session.Connection, pAPIDataHandler, curJCAmtTtl, curJCExtTtl, curJCQtyTtl,
                    arrActtyp, out warningMsg, out warnMsg);
                if (costError > 0) {
                    eh.SetError(costError, warningMsg);
                    return costError;
                }

                if (warnMsg.Length > 0)
                    eh.SetWarning(999, warnMsg);

                int equipmentError = mbAPIGlobal.Lgr_Vfy_Eqc(mbAPIGlobal.GetController().Session.Connection, pAPIDataHandler, curECAmtTtl, curECExtTtl, out warnMsg);
                if (equipmentError > 0) {
                    eh.SetError(equipmentError);
                    return equipmentError;
                }

                if (warnMsg.Length > 0)
                    eh.SetWarning(999, warnMsg);

                if (!mbAPIGlobal.BudgetIsVerified(mbAPIGlobal.GetController().Session.Connection, pAPIDataHandler, out warningMsg, out warnMsg, false)) {
                    eh.SetError(14327, warningMsg);
                    return 14327;
                }

                if (warnMsg.Length > 0)
                    eh.SetWarning(999, warnMsg);

                // Fct 1 turns on the quantity-versus-balance checks. This call also rebuilds
                // apInvoiceLines, which SavePOLines uses at posting time.
                int purchaseError = Vfy_Pch(mbAPIGlobal.GetController().Session.Connection, 1, out warningMsg, out warnMsg);
                if (purchaseError > 0) {
                    eh.SetError(purchaseError, warningMsg);
                    return purchaseError;
                }

                if (warnMsg.Length > 0)
                    eh.SetWarning(999, warnMsg);

                decimal curUseTax = Str.Str_Num_Val(baseDH.GetValue("acpinv.usettl"));

                if (curUseTax != 0) {
                    // The use tax is spread over the cost buckets. ec is what remains after sales
                    // tax and the three cost subtotals. For example, curAmt 1000, sales tax 80,
                    // job cost 500, type-13 total 200 and equipment 100 give ec 120.
                    if (mbGlobals.RequireUseTaxExpensePostingAccounts() == 1) {
                        decimal cost = curJCQtyTtl;
                        decimal subCost = curECAmtTtl;
                        decimal ec = curAmt - curSalesTax - (cost + curJCSsExtTttl + subCost);

                        decimal calcJc = 0;
                        decimal calcSjc = 0;
                        decimal calcEc = 0;
                        decimal calcSec = 0;

                        Ledger.SpreadUseTaxExpensePosting(curUseTax, cost, curJCSsExtTttl, ec, subCost,
                            out calcJc, out calcEc, out calcSjc, out calcSec);

                        // The transaction is opened only for the account verification and is
                        // committed only when it passes. The early returns leave the using block,
                        // which disposes it.
                        using (Sage.S100C.SQL.Transaction transaction = mbAPIGlobal.GetController().Session.Connection.BeginNoopTransaction("", false)) {
                            bool overridden = false;

                            //determine if the current use tax posting account share the same company number
                            if (!Ledger.VerifiedUseTaxPostingAccounts(transaction, calcJc, calcEc, calcSjc, calcSec,
                                out overridden, out warningMsg)) {
                                // An overridden result fails with 14347 and any other failure with
                                // 14348. Both return the verification message.
                                if (overridden) {
                                    eh.SetError(14347, warningMsg);
                                    return 14347;
                                } eh.SetError(14348, warningMsg);
                                return 14348;
                            } transaction.Commit();
                        }
                    } else {
                        // Without the expense posting requirement, the same verification runs with
                        // all four amounts at 0.
                        using (Sage.S100C.SQL.Transaction transaction = mbAPIGlobal.GetController().Session.Connection.BeginNoopTransaction("", false)) {
                            bool overridden = false;

                            //determine if the current use tax posting account share the same company number
                            if (!Ledger.VerifiedUseTaxPostingAccounts(transaction, 0, 0, 0, 0,
                                out overridden, out warningMsg)) {
                                if (overridden) {
                                    eh.SetError(14347, warningMsg);
                                    return 14347;

                                } eh.SetError(14348, warningMsg);
                                return 14348;
                            } transaction.Commit();
                        }
                    }
                }
            }

            // Any warning text blocks the call unless verb is "AddWithWarning" and acpinv.apinte
            // already holds exactly that formatted text. Otherwise the result is 14204 for that
            // verb and 14203 for any other. On a match the text is stored back in apinte.
            String warningprogram = eh.GetFormattedWarningMessage();
            String warningdata = baseDH.GetValue("acpinv.apinte");
            if (warningprogram.Length > 0) {
                if (verb == "AddWithWarning") {
                    if (warningprogram != warningdata)
                    { eh.SetError(14204); return 14204; }
                } else { eh.SetError(14203); return 14203; }

                baseDH.PutValue("acpinv.apinte", warningprogram);
            }

            return 0;
        }

        /// <summary>
        /// Runs the default checks, then the header checks in order, returning the first hard
        /// failure. The purchase order and subcontract lookups made here fill PORec, POBal,
        /// SubconRec and RetRte for calculateFields and posting.
        /// </summary>
        public int validateObj(string strVerb, mbAPIErrorHandler eh) {
            int eNumber = defHandler.validateObj(strVerb, eh);

            // Get out now, if there is an error code from default validation.
            if (eNumber != (int)enumErrorNumber.eSuccess) {
                return eNumber;
            }

            // A nonzero usetax is cleared and flagged, but validation continues. That code is what
            // gets returned at the end unless a later check returns first.
            if (Str.Str_Num_Val(baseDH.GetValue("acpinv.usetax")) != 0) {
                baseDH.PutValue("acpinv.usetax", "");
                eNumber = (int)enumErrorNumber.eInvalidInvoiceUseTax;
                eh.SetError(eNumber);
            }

            int invStatus = (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.status"));
            // The status must lie between InvoiceStatus.Unpaid and InvoiceStatus.Paid inclusive.
            // The field name goes with error 14050.
            if (invStatus < (int)InvoiceStatus.Unpaid || invStatus > (int)InvoiceStatus.Paid) {
                eh.SetError(14050, "acpinv.status");
                return 14050;
            }

            string warningMsg = string.Empty;

            // Stop-pay certificates are checked only when an amount is set to pay. The certificate
            // text becomes the 14201 message.
            if (Str.Str_Num_Val(baseDH.GetValue("acpinv.setpay")) != 0 &&
                HasStopPayForExpiredCertificates(Str.Str_Num_Val(baseDH.GetValue("acpinv.vndnum")),
                                                 Str.Str_Num_Val(baseDH.GetValue("acpinv.jobnum")), ref warningMsg)) {
                eh.SetError(14201, warningMsg);
                return 14201;
            }

            decimal curUsetax = Str.Str_Num_Val(baseDH.GetValue("acpinv.usettl"));
            decimal curUsetaxdistr = Str.Str_Num_Val(baseDH.GetValue("acpinv.usedst"));

            // A use tax amount needs a distribution.
            if (curUsetax != 0 && curUsetaxdistr == 0) {
                eh.SetError(14346);
                return 14346;
            }

            string validationMessage = string.Empty;
            // Besides the error code, this call sets PORec, POBal and TaxDist. A status message
            // comes back as a warning.
            int validationErrorNumber = GetPOValidationError(out validationMessage);
            if (validationErrorNumber > 0) {
                eh.SetError(validationErrorNumber);
                return validationErrorNumber;
            }

            if (validationMessage.Length > 0) {
                eh.SetWarning(999, validationMessage);
            }


            // Also sets SubconRec and RetRte. A line-reference failure supplies its own message in
            // warningMsg.
            validationErrorNumber = GetSubcontractValidationError(out warningMsg, out validationMessage);
            if (validationErrorNumber > 0) {
                eh.SetError(validationErrorNumber, warningMsg);
                return validationErrorNumber;
            }

            if (validationMessage.Length > 0) {
                eh.SetWarning(999, validationMessage);
            }

            bool isMissingPO = false;
            bool isMissingSub = false;
            bool isMissingPOOrSub = false;
            bool isMissingUseTax = false;

            // On true, the first raised flag decides the error, in the order purchase order,
            // subcontract, either, use tax. On false, any gathered text becomes one warning.
            if (IsVendorMissingRequiredEntries(out validationMessage,
                                               out isMissingPO,
                                               out isMissingSub,
                                               out isMissingPOOrSub,
                                               out isMissingUseTax)) {
                if (isMissingPO) {
                    eh.SetError(14313);
                    return 14313;
                }
                if (isMissingSub) {
                    eh.SetError(14350);
                    return 14350;
                }
                if (isMissingPOOrSub) {
                    eh.SetError(14351);
                    return 14351;
                }

                if (isMissingUseTax) {
                    eh.SetError(14349);
                    return 14349;
                }
            } else {
                if (validationMessage.Length > 0) {
                    eh.SetWarning(999, validationMessage);
                }
            }

            string sPostPeriod = baseDH.GetValue("acpinv.actper");
            string sPostYear = baseDH.GetValue("acpinv.postyr");
            int nPostPeriod = 0;
            int nPostYear = 0;
            bool userSpecifiedPeriodAndYear = false;

            // When either period field is blank, both are derived from the invoice date and
            // written back. A year of -1 means no matching period and fails with 14307.
            if ((sPostPeriod.Length == 0) || (sPostYear.Length == 0)) {
                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, baseDH.GetValue("acpinv.invdte"), out nPostPeriod, out nPostYear);
                if (nPostYear == -1) {
                    eh.SetError(14307);
                    return 14307;
                }
                baseDH.PutValue("acpinv.actper", nPostPeriod.ToString());
                baseDH.PutValue("acpinv.postyr", nPostYear.ToString());
            } else {
                nPostPeriod = (int)(Str.Str_Num_Val(baseDH.GetValue("acpinv.actper")));
                nPostYear = (int)(Str.Str_Num_Val(baseDH.GetValue("acpinv.postyr")));
                userSpecifiedPeriodAndYear = true;
            }

            if (!PeriodHelper.IsFiscalYearAvailable(mbAPIGlobal.GetController().Session.Connection, nPostYear)) {
                eh.SetError(14307);
                return 14307;
            }

            // Validate that data entry period has not been locked
            if (PeriodHelper.Is_Period_Locked(mbAPIGlobal.GetController().Session.Connection, nPostPeriod, nPostYear)) {
                eh.SetError(14308);
                return 14308;
            }

            // A period different from the company's current one only warns.
            if (((mbGlobals.CmpPer() != nPostPeriod)
                    || (mbGlobals.CurrentFiscalYear() != nPostYear))) {
                eh.SetWarning(999, "Posting period/year does not match the current posting period/year.");
            }

            // Only caller-supplied periods are compared with the period implied by the invoice
            // date. Derived ones match it by construction.
            if ((LedgerProps.VerifyPeriod == 1) & userSpecifiedPeriodAndYear) {
                int jt_accretper;
                int jt_a;

                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, baseDH.GetValue("acpinv.invdte"),
                    out jt_accretper, out jt_a);

                if ((jt_accretper != nPostPeriod)
                        || (jt_a != nPostYear)) {
                    eh.SetWarning(999, "The Invoice Date does not correspond to the posting period/year.");
                }
            }

            // Users under job-level security must name a job.
            if (mbAPIGlobal.UserSubjectToJobLevelSecurity) {
                decimal curJob = Str.Str_Num_Val(baseDH.GetValue("acpinv.jobnum"));
                if (curJob == 0) {
                    eh.SetError(14309);
                    return 14309;
                }
            }

            // The account from mbGlobals.LgrDed(6) is the one postTrans uses for the "A/P Invoice"
            // row, so it must exist in LgrAct.
            if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "LgrAct", mbGlobals.LgrDed(6).ToString(), "recnum")) {
                warningMsg = "Posting account " + (mbGlobals.LgrDed(6).ToString()) + " is designated in Ledger Setup but not found in the chart of accounts.";
                eh.SetError(14201, warningMsg);
                return 14201;
            }

            // Job statuses 1, 2, 5 and 6 are named Bid, Refused, Complete and Closed in the
            // warning, and any other status passes silently.
            if (invStatus != 4) {
                int systemStatus = JobWarnings.GetJobSystemStatus(mbAPIGlobal.GetController().Session.Connection, Str.Str_Num_Val(baseDH.GetValue("acpinv.jobnum")));
                if ((systemStatus == 1) ||
                    (systemStatus == 2) ||
                    (systemStatus == 5) ||
                    (systemStatus == 6)) {
                    string statusText = string.Empty;
                    if (systemStatus == 1) {
                        statusText = "Bid";
                    } else if (systemStatus == 2) {
                        statusText = "Refused";
                    } else if (systemStatus == 5) {
                        statusText = "Complete";
                    } else {
                        statusText = "Closed";
                    }

                    validationMessage = "Related Job has system status of " + statusText + " for AP Invoice";
                    eh.SetWarning(999, validationMessage);
                }
            }

            return eNumber;
        }

        /// <summary>
        /// Checks each line and stamps the cost rows, then defers to the default handler. eNumber
        /// serves only as the 1-based row counter in the loops, and the method's result comes from
        /// defHandler unless a check here fails.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh) {
            int eNumber = 0;
            decimal curAct;
            decimal curSubact;
            string warn_msg = string.Empty;
            List<string> _WORK_ORDER_RECORDS_ALREADY_CHECKED = new List<string>();
            // Status "4" takes the other branch, where job or equipment cost rows are rejected
            // outright (14302).
            if (baseDH.GetValue("acpinv.status") != "4") {
                string invnum = baseDH.GetValue("acpinv.invnum");
                string invdt = baseDH.GetValue("acpinv.invdte");

                for (int i = 0; i <= baseDH.LinesTableCount - 1; i++) {
                    // Validate for each line
                    if (baseDH.get_LinesTableName(i).ToLower() == "apivln") {
                        eNumber = 1;

                        for (; eNumber <= baseDH.get_LinesRowCount(i); eNumber++) {
                            if (baseDH.RowHasData(i, eNumber - 1)) {
                                baseDH.CurrentLine = eNumber;
                                decimal curLact = Str.Str_Num_Val(baseDH.GetValue("apivln.actnum"));
                                decimal curLsubact = Str.Str_Num_Val(baseDH.GetValue("apivln.subact"));

                                // The row passed for messages is one higher than the 1-based row.
                                if (mbGlobals.Lgr_Vfy_Act((int)JournalSource.AccountsPayableInvoice, curLact, curLsubact, eNumber + 1, out warn_msg) != 0) {
                                    eh.SetError(14201, warn_msg);
                                    return 14201;
                                }

                                decimal curLprt = Str.Str_Num_Val(baseDH.GetValue("apivln.prtnum"));
                                int curLinv = (int)Str.Str_Num_Val(baseDH.GetValue("apivln.invloc"));
                                string curLser = baseDH.GetValue("apivln.sernum");

                                // A line without a part may not use the job cost inventory
                                // account, a location or a serial number. The row number becomes
                                // the message for 14310, 14311 or 14312.
                                if (curLprt == 0) {
                                    if (curLact > 0 && (curLact == LedgerProps.LgrDed[(int)GLDistribution.JobCostInventory])) {
                                        eh.SetError(14310, (baseDH.CurrentLine).ToString());
                                        return 14310;
                                    }
                                    if (curLinv != 0) {
                                        eh.SetError(14311, (baseDH.CurrentLine).ToString());
                                        return 14311;
                                    }
                                    if (curLser != "") {
                                        eh.SetError(14312, (baseDH.CurrentLine).ToString());
                                        return 14312;
                                    }

                                } else {
                                    if (curLact > 0 && (curLact == LedgerProps.LgrDed[(int)GLDistribution.JobCostInventory])) {
                                        // The part record returns "stkitm<TAB>serinv". The two
                                        // Str_Nxt_Str calls consume them in that order.
                                        string strData = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                                                                            "tkfprt", "stkitm,serinv", curLprt.ToString(), "recnum");
                                        int nStkItmInv = (int)Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref strData, "\t"));
                                        int serInv = (int)Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref strData, "\t"));

                                        if (curLinv == 0) {
                                            eh.SetError(14314, (baseDH.CurrentLine).ToString());
                                            return 14314;
                                        }

                                        if (nStkItmInv == 0) {
                                            eh.SetError(14315, (baseDH.CurrentLine).ToString());
                                            return 14315;
                                        }

                                        decimal curLqty = Str.Str_Num_Val(baseDH.GetValue("apivln.linqty"));
                                        // A serialized part needs a quantity of exactly 1 or -1
                                        // and a serial number. Any nonzero quantity on an
                                        // inventory line needs a nonzero price.
                                        if (serInv != 0 && Math.Abs(curLqty) != 1) {
                                            eh.SetError(14316, (baseDH.CurrentLine).ToString());
                                            return 14316;
                                        }

                                        if (serInv != 0 && curLser == "") {
                                            eh.SetError(14317, (baseDH.CurrentLine).ToString());
                                            return 14317;
                                        }

                                        decimal curLprc = Str.Str_Num_Val(baseDH.GetValue("apivln.linprc"));
                                        if (curLqty != 0 && curLprc == 0) {
                                            eh.SetError(14318, (baseDH.CurrentLine).ToString());
                                            return 14318;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (baseDH.get_LinesTableName(i).ToLower() == "jobcst") {
                        eNumber = 1;
                        for (; eNumber <= baseDH.get_LinesRowCount(i); eNumber++) {
                            if (baseDH.RowHasData(i, eNumber - 1)) {
                                baseDH.CurrentLine = eNumber;
                                string curWorkOrder = baseDH.GetValue("jobcst.wrkord");
                                if (curWorkOrder.Length > 0) {
                                    // Every row's work order must exist (14301 otherwise). The
                                    // voided-service warning is looked up only once per distinct
                                    // work order within this call.
                                    decimal recWrk = mbAPIGlobal.Dbs_Fnd_Wrk(mbAPIGlobal.GetController().Session.Connection, curWorkOrder);
                                    if (recWrk == 0) {
                                        eh.SetError(14301, (baseDH.CurrentLine).ToString());
                                        return 14301;
                                    }

                                    if (_WORK_ORDER_RECORDS_ALREADY_CHECKED.Contains(curWorkOrder) == false)
                                    {
                                        string selectQuery =  "select recnum from srvinv where Ucase$(ordnum) = '" + curWorkOrder.Replace("'", "''") + " ' and status <> 5";
                                        if (MiddleMan.Dbs_Qry_Cnt(mbAPIGlobal.GetController().Session.Connection, selectQuery) == 0) {
                                            warn_msg = "Work Order Number " + curWorkOrder + " on Row " + (eNumber).ToString() + " is on the job cost entry is for a service voided record.";
                                            eh.SetWarning(999, warn_msg);
                                        }
                                        _WORK_ORDER_RECORDS_ALREADY_CHECKED.Add(curWorkOrder);
                                    }
                                }

                                // Each jobcst row with data gets the invoice number and date,
                                // today's entry date and the invoice journal source, whatever the
                                // caller sent.
                                baseDH.PutValue("jobcst.trnnum", invnum);
                                baseDH.PutValue("jobcst.trndte", invdt);
                                baseDH.PutValue("jobcst.entdte", MBDate.CurDte());
                                baseDH.PutValue("jobcst.srcnum", ((int)JournalSource.AccountsPayableInvoice).ToString());
								baseDH.PutValue("jobcst.status", "1"); //state
                                baseDH.PutValue("jobcst.bllsts", "1"); //permanent
                            }
                        }
                    }

                    if (baseDH.get_LinesTableName(i).ToLower() == "eqpcst") {
                        eNumber = 1;

                        for (; eNumber <= baseDH.get_LinesRowCount(i); eNumber++) {
                            if (baseDH.RowHasData(i, eNumber - 1)) {
                                baseDH.CurrentLine = eNumber;
                                // eqpcst rows are stamped the same way, but without the billing
                                // status field.
                                baseDH.PutValue("eqpcst.trnnum", invnum);
                                baseDH.PutValue("eqpcst.trndte", invdt);
                                baseDH.PutValue("eqpcst.entdte", MBDate.CurDte());
                                baseDH.PutValue("eqpcst.srcnum", ((int)JournalSource.AccountsPayableInvoice).ToString());
								baseDH.PutValue("eqpcst.status", "1"); //state
                            }
                        }
                    }
                }
            } else {
                int curJCcount = baseDH.getLinesRowCount("jobcst");
                int curEQcount = baseDH.getLinesRowCount("eqpcst");

                if (curJCcount > 0 || curEQcount > 0) {
                    eh.SetError(14302);
                    return 14302;
                }
            }

            return defHandler.validateFields(strVerb, eh);
        }




        /// <summary>
        /// Sums amount, balance and set-to-pay over every row of every table named scdpay, without
        /// a RowHasData check. All three outputs are reset to 0 first, so no table gives zeros.
        /// </summary>
        private void Secondary_Payees_Totals(
                                           ref decimal curTotalSecondPayeeAmount,
                                           ref decimal curTotalSecondPayeeBalance,
                                           ref decimal curTotalSecondPayeeToPay) {
            string sAmount = string.Empty;
            string sBalance = string.Empty;
            string[] arrScdpay = new string[4];
            string txtFields = string.Empty;
            string txtScdpay = string.Empty;

            curTotalSecondPayeeAmount = 0;
            curTotalSecondPayeeBalance = 0;
            curTotalSecondPayeeToPay = 0;

            for (int i = 0; i <= baseDH.LinesTableCount - 1; i++) {
                // Verify for each line of each table
                if (baseDH.get_LinesTableName(i).ToLower() == "scdpay") {
                    for (int jj = 1; jj <= baseDH.get_LinesRowCount(i); jj++) {
                        baseDH.CurrentLine = jj;
                        curTotalSecondPayeeAmount = curTotalSecondPayeeAmount + Str.Str_Num_Val(baseDH.GetValue("scdpay.amount"));
                        curTotalSecondPayeeBalance = curTotalSecondPayeeBalance + Str.Str_Num_Val(baseDH.GetValue("scdpay.balnce"));
                        curTotalSecondPayeeToPay = curTotalSecondPayeeToPay + Str.Str_Num_Val(baseDH.GetValue("scdpay.setpay"));
                    }
                }
            }
        }




        /// <summary>
        /// Builds the distribution text and ledger header, writes purchase order and subcontract
        /// updates, then posts through the ledger calls, all in the given transaction. Status "4"
        /// only zeroes lgrrec and updates subcontract lines. Always returns 0.
        /// </summary>
        public int postTrans(Sage.S100C.SQL.Transaction transaction, out decimal ledgerRecord, out string ledgerGUID) {
            ledgerRecord = 0;
            ledgerGUID = string.Empty;
            decimal lgrRec = 0;
            string txtDrs = string.Empty;
            string txtLn = string.Empty;
            string txt_lgr_head = string.Empty;
            decimal curActs;
            string[] lgrHd = new string[45];
            decimal[] curActpcs = new decimal[0];
            decimal[] curActsub = new decimal[0];
            decimal[] curSummse = new decimal[0];
            decimal[] curSummpr = new decimal[0];
            string[] Descriptions = new string[0];
            string[] ArrIgns = new string[19];
            decimal curLinCredit = 0;
            decimal curDebits = 0, curCredits = 0;
            int preCons = 0, nActCount = 0;

            if (baseDH.GetValue("acpinv.status") != "4")
            {
                ArrIgns = new string[19];
                int int_Actper = (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.actper"));
                int int_postyr = (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.postyr"));
                int ln_line_ctr, int_acctNum;

                // changed_step is the apivln table index passed to RowHasData, while the rows
                // themselves are counted by name.
                int changed_step = baseDH.findLineTable("apivln");
                for (ln_line_ctr = 1; ln_line_ctr <= baseDH.getLinesRowCount("apivln"); ln_line_ctr++) {
                    if (baseDH.RowHasData(changed_step, ln_line_ctr - 1)) {
                        baseDH.CurrentLine = ln_line_ctr;
                        txtLn = baseDH.GetValue("apivln.prtdsc");
                        curActs = Str.Str_Num_Val(baseDH.GetValue("apivln.actnum"));
                        int_acctNum = (int)Str.Str_Num_Val(baseDH.GetValue("apivln.subact"));
                        decimal extttl = Str.Str_Num_Val(baseDH.GetValue("apivln.extttl"));
                        decimal qty = Str.Str_Num_Val(baseDH.GetValue("apivln.linqty"));
                        decimal price = Str.Str_Num_Val(baseDH.GetValue("apivln.linprc"));

                        // Negative inventory lines take the valuation stored by calculateFields
                        // for the same row. Without an entry, extttl is kept.
                        if (curActs == LedgerProps.LgrDed[(int)GLDistribution.JobCostInventory] && qty < 0) {
                            decimal invLineValuation;
                            if (inventoryLineValuation.TryGetValue(ln_line_ctr, out invLineValuation)) {
                                extttl = invLineValuation;
                            }
                        }

                        // curLinCredit never changes from 0 here, so the credit sums stay 0 and
                        // only extended totals are consolidated.
                        if ((curActs > 0) || (Math.Abs(extttl) > 0) || (Math.Abs(curLinCredit) > 0)) {
                            // Include in consolidation array
                            curDebits += extttl;
                            curCredits += curLinCredit;
                            preCons = 0;

                            // Find the account number in the current list
                            if (nActCount == -1) {
                                for (int m = 1; m <= curActpcs.GetUpperBound(0); m++) {
                                    if (curActpcs[m] == curActs && curActsub[m] == int_acctNum) {
                                        preCons = m;
                                        break;
                                    }
                                }
                            }

                            // A new (account, subaccount) pair takes the next slot, and all five
                            // arrays are grown by copying. A repeat only relabels the slot
                            // "Consolidated" and adds to its sum. For example, lines (5000, 0,
                            // 100), (5100, 0, 50) and (5000, 0, 25) give slot 1 = 125
                            // "Consolidated" and slot 2 = 50.
                            if (preCons == 0) {
                                if (nActCount == 0) {
                                    nActCount = -1;
                                    preCons = 1;
                                } else {
                                    preCons = curActpcs.GetUpperBound(0) + 1;
                                }

                                decimal[] tempArr = new decimal[(preCons) + 1];
                                Array.Copy(curActpcs, tempArr, Math.Min(curActpcs.Length,tempArr.Length));
                                curActpcs=tempArr;
                                decimal[] tempArr2 = new decimal[( preCons) + 1];
                                Array.Copy(curSummse, tempArr2, Math.Min(curSummse.Length, tempArr2.Length));
                                curSummse=tempArr2;

                                decimal[] tempArr3 = new decimal[( preCons) + 1];
                                Array.Copy(curActsub, tempArr3, Math.Min(curActsub.Length, tempArr3.Length));
                                curActsub=tempArr3;
                                decimal[] tempArr4 = new decimal[( preCons) + 1];
                                Array.Copy(curSummpr, tempArr4, Math.Min(curSummpr.Length, tempArr4.Length));
                                curSummpr = tempArr4;

                                string[] tempArr5 = new string[( preCons) + 1];
                                if (Descriptions != null) {
                                    Array.Copy(Descriptions, tempArr5, Math.Min(Descriptions.Length, tempArr5.Length));
                                }
                                Descriptions=tempArr5;
                                Descriptions[preCons] = txtLn;
                                curActpcs[preCons] = curActs;
                                curActsub[preCons] = int_acctNum;
                            } else {
                                Descriptions[preCons] = "Consolidated";
                            }
                            curSummse[preCons] += extttl;
                            curSummpr[preCons] += curLinCredit;
                        }
                    }
                }

                // Consolidated rows are appended only when at least one line was kept.
                if (nActCount == -1) {
                    mbGlobals.Lgr_Con_Act(Descriptions, curActpcs, curActsub, curSummse, curSummpr, ref txtDrs);
                }

                // Rows are tab-separated. A positive offset goes in the fourth field and a
                // negative one as its absolute value in the fifth. For example, -50 is written as
                // "Inventory Offset<TAB>acct<TAB><TAB><TAB>50".
                if (curInvOffSet != 0) {
                    if (curInvOffSet > 0) {
                        txtDrs = txtDrs + "Inventory Offset\t" + strOffSetAct + "\t\t" + curInvOffSet + "\t\r";
                    } else {
                        txtDrs = txtDrs + "Inventory Offset\t" + strOffSetAct + "\t\t\t" + Math.Abs(curInvOffSet) + "\r";
                    }
                }

                // The invoice row carries the vendor number in the third field and invttl in the
                // fifth. A nonzero workers' compensation deduction adds a row in the same column.
                txtDrs = txtDrs + "A/P Invoice\t" + mbGlobals.LgrDed(6) + "\t" + baseDH.GetValue("acpinv.vndnum") + "\t\t" + baseDH.GetValue("acpinv.invttl") + "\r";
                decimal txt_cmpamt = Str.Str_Num_Val(baseDH.GetValue("acpinv.cmpamt"));
                if (Math.Abs(txt_cmpamt) > 0) {
                    txtDrs = txtDrs + "Workers Comp Deduction\t" + LedgerProps.LgrDed[(int)GLDistribution.WorkersCompensationAccount] + "\t\t\t" + txt_cmpamt + "\r";
                }

                // The header is a run of name<TAB>value<TAB> pairs with a fixed status 1 and
                // source 11.
                txt_lgr_head = "trnnum\t" + baseDH.GetValue("acpinv.invnum") + "\t";
                txt_lgr_head = txt_lgr_head + "trndte\t" + baseDH.GetValue("acpinv.invdte") + "\t";
                txt_lgr_head = txt_lgr_head + "dscrpt\t" + baseDH.GetValue("acpinv.dscrpt") + "\t";
                txt_lgr_head += "status\t1\t";
                txt_lgr_head += "srcnum\t11\t";
                txt_lgr_head = txt_lgr_head + "actprd\t" + int_Actper + "\t";
                txt_lgr_head = txt_lgr_head + "entdte\t" + mbAPIGlobal.CurDte() + "\t";
                txt_lgr_head = txt_lgr_head + "ntetxt\t" + baseDH.GetValue("acpinv.ntetxt") + "\t";
                txt_lgr_head = txt_lgr_head + "usrnme\t" + mbAPIGlobal.GetSession().userName + "\t";
                txt_lgr_head = txt_lgr_head + "postyr\t" + int_postyr + "\t";


                // Uses PORec and apInvoiceLines saved by the earlier steps. It runs before the
                // ledger record is written, in the same transaction.
                SavePOLines(transaction);

                //Save Subcontract Lines
                if (baseDH.GetValue("acpinv.ctcnum").Length > 0 && (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.invtyp")) == (int)InvoiceType.Subcontract)
                    SaveSubconLines(transaction);

                //Post ledger records for A/P Invoice
                lgrRec = 0;
                // lgrRec comes back by reference and is stored in acpinv.lgrrec, which postCalcs
                // later reads. The returned record and GUID key the distribution rows and go out
                // through the out parameters.
                ledgerRecord = GL.Dbs_Lgr_Rcd(transaction, txt_lgr_head, ref lgrRec, out ledgerGUID);
                baseDH.PutValue("acpinv.lgrrec", lgrRec.ToString());

                GL.Dbs_Lgr_Grd(transaction, ledgerGUID, txtDrs, ledgerRecord, int_Actper, int_postyr, mbGlobals.LgrDed());

                // Only slots 2, 3 and 7 are filled. The same array goes to both the job cost and
                // equipment cost postings.
                ArrIgns[2] = baseDH.GetValue("acpinv.invnum");
                ArrIgns[3] = baseDH.GetValue("acpinv.invdte");
                ArrIgns[7] = ((int)JournalSource.AccountsPayableInvoice).ToString();

                decimal curVendor = Str.Str_Num_Val(baseDH.GetValue("acpinv.vndnum"));
                mbAPIGlobal.Lgr_Job_Cst(transaction, baseDH, lgrRec, curVendor, ArrIgns, int_Actper, int_postyr);
                mbAPIGlobal.Lgr_Eqp_Cst(transaction, baseDH, lgrRec, curVendor, ArrIgns, int_Actper, int_postyr);

                decimal InvTtl = Str.Str_Num_Val(baseDH.GetValue("acpinv.invttl"));

                // Update the vendor activity amount.
                GL.Upd_Vnd_Act(transaction, curVendor, InvTtl, int_postyr);

            } else {
                baseDH.PutValue("acpinv.lgrrec", "0");

                //Save Subcontract Lines
                if (baseDH.GetValue("acpinv.ctcnum").Length > 0 && (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.invtyp")) == (int)InvoiceType.Subcontract)
                    SaveSubconLines(transaction);
            }
            return 0;
        }

        /// <summary>
        /// Follows postTrans in the same transaction. It moves inventory with the Igd text from
        /// calculateFields, applies a referenced invoice or credit, and in edition 0 posts use tax.
        /// A use tax failure overwrites an earlier apply failure in the result.
        /// </summary>
        public enumErrorNumber postCalcs(Sage.S100C.SQL.Transaction transaction, string parentGuid,
            decimal ledgerRecord, string ledgerGUID,
            out string errorMessage) {
            enumErrorNumber eNumber = enumErrorNumber.eSuccess; //== 0

            errorMessage = string.Empty;

            if (baseDH.GetValue("acpinv.status") != "4")
            {
                decimal recnum = Str.Str_Num_Val(baseDH.GetValue("acpinv.recnum"));
                int curAccret = 0, curFscyr = 0;
                string vQry = string.Empty;
                decimal invBalTot = 0;

                #region Tot_Up
                // The company's current period and year are the fallback when either field is
                // blank.
                curAccret = mbGlobals.CmpPer();
                curFscyr = mbGlobals.CurrentFiscalYear();

                string postPeriod = baseDH.GetValue("acpinv.actper");
                if (postPeriod.Trim().Length > 0) {
                    curAccret = (int)Str.Str_Num_Val(postPeriod);
                }

                string postYear = baseDH.GetValue("acpinv.postyr");
                if (postYear.Trim().Length > 0) {
                    curFscyr = (int)Str.Str_Num_Val(postYear);
                }

                string curDt = baseDH.GetValue("acpinv.invdte");
                string invNum = baseDH.GetValue("acpinv.invnum");
                decimal curLgr = Str.Str_Num_Val(baseDH.GetValue("acpinv.lgrrec"));

                InventoryProcessor.Mov_Inv(transaction, false, (int)JournalSource.AccountsPayableInvoice, curLgr, Igd, curDt, curAccret);
                InventoryProcessor.Inv_Hst(transaction, Igd, recnum, curLgr, (int)JournalSource.AccountsPayableInvoice, invNum, curDt, curAccret, curFscyr);
                #endregion

                //Applying Credit/debit dedcution to returns card Start
                string refnum = baseDH.GetValue("acpinv.refnum");
                mbAPIResultset pResultset = null;
                invBalTot = Str.Str_Num_Val(baseDH.GetValue("acpinv.invttl"));

                if (refnum.Length > 0) {
                    refnum = MBString.Str_Pad_Wrd(refnum.ToUpper(), 20);
                    decimal curVnd = Str.Str_Num_Val(baseDH.GetValue("acpinv.vndnum"));
                    vQry = "Select recnum From AcpInv Where VndNum = " + curVnd + " And UCase$(InvNum) = '" + refnum.Replace("'", "''") + " ' And Status < 4";

                    // Same lookup as in calculateFields, with a 0.004 margin. For example, invttl
                    // 200 requires InvBal < -199.996. Only the first row's recnum is applied.
                    if (invBalTot > 0) {
                        vQry = vQry + " And InvBal < " + ((-invBalTot) + 0.004m);
                    } else {
                        vQry = vQry + " And InvBal > " + ((-invBalTot) - 0.004m);
                    }

                    pResultset = new mbAPIResultset();
                    pResultset.openSQL(transaction, vQry, false);

                    if (pResultset.RowCount > 0) {
                        decimal invnum = Str.Str_Num_Val(pResultset.GetField(1, 1));
                        if (!GL.ApplyInvoice(transaction, "acpinv", "acppmt", recnum, invnum, curAccret, curFscyr)) {
                            eNumber = enumErrorNumber.eInternalError; // Function returned false.  Rollback and abort job
                        }
                    } else {
                        // Referenced invoice/credit not found or its balance is too small; nothing to apply
                    }
                    pResultset = null;
                }
                //Applying Credit/debit dedcution to returns card End

                #region UseTaxPosting
                if ((int)Mod_Gate.GetProductEdition() == 0) {
                    decimal totUt = Str.Str_Num_Val(baseDH.GetValue("acpinv.usettl"));
                    int utDst = (int)Str.Str_Num_Val(baseDH.GetValue("acpinv.usedst"));
                    decimal curSlsstx = GetSalesTaxAmount();

                    // The use tax base is the invoice total less the first sales tax line. For
                    // example, 1080 less 80 gives 1000.
                    if (!Ledger.PostedUseTax(transaction, ledgerRecord, curLgr, ledgerGUID, curAccret, curFscyr, (invBalTot - curSlsstx), totUt, utDst, out errorMessage)) {
                        eNumber = enumErrorNumber.eInvalidUseTaxPostingAccount;
                    }
                }
                #endregion
            }
            return eNumber;
        }




        /// <summary>
        /// Returns 0 when no order is named. Otherwise PORec is set first, so it keeps its value
        /// even when a later check fails, while POBal and TaxDist are set only after the job access
        /// check passes.
        /// </summary>
        private int GetPOValidationError(out string warningMessage) {
            warningMessage = string.Empty;
            decimal curInvpo;
            decimal curJob;
            decimal curPhs;
            int curStatus;
            string txtMir;

            string PO = baseDH.GetValue("acpinv.pchord");

            if (PO.Length == 0)
                return 0;

            string ContractNumber = baseDH.GetValue("acpinv.ctcnum");

            if (PO.Length > 0 && ContractNumber.Length > 0)
                return (int)enumErrorNumber.eInvalidApInvoicePOAndSubcontractConnected;

            PORec = Fnd_Ord((int)PurchaseOrderStatus.Complete);
            if (PORec > 0) {
                // The fields come back tab-separated and are consumed in the listed order, so the
                // reads below must keep that order.
                txtMir = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "pchord", "vndnum,jobnum,phsnum,status,pchbal,taxdst", PORec.ToString(),
                    "recnum");
                curInvpo = Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));
                curJob = Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));
                curPhs = Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));

                if (mbAPIGlobal.UserSubjectToJobLevelSecurity
                    && (JobSecurity.HasAccessToJobRecord(curJob) == false)) {
                    return (int)enumErrorNumber.eInvalidApInvoiceNoAccessToJobRecord;
                }

                curStatus = (int)Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));
                POBal = Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));
                TaxDist = Str.Str_Num_Val(Str.Str_Nxt_Str(1, ref txtMir, "\t"));

                // Vendor and job must match only when the order has one. The phase must always
                // match, zero included.
                if (curInvpo > 0 && Str.Str_Num_Val(baseDH.GetValue("acpinv.vndnum")) != curInvpo) {
                    return ((int)enumErrorNumber.eInvalidVendorNumberOnApInvoicePOConnected);
                }

                if (curJob > 0 && Str.Str_Num_Val(baseDH.GetValue("acpinv.jobnum")) != curJob) {
                    return ((int)enumErrorNumber.eInvalidJobNumberOnApInvoicePOConnected);
                }

                if (Str.Str_Num_Val(baseDH.GetValue("acpinv.phsnum")) != curPhs) {
                    return ((int)enumErrorNumber.eInvalidPhaseNumberOnApInvoicePOConnected);
                }

                // Order statuses 2 and 3 only warn and end the checks at that point.
                if (curStatus == 2) {
                    warningMessage = "The Purchase Order being invoiced is under review.";
                    return 0;
                }

                if (curStatus == 3) {
                    warningMessage = "The Purchase Order being invoiced is under dispute.";
                    return 0;
                }
            } else {
                return (int)enumErrorNumber.eInvalidNoApInvoicePOConnected;
            }
            return 0;    // No errors - Success!
        }

        /// <summary>
        /// Returns true only for a hard failure, with one flag raised. Warning texts are joined
        /// with "(#)". With vendor number 0, nothing is checked and false comes back.
        /// </summary>
        private bool IsVendorMissingRequiredEntries(out string warningMessage,
                                                    out bool isMissingPO,
                                                    out bool isMissingSubcontract,
                                                    out bool isMissingPOOrSubcontract,
                                                    out bool isMissingUseTax) {
            isMissingUseTax = false;
            isMissingSubcontract = false;
            isMissingPO = false;
            isMissingPOOrSubcontract = false;
            warningMessage = string.Empty;

            string result = string.Empty; ;

            mbAPIDataHandler pAPIDataHandler = baseDH;

            decimal curVndnum = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.vndnum"));
            decimal curJobnum = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.jobnum"));

            if (curVndnum > 0) {
                string txtAms = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actpay", "intrnl,wrndft,dupchk,utwarn", curVndnum.ToString(),
                    "recnum");

                // The vendor record returns "intrnl<TAB>wrndft<TAB>dupchk<TAB>utwarn", consumed in
                // that order.
                int internalVendor = (int)(Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtAms, "\t")));
                int invMethod = (int)(Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtAms, "\t")));
                int dupeCheck = (int)(Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtAms, "\t")));
                int useTaxWarn = (int)(Str.Str_Num_Val(Str.Str_Nxt_Stx(ref txtAms, "\t")));
                if (internalVendor == 1)
                {
                    warningMessage = "The vendor on the invoice is designated as an 'Internal' vendor.";
                }

                string checkPO = pAPIDataHandler.GetValue("acpinv.pchord");
                String checkSub = pAPIDataHandler.GetValue("acpinv.ctcnum");

                string missingText = string.Empty;

                switch (invMethod) {
                    case (int)InvoiceMethod.PORequired:
                    case (int)InvoiceMethod.PORequiredAllowValidated:
                        if (checkPO == string.Empty) {
                            missingText = "Purchase Order number";
                        }
                        break;
                    case (int)InvoiceMethod.SubcontractRequired:
                    case (int)InvoiceMethod.SubcontractRequiredAllowValidated:
                        if (checkSub == string.Empty) {
                            missingText = "Subcontract number";
                        }
                        break;
                    case (int)InvoiceMethod.POOrSubcontractRequired:
                    case (int)InvoiceMethod.POOrSubcontractRequiredAllowValidated:
                        if (checkPO == string.Empty && checkSub == string.Empty) {
                            missingText = "Purchase Order or Subcontract number";
                        }
                        break;
                }

                // The strict methods fail at once. The allow-validated variants only append a
                // warning such as "The vendor on the invoice requires a Purchase Order number.".
                if (missingText.Length > 0) {
                    if (invMethod == (int)InvoiceMethod.PORequired) {
                        isMissingPO = true;
                        return true;
                    }

                    if (invMethod == (int)InvoiceMethod.SubcontractRequired) {
                        isMissingSubcontract = true;
                        return true;
                    }

                    if (invMethod == (int)InvoiceMethod.POOrSubcontractRequired) {
                        isMissingPOOrSubcontract = true;
                        return true;
                    }

                    if (warningMessage.Length > 0) {
                        warningMessage = warningMessage + "(#)";
                    }
                    warningMessage = warningMessage + "The vendor on the invoice requires a " + missingText + ".";
                }

                decimal checkUsetax = Str.Str_Num_Val(pAPIDataHandler.GetValue("acpinv.usettl"));
                // Missing use tax warns when utwarn is 1 and fails when it is 2.
                if (checkUsetax == 0) {
                    if (useTaxWarn == 1) {
                        // Warning
                        if (warningMessage.Length > 0)
                            warningMessage += "(#)";
                        warningMessage = warningMessage + "The vendor on the invoice requires a Use Tax amount.";
                    } else if (useTaxWarn == 2) {
                        isMissingUseTax = true;
                        return true;
                    }
                }

                // look for expired certificates on the vendor
                if (HasWarningForExpiredCertificates(curVndnum, curJobnum, ref result)) {
                    if (warningMessage.Length > 0)
                        warningMessage += "(#)";
                    warningMessage += result;
                }

                // The duplicate check runs only when dupchk is 0.
                if (dupeCheck == 0) {
                    string dupRecord;
                    if (VendorHasDuplicateInvoice(curVndnum, pAPIDataHandler.GetValue("acpinv.invnum"), out dupRecord)) {
                        if (warningMessage.Length > 0)
                            warningMessage += "(#)";
                        warningMessage += "Duplicate invoice record# " + dupRecord + " found.";
                    }
                }
            }

            return false;    // No errors - Success!
        }

        /// <summary>
        /// Any invoice of the vendor with the same upper-cased, padded number and a status below
        /// InvoiceStatus.Void counts. The first row's recnum, at array index 1, is reported.
        /// </summary>
        private bool VendorHasDuplicateInvoice(decimal vendor, string invoiceNumber, out string duplicateRecord) {
            bool foundDuplicate = false;

            string txtAms = string.Empty;
            string sqlCheckDupe = string.Empty;
            duplicateRecord = string.Empty;

            sqlCheckDupe = "Select recnum From AcpInv Where UCase$(InvNum) = '" + MBString.Str_Pad_Wrd(invoiceNumber.ToUpper(), 20, false).Replace("'", "''") + " ' and VndNum = " + vendor.ToString() + " And Status < " + ((int)InvoiceStatus.Void).ToString();

            string[] checkpay = new string[2];

            RowData l_row = mbAPIGlobal.GetController().Session.Connection.ReadData(sqlCheckDupe);


            List<string> data = l_row.GetFieldData();
            if (data.Count > 0) {
                foundDuplicate = true;
                checkpay = MBString.ConvertToStringArray(data[0]);
                duplicateRecord = checkpay[1];
            }

            return foundDuplicate;
        }

        /// <summary>
        /// Uses the all-fields lookup. The text is flattened: blank-line pairs become spaces, line
        /// breaks become ", ", and tabs become spaces, then the result is trimmed and a final comma
        /// dropped. For example, "A\r\nB\r\n" becomes "A, B", which is appended to WrnLst.
        /// </summary>
        private bool HasWarningForExpiredCertificates(decimal vendorNumber, decimal jobNumber, ref string WrnLst) {
            bool foundPendingMessages = false;
            bool checkAllFields = true;
            bool checkOnlyStopPay = false;

            string result = VendorCertificates.GetMessageForExpiredVendorCertificates(mbAPIGlobal.GetController().Session.Connection, vendorNumber, jobNumber, checkAllFields, checkOnlyStopPay);

            if (result.Length > 0) {
                foundPendingMessages = true;
                WrnLst = WrnLst + ((result.Replace("\r\n\r\n", " ").Replace("\r\n", ", ")).Replace("\t", " ")).Trim().TrimEnd(',');
            }

            return foundPendingMessages;
        }

        /// <summary>
        /// The same flattening as above, but the lookup covers only stop-pay certificates.
        /// </summary>
        private bool HasStopPayForExpiredCertificates(decimal vendorNumber, decimal jobNumber, ref string WrnLst) {
            bool foundPendingMessages = false;
            bool checkAllFields = false;
            bool checkOnlyStopPay = true;

            string result = VendorCertificates.GetMessageForExpiredVendorCertificates(mbAPIGlobal.GetController().Session.Connection, vendorNumber, jobNumber, checkAllFields, checkOnlyStopPay);

            if (result.Length > 0) {
                foundPendingMessages = true;
                WrnLst = WrnLst + ((result.Replace("\r\n\r\n", " ").Replace("\r\n", ", ")).Replace("\t", " ")).Trim().TrimEnd(',');
            }

            return foundPendingMessages;
        }

        /// <summary>
        /// Returns the recnum of the first order whose number matches and whose status is below
        /// Sts. It returns 0 when nothing matches or no order is named.
        /// </summary>
        private decimal Fnd_Ord(int Sts) {
            decimal Fnd_OrdRet = 0;
            string Arr_Rec = string.Empty;
            string Txt_Rec = string.Empty;
            string Clc_Txt = string.Empty;

            mbAPIDataHandler pAPIDataHandler = baseDH;

            // Get PO number from the Invoice
            string PO = pAPIDataHandler.GetValue("acpinv.pchord");

            if (PO != "") {
                // Maximum record locator length is 20 chars
                Clc_Txt = PO.Trim().Substring(0, Math.Min((PO.Trim().ToString()).Length, 20)).ToUpper();
                Clc_Txt = MBString.Str_Pad_Wrd(Clc_Txt, 20, false); // Set the recordlocator

                // The locator is the upper-cased order number, cut to 20 characters and padded to
                // 20, with quotes doubled.
                Txt_Rec = "Select recnum From pchord Where Ucase$(OrdNum) = '" + Clc_Txt.Replace("'", "''") + " ' And Status < " + Sts;
                string[] chk_po = new string[2];
                bool errorOnUnexpectedRecordReadCount = true;
                RowData l_row = mbAPIGlobal.GetController().Session.Connection.ReadData(Txt_Rec, errorOnUnexpectedRecordReadCount);

                List<string> data = l_row.GetFieldData();
                string[] result2 = new string[2];
                int[] result3 = new int[2];
                if (data.Count > 0) {
                    chk_po = MBString.ConvertToStringArray(data[0]);
                    Fnd_OrdRet = MBString.Str_Num_Val(chk_po[1]);
                }
            }
            return Fnd_OrdRet;
        }

        /// <summary>
        /// Returns 0 when no contract is named. SubconRec is set as soon as the subcontract is
        /// found, but RetRte only after vendor, job and phase have matched.
        /// </summary>
        private int GetSubcontractValidationError(out string failureMessage, out string warningMessage) {
            mbAPIDataHandler pAPIDataHandler = baseDH;

            failureMessage = string.Empty;
            warningMessage = string.Empty;

            string ContractNumber = pAPIDataHandler.GetValue("acpinv.ctcnum");

            if (ContractNumber.Length > 0) {
                string txt_Ctc = string.Empty;
                decimal vendorNumber;
                decimal jobNumber;
                decimal phaseNumber;
                int invMir = 0;
                string txtMsd = string.Empty;
                string whereQry = string.Empty;
                string contractNumber = string.Empty;
                contractNumber = MBString.Str_Pad_Wrd(ContractNumber.ToUpper(), 20, false);
                whereQry = "status,jobnum,phsnum,vndnum,dscrpt,rtnrte,recnum";
                txtMsd = "Select " + whereQry + " From subcon Where UCase$(ctcnum) = '" + contractNumber.Replace("'", "''") + " '";
                string[] refDatas = new string[8];
                bool errorOnUnexpectedRecordReadCount = true;
                RowData l_row = mbAPIGlobal.GetController().Session.Connection.ReadData(txtMsd, errorOnUnexpectedRecordReadCount);

                List<string> data = l_row.GetFieldData();
                if (data.Count > 0) {
                    // The selected columns land at array indexes 1 to 7: status, jobnum, phsnum,
                    // vndnum, dscrpt, rtnrte, recnum.
                    refDatas = MBString.ConvertToStringArray(data[0]);
                    decimal curRef = MBString.Str_Num_Val(refDatas[7]);
                    SubconRec = curRef;
                    invMir = (int)(MBString.Str_Num_Val(refDatas[1]));
                    if (mbAPIGlobal.UserSubjectToJobLevelSecurity && (JobSecurity.HasAccessToJobRecord(MBString.Str_Num_Val(refDatas[2])) == false)) {
                        return (int)enumErrorNumber.eInvalidApInvoiceNoAccessToSubcontractJob;
                    }

                    // Complete fails. Bid and Closed only warn, and the checks go on.
                    if (invMir == (int)SubcontractStatus.Complete) {
                        return ((int)enumErrorNumber.eInvalidStatusOnSubcontract);
                    }
                    if (invMir == (int)SubcontractStatus.Bid || invMir == (int)SubcontractStatus.Closed) {
                        string statusText = string.Empty;
                        if (invMir == (int)SubcontractStatus.Bid) {
                            statusText = "Bid";
                        } else {
                            statusText = "Closed";
                        }
                        warningMessage = "The Subcontract has a Status of " + statusText + ".";
                    }
                    jobNumber = MBString.Str_Num_Val(refDatas[2]);
                    phaseNumber = MBString.Str_Num_Val(refDatas[3]);
                    vendorNumber = MBString.Str_Num_Val(refDatas[4]);

                    // Compare the Vendor Number of the Subcontract Vendor versus
                    // the vendor number of the AP Inv that we're processing
                    decimal curInvVnr = MBString.Str_Num_Val(baseDH.GetValue("acpinv.vndnum"));

                    if (vendorNumber > 0 && curInvVnr != vendorNumber) {
                        return ((int)enumErrorNumber.eInvalidVendorOnApInvoiceSubcontractConnected);
                    }

                    // Compare the Job number of the Subcontract Vendor versus
                    // the Job number in the AP Inv that we're processing
                    decimal curInvJob = MBString.Str_Num_Val(baseDH.GetValue("acpinv.jobnum"));

                    if (jobNumber > 0 && curInvJob != jobNumber) {
                        return ((int)enumErrorNumber.eInvalidJobOnApInvoiceSubcontractConnected);
                    }

                    // Lastly, let's verify that the phase number in the AP Inv is the same as in the subcontract

                    if (MBString.Str_Num_Val(baseDH.GetValue("acpinv.phsnum")) != phaseNumber) {
                        return ((int)enumErrorNumber.eInvalidPhaseOnApInvoiceSubcontractConnected);
                    }

                    RetRte = MBString.Str_Num_Val(refDatas[6]);

                    // Every apivln row with data needs a line reference. References other than
                    // "USETAX" must exist on the subcontract, and the quantity must lie between -1
                    // and 1.
                    int apLines = pAPIDataHandler.findLineTable("apivln");
                    if (apLines != -1) {
                        for (int loop = 1; loop <= pAPIDataHandler.get_LinesRowCount(apLines); loop++) {
                            if (baseDH.RowHasData(apLines, loop - 1)) {
                                pAPIDataHandler.CurrentLine = loop;
                                string linref = baseDH.GetValue("apivln.linref");
                                if (linref.Length == 0) {
                                    return (int)enumErrorNumber.eInvalidSubcontractLinenumField;
                                } else {
                                    if (linref != "USETAX") {
                                        Dictionary<string, string> whereGetField = new Dictionary<string, string>();
                                        whereGetField.Add("recnum", curRef.ToString());
                                        whereGetField.Add("linref", linref);
                                        string strData = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "sbcnln", "dscrpt", whereGetField);
                                        if (strData.Length == 0) {
                                            failureMessage = linref + " does not exist in the referenced Subcontract record.";
                                            return ((int)enumErrorNumber.eInvalidSubcontractReferenceOnApInvoice);
                                        }
                                    }
                                }

                                decimal extended = MBString.Str_Num_Val(baseDH.GetValue("apivln.linqty"));
                                if (extended > 1 || extended < -1) {
                                    return ((int)enumErrorNumber.eInvalidSubcontractQuantityOnApInvoice);
                                }
                            }
                        }
                    }
                } else {
                    return ((int)enumErrorNumber.eInvalidSubconRecordLocator);
                }
            }

            return 0;
        }

        /// <summary>
        /// Acts only when the invoice exceeds the balance and the vendor setting is Warning or
        /// Invalid. Invalid returns true with the failure text, and Warning returns false with
        /// warning text.
        /// </summary>
        private static bool InvoiceAmountOverPO(decimal vendor, decimal invoiceTotal, decimal poRecord, decimal poBalance, string jobText, string phaseText,
            out string failureMessage, out string warningMessage) {
            bool boolFailVal = false;

            failureMessage = string.Empty;
            warningMessage = string.Empty;


            if (invoiceTotal > poBalance) {
                JobWarnings.WarningMessageType warnlevel = JobWarnings.WarningMessageType.Off;
                JobWarnings.WarningToleranceType warntype = JobWarnings.WarningToleranceType.None;
                decimal tolerance_amt = 0;
                decimal tolerance_pct = 0;
                decimal tolerance_max = 0;

                JobWarnings.GetOverBudgetSetting(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.AccountsPayableInvoice, ref warnlevel, ref warntype, ref tolerance_amt, ref tolerance_pct, ref tolerance_max, vendor);

                if (warnlevel == JobWarnings.WarningMessageType.Warning || warnlevel == JobWarnings.WarningMessageType.Invalid) {
                    bool over_tolerance = false;
                    decimal which_tol = 0;

                    string poData = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "pchord", "subttl,cancel,rcvdte",
                        poRecord.ToString(), "recnum");

                    decimal poTtl = MBString.Str_Num_Val(Str.Str_Nxt_Stx(ref poData, "\t"));
                    decimal poCan = MBString.Str_Num_Val(Str.Str_Nxt_Stx(ref poData, "\t"));
                    decimal poRcv = MBString.Str_Num_Val(Str.Str_Nxt_Stx(ref poData, "\t"));

                    // For example, subttl 10000, cancel 0, received 9000 and invoice 1500 give
                    // diff 500. A 3 percent tolerance gives 300, so the invoice is over by 200.
                    decimal diff_amt = Math.Abs(poTtl - poCan - (invoiceTotal + poRcv));
                    decimal pct_amt = MBNumber.Rnd_Num(((tolerance_pct / 100) * (poTtl - poCan)), 2);

                    switch (warntype) {
                        // None never flags and AnyOverage always does, with tolerance 0.
                        // EitherTolerance uses the smaller of the percentage amount and
                        // tolerance_max.
                        case JobWarnings.WarningToleranceType.None:
                            break;
                        case JobWarnings.WarningToleranceType.AnyOverage:
                            over_tolerance = true;
                            break;
                        case JobWarnings.WarningToleranceType.AmountTolerance:
                            if (diff_amt > tolerance_amt) {
                                over_tolerance = true;
                                which_tol = tolerance_amt;
                            }
                            break;
                        case JobWarnings.WarningToleranceType.PercentTolerance:
                            if (diff_amt > pct_amt) {
                                which_tol = pct_amt;
                                over_tolerance = true;
                            }
                            break;
                        case JobWarnings.WarningToleranceType.EitherTolerance:
                            if (pct_amt < tolerance_max) {
                                which_tol = pct_amt;
                            } else {
                                which_tol = tolerance_max;
                            }

                            if (diff_amt > which_tol) {
                                over_tolerance = true;
                            }
                            break;
                    }

                    if (over_tolerance) {
                        if (phaseText.Length == 0)
                            phaseText = "0 - None";

                        string txtMsg = " Purchase Order Record:  " + poRecord + ", ";
                        txtMsg += "Job:  " + jobText + ", ";
                        txtMsg += "Phase:  " + phaseText + ", ";
                        txtMsg += "Invoiced Amount:  " + MBString.Str_Fmt_Cur(invoiceTotal) + ", ";
                        txtMsg += "Purchase Order Balance:  " + MBString.Str_Fmt_Cur(poBalance) + ", ";
                        txtMsg += "Variance:  " + MBString.Str_Fmt_Cur(diff_amt) + ", ";
                        txtMsg += "Tolerance Amount:  " + MBString.Str_Fmt_Cur(which_tol) + ", ";
                        txtMsg += "Over Tolerance:  " + MBString.Str_Fmt_Cur(diff_amt - which_tol);
                        if (warnlevel == JobWarnings.WarningMessageType.Invalid) {
                            failureMessage = txtMsg;
                            boolFailVal = true;
                            return boolFailVal;
                        }
                            warningMessage = "The invoiced amount of this record exceeds the remaining balance on the designated purchase order plus the tolerance amount." + txtMsg;
                            return boolFailVal;
                    }
                }
            }
            return boolFailVal;
        }

        /// <summary>
        /// Sums the four columns over every scdpay row of the given record, reading array indexes 1
        /// to 4. All totals are reset first, so no rows give zeros.
        /// </summary>
        private void Dbs_Scd_Pay_Totals(Sage.S100C.SQL.Connection connection, decimal curInvRecNum, ref decimal curAmountTotal, ref decimal curAmtPadTotal,
            ref decimal curBalnceTotal, ref decimal curSetPayTotal) {
            string[] refDatas = new string[5];

            curAmountTotal = 0;
            curAmtPadTotal = 0;
            curBalnceTotal = 0;
            curSetPayTotal = 0;

            string txtFlds = "amount, amtpad, balnce, setpay";
            string query = "Select " + txtFlds + " from scdpay where recnum = " + curInvRecNum;
            RowData l_row = connection.ReadData(query);

            List<string> data = l_row.GetFieldData();
            foreach (string datum in data) {
                refDatas = MBString.ConvertToStringArray(datum);
                curAmountTotal = curAmountTotal + MBString.Str_Num_Val(refDatas[1]);
                curAmtPadTotal = curAmtPadTotal + MBString.Str_Num_Val(refDatas[2]);
                curBalnceTotal = curBalnceTotal + MBString.Str_Num_Val(refDatas[3]);
                curSetPayTotal = curSetPayTotal + MBString.Str_Num_Val(refDatas[4]);
            }
        }

        /// <summary>
        /// Compares the order lines of PORec with the invoice rows of the same number. It returns 0
        /// in every case and reports findings only as "(#)"-joined warnings. It also rebuilds
        /// apInvoiceLines for SavePOLines.
        /// </summary>
        private int Vfy_Pch(Sage.S100C.SQL.Connection connection, int Fct, out string failureMessage, out string warningMessage) {
            string[] Cur_Prd_Dta = new string[7];
            decimal Avl_Qty;
            int LinNum = 0;
            string Cur_Pch = string.Empty;
            string Cur_Xpl = string.Empty;
            failureMessage = string.Empty;
            warningMessage = string.Empty;
            int retVal = 0;

            mbAPIDataHandler pAPIDataHandler = baseDH;

            if (PORec > 0) {
                //Adding this list to prevent a potential performance problem - when a lot of line items are invoiced
                apInvoiceLines = GetAPInvoiceLines(pAPIDataHandler.getLinesRowCount("apivln"));

                Cur_Pch = "Select linnum,prtnum,prtdsc,linqty,rcvdte,cancel From pcorln Where RecNum = " + PORec + " Order By pcorln.linnum";

                RowData l_row = connection.ReadData(Cur_Pch);
                foreach (String dataitem in l_row.GetFieldData()) {
                    Cur_Prd_Dta = MBString.ConvertToStringArray(dataitem);
                    LinNum = (int)MBString.Str_Num_Val(Cur_Prd_Dta[1]);

                    // This check added to eliminate a possible Unhandled Exception - so the line numbers are present in the PO
                    if (LinNum <= pAPIDataHandler.getLinesRowCount("apivln")) {
                        // This check added so they won't be trying to invoice something that is not in the PO anymore...
                        var apInvoiceLine = apInvoiceLines.FirstOrDefault(x => x.RowNumber == LinNum);

                        if (apInvoiceLine.Part != MBString.Str_Num_Val(Cur_Prd_Dta[2]) || apInvoiceLine.Description != Cur_Prd_Dta[3].Trim()) {
                            if (warningMessage.Length > 0) {
                                warningMessage = warningMessage + "(#)";
                            }
                            warningMessage = warningMessage + "Purchase order doesn't match invoice on line# " + LinNum + " (Purchase order will NOT be updated!).";
                        } else if (Fct == 1) {
                            decimal invLineTotal = apInvoiceLine.Quantity;

                            if (invLineTotal != 0) {

                                // Available quantity is ordered minus received minus cancelled.
                                // For example, 10 - 6 - 1 = 3, so an invoice quantity of 4 warns.
                                Avl_Qty = MBString.Str_Num_Val(Cur_Prd_Dta[4]) - MBString.Str_Num_Val(Cur_Prd_Dta[5]) - MBString.Str_Num_Val(Cur_Prd_Dta[6]);

                                if (Avl_Qty < invLineTotal) {
                                    if (warningMessage.Length > 0) {
                                        warningMessage = warningMessage + "(#)";
                                    }
                                    warningMessage = warningMessage + "Quantity exceeds PO balance on line# " + LinNum;
                                }
                            }
                        }
                    }

                }
            }

            return retVal;
        }

        /// <summary>
        /// Copies rows 1 through lastRow that hold data, keeping the 1-based row as RowNumber.
        /// </summary>
        private List<APInvoiceLine> GetAPInvoiceLines(int lastRow) {
            mbAPIDataHandler pAPIDataHandler = baseDH;
            int APInvoiceTableIndex = pAPIDataHandler.findLineTable("apivln");

            List<APInvoiceLine> apInvoiceLines = new List<APInvoiceLine>();
            for (int i = 1; i <= lastRow; i++) {
                if (baseDH.RowHasData(APInvoiceTableIndex, i - 1)) {
                    pAPIDataHandler.CurrentLine = i;
                    APInvoiceLine apInvoiceLine = new APInvoiceLine();
                    apInvoiceLine.RowNumber = i;
                    apInvoiceLine.Description = pAPIDataHandler.GetValue("apivln.prtdsc");
                    apInvoiceLine.Part = MBString.Str_Num_Val(pAPIDataHandler.GetValue("apivln.prtnum"));
                    apInvoiceLine.Quantity = MBString.Str_Num_Val(pAPIDataHandler.GetValue("apivln.linqty"));
                    apInvoiceLine.Price = MBString.Str_Num_Val(pAPIDataHandler.GetValue("apivln.linprc"));
                    apInvoiceLines.Add(apInvoiceLine);
                }
            }

            return apInvoiceLines;
        }

        /// <summary>
        /// Adds each invoice row's quantity to the received quantity of the order line with the
        /// same number, then writes the order's received total and balance. It may then set order
        /// status "4" according to two options in MscTbl.
        /// </summary>
        private void SavePOLines(Sage.S100C.SQL.Transaction transaction) {
            string txt_Msc = string.Empty;
            string sLine = string.Empty;
            string fields = string.Empty;
            string values = string.Empty;
            string updateQry = string.Empty;
            decimal curBal = 0;
            decimal curTtl = 0;
            string txt_Qty = string.Empty;
            int LinNum = 0;
            int curAvail = 0;
            bool isQuantitiesZero = false;

            decimal curPo = PORec;

            string selectQry = "Select recnum,linnum,rcvdte,linprc,cancel,linqty From pcorln Where RecNum = " + curPo + " Order By pcorln.linnum";
            string[] poLine = new string[7];

            RowData l_row = MiddleMan.ReadData(transaction, selectQry);
            List<string> data = l_row.GetFieldData();
            if (data.Count > 0) {
                foreach (string datum in data) {
                    // Row fields sit at indexes 1 to 6: recnum, linnum, rcvdte, linprc, cancel,
                    // linqty. curAvail becomes -1 once any line is read, which enables the header
                    // update.
                    poLine = MBString.ConvertToStringArray(datum);
                    curAvail = -1;
                    LinNum = (int)MBString.Str_Num_Val(poLine[2]);

                    // Order lines with no matching invoice row keep their received quantity at the order price
                    {
                        var apInvoiceLine = apInvoiceLines.FirstOrDefault(x => x.RowNumber == LinNum);
                        if (apInvoiceLine.RowNumber != LinNum) {
                            // APInvoiceLine is a struct, so this changes only the local copy. That
                            // copy's price then values the remaining balance.
                            apInvoiceLine.Price = MBString.Str_Num_Val(poLine[4]);
                        }

                        txt_Qty = (MBString.Str_Num_Val(poLine[3]) + apInvoiceLine.Quantity).ToString();

                        // The flag becomes true when some line still has a remaining quantity. The
                        // second auto-close therefore runs only when every line is exhausted.
                        if (MBString.Str_Num_Val(poLine[6]) - MBString.Str_Num_Val(txt_Qty) - MBString.Str_Num_Val(poLine[5]) != 0) {
                            isQuantitiesZero = true;
                        }

                        // For example, ordered 10, received 6 and invoice quantity 4 at price 5
                        // give received 10, a total of 50 and a remaining balance of 0.
                        curTtl += MBNumber.Rnd_Num(MBString.Str_Num_Val(txt_Qty) * MBString.Str_Num_Val(poLine[4]), 2);
                        curBal += MBNumber.Rnd_Num((MBString.Str_Num_Val(poLine[6]) - MBString.Str_Num_Val(txt_Qty) - MBString.Str_Num_Val(poLine[5])) * apInvoiceLine.Price, 2);

                        updateQry = "Select rcvdte from pcorln where recnum = " + MBString.Str_Num_Val(poLine[1]).ToString() + " and linnum = " + MBString.Str_Num_Val(poLine[2]).ToString();
                        MiddleMan.Dbs_Upd_Qry(transaction, updateQry, "rcvdte", txt_Qty);
                    }
                }
            }

            // A negative balance is stored as 0, and anything under 0.005 then qualifies for the
            // first auto-close option.
            if (curBal < 0) {
                curBal = 0;
            }

            values = curTtl.ToString() + "\t" + curBal.ToString();
            fields = "rcvdte\tpchbal";

            if (curAvail == -1) {
                MiddleMan.IsUpdatedField(transaction, "pchord", fields, values, curPo.ToString(), "Recnum", false);
            }

            if (curBal < 0.005m) {
                sLine = "M6M6M1AutCls";
                sLine = MBString.Str_Pad_Wrd(sLine, 150, false).ToUpper();

                txt_Msc = MiddleMan.GetField(transaction, "MscTbl", "DtaLin", sLine, "dtanme");

                if (txt_Msc == "True")  // If the option is true
                {
                    MiddleMan.IsUpdatedField(transaction, "pchord", "status", "4", curPo.ToString(), "Recnum", false);
                }
            }

            if (!isQuantitiesZero) {
                sLine = "M6M6M1AutClsQuantitiesEqualZero";
                sLine = MBString.Str_Pad_Wrd(sLine, 150, false).ToUpper();

                string autoCloseQtyZero = MiddleMan.GetField(transaction, "MscTbl", "DtaLin", sLine, "dtanme");

                if (autoCloseQtyZero == "True") {
                    MiddleMan.IsUpdatedField(transaction, "pchord", "status", "4", curPo.ToString(), "Recnum", false);
                }
            }

        }

        /// <summary>
        /// Adds each referenced line's extended total to billed and recomputes remain. For example,
        /// contract 10000, billed 4000 and a line of 1500 give billed 5500 and remain 4500. The
        /// header then gets the sums over all lines of SubconRec.
        /// </summary>
        private void SaveSubconLines(Sage.S100C.SQL.Transaction transaction) {
            string Stb_Ref = string.Empty;
            string Cur_Rmq = string.Empty;
            decimal curSubc = 0;
            decimal curBltd = 0;
            decimal curRmnd = 0;
            decimal curNewBltd = 0;
            decimal curNewRmnd = 0;
            string fields = string.Empty;
            string values = string.Empty;
            string selectedfields = string.Empty;
            string whereQuery = string.Empty;
            decimal curTotalBillAmount = 0;
            decimal curTotalBalanceAmount = 0;
            string[] refs = new string[3];

            decimal curSbc = SubconRec;

            int apLines = baseDH.findLineTable("apivln");

            for (int loop = 1; loop <= baseDH.getLinesRowCount("apivln"); loop++) {
                if (baseDH.RowHasData(apLines, loop - 1)) {
                    baseDH.CurrentLine = loop;
                    Cur_Rmq = baseDH.GetValue("apivln.linref");

                    if (Cur_Rmq.Length > 0 && Cur_Rmq != "USETAX") {
                        Dictionary<string, string> lineKey = new Dictionary<string, string> { { "recnum", curSbc.ToString() }, { "linref", Cur_Rmq } };
                        Stb_Ref = MiddleMan.GetField(transaction, "sbcnln", "cntrct,billed,remain", lineKey);
                        curSubc = MBString.Str_Num_Val(Str.Str_Nxt_Str(1, ref Stb_Ref, "\t"));
                        curBltd = MBString.Str_Num_Val(Str.Str_Nxt_Str(1, ref Stb_Ref, "\t"));
                        curRmnd = MBString.Str_Num_Val(Str.Str_Nxt_Str(1, ref Stb_Ref, "\t"));
                        curNewBltd = curBltd + MBString.Str_Num_Val(baseDH.GetValue("apivln.extttl"));
                        curNewRmnd = curSubc - curNewBltd;
                        fields = "billed\tremain";
                        values = curNewBltd.ToString() + "\t" + curNewRmnd.ToString();

                        MiddleMan.IsUpdatedRecord(transaction, "sbcnln", fields, values, lineKey);
                    }
                }
            }

            // The line totals are read after the updates above, in the same transaction.
            selectedfields = "billed,remain";
            whereQuery = "Select " + selectedfields + " from sbcnln where recnum = " + curSbc;

            RowData l_row = MiddleMan.ReadData(transaction, whereQuery);
            List<string> data = l_row.GetFieldData();

            foreach (string datum in data) {
                refs = MBString.ConvertToStringArray(datum);
                curTotalBillAmount = curTotalBillAmount + MBString.Str_Num_Val(refs[1]);
                curTotalBalanceAmount = curTotalBalanceAmount + MBString.Str_Num_Val(refs[2]);
            }

            fields = "invttl\tbalttl";
            values = curTotalBillAmount.ToString() + "\t" + curTotalBalanceAmount.ToString();

            MiddleMan.IsUpdatedField(transaction, "subcon", fields, values, curSbc.ToString(), "recnum", false);
        }

        /// <summary>
        /// Uses the same first-match "SALES TAX" rule as calculateFields, over every row, so both
        /// steps find the same sales tax line.
        /// </summary>
        private decimal GetSalesTaxAmount() {
            mbAPIDataHandler pAPIDataHandler = baseDH;

            decimal curSlsstx = 0;

            for (int i = 1; i <= pAPIDataHandler.getLinesRowCount("apivln"); i++) {
                pAPIDataHandler.CurrentLine = i;
                String invoiceLineDescKeyword = pAPIDataHandler.GetValue("apivln.prtdsc");

                if ((invoiceLineDescKeyword != null) && (invoiceLineDescKeyword.ToUpper().IndexOf("SALES TAX") > -1)) {
                    curSlsstx = Str.Str_Num_Val(pAPIDataHandler.GetValue("apivln.extttl"));
                    break;
                }
            }

            return curSlsstx;
        }

        public bool publishData() {
            return false;
        }

        /// <summary>
        /// A value type, so each lookup returns a copy. Changing a field on the copy leaves the
        /// list entry unchanged.
        /// </summary>
        public struct APInvoiceLine {
            public int RowNumber;
            public decimal Part;
            public string Description;
            public decimal Quantity;
            public decimal Price;
        }
    }
}
