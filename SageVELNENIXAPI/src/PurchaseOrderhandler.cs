/*
 * Derives a purchase order's calculated fields and validates add and modify requests for it,
 * working on the header and line values held in an mbAPIDataHandler. The base data handler and a
 * default state handler are injected once through setbase and setdef. calculateFields reads every
 * line to fill the line extension, the header totals and the edition-specific tax fields.
 * validateObj checks header edits, per-line account and part rules and job budget limits, then
 * hands over to the default handler. Its budget check first asks ValidateExistingPOOverBudget
 * whether a modify changes any cost grouping enough to need checking. PurchaseOrderOverBudget then
 * compares grouped open amounts, with tax, against the job budget, and ExistingPOAmount supplies
 * the stored totals to compare against.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.NumberUtilities;

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// Lines are addressed by setting CurrentLine on the data handler, counting from 1, so every
    /// method here moves that cursor and leaves it on the last line it read.
    /// </summary>
    class PurchaseOrderhandler : MBObjStateHandler
    {
        /// <summary>
        /// The handler whose header and line values every method reads and writes.
        /// </summary>
        private mbAPIDataHandler baseDH;
        /// <summary>
        /// Receives validateFields, and validateObj after its own checks, so it must be set before
        /// either is called.
        /// </summary>
        private MBObjStateHandler defHandler;

        /// <summary>
        /// Constructs an mbAPIGlobal once, before the class is first used; the instance itself is
        /// not kept.
        /// </summary>
        static PurchaseOrderhandler()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first call takes effect and later calls are ignored.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        {
            if (baseDH == null)
                this.baseDH = dh;
        }

        /// <summary>
        /// Like setbase, only the first handler passed is kept.
        /// </summary>
        public void setdef(MBObjStateHandler def)
        {
            if (defHandler == null)
                this.defHandler = def;
        }

        /// <summary>
        /// Returns 0 when it finishes, or 10000 with an error when the pcorln line table is
        /// missing. It works in one pass over the lines, then writes the header totals.
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler dh = this.baseDH;
            int rc = 0;

            //
            // Tag field calculation
            // Header level default values
            //         

            int lineTblIdx = dh.findLineTable("pcorln");
            if (lineTblIdx < 0)
            {
                // Nothing is calculated or written when the line table cannot be found.
                rc = 10000;
                errHandler.SetError(rc, "Purchase Order Line (pcorln) table not found");
                return rc;
            }


            decimal orderReceived = 0;
            decimal orderCurrent = 0;
            decimal orderCancel = 0;
            decimal poExtTotal = 0;
            decimal poOpenTotals = 0;
            decimal poTaxtotals = 0;
            decimal poSalesTax = 0;
            decimal taxrate = 0;
            decimal taxableTotal = 0;
            decimal taxableCancelTotal = 0;
            string stRes = string.Empty;
            string stTaxRateId = string.Empty;
            decimal enti2 = 0;
            decimal enti3 = 0;
            decimal taxAmtGST = 0;
            decimal taxAmtPST = 0;
            decimal taxAmtVAT = 0;
            bool recalcPst = false;
            // Vendor tax rates are fetched once per call and apply to every line. recalcPst
            // decides whether provincial tax is charged on the GST-inclusive amount.
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                decimal vendor = MBString.Str_Num_Val(dh.GetValue("pchord.vndnum"));
                CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, vendor, out taxAmtGST, out taxAmtPST, out taxAmtVAT, out recalcPst);
            }
            // If jobnum present, phsnum must be valid (non-blank)
            if (MBString.Str_Num_Val(dh.GetValue("pchord.jobnum")) > 0 && dh.GetValue("pchord.phsnum") == string.Empty)
            {
                // A job with a blank phase gets phase "0", so later numeric reads of phsnum see a
                // value.
                dh.PutValue("pchord.phsnum", "0");
            }

            // Order Number - pull next number if not entered
            if (dh.GetValue("pchord.ordnum") == string.Empty)
            {
                // A blank order number is filled from the next-number source before any validation
                // runs.
                string strField = MiddleMan.GetNextField(mbAPIGlobal.GetController().Session.Connection, "pchord.ordnum");
                dh.PutValue("pchord.ordnum", strField);
            }

            // Initialize tax district rate for later processing
            string strTaxDist = dh.GetValue("pchord.taxdst");
            // The tax district is treated as a number, and values of 0 or less mean no district;
            // the non-Canada taxability logic and the sales tax below depend on it.
            int slsTaxInd = (int)MBString.Str_Num_Val(strTaxDist);
            #region Calculate Line Taxability and Sales Tax Information
            decimal taxDistAmt = 0;
            decimal taxAmount = 0;
            // Loop through all lines
            for (int i = 1; i <= dh.get_LinesRowCount(lineTblIdx); i++)
            {
                dh.CurrentLine = i;
                // Deleted rows add nothing to the totals and keep their stored extension.
                if (!dh.isRowDeleted(lineTblIdx, i))
                {
                    //
                    // Total Rcvd
                    //
                    orderReceived += MBNumber.Rnd_Num(MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")) *
                                                       MBString.Str_Num_Val(dh.GetValue("pcorln.rcvdte")), 2);
                    orderCurrent += MBNumber.Rnd_Num(MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")) *
                                                       MBString.Str_Num_Val(dh.GetValue("pcorln.currnt")), 2);
                    orderCancel += MBNumber.Rnd_Num(MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")) *
                                                       MBString.Str_Num_Val(dh.GetValue("pcorln.cancel")), 2);
                    // The open amount is (ordered - received - cancelled) times price, rounded per
                    // line. For example, 10 ordered, 4 received and 1 cancelled at 2.50 add 12.50.
                    poOpenTotals += MBNumber.Rnd_Num((MBString.Str_Num_Val(dh.GetValue("pcorln.linqty")) -
                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.rcvdte")) -
                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.cancel"))) *
                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")), 2);
                    // The extension is left unrounded here and is formatted when written.
                    poExtTotal = MBString.Str_Num_Val(dh.GetValue("pcorln.linqty")) *
                                 MBString.Str_Num_Val(dh.GetValue("pcorln.linprc"));
                    // Extensions within 0.004 of zero are treated as zero: the field is blanked
                    // and the line is skipped for tax.
                    if (Math.Abs((double)poExtTotal) > 0.004)
                    {
                        dh.PutValue("pcorln.extttl",
                                    MBString.Str_Fmt_Cur(poExtTotal));

                        if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                        {
                            bool taxCalcdOnGST = dh.GetValue("pcorln.gstsbj").ToUpper() == "Y";
                            bool taxCalcdOnPST = dh.GetValue("pcorln.pstsbj").ToUpper() == "Y";
                            bool taxCalcdOnHST = dh.GetValue("pcorln.hstsbj").ToUpper() == "Y";

                            decimal lineCancelAmt = MBNumber.Rnd_Num(MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")) * MBString.Str_Num_Val(dh.GetValue("pcorln.cancel")), 2);
                            // Tax is charged on the extension less the rounded cancelled amount.
                            // For example, 10 units at 20.00 with 2 cancelled tax 160.00.
                            decimal lineTaxableAmt = poExtTotal - lineCancelAmt;
                            decimal gstTaxThisLine = 0;
                            if (taxCalcdOnGST)
                            {
                                // Each line's tax is rounded to 2 places with midpoints away from
                                // zero. For example, 160.00 at 5 percent gives 8.00.
                                gstTaxThisLine = Math.Round((lineTaxableAmt * taxAmtGST) / 100, 2, MidpointRounding.AwayFromZero);
                                poTaxtotals += gstTaxThisLine;
                            }
                            if (taxCalcdOnPST)
                            {
                                if (recalcPst)
                                {
                                    // With recalcPst the provincial rate applies to the amount
                                    // plus this line's GST. For example, 100.00 with GST 5.00 at 7
                                    // percent gives 7.35 instead of 7.00.
                                    enti2 += Math.Round(((lineTaxableAmt + gstTaxThisLine) * taxAmtPST) / 100, 2, MidpointRounding.AwayFromZero);
                                }
                                else
                                {
                                    enti2 += Math.Round((lineTaxableAmt * taxAmtPST) / 100, 2, MidpointRounding.AwayFromZero);
                                }
                            }
                            if (taxCalcdOnHST)
                            {
                                enti3 += Math.Round((lineTaxableAmt * taxAmtVAT) / 100, 2, MidpointRounding.AwayFromZero);
                            }
                        }
                        else
                        {
                            // Outside the Canada edition, taxability matters only when a tax
                            // district is set.
                            if (slsTaxInd > 0)
                            {
                                stRes = dh.GetValue("pcorln.taxabl").ToUpper();
                                bool isLineTaxable = false;
                                if (stRes.Length == 0)
                                {
                                    // A blank taxable flag defaults to "Y" only for the exact
                                    // verbs Mod and Add; for other verbs the blank line stays
                                    // non-taxable.
                                    if (verb == "Mod" || verb == "Add")
                                    {
                                        dh.PutValue("pcorln.taxabl", "Y");
                                        isLineTaxable = true;
                                    }
                                }
                                else
                                {
                                    if (stRes == "Y")
                                    {
                                        isLineTaxable = true;
                                    }
                                }

                                if (isLineTaxable)
                                {
                                    // The taxable base adds the unrounded extension, and the
                                    // rounded cancelled amount is tracked separately so the tax
                                    // step can subtract it.
                                    taxableTotal += poExtTotal;
                                    taxableCancelTotal += MBNumber.Rnd_Num(MBString.Str_Num_Val(dh.GetValue("pcorln.linprc")) *
                                                                            MBString.Str_Num_Val(dh.GetValue("pcorln.cancel")), 2);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A zero extension is written as blank, not 0.00.
                        dh.PutValue("pcorln.extttl", "");
                    }

                }
            }
            #endregion

            //
            // Header fields
            //
            // Add up all totals
            dh.PutValue("pchord.rcvdte", MBString.Str_Fmt_Cur(orderReceived));
            dh.PutValue("pchord.currnt", MBString.Str_Fmt_Cur(orderCurrent));
            dh.PutValue("pchord.cancel", MBString.Str_Fmt_Cur(orderCancel));
            dh.PutValue("pchord.pchbal", MBString.Str_Fmt_Cur(poOpenTotals));
            // A negative open balance, for example when more was received than ordered, is shown
            // as 0.00.
            if (poOpenTotals < 0)
            {
                dh.PutValue("pchord.pchbal", "0.00");
            }
            // The subtotal sums the line extensions as written above, so lines blanked as zero add
            // nothing, and then subtracts the cancelled total.
            dh.PutValue("pchord.subttl", MBString.Str_Fmt_Cur(dh.GetColumnTotal
                            ("pcorln.extttl") - orderCancel));

            if (Mod_Gate.GetProductEdition() == ProductEdition.Measure)
            {
                // Calculate amount of tax (this factors in change to Tax Rates)
                if (slsTaxInd > 0)
                {
                    // Reads the district's five entity IDs as one tab-separated string.
                    stRes = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                                               "taxdst",
                                               "entty1,entty2,entty3,entty4,entty5",
                                               MBString.Str_Num_Val
                                                (dh.GetValue("pchord.taxdst")).ToString(),
                                               "recnum");

                    taxAmount = 0;

                    // Loop through tax entities
                    while (stRes.Length > 0)
                    {
                        // Str_Nxt_Str takes the next tab-separated ID and shortens stRes, which
                        // ends the loop once the string is empty. The rates are summed rather than
                        // compounded.
                        stTaxRateId = MBString.Str_Nxt_Str(1, ref stRes, "\t");
                        taxrate = MBString.Str_Num_Val
                                    (MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                                                            "taxent",
                                                            "taxrt1",
                                                            stTaxRateId,
                                                            "recnum"));
                        taxAmount += taxrate;
                    }
                    taxDistAmt = taxableTotal - taxableCancelTotal;
                    // Sales tax is the taxable base after cancellations times the summed rate,
                    // divided by 100. For example, 1,000.00 taxable with 100.00 cancelled at 5
                    // plus 2 percent gives 63.00.
                    poSalesTax = taxDistAmt * taxAmount / 100;
                    dh.PutValue("pchord.slstax", MBString.Str_Fmt_Cur(poSalesTax));
                }
                else
                {
                    // Without a tax district the sales tax is blanked, and the total below adds
                    // nothing for it.
                    dh.PutValue("pchord.slstax", "");
                }

                dh.PutValue("pchord.pchttl",
                            MBString.Str_Fmt_Cur(poSalesTax +
                                                MBString.Str_Num_Val(dh.GetValue("pchord.subttl"))));
            }
            else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                // Output results.
                dh.PutValue("pchord.gstamt", MBString.Str_Fmt_Cur(poTaxtotals));
                dh.PutValue("pchord.pstamt", MBString.Str_Fmt_Cur(enti2));
                dh.PutValue("pchord.hstamt", MBString.Str_Fmt_Cur(enti3));
                // Sales tax holds GST plus HST only, while the order total also adds PST.
                dh.PutValue("pchord.slstax", MBString.Str_Fmt_Cur(poTaxtotals + enti3));
                dh.PutValue("pchord.pchttl", MBString.Str_Fmt_Cur(poTaxtotals + enti2 + enti3 + MBString.Str_Num_Val(dh.GetValue("pchord.subttl"))));
                // Expected cost adds only the provincial tax to the subtotal.
                dh.PutValue("pchord.expcst", MBString.Str_Fmt_Cur(enti2 + MBString.Str_Num_Val(dh.GetValue("pchord.subttl"))));
            }

            dh = null;
            return 0;
        }

        /// <summary>
        /// Returns 0 when every check passes and the default handler accepts; otherwise it returns
        /// the first failing code, mostly 14201, with 12804 or 14054 in the cases below. Verbs
        /// other than the four add and modify ones go straight to the default handler.
        /// </summary>
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler dh = this.baseDH;
            int rc = 0;
            int TabIndex = 0;
            if (strVerb == "Mod" || strVerb == "ModWithTaxability" ||
                strVerb == "Add" || strVerb == "AddWithTaxability")
            {
                // Restrict issue date and batch to Open status
                if (dh.get_HeaderFieldModified(dh.findHdrFld("pchord.issdat")) || dh.get_HeaderFieldModified(dh.findHdrFld("pchord.issbch")))
                {
                    // An issue date or batch may be set only while the status field holds 1, which
                    // the error calls Open.
                    if (MBString.Str_Num_Val(dh.GetValue("pchord.status"))
                        != 1)
                    {
                        rc = 14201;
                        eh.SetError(rc, "Cannot set Issue Date and Batch unless PO Status is Open");
                        return rc;
                    }
                }

                if (strVerb == "Mod" || strVerb == "ModWithTaxability")
                {
                    bool vendorChanged = dh.get_HeaderFieldModified(dh.findHdrFld("pchord.vndnum"));
                    bool jobChanged = dh.get_HeaderFieldModified(dh.findHdrFld("pchord.jobnum"));
                    bool phaseChanged = dh.get_HeaderFieldModified(dh.findHdrFld("pchord.phsnum"));

                    if (vendorChanged || jobChanged || phaseChanged)
                    {
                        // Reads the stored record's number, issue date, order number and received
                        // amount. Each Str_Nxt_Str call consumes one tab-separated value in that
                        // order.
                        string poFields = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "pchord",
                                        "recnum,issdat,ordnum,rcvdte",
                                        MBString.Str_Num_Val(dh.GetValue("pchord.recnum")).ToString(), "recnum");
                        decimal recordNumber = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref poFields, "\t"));
                        string issueDate = MBString.Str_Nxt_Str(1, ref poFields, "\t");
                        string orderNumber = MBString.Str_Nxt_Str(1, ref poFields, "\t");
                        decimal receivedAmt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref poFields, "\t"));

                        if (vendorChanged)
                        {
                            List<PurchaseOrderEditRules.POVendorChangeAllowedRule> notAllowedReasons = new List<PurchaseOrderEditRules.POVendorChangeAllowedRule>();
                            if (!PurchaseOrderEditRules.IsVendorChangeAllowed(mbAPIGlobal.GetController().Session.Connection, recordNumber, issueDate, orderNumber, receivedAmt, notAllowedReasons))
                            {
                                // The rule reported a refusal without reasons, so code 12804 names
                                // the field and verb in place of a sentence.
                                if (notAllowedReasons.Count == 0)
                                {
                                    // don't expect 0 cases. if it happens, then the user would get a vague message
                                    // include a string so developers will know what's wrong.
                                    rc = 12804;
                                    eh.SetError(rc, "pchord.vndnum for " + strVerb);
                                    return rc;
                                }
                                // Reasons are joined with ", and ". For example, two reasons give
                                // "You cannot change the vendor because the PO already has a
                                // Received amount, and the PO already has an Issued Date."
                                string reasonsString = "You cannot change the vendor because ";
                                string sep = string.Empty;
                                foreach (PurchaseOrderEditRules.POVendorChangeAllowedRule reason in notAllowedReasons)
                                {
                                    switch (reason)
                                    {
                                        case PurchaseOrderEditRules.POVendorChangeAllowedRule.PORecvdNonzero:
                                            reasonsString += sep + "the PO already has a Received amount";
                                            sep = ", and ";
                                            break;
                                        case PurchaseOrderEditRules.POVendorChangeAllowedRule.POIssDateSet:
                                            reasonsString += sep + "the PO already has an Issued Date";
                                            sep = ", and ";
                                            break;
                                        case PurchaseOrderEditRules.POVendorChangeAllowedRule.POReferencedOnAPInvoice:
                                            reasonsString += sep + "the PO is referenced on an AP invoice";
                                            sep = ", and ";
                                            break;
                                        case PurchaseOrderEditRules.POVendorChangeAllowedRule.None:
                                            // do nothing, this should never happen
                                            break;
                                    }
                                }

                                rc = 14201;
                                eh.SetError(rc, reasonsString + ".");
                                return rc;
                            }
                        }

                        if (jobChanged || phaseChanged)
                        {
                            List<PurchaseOrderEditRules.POJobChangeAllowedRule> notAllowedReasons = new List<PurchaseOrderEditRules.POJobChangeAllowedRule>();
                            // Job and phase changes are judged by the same rule, which takes no
                            // vendor or order number.
                            if (!PurchaseOrderEditRules.IsJobChangeAllowed(mbAPIGlobal.GetController().Session.Connection, recordNumber, issueDate, notAllowedReasons))
                            {
                                if (notAllowedReasons.Count == 0)
                                {
                                    // don't expect 0 cases. if it happens, then the user would get a vague message
                                    // include a string so developers will know what's wrong.
                                    rc = 12804;
                                    // Names the job field when the job changed, and otherwise the
                                    // phase, even when both changed.
                                    if (jobChanged)
                                    {
                                        eh.SetError(rc, "pchord.jobnum for " + strVerb);
                                    }
                                    else
                                    {
                                        eh.SetError(rc, "pchord.phsnum for " + strVerb);
                                    }                                    
                                    return rc;
                                }
                                string reasonsString = "You cannot change the job or phase because ";
                                string sep = string.Empty;
                                foreach (PurchaseOrderEditRules.POJobChangeAllowedRule reason in notAllowedReasons)
                                {
                                    switch (reason)
                                    {
                                        case PurchaseOrderEditRules.POJobChangeAllowedRule.PORecvdNonzero:
                                            reasonsString += sep + "the PO already has a Received amount";
                                            sep = ", and ";
                                            break;
                                        case PurchaseOrderEditRules.POJobChangeAllowedRule.POIssDateSet:
                                            reasonsString += sep + "the PO already has an Issued Date";
                                            sep = ", and ";
                                            break;
                                        case PurchaseOrderEditRules.POJobChangeAllowedRule.None:
                                            // do nothing, this should never happen
                                            break;
                                    }
                                }

                                rc = 14201;
                                eh.SetError(rc, reasonsString + ".");
                                return rc;
                            }
                        }
                    }
                }

                if (dh.get_HeaderFieldModified(dh.findHdrFld("pchord.ordnum")))
                {
                    // The order number is compared upper-cased against existing orders.
                    if (MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "pchord",
                        dh.GetValue("pchord.ordnum").ToUpper(), "ordnum"))
                    {
                        rc = 14201;
                        eh.SetError(rc, "Purchase Order number already exists");
                        return rc;
                    }
                }


                decimal jn = MBString.Str_Num_Val(dh.GetValue("pchord.jobnum"));
                // A user under job security may not change the job to none. The check fires only
                // when jobnum was modified and now reads 0.
                if ((JobSecurity.UserSubjectToJobSecurity)
                    && (dh.get_HeaderFieldModified(dh.findHdrFld("pchord.jobnum"))
                    && (jn == 0)))
                {
                    rc = 14201;
                    eh.SetError(rc, "Missing job entry required for users subject to job security.");
                    return rc;
                }

                // Validate PO Lines 
                TabIndex = dh.findLineTable("pcorln");
                for (int LineCounter = 1;
                    LineCounter <= dh.get_LinesRowCount(TabIndex); LineCounter++)
                {
                    dh.CurrentLine = LineCounter;


                    decimal prtNum = MBString.Str_Num_Val(dh.GetValue("pcorln.prtnum"));
                    // The quantity is cast to int before the serial check, so its fractional part
                    // is dropped.
                    int qtyordered = (int)MBString.Str_Num_Val(dh.GetValue("pcorln.linqty"));


                    decimal inventoryLocation = MBString.Str_Num_Val(dh.GetValue("pcorln.invloc"));
                    decimal ledgerAccount = MBString.Str_Num_Val(dh.GetValue("pcorln.lgract"));
                    decimal linePrice = MBString.Str_Num_Val(dh.GetValue("pcorln.linprc"));

                    if (qtyordered > 1)
                    {
                        // A quantity above 1 is refused when the part's serialized flag is
                        // non-zero.
                        int serialInventory = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt",
                                                                        "serinv",
                                                                        prtNum.ToString(), "recnum"));
                        if (serialInventory != 0)
                        {
                            rc = 14201;
                            eh.SetError(rc, "Serialized parts must have a quantity of 1.");
                            return rc;
                        }
                    }

                    // Line validation
                    if ((inventoryLocation != 0) && (ledgerAccount != mbGlobals.LgrDed(3)))
                    {
                        rc = 14201;
                        eh.SetError(rc, "Account must be Inventory Account when an Inventory Location is specified");
                        return rc;
                    }

                    // The reverse also holds: that account, when positive, requires an inventory
                    // location.
                    if ((ledgerAccount == mbGlobals.LgrDed(3)) && (ledgerAccount > 0) && (inventoryLocation == 0))
                    {
                        rc = 14201;
                        eh.SetError(rc, "Inventory Location is required if Inventory Account specified");
                        return rc;
                    }

                    if ((ledgerAccount == mbGlobals.LgrDed(3)) && (ledgerAccount > 0) && (inventoryLocation != 0))
                    {
                        // When both are present, the part must have a non-zero stock item flag.
                        decimal stockItem = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt",
                                                                        "stkitm",
                                                                        prtNum.ToString(), "recnum"));
                        if (stockItem == 0)
                        {
                            rc = 14201;
                            eh.SetError(rc, "Parts posting to the Inventory ledger account must be marked as a stock item in option 9-2.");
                            return rc;
                        }
                    }

                    if ((ledgerAccount > 0) && 
                        (ledgerAccount == LedgerProps.LgrDed[1] /*Accounts Receivable Ledger account*/  ||
                         ledgerAccount == LedgerProps.LgrDed[2] /* Accounts Payable Ledger account*/  || 
                         ledgerAccount == LedgerProps.LgrDed[6] /* Service Receivables Ledger account*/))
                    {
                        rc = 14201;
                        eh.SetError(rc, "Use of A/R, A/P or Service Receivables accounts is not allowed in the Purchase Order lines.");
                        return rc;
                    }

                    // Negative prices are refused; a negative total comes from a negative quantity
                    // instead.
                    if (linePrice  < 0)
                    {                     
                        rc = 14201;
                        eh.SetError(rc, "Prices must be entered as positive amounts in the Purchase Order lines. " +
                            "To generate an entry with a negative Total, enter a negative Quantity.");
                        return rc;
                    }


                }
                bool isExistingPoOverBudgetWarning = false;
                if ((strVerb == "Mod") || (strVerb == "ModWithTaxability"))
                {
                    // For a modify, the full budget check runs only when this pre-check finds a
                    // relevant change.
                    isExistingPoOverBudgetWarning = ValidateExistingPOOverBudget(dh);
                }
                // If we are in a add operation or if we are over taxable another 
                // algorithm is used for checking over budget warning.
                if (strVerb == "Add" || isExistingPoOverBudgetWarning)
                {
                    decimal failedCostCode = 0;
                    int failedCostType = 0;
                    decimal totalAmount = 0;
                    decimal totalBudget = 0;
                    decimal totalTolerance = 0;
                    bool isOverBudget = PurchaseOrderOverBudget(dh, ref failedCostCode, ref failedCostType,
                                                                ref totalAmount, ref totalBudget,
                                                                ref totalTolerance);
                    if (isOverBudget)
                    {
                        // The excess over tolerance is (amount - budget) - tolerance. For example,
                        // 12,000.00 against a 10,000.00 budget with 500.00 tolerance gives
                        // 1,500.00.
                        decimal totalOverTolerance = (totalAmount - totalBudget) - totalTolerance;

                        string errorMessage = "Job: " + dh.GetValue("pchord.jobnum")
                            + ", Phase: " + MBString.Str_Num_Val(dh.GetValue("pchord.phsnum")).ToString()
                            + ", Cost Code: " + failedCostCode.ToString()
                            + ", Cost Type: " + failedCostType.ToString();

                        errorMessage += ", Actual + Committed Cost: " + MBString.Str_Fmt_Cur(totalAmount);
                        errorMessage += ", Budget + Changes: " + MBString.Str_Fmt_Cur(totalBudget);
                        errorMessage += ", Tolerance Amount: " + MBString.Str_Fmt_Cur(totalTolerance);
                        errorMessage += ", Over Tolerance: " + MBString.Str_Fmt_Cur(totalOverTolerance);

                        rc = 14054;
                        eh.SetError(rc, errorMessage);
                        return rc;
                    }

                }
            }
            // The default handler runs only after every check here has passed.
            rc = this.defHandler.validateObj(strVerb, eh);
            return rc;
        }

        /// <summary>
        /// The purchase order over budget.
        /// </summary>
        /// <param name="dh">
        /// The dh.
        /// </param>
        /// <param name="failedCostCode">
        /// The failed cost code.
        /// </param>
        /// <param name="failedCostType">
        /// The failed cost type.
        /// </param>
        /// <param name="totalAmount">
        /// The total amount.
        /// </param>
        /// <param name="totalBudget">
        /// The total budget.
        /// </param>
        /// <param name="totalTolerance">
        /// The total tolerance.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool PurchaseOrderOverBudget(mbAPIDataHandler dh, ref decimal failedCostCode, ref int failedCostType,
                                             ref decimal totalAmount, ref decimal totalBudget, ref decimal totalTolerance)
        {
            int tabIndx = dh.findLineTable("pcorln");
            decimal lJobNumber = MBString.Str_Num_Val(dh.GetValue("pchord.jobnum"));
            decimal lRecordNumber = MBString.Str_Num_Val(dh.GetValue("pchord.recnum"));
            int poStatus = (int)MBString.Str_Num_Val(dh.GetValue("pchord.status"));
            decimal taxAmtGST = 0;
            decimal taxAmtPST = 0;
            decimal taxAmtVAT = 0;
            bool isPstCompounded = false;
            bool taxCodeHasQSTPaid = false;
            // Rates and the QST-paid flag are read once. When QST is paid, no Canada tax is added
            // to line amounts.
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                decimal vendor = MBString.Str_Num_Val(dh.GetValue("pchord.vndnum"));
                CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, vendor, out taxAmtGST, out taxAmtPST, out taxAmtVAT, out isPstCompounded, out taxCodeHasQSTPaid);
            }

            // Check to see if this is part of a job
            if (lJobNumber > 0 && poStatus < 5)
            {
                JobWarnings.WarningMessageType warningMsg = JobWarnings.WarningMessageType.None;
                JobWarnings.WarningToleranceType warningTolerance = JobWarnings.WarningToleranceType.None;
                decimal toleranceAmt = 0;
                decimal tolerancePct = 0;
                decimal toleranceMaxAmt = 0;
                JobWarnings.GetOverBudgetSetting(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.PurchaseOrder,
                                                  ref warningMsg, ref warningTolerance,
                                                  ref toleranceAmt, ref tolerancePct, ref toleranceMaxAmt);
                // Nothing is checked unless the setting says to show the warning and the job and
                // phase have a budget with warnings set.
                if (warningMsg.Equals(JobWarnings.WarningMessageType.Show))
                {
                    decimal phaseNumber = MBString.Str_Num_Val(dh.GetValue("pchord.phsnum"));
                    decimal taxDistrict = MBString.Str_Num_Val(dh.GetValue("pchord.taxdst"));
                    if (JobWarnings.BudgetExistsAndWarningIsSet(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.PurchaseOrder,
                                                                (int)lJobNumber, (int)phaseNumber))
                    {
                        List<int> linesAlreadyGrouped = new List<int>();
                        for (int i = 1; i <= dh.get_LinesRowCount(tabIndx); i++)
                        {
                            // Each group is opened by its first line not yet grouped, and the
                            // inner loop gathers later lines with the same code and type, so each
                            // group is counted once.
                            if (!linesAlreadyGrouped.Contains(i))
                            {
                                linesAlreadyGrouped.Add(i);
                                dh.CurrentLine = i;
                                decimal costCode = MBString.Str_Num_Val(dh.GetValue("pcorln.cstcde"));
                                int costType = (int)MBString.Str_Num_Val(dh.GetValue("pcorln.csttyp"));
                                // Lines without a positive cost code and cost type are not
                                // budget-checked.
                                if (costCode > 0 && costType > 0)
                                {
                                    decimal budgetTotal = JobWarnings.BudgetTotal(mbAPIGlobal.GetController().Session.Connection, (int)lJobNumber, (int)phaseNumber, costCode, costType);
                                    decimal changeTotal = JobWarnings.ChangeTotal(mbAPIGlobal.GetController().Session.Connection, (int)lJobNumber, (int)phaseNumber, costCode, costType);
                                    decimal costTotal = JobWarnings.CostTotal(mbAPIGlobal.GetController().Session.Connection, (int)lJobNumber, (int)phaseNumber, costCode, costType);
                                    // don't count current PO
                                    decimal poTotal = JobWarnings.PurchaseOrderTotal(mbAPIGlobal.GetController().Session.Connection, (int)lJobNumber, (int)phaseNumber, costCode, costType, (int)lRecordNumber);
                                    decimal subcontractTotal = JobWarnings.SubcontractTotal(mbAPIGlobal.GetController().Session.Connection, (int)lJobNumber, (int)phaseNumber, costCode, costType, 0);
                                    decimal thisPOTotal;
                                    thisPOTotal = 0;

                                    for (int c = i; c <= dh.get_LinesRowCount(tabIndx); c++)
                                    {
                                        dh.CurrentLine = c;
                                        decimal subCostCode = MBString.Str_Num_Val(dh.GetValue("pcorln.cstcde"));
                                        int subCostType = (int)MBString.Str_Num_Val(dh.GetValue("pcorln.csttyp"));
                                        // Loop through all lines with matching cost code and cost type values
                                        if (subCostCode == costCode && subCostType == costType)
                                        {
                                            linesAlreadyGrouped.Add(c);
                                            decimal lineOpenQuantity = (MBString.Str_Num_Val(dh.GetValue("pcorln.linqty")) -
                                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.rcvdte")) - 
                                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.cancel")));
                                            if (lineOpenQuantity != 0)
                                            {
                                                // Each line's open amount is (ordered - received -
                                                // cancelled) times price, plus sales tax or Canada
                                                // tax depending on the edition. Lines with no open
                                                // quantity add nothing.
                                                decimal lineOpenAmount = lineOpenQuantity * MBString.Str_Num_Val(dh.GetValue("pcorln.linprc"));
                                                thisPOTotal = thisPOTotal + lineOpenAmount;
                                                if (Mod_Gate.GetProductEdition() == ProductEdition.Measure)
                                                {
                                                    if (taxDistrict > 0)
                                                    {
                                                        decimal salesTax = JobWarnings.CalculateSalesTax(mbAPIGlobal.GetController().Session.Connection, taxDistrict, lineOpenAmount);
                                                        thisPOTotal = thisPOTotal + salesTax;
                                                    }
                                                }
                                                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada &&
                                                    !taxCodeHasQSTPaid)
                                                {
                                                    decimal canadaTax = JobWarnings.CalculateCanadaPST(lineOpenAmount, dh.GetValue("pcorln.gstsbj").ToUpper() == "Y", dh.GetValue("pcorln.pstsbj").ToUpper() == "Y", isPstCompounded, taxAmtGST, taxAmtPST);
                                                    thisPOTotal = thisPOTotal + canadaTax;
                                                }
                                            }
                                        }
                                    }

                                    decimal totalBudgetAndChange = budgetTotal + changeTotal;
                                    decimal totalCostAndCommitted = costTotal + poTotal + subcontractTotal;
                                    // A negative totalDifference minus thisPOTotal means budget
                                    // plus changes is below cost plus committed plus this order.
                                    // The switch measures that gap against the tolerance type.
                                    decimal totalDifference = totalBudgetAndChange - totalCostAndCommitted;
                                    failedCostCode = costCode;
                                    failedCostType = costType;
                                    totalAmount = costTotal + poTotal + subcontractTotal + thisPOTotal;
                                    totalBudget = budgetTotal + changeTotal;
                                    // Tolerance types with no case here fall through the switch
                                    // and never report the group as over budget.
                                    switch ((int)warningTolerance)
                                    {
                                        case (int)JobWarnings.WarningToleranceType.NoTolerance:
                                            {
                                                // With no tolerance, any shortfall at all reports
                                                // over budget, and totalTolerance stays as passed
                                                // in.
                                                if (totalDifference - thisPOTotal < 0)
                                                {
                                                    return true;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        case (int)JobWarnings.WarningToleranceType.Amount:
                                            {
                                                if (totalDifference - thisPOTotal < 0)
                                                {
                                                    decimal amtOverBudget = Math.Abs(totalDifference - thisPOTotal);
                                                    // A fixed-amount tolerance is exceeded only when the
                                                    // shortfall is strictly above it. For example, a
                                                    // 600.00 shortfall against 500.00 reports over
                                                    // budget.
                                                    if (amtOverBudget > toleranceAmt)
                                                    {
                                                        totalTolerance = toleranceAmt;
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        case (int)JobWarnings.WarningToleranceType.Percent:
                                            {
                                                if (totalDifference - thisPOTotal < 0)
                                                {
                                                    decimal amtOverBudget = Math.Abs(totalDifference - thisPOTotal);
                                                    // The percent tolerance applies to budget plus
                                                    // changes, rounded to 2 places. For example, a
                                                    // 10,000.00 budget at 5 percent allows 500.00, so an
                                                    // 800.00 shortfall reports over budget.
                                                    decimal totalOverBudget = MBNumber.Rnd_Num((tolerancePct / 100) * totalBudgetAndChange, 2);
                                                    if (amtOverBudget > totalOverBudget)
                                                    {
                                                        totalTolerance = totalOverBudget;
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        case (int)JobWarnings.WarningToleranceType.PercentAmt:
                                            {
                                                if (totalDifference - thisPOTotal < 0)
                                                {
                                                    decimal amtOverBudget = Math.Abs(totalDifference - thisPOTotal);
                                                    decimal totalOverBudget = MBNumber.Rnd_Num((tolerancePct / 100) * totalBudgetAndChange, 2);
                                                    decimal tolerance = 0;
                                                    // The tolerance is the smaller of the percent amount
                                                    // and the maximum. For example, 500.00 capped at
                                                    // 300.00 allows only 300.00.
                                                    if (totalOverBudget < toleranceMaxAmt)
                                                    {
                                                        tolerance = totalOverBudget;
                                                    }
                                                    else
                                                    {
                                                        tolerance = toleranceMaxAmt;
                                                    }

                                                    if (amtOverBudget > tolerance)
                                                    {
                                                        totalTolerance = tolerance;
                                                        return true;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                    }
                                }
                            }
                        }
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The validate existing PO over budget.
        /// </summary>
        /// <param name="dh">The dh.</param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        private bool ValidateExistingPOOverBudget(mbAPIDataHandler dh)
        {
            decimal taxAmtGST = 0;
            decimal taxAmtPST = 0;
            decimal taxAmtVAT = 0;
            bool isPstCompounded = false;
            bool taxCodeHasQSTPaid = false;
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                decimal vendor = MBString.Str_Num_Val(dh.GetValue("pchord.vndnum"));
                CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, vendor, out taxAmtGST, out taxAmtPST, out taxAmtVAT, out isPstCompounded, out taxCodeHasQSTPaid);
            }

            int poState = (int)MBString.Str_Num_Val(dh.GetValue("pchord.status"));
            decimal jobNumber = MBString.Str_Num_Val(dh.GetValue("pchord.jobnum"));
            int tabIndx = dh.findLineTable("pcorln");
            // Check to see if this is part of a job
            if (jobNumber > 0 && poState < 5)
            {
                JobWarnings.WarningMessageType warningMsg = JobWarnings.WarningMessageType.None;
                JobWarnings.WarningToleranceType warningTolerance = JobWarnings.WarningToleranceType.None;
                decimal toleranceAmt = 0;
                decimal tolerancePct = 0;
                decimal toleranceMaxAmt = 0;
                JobWarnings.GetOverBudgetSetting(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.PurchaseOrder,
                                                  ref warningMsg, ref warningTolerance,
                                                  ref toleranceAmt, ref tolerancePct, ref toleranceMaxAmt);
                // As in the full check, nothing is reported unless the over-budget warning is set
                // to show.
                if (warningMsg.Equals(JobWarnings.WarningMessageType.Show))
                {
                    // Determine if we have any fields changed in header that are involved in a cost calculation.
                    if (dh.get_HeaderFieldModified(dh.findHdrFld("pchord.jobnum")) ||
                        dh.get_HeaderFieldModified(dh.findHdrFld("pchord.phsnum")) ||
                        dh.get_HeaderFieldModified(dh.findHdrFld("pchord.taxdst")))
                    {
                        // Any change to a header field used in the cost calculation triggers the
                        // full check without comparing lines.
                        return true;
                    }

                    // When no line was modified, the header result above decides alone.
                    if (dh.get_LinesModified(tabIndx))
                    {
                        decimal recordNumber = MBString.Str_Num_Val(dh.GetValue("pchord.recnum"));
                        decimal taxDistrict = MBString.Str_Num_Val(dh.GetValue("pchord.taxdst"));
                        List<int> linesAlreadyGrouped = new List<int>();
                        for (int i = 1; i <= dh.get_LinesRowCount(tabIndx); i++)
                        {
                            if (!linesAlreadyGrouped.Contains(i))
                            {
                                linesAlreadyGrouped.Add(i);
                                dh.CurrentLine = i;
                                decimal costCode = MBString.Str_Num_Val(dh.GetValue("pcorln.cstcde"));
                                int costType = (int)MBString.Str_Num_Val(dh.GetValue("pcorln.csttyp"));

                                if (costCode > 0 && costType > 0)
                                {
                                    decimal thisPOTotal = new decimal();
                                    // Lines with the same cost code and type are summed into one
                                    // group, each with its own tax, in the same way as
                                    // PurchaseOrderOverBudget.
                                    for (int c = i; c <= dh.get_LinesRowCount(tabIndx); c++)
                                    {
                                        dh.CurrentLine = c;
                                        decimal subCostCode = MBString.Str_Num_Val(dh.GetValue("pcorln.cstcde"));
                                        int subCostType = (int)MBString.Str_Num_Val(dh.GetValue("pcorln.csttyp"));
                                        // Loop through all lines with matching cost code and cost type values
                                        if (subCostCode == costCode && subCostType == costType)
                                        {
                                            linesAlreadyGrouped.Add(c);
                                            decimal lineOpenQuantity = (MBString.Str_Num_Val(dh.GetValue("pcorln.linqty")) -
                                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.rcvdte")) -
                                                                        MBString.Str_Num_Val(dh.GetValue("pcorln.cancel")));
                                            if (lineOpenQuantity != 0)
                                            {
                                                decimal lineOpenAmount = lineOpenQuantity *
                                                                         MBString.Str_Num_Val(dh.GetValue("pcorln.linprc"));
                                                thisPOTotal = thisPOTotal + lineOpenAmount;
                                                if (Mod_Gate.GetProductEdition() == ProductEdition.Measure)
                                                {
                                                    if (taxDistrict > 0)
                                                    {
                                                        decimal salesTax =
                                                            JobWarnings.CalculateSalesTax(mbAPIGlobal.GetController().Session.Connection, taxDistrict, lineOpenAmount);
                                                        thisPOTotal = thisPOTotal + salesTax;
                                                    }
                                                }
                                                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada &&
                                                    !taxCodeHasQSTPaid)
                                                {
                                                    decimal canadaTax = JobWarnings.CalculateCanadaPST(lineOpenAmount, dh.GetValue("pcorln.gstsbj").ToUpper() == "Y", dh.GetValue("pcorln.pstsbj").ToUpper() == "Y", isPstCompounded, taxAmtGST, taxAmtPST);
                                                    thisPOTotal = thisPOTotal + canadaTax;
                                                }
                                            }
                                        }
                                    }
                                    decimal existingPoTotal = ExistingPOAmount(recordNumber, costCode, costType, taxDistrict, isPstCompounded, taxAmtGST, taxAmtPST, taxCodeHasQSTPaid);
                                    // Only an increase over the stored amount counts. For example,
                                    // a group moving from 1,000.00 open to 1,200.00 triggers the
                                    // full check, and a move down to 800.00 does not.
                                    if (thisPOTotal > existingPoTotal)
                                    {
                                        // We are over Alert threshold
                                        return true;
                                    }
                                }

                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sums the open amount, plus edition tax, of this order's lines as stored in the database
        /// for one cost code and cost type. ValidateExistingPOAmount compares this sum with the
        /// submitted lines.
        /// </summary>
        private decimal ExistingPOAmount(decimal recordNumber, decimal costCode,
                                            int costType, decimal taxDistrict, bool isPstCompounded, decimal gstRate, decimal pstRate, bool taxCodeHasQSTPaid)
        {
            decimal poTotal = 0;

            // The numeric keys are written into the query text as their decimal and int string
            // forms.
            string poLineQuery = "Select pcorln.linqty,pcorln.rcvdte,pcorln.cancel,pcorln.linprc,pcorln.gstsbj,pcorln.pstsbj From pcorln " +
                                 "Where pcorln.recnum = " + recordNumber.ToString() + " And pcorln.cstcde = " + costCode.ToString() +
                                 " and pcorln.csttyp = " + costType.ToString();

            RowData qd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, poLineQuery, true, false);
            List<string> data = qd.GetFieldData();
            foreach (string lineData in data)
            {
                // Each returned row is split into a string array by MBString.ConvertToStringArray,
                // and the values are read by position.
                string[] line = MBString.ConvertToStringArray(lineData);
                decimal lineOpenQuantity = (MBString.Str_Num_Val(line[1]) -
                                            MBString.Str_Num_Val(line[2]) - MBString.Str_Num_Val(line[3]));
                // Stored lines with no open quantity add nothing, as with the submitted lines.
                if (lineOpenQuantity != 0)
                {
                    decimal lineOpenAmount = lineOpenQuantity * MBString.Str_Num_Val(line[4]);
                    poTotal += lineOpenAmount;
                    if (Mod_Gate.GetProductEdition() == ProductEdition.Measure)
                    {
                        if (taxDistrict > 0)
                        {
                            decimal salesTax = JobWarnings.CalculateSalesTax(mbAPIGlobal.GetController().Session.Connection, taxDistrict, lineOpenAmount);
                            poTotal += salesTax;
                        }
                    }
                    else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada &&
                        !taxCodeHasQSTPaid)
                    {
                        decimal canadaTax = JobWarnings.CalculateCanadaPST(lineOpenAmount, line[5].ToUpper() == "Y", line[6].ToUpper() == "Y", isPstCompounded, gstRate, pstRate);
                        poTotal += canadaTax;
                    }
                }
            }
            return poTotal;
        }

       
        /// <summary>
        /// No field checks happen here; the default handler's result is returned as it is.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            int rc = 0;

            rc = this.defHandler.validateFields(strVerb, eh);
            return rc;
        }

       
        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool publishData()
        {
            return false;
        }
    } // End Class

} // End Namespace
