/*
 * Manages employee records through the API. calculateFields builds the two full-name fields.
 * validateObj first checks payroll-admin rights when the admin-access field changed, then blanks
 * W-4 detail fields when w4_1_c is zero, and then runs the default validation. Only if that passes
 * does it add two checks. On Add it rejects a new number still held in the snapshot table. On Mod
 * with a changed w4_exm it pushes a Y/N flag to related empqtd rows. validateFields only
 * delegates. The data handler and default handler are each set once and must be set before these
 * methods run.
 */
using Sage.Diagnostics;
using Sage.S100C.SQL;
using Sage.S100C.SQL.Exceptions;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    /// <summary> Interface with clsEmployee. </summary>
    internal class EmployeeHandler : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static EmployeeHandler()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first call takes effect.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        { if (baseDH == null) baseDH = dh; }

        public void setdef(MBObjStateHandler def)
        { if (defHandler == null) defHandler = def; }

        /// <summary>
        /// For last "Smith", first "Ann", middle "B", fullst becomes "Smith, Ann B" and fulfst "Ann
        /// B Smith". With no middle initial they become "Smith, Ann " (trailing space) and "Ann
        /// Smith".
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler dh = baseDH;

            //set FUllST = LstName + FstName + MidIni
            dh.PutValue("employ.fullst", dh.GetValue("employ.lstnme") + ", " + dh.GetValue("employ.fstnme") + " " + dh.GetValue("employ.midini"));

            //set FULFST = FstName + MidIni + LstName
            if (dh.GetValue("employ.midini").Length > 0)
            {
                dh.PutValue("employ.fulfst", dh.GetValue("employ.fstnme") + " " + dh.GetValue("employ.midini") + " " + dh.GetValue("employ.lstnme"));
            }
            else
            {
                dh.PutValue("employ.fulfst", dh.GetValue("employ.fstnme") + " " + dh.GetValue("employ.lstnme"));
            }

            return 0;
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler dh = baseDH;

            //Is AdmAcs grant header field modified?
            bool isModified = dh.get_HeaderFieldModified(dh.findHdrFld("employ.admacs"));

            if (isModified)
            {
                // Passes only when a payroll admin exists and the current user has payroll admin
                // rights.
                if (!PayrollSecurity.PayrollAdminExists || (PayrollSecurity.PayrollAdminExists && !PayrollSecurity.UserHasPayrollAdminRights))
                {
                    int errorNumber = (int)enumErrorNumber.eNoPermissionToGrantAdminRights;
                    eh.SetError(errorNumber);
                    return errorNumber;
                }
            }

            // clear out w4 data related fields if w4_1.c into1040w4 is 0, possible caused by using the old template
            if (strVerb == "Add" || strVerb == "AddNext" || strVerb == "Mod")
            {
                // Runs before the default validation, so that validation sees the blanked values.
                // w4_1_c itself is left as is.
                if (MBString.Str_Num_Val(dh.GetValue("employ.w4_1_c")) == 0)
                {
                    dh.PutValue("employ.w4_2_c", string.Empty);
                    dh.PutValue("employ.w4_3__", string.Empty);
                    dh.PutValue("employ.w4_4_a", string.Empty);
                    dh.PutValue("employ.w4_4_b", string.Empty);
                    dh.PutValue("employ.w4_4_c", string.Empty);
                    dh.PutValue("employ.w4_dte", string.Empty);
                    dh.PutValue("employ.w4_exm", string.Empty);
                }
            }

            // The extra checks run only when the default validation returned 0; any other code is
            // returned unchanged.
            int ret = defHandler.validateObj(strVerb, eh);

            if (ret == 0)
            {
                string empNum = baseDH.GetValue("employ.recnum");

                if (strVerb == "Add" || strVerb == "AddNext")
                {
                    // The transaction is committed only when no snapshot conflict is found. The
                    // early return leaves it to be disposed by the using block without a commit.
                    using (Transaction transaction = mbAPIGlobal.GetController().Session.Connection.BeginNoopTransaction("", false))
                    {
                        // The snapshot check applies only to numbers not already in employ. For
                        // example, a number absent from employ but present in the snapshot fails
                        // with eEmployeeNumberWithSnapShot.
                        if (MiddleMan.RecordExists(transaction, "employ", empNum, "recnum") == false)
                        {
                            if (MiddleMan.RecordExists_InSnapShot(transaction, "employ", empNum, "recnum", 0) == true)
                            {
                                //Emp# entered exists in SnapShot database table.
                                string emesg = "Employee# " + empNum + " exists in a recent payroll year and is not yet available to reuse. Select a different employee number.";
                                eh.SetError((int)enumErrorNumber.eEmployeeNumberWithSnapShot, emesg);
                                return (int)enumErrorNumber.eEmployeeNumberWithSnapShot;
                            }
                        }

                        transaction.Commit();
                    }
                }

                if (strVerb == "Mod")
                {
                    // Compares the stored w4_exm with the incoming value; the empqtd update runs
                    // only when they differ.
                    int oldw4_exm = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "employ", "w4_exm", empNum, "recnum"));
                    int neww4_exm = (int)MBString.Str_Num_Val(baseDH.GetValue("employ.w4_exm"));
                    //Special logic for imports
                    //The idea is run only when entemp<> oldEntemp
                    //However we know that 0 = Y and 1=N
                    //So if we hit that running this update is going to have no affect
                    //Thus we can use <> and know it executes under the proper conditions
                    if (neww4_exm != oldw4_exm)
                    {
                        try
                        {
                            // A value of 1 maps to "N" and any other value to "Y"; for example, 0
                            // gives "Y".
                            string Empval = MBString.Str_Num_Val(baseDH.GetValue("employ.w4_exm")) == 1 ? "N" : "Y";
                            using (Transaction transaction = mbAPIGlobal.GetController().Session.Connection.BeginNoopTransaction("", false))
                            {
                                string UpdateStr = "SELECT empqtd._idnum " +
                                                   "FROM empqtd,payded,empqtd " +
                                                   "INNER JOIN payded ON empqtd.clcnum = payded.recnum " +
                                                   "WHERE empqtd.recnum = " + MBString.Str_Num_Val(empNum).ToString() + " " +
                                                   "AND payded.taxtyp = 5";
                                // The query selects this employee's empqtd rows tied to payded
                                // entries with tax type 5. Dbs_Upd_Qry receives the active field
                                // and the Y/N flag for those rows.
                                MiddleMan.Dbs_Upd_Qry(transaction, UpdateStr, "active", Empval);
                                transaction.Commit();
                            }
                        }
                        catch (SQLException sqlEx)
                        {
                            // SQL errors are logged and not rethrown, so validateObj still returns
                            // ret, which is 0 here.
                            Log.Exception(sqlEx);
                        }
                    }
                }
            }

            return ret;
        }

        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateFields(strVerb, eh);
        }

        public bool publishData()
        {
            // Returns true, where the daily payroll and daily field report handlers return false.
            return true;
        }
    }
}
