/*
 * Validates and posts a general ledger transaction held in a shared data handler. The handler
 * carries an lgrtrn header and the line tables lgtnln, jobcst, eqpcst and attdtl. setbase and
 * setdef must be called before the other methods, because every method reads baseDH and two of
 * them hand work to defHandler. validateObj checks the caller's security and the posting period,
 * and validateFields checks ledger accounts and stamps job cost and equipment cost rows; both
 * return the first failing error number. calculateFields totals the ledger lines by account type
 * and runs the cost, equipment and budget checks. It turns any collected warnings into an error
 * unless the caller confirms them. postTrans writes the header, lines, job cost, equipment cost
 * and attachments inside one transaction.
 */
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.FileUtilities;
using Sage.VELNENIX.PathUtilities;
using Sage.VELNENIX.StringUtilities;
using Sage.S100C.SQL;
using System;
using System.Collections.Generic;
using System.IO;


namespace Sage.VELNENIX.API
{
	internal class GLTransactionHandler : MBObjStateHandler, GLObjStateHandler
	{
		/// <summary>
		/// Field library from the global API; it is not read elsewhere in this class.
		/// </summary>
		private readonly mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
		/// <summary>
		/// Data handler shared by all methods; its CurrentLine cursor is moved while rows are read,
		/// so the methods leave it on whatever row they visited last.
		/// </summary>
		private mbAPIDataHandler baseDH;
		/// <summary>
		/// Default object handler that validateObj and validateFields call into for the checks
		/// common to all objects.
		/// </summary>
		private MBObjStateHandler defHandler;

		/// <summary>
		/// Creating an mbAPIGlobal once per type makes sure the global API is set up before the
		/// field library initializer and any method use its static members.
		/// </summary>
		static GLTransactionHandler()
		{
			new mbAPIGlobal();
		}

		/// <summary>
		/// Keeps the first handler it receives; later calls are ignored, so the handler cannot be
		/// swapped once set.
		/// </summary>
		public void setbase(mbAPIDataHandler dh)
		{
			if (baseDH == null)
			{
				baseDH = dh;
			}
		}

		/// <summary>
		/// Same first-one-wins rule as setbase, applied to the default handler.
		/// </summary>
		public void setdef(MBObjStateHandler def)
		{
			if (defHandler == null)
			{
				defHandler = def;
			}
		}

