/*
 * Recalculates and checks work orders. calculateFields first calls WorkOrder_Dsp_Ttl, which
 * rebuilds each srvlin row's extended quantity and price, its Canadian taxes when that edition
 * runs, and the srvinv tax, total, balance and discount fields. calculateFields then numbers the
 * order and invoice when srvinv.recnum is zero, rejects deposit changes, defaults the period and
 * copies the client to every line. validateObj checks the province, location, job and asset
 * entries and then defers to the default handler. All methods read and write through the data
 * handler kept by setbase.
 */
namespace Sage.VELNENIX.API
{
    using Sage.VELNENIX.FoundationGlobals;
    using Sage.VELNENIX.StringUtilities;
    using Sage.VELNENIX.NumberUtilities;
    using Sage.VELNENIX.DataAccess;
    using Sage.VELNENIX.BusinessLogic;
    using Sage.VELNENIX.API.Setup;
    using System.Data;
    using System;

    internal class WorkOrderHandler : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        // Methods
        static WorkOrderHandler()
        {
            mbAPIGlobal ap = new mbAPIGlobal();
        }

        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler base2 = this.baseDH;

            int ordNum = 0;
            // Totals are rebuilt before anything else; a positive value from the returned enum is
            // treated as an error and returned, which skips numbering and the later steps.
            ordNum = (int)this.WorkOrder_Dsp_Ttl(errHandler, 0);
            if (ordNum > 0)
            {
                return ordNum;
            }

            // A zero record number leads to numbering: the order number comes from
            // MiddleMan.GetNextField when blank, and only after that can a blank invoice number
            // copy it, so these two steps must stay in this order.
            if (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.recnum")) == 0)
            {
                if (base2.GetValue("srvinv.ordnum").Trim().Length == 0)
                {
                    base2.PutValue("srvinv.ordnum", Sage.VELNENIX.DataAccess.MiddleMan.GetNextField(mbAPIGlobal.GetController().Session.Connection, "srvinv", "ordnum"));
                }
                if (base2.GetValue("srvinv.invnum").Trim().Length == 0)
                {
                    base2.PutValue("srvinv.invnum", base2.GetValue("srvinv.ordnum")); // invoice with same number as order
                }
            }

            int errNum = 0;
            // Changing the deposit field fails with 14201, but by then the totals and any new
            // numbers have already been written to the record.
            if (base2.get_HeaderFieldModified(base2.findHdrFld("srvinv.depost")))
            {
                errNum = 14201;
                errHandler.SetError(errNum, "Current version of API does not support Deposits on Work Orders");
                return errNum;
            }

            if (base2.GetValue("srvinv.actper").Trim() == "")
            {
                base2.PutValue("srvinv.actper", mbGlobals.CmpPer().ToString());
            }

            decimal clientNumber = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.clnnum"));

            // force client to all lines
            int tableNo = base2.findLineTable("srvlin");

            // The row count is read on each pass and deleted rows are not skipped, so every row,
            // deleted or not, gets the header's client number as parsed and reprinted by
            // decimal.ToString.
            int i = 1;
            while (i <= base2.get_LinesRowCount(tableNo))
            {
                base2.CurrentLine = i;
                base2.PutValue("srvlin.clnnum", clientNumber.ToString());
                i++;
            }

            return 0;
        }

