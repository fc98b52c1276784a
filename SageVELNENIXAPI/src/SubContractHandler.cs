/*
 * Recalculates subcontract header and line money fields and validates subcontracts before they are
 * saved through the API. calculateFields reloads change-order and invoiced totals for saved lines
 * from the database, then derives each line's contract and remaining amounts, header totals and,
 * in the Canada edition, sales tax totals. validateObj runs its checks in a fixed order: duplicate
 * contract number, deletion of lines or subcontracts that already have activity, then an
 * over-budget tolerance check, and finally the default handler. Each method reads and writes
 * through the data handler passed to setbase and moves its CurrentLine cursor, so line values are
 * only meaningful right after CurrentLine is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.BusinessLogic;

namespace Sage.VELNENIX.API {
    /// <summary>
    /// State handler for subcontracts; setbase and setdef must both be called before the other
    /// methods, since each dereferences the stored handler without a null check.
    /// </summary>
    class SubContractHandler : MBObjStateHandler {
        /// <summary>
        /// Data handler holding the header ("subcon") and line ("sbcnln") values; every calculation
        /// and validation method reads and writes through it.
        /// </summary>
        mbAPIDataHandler baseDH = null;
        /// <summary>
        /// The default handler.
        /// </summary>
        MBObjStateHandler defHandler;

        /// <summary>
        /// Runs once before the type is first used and constructs an mbAPIGlobal instance whose
        /// reference is discarded; the later mbAPIGlobal.GetController() calls follow this.
        /// </summary>
        static SubContractHandler() {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first non-null handler is kept; later calls are ignored, while a null argument
        /// leaves the field empty so a later call can still set it.
        /// </summary>
        public void setbase(mbAPIDataHandler dh) {
            if (baseDH == null) {
                baseDH = dh;
            }
        }

        /// <summary>
        /// Same keep-the-first rule as setbase; validateObj and validateFields delegate to this
        /// handler and throw if it was never set.
        /// </summary>
        public void setdef(MBObjStateHandler def) {
            if (defHandler == null) {
                defHandler = def;
            }
        }

        //********************
        // Calculate Fields
        public int calculateFields(string verb, mbAPIErrorHandler errHandler) {
            // Returns 0 on every path; the verb and error handler are not used, and all results
            // are written back into dh as formatted currency strings or empty strings.
            mbAPIDataHandler dh = baseDH;

            int iSbcnln = 0;

            // Index of the line table; later loops treat its rows as 1-based, running from 1 to
            // the row count.
            iSbcnln = dh.findLineTable("sbcnln");

            bool bLineProcessing = false;
            string strLinrRef = string.Empty;

            decimal dAmount = 0;
            decimal dChange = 0;
            decimal dTotal = 0;
            decimal dBilled = 0;
            decimal dRemain = 0;
            decimal dTot_Amount = 0;
            decimal dTot_Change = 0;
            decimal dTot_Total = 0;
            decimal dTot_Billed = 0;
            decimal dTot_Remain = 0;
            int iLine = 0;

            // Tax totals stay zero outside the Canada edition, and the rates stay zero if the
            // vendor lookup below is skipped.
            decimal dTotGST = 0;
            decimal dTotPST = 0;
            decimal dTotHST = 0;
            decimal dGSTRate = 0;
            decimal dPSTRate = 0;
            decimal dHSTRate = 0;
            bool bPSTComponent = false;

            // Get Canada Sales Tax Rates if product is Canadian edition
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                // Rates are fetched once per call from the header vendor and reused for every line
                // in the totals loop.
                decimal dVendor = MBString.Str_Num_Val(dh.GetValue("subcon.vndnum"));  // get vendor number from order header
                CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, dVendor, out dGSTRate,
                    out dPSTRate, out dHSTRate, out bPSTComponent);
            }

            // Set the ContractNumber if it is empty
            if (dh.GetValue("subcon.ctcnum") == string.Empty)
            {
                // A blank contract number is filled with the next value from GetNextField before
                // any totals are computed.
                string ctcnum = Sage.VELNENIX.DataAccess.MiddleMan.GetNextField(mbAPIGlobal.GetController().Session.Connection, "subcon.ctcnum");
                dh.PutValue("subcon.ctcnum", ctcnum);
            }

            // Add or Modify functionality
            // If existing, recalc the amounts and then map to header...
            //
            if (MBString.Str_Num_Val(dh.GetValue("subcon.recnum")) > 0) {
                //subcon exists, so total it and add to the header:
                for (iLine = 1; iLine <= dh.get_LinesRowCount(iSbcnln); iLine++) {
                    // This pass only runs for a subcontract that already has a record number above
                    // 0; new subcontracts keep whatever change and billed values were supplied.
                    dh.CurrentLine = iLine;

                    if (!dh.isRowDeleted(iSbcnln, iLine)) {
                        //Get update fields for line..
                        bLineProcessing = false;
                        // A line counts as real when any of description, cost code or cost type is
                        // non-blank after trimming.
                        if (dh.GetValue("sbcnln.dscrpt").Trim().Length > 0 || dh.GetValue("sbcnln.cstcde").Trim().Length > 0
                            || dh.GetValue("sbcnln.csttyp").Trim().Length > 0) {
                            bLineProcessing = true;
                        }

                        if (!bLineProcessing) {
                            // Clearing the line reference on an empty line makes the branch below
                            // blank its change and billed amounts rather than look them up.
                            dh.PutValue("sbcnln.linref", "");
                        }

                        // Get the invoiced and change amounts for existing Subcontract lines
                        strLinrRef = dh.GetValue("sbcnln.linref");
                        if (strLinrRef.Length > 0) {
                            // Both lookups overwrite the line's change and billed fields from
                            // database totals keyed by the line reference, so stale values passed
                            // in are replaced.
                            Update_Changes_Total_For_Line(strLinrRef, dh);
                            Update_Invoiced_Total_For_Line(strLinrRef, dh);
                        }
                        else {
                            // Lines without a reference have no change orders or invoices to
                            // total, so both amounts are blanked.
                            dh.PutValue("sbcnln.change", "");
                            dh.PutValue("sbcnln.billed", "");
                        }
                    }
                }
            }

            // Now handle all the line totals, etc.
            for (iLine = 1; iLine <= dh.get_LinesRowCount(iSbcnln); iLine++) {
                // Deleted rows are skipped here, so they count toward neither the line values nor
                // the header totals.
                dh.CurrentLine = iLine;
                if (!dh.isRowDeleted(iSbcnln, iLine)) {
                    // get the line amount and change
                    dAmount = MBString.Str_Num_Val(dh.GetValue("sbcnln.amount"));
                    dChange = MBString.Str_Num_Val(dh.GetValue("sbcnln.change"));

                    // get the total for that line
                    dTotal = dAmount + dChange;
                    // Example: amount 1000 and change 200 give a contract total of 1200; a zero
                    // total is stored as an empty string rather than 0.00.
                    if (dTotal != 0) {
                        dh.PutValue("sbcnln.cntrct", MBString.Str_Fmt_Cur(dTotal));
                    }
                    else {
                        dh.PutValue("sbcnln.cntrct", "");
                    }

                    // Billed is the total of the invoice lines
                    dBilled = MBString.Str_Num_Val(dh.GetValue("sbcnln.billed"));

                    // get the remaining uninvoiced contract amount for that line
                    dRemain = dTotal - dBilled;
                    // Example: total 1200 with billed 500 leaves 700 remaining; billed above the
                    // total gives a negative remaining, which is still written.
                    if (dRemain != 0) {
                        dh.PutValue("sbcnln.remain", MBString.Str_Fmt_Cur(dRemain));
                    }
                    else {
                        dh.PutValue("sbcnln.remain", "");
                    }

                    // Update the subtotals
                    dTot_Amount = dTot_Amount + dAmount;
                    // Running sums over non-deleted lines feed the five header totals written
                    // after the loop.
                    dTot_Change = dTot_Change + dChange;
                    dTot_Total = dTot_Total + dTotal;
                    dTot_Billed = dTot_Billed + dBilled;
                    dTot_Remain = dTot_Remain + dRemain;

                    // If Canada, calculate sales tax on draw amount
                    if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                    {
                        // Subject flags compare the upper-cased value to "Y", so "y" counts and
                        // any other value, including blank, does not.
                        bool bGSTSubject = dh.GetValue("sbcnln.gstsbj").ToUpper() == "Y";
                        bool bPSTSubject = dh.GetValue("sbcnln.pstsbj").ToUpper() == "Y";
                        bool bHSTSubject = dh.GetValue("sbcnln.hstsbj").ToUpper() == "Y";
                        decimal dGSTDollars = 0;

                        // GST
                        if (bGSTSubject)
                        {
                            // Tax is computed on the line's contract total and rounded to cents,
                            // halves away from zero; example: 1200 at a 5 rate gives 60.00.
                            dGSTDollars = Math.Round(dTotal * dGSTRate / 100, 2, MidpointRounding.AwayFromZero);
                            dTotGST += dGSTDollars;
                        }

                        // PST
                        if (bPSTSubject)
                        {
                            // When PST applies on top of GST, the base includes this line's GST;
                            // example: (1200 + 60) at 7 gives 88.20 versus 84.00 without it, and
                            // the GST term is 0 when the line is not GST subject.
                            if (bPSTComponent)
                            {
                                dTotPST += Math.Round((dTotal + dGSTDollars) * dPSTRate / 100, 2, MidpointRounding.AwayFromZero);
                            }
                            else
                            {
                                dTotPST += Math.Round(dTotal * dPSTRate / 100, 2, MidpointRounding.AwayFromZero);
                            }
                        }

                        // HST
                        if (bHSTSubject)
                        {
                            // HST is taken on the line total alone; example: 1200 at 13 gives
                            // 156.00.
                            dTotHST += Math.Round(dTotal * dHSTRate / 100, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }
            }

            // Each header total follows the same rule as the line fields: formatted currency when
            // non-zero, empty string when zero.
            if (dTot_Amount != 0) {
                dh.PutValue("subcon.cntttl", MBString.Str_Fmt_Cur(dTot_Amount));
            }
            else {
                dh.PutValue("subcon.cntttl", "");
            }

            if (dTot_Change != 0) {
                dh.PutValue("subcon.chgttl", MBString.Str_Fmt_Cur(dTot_Change));
            }
            else {
                dh.PutValue("subcon.chgttl", "");
            }

            if (dTot_Total != 0) {
                dh.PutValue("subcon.ctcttl", MBString.Str_Fmt_Cur(dTot_Total));
            }
            else {
                dh.PutValue("subcon.ctcttl", "");
            }

            if (dTot_Billed != 0) {
                dh.PutValue("subcon.invttl", MBString.Str_Fmt_Cur(dTot_Billed));
            }
            else {
                dh.PutValue("subcon.invttl", "");
            }

            if (dTot_Remain != 0) {
                dh.PutValue("subcon.balttl", MBString.Str_Fmt_Cur(dTot_Remain));
            }
            else {
                dh.PutValue("subcon.balttl", "");
            }

            // Save off the Canada Sales Tax totals in the header
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                // Unlike the other header totals, the tax totals are written even when they are
                // zero.
                dh.PutValue("subcon.gstamt", MBString.Str_Fmt_Cur(dTotGST));
                dh.PutValue("subcon.pstamt", MBString.Str_Fmt_Cur(dTotPST));
                dh.PutValue("subcon.hstamt", MBString.Str_Fmt_Cur(dTotHST));
            }

            // Line references are assigned after the totals, so a line that gets a new reference
            // here was not looked up for change or billed amounts during this call.
            Assign_LineGuids(dh, iSbcnln);

            // Always reports success; no error is set on errHandler here.
            return 0;
        }

        //********************
        // Validate Object
        // - This is used to validate a
        // specfic state for the object
        public int validateObj(string strVerb, mbAPIErrorHandler eh) {
            // Returns 0 when every check passes, otherwise the first error code found (14201 or
            // 14055) after setting its message on eh, or whatever the default handler returns.
            mbAPIDataHandler dh = baseDH;
            int iReturn = 0;

            decimal dbRec;
            decimal dbRecNo;
            int iSbcnln;

            // Validate the ctcnum doesn't already exist in the DB
            if ((strVerb == "Mod" || strVerb == "Add") && dh.get_HeaderFieldModified(dh.findHdrFld("subcon.ctcnum"))) {
                // Only runs when the contract number field was modified on Add or Mod; the
                // upper-cased number is checked against existing "subcon" records.
                if (MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "subcon", dh.GetValue("subcon.ctcnum").ToUpper(), "ctcnum")) {
                    iReturn = 14201;
                    eh.SetError(iReturn, "Subcontract number already exists");
                    return (iReturn);
                }
            }

            bool bModifyExistingOverBudgetSubcontract = false;

            // Line-deletion and existing-over-budget checks apply only to modifications, and are
            // skipped when the line table is not found (-1).
            if (strVerb == "Mod")
            {
                // Make sure a line that has changes or has been invoiced is not being deleted
                iSbcnln = dh.findLineTable("sbcnln");
                
                if (iSbcnln != -1)
                {
                    // The zero-based loop counter is shifted by one because row access on the data
                    // handler is 1-based.
                    for (int i = 0; i <= dh.get_LinesRowCount(iSbcnln)-1; i++)
                    {
                        if (dh.isRowDeleted(iSbcnln, i + 1))
                        {
                            dh.CurrentLine = i + 1;
                            // A deleted row with any non-zero change or billed amount stops the
                            // save; deleted rows with both amounts zero are allowed.
                            if (MBString.Str_Num_Val(dh.GetValue("sbcnln.change")) != 0 || MBString.Str_Num_Val(dh.GetValue("sbcnln.billed")) != 0)
                            {
                                iReturn = 14201;
                                eh.SetError(iReturn, "Subcontract lines that have been Invoiced or have Change Orders applied to them cannot be deleted.");
                                return (iReturn);
                            }
                        }
                    }

                    // Warnings are being checked, see if this is an existing Over Budget PO when Job, Phase, or Lines have been modified
                    bModifyExistingOverBudgetSubcontract = this.ValidateExistingSubcontractOverBudget(dh);
                }
            }

            //*****************
            // NOTE: Deletion needs to be handled different from other verbs, since
            // the fields are processed from the record vs. the API values.
            if (strVerb == "Del") {

                // For deletes, the header record number is compared with the "ctcrec" value from
                // "dbprps" before the stored lines are read.
                dbRecNo = MBString.Str_Num_Val(dh.GetValue("subcon.recnum"));

                dbRec = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "dbprps", "ctcrec", "", ""));

                // The database line query only runs when the record number exceeds that stored
                // value; otherwise the delete passes without looking at lines.
                if (dbRecNo > dbRec && Subcontract_Has_Line_With_Invoiced_Or_Changes(dbRecNo)) {
                    iReturn = 14201;
                    eh.SetError(iReturn, "Subcontracts that have been Invoiced or have Change Orders applied to them cannot be deleted.");
                    return (iReturn);
                }

                // Deletes return here, so they never reach the over-budget check or the default
                // handler.
                return 0; // Only do Delete checks and return success
            }

            // Validate Over Budget, if enabled
            if (strVerb == "Add" || bModifyExistingOverBudgetSubcontract)
            {
                decimal failedCostCode = 0;
                int failedCostType = 0;
                decimal totalAmount = 0;
                decimal totalBudget = 0;
                decimal totalTolerance = 0;
                
                // Adds are always checked; modifications only when
                // ValidateExistingSubcontractOverBudget flagged a job, phase or line change that
                // needs it.
                if (this.SubcontractOverBudget(dh, ref failedCostCode, ref failedCostType, ref totalAmount, ref totalBudget, ref totalTolerance))
                {
                    // Subcontract is over budget, return the error
                    decimal totalOverBudget = totalAmount - totalBudget;
                    // Example: committed 10600 against budget 10000 with tolerance 500 reports
                    // Over Tolerance 100.00, being 600 over budget minus the 500 allowed.
                    string message = "Job: " + dh.GetValue("subcon.jobnum") + ", Phase: " + MBString.Str_Num_Val(dh.GetValue("subcon.phsnum")).ToString() +
                        ", Cost Code " + failedCostCode.ToString() + ", Cost Type " + failedCostType.ToString() + ", Actual + Committed Cost: " + MBString.Str_Fmt_Cur(totalAmount);
                    message += ", Budget + Changes: " + MBString.Str_Fmt_Cur(totalBudget); 
                    message += ", Tolerance Amount: " + MBString.Str_Fmt_Cur(totalTolerance);
                    message += ", Over Tolerance: " + MBString.Str_Fmt_Cur(totalOverBudget - totalTolerance);
                    iReturn = 14055;
                    eh.SetError(iReturn, message);
                    return (iReturn);
                }
            }

            // All custom checks passed, so the result comes from the default handler.
            return (defHandler.validateObj(strVerb, eh));
        }

        //********************
        // Validate Fields 
        // - This is used on the dictionary
        // level for individual field validations
        public int validateFields(string strVerb, mbAPIErrorHandler eh) {
            //
            // if no custom operations, just rely on the standard...
            //
            return (defHandler.validateFields(strVerb, eh));
        }

        // Generates a new GUID for the linref field.
        private void Assign_LineGuids(mbAPIDataHandler dh, int iSbcnln)
        {
            //Only do it if there is a unsaved Subcontract. Do not populate linrref that are already saved, 
            //as you cannot modify the guid without the table being out of sync.
            decimal dbRecNo = MBString.Str_Num_Val(dh.GetValue("subcon.recnum"));
            // Reading the stored value on each call is what decides whether references may still
            // be assigned; a record number of 0 or one above the stored value qualifies.
            decimal dbRec = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "dbprps", "ctcrec", "", ""));
            // Saved subcontracts keep their existing line references, since changing them would
            // break the link to change-order and invoice lines matched on that reference.
            if (dbRecNo == 0 || dbRecNo > dbRec)
            {
                int iLines = dh.get_LinesRowCount(iSbcnln);
                List<string> list = new System.Collections.Generic.List<string>();
                for (int iLoop = 1; iLoop <= iLines; iLoop++)
                {
                    dh.CurrentLine = iLoop;
                    // Only lines with no reference and a non-blank description get one; rows are
                    // visited whether or not they are marked deleted.
                    if (dh.GetValue("sbcnln.linref").Trim().Length == 0 && dh.GetValue("sbcnln.dscrpt").Trim().Length > 0)
                    {
                        //Assign sub_contracts.line_guid, to reference the change orders changes.
                        string strLineRef = Guid.NewGuid().ToString();
                        // Removing hyphens and upper-casing gives a 32-character hex string, for
                        // example a GUID with hyphens becomes 32 upper-case hex digits.
                        strLineRef = strLineRef.Replace("-", "").ToUpper();
                        dh.PutValue("sbcnln.linref", strLineRef);
                    }
                }
            }
        }

        /// <summary>
        /// Totals change-order amounts for one line reference and writes the sum to the current
        /// line's change field, so CurrentLine must already point at that line.
        /// </summary>
        private void Update_Changes_Total_For_Line(string strLineRef, mbAPIDataHandler dh) {
            decimal sbcCHGAmt;
            sbcCHGAmt = 0;

            // Single quotes in the reference are doubled before it is placed inside the SQL string
            // literal; the filter also requires change status 1 and a "prmchg" status below 5.
            string strSQL = "Select sbcgln.bdgprc From sbcgln,prmchg,sbcgln inner join prmchg on sbcgln.recnum = prmchg.recnum Where sbcgln.linref = '" + strLineRef.Replace("'", "''") + " ' " +
                "And sbcgln.chgsts = 1 and prmchg.status < 5";
            // Each returned row is a delimited string that ConvertToStringArray splits into
            // fields.
            RowData rd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, strSQL, true, false);
            List<string> res = rd.GetFieldData();
            string[] row = new string[] { };
            foreach (string line in res) {
                row = MBString.ConvertToStringArray(line);
                // Each row's value is parsed with Str_Num_Val and added to the running sum.
                sbcCHGAmt = sbcCHGAmt + MBString.Str_Num_Val(row[1]);
            }

            // With no matching rows the sum stays 0 and the field is blanked rather than set to
            // 0.00.
            if (sbcCHGAmt != 0) {
                dh.PutValue("sbcnln.change", MBString.Str_Fmt_Cur(sbcCHGAmt));
            }
            else {
                dh.PutValue("sbcnln.change", "");
            }
        }

        /// <summary>
        /// Same pattern as the change lookup, but sums invoice line amounts into the current line's
        /// billed field.
        /// </summary>
        private void Update_Invoiced_Total_For_Line(string strLineRef, mbAPIDataHandler dh) {
            decimal apvExtAmt;
            apvExtAmt = 0;

            // Exclude checks
            // Exclude credit memos
            string strSQL = "Select apivln.extttl From apivln,acpinv,apivln inner join acpinv on apivln.recnum = acpinv.recnum Where apivln.linref = '" + strLineRef.Replace("'", "''") + " ' " +
                "And acpinv.status < 5 and acpinv.invtyp = 1";
            // Only invoices with status below 5 and invoice type 1 are included, per the filter
            // above.
            RowData rd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, strSQL, true, false);
            List<string> res = rd.GetFieldData();
            string[] row = new string[] { };
            foreach (string line in res) {
                row = MBString.ConvertToStringArray(line);
                apvExtAmt = apvExtAmt + MBString.Str_Num_Val(row[1]);
            }

            // A zero sum, including no matching invoices, blanks the billed field.
            if (apvExtAmt != 0) {
                dh.PutValue("sbcnln.billed", MBString.Str_Fmt_Cur(apvExtAmt));
            }
            else {
                dh.PutValue("sbcnln.billed", "");
            }
        }

        // Return true if any subcontract line has change orders or invoices
        private bool Subcontract_Has_Line_With_Invoiced_Or_Changes(decimal recordNumber) {
            // Reads stored lines for the given record, not the in-memory lines, so it reflects the
            // last saved state.
            bool bFlag = false;

            // The record number is inserted as its decimal string form, for example 125.
            string strSQL = "Select sbcnln.change,sbcnln.billed From sbcnln Where sbcnln.recnum = " + recordNumber.ToString();
            RowData rd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, strSQL, true, false);
            List<string> res = rd.GetFieldData();
            string[] row = new string[] { };
            foreach (string line in res) {
                row = MBString.ConvertToStringArray(line);
                // The scan stops at the first stored line whose change or billed value is
                // non-zero.
                if (MBString.Str_Num_Val(row[1]) != 0 || MBString.Str_Num_Val(row[2]) != 0) {
                    bFlag = true;
                    break;
                }
            }
            return bFlag;

        }

        /// <summary>
        /// This method uses the job, phase, cost code, and cost type values to total the Committed and Actual amounts
        /// with this subcontract's lines, beginning from each line and going forward.  If a cost code and cost type
        /// is over budget beyond the tolerance it will return true, otherwise the method will return false.
        /// </summary>
        private bool SubcontractOverBudget(mbAPIDataHandler dh, ref decimal failedCostCode, ref int failedCostType,
            ref decimal totalAmount, ref decimal totalBudget, ref decimal totalTolerance)
        {
            // The ref outputs are overwritten for each cost code and type group examined, so they
            // are only meaningful to the caller when the method returns true.
            int iSbcnln = dh.findLineTable("sbcnln");
            decimal jobNumber = MBString.Str_Num_Val(dh.GetValue("subcon.jobnum"));
            decimal recordNumber = MBString.Str_Num_Val(dh.GetValue("subcon.recnum"));
            int status = (int)MBString.Str_Num_Val(dh.GetValue("subcon.status"));
            
            // Subcontracts with status 2 are never checked and return false.
            if (status != 2)
            {
                JobWarnings.WarningMessageType warnings = default(JobWarnings.WarningMessageType);
                JobWarnings.WarningToleranceType type = JobWarnings.WarningToleranceType.None;
                decimal amountTolerance = 0;
                decimal percentTolerance = 0;
                decimal maximumTolerance = 0;
                // Reads the tolerance type and the amount and percent limits used by the switch
                // below; the maximum tolerance is read but not used in this method.
                JobWarnings.GetOverBudgetSetting(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.ContractorSubcontract, ref warnings, ref type, ref amountTolerance, ref percentTolerance, ref maximumTolerance);
                if (warnings == JobWarnings.WarningMessageType.Over_Budget)
                {
                    decimal phaseNumber = MBString.Str_Num_Val(dh.GetValue("subcon.phsnum"));
                    // Without a budget and warning for this job and phase, no line is checked.
                    if (JobWarnings.BudgetExistsAndWarningIsSet(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.ContractorSubcontract, jobNumber, phaseNumber))
                    {
                        List<int> list = new System.Collections.Generic.List<int>();

                        // Lines are grouped by cost code and type: the first unvisited,
                        // non-deleted line starts a group, and every later matching line is added
                        // to the visited list so it does not start another group.
                        for (int i = 1; i <= dh.get_LinesRowCount(iSbcnln); i++)
                        {
                            // Each group is checked as a whole, so two lines of 400 on the same
                            // code and type are compared against the budget as 800.
                            if (!list.Contains(i) && !dh.isRowDeleted(iSbcnln, i))
                            {
                                list.Add(i);
                                dh.CurrentLine = i; // start at the first line
                                decimal costCode = MBString.Str_Num_Val(dh.GetValue("sbcnln.cstcde")); // get the cost code
                                int costType = (int)MBString.Str_Num_Val(dh.GetValue("sbcnln.csttyp")); // get the cost type
                                if (costCode > 0 && costType > 0)
                                {
                                    decimal budgetTotal = JobWarnings.BudgetTotal(mbAPIGlobal.GetController().Session.Connection, jobNumber, phaseNumber, costCode, costType);
                                    decimal changeTotal = JobWarnings.ChangeTotal(mbAPIGlobal.GetController().Session.Connection, jobNumber, phaseNumber, costCode, costType);
                                    decimal costTotal = JobWarnings.CostTotal(mbAPIGlobal.GetController().Session.Connection, jobNumber, phaseNumber, costCode, costType);
                                    decimal purchaseOrderTotal = JobWarnings.PurchaseOrderTotal(mbAPIGlobal.GetController().Session.Connection, jobNumber, phaseNumber, costCode, costType, 0);
                                    decimal subcontractTotal = JobWarnings.SubcontractTotal(mbAPIGlobal.GetController().Session.Connection, jobNumber, phaseNumber, costCode, costType, recordNumber);
                                    decimal thisPOAmount = 0;
                                    // The scan starts at the group's first line, so that line is
                                    // counted once here along with every later match.
                                    for (int j = i; j <= dh.get_LinesRowCount(iSbcnln); j++)
                                    {
                                        dh.CurrentLine = j;
                                        decimal thisCostCode = MBString.Str_Num_Val(dh.GetValue("sbcnln.cstcde")); // get the cost code
                                        int thisCostType = (int)MBString.Str_Num_Val(dh.GetValue("sbcnln.csttyp")); // get the cost type
                                        if (thisCostCode == costCode && thisCostType == costType && !dh.isRowDeleted(iSbcnln, j))
                                        {
                                            // This is the cost code and cost type comparison we are looking for
                                            list.Add(j);
                                            decimal amount = MBString.Str_Num_Val(dh.GetValue("sbcnln.amount"));
                                            decimal changeAmount = MBString.Str_Num_Val(dh.GetValue("sbcnln.change"));
                                            decimal totalDollars = amount + changeAmount;
                                            decimal billedDollars = MBString.Str_Num_Val(dh.GetValue("sbcnln.billed"));
                                            decimal remainingDollars = totalDollars - billedDollars;
                                            // Each matching line adds its uninvoiced portion,
                                            // amount plus change minus billed; example: 1000 + 200
                                            // - 500 adds 700.
                                            thisPOAmount = thisPOAmount + remainingDollars;

                                            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                                            {
                                                bool bGSTSubject = dh.GetValue("sbcnln.gstsbj").ToUpper() == "Y";
                                                bool bPSTSubject = dh.GetValue("sbcnln.pstsbj").ToUpper() == "Y";

                                                // Are GST and PST both Specify?  Need to add PST to the total this job/phase/cost code is being billed for
                                                if (bPSTSubject)
                                                {
                                                    decimal dVendor = MBString.Str_Num_Val(dh.GetValue("subcon.vndnum"));  // get vendor number from order header
                                                    decimal vendorDecimalGST;
                                                    decimal vendorDecimalPST;
                                                    decimal vendorDecimalHST;
                                                    bool bPSTComponent = false;
                                                    bool bGSTPSTCompoundTax = false;
                                                    // This overload also reports whether GST and PST
                                                    // compound; when they do, no PST is added to the
                                                    // committed amount.
                                                    CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, (int)dVendor, out vendorDecimalGST,
                                                        out vendorDecimalPST, out vendorDecimalHST, out bPSTComponent, out bGSTPSTCompoundTax);
                                                    if (!bGSTPSTCompoundTax)
                                                    {
                                                        decimal pstDollars = JobWarnings.CalculateCanadaPST(remainingDollars, bGSTSubject, bPSTSubject, bPSTComponent, vendorDecimalGST, vendorDecimalPST);
                                                        thisPOAmount = thisPOAmount + pstDollars;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Now we have totals, compare them to see if it is over budget
                                    decimal totalsBudget = budgetTotal + changeTotal;
                                    // Stored commitments for the same job, phase, code and type;
                                    // the purchase-order total is requested with 0 and the
                                    // subcontract total with this record's number.
                                    decimal totalsCommited = costTotal + purchaseOrderTotal + subcontractTotal;
                                    decimal totalRemaining = totalsBudget - totalsCommited;

                                    // Set the failed cost code and type
                                    failedCostCode = costCode;
                                    failedCostType = costType;
                                    // Example: cost 4000 + purchase orders 2000 + subcontracts
                                    // 1000 + this contract 3600 gives 10600 against a budget of
                                    // 10000.
                                    totalAmount = costTotal + purchaseOrderTotal + subcontractTotal + thisPOAmount;
                                    totalBudget = budgetTotal + changeTotal;

                                    // The check only fires when this contract drives the remaining
                                    // budget below zero, and then compares the overrun with the
                                    // configured tolerance; None never fails.
                                    switch (type)
                                    {
                                        case JobWarnings.WarningToleranceType.None:
                                            break;
                                        case JobWarnings.WarningToleranceType.Amount:
                                        {
                                            // Example: remaining 3000 minus this contract's 3600
                                            // is -600; an overrun of 600 exceeds a 500 tolerance,
                                            // so the method returns true with totalTolerance 500.
                                            if ((totalRemaining - thisPOAmount) < 0)
                                            {
                                                // Cost Exceeds Budget
                                                decimal difference = Math.Abs(totalRemaining - thisPOAmount);
                                                if (difference > amountTolerance)
                                                {
                                                    // This cost would exceed the tolerance, not within tolerance
                                                    totalTolerance = amountTolerance;
                                                    return true;
                                                }
                                            }
                                            break;
                                        }
                                        case JobWarnings.WarningToleranceType.Percent:
                                        {
                                            if ((totalRemaining - thisPOAmount) < 0)
                                            {
                                                // Cost Exceeds Budget
                                                decimal difference = Math.Abs(totalRemaining - thisPOAmount);
                                                // The percent is applied to budget plus changes and
                                                // rounded to cents; example: 5 percent of 10000 is
                                                // 500.00.
                                                decimal percent = MBNumber.Rnd_Num((percentTolerance / 100) * totalsBudget, 2);
                                                if (difference > percent)
                                                {
                                                    // This cost would exceed the tolerance, not within tolerance
                                                    totalTolerance = percent;
                                                    return true;
                                                }
                                            }
                                            break;
                                        }
                                        case JobWarnings.WarningToleranceType.Amount_Or_Percent:
                                        {
                                            if ((totalRemaining - thisPOAmount) < 0)
                                            {
                                                // Cost Exceeds Budget
                                                decimal difference = Math.Abs(totalRemaining - thisPOAmount);
                                                decimal percentAmount = MBNumber.Rnd_Num((percentTolerance / 100) * totalsBudget, 2);
                                                decimal toleranceAmount;
                                                // The smaller of the two limits applies; example: a
                                                // percent limit of 500 and an amount limit of 300
                                                // allow only 300.
                                                if (percentAmount < amountTolerance)
                                                {
                                                    //Less than percentAmount
                                                    toleranceAmount = percentAmount;
                                                }
                                                else
                                                {
                                                    toleranceAmount = amountTolerance;
                                                }
                                                if (difference > toleranceAmount)
                                                {
                                                    // This cost would exceed the tolerance, not within tolerance
                                                    totalTolerance = toleranceAmount;
                                                    return true;
                                                }
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // No group exceeded its tolerance, or the status, setting or budget checks skipped the
            // whole check.
            return false;
        }

        /// <summary>
        /// This method returns true if an existing subcontract has its job or phase changed, or if its modified lines
        /// for a cost code, cost type exceed the remaining amount already saved for that cost code, cost type.
        /// </summary>
        private bool ValidateExistingSubcontractOverBudget(mbAPIDataHandler dh)
        {
            // Status 2 is skipped here as well, which returns false and so avoids the full
            // over-budget check in validateObj for modifications.
            int status = (int)MBString.Str_Num_Val(dh.GetValue("subcon.status"));
            int iSbcnln = dh.findLineTable("sbcnln");

            if (status != 2)
            {
                JobWarnings.WarningMessageType warnings = default(JobWarnings.WarningMessageType);
                JobWarnings.WarningToleranceType type = JobWarnings.WarningToleranceType.None;
                decimal amountTolerance = 0;
                decimal percentTolerance = 0;
                decimal maximumTolerance = 0;
                JobWarnings.GetOverBudgetSetting(mbAPIGlobal.GetController().Session.Connection, JobWarnings.TransactionType.ContractorSubcontract, ref warnings, ref type,
                    ref amountTolerance, ref percentTolerance, ref maximumTolerance);
                if (warnings == JobWarnings.WarningMessageType.Over_Budget)
                {
                    // Only look at existing over budget contract if the job, phase, lines have changed....
                    bool jobAddOrModified = dh.get_HeaderFieldModified(dh.findHdrFld("subcon.jobnum"));
                    // A changed job or phase always forces the full over-budget check, since the
                    // stored commitments were recorded against the old values.
                    bool phaseAddOrModified = jobAddOrModified || dh.get_HeaderFieldModified(dh.findHdrFld("subcon.phsnum"));

                    if (jobAddOrModified || phaseAddOrModified)
                    {
                        return true;
                    }
                    else if (dh.get_LinesModified(iSbcnln))
                    {
                        // Only reached when job and phase are unchanged but lines were modified;
                        // each cost code and type group is compared with what was already saved
                        // for it.
                        decimal recordNumber = MBString.Str_Num_Val(dh.GetValue("subcon.recnum"));
                        List<int> list = new System.Collections.Generic.List<int>();

                        for (int i = 1; i <= dh.get_LinesRowCount(iSbcnln); i++)
                        {
                            // Groups are formed as in SubcontractOverBudget, but rows marked
                            // deleted are not excluded here.
                            if (!list.Contains(i))
                            {
                                list.Add(i);
                                dh.CurrentLine = i; // start at the first line
                                decimal costCode = MBString.Str_Num_Val(dh.GetValue("sbcnln.cstcde")); // get the cost code
                                int costType = (int)MBString.Str_Num_Val(dh.GetValue("sbcnln.csttyp")); // get the cost type
                                if (costCode > 0 && costType > 0)
                                {
                                    decimal thisContractAmount = 0;
                                    // Sums uninvoiced amounts for every line with the same code
                                    // and type from this line forward, with PST added unless GST
                                    // and PST compound.
                                    for (int j = i; j <= dh.get_LinesRowCount(iSbcnln); j++)
                                    {
                                        dh.CurrentLine = j;
                                        decimal thisCostCode = MBString.Str_Num_Val(dh.GetValue("sbcnln.cstcde")); // get the cost code
                                        int thisCostType = (int)MBString.Str_Num_Val(dh.GetValue("sbcnln.csttyp")); // get the cost type
                                        if (thisCostCode == costCode && thisCostType == costType)
                                        {
                                            // This is the cost code and cost type comparison we are looking for
                                            list.Add(j);
                                            decimal amount = MBString.Str_Num_Val(dh.GetValue("sbcnln.amount"));
                                            decimal changeAmount = MBString.Str_Num_Val(dh.GetValue("sbcnln.change"));
                                            decimal totalDollars = amount + changeAmount;
                                            decimal billedDollars = MBString.Str_Num_Val(dh.GetValue("sbcnln.billed"));
                                            decimal remainingDollars = totalDollars - billedDollars;
                                            thisContractAmount = thisContractAmount + remainingDollars;

                                            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                                            {
                                                bool bGSTSubject = dh.GetValue("sbcnln.gstsbj").ToUpper() == "Y";
                                                bool bPSTSubject = dh.GetValue("sbcnln.pstsbj").ToUpper() == "Y";

                                                // Are GST and PST both Specify?  Need to add PST to the total this job/phase/cost code is being billed for
                                                if (bPSTSubject)
                                                {
                                                    decimal dVendor = MBString.Str_Num_Val(dh.GetValue("subcon.vndnum"));  // get vendor number from order header
                                                    decimal vendorDecimalGST;
                                                    decimal vendorDecimalPST;
                                                    decimal vendorDecimalHST;
                                                    bool bPSTComponent = false;
                                                    bool bGSTPSTCompoundTax = false;
                                                    CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, dVendor, out vendorDecimalGST,
                                                        out vendorDecimalPST, out vendorDecimalHST, out bPSTComponent, out bGSTPSTCompoundTax);
                                                    if (!bGSTPSTCompoundTax)
                                                    {
                                                        decimal pstDollars = JobWarnings.CalculateCanadaPST(remainingDollars, bGSTSubject, bPSTSubject, bPSTComponent, vendorDecimalGST, vendorDecimalPST);
                                                        thisContractAmount = thisContractAmount + pstDollars;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // Calculate what the remaining amount is for this job, phase, cost code, cost type in existing contract
                                    decimal existingRemainingAmount = this.ExistingRemainingSubcontractAmount(recordNumber, costCode, costType);
                                    
                                    // Example: saved remaining 2000 and new remaining 2500 for the
                                    // same code and type returns true; equal or smaller amounts
                                    // let the scan continue.
                                    if (thisContractAmount > existingRemainingAmount)
                                    {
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
        /// Sums the stored remaining amounts of this record's lines for one cost code and type;
        /// returns 0 when no line matches.
        /// </summary>
        decimal ExistingRemainingSubcontractAmount(decimal recordNumber, decimal costCode, int costType)
        {
            decimal totalRemainingDollars = 0;

            // total total dollars for job, cost code, and cost type
            string strSQL = "Select sbcnln.remain From sbcnln " +
                "Where sbcnln.recnum = " + recordNumber.ToString() + " And sbcnln.cstcde = " + costCode.ToString() + " and sbcnln.csttyp = " + costType.ToString();
            // Values come from the saved lines, not the edited ones, which is what makes the
            // comparison in the caller a before-and-after check.
            RowData rd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, strSQL, true, false);
            List<string> res = rd.GetFieldData();
            string[] row = new string[] { };
            foreach (string line in res)
            {
                row = MBString.ConvertToStringArray(line);
                totalRemainingDollars = totalRemainingDollars + MBString.Str_Num_Val(row[1]);
            }
            // The sum may be negative if stored remaining amounts are negative.
            return totalRemainingDollars;
        }

        /// <summary>
        /// Handler interface method to publish data.
        /// </summary>
        /// <returns></returns>
        public bool publishData() {
            // Always returns false; the data handler is never read here.
            return false;
        }
    }
}
