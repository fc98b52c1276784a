/*
 * Validates and fills in job records for the API before a default handler takes over.
 * calculateFields gives a generated key to contract lines that lack one. validateObj and
 * validateFields apply job rules, and when those rules pass the default handler's result is
 * returned. The working record comes from baseDH and the fallback from defHandler. Both must be
 * set through setbase and setdef before any validate or calculate call, because the methods use
 * them without null checks. Line tables are walked by setting dh.CurrentLine from 1 to the row
 * count, so a field read such as jobcnt.linref addresses the current row.
 */
using System;

using Sage.VELNENIX.DataAccess;

namespace Sage.VELNENIX.API
{
    internal class JobHandler : MBObjStateHandler
    {

        private mbAPIDataHandler baseDH;
        mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        MBObjStateHandler defHandler;
        /// <summary>
        /// Only the first non-null assignment sticks. Once baseDH holds a handler, later calls are
        /// ignored, while a null argument leaves it open for a later call.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        {
            if (baseDH == null)
            {
                baseDH = dh;
            }
        }

        /// <summary>
        /// Same set-once rule as setbase. validateObj and validateFields both end by delegating to
        /// this handler.
        /// </summary>
        public void setdef(MBObjStateHandler def)
        {
            if (defHandler == null)
            {
                defHandler = def;
            }
        }