        /// <summary>
        /// Recomputes only when srvinv.recnum is zero or srvinv.status is above 5; otherwise it
        /// just copies invbal to invnet. Line results feed per-edition sums, which are then written
        /// to the header, so the header figures come from the line pass just before them.
        /// </summary>
        private enumErrorNumber WorkOrder_Dsp_Ttl(mbAPIErrorHandler errHandler, int SrcType)
        {
            mbAPIDataHandler base2 = this.baseDH;

            decimal taxExmNum = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.taxdst"));

            decimal clientRecNum = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.clnnum"));

            // The client's dscrte value, read once here, becomes the percentage applied to the
            // order when dscavl is set further down.
            decimal taxableReportingLevel = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "reccln", "dscrte", clientRecNum.ToString(), "recnum"));

            // cntRow starts at 1 and then keeps the quantity of the last assembly line seen, so an
            // "L" line before any assembly line is multiplied by 1.
            decimal cntRow;
            cntRow = 1M;

            decimal partQty;
            partQty = 0M;

            decimal wrkPrq;
            wrkPrq = 0M;

            decimal extPrc;
            extPrc = 0M;

            string slsTax;
            slsTax = string.Empty;

            decimal taxAbl;
            taxAbl = 0M;

            decimal noTax;
            noTax = 0M;

            decimal gstSbj;
            gstSbj = 0M;

            decimal pstSbj;
            pstSbj = 0M;

            decimal hstSbj;
            hstSbj = 0M;

            decimal mSlsTax;
            mSlsTax = 0M;

            decimal mLgrAmt;
            mLgrAmt = 0M;

            decimal mOrdTtl;
            mOrdTtl = 0M;

            int tableNo;
            tableNo = 0;

            // ld_ven1099Threshold stays 0 and is passed as it is to Lgr_Clc_Stx.
            decimal ld_ven1099Threshold;
            ld_ven1099Threshold = 0M;

            int mstLin;
            mstLin = 0;

            decimal extQty = 0M;

            decimal ordTtlNet;
            ordTtlNet = 0M;

            decimal crdBal;
            crdBal = 0M;

            decimal asmNum;
            asmNum = 0M;

            string asmChk = string.Empty;

            int gstRateWorkOrder;
            gstRateWorkOrder = 0;

            decimal pstRateWorkOrder;
            pstRateWorkOrder = 0M;

            decimal hstRateWorkOrder;
            hstRateWorkOrder = 0M;

            decimal mGstAmt;
            mGstAmt = 0;
            decimal mPstAmt;
            mPstAmt = 0;
            decimal mHstAmt;
            mHstAmt = 0;

            decimal mGstSbj;
            mGstSbj = 0;
            decimal mPstSbj;
            mPstSbj = 0;
            decimal mHstSbj;
            mHstSbj = 0;
            decimal mGstOnPstSbj;
            mGstOnPstSbj = 0;

            decimal mInvAmt;
            mInvAmt = 0;

            decimal mGstRateCanada = 0;
            decimal mPstRateCanada = 0;
            decimal mHstRateCanada = 0;
            bool mIsPstCompoundedCanada = false;

            if ((Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.recnum")) == 0) || (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.status")) > 5M))
            {
                if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    // Canadian rates and the compounding flag are fetched once per call and reused
                    // for every line; when that method leaves them untouched, they stay at 0 and
                    // false.
                    SetCanadaTaxRatesFromLocationProvince(clientRecNum, ref mGstRateCanada, ref mPstRateCanada, ref mHstRateCanada, ref mIsPstCompoundedCanada);
                
                }

                // recalc distribution from detail lines
                tableNo = base2.findLineTable("srvlin");
                // A missing table records 10000 on the handler but returns eInternalError, and
                // calculateFields passes on the enum's integer value only if it is positive.
                if (tableNo < 0)
                {
                    int currentLine = 10000;
                    errHandler.SetError(currentLine, "Service line table not found");
                    return enumErrorNumber.eInternalError;
                }

                int numberOfRows = base2.get_LinesRowCount(tableNo);
                // Rows are one-based and deleted rows are skipped entirely, including for cntRow.
                // For example, an assembly line with prtqty 3 and prtprc 50 gives extprc 150 and
                // sets cntRow to 3; a following "L" line with prtqty 2 and prtprc 10 then gets
                // extqty 6 and extprc 60.
                for (int i = 1; i <= base2.get_LinesRowCount(tableNo); i++)
                {
                    base2.CurrentLine = i;
                    if (!base2.isRowDeleted(tableNo, i))
                    {

                        asmNum = MBString.Str_Num_Val(base2.GetValue("srvlin.asmnum"));
                        asmChk = base2.GetValue("srvlin.asmchk");

                        if (asmNum > 0)         // asm
                        {
                            cntRow = MBString.Str_Num_Val(base2.GetValue("srvlin.prtqty"));
                            extPrc = MBString.Str_Num_Val(base2.GetValue("srvlin.prtprc"));
                            partQty = cntRow;
                            extPrc = MBNumber.Rnd_Num(cntRow * extPrc, 2);
                        }
                        else
                        {
                            partQty = MBString.Str_Num_Val(base2.GetValue("srvlin.prtqty"));
                            switch (asmChk)
                            {
                                case "L":
                                    partQty = partQty * cntRow;   // multiple of kit quantity
                                    break;

                                // An "R" line multiplies by the extqty already written to the line
                                // above, which is set because rows run in ascending order; after
                                // the example "L" line, an "R" line with prtqty 4 gets 24. The
                                // first row has no line above and gets quantity 0.
                                case "R":
                                    if (i > 1)
                                    {
                                        // multiply by the previous line's extended quantity
                                        base2.CurrentLine = i - 1;
                                        decimal kitQty = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvlin.extqty"));
                                        base2.CurrentLine = i;
                                        partQty = partQty * kitQty;
                                    }
                                    else
                                    {
                                        partQty = 0;
                                    }
                                    break;
                                default:
                                    break;
                            }

                            wrkPrq = MBString.Str_Num_Val(base2.GetValue("srvlin.prtprc"));     //unitprice
                            extPrc = MBNumber.Rnd_Num(partQty * wrkPrq, 2);          // income $
                        }

                        slsTax = "";

                        // Quantities smaller than 0.0001 in either direction are blanked instead
                        // of written as 0.0000; others are written with four decimals and
                        // thousands separators, as in 1,234.5000.
                        if (System.Math.Abs((double)partQty) >= 0.0001)
                        {
                            base2.PutValue("srvlin.extqty", partQty.ToString("###,###,##0.0000"));
                        }
                        else
                        {
                            base2.PutValue("srvlin.extqty", "");
                        }

                        base2.PutValue("srvlin.extprc", MBString.Str_Fmt_Num(extPrc));

                        if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                        {
                            // The row's tax amounts are written first and read back below, so this
                            // call must stay ahead of the sums; a zero extprc clears the row's
                            // subject flags, so such a row adds nothing to the subject totals.
                            CalculateCanadaSalesTaxForGridRow(base2, extPrc, mGstRateCanada, mPstRateCanada, mHstRateCanada, mIsPstCompoundedCanada);
                            mInvAmt += extPrc;
                            if (base2.GetValue("srvlin.gstsbj").ToUpper() == "Y")
                            {
                                mGstSbj += extPrc;
                            }
                            mGstAmt += Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvlin.gstamt"));
                            if (base2.GetValue("srvlin.pstsbj").ToUpper() == "Y")
                            {
                                // in the case of work orders, these are called pstsbj, not pstsub, unlike AR inv lines which are called pstsub.
                                mPstSbj += extPrc;
                                // mGstOnPstSbj collects the GST on PST-subject lines so that the
                                // header PST base can include it when PST is compounded.
                                mGstOnPstSbj += Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvlin.gstamt"));
                            }
                            mPstAmt += Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvlin.pstamt"));
                            if (base2.GetValue("srvlin.hstsbj").ToUpper() == "Y")
                            {
                                mHstSbj += extPrc;
                            }
                            mHstAmt += Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvlin.hstamt"));
                        }
                        else if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                        {
                            mInvAmt += extPrc;
                            if (base2.GetValue("srvlin.slstax").ToUpper() == "Y")
                            {
                                // A non-blank exemption number on the order overrides a taxable
                                // line: the line's flag is rewritten to "N" and its amount is
                                // counted as non-taxable.
                                if (base2.GetValue("srvinv.exmnum").Length > 0)
                                {
                                    base2.PutValue("srvlin.slstax", "N");        // if an item flag is taxed, but the flag for the order is exempt, force to "N"
                                    noTax += extPrc;  // not taxed but item flag is taxable
                                }
                                else
                                {
                                    taxAbl += extPrc;   // also taxed, and so count the same for tax
                                }
                            }
                            else
                            {
                                noTax += extPrc;        // not taxable
                            }
                        }
                    }
                }

                if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                {
                    var locnum = MBString.Str_Num_Val(base2.GetValue("srvinv.locnum"));
                    // SrcType is 0 when called from calculateFields, so from there only a status
                    // of 10 switches the rate argument to -1.
                    if ((SrcType == 10) || (MBString.Str_Num_Val(base2.GetValue("srvinv.status")) == 10))
                    {
                        gstRateWorkOrder = -1;
                    }
                    mSlsTax = mbGlobals.Lgr_Clc_Stx(taxAbl, ld_ven1099Threshold, taxExmNum, "11-2", gstRateWorkOrder, locnum, clientRecNum, mbGlobals.CmpPer(), mbGlobals.CurrentFiscalYear());

                    // A tax below half a cent in size leaves slstax blank, though invttl on the
                    // next lines still adds the amount as computed.
                    if (System.Math.Abs((double)mSlsTax) >= 0.005)     // check for minimal tax
                    {
                        base2.PutValue("srvinv.slstax", MBString.Str_Fmt_Cur(mSlsTax));
                    }
                    else
                    {
                        base2.PutValue("srvinv.slstax", "");
                    }

                    base2.PutValue("srvinv.taxabl", MBString.Str_Fmt_Num(taxAbl));
                    base2.PutValue("srvinv.nontax", MBString.Str_Fmt_Num(noTax));
                    base2.PutValue("srvinv.invttl", MBString.Str_Fmt_Num(mInvAmt + mSlsTax));
                    // ttlpad is dsctkn plus amtpad, and invbal is invttl, re-read from its
                    // formatted field, minus that sum; invttl 1,080.00 with 30 taken and 200 paid
                    // gives ttlpad 230.00 and invbal 850.00.
                    mLgrAmt = MBString.Str_Num_Val(base2.GetValue("srvinv.dsctkn")) + MBString.Str_Num_Val(base2.GetValue("srvinv.amtpad"));
                    base2.PutValue("srvinv.ttlpad", MBString.Str_Fmt_Num(mLgrAmt));
                    mOrdTtl = MBString.Str_Num_Val(base2.GetValue("srvinv.invttl")) - mLgrAmt;

                    base2.PutValue("srvinv.invbal", MBString.Str_Fmt_Num(mOrdTtl));
                    // dscavl is dscrte percent of the line total rounded to two places, so 2
                    // percent of 1,000.00 gives 20.00; with dscrte 0 the field keeps its existing
                    // value and only the cap below applies.
                    if (taxableReportingLevel != 0)
                    {
                        base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(MBNumber.Rnd_Num(taxableReportingLevel * (noTax + taxAbl) / 100, 2)));
                    }

                    // The discount is capped at the balance: a positive balance limits it from
                    // above, a negative one limits it from below, and a zero balance blanks it.
                    // With invbal 15.00, a dscavl of 20.00 becomes 15.00.
                    if (mOrdTtl > 0)
                    {
                        if (MBString.Str_Num_Val(base2.GetValue("srvinv.dscavl")) > mOrdTtl)
                        {
                            base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(mOrdTtl));
                        }
                    }
                    else if (mOrdTtl < 0)
                    {
                        if (MBString.Str_Num_Val(base2.GetValue("srvinv.dscavl")) < mOrdTtl)
                        {
                            base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(mOrdTtl));
                        }
                    }
                    else
                    {
                        base2.PutValue("srvinv.dscavl", "");
                    }
                }
                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    // Line taxes were kept at four decimals, so the sums are rounded once here
                    // with halves going away from zero; three lines of 0.0125 sum to 0.0375 and
                    // round to 0.04.
                    mPstAmt = Math.Round(mPstAmt, 2, MidpointRounding.AwayFromZero);
                    mGstAmt = Math.Round(mGstAmt, 2, MidpointRounding.AwayFromZero);
                    mHstAmt = Math.Round(mHstAmt, 2, MidpointRounding.AwayFromZero);

                    base2.PutValue("srvinv.gstsbj", MBString.Str_Fmt_Cur(mGstSbj));
                    base2.PutValue("srvinv.gstamt", MBString.Str_Fmt_Cur(mGstAmt));
                    // When PST is compounded, its base includes the GST charged on PST-subject
                    // lines, so a 100.00 line with 5.00 GST reports pstsbj 105.00.
                    if (mIsPstCompoundedCanada)
                    {
                        base2.PutValue("srvinv.pstsbj", MBString.Str_Fmt_Cur(mPstSbj + mGstOnPstSbj));
                    }
                    else
                    {
                        base2.PutValue("srvinv.pstsbj", MBString.Str_Fmt_Cur(mPstSbj));
                    }
                    base2.PutValue("srvinv.pstamt", MBString.Str_Fmt_Cur(mPstAmt));
                    base2.PutValue("srvinv.hstsbj", MBString.Str_Fmt_Cur(mHstSbj));
                    base2.PutValue("srvinv.hstamt", MBString.Str_Fmt_Cur(mHstAmt));

                    base2.PutValue("srvinv.invamt", MBString.Str_Fmt_Cur(mInvAmt));
                    base2.PutValue("srvinv.slstax", MBString.Str_Fmt_Cur(mPstAmt + mGstAmt + mHstAmt));
                    base2.PutValue("srvinv.invttl", MBString.Str_Fmt_Cur(mInvAmt + mPstAmt + mGstAmt + mHstAmt));

                    mLgrAmt = MBString.Str_Num_Val(base2.GetValue("srvinv.dsctkn")) + MBString.Str_Num_Val(base2.GetValue("srvinv.amtpad"));
                    base2.PutValue("srvinv.ttlpad", MBString.Str_Fmt_Num(mLgrAmt));
                    // Unlike the US branch, the balance is computed from the rounded amounts
                    // directly rather than re-read from invttl.
                    mOrdTtl = mInvAmt + mPstAmt + mGstAmt + mHstAmt - mLgrAmt;

                    base2.PutValue("srvinv.invbal", MBString.Str_Fmt_Num(mOrdTtl, 0));
                    if (taxableReportingLevel != 0)
                    {
                        // Here the discount percentage applies to mInvAmt, the sum of line prices
                        // before tax.
                        base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(MBNumber.Rnd_Num(taxableReportingLevel * mInvAmt / 100, 2), 0));
                    }

                    if (mOrdTtl > 0)
                    {
                        if (MBString.Str_Num_Val(base2.GetValue("srvinv.dscavl")) > mOrdTtl)
                        {
                            base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(mOrdTtl, 0));
                        }
                    }
                    else if (mOrdTtl < 0)
                    {
                        if (MBString.Str_Num_Val(base2.GetValue("srvinv.dscavl")) < mOrdTtl)
                        {
                            base2.PutValue("srvinv.dscavl", MBString.Str_Fmt_Num(mOrdTtl, 0));
                        }
                    }
                    else
                    {
                        base2.PutValue("srvinv.dscavl", "");
                    }

                }
            }

            // Runs whether or not the recalculation above ran, so invnet mirrors invbal as parsed
            // and reformatted.
            base2.PutValue("srvinv.invnet", MBString.Str_Fmt_Num(MBString.Str_Num_Val(base2.GetValue("srvinv.invbal"))));

            return enumErrorNumber.eSuccess;
        }

        public bool publishData()
        {
            return true;
        }

        public void setbase(mbAPIDataHandler dh)
        {
            // Only the first non-null handler is kept, so later calls cannot replace it.
            if (this.baseDH == null)
            {
                this.baseDH = dh;
            }
        }

        public void setdef(MBObjStateHandler def)
        {
            if (this.defHandler == null)
            {
                this.defHandler = def;
            }
        }

        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            // Needs setdef to have been called, since defHandler is used without a null check.
            return this.defHandler.validateFields(strVerb, eh);
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            // Check for Canada: Province will never be blank - would mean missing required.
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                string state = this.baseDH.GetValue("srvinv.state_");
                if (state.Length == 0)
                {
                    eh.SetError(14201, "Missing required Province.");
                    return 14201;
                }
            }

            string str = string.Empty;
            string str2 = string.Empty;
            bool boolVal = false;
            // Only slots 1 and 2 are filled and passed to isValidCompoundFK, holding the client
            // number and then the location or equipment number.
            string[] inArrValues = new string[3];

            // Validate Location
            int fieldNumber = this.baseDH.findHdrFld("srvinv.locnum");
            // The location is checked only when its header field is flagged modified; on failure
            // 14051 is recorded with text such as "srvinv.clnnum 42 srvinv.locnum 3".
            if (this.baseDH.get_HeaderFieldModified(fieldNumber))
            {
                inArrValues[1] = this.baseDH.GetValue("srvinv.clnnum");
                inArrValues[2] = this.baseDH.GetValue("srvinv.locnum");
                boolVal = mbAPIGlobal.isValidCompoundFK("srvloc", inArrValues);
                if (!boolVal)
                {
                    eh.SetError(14051, "srvinv.clnnum " + inArrValues[1] + " srvinv.locnum " + inArrValues[2]);
                    return 14051;
                }
            }

            // Validate Job
            if (Sage.VELNENIX.DataAccess.JobSecurity.UserSubjectToJobSecurity)
            {
                fieldNumber = this.baseDH.findHdrFld("srvinv.jobnum");
                if (this.baseDH.get_HeaderFieldModified(fieldNumber))
                {
                    // Check if non-zero value entered for Job field
                    if (MBString.Str_Num_Val(this.baseDH.GetValue("srvinv.jobnum")) == 0)
                    {
                        eh.SetError(14201, "Missing job entry required for users subject to job security.");
                        return 14201;
                    }
                }
            }

            string subStr = string.Empty;

            // Validate Asset
            var tableNumber = this.baseDH.findLineTable("srvlin");
            if (tableNumber != -1)
            {
                for (int rowNumber = 0; rowNumber <= (this.baseDH.get_LinesRowCount(tableNumber) - 1); rowNumber++)
                {
                    if (this.baseDH.get_LinesRowModified(tableNumber, rowNumber))
                    {
                        fieldNumber = this.baseDH.findLinesFld("srvlin", "eqpnum");
                        if (this.baseDH.get_LinesFieldModified(tableNumber, rowNumber, fieldNumber))
                        {
                            this.baseDH.CurrentLine = rowNumber + 1;
                            inArrValues[1] = this.baseDH.GetValue("srvinv.clnnum");
                            inArrValues[2] = this.baseDH.GetValue("srvlin.eqpnum");
                            boolVal = mbAPIGlobal.isValidCompoundFK("srveqp", inArrValues);
                            if (!boolVal)
                            {
                                eh.SetError(14051, "srvinv.clnnum " + inArrValues[1] + " srvlin.eqpnum " + inArrValues[2]);
                                return 14051;
                            }
                        }
                    }
                }
            }

            return this.defHandler.validateObj(strVerb, eh);
        }

        /// <summary>
        /// Computes one row's taxes as percentages of the line amount and writes them with four
        /// decimals. For 100.00 at GST 5 and PST 7, compounded PST is 105.00 × 7 / 100 = 7.35,
        /// otherwise 7.00, and HST 13 gives 13.00. Each tax is computed only when its subject flag
        /// is "Y", in either letter case.
        /// </summary>
        private void CalculateCanadaSalesTaxForGridRow(mbAPIDataHandler dh, decimal amountSubjectToTax, decimal gstRate, decimal pstRate, decimal hstRate, bool isPstCompounded)
        {
            if (amountSubjectToTax != 0)
            {
                decimal gstAmount = 0;
                decimal pstAmount = 0;
                decimal hstAmount = 0;

                bool inclGst = dh.GetValue("srvlin.gstsbj").ToUpper() == "Y";
                bool inclPst = dh.GetValue("srvlin.pstsbj").ToUpper() == "Y";
                bool inclHst = dh.GetValue("srvlin.hstsbj").ToUpper() == "Y";

                if (inclGst)
                {
                    gstAmount = ((amountSubjectToTax * gstRate) / 100);
                }
                if (inclPst)
                {
                    if (isPstCompounded)
                    {
                        pstAmount = (((amountSubjectToTax + gstAmount) * pstRate) / 100);
                    }
                    else
                    {
                        pstAmount = ((amountSubjectToTax * pstRate) / 100);
                    }
                }
                if (inclHst)
                {
                    hstAmount = ((amountSubjectToTax * hstRate) / 100);
                }

                dh.PutValue("srvlin.gstamt", MBString.Str_Fmt_Num(gstAmount, 4));
                dh.PutValue("srvlin.pstamt", MBString.Str_Fmt_Num(pstAmount, 4));
                dh.PutValue("srvlin.hstamt", MBString.Str_Fmt_Num(hstAmount, 4));
            }
            else
            {
                // At zero amount the subject flags are blanked along with the amounts, so the
                // caller's flag checks for this row find nothing subject.
                dh.PutValue("srvlin.gstsbj", "");
                dh.PutValue("srvlin.gstamt", "");
                dh.PutValue("srvlin.pstsbj", "");
                dh.PutValue("srvlin.pstamt", "");
                dh.PutValue("srvlin.hstsbj", "");
                dh.PutValue("srvlin.hstamt", "");
            }
        }

        /// <summary>
        /// Picks the rates for the whole order: a client exempt from both GST and PST gets all
        /// zeros; otherwise rates set on the order win when their sum is non-zero, and the
        /// province's rates apply when it is zero.
        /// </summary>
        private void SetCanadaTaxRatesFromLocationProvince(decimal clientNumber, ref decimal gstRate, ref decimal pstRate, ref decimal hstRate, ref bool isPstComp)
        {
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                mbAPIDataHandler base2 = this.baseDH;

                // The client's two exemption fields come back tab-separated and are read in order,
                // catxex then pstexm; each counts as exempt only when it parses to exactly 1.
                string taxData = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "reccln", "catxex,pstexm", clientNumber.ToString(), "recnum");
                bool isGstExempt = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref taxData, "\t")) == 1;
                bool isPstExempt = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref taxData, "\t")) == 1;

                string state = base2.GetValue("srvinv.state_");
                if (!isGstExempt || !isPstExempt)
                {
                    // With srvinv.recnum zero and no province, the method returns without touching
                    // the caller's variables, so they keep the values passed in.
                    if ((Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(base2.GetValue("srvinv.recnum")) == 0) && (state.Length == 0))
                    {
                        return;
                    }
                    else
                    {
                        // Rates set on the work order take precedence over those of the province
                        decimal gstRateWorkOrder = MBString.Str_Num_Val(base2.GetValue("srvinv.gstrte"));
                        decimal pstRateWorkOrder = MBString.Str_Num_Val(base2.GetValue("srvinv.pstrte"));
                        decimal hstRateWorkOrder = MBString.Str_Num_Val(base2.GetValue("srvinv.hstrte"));
                        // Order rates of 5, 0 and 0 sum to 5 and are used as they stand, with
                        // pstcmp 1 turning compounding on; the client's exemptions are not applied
                        // on this path.
                        if ((gstRateWorkOrder + pstRateWorkOrder + hstRateWorkOrder) != 0)
                        {
                            if (MBString.Str_Num_Val(base2.GetValue("srvinv.pstcmp")) == 1)
                            {
                                isPstComp = true;
                            }
                            else
                            {
                                isPstComp = false;
                            }
                            gstRate = gstRateWorkOrder;
                            pstRate = pstRateWorkOrder;
                            hstRate = hstRateWorkOrder;
                            return;
                        }

                        CanadaSalesTax.GetCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, state, out gstRate, out pstRate, out hstRate, out isPstComp);

                        // After the province lookup, a PST exemption zeroes only PST, while a GST
                        // exemption zeroes both GST and HST.
                        if (isPstExempt)
                        {
                            pstRate = 0;
                        }
                        if (isGstExempt)
                        {
                            hstRate = 0;
                            gstRate = 0;
                            return;
                        }
                    }
                }
                else
                {
                    gstRate = 0;
                    pstRate = 0;
                    hstRate = 0;
                    isPstComp = false;
                }
            }
        }
    }
}