        /// <summary>
        /// Runs the balance, cost, equipment and budget checks over the lgtnln rows and returns 0
        /// or the first error number set on eh. Warnings collected along the way decide the final
        /// result through the apinte confirmation at the end.
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler eh)
        {
            string strDesc = string.Empty;
            string strBlockedAccountDetails = string.Empty;
            string strWarning = string.Empty;
            mbAPIDataHandler dh = baseDH;
            // Net cost per cost type, indexed by the account's csttyp, so a cost type outside 0 to
            // 9 would throw IndexOutOfRangeException.
            decimal[] intCstAct = new decimal[10];
            // Distinct cost-type-0 accounts with amounts, passed to the blocked-account check so
            // it can name them.
            var list = new List<decimal>();
            // Counted but never tested in this method.
            int n_non_zero_lines = 0;
            decimal db_cst_amt = default;
            decimal cr_cst_amt = default;
            decimal db_eqp_cst = default;
            decimal cr_eqp_cst = default;
            decimal dct_cst_amt = default;
            decimal dce_eqp_cst = default;
            decimal trn_eqp_cst = default;
            bool b_subledger_entry = false;
            decimal total_trn_amt = default;

                {
                    var withBlock = baseDH;
                    // Finds the lgtnln table among the handler's line tables by case-insensitive
                    // name; other tables are skipped here.
                    for (int i = 0; i <= withBlock.LinesTableCount - 1; i++)
                    {
                        if (withBlock.get_LinesTableName(i).ToLower() == "lgtnln")
                        {
                            // Row numbers are 1-based for CurrentLine, while RowHasData takes a
                            // 0-based index, hence j - 1.
                            for (int j = 1; j <= withBlock.get_LinesRowCount(i); j++)
                            {
                                if (withBlock.RowHasData(i, j - 1))
                                {
                                    withBlock.CurrentLine = j;

                                    decimal lg_act = MBString.Str_Num_Val(withBlock.GetValue("lgtnln.lgract"));
                                    // Looks up the account record by recnum and returns its acttyp
                                    // and csttyp joined by a tab. Str_Nxt_Stx consumes the string
                                    // through ref, so the two reads below must stay in this order.
                                    string act_det = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "LgrAct", "acttyp,csttyp", lg_act.ToString(), "recnum");
                                    int acttyp = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref act_det, "\t"));
                                    int csttyp = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref act_det, "\t"));

                                    decimal crd_amt = MBString.Str_Num_Val(withBlock.GetValue("lgtnln.crdamt"));
                                    decimal dbt_amt = MBString.Str_Num_Val(withBlock.GetValue("lgtnln.dbtamt"));

                                    // Keep track of the total number of lines where stuff is actually happening in case
                                    // the user wrote a trans with all zero lines.  We cannot let that particular trans
                                    // ever get to the next step since lgrtrn.lgr_rec will be null.
                                    if (lg_act > 0m | Math.Abs(dbt_amt) > 0m | Math.Abs(crd_amt) > 0m)
                                    {
                                        n_non_zero_lines++;
                                    }

                                    // Any nonzero amount marks the entry as having activity;
                                    // without one, only a warning is raised further down.
                                    if (Math.Abs(dbt_amt) > 0m | Math.Abs(crd_amt) > 0m)
                                    {
                                        b_subledger_entry = true;
                                    }

                                    // Running sums of all debits and all credits, compared after
                                    // the loop; despite its name trn_eqp_cst holds total credits.
                                    total_trn_amt = total_trn_amt + dbt_amt;
                                    trn_eqp_cst = trn_eqp_cst + crd_amt;

                                    // Only account types 3, 13 and 14 feed the cost totals; rows
                                    // on other types count toward the debit/credit balance only.
                                    switch (acttyp)
                                    {
                                        case 3:
                                            {
                                                // db_cst_amt keeps the signed net (debit minus
                                                // credit), while cr_cst_amt adds absolute values and
                                                // so measures gross movement. For example, debit 100
                                                // on one row and credit 100 on another gives a net
                                                // of 0 and a gross of 200.
                                                db_cst_amt = db_cst_amt + dbt_amt - crd_amt;
                                                cr_cst_amt = cr_cst_amt + Math.Abs(dbt_amt) + Math.Abs(crd_amt);
                                                dct_cst_amt = dct_cst_amt + dbt_amt - crd_amt;

                                                // Net per cost type; e.g. a type 3 row with csttyp
                                                // 2, debit 100 and credit 0 adds 100 to
                                                // intCstAct[2].
                                                intCstAct[csttyp] = intCstAct[csttyp] + dbt_amt - crd_amt;

                                                /* For cost type 0, remember details so we can do a detailed message if we have an error */
                                                if (csttyp == 0 & (dbt_amt != 0.0m | crd_amt != 0.0m))
                                                {
                                                    if (!list.Contains(lg_act))
                                                    {
                                                        list.Add(lg_act);
                                                    }
                                                }

                                                break;
                                            }
                                        case 13:
                                            {
                                                // Type 13 follows the same totals as type 3 but
                                                // keeps its net in dce_eqp_cst instead of
                                                // dct_cst_amt.
                                                db_cst_amt = db_cst_amt + dbt_amt - crd_amt;
                                                cr_cst_amt = cr_cst_amt + Math.Abs(dbt_amt) + Math.Abs(crd_amt);
                                                dce_eqp_cst = dce_eqp_cst + dbt_amt - crd_amt;

                                                intCstAct[csttyp] = intCstAct[csttyp] + dbt_amt - crd_amt;

                                                /* For cost type 0, remember details so we can do a detailed message if we have an error */
                                                if (csttyp == 0 & (dbt_amt != 0.0m | crd_amt != 0.0m))
                                                {
                                                    if (!list.Contains(lg_act))
                                                    {
                                                        list.Add(lg_act);
                                                    }
                                                }

                                                break;
                                            }
                                        case 14:
                                            {
                                                // Type 14 rows go only to the equipment-cost totals
                                                // checked by Lgr_Vfy_Eqc, not to the per-cost-type
                                                // array.
                                                db_eqp_cst = db_eqp_cst + dbt_amt - crd_amt;
                                                cr_eqp_cst = cr_eqp_cst + Math.Abs(dbt_amt) + Math.Abs(crd_amt);
                                                break;
                                            }
                                    }       
                                }
                            }
                        }
                    }

                    // Checks the per-cost-type totals and the listed cost-type-0 accounts against
                    // blocked accounts; the returned details become the error text.
                    if (mbAPIGlobal.BlockedAccountUnassignedCostType(mbAPIGlobal.GetController().Session.Connection, intCstAct, list, out strBlockedAccountDetails))
                    {
                        eh.SetError(14305, strBlockedAccountDetails);
                        return 14305;
                    }

                    // Debits must equal credits across all rows; e.g. debits 150 and credits 140
                    // fail with 14400.
                    if (total_trn_amt != trn_eqp_cst)
                    {
                        eh.SetError(14400, strBlockedAccountDetails);
                        return 14400;
                    }

                    // A transaction with no amounts is still allowed, only flagged with a warning.
                    if (!b_subledger_entry)
                    {
                        // Warn the user that they are about to save a blank transaction.
                        eh.SetWarning(999, "This entry has no transaction amounts.");
                    }

                    /*
                     * Cost should always balance.  This is really just a check for bugs.
                     */
                    int iRetVal = mbAPIGlobal.Lgr_Vfy_Cst(mbAPIGlobal.GetController().Session.Connection, dh, db_cst_amt, cr_cst_amt, dct_cst_amt, intCstAct, out strDesc, out strWarning);
                    // A positive return from the cost check is treated as an error number; zero
                    // with text in strWarning is only a warning.
                    if (iRetVal > 0)
                    {
                        eh.SetError(iRetVal, strDesc);
                        return iRetVal;
                    }
                    else
                    {
                        if (strWarning.Length > 0)
                        {
                            eh.SetWarning(999, strWarning);
                        }
                    }

                    // Equipment-cost check, run only after the cost check has passed; its error
                    // carries no text.
                    iRetVal = mbAPIGlobal.Lgr_Vfy_Eqc(mbAPIGlobal.GetController().Session.Connection, dh, db_eqp_cst, cr_eqp_cst, out strWarning);
                    if (iRetVal > 0)
                    {
                        eh.SetError(iRetVal);
                        return iRetVal;
                    }
                    else
                    {
                        if (strWarning.Length > 0)
                        {
                            eh.SetWarning(999, strWarning);
                        }
                    }

                    // The Budget Check Process removes budget comparison if it is a payroll entry
                    bool payroll = dh.ObjName == "GeneralLedgerPayroll";
                    // Payroll entries, recognized by the object name, are passed to the budget
                    // check with the payroll flag set.
                    if(mbAPIGlobal.BudgetIsVerified(mbAPIGlobal.GetController().Session.Connection, dh, out strDesc, out strWarning, payroll) == false)
                    {
                        eh.SetError(14327, strDesc);
                        return 14327;
                    }
                    else
                    {
                        if (strWarning.Length > 0)
                        {
                            eh.SetWarning(999, strWarning);
                        }
                    }
                    // Gathers every warning held by eh, including any set before this call, into
                    // one formatted string.
                    strWarning = eh.GetFormattedWarningMessage();
                    // apinte holds the warning text the caller accepts.
                    string strAPInte = withBlock.GetValue("lgrtrn.apinte");
                    // With warnings present, a plain verb fails with 14203. AddWithWarning passes
                    // only when the submitted apinte equals the formatted warnings exactly,
                    // otherwise 14204. The caller must therefore resubmit with the text it was
                    // shown.
                    if (strWarning.Length > 0)
                    {
                        if (verb == "AddWithWarning")
                        {
                            if (strWarning != strAPInte)
                            {
                                eh.SetError(14204);
                                return 14204; 
                            }
                        }
                        else
                        {
                            eh.SetError(14203);
                            return 14203;
                        }
                        // On an accepted match the text is written back, so the saved header
                        // records which warnings were confirmed.
                        dh.PutValue("lgrtrn.apinte", strWarning);
                    }
                }
                return 0;
        }

        /// <summary>
        /// Runs the default object checks first and stops on their error, then applies GL source
        /// security and posting-period rules, writing any derived period back to the header.
        /// </summary>
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            int iRetVal = defHandler.validateObj(strVerb, eh);
            if (iRetVal != 0)
            {
                return iRetVal;
            }

            // Add Check if this user CAN INSERT this Transaction SourceSecutity  -- (GL Source = 3)
            if(strVerb.StartsWith("Add") && GLSourceSecurity.UserSubjectToGLSourceSecurity && !GLSourceSecurity.UserGLSourceAccessList.Contains(3))
            {
                eh.SetError(14201, "You need GL Transaction Source Security permission to save new ledger transactions in this company.");
                return 14201;
            }

            // Status 1 and source 3 are forced on the header whatever the caller supplied.
            baseDH.PutValue("lgrtrn.status", "1");
            baseDH.PutValue("lgrtrn.srcnum", "3");

            string strSEState = string.Empty;
            string strAPIDetail = string.Empty;

            string strPostPeriod = baseDH.GetValue("lgrtrn.actprd");
            string strPostYear = baseDH.GetValue("lgrtrn.postyr");
            int iPostPeriod = 0;
            int iPostYear = 0;
            bool b_pp_py_supplied = false;

            // If the control does not have a value for the posting period and year
            // then there is no smart execution state for us to dig out.  Obtain it from
            // the posting date.
            if (string.IsNullOrEmpty(strPostPeriod) | string.IsNullOrEmpty(strPostYear))
            {
                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, baseDH.GetValue("lgrtrn.trndte"), out iPostPeriod, out iPostYear, false);
                // A year of -1 means the date maps to no posting period, reported with the same
                // error as an unavailable fiscal year.
                if (iPostYear == -1)
                {
                    eh.SetError(14307);
                    return 14307;
                }
                // Force them to be right.
                baseDH.PutValue("lgrtrn.actprd", iPostPeriod.ToString());
                baseDH.PutValue("lgrtrn.postyr", iPostYear.ToString());
            }
            else
            {
                // Both values were supplied, so they are taken as given and the date cross-check
                // below may run.
                iPostPeriod = (int)MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.actprd"));
                iPostYear = (int)MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.postyr"));
                b_pp_py_supplied = true;
            }

            if (!PeriodHelper.IsFiscalYearAvailable(mbAPIGlobal.GetController().Session.Connection, iPostYear, false))
            {
                eh.SetError(14307);
                return 14307;
            }

            // A locked period is an error, but a period other than the current one is only a
            // warning.
            if (PeriodHelper.Is_Period_Locked(mbAPIGlobal.GetController().Session.Connection, iPostPeriod, iPostYear))
            {
                eh.SetError(14308);
                return 14308;
            }

            //Verify PostYr and PostPrd as Warning - just in case we are allowing anyone to do this.
            if ((mbGlobals.CmpPer() != iPostPeriod) | (mbGlobals.CurrentFiscalYear() != iPostYear))
            {
                eh.SetWarning(999, "Posting period/year does not match the current posting period/year.");
            }

            // The date cross-check runs only when the ledger setting VerifyPeriod is 1 and the
            // caller supplied the period. A derived period always matches its own date, so there
            // is nothing to check then.
            if (LedgerProps.VerifyPeriod == 1 & b_pp_py_supplied == true)
            {
                int iPostPeriodCheck = 0, iPostYearCheck = 0;

                PeriodHelper.GetPostingPeriodFromDate(mbAPIGlobal.GetController().Session.Connection, baseDH.GetValue("lgrtrn.trndte"), out iPostPeriodCheck, out iPostYearCheck, false);

                // For example, period 5 supplied for a date that falls in period 6 raises this
                // warning rather than an error.
                if (iPostPeriodCheck != iPostPeriod | iPostYearCheck != iPostYear)
                {
                    eh.SetWarning(999, "The Transaction Date does not correspond to the posting period/year.");
                }
            }

            // Always 0 here, since a nonzero value from the default handler returned earlier.
            return iRetVal;
        }

        /// <summary>
        /// Checks each row of lgtnln and jobcst, stamps header values onto jobcst and eqpcst rows,
        /// and returns the first error. Only when all rows pass does it hand over to the default
        /// handler's field validation, which then sees the stamped values.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            int i = 0;
            decimal lg_act = 0m;
            decimal sub_act = 0m;
            string strDesc = string.Empty;
            var listWONums = new List<string>();
            // Header transaction number and date, copied onto every job cost and equipment cost
            // row.
            string trn_num = baseDH.GetValue("lgrtrn.trnnum");
            string trn_date = baseDH.GetValue("lgrtrn.trndte");
         
                {
                    var withBlock = baseDH;
                    for (int n = 0; n <= withBlock.LinesTableCount - 1; n++)
                    {
                        if (withBlock.get_LinesTableName(n).ToLower() == "lgtnln")
                        {
                            i = 1;
                            for (; i <= withBlock.get_LinesRowCount(n); i++)
                            {
                                if (withBlock.RowHasData(n, i - 1))
                                {
                                    withBlock.CurrentLine = i;

                                    lg_act = MBString.Str_Num_Val(withBlock.GetValue("lgtnln.lgract"));
                                    sub_act = MBString.Str_Num_Val(withBlock.GetValue("lgtnln.subact"));

                                    string strResult = string.Empty;

                                    // Verifies the account and subaccount for source 3 with the
                                    // row number i; strResult is used as the error text.
                                    if (mbGlobals.Lgr_Vfy_Act(3, lg_act, sub_act, i, out strResult) != 0)
                                    {
                                        eh.SetError(14201, strResult);
                                        return 14201;
                                    }
                                }
                            }
                        }

                        if (withBlock.get_LinesTableName(n).ToLower() == "jobcst")
                        {
                            i = 1;
                            for (; i <= withBlock.get_LinesRowCount(n); i++)
                            {
                                if (withBlock.RowHasData(n, i - 1))
                                {
                                    withBlock.CurrentLine = i;

                                    string job_num = withBlock.GetValue("jobcst.jobnum");
                                    string wrk_num = withBlock.GetValue("jobcst.wrkord");

                                    // A work order is optional; when given it must resolve to a
                                    // record, or the row number is reported with 14301.
                                    if (wrk_num.Length > 0)
                                    {
                                        decimal inv_rcd = mbAPIGlobal.Dbs_Fnd_Wrk(mbAPIGlobal.GetController().Session.Connection, wrk_num);

                                        if (inv_rcd == 0m)
                                        {
                                            eh.SetError(14301, withBlock.CurrentLine.ToString());
                                            return 14301;
                                        }
                                        else
                                        {
                                            // Each distinct work order is queried once, so
                                            // repeated rows produce at most one voided-record
                                            // warning.
                                            if (!listWONums.Contains(wrk_num))
                                            {
                                                string strSQLVoid = "select recnum from srvinv where Ucase$(ordnum) = '" + wrk_num.Replace("'", "''") + " ' and status <> 5";
                                                if (MiddleMan.Dbs_Qry_Cnt(mbAPIGlobal.GetController().Session.Connection, strSQLVoid) == 0)
                                                {
                                                    eh.SetWarning(999, "Work Order Number " + wrk_num + " on Row " + i.ToString() + " is on the job cost entry is for a service voided record.");
                                                }
                                                listWONums.Add(wrk_num);
                                            }
                                        }
                                    }

                                    // Stamped after the checks above, so a row that fails keeps
                                    // its original values.
                                    withBlock.PutValue("jobcst.trnnum", trn_num);
                                    withBlock.PutValue("jobcst.trndte", trn_date);
                                    withBlock.PutValue("jobcst.entdte", MBDate.CurDte());
                                    withBlock.PutValue("jobcst.srcnum", "3");
                                    withBlock.PutValue("jobcst.status", "1");
                                    withBlock.PutValue("jobcst.bllsts", "1");
                                    
                                    /* Resolve the employee */
                                    bool b_emp = withBlock.GetValue("jobcst.empnum").Length > 0;

                                    // Rows with an employee are labor rows and must carry a pay
                                    // type consistent with its system type; rows without one may
                                    // not use cost type 2.
                                    if (b_emp)
                                    {
									    /* Make sure the data is consistent.  System type 7 must have pieces and the rest should not */
									    int pay = (int) MBString.Str_Num_Val(withBlock.GetValue("jobcst.paytyp"));
									    decimal cst_hrs = MBString.Str_Num_Val(withBlock.GetValue("jobcst.csthrs"));
									    decimal pieces = MBString.Str_Num_Val(withBlock.GetValue("jobcst.pieces"));
									    decimal rate = MBString.Str_Num_Val(withBlock.GetValue("jobcst.cstamt"));
                                        decimal grsWge = MBString.Str_Num_Val(withBlock.GetValue("jobcst.grswge")); 

									    if (pay == 0)
									    {
                                            eh.SetError(14401, "See row " + withBlock.CurrentLine.ToString());
                                            return 14401;
									    }

									    // Reads the pay type's system type, which decides which of
									    // hours, pieces and wage are required below.
									    int pay_typ = (int) MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "paytyp", "systyp", pay.ToString(), "recnum"));

									    // System types 8 and 9 must carry zero hours.
									    if (pay_typ == 8 | pay_typ == 9)
									    {
										    if (cst_hrs != 0.0m)
										    {
                                                eh.SetError(14208, "See row " + withBlock.CurrentLine.ToString());
                                                return 14208;
										    }
									    }

									    // Pieces are only allowed on system type 7, and required
									    // there; hours are required for types below 7. For
									    // example, type 7 with 0 pieces fails with 14214.
									    if (pieces > 0.0m & pay_typ != 7)
									    {
                                            eh.SetError(14211, "See row " + withBlock.CurrentLine.ToString()); 
                                            return 14211;
                                        }

									    if (cst_hrs == 0.0m & pay_typ < 7)
									    {
                                            eh.SetError(14213, "See row " + withBlock.CurrentLine.ToString()); 
                                            return 14213;
                                        }

									    if (pieces == 0.0m & pay_typ == 7)
									    {
                                            eh.SetError(14214, "See row " + withBlock.CurrentLine.ToString()); 
                                            return 14214;
                                        }

                                        // A rate is always required, and gross wage for every type
                                        // below 9, so type 9 may have zero wage.
                                        if (rate == 0.0m | (grsWge == 0.0m & pay_typ < 9) )
                                        {
                                            eh.SetError(14402, "See row " + withBlock.CurrentLine.ToString());  
                                            return 14402;
                                        }

                                        // Labor rows are forced to cost type 2 once they pass.
                                        withBlock.PutValue("jobcst.csttyp", "2");
                                    }
                                    else
                                    {
									    // Cost type 2 is reserved for rows with an employee.
									    if ((int) MBString.Str_Num_Val(withBlock.GetValue("jobcst.csttyp")) == 2)
									    {
                                            eh.SetError(14403, "See row " + withBlock.CurrentLine.ToString()); 
                                            return 14403;
                                        }
                                    }
                                }
                            }
                        }

                        // Equipment cost rows only receive header values and source 11 here; their
                        // amounts are not checked in this method.
                        if (withBlock.get_LinesTableName(n).ToLower() == "eqpcst")
                        {
                            i = 1;
                            for (; i <= withBlock.get_LinesRowCount(n); i++)
                            {
                                if (withBlock.RowHasData(n, i - 1))
                                {
                                    withBlock.CurrentLine = i;
                                    withBlock.PutValue("eqpcst.trnnum", trn_num);
                                    withBlock.PutValue("eqpcst.trndte", trn_date);
                                    withBlock.PutValue("eqpcst.entdte", MBDate.CurDte());
                                    withBlock.PutValue("eqpcst.srcnum", "11");
                                }
                                
                            }
                        }
                    }
                }

                return defHandler.validateFields(strVerb, eh);
        }

        /// <summary>
        /// Writes the ledger header and lines and then the dependent job cost, equipment cost and
        /// attachment records inside the given transaction. It returns 0, with the new ledger
        /// record number and GUID in the out parameters.
        /// </summary>
        public int postTrans(Transaction transaction, out decimal ledgerRecord, out string ledgerGUID)
        {
            ledgerGUID = string.Empty;
            ledgerRecord = 0;

                // Tag array handed to the job cost and equipment cost posting; only slots 2, 3 and
                // 7 are filled below.
                string[] arrEqPrtTag = new string[19];
                string strDesc = string.Empty;
                decimal lg_act = 0m;
                decimal sub_act = 0m;
                string strTaxId = string.Empty;
                decimal dbt_amt = 0m;
                decimal crd_amt = 0m;
                decimal dbt_tot = 0m;
                decimal crd_tot = 0m;
                string strLine = string.Empty;
                arrEqPrtTag = new string[19];

                int iPostPrd = (int)MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.actprd"));
                int iPostYr = (int)MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.postyr"));

                // Index of lgtnln, needed because RowHasData takes a table index while the row
                // count is looked up by name.
                int iIdx = baseDH.findLineTable("lgtnln");
                for (int i = 1; i <= baseDH.getLinesRowCount("lgtnln"); i++)
                {
                    if (baseDH.RowHasData(iIdx, i - 1))
                    {
                        baseDH.CurrentLine = i;
                        strDesc = baseDH.GetValue("lgtnln.dscrpt");
                        lg_act = MBString.Str_Num_Val(baseDH.GetValue("lgtnln.lgract"));
                        sub_act = MBString.Str_Num_Val(baseDH.GetValue("lgtnln.subact"));
                        dbt_amt = MBString.Str_Num_Val(baseDH.GetValue("lgtnln.dbtamt"));
                        crd_amt = MBString.Str_Num_Val(baseDH.GetValue("lgtnln.crdamt"));
                        strTaxId = baseDH.GetValue("lgtnln.usrdf1");

                        // Rows with no account and no amounts add nothing to the line string,
                        // while rows with no data add an empty placeholder. Each entry is six
                        // tab-separated fields ended by a carriage return.
                        if (lg_act > 0m | Math.Abs(dbt_amt) > 0m | Math.Abs(crd_amt) > 0m)
                        {
                            dbt_tot = dbt_tot + dbt_amt;
                            crd_tot = crd_tot + crd_amt;

                            // Field order is description, account, subaccount, debit, credit, tax
                            // id; e.g. "Rent\t5100\t0\t250\t0\t\r" for a debit of 250.
                            strLine = strLine + strDesc + "\t" + lg_act.ToString() + "\t" + sub_act.ToString() + "\t" + dbt_amt.ToString() + "\t" + crd_amt.ToString() + "\t" + strTaxId + "\r";
                        }                       
                    }
                    else
                    {
                        strLine += "\t\t\t\t\t\r";
                    }
                }

                // Post the Hdr stuff
                string strHdr = "trnnum\t" + baseDH.GetValue("lgrtrn.trnnum") + "\t";
                // The header is a flat run of name-tab-value-tab pairs; values are inserted as
                // read, so a tab inside a value would shift every later pair.
                strHdr = strHdr + "trndte\t" + baseDH.GetValue("lgrtrn.trndte") + "\t";
                strHdr = strHdr + "dscrpt\t" + baseDH.GetValue("lgrtrn.dscrpt") + "\t";
                // Status 1 and source 3 are written as constants here, matching what validateObj
                // stores.
                strHdr += "status\t1\t";
                strHdr += "srcnum\t3\t";
                strHdr = strHdr + "actprd\t" + iPostPrd.ToString() + "\t";
                strHdr = strHdr + "entdte\t" + mbAPIGlobal.CurDte() + "\t";
                strHdr = strHdr + "ntetxt\t" + baseDH.GetValue("lgrtrn.ntetxt") + "\t";
                strHdr = strHdr + "usrnme\t" + mbAPIGlobal.GetSession().userName + "\t";
                strHdr = strHdr + "postyr\t" + iPostYr.ToString() + "\t";
                strHdr = strHdr + "usrdf1\t" + baseDH.GetValue("lgrtrn.usrdf1") + "\t";
                strHdr = strHdr + "usrdf2\t" + baseDH.GetValue("lgrtrn.usrdf2") + "\t";
                strHdr = strHdr + "pchord\t" + baseDH.GetValue("lgrtrn.pchord") + "\t";
                strHdr = strHdr + "payee1\t" + baseDH.GetValue("lgrtrn.payee1") + "\t";
                strHdr = strHdr + "payee2\t" + baseDH.GetValue("lgrtrn.payee2") + "\t";
                strHdr = strHdr + "addrs1\t" + baseDH.GetValue("lgrtrn.addrs1") + "\t";
                strHdr = strHdr + "addrs2\t" + baseDH.GetValue("lgrtrn.addrs2") + "\t";
                strHdr = strHdr + "ctynme\t" + baseDH.GetValue("lgrtrn.ctynme") + "\t";
                strHdr = strHdr + "state_\t" + baseDH.GetValue("lgrtrn.state_") + "\t";
                strHdr = strHdr + "zipcde\t" + baseDH.GetValue("lgrtrn.zipcde") + "\t";
                // The vendor number is passed through Str_Num_Val, so it is written as a number
                // rather than the raw text.
                strHdr = strHdr + "vndnum\t" + MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.vndnum")).ToString() + "\t";
                strHdr = strHdr + "bnkcat\t" + baseDH.GetValue("lgrtrn.bnkcat") + "\t";

                decimal lngLgrRec = 0m;

                // Creates the lgrtrn record and returns its number; lngLgrRec and ledgerGUID are
                // filled by the same call, and both are needed by the steps that follow.
                ledgerRecord = GL.Dbs_Lgr_Rcd(transaction, strHdr, ref lngLgrRec, out ledgerGUID);

                // Stores the new ledger record number in the handler under acpinv.lgrrec.
                baseDH.PutValue("acpinv.lgrrec", lngLgrRec.ToString());

                // Post the lines
                GL.Dbs_Lgr_Grd(transaction, ledgerGUID, strLine, ledgerRecord, iPostPrd, iPostYr, mbGlobals.LgrDed());

                // Slots 2, 3 and 7 carry the transaction number, date and source 3 to the job cost
                // and equipment cost posting.
                arrEqPrtTag[2] = baseDH.GetValue("lgrtrn.trnnum");
                arrEqPrtTag[3] = baseDH.GetValue("lgrtrn.trndte");
                arrEqPrtTag[7] = "3";

                decimal lngVndNum = MBString.Str_Num_Val(baseDH.GetValue("lgrtrn.vndnum"));

                // Service Jobcosting must be last. It depends on Lgr_Rec to be populated.
                mbAPIGlobal.LgrGLSourceJobCst(transaction, baseDH, lngLgrRec, lngVndNum, arrEqPrtTag, iPostPrd, iPostYr);
                // Equipment cost posting follows job cost and uses the same ledger record, vendor,
                // tags and period.
                mbAPIGlobal.Lgr_Eqp_Cst(transaction, baseDH, lngLgrRec, lngVndNum, arrEqPrtTag, iPostPrd, iPostYr);

                // Attachments stored by lgrtrn.lgr_rec so this must be after GL.Dbs_Lgr_Rcd
                SaveAttachments(transaction, ledgerRecord);
          
            return 0;
        }

        /// <summary>
        /// For each attdtl row, creates an atchmt parent linked to the ledger record, then either
        /// copies the file, links to it, or removes the parent when neither is allowed.
        /// </summary>
        private void SaveAttachments(Transaction transaction, decimal ledgerRecord)
        {
            string strFileType = string.Empty;
            int i = 0;
            decimal lngPrnRec = 0;
            string strPrnGuid = string.Empty;
            string strPrntbl = string.Empty;
            string strPrnrec = string.Empty;

            int idx = this.baseDH.findLineTable("attdtl");
            i = 0;

            // i counts in step with r, so CurrentLine always points at the row being read.
            for (int r = 1; r <= baseDH.getLinesRowCount("attdtl"); r++)
            {
                i++;
                if (baseDH.RowHasData(idx, r - 1))
                {
                    baseDH.CurrentLine = i;

                    var parentFields = new List<RecordDataInfo>();
                    parentFields.Add(new RecordDataInfo("tblnme", "lgrtrn"));
                    parentFields.Add(new RecordDataInfo("tblrec", ledgerRecord.ToString()));
                    parentFields.Add(new RecordDataInfo("prntbl", "lgrtrn"));
                    parentFields.Add(new RecordDataInfo("prnrec", ledgerRecord.ToString()));

                    // The parent is created before the copy or link decision; strPrnGuid and
                    // lngPrnRec identify it for the child record or for its deletion.
                    lngPrnRec = MiddleMan.AddNewParentRecord(transaction, "atchmt", parentFields, out strPrnGuid);

                    strPrnrec = "";

                    // this gets the folder path, might seem redundant but this allow for the export process to work
                    this.baseDH.GetAttachmentInfo("lgrtrn", out strPrntbl, out strPrnrec, out strFileType);

                    // upgrade modules allow for a unc path to be passed in verse a relative path
                    bool tmpIsUNCPath = false;
                    string tmpUNCPath = baseDH.GetValue("attdtl.target");
                    // Turns the row's target into a UNC path; tmpIsUNCPath reports whether the
                    // input was already one.
                    string convertedPath = PathUtils.ConvertAttachmentPathToUNC(tmpUNCPath, ref tmpIsUNCPath);

                    bool canSaveFilesToNetwork = true;
                    // Probes write access by creating the target folder under the company data
                    // folder, and removes it afterwards only if it was newly made. Any exception
                    // marks copying as impossible.
                    try
                    {
                        var testFilePath = Path.GetDirectoryName(PathHelper.CompanyDataFolderUNC + baseDH.BuildTargetPath("TestFileName.txt", strPrntbl, "lgrtrn", strFileType));
                        bool folderExisted = Directory.Exists(testFilePath);
                        Directory.CreateDirectory(testFilePath);
                        if (!folderExisted)
                        {
                            System.IO.Directory.Delete(testFilePath);
                        }
                    }
                    catch
                    {
                        // must already have admin creds or do not have admin creds
                        canSaveFilesToNetwork = false;
                    }

                    // if not upgrading we will make the copy or set the attachement in the way that the db settings have specified
                    // we will not copy the file from a selected source folder or url path; we will only do this for attachments on a selected source record
                    bool tmpCreateAttachement = true;
                    bool tmpIsAllowedToCopyOrNot;
                    bool tmpIsAllowedToLinkOrNot;
                    // The database settings for this file type decide whether copying and linking
                    // are allowed.
                    FileAttachmentSettings.IsAllowedToCopyOrLinkFiles(strFileType, out tmpIsAllowedToCopyOrNot, out tmpIsAllowedToLinkOrNot);
                    // A copy needs both permission and a writable folder. Otherwise the file is
                    // only linked, and if linking is not allowed either the attachment is dropped.
                    if (tmpIsAllowedToCopyOrNot && canSaveFilesToNetwork)
                    {
                        baseDH.SaveCopyOfAttachmentFile(ref convertedPath, strPrntbl, "lgrtrn", strFileType);
                    }
                    else // this means that no copy was done we will only link to the file which might not work for things like cloud providers or user had no permission to original file to copy
                    {
                        if (!tmpIsAllowedToLinkOrNot)
                        {
                            tmpCreateAttachement = false;
                        }
                    }

                    // if by not being able to do anything with this parent record, if it was a new record it must be deleted
                    if (tmpCreateAttachement == true)
                    {
                        // the above call to SaveCopyOfAttachmentFile also converts a regular UNC path to an absolute path if the file was moved to the datafolder
                        if (convertedPath.Contains(PathHelper.CompanyDataFolderUNC))
                        {
                            convertedPath = convertedPath.Substring(PathHelper.CompanyDataFolderUNC.Length);
                        }

                        // now save the child data
                        parentFields = new List<RecordDataInfo>();
                        // The child row points back to the parent by both GUID and record number.
                        parentFields.Add(new RecordDataInfo("_idref", strPrnGuid));
                        parentFields.Add(new RecordDataInfo("recnum", lngPrnRec.ToString()));
                        parentFields.Add(new RecordDataInfo("dscrpt", baseDH.GetValue("attdtl.dscrpt")));
                        parentFields.Add(new RecordDataInfo("target", convertedPath));
                        parentFields.Add(new RecordDataInfo("attusr", mbAPIGlobal.GetSession().userName));
                        parentFields.Add(new RecordDataInfo("attdte", mbAPIGlobal.CurDte()));

                        MiddleMan.AddNewChildRecord(transaction, "attdtl", parentFields);
                    }
                    else
                    {
                        // Removes the parent made above so no attachment header is left without a
                        // file.
                        MiddleMan.DeleteRecord(transaction, "atchmt", lngPrnRec.ToString(), "recnum");
                    }
                }
            }
        }

        /// <summary>
        /// Makes no derived postings at this level and always reports success with an empty
        /// message.
        /// </summary>
        public enumErrorNumber postCalcs(Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
        {
            errorMessage = string.Empty;

            return enumErrorNumber.eSuccess;
        }

        /// <summary>
        /// Always reports that nothing is published for this object.
        /// </summary>
        public bool publishData()
        {
            return false;
        }
	}
}