        /// <summary>
        /// Always returns 0, and the verb and error handler are not read. Rows are 1-based, so with
        /// 3 contract rows, rows 1 to 3 are visited.
        /// </summary>
        public int calculateFields(String verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler dh = baseDH;
            int tblCnt;
            int lnCount;
            int ln;
            tblCnt = dh.findLineTable("jobcnt");
            lnCount = dh.get_LinesRowCount(tblCnt);
            for (ln = 1; ln <= lnCount; ln++)
            {
                dh.CurrentLine = ln;
                //If Contract Lin Ref is empty generate and assign a Guid
                if (dh.GetValue("jobcnt.linref").Trim().Length == 0)
                {
                    // Guid.ToString() gives 36 characters including four hyphens; removing the
                    // hyphens and upper-casing leaves 32 hex digits, for example
                    // 1b4e28ba-2fa1-11d2-883f-0016d3cca427 becomes
                    // 1B4E28BA2FA111D2883F0016D3CCA427.
                    var xlinref = System.Guid.NewGuid().ToString();
                    xlinref = xlinref.Replace("-", "").ToUpper();
                    dh.PutValue("jobcnt.linref", xlinref);
                }
            }

            return 0;
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler dh = baseDH ;
            int rc = 0;
            
            // Only the listed add and modify verbs get the job checks. Any other verb, and any job
            // that passes every check, ends with whatever defHandler.validateObj returns for the
            // same verb.
            if (strVerb == "Add" || strVerb == "AddNext" || strVerb == "Mod"
                || strVerb == "AddNextWithCustomJobStatus"
                || strVerb == "AddWithCustomJobStatus"
                || strVerb == "ModWithCustomJobStatus") //not required for import operations
            {
                // The income account is compared as text against LgrDed(1) through LgrDed(7). A
                // match rejects the job with 14201 before any other check runs.
                if (dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(1).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(2).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(3).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(4).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(5).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(6).ToString()
                    || dh.GetValue("actrec.lgract") == mbGlobals.LgrDed(7).ToString())
                {
                    rc = 14201;
                    eh.SetError(rc, "Invalid income account for job");
                    return rc;
                }

                // The list string is passed by value, so each helper below consumes its own copy
                // and the same string can be reused for both calls.
                string deprecatedFields = "actrec.contct,actrec.phnnum,actrec.faxnum";
                if(DeprecatedContactFieldHasEntry(dh,deprecatedFields))
                {
                    ClearDeprecatedContactFields(dh,deprecatedFields);
                    // Code 500 is recorded but does not stop validation: the fields are blanked,
                    // the checks continue, and the value returned is still the default handler's.
                    rc = 500;
                    eh.SetError(rc);
                }

                if (mbAPIGlobal.UserSubjectToJobLevelSecurity)
                {
                    if (strVerb == "Add" || strVerb == "AddNext"
                        || strVerb == "AddWithCustomJobStatus"
                        || strVerb == "AddNextWithCustomJobStatus")
                    {
                        // The stored value is the upper-cased session user name between pipes, so
                        // user abc gives |ABC|.
                        dh.PutValue("actrec.usrlst", "|" + mbAPIGlobal.GetSession().userName.ToUpper() + "|");
                        decimal jobNum = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh.GetValue("actrec.recnum"));
                        // A record number that parses to 0 or less is not added to the security
                        // list.
                        if (jobNum > 0)
                        {
                            Sage.VELNENIX.DataAccess.JobSecurity.AddJobToSecurityList(jobNum); //update job security user id list
                        }
                    }
                }

                // Only plain Add rejects item and phase number 0. AddNext and the custom-status
                // add verbs skip these loops.
                if (strVerb == "Add")
                {
                    int tblCnt;
                    int lnCount;
                    int ln;
                    tblCnt = dh.findLineTable("biditm");
                    lnCount = dh.get_LinesRowCount(tblCnt);
                    for (ln = 1; ln <= lnCount; ln++)
                    {
                        dh.CurrentLine = ln;
                        // The first bid line whose number parses to 0 ends validation with 14201,
                        // and later lines are not examined. The phase loop below follows the same
                        // rule.
                        if (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh.GetValue("biditm.itmnum")) == 0)
                        {
                            eh.SetError(14201, "Bid Item# 0 not allowed to be added, instead modify Bid Item# 0");
                            return 14201;
                        }
                    }

                    tblCnt = dh.findLineTable("jobphs");
                    lnCount = dh.get_LinesRowCount(tblCnt);
                    for (ln = 1; ln <= lnCount; ln++)
                    {
                        dh.CurrentLine = ln;
                        if (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh.GetValue("jobphs.phsnum")) == 0)
                        {
                            eh.SetError(14201, "Phase# 0 not allowed to be added, instead modify Phase# 0");
                            return 14201;
                        }
                    }


                }

            }
            dh = null;
            return defHandler.validateObj(strVerb, eh);
        }
        /// <summary>
        /// Each pass, Str_Nxt_Stx takes the next comma-separated name off the front of the local
        /// copy. The method returns true at the first field whose trimmed value is non-empty, and
        /// false once the list is used up or if it starts empty.
        /// </summary>
        private bool DeprecatedContactFieldHasEntry(mbAPIDataHandler dh,string deprecatedFields)
        {
            while (deprecatedFields.Length > 0)
            {
                var fieldName = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                if (dh.GetValue(fieldName).Trim().Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same consumption loop as the check above, writing an empty string into each named field.
        /// </summary>
        private void ClearDeprecatedContactFields(mbAPIDataHandler dh, string deprecatedFields)
        {
            while (deprecatedFields.Length > 0)
            {
                var fieldName = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                dh.PutValue(fieldName, "");
            }
        }

        /// <summary>
        /// Only Mod, Add and AddNext check the status; the custom-job-status verbs skip it and go
        /// straight to the default handler.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            if (strVerb == "Mod" || strVerb == "Add" || strVerb == "AddNext")
            {
                // The status text is converted to a number, truncated to int and used as the key
                // for MiddleMan.GetField. The fetched value, converted the same way, must equal
                // the status: status 4 passes only if the lookup yields 4, otherwise 14215 is set
                // and returned.
                int jobSts = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(baseDH.GetValue("actrec.status"));
                int customerActTypeFromSysJob = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "jobsts", "sysjob", jobSts.ToString(), "recnum"));
                if (jobSts != customerActTypeFromSysJob)
                {
                    eh.SetError(14215);
                    return 14215;
                }
            }
 
            return defHandler.validateFields(strVerb, eh);
        }

        public bool publishData()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Runs once, on first use of the type, and constructs an mbAPIGlobal that is not kept.
        /// </summary>
        static JobHandler()
        {
            new mbAPIGlobal();
        }

    }
}
