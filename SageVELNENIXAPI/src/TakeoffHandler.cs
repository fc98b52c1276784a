/*
 * Recalculates the takeoff lines (tkflin) of a takeoff record through a shared data handler.
 * calculateFields walks the rows in order and evaluates each row's quantity formula against
 * variables that are reset whenever the bid item or phase changes. It scales attached parts by
 * their assembly's quantity, works out sales tax (US ledger calculation, or Canadian GST/PST rates
 * cached per vendor), overhead, profit and bid price, and writes them back. It then may raise part
 * quantities to minimum-order or package multiples, grouped by phase, task or the whole takeoff.
 * setbase and setdef must be called first, since nearly every method reads baseDH or defHandler;
 * many methods move baseDH.CurrentLine, which all row reads and writes depend on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.BusinessLogic;

namespace Sage.VELNENIX.API
{
    internal class TakeoffHandler : MBObjStateHandler
    {
        /// <summary>
        /// Data handler through which every row read and write goes; PutValue and GetValue act on
        /// whichever row CurrentLine points at.
        /// </summary>
        private mbAPIDataHandler baseDH = null;
        /// <summary>
        /// Default handler to which field and object validation are delegated before this class's
        /// own checks.
        /// </summary>
        private MBObjStateHandler defHandler;
        /// <summary>
        /// Parts totalled per grouping key (a phase number, a task number, or 0 for one group);
        /// Min_Qty_Prt rebuilds it on each call.
        /// </summary>
        private Dictionary<int, List<Part>> allParts = new Dictionary<int, List<Part>>();
        /// <summary>
        /// Tax-rate cache keyed by vendor number. In the Canada edition calculateFields replaces it
        /// on each run, and the takeoff-level rates are stored under a negated record number so
        /// they can't collide with positive vendor numbers.
        /// </summary>
        public Dictionary<decimal, VendorRates> vendorRates = new Dictionary<decimal, VendorRates>();

        /// <summary>
        /// This holds the GST/PST/HST tax rates for the Tax Provider on a Vendor
        /// </summary>
        public class VendorRates
        {
            /// <summary>
            /// Rates are percentages: callers divide by 100, so 5 means 5%.
            /// </summary>
            private decimal gst;
            private decimal pst;
            private decimal hst;
            /// <summary>
            /// When true, PST is charged on the amount plus GST rather than on the amount alone.
            /// </summary>
            private bool isCompound;

            /// <summary>
            /// Initializes a new instance of the <see cref="VendorRates"/> class.
            /// </summary>
            public VendorRates()
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="VendorRates"/> class.
            /// </summary>
            /// <param name="gstRate">The GST rate.</param>
            /// <param name="pstRate">The PST rate.</param>
            /// <param name="hstRate">The HST rate.</param>
            /// <param name="compound">if set to <c>true</c> [compound].</param>
            public VendorRates(decimal gstRate, decimal pstRate, decimal hstRate, bool compound)
            {
                this.gst = gstRate;
                this.pst = pstRate;
                this.hst = hstRate;
                this.isCompound = compound;
            }

            /// <summary>
            /// Gets the GST rate.
            /// </summary>
            /// <value>
            /// The GST rate.
            /// </value>
            internal decimal GST
            {
                get
                {
                    return this.gst;
                }
            }

            /// <summary>
            /// Gets the PST rate.
            /// </summary>
            /// <value>
            /// The PST rate.
            /// </value>
            internal decimal PST
            {
                get
                {
                    return this.pst;
                }
            }

            /// <summary>
            /// Gets the HST rate.
            /// </summary>
            /// <value>
            /// The HST rate.
            /// </value>
            internal decimal HST
            {
                get
                {
                    return this.hst;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is compound.
            /// </summary>
            /// <value>
            ///   <c>true</c> if this instance is compound; otherwise, <c>false</c>.
            /// </value>
            internal bool IsCompound
            {
                get
                {
                    return this.isCompound;
                }
            }
        }

        // Custom Takeoff Handler (CTH) duplicate from DataLook (DL)
        /// <summary>
        /// CTH/DL - Record the base data handler
        /// </summary>
        /// <param name="dh">Base data handler</param>
        public void setbase(mbAPIDataHandler dh)
        {
            // Only a call made while the field is still null takes effect; later calls keep the
            // first handler.
            if (baseDH == null)
                baseDH = dh;
        }

        /// <summary>
        /// CTH/DL - Record the default state handler
        /// </summary>
        /// <param name="def">Default state handler</param>
        public void setdef(MBObjStateHandler def)
        {
            // Same first-set-wins rule as setbase.
            if (defHandler == null)
                defHandler = def;
        }

        /// <summary>
        /// Steps a (keyset, row) position forward through the tkflin keysets and returns the data
        /// handler line at the new position. Example: with 3 rows in keyset 2 and currIndex 3, the
        /// position becomes keyset 3, row 1; with currIndex 1 it becomes keyset 2, row 2.
        /// </summary>
        private int getRowId(ref int keysetIndex, ref int currIndex)
        {
            int numRows = 0;
            numRows = this.baseDH.getKeysetCountByIndex("tkflin", keysetIndex);
            if (currIndex == numRows)
            {
                ++keysetIndex;
                currIndex = 1;
            }
            else
                ++currIndex;
            return this.baseDH.getDHCurrentLineForKeysetIndex("tkflin", keysetIndex, currIndex);
        }

        /// <summary>
        /// Calculate Values
        /// </summary>
        /// <param name="verb">Transaction type (ADD or UPDATE)</param>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            int rc = 0;
            rc = 0;

            int curTotalIndex = 0;
            int takeoffLineIndex = 0;
            int iWork = 0;
            int iRow = 0;
            int plotIndex = 0;
            
            decimal dItem = 0M;
            decimal dPhase = 0M;
            decimal dLinQty = 0M;
            decimal dLinPrc = 0M;
            string qtyFormula = string.Empty;
            decimal dMarkupPercent = 0M;
            decimal dProfitPercent = 0M;
            decimal dExtQty = 0M;
            decimal dExtTtl = 0M;
            decimal dOverheadAmt = 0M;
            decimal dOverheadMat = 0M;
            decimal dProfitAmt = 0M;
            decimal dBidPrc = 0M;
            string[] tmpAbv = new string[2];
            // Per-plot running totals indexed by plotIndex; plotIndex stays 0 in this method, so
            // only element 0 is accumulated.
            decimal[] overheadAmt = new decimal[1001];
            decimal[] dOverheadAtCntr = new decimal[1001];
            decimal[] dProfitAmt2 = new decimal[1001];
            decimal[] dBidPrc2 = new decimal[1001];
            decimal[] tmpAmt = new decimal[2];
            overheadAmt = new decimal[1001];
            dOverheadAtCntr = new decimal[1001];
            dProfitAmt2 = new decimal[1001];
            dBidPrc2 = new decimal[1001];
            tmpAmt = new decimal[2];
            tmpAbv = new string[] { "", "" };
            decimal dLaborMatCost = 0M;
            decimal dSubMatCost = 0M;
            decimal dMaterialCost = 0M;
            // Multiplier for left-attached parts: the quantity of the latest assembly header row.
            // It starts at 1, so parts met before any header are not scaled.
            decimal dPlotInc = 1M;
            int Plot = 1;
            // Set to -1 after a left-attached part and 0 after a plain part; a right-attached part
            // adds its price into the assembly header only while it is non-zero.
            int s = 0;
            
            // Sch_Fmla_TLU moves CurrentLine while scanning; this is safe here only because
            // CurrentLine is reset to 1 before the row loop.
            bool tlu = (Sch_Fmla_TLU() != 0);

            // The Canada cache is rebuilt on every calculation, so rates changed since the last
            // run are read fresh.
            if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
            {
                vendorRates = new Dictionary<decimal, VendorRates>();
                // The takeoff's record number selects its actrec entry, whose state_ field chooses
                // the default Canadian rates.
                decimal ptoRecNum = MBString.Str_Num_Val(baseDH.GetValue("ptotkf.recnum"));
                string actRec = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "state_", ptoRecNum.ToString(), "recnum");
                if (!string.IsNullOrEmpty(actRec))
                {
                    decimal GST = 0;
                    decimal PST = 0;
                    decimal HST = 0;
                    bool isCompound = false;

                    CanadaSalesTax.GetCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, actRec, out GST, out PST, out HST, out isCompound);

                    // kept under the negated record number, apart from the vendors' rates
                    vendorRates.Add(-ptoRecNum, new VendorRates(GST, PST, HST, isCompound));
                }
            }
            // Index of the takeoff line table, used by the row-indexed calls below.
            takeoffLineIndex = this.baseDH.findLineTable("tkflin");
            iRow = 0;
            // Rows added during this session are reordered first, so the in-order walk below sees
            // assembly headers before their attached parts.
            if(baseDH.IsRowAddedToTakeoffLines)
            {
                baseDH.ReorderTakeoffLines(takeoffLineIndex);
            }
            // reset current line to 1 before the calculations
            baseDH.CurrentLine = 1;
            // The loop counts iterations, but the row actually processed is CurrentLine; the guard
            // below stops it if CurrentLine runs past the last row.
            int rows = baseDH.get_LinesRowCount(takeoffLineIndex);
            decimal lastBidItem = -1;
            decimal lastPhase = -1;
            for (int i = 1; i <= rows; ++i)
            {
                if (baseDH.CurrentLine > rows)
                    break;

                iRow = baseDH.CurrentLine;
                // Deleted rows are skipped without touching the item/phase tracking, so they never
                // reset the formula variables.
                if ((baseDH.isRowDeleted(takeoffLineIndex, iRow)))
                {
                    baseDH.CurrentLine++;
                    continue;
                }
                //reset the takeoff variables when the item or phase changes
                if (i == 1 || MBString.Str_Num_Val(baseDH.GetValue("tkflin.itmnum")) != lastBidItem || MBString.Str_Num_Val(baseDH.GetValue("tkflin.phsnum")) != lastPhase)
                {
                    // Slot 0 is unused and slot 1 is reserved for the TLU running total; Plot
                    // serves as the highest used slot, so resetting it to 1 drops every variable
                    // defined for the previous item or phase.
                    tmpAbv = new string[2];
                    tmpAmt = new decimal[2];
                    tmpAbv[1] = "TLU";
                    tmpAmt[1] = 0;
                    Plot = 1;
                    lastBidItem = MBString.Str_Num_Val(baseDH.GetValue("tkflin.itmnum"));
                    lastPhase = MBString.Str_Num_Val(baseDH.GetValue("tkflin.phsnum"));
                }

                // A row with an assembly number is an assembly header. Its price is cleared so
                // right-attached parts can add into it, and its row, item and phase are remembered
                // for the attached parts that follow. Header rows get no extended, tax or bid
                // figures.
                if (MBString.Str_Num_Val(baseDH.GetValue("tkflin.asmnum")) > 0M)
                {
                    baseDH.PutValue("tkflin.linprc", "");
                    curTotalIndex = iRow;
                    dItem = MBString.Str_Num_Val(baseDH.GetValue("tkflin.itmnum"));
                    dPhase = MBString.Str_Num_Val(baseDH.GetValue("tkflin.phsnum"));
                    dLinQty = MBString.Str_Num_Val(baseDH.GetValue("tkflin.linqty"));
                    qtyFormula = baseDH.GetValue("tkflin.qtyfrm").Trim();
                    if (qtyFormula.Length > 0)
                    {
                        // A non-empty result lists the variables that could not be resolved; the
                        // whole calculation stops with error 14201 and later rows are left as they
                        // were.
                        string Missing_Var = Clc_Frm(ref qtyFormula, ref dLinQty, ref dLinPrc, ref tmpAbv, ref tmpAmt, ref Plot);
                        if (Missing_Var.Length > 0)
                        {
                            rc = 14201;
                            errHandler.SetError(14201, "Invalid takeoff variable(s) " + Missing_Var + " for Bid Item " + lastBidItem.ToString() + " Phase " + lastPhase.ToString());
                            return rc;
                        }
                        baseDH.PutValue("tkflin.linqty", MBString.Str_Fmt_Num(dLinQty, 4));
                    }
                    // The header's quantity, after any formula has changed it, becomes the
                    // multiplier for the left-attached parts that follow.
                    dPlotInc = dLinQty;
                }
                else
                {
                    // Part row: quantity and price start from the stored values and may be
                    // overwritten by the formula.
                    dLinQty = MBString.Str_Num_Val(baseDH.GetValue("tkflin.linqty"));
                    dLinPrc = MBString.Str_Num_Val(baseDH.GetValue("tkflin.linprc"));
                    qtyFormula = baseDH.GetValue("tkflin.qtyfrm").Trim();
                    if (qtyFormula.Length > 0)
                    {
                        string Missing_Var = Clc_Frm(ref qtyFormula, ref dLinQty, ref dLinPrc, ref tmpAbv, ref tmpAmt, ref Plot);
                        if (Missing_Var.Length > 0)
                        {
                            rc = 14201;
                            errHandler.SetError(14201, "Invalid takeoff variable(s) " + Missing_Var + " for Bid Item " + lastBidItem.ToString() + " Phase " + lastPhase.ToString());
                            return rc;
                        }
                    }
                    dMarkupPercent = MBString.Str_Num_Val(baseDH.GetValue("tkflin.ovhmrk"));
                    dProfitPercent = MBString.Str_Num_Val(baseDH.GetValue("tkflin.pftmrk"));

                    // A single space or "L" marks a part attached to the current assembly; its
                    // extended quantity is scaled by the header quantity. Example: header quantity
                    // 10, part quantity 2, price 3 gives extqty 20 and extttl 60.
                    if (baseDH.GetValue("tkflin.asmchk") == new string(' ', 1) || baseDH.GetValue("tkflin.asmchk").ToUpper() == "L")
                    {
                        // An attached part must share the bid item and phase of the last assembly
                        // header seen; otherwise error 10000 stops the calculation.
                        if (dItem != MBString.Str_Num_Val(baseDH.GetValue("tkflin.itmnum")) || dPhase != MBString.Str_Num_Val(baseDH.GetValue("tkflin.phsnum")))
                        {
                            rc = 10000;
                            errHandler.SetError(10000, "Part has an attachment arrow but the assembly number is for a different item or phase");
                            return rc;
                        }

                        dExtQty = dPlotInc * dLinQty;
                        dExtTtl = dPlotInc * dLinQty * dLinPrc;
                        baseDH.PutValue("tkflin.linprc", MBString.Str_Fmt_Num(MBString.Str_Num_Val(baseDH.GetValue("tkflin.linprc")) + (dLinQty * dLinPrc), 4));
                        // Kept as the base for the right-attached parts that follow this row.
                        dLaborMatCost = dExtQty;
                        // Adds this row's labor units to the TLU slot only when some row in the
                        // takeoff uses Q=TLU.
                        if (tlu)
                            Calc_TLU(iRow, dExtQty, ref tmpAmt);

                        s = -1;
                    }
                    else if (baseDH.GetValue("tkflin.asmchk") == new string(' ', 2) || baseDH.GetValue("tkflin.asmchk").ToUpper() == "R")
                    {
                        dExtQty = dLaborMatCost * dLinQty;
                        dExtTtl = dLaborMatCost * dLinQty * dLinPrc;
                        if (s != 0)
                        {
                            iWork = baseDH.CurrentLine;
                            
                            // CurrentLine briefly moves to the assembly header so PutValue writes
                            // there, and it is restored so the rest of this iteration still acts
                            // on the part row.
                            baseDH.CurrentLine = curTotalIndex;
                            baseDH.PutValue("tkflin.linprc", MBString.Str_Fmt_Num(MBString.Str_Num_Val(baseDH.GetValue("tkflin.linprc")) + (dLinQty * dLinPrc), 4));
                            baseDH.CurrentLine = iWork;
                        }
                    }
                    else
                    {
                        // Unattached part: no scaling. It resets the base for right-attached parts
                        // and turns off their roll-up into the header.
                        dExtQty = dLinQty;
                        dExtTtl = dLinQty * dLinPrc;
                        dLaborMatCost = dExtQty;
                        if (tlu)
                            Calc_TLU(iRow, dExtQty, ref tmpAmt);

                        s = 0;
                    }
                  
                    
                        if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                        {
                            // A US tax amount is calculated only when the row has a tax district;
                            // otherwise it is zero.
                            if (baseDH.GetValue("tkflin.taxdst").Length > 0)
                                dOverheadAmt = mbGlobals.Lgr_Clc_Stx(dExtTtl, MBString.Str_Num_Val(baseDH.GetValue("tkflin.recnum")), MBString.Str_Num_Val(baseDH.GetValue("tkflin.taxdst")), "", 0, 0, 0, mbGlobals.CmpPer(), mbGlobals.CurrentFiscalYear());
                            else
                                dOverheadAmt = 0;
                        }
                        else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                        {
                            // Canadian tax applies only to rows marked PST-subject. It uses the
                            // primary vendor's rates, fetched into the cache on first use, or else
                            // the entry under the negated row record number. If no entry is found,
                            // vendor ends up null and the tax stays 0.
                            dOverheadAmt = 0;
                            if (baseDH.GetValue("tkflin.pstsbj").ToUpper() == "Y")
                            {
                                VendorRates vendor = new VendorRates();
                                decimal vendorNumber = MBString.Str_Num_Val(baseDH.GetValue("tkflin.prmvnd"));
                                if (vendorNumber > 0)
                                {
                                    if (!vendorRates.ContainsKey(vendorNumber))
                                    {
                                        CacheVendorTaxRates(vendorNumber, ref vendorRates);
                                    }
                                    vendorRates.TryGetValue(vendorNumber, out vendor);
                                }
                                else
                                {
                                    vendorRates.TryGetValue(-MBString.Str_Num_Val(baseDH.GetValue("tkflin.recnum")), out vendor);
                                }

                                decimal gst = 0;
                                if (vendor != null)
                                {
                                    if (vendor.IsCompound)
                                    {
                                        // Compound rates charge PST on the total plus a rounded
                                        // GST. Example: extttl 100, GST 5, PST 7 gives 7.35 when
                                        // compound and 7.00 when not. Only the PST amount is
                                        // stored as the line's tax.
                                        gst = Math.Round(dExtTtl * vendor.GST / 100, 2, MidpointRounding.AwayFromZero);
                                    }
                                    dOverheadAmt = Math.Round((dExtTtl + gst) * vendor.PST / 100, 2, MidpointRounding.AwayFromZero);
                                }
                            }
                        }

                    // Markup applies to total plus tax, and profit to total plus overhead plus
                    // tax. Example: total 100, tax 7, markup 10%, profit 5% gives overhead 10.7,
                    // profit 5.885 and a bid of 123.585 before formatting.
                    dOverheadMat = (dExtTtl + dOverheadAmt) * dMarkupPercent / 100;
                    dProfitAmt = (dExtTtl + dOverheadMat + dOverheadAmt) * dProfitPercent / 100;
                    dBidPrc = dExtTtl + dOverheadMat + dProfitAmt + dOverheadAmt;

                    // Quantities and prices are stored to 4 decimals; the money amounts use
                    // Str_Fmt_Num's default formatting.
                    baseDH.PutValue("tkflin.linqty", MBString.Str_Fmt_Num(dLinQty, 4));
                    baseDH.PutValue("tkflin.linprc", MBString.Str_Fmt_Num(dLinPrc, 4));
                    baseDH.PutValue("tkflin.extqty", MBString.Str_Fmt_Num(dExtQty, 4));
                    baseDH.PutValue("tkflin.extttl", MBString.Str_Fmt_Num(dExtTtl));
                    baseDH.PutValue("tkflin.slstax", MBString.Str_Fmt_Num(dOverheadAmt));

                    // Markup and profit percentages are blanked on rows with neither quantity nor
                    // price.
                    if (Math.Abs(dLinQty) > 0 || Math.Abs(dLinPrc) > 0)
                        baseDH.PutValue("tkflin.ovhmrk", MBString.Str_Fmt_Num(dMarkupPercent, 4));
                    else
                        baseDH.PutValue("tkflin.ovhmrk", "");
                    baseDH.PutValue("tkflin.ovhamt", MBString.Str_Fmt_Num(dOverheadMat));
                    if (Math.Abs(dLinQty) > 0 || Math.Abs(dLinPrc) > 0)
                        baseDH.PutValue("tkflin.pftmrk", MBString.Str_Fmt_Num(dProfitPercent, 4));
                    else
                        baseDH.PutValue("tkflin.pftmrk", "");
                    baseDH.PutValue("tkflin.pftamt", MBString.Str_Fmt_Num(dProfitAmt));
                    baseDH.PutValue("tkflin.bidprc", MBString.Str_Fmt_Num(dBidPrc));

                    // The running totals are read back from the stored, formatted values, so they
                    // carry the same rounding as the rows.
                    overheadAmt[plotIndex] = overheadAmt[plotIndex] + MBString.Str_Num_Val(baseDH.GetValue("tkflin.extttl")) + MBString.Str_Num_Val(baseDH.GetValue("tkflin.slstax"));
                    dOverheadAtCntr[plotIndex] += MBString.Str_Num_Val(baseDH.GetValue("tkflin.ovhmat"));
                    dProfitAmt2[plotIndex] += MBString.Str_Num_Val(baseDH.GetValue("tkflin.pftamt"));
                    dBidPrc2[plotIndex] += MBString.Str_Num_Val(baseDH.GetValue("tkflin.bidprc"));
                    // Cost types 2 and 4 are summed separately from the stored extended totals.
                    if (MBString.Str_Num_Val(baseDH.GetValue("tkflin.csttyp")).ToString().Trim() == "2")
                        dSubMatCost += MBString.Str_Num_Val(baseDH.GetValue("tkflin.extttl"));

                    if (MBString.Str_Num_Val(baseDH.GetValue("tkflin.csttyp")).ToString().Trim() == "4")
                        dMaterialCost += MBString.Str_Num_Val(baseDH.GetValue("tkflin.extttl"));
                }
                // Advancing CurrentLine here is what moves the loop to the next row.
                baseDH.CurrentLine++;
            }

            /* Apply Min/Package Quantity to Total */
            string Tmp_Nme = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "MscTbl", "DtaLin", MBString.Str_Pad_Wrd("M9M5MNUDEF", 150, false).ToUpper(), "dtanme");
            bool minQuantityByPhase = MBString.Str_Nxt_Str(9, ref Tmp_Nme, MBString.CHR165).ToLower() == "true";
            bool minQuantityByPackage = MBString.Str_Nxt_Str(1, ref Tmp_Nme, MBString.CHR165).ToLower() == "true";
            bool minQuantityByTask = MBString.Str_Nxt_Str(1, ref Tmp_Nme, MBString.CHR165).ToLower() == "true";

            // Runs only after every row has been priced, because the adjustment reads the
            // quantities and prices just written.
            if (minQuantityByPackage || minQuantityByPhase || minQuantityByTask)
                Min_Qty_Prt(takeoffLineIndex, minQuantityByPhase, minQuantityByTask);

            return rc;
        }

        //Min/Qty/Prt
        public void Min_Qty_Prt(int takeoffLineIndex, bool minQuantityByPhase, bool minQuantityByTask)
        {
            // Groups come from the phase number (column 2) when phase is set, else from the task
            // (column 26), else everything shares key 0. get_LinesData rows are 0-based here while
            // isRowDeleted and CurrentLine are 1-based.
            allParts = new Dictionary<int, List<Part>>();
            string LinPrt = string.Empty;
            decimal LinQty = 0;
            int key = 0;
            int linesCount = baseDH.getLinesRowCount("tkflin");
            for (int row = 0; row < linesCount; row++)
            {
                if (minQuantityByPhase)
                {
                    key = (int)MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 2));
                }
                else if (minQuantityByTask)
                {
                    key = (int)MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 26));
                }
                else
                {
                    key = 0;
                }

                LinPrt = baseDH.get_LinesData(takeoffLineIndex, row, 6);
                LinQty = MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 14));

                // Rows with no part number (column 6) or marked deleted are left out of the
                // totals.
                if (LinPrt.Length > 0 && !baseDH.isRowDeleted(takeoffLineIndex, row + 1))
                {
                    // The first row of a part in a group creates its Part and becomes the row that
                    // later receives any adjustment; later rows with the same part number only add
                    // their quantity (column 14).
                    if (!allParts.ContainsKey(key))
                    {
                        StartNewPart(key, LinPrt, LinQty, row);
                    }
                    else
                    {
                        bool foundPart = false;
                        List<Part> parts;
                        allParts.TryGetValue(key, out parts);
                        foreach (Part p in parts)
                        {
                            if (p.Number == LinPrt)
                            {
                                p.AddToQuantity(LinQty);
                                foundPart = true;
                                break;
                            }
                        }
                        if(!foundPart)
                        {
                            AddNewPart(LinPrt, LinQty, row, ref parts);
                        }
                    }
                }
            }

            //Adjust LinQty To Min Stk Qty/Package
            bool shouldUpdateLines = false;
            // A copy of the keys is iterated so the dictionary is only read in this pass.
            List<int> keys = new List<int>(allParts.Keys);

            foreach (int itemKey in keys)
            {
                List<Part> parts;
                allParts.TryGetValue(itemKey, out parts);
                foreach(Part p in parts)
                {
                    // Parts whose total is zero or negative are not adjusted.
                    if(p.Quantity > 0)
                    {
                        // The minimum order is checked first. Example: minimum 10, total 6 gives
                        // an offset of 4. The package rule is then skipped, so that total is not
                        // rounded to a package multiple.
                        if(p.MinOrder > p.Quantity)
                        {
                            decimal quantityOffset = p.MinOrder - p.Quantity;

                            p.SetQuantityOffset(p.MinOrder - p.Quantity);
                            shouldUpdateLines = true;
                        }
                        else if(p.PackageQuantity > 0)
                        {
                            // A package larger than the total lifts the total to one package;
                            // otherwise the total is rounded up to the next multiple. Example:
                            // total 25, package 10 gives 3 × 10 − 25 = 5.
                            if(p.PackageQuantity > p.Quantity)
                            {
                                decimal quantityOffset = p.PackageQuantity - p.Quantity;
                                p.SetQuantityOffset(p.PackageQuantity - p.Quantity);
                                shouldUpdateLines = true;
                            }
                            else if(Math.Floor(p.Quantity / p.PackageQuantity) != (p.Quantity / p.PackageQuantity))
                            {
                                p.SetQuantityOffset((Math.Floor(p.Quantity / p.PackageQuantity) + 1) * p.PackageQuantity - p.Quantity);
                                shouldUpdateLines = true;
                            }
                        }
                    }
                }
            }

            if (shouldUpdateLines)
            {
                // Rows are rewritten only when some part got an offset.
                UpdatePartQuantitiesForMinimums(takeoffLineIndex);
            }
        }

        private void AddNewPart(string partNum, decimal quantity, int row, ref List<Part> parts)
        {
            Part newPart = new Part(partNum, quantity, row);
            // The minimum order comes from the tkfprt record whose recnum matches the part number.
            newPart.MinOrder = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt", "minord", partNum, "recnum"));
            newPart.PackageQuantity = GetPackageQuantity(partNum);

            parts.Add(newPart);
        }

        private void StartNewPart(int key, string partNum, decimal quantity, int row)
        {
            Part newPart = new Part(partNum, quantity, row);
            newPart.MinOrder = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt", "minord", partNum, "recnum"));
            newPart.PackageQuantity = GetPackageQuantity(partNum);

            // Starts the group for a key not seen yet, with this part as its only entry.
            List<Part> parts = new List<Part>();
            parts.Add(newPart);

            allParts.Add(key, parts);
        }

        /// <summary>
        /// Reads the part's package quantity from tkfprt. Zero means no package rule, and a
        /// fraction between 0 and 1 becomes 1, e.g. 0.5 → 1, so the round-up step works in whole
        /// packages.
        /// </summary>
        private decimal GetPackageQuantity(string LinPrt)
        {
            decimal packageQuantity = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt", "pkgqty", LinPrt, "recnum"));
            if (packageQuantity > 0 && packageQuantity < 1)
            {
                packageQuantity = 1;
            }

            return packageQuantity;
        }

        /// <summary>
        /// Each part with a positive offset has its offset applied only to its first row in the
        /// group.
        /// </summary>
        private void UpdatePartQuantitiesForMinimums(int takeoffLineIndex)
        {
            List<int> keys = new List<int>(allParts.Keys);
            foreach (int key in keys)
            {
                List<Part> parts;
                allParts.TryGetValue(key, out parts);
                foreach(Part part in parts)
                {
                    if(part.QuantityOffset > 0)
                    {
                        UpdateRowQuantity(takeoffLineIndex, part.FirstRow, part.QuantityOffset, part.Number);
                    }
                }
            }
        }

        /// <summary>
        /// Applies an offset to one row and reprices it. CurrentLine is set to row + 1 because
        /// PutValue uses 1-based lines while get_LinesData is 0-based, and it is left there
        /// afterwards. The raised quantity is written to extqty only. Example: linqty 6, offset 4 →
        /// extqty 10.
        /// </summary>
        internal void UpdateRowQuantity(int takeoffLineIndex, int row, decimal quantityOffset, String partNum)
        {
            decimal taxAmount = 0;

            baseDH.CurrentLine = row + 1;
            decimal LinQty = MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 14)) + quantityOffset;
            baseDH.PutValue("tkflin.extqty", MBString.Str_Fmt_Num(LinQty, 4));

            // Get the unit retail price from the linprc field. This is normally just the retail price for the part on the row.
            // But if the part has an subcontractor assembly assigned to it, this value is updated to reflect that.
            decimal unitRetailPrice   = MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 11));
            // The price is unit price (column 11) times the adjusted quantity, not scaled by any
            // assembly quantity.
            decimal extensionRetailPrice = unitRetailPrice * LinQty;

            string taxDistrict = baseDH.get_LinesData(takeoffLineIndex, row, 16);

            // slstax is rewritten only when column 16 is non-empty; otherwise the tax used below
            // stays 0 and the stored tax is left alone.
            if (taxDistrict.Length > 0)
            {
                if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                {
                    taxAmount = mbGlobals.Lgr_Clc_Stx(extensionRetailPrice, MBString.Str_Num_Val(baseDH.GetValue("tkflin.recnum")), MBString.Str_Num_Val(taxDistrict), "", 0, 0, 0, mbGlobals.CmpPer(), mbGlobals.CurrentFiscalYear());
                }
                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    VendorRates vendor = new VendorRates();
                    // The vendor is taken from column 23 and looked up, or cached, the same way as
                    // in calculateFields.
                    decimal vendorNumber = MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 23));
                    if (vendorNumber > 0)
                    {
                        if (!vendorRates.ContainsKey(vendorNumber))
                        {
                            CacheVendorTaxRates(vendorNumber, ref vendorRates);
                        }
                        vendorRates.TryGetValue(vendorNumber, out vendor);
                    }
                    else
                    {
                        vendorRates.TryGetValue(-MBString.Str_Num_Val(baseDH.GetValue("tkflin.recnum")), out vendor);
                    }

                    // Canadian tax is charged only when column 16 starts with "Y"; the compound
                    // rule matches calculateFields.
                    if (baseDH.get_LinesData(takeoffLineIndex, row, 16).ToUpper().StartsWith("Y"))
                    {
                        decimal gst = 0;
                        if (vendor != null)
                        {
                            if (vendor.IsCompound)
                            {
                                gst = Math.Round(extensionRetailPrice * vendor.GST / 100, 2, MidpointRounding.AwayFromZero);
                            }
                            taxAmount = Math.Round((extensionRetailPrice + gst) * vendor.PST / 100, 2, MidpointRounding.AwayFromZero);
                        }
                    }
                }

                baseDH.PutValue("tkflin.slstax", taxAmount.ToString());
            }

            // Overhead/Markup Amount = (Extention Retail Price + Sales tax) * Mark Up Percent / 100
            decimal overheadAmount = (extensionRetailPrice + taxAmount) * MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 18)) / 100;
            // Markup percent comes from column 18; these amounts are stored with ToString, without
            // Str_Fmt_Num formatting.
            baseDH.PutValue("tkflin.ovhamt", overheadAmount.ToString());

            // Profit Amount = (Extention Retail Price + Overheard Amount + Sales Tax ) * Profit Percent / 100
            decimal profitAmount = (extensionRetailPrice + overheadAmount + taxAmount) * MBString.Str_Num_Val(baseDH.get_LinesData(takeoffLineIndex, row, 20)) / 100;
            // Profit percent comes from column 20.
            baseDH.PutValue("tkflin.pftamt", profitAmount.ToString());

            // Bid Price = Extention Retail Price + Overheard Amount + Profit Amount + Sales Tax 
            decimal bidPrice = extensionRetailPrice + overheadAmount + profitAmount + taxAmount;

            baseDH.PutValue("tkflin.extttl", MBString.Str_Fmt_Num(extensionRetailPrice));
            baseDH.PutValue("tkflin.bidprc", MBString.Str_Fmt_Num(bidPrice));


        }

        /// <summary>
        /// Adds labor units to the TLU slot (TmpAmt[1]). It reads the given row's assembly number,
        /// restores CurrentLine, and then fetches labunt and labnum from the matching tkfprt record
        /// as tab-separated text. Only a non-zero labor unit with an empty labnum counts. Example:
        /// labunt 0.25 with ExtQty 20 adds 5.
        /// </summary>
        private void Calc_TLU(int Row, decimal ExtQty, ref decimal[] TmpAmt)
        {
            string LinPrt = string.Empty;
            int CurRow = baseDH.CurrentLine;
            baseDH.CurrentLine = Row;
            string AsmNum = MBString.Str_Num_Val(baseDH.GetValue("tkflin.asmnum")).ToString();
            baseDH.CurrentLine = CurRow;
            String LookupExpr = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "tkfprt", "labunt,labnum", AsmNum, "recnum");
            decimal Lab_Unt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref LookupExpr, "\t"));

            if (Lab_Unt != 0)
            {
                LinPrt = MBString.Str_Nxt_Str(1, ref LookupExpr, "\t");

                if (LinPrt.Length == 0)
                    TmpAmt[1] += Lab_Unt * ExtQty;
            }
        }
        /// <summary>
        /// Returns -1 if any row's formula contains "Q=TLU"; the match is case-insensitive but does
        /// not allow spaces. On a match CurrentLine is left on that row, and it is restored only
        /// when nothing is found.
        /// </summary>
        private int Sch_Fmla_TLU()
        {
            int rc = this.baseDH.CurrentLine;
            int matRowIndex = baseDH.findLineTable("tkflin");
            int idx = 0;
            int rows = baseDH.get_LinesRowCount(matRowIndex);
            for (idx = 1; idx <= rows; idx++)
            {
                baseDH.CurrentLine = idx;
                if (baseDH.GetValue("tkflin.qtyfrm").ToUpper().IndexOf("Q=TLU") != -1)
                    return -1;
            }
            baseDH.CurrentLine = rc;
            return 0;
        }

        /// <summary>
        /// Evaluates a comma-separated formula. P=Q copies quantity into price; X=Q and X=P store
        /// the quantity or price as variable X; Q=expr and P=expr set them; NAME=expr defines a
        /// variable. Returns the tab-separated names that could not be resolved. Example:
        /// "A=2*3,Q=A+1" stores A = 6 and sets LinQty to 7. Variables persist across rows of the
        /// same item and phase through the ref arrays.
        /// </summary>
        public string Clc_Frm(ref string Lnf, ref decimal LinQty, ref decimal LinPrc, ref string[] TmpAbv, 
                              ref decimal[] TmpAmt, ref int MaxTmp)
        {
            string tmp = string.Empty;
            string nstr = string.Empty;
            decimal nmt = 0.0M;
            
            int idx = 0;
            int idx2 = 0;
            string p = string.Empty;
            string AlertVar = string.Empty;

            if (Lnf != "")
            {
                // Braces and brackets are turned into parentheses so the expression evaluator only
                // sees one kind of grouping.
                Lnf = Lnf.Replace("{", "(");
                Lnf = Lnf.Replace("}", ")");
                Lnf = Lnf.Replace("[", "(");
                Lnf = Lnf.Replace("]", ")");
            }
            
            int oldCurrentLine = this.baseDH.CurrentLine;

            // A leading "~," marker is dropped before the statements are parsed.
            if (Lnf.StartsWith("~,"))
                tmp = MBString.Str_Nxt_Str(1, ref Lnf, ",");

            // Each Str_Nxt_Str call takes the leading statement off Lnf, so the loop ends once
            // every statement has been consumed.
            while (Lnf.Length > 0)
            {
                if (p.Length > 0)
                    p += "\t";

                tmp = MBString.Str_Nxt_Str(1, ref Lnf, ",");
                // Spaces are removed and the statement is upper-cased, so "q = a + 1" is handled
                // like "Q=A+1".
                tmp = tmp.Replace(" ", "").ToUpper();

                if (tmp == "P=Q")
                {
                    LinPrc = LinQty;
                }
                else if (tmp.EndsWith("=Q"))
                {
                    nstr = tmp.Substring(0, tmp.Length - 2);
                    nmt = LinQty;
                    AddNewVariable(nmt, ref TmpAbv, nstr, ref MaxTmp, ref TmpAmt, oldCurrentLine);
                }
                else if (tmp.EndsWith("=P"))
                {
                    nstr = tmp.Substring(0, tmp.Length - 2);
                    nmt = LinPrc;
                    AddNewVariable(nmt, ref TmpAbv, nstr, ref MaxTmp, ref TmpAmt, oldCurrentLine);
                }
                else if (tmp.StartsWith("Q="))
                {
                    idx = 0;
                    // Q=TLU takes the accumulated labor units as the quantity and then zeroes the
                    // slot, so the next TLU total starts from 0.
                    if (tmp == "Q=TLU")
                    {
                        TmpAbv[1] = "TLU";
                        idx = 1;
                    }
                    
                    tmp = tmp.Substring(2);
                    p += ReplaceVariables(ref tmp, MaxTmp, TmpAbv, ref TmpAmt, oldCurrentLine);
                    LinQty = MBString.Evaluate(ref tmp);
                    if (idx > 0)
                        TmpAmt[idx] = 0;
                }
                else if (tmp.StartsWith("P="))
                {
                    tmp = tmp.Substring(2);
                    p += ReplaceVariables(ref tmp, MaxTmp, TmpAbv, ref TmpAmt, oldCurrentLine);
                    LinPrc = MBString.Evaluate(ref tmp);
                }
                else
                {
                    // Statements with no '=' or with '=' first are ignored.
                    idx2 = tmp.IndexOf('=') + 1;
                    if (idx2 > 1)
                    {
                        nstr = tmp.Substring(0, Math.Min(tmp.Length, idx2 - 1 )  );
                        tmp = tmp.Substring(idx2);
                        p += ReplaceVariables(ref tmp, MaxTmp, TmpAbv, ref TmpAmt, oldCurrentLine);
                        nmt = MBString.Evaluate(ref tmp);
                        AddNewVariable(nmt, ref TmpAbv, nstr, ref MaxTmp, ref TmpAmt, oldCurrentLine);
                    }
                }
            }

            //* Restore Current Line
            this.baseDH.CurrentLine = oldCurrentLine;
            return p;
        }
        /// <summary>
        /// Substitutes values for variable names in an expression and returns the tab-separated
        /// names not found. Local slots 1..MaxTmp are searched first, then the glbvar lines; a name
        /// found in neither becomes 0. Example: with A = 6, "A*2" becomes "6*2"; "B+1" becomes
        /// "0+1" and returns "B". CurrentLine is restored at the end because the glbvar search
        /// moves it.
        /// </summary>
        private string ReplaceVariables(ref string Frm, int MaxTmp, string[] TmpAbv, ref decimal[] TmpAmt, int oldCurrentLine)
        {
                int  i = 0;
	            int pst = 0;
	            string nst = string.Empty;
	            bool Fnd = false;

	            // Characters that can appear in an expression without being part of a name; the
	            // scan looks for the first character outside this set.
	            string FrmVal  = "1234567890.()+=-/!^*";

	            bool fnf = MBString.Str_Not_Ins(0, Frm, FrmVal, out pst);

                string AlertVar = string.Empty;

	            int idx = Frm.IndexOf("=");

                string AlertBefore = string.Empty;

                int numVars = 0;

                while (pst >= 0 && fnf )
                {
                    if ((Frm.Substring(0, 1) == "-" && pst == 0))
                    {
                        MBString.Str_Not_Ins(pst + 1, Frm, "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890", out i);
                        pst = i + 1;
                    }

                    // i is the end of the name that starts at pst: the first character that is not
                    // a letter or digit, or negative if the name runs to the end.
                    fnf = MBString.Str_Not_Ins(pst, Frm, "ABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890", out i);

                    if (i >= 0)
                        nst = Frm.Substring(pst, i - pst);
                    else
                        nst = Frm.Substring(pst );

                    if (IsVariableName(nst))
                    {
                        
                        Fnd = false;
                        for (int j = 1; j <= MaxTmp; j++)
                        {
                            if (TmpAbv[j].ToUpper() == nst.ToUpper())
                            {
                                //*** Var is in tmpabv so substitute its value in the formula
                                Frm = SubVariableValueInFormula(Frm, TmpAmt[j].ToString(), pst, i);
                                // Resetting i to the start of the substituted text makes the next
                                // scan skip past the inserted digits.
                                i = pst;
                                Fnd = true;
                                // Reading TLU also clears it, so its labor units are not used
                                // twice.
                                if (nst == "TLU")
                                    TmpAmt[1] = 0;
                                break;
                            }
                        }

                        if (!Fnd)
                        {
                            //*** Is the glbvar being used also?  Use glbvar if it has a value instead.
                            idx = baseDH.findLineTable("glbvar");
                            int numrows = baseDH.get_LinesRowCount(idx);
                            for (int j = 1; j <= numrows; ++j)
                            {
                                baseDH.CurrentLine = j;
                                string varName = baseDH.GetValue("glbvar.abvnme");
                                if (varName.ToUpper() == nst.ToUpper())
                                {
                                    decimal varValue = MBString.Str_Num_Val(baseDH.GetValue("glbvar.glbval"));
                                    Frm = SubVariableValueInFormula(Frm, varValue.ToString(), pst, i);
                                    i = pst;
                                    Fnd = true;
                                    break;
                                }
                            }
                        }

                        if (!Fnd)
                        {
                            AlertVar += AlertBefore + nst;
                            AlertBefore = "\t";
                            Frm = SubVariableValueInFormula(Frm, "0", pst, i);
                            i = pst;
                        }
                    }

                    // The next name is searched from the end of the current one; i at or below 0
                    // makes pst 0.
                    if (i > 0)
                        fnf = MBString.Str_Not_Ins(i, Frm, FrmVal, out pst);
                    else
                        pst = 0;
            }


            this.baseDH.CurrentLine = oldCurrentLine;
            return AlertVar;
        }

        //local functions
        private bool IsVariableName( string Var )
        {            
            // ABS and SQR are treated as functions, not variables.
            if ((Var.ToUpper() == "ABS") || (Var.ToUpper() == "SQR"))
                return false;

            decimal number;
            // Numeric tokens are literals, not names.
            if(Decimal.TryParse(Var, out number))
                {
                    //Var is a number
                    return false;
                }

            return true;

        }
        /// <summary>
        /// Replaces formula[pst..nextOperator) with the value. When nextOperator isn't positive,
        /// everything after pst is replaced. Example: "A*2", pst 0, next 1, "6" gives "6*2".
        /// </summary>
        private string SubVariableValueInFormula(string formula, string varValue, int pst, int nextOperator)
        {
            String start = formula.Substring(0, Math.Min(formula.Length, pst));
            String value = start + varValue;
            if (nextOperator > 0)
            {
                value += formula.Substring(nextOperator);
            }
            return value;
        }
        /// <summary>
        /// Updates a variable already present; otherwise grows both arrays by one slot and puts the
        /// new name and value there. MaxTmp 0 counts as 1, so new variables start at slot 2 and
        /// slot 1 stays free for TLU. Example: MaxTmp 1 becomes 2, both arrays grow to length 3,
        /// and the name goes in [2].
        /// </summary>
        private void AddNewVariable(decimal Nmt, ref string[] TmpAbv, string Nbv, ref int MaxTmp, 
                                          ref decimal[] TmpAmt, int oldCurrentLine)
        {
            // Searches every slot of the name array for the name.
            int idx = MBString.Str_Fnd_Ext(TmpAbv, TmpAbv.GetUpperBound(0) + 1, Nbv);

            if (idx > -1)
            {
                TmpAmt[idx] = Nmt;
            }
            else
            {
                if (MaxTmp == 0)
                    MaxTmp = 1;
                
                MaxTmp = MaxTmp + 1;

                string[] NewTmpAbv = new string[MaxTmp + 1];

                if (TmpAbv != null)
                    Array.Copy(TmpAbv, NewTmpAbv, Math.Min(TmpAbv.Length, NewTmpAbv.Length));

                // The arrays are replaced rather than resized in place, so the caller sees the new
                // arrays only through the ref parameters.
                TmpAbv = NewTmpAbv;

                decimal[] NewTmpAmt = new decimal[MaxTmp + 1];
                Array.Copy(TmpAmt, NewTmpAmt, Math.Min(TmpAmt.Length, NewTmpAmt.Length));
                TmpAmt = NewTmpAmt;
                
                if (Nbv == null)
                    Nbv = "";
                
                TmpAbv[MaxTmp] = Nbv;
                TmpAmt[MaxTmp] = Nmt;
            }
            baseDH.CurrentLine = oldCurrentLine;
            
            return;
        }

        // Custom Takeoff Handler (CTH) duplicate from DataLook (DL)

        /// <summary>
        /// CTH/DL - Validate that the object being modified and fields exist.
        /// </summary>
        /// <param name="strVerb"></param>
        /// <param name="eh">error handler if anything has failed.</param>
        /// <returns>
        /// <return>
        /// 0 if validation succeeds. eh MUST contain an error code!
        /// </return>
        /// </returns>
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            // The default handler's checks run first, and any failure from them is returned as is.
            int rc = defHandler.validateObj(strVerb, eh);
            if (rc != 0)
                return rc;
            else
            {
                // When a glbvar table exists, a repeated name (exact, case-sensitive match, empty
                // names included) fails with error 12000, naming the row and the table.
                int idx = baseDH.findLineTable("glbvar");
                if(idx != -1)
                {
                    int idx2;
                    List<String>  AbvList = new List<string>();
                    for (idx2 = 1; idx2 <= baseDH.get_LinesRowCount(idx); ++idx2)
                    {
                        baseDH.CurrentLine = idx2;
                        String abvnme = baseDH.GetValue("glbvar.abvnme");
                        if (AbvList.Contains(abvnme))
                        {
                            String msg = " row " + idx2 + " " + baseDH.get_LinesObjectName(idx);
                            eh.SetError(12000, msg);
                            return eh.GetErrorCode();

                        }
                        AbvList.Add(abvnme);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// CTH/DL - Validate that the transaction being ADDED/UPDATED is correct (dates are set)
        /// </summary>
        /// <param name="strVerb"></param>
        /// <param name="eh">error handler if anything has failed.</param>
        /// <returns>
        /// <return>
        /// 0 if validation succeeds. eh MUST contain an error code!
        /// </return>
        /// </returns>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            // Field validation is left entirely to the default handler.
            return defHandler.validateFields(strVerb, eh);
        }
        /// <summary>
        /// Fetches one vendor's Canadian rates and caches them; Dictionary.Add throws on a key
        /// already present, so both callers check ContainsKey first.
        /// </summary>
        private void CacheVendorTaxRates(decimal vendor, ref Dictionary<decimal, VendorRates> vendorRates)
        {
            decimal gst, pst, hst = 0;
            bool isCompound = false;
            CanadaSalesTax.GetVendorCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, vendor, out gst, out pst, out hst, out isCompound);

            vendorRates.Add(vendor, new VendorRates(gst, pst, hst, isCompound));
        }
        /// <summary>
        /// CTH/DL - Function not used. Called by API.
        /// </summary>
        /// <returns>
        /// We always return false.
        /// </returns>
        public bool publishData()
        {
            return false;
        }

        //Static functions
        static TakeoffHandler()
        {
            // Constructs an mbAPIGlobal before the type is first used; the instance itself is not
            // kept.
            mbAPIGlobal init = new mbAPIGlobal();
        }

    }
}
