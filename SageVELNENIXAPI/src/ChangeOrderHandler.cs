/*
 * Recalculates a prime change order on save, then checks its subcontract change lines.
 * calculateFields walks the non-deleted prime change lines to set each requested price and sum the
 * estimated overhead. It then walks the subcontract change lines to sum their overhead and writes
 * the header totals, profit and margin. When the status is 1 it stamps the approval date and
 * posting period, and finally refreshes edited subcontract lines from their source subcontract
 * lines. validateObj checks the edited subcontract lines against open subcontracts before handing
 * over to the default handler, which setdef must have supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.Database;
using Sage.VELNENIX.DateUtilities;

namespace Sage.VELNENIX.API  
{  
    /// <summary>  
    /// <para>  
    /// Object state handler for prime change orders. It computes requested prices,  
    /// overhead, profit and margin, and validates the subcontract change lines.  
    /// </para>  
    /// </summary>  
    class ChangeOrderHandler : MBObjStateHandler   
    {
        /// <summary>
        /// Set once through setbase and shared by calculateFields, validateObj and the grid
        /// refresh; every method needs it set before it runs.
        /// </summary>
        private mbAPIDataHandler baseDH;
        /// <summary>
        /// Default handler that the validation methods delegate to; only the first value given to
        /// setdef is kept.
        /// </summary>
        private MBObjStateHandler defHandler;

        /// <summary>
        /// Static constructor, so an mbAPIGlobal is created once before the type is first used.
        /// </summary>
        static ChangeOrderHandler()
        {
            new mbAPIGlobal();
        }
        
        public void setbase(mbAPIDataHandler dh)
        {
            // The first data handler passed in is kept, and later calls are ignored.
            if (this.baseDH == null) this.baseDH = dh;
        }

        /// <summary>
        /// <para>This function is used to initialize the default overrided class.</para>
        /// </summary>
        /// <param name="def">The default handler defined in the MBObjStateHandlers.</param>
        public void setdef(MBObjStateHandler def)
        {
            if (this.defHandler == null) this.defHandler = def;
        }

        /// <summary>
        /// <para>When you click the Save command on a document, objects are validated and then this method is called.</para>
        /// <para>Loops through the prime change lines and the subcontract change lines that are not deleted.</para>
        /// <para>the mbAPIDataHandler baseDH is set above.</para>
        /// </summary>
        /// <param name="verb">standard API verb - added, updated, etc</param>
        /// <param name="errHandler">error handler for exceptions</param>
        /// <returns>Returns result of operation (besides throwing exception)</returns>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler oDta = this.baseDH;
            int nErrNum = 0;
            
            // Both line tables are looked up before any value is written, so a missing table
            // returns 10000 and leaves the document unchanged.
            int nLinTbl = oDta.findLineTable("pmcgln");
            if (nLinTbl < 0) {
                nErrNum = 10000;
                errHandler.SetError(nErrNum, "Prime Change Line (pmcgln) table not found");
                return( nErrNum);
            }
            
            int nLinTbl1 = oDta.findLineTable("sbcgln");
            if (nLinTbl1 < 0) {
                nErrNum = 10000;
                errHandler.SetError(nErrNum, "Subcontract Change Line (sbcgln) table not found");
                return( nErrNum);
            }


            decimal dEstAmt;
            decimal dTemp = 0;
            string cOvhMrk = string.Empty;
            string cPftMrk = string.Empty;
            int iLinQty = oDta.get_LinesRowCount(nLinTbl);
     
            for (int i = 1; i <= iLinQty; i++) {
                oDta.CurrentLine = i;

                if (!oDta.isRowDeleted(nLinTbl, i))   {
                    dEstAmt = MBString.Str_Num_Val(oDta.GetValue("pmcgln.estamt"));
                    // Estimated overhead is summed over non-deleted lines as amount times overhead
                    // percent; estamt 1000 with ovhmrk 10 adds 100.
                    dTemp = dTemp +(dEstAmt * (MBString.Str_Num_Val(oDta.GetValue("pmcgln.ovhmrk")) / 100));
                    cOvhMrk = oDta.GetValue("pmcgln.ovhmrk");
                    // A markup that parses to zero becomes an empty string, and the branches below
                    // test for empty rather than for zero.
                    if (MBString.Str_Num_Val(cOvhMrk) == 0) {
                        cOvhMrk = "";
                    }
                    cPftMrk = oDta.GetValue("pmcgln.pftmrk");
                    if (MBString.Str_Num_Val(cPftMrk) == 0) {
                        cPftMrk  = "";
                    }
                    // With both markups, profit applies on top of overhead: estamt 1000, ovh 10,
                    // pft 5 gives 1000 + 100 + 1100 * 0.05 = 1155. With only profit it gives 1050,
                    // and with only overhead it gives 1100.
                    if (cOvhMrk != "" & cPftMrk != "") {
                        oDta.PutValue("pmcgln.reqprc", MBString.Str_Fmt_Num(dEstAmt + dEstAmt * (MBString.Str_Num_Val(cOvhMrk) / 100)
                            + (dEstAmt + dEstAmt * (MBString.Str_Num_Val(cOvhMrk) / 100)) * (MBString.Str_Num_Val(cPftMrk) / 100)));
                    } else if (cOvhMrk == "" & cPftMrk != "") {
                        oDta.PutValue("pmcgln.reqprc", MBString.Str_Fmt_Num(dEstAmt + dEstAmt * (MBString.Str_Num_Val(cPftMrk) / 100)));
                    } else if (cOvhMrk != "" & cPftMrk == "") {
                        // When both markups are zero, no branch matches and reqprc keeps its
                        // existing value.
                        oDta.PutValue("pmcgln.reqprc", MBString.Str_Fmt_Num(dEstAmt + dEstAmt * (MBString.Str_Num_Val(cOvhMrk) / 100)));
                    }
                }
            }
            decimal dOvrhd = 0;
            if (iLinQty > 0) {
                oDta.CurrentLine = 1;
                // The first prime line's overhead percent becomes the default for subcontract
                // lines that carry no overhead of their own.
                dOvrhd = MBString.Str_Num_Val(oDta.GetValue("pmcgln.ovhmrk"));
            }
            decimal dSubOvrhd = 0;
            decimal dBdgPrc2;
            decimal dSubOvrhd2;
            for (int i = 1; i <= oDta.get_LinesRowCount(nLinTbl1); i++) {
                oDta.CurrentLine = i;
                if (!oDta.isRowDeleted(nLinTbl1, i))   {
                    dBdgPrc2 = MBString.Str_Num_Val(oDta.GetValue("sbcgln.bdgprc"));
                    dSubOvrhd2 = MBString.Str_Num_Val(oDta.GetValue("sbcgln.ovhmrk"));
                    // The default is used only when it is positive, so a zero or negative
                    // first-line markup leaves the subcontract line at zero.
                    if (dSubOvrhd2 == 0 && dOvrhd > 0) {
                        dSubOvrhd2 = dOvrhd;
                    }
                    // bdgprc 500 with an overhead of 8 percent adds 40 to the subcontract overhead
                    // total.
                    dSubOvrhd = dSubOvrhd + (dBdgPrc2 * dSubOvrhd2  / 100);
                }
            }

            //updates PM Header amt from lines 
            oDta.PutValue("prmchg.reqamt", MBString.Str_Fmt_Cur(oDta.GetColumnTotal("pmcgln.reqprc")));
            // Approved and estimated totals come from column totals over the prime change lines.
            oDta.PutValue("prmchg.appamt", MBString.Str_Fmt_Cur(oDta.GetColumnTotal("pmcgln.aprprc")));
            oDta.PutValue("prmchg.estovh", MBString.Str_Fmt_Cur(dTemp));
            oDta.PutValue("prmchg.estamt", MBString.Str_Fmt_Cur(oDta.GetColumnTotal("pmcgln.estamt")));
            // Requested profit is read back from the header fields written just above, so those
            // three PutValue calls must come first: reqamt 1155, estovh 100 and estamt 1000 give
            // 55.
            oDta.PutValue("prmchg.reqpft", MBString.Str_Fmt_Cur(MBString.Str_Num_Val(oDta.GetValue("prmchg.reqamt"))
                - MBString.Str_Num_Val(oDta.GetValue("prmchg.estovh")) - MBString.Str_Num_Val(oDta.GetValue("prmchg.estamt"))));

            oDta.PutValue("prmchg.cstamt", MBString.Str_Fmt_Cur(oDta.GetColumnTotal("sbcgln.bdgprc")));
            oDta.PutValue("prmchg.ovhamt", MBString.Str_Fmt_Cur(dSubOvrhd));
            // Approved profit is the approved amount less subcontract overhead and subcontract
            // cost, and it also relies on the header values written just before it.
            oDta.PutValue("prmchg.pftamt", MBString.Str_Fmt_Cur(MBString.Str_Num_Val(oDta.GetValue("prmchg.appamt"))
                - MBString.Str_Num_Val(oDta.GetValue("prmchg.ovhamt")) - MBString.Str_Num_Val(oDta.GetValue("prmchg.cstamt"))));
            
           decimal dMrgAmt;
            // A zero approved amount gives a margin of 0 and avoids a division by zero. Otherwise
            // appamt 2000, ovhamt 100 and pftamt 300 give 100 * 400 / 2000 = 20.00.
            if (MBString.Str_Num_Val(oDta.GetValue("prmchg.appamt")) != 0 ) {
                dMrgAmt = MBNumber.Rnd_Num((100 * (MBString.Str_Num_Val(oDta.GetValue("prmchg.ovhamt")) + MBString.Str_Num_Val(oDta.GetValue("prmchg.pftamt")))) / MBString.Str_Num_Val(oDta.GetValue("prmchg.appamt")), 2);
            } else {
                dMrgAmt = 0;
            }    

            oDta.PutValue("prmchg.mrgamt", MBString.Str_Fmt_Cur(dMrgAmt));
            
            // For status 1, the approval date is filled in only when it is blank, so an existing
            // date is kept.
            if (oDta.GetValue("prmchg.status").Trim() == "1") {
                if (oDta.GetValue("prmchg.aprdte").Trim() == "") {
                    oDta.PutValue("prmchg.aprdte", mbAPIGlobal.CurDte());
                }
                bool bUdtPstInfo = false;
                decimal nRecNum = MBString.Str_Num_Val(oDta.GetValue("prmchg.recnum"));
                // Posting period and year are stamped only for an unsaved record (recnum 0) or one
                // whose stored postyr is 0, so they are set once.
                if (nRecNum == 0) {
                    bUdtPstInfo = true;
                } else {
                    int iPym = (int) MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,  "prmchg", "postyr", 
                        nRecNum.ToString(), "recnum"));
                    if (iPym == 0) {
                        bUdtPstInfo = true;
                    }
                }
                if (bUdtPstInfo) {
                    oDta.PutValue("prmchg.actper", mbGlobals.CmpPer().ToString());
                    oDta.PutValue("prmchg.postyr", mbGlobals.CurrentFiscalYear().ToString());
                }
            }
            // Runs after the totals, so the subcontract line totals above use the values from
            // before this refresh.
            Update_Grid_With_Subcontract_Line_Changes();
            return nErrNum;
        }
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler oDta = this.baseDH;
            int nRetVal = 0;
            int nLinTbl = 0;
            string sCtc;
            string sCtclin;
            string sqlstr = string.Empty;
            decimal lJobnum;
            decimal lPhsnum;
            decimal lVndnum;
            int cErrMsg;
			
				// if its a Modify, kick out if the PCO is non-Open and one tries to change the Accounting Date
			if (strVerb == "Mod") {
				// On a modify, changing the accounting period of a status-1 change order is
				// rejected with code 14201.
				if ((MBString.Str_Num_Val(oDta.GetValue("prmchg.status")) == 1) & oDta.get_HeaderFieldModified(oDta.findHdrFld("prmchg.actper"))) {
					nRetVal = 14201;
                    eh.SetError(nRetVal, "Invalid income account for job");
                    return nRetVal;
				} 
			}

			// if its a Modify or Add, validate the Assoc to make sure its a valid subc for job/phase
			if (strVerb == "Mod" | strVerb == "Add") { 
				lJobnum = MBString.Str_Num_Val(oDta.GetValue("prmchg.jobnum"));
				lPhsnum = MBString.Str_Num_Val(oDta.GetValue("prmchg.phsnum"));

				nLinTbl = oDta.findLineTable("sbcgln");
				if ( nLinTbl !=  -1) {
					// get_LinesRowModified takes the 0-based index i, while isRowDeleted and
					// CurrentLine take the 1-based row i + 1.
					for (int i = 0; i <= oDta.get_LinesRowCount(nLinTbl) - 1; i++) {
						if (oDta.get_LinesRowModified(nLinTbl,i) & !oDta.isRowDeleted(nLinTbl,i+1)) {
						    oDta.CurrentLine = i + 1;
							sCtc = oDta.GetValue("sbcgln.vndctc");
							sCtclin = oDta.GetValue("sbcgln.ctclin");
							lVndnum = MBString.Str_Num_Val(oDta.GetValue("sbcgln.vndnum"));

							// The subcontract must exist for the header's job, phase and vendor
							// with a status from 3 to 5, or the save stops with 14201 and the row
							// number.
							if (MBString.Str_Num_Val(sCtc) > 0 & lVndnum > 0) { //valid sbc exists in sbcgln
								sqlstr = "Select recnum from subcon Where jobnum = " + lJobnum.ToString() + " And phsnum = " + lPhsnum.ToString() + 
							        " And vndnum = " + lVndnum.ToString() + " And status >= 3 And status <=5";
                                Sage.VELNENIX.DataAccess.RowData rd = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(mbAPIGlobal.GetController().Session.Connection, sqlstr);
								if (rd.Count() == 0) {
									nRetVal = 14201;
                                    eh.SetError(nRetVal, "Subcontract does not have an 'Open' status; or is not for the Vendor, Job and Phase on row# " + (i + 1).ToString());
                                    return nRetVal;
								}
							}
							// A line that names a subcontract line must find that row in sbcnln,
							// or the save stops with 14051 and returns the code that the error
							// handler holds.
							if (MBString.Str_Num_Val(sCtc) > 0 & MBString.Str_Num_Val(sCtclin) > 0) {  //sch chg is from SA
								sqlstr = "Select linref from sbcnln Where recnum = " + MBString.Str_Num_Val(sCtc).ToString() + " and linnum = " + MBString.Str_Num_Val(sCtclin).ToString();
                                Sage.VELNENIX.DataAccess.RowData rd = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(mbAPIGlobal.GetController().Session.Connection, sqlstr);
								if (rd.Count() == 0) {
									cErrMsg = 14051;
									eh.SetError(cErrMsg, "sbcnln.recnum " + sCtc + " sbcnln.linnum " + sCtclin);
                                    nRetVal = eh.GetErrorCode();
                                    return nRetVal;
								}
							}
						}	
					}
				}
			}
            // Default validation runs only when every custom check has passed.
            return defHandler.validateObj(strVerb, eh);
        }
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateFields(strVerb, eh);
        }

        private void Update_Grid_With_Subcontract_Line_Changes()
        {
            int nLinTbl;
            int i;
            string sCtc;
            string sCtclin;
            string sLinref;
            decimal lChcRcn;
            // Reads ctcrec from dbprps with empty key arguments and uses it as a lower bound on
            // the subcontract record numbers to refresh.
            lChcRcn = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "dbprps", "ctcrec", "", ""));
            nLinTbl = baseDH.findLineTable("sbcgln");
            if (nLinTbl != -1) {
                for (i = 0; i <= baseDH.get_LinesRowCount(nLinTbl)- 1; i++) {
                    if ((baseDH.get_LinesRowModified( nLinTbl, i) & !baseDH.isRowDeleted(nLinTbl ,i+1))) {
                        baseDH.CurrentLine = i + 1;
						sCtc = baseDH.GetValue("sbcgln.vndctc");
						sCtclin = baseDH.GetValue("sbcgln.ctclin");
						sLinref = baseDH.GetValue("sbcgln.linref");
						// Only edited, non-deleted rows are refreshed, and only when the
						// subcontract number exceeds that bound and a line number is given.
						if (MBString.Str_Num_Val(sCtc) > lChcRcn & MBString.Str_Num_Val(sCtclin) > 0) {
							string sqlstr = "Select cstcde,csttyp,linref from sbcnln Where recnum = " + MBString.Str_Num_Val(sCtc).ToString() + " and linnum = " + MBString.Str_Num_Val(sCtclin).ToString();
                            Sage.VELNENIX.DataAccess.RowData rd = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(mbAPIGlobal.GetController().Session.Connection, sqlstr);

                            // Each returned row overwrites cost code, cost type and line
                            // reference, so if several rows come back the last one wins. The code
                            // reads elements 1 to 3 of each converted row.
                            System.Collections.Generic.List<string> row = rd.GetFieldData();
                            foreach (string s in row)
                            {
                                string[] x = MBString.ConvertToStringArray(s);

                                baseDH.PutValue("sbcgln.cstcde", x[1]);
                                baseDH.PutValue("sbcgln.csttyp", x[2]);
                                baseDH.PutValue("sbcgln.linref", x[3]);
                            }
						}
                    }   
                }
            }
            
        }
        /// <summary>
        /// <para>Publish events are not used by this handler.</para>
        /// </summary>
        /// <returns>Returns bool (true/false) if your publish events initialized.</returns>
        public bool publishData()
        {
            // Returning false signals that this handler registers no publish events.
            return false;
        }

    }  
}  
