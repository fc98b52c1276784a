/*
 * Checks a data handler's header and line data before an add or modify verb is carried out,
 * returning a nonzero error code on the first failure and recording it on the supplied error
 * handler. setbase must bind the data handler before any other call, because every check reads
 * from it. validateObj assigns a next record number for the AddNext verbs, runs the handler's own
 * field validation, rejects duplicate header or new line records, checks attachment rows, and runs
 * rules-engine constraints for each table through ValidateBusinessRules. validateFields is a
 * separate entry point that applies job and payroll security, per-verb field locks and per-field
 * value and foreign key checks through validateDHField. It also tests compound foreign key pairs
 * such as job and phase, which setCompoundFKFields collects and testCompoundFKFields checks.
 */
using System;

namespace Sage.VELNENIX.API
{
    internal class MBObjStateHandler_CoClass : MBObjStateHandler
    {
        #region Member Variable Decalrations
        /// <summary>
        /// Field library used for field indexes, related fields and key field names; some methods
        /// fetch it again from mbAPIGlobal instead of using this field.
        /// </summary>
        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        /// <summary>
        /// Data handler whose header and lines are validated; it stays null until setbase runs, and
        /// every validation method dereferences it.
        /// </summary>
        private mbAPIDataHandler baseDH;
        #endregion
        #region route methods specified in coclasslib.idl for Calc, ValidateObj, and PublishData
        /// <summary>
        ///  sets the data handler whose object state is tested
        /// </summary>
        /// <param name="dh"></param>
        public void setbase(mbAPIDataHandler dh)
        {
            //' if base DH has already been set exit early
            if ((baseDH == null)) {
                // Only the first call binds a handler, so later calls with a different handler are
                // ignored and an instance stays tied to one data handler.
                baseDH = dh;
            }
        }
        public void setdef(MBObjStateHandler def)
        {

        }
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            int results = 0;
            return results;
        }
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            int rc = 0;
            // For the AddNext verbs, header data index 0 holds the record number; when it is "0"
            // or empty, the database connection supplies the next recnum, which is written back so
            // the later existence test checks that key.
            if (((strVerb == "AddNext") | (strVerb == "AddNextWithCustomJobStatus"))) {
                //' if initialized, with no desired primary key, let primary db connection suggest one for AddNext
                string recnum = baseDH.get_HeaderData(0);
                if (((recnum == "0") | string.IsNullOrEmpty(recnum))) {
                    string nextFieldResult = Sage.VELNENIX.DataAccess.MiddleMan.GetNextField(mbAPIGlobal.GetController().Session.Connection, baseDH.HeaderTableName + ".recnum");
                    baseDH.PutValue(baseDH.HeaderTableName + ".recnum", nextFieldResult);
                    // A user under job-level security who adds a job (actrec) gets the new record
                    // number on the security list, so later job access checks on that number
                    // succeed.
                    if ((mbAPIGlobal.UserSubjectToJobLevelSecurity && baseDH.HeaderTableName.ToLower() == "actrec")) {
                        Sage.VELNENIX.DataAccess.JobSecurity.AddJobToSecurityList(Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(nextFieldResult));
                    }
                }
            }
            //'initalize the rules engine if it has not been done already for this session
            if (!(Mod_RulesEngine.isRulesEngineInit())) {
                // The rules engine must be initialised before ValidateBusinessRules calls
                // checkConstraint below.
                Mod_RulesEngine.initRulesEngine();
            }
            string strObjName = string.Empty;
            if (!(string.IsNullOrEmpty(baseDH.HeaderTableName))) {
                // Header object name used only as context in error messages; it stays empty when
                // the handler has no header table name.
                strObjName = mbAPIGlobal.GetFldLib().getObjNameByTable(baseDH.HeaderTableName.ToLower(), "");
            }
            //%  only skip additional testing of new instanceness for these cases
            if ((baseDH.validateFields(strVerb, eh) != 0)) {
                // Error codes below 500 or at 1000 and above end validation at once, while codes
                // 500 to 999 fall through to the checks below; rc is not set from that code, so
                // the return value then comes only from the later checks. Example: 14050 is
                // returned immediately, 600 continues.
                int errCode = eh.GetErrorCode();
                if (((errCode < 500) | (errCode >= 1000))) {
                    return errCode;
                }
            }
            // For each of the seven add verbs the header record must not already exist, otherwise
            // error 12000 is set with the object name.
            if (((strVerb == "Add") | (strVerb == "AddNext") | (strVerb == "AddWithWarning") | (strVerb == "AddWithTaxability") | (strVerb == "AddWithCustomPayTypes") | (strVerb == "AddWithCustomJobStatus") | (strVerb == "AddNextWithCustomJobStatus"))) {
                //' test if header table object is new
                if (baseDH.isExistingInstance(baseDH.HeaderTableName)) {
                    eh.SetError(12000, baseDH.ObjName);
                    return eh.GetErrorCode();
                }
                if (strVerb == "Add") {
                    // Only the plain "Add" verb on these nine tables also checks whether the
                    // header's recnum value is already held in the database reservation host under
                    // the key "table.recnum"; if so, error 12001 is set.
                    switch (baseDH.HeaderTableName.ToLower()) {
                        case "actpay":
                        case "actrec":
                        case "assemb":
                        case "employ":
                        case "lgract":
                        case "lgrsub":
                        case "reccln":
                        case "tkfprt":
                        case "eqpmnt":
                            string key = (baseDH.HeaderTableName.ToLower() + ".recnum");
                            string indexKeyValue = baseDH.GetValue(key);
                            if (Sage.RENBEREN.Database.ReservationHost<string>.ReservationExists(Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database, indexKeyValue, key)) {
                                eh.SetError(12001, baseDH.ObjName, strObjName);
                                return eh.GetErrorCode();
                            }
                            break;
                    }
                }
                //' allow for case of adding new lines to detail table for existing header record
            }
            //' -- start of line table verification -- 
            //'  make a sorted array of the table names in the api data packet
            string[] arrTblNames = new string[baseDH.LinesTableCount + 1];
            // Index 0 holds the header table and indexes 1 to LinesTableCount hold the line table
            // names in the handler's own order, so the loop below visits LinesTableCount + 1
            // entries.
            arrTblNames[0] = baseDH.HeaderTableName;
            for (int i = 0; i <= (baseDH.LinesTableCount - 1); i++) {
                arrTblNames[i + 1] = baseDH.get_LinesTableName(i);
            }
            string strTable = string.Empty;
            int linesTableIndex = 0;
            string errMsg = string.Empty;
            int linesRecnum = 0;
            // Line-row checks run only when findLineTable gives a nonnegative index for the entry,
            // but ValidateBusinessRules runs for every entry, the header included.
            for (int i = 0; i <= (baseDH.LinesTableCount); i++) {
                errMsg = "";
                strTable = arrTblNames[i];
                linesTableIndex = baseDH.findLineTable(strTable);
                if (linesTableIndex >= 0) {
                    // Row numbers here are 1-based: isNewLinesRow and isExistingInstance take j,
                    // while get_LinesData below is passed j - 1, so that accessor counts from 0.
                    for (int j = 1; j <= (baseDH.get_LinesRowCount(linesTableIndex)); j++) {
                        if (baseDH.isNewLinesRow(linesTableIndex, j)) {
                            // The atchmt, attdtl, jobcst and eqpcst tables and UDF tables skip the
                            // duplicate checks; attdtl rows get attachment checks in the else
                            // branch instead.
                            if (((strTable != "atchmt") & (strTable != "attdtl") & (strTable != "jobcst") & (strTable != "eqpcst") & !Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTable))) {
                                // A new row whose key already exists as a record is rejected with
                                // 12000; for row 2 the detail text is " row 2" followed directly
                                // by the lines object name.
                                if (baseDH.isExistingInstance(strTable, j)) {
                                    errMsg = " row " + j.ToString() + baseDH.get_LinesObjectName(linesTableIndex);
                                    eh.SetError(12000, errMsg, strObjName);
                                    return eh.GetErrorCode();
                                }
                                // When getIndex gives 0 for the table's linnum field, rows are
                                // matched by key values instead: the first row with the same key
                                // values must be this row, so a match at any other row number
                                // means the packet holds the key twice.
                                if ((mFldLib.getIndex(strTable + ".linnum") == 0)) {
                                    //' simulate working with primary key
                                    linesRecnum = baseDH.findLinesRowByKeyVals(strTable, baseDH.getKeyVals(strTable));
                                    if (((linesRecnum != -1) & (linesRecnum != j))) {
                                        errMsg = " row " + j.ToString() + baseDH.get_LinesObjectName(linesTableIndex);
                                        eh.SetError(12000, errMsg, strObjName);
                                        return eh.GetErrorCode();
                                    }
                                }
                            } else if ((strTable == "attdtl")) {
                                // Column 1 of the 0-based row j - 1 holds the attachment target
                                // path; an empty value fails with 14050.
                                string attachmentFilePath = baseDH.get_LinesData(linesTableIndex, j - 1, 1);
                                if (string.IsNullOrEmpty(attachmentFilePath)) {
                                    int error = 14050;
                                    rc = error;
                                    string objectName = (strObjName + ".AttachmentFilePath");
                                    eh.SetError(error, "attdtl.target missing required entry");
                                    return rc;
                                }
                                //'check to see that the folder structure is in place, if header table is allowed to attach new files, but only for new files, copy or link is destintionFilepath
                                string folderName = string.Empty;
                                string targetPath = string.Empty;
                                string tableName = string.Empty;
                                baseDH.GetAttachmentInfo(baseDH.HeaderTableName.ToLower(), out folderName, out targetPath, out tableName);
                                bool allowFolderAccessChecks = true;
                                try {
                                    // Probes write access by building the target path for a dummy
                                    // file name under the company data folder, creating its
                                    // directory and deleting it again when it did not exist
                                    // before, so the probe leaves no new leaf folder behind.
                                    string folderFullPath = System.IO.Path.GetDirectoryName(Sage.VELNENIX.PathUtilities.PathHelper.CompanyDataFolderUNC + baseDH.BuildTargetPath("TestFileName.txt", folderName, baseDH.HeaderTableName.ToLower(), tableName));
                                    bool folderExisted = System.IO.Directory.Exists(folderFullPath);
                                    System.IO.Directory.CreateDirectory(folderFullPath);
                                    if (!folderExisted) {
                                        System.IO.Directory.Delete(folderFullPath);
                                    }
                                } catch (Exception ex) {
                                    // Any exception while resolving, creating or deleting the
                                    // folder marks folder access as failed.
                                    allowFolderAccessChecks = false;
                                }
                                bool allowFileCopy;
                                bool allowFileLink;
                                Sage.VELNENIX.PathUtilities.FileAttachmentSettings.IsAllowedToCopyOrLinkFiles(tableName, out allowFileCopy, out allowFileLink);
                                // The attachment fails only when linking is also disallowed: copy
                                // = false with link = true passes, copy = true with a failed
                                // folder probe and link = false fails with 14050, and with copy
                                // allowed and the folder reachable the link setting is not
                                // consulted.
                                if (((allowFileCopy == false) | (allowFolderAccessChecks == false))) {
                                    if ((allowFileLink == false)) {
                                        int error = 14050;
                                        rc = error;
                                        eh.SetError(error, (strObjName + ": Unable to create attachment for " + strObjName.Trim() + ". Attachments not allowed for " + strObjName.Trim() + ", or unable to access the necessary Attachments folder structure. See 'Advanced File Attachment Settings' in Database Administration, or adjust folder permissions to permit access."));
                                        return rc;
                                    }
                                }
                                //'no other checks for edit or delete, edit uses upsert, delete ignores specified target file, instead deterimines it's own target path
                            }
                        }
                    }
                }
                //'perform validations for all children of header, including header's own fields
                rc = ValidateBusinessRules(strVerb, eh, strTable);
                if ((rc != 0)) {
                    //' quit validating if already have error at header or line level
                    return rc;
                }
            }
            // Every nonzero result returns earlier, so rc is 0 when this line is reached.
            return rc;
        }
        /// <summary>
        ///  called by validateObj to validate the rule constraints of the table for the verb
        /// </summary>
        /// <param name="strVerb"></param>
        /// <param name="eh"></param>
        /// <param name="strTable"></param>
        /// <returns></returns>
        private int ValidateBusinessRules(string strVerb, mbAPIErrorHandler eh, string strTable)
        {
            // Looks up the constraint ids registered for the table, keeps those that apply to the
            // verb, and evaluates each against the header once or against every modified row of a
            // line table, stopping at the first failure with error 14200.
            int results = 0;
            int intCnstid = 0;
            int intLine = 0;
            bool boolIsValid = false;
            string strMessage = string.Empty;
            mbAPIResultset _rs = new mbAPIResultset();
            bool _use_prepared_rs = true;
            bool _use_recycled_rs = true;
            // Apostrophes in the table name are doubled so it stays inside the SQL string literal,
            // and a null name becomes empty.
            _rs.openSQL("select cnstid from objrul where mbtabl = '" + (strTable ?? string.Empty).Replace("'", "''") + " '", _use_prepared_rs, _use_recycled_rs);
            for (int i = 1; (i <= _rs.RowCount); i++) {
                // Result set rows and columns are 1-based here; column 1 is the constraint id,
                // converted from text through Str_Num_Val.
                intCnstid = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(_rs.GetField(i, 1));
                if ((Mod_RulesEngine.isConstraintVerb(intCnstid.ToString(), strVerb) == true)) {
                    // For a line table, rows are scanned 0-based, but CurrentLine is set 1-based
                    // (rec + 1) before checkConstraint so the rule reads that row; the row number
                    // in the message is also 1-based.
                    if ((baseDH.isLineTable(strTable) == true)) {
                        intLine = baseDH.findLineTable(strTable);
                        for (int rec = 0; (rec <= (baseDH.get_LinesRowCount(baseDH.findLineTable(strTable)) - 1)); rec++) {
                            if ((baseDH.get_LinesRowModified(intLine, rec) == true)) {
                                baseDH.CurrentLine = (rec + 1);
                                boolIsValid = Mod_RulesEngine.checkConstraint(intCnstid, strTable, baseDH);
                                if ((boolIsValid == false)) {
                                    strMessage = Mod_RulesEngine.fmtConstraintErrMsg(baseDH.ObjName, intCnstid, rec + 1);
                                    eh.SetError(14000 + 200, strMessage);
                                    return eh.GetErrorCode();
                                }
                            }
                        }
                    } else {
                        // A header table is checked once, and its message carries no row number.
                        boolIsValid = Mod_RulesEngine.checkConstraint(intCnstid, strTable, baseDH);
                        if ((boolIsValid == false)) {
                            strMessage = Mod_RulesEngine.fmtConstraintErrMsg(baseDH.ObjName, intCnstid);
                            eh.SetError(14000 + 200, strMessage);
                            return eh.GetErrorCode();
                        }
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Validates modified header fields, then modified line rows, checking security, locks,
        /// values and compound keys in that order and returning the first error code, or 14051 when
        /// only the header compound key test failed.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            int results = 0;
            string strValue = string.Empty;
            string strTblDotFld = string.Empty;
            //' for compound FK fields tests
            string strJobNum = string.Empty;
            string strLgrAct = string.Empty;
            string strSubAct = string.Empty;
            string strPhs = string.Empty;
            string strBidItm = string.Empty;
            string strClt = string.Empty;
            string strCltLoc = string.Empty;
            this.clearCompoundFKFields(ref strJobNum, ref strPhs, ref strBidItm, ref strLgrAct, ref strSubAct, ref strClt, ref strCltLoc);
            string strJobSecurityField = string.Empty;
            // The job security field is "recnum" when the header is the job table itself,
            // otherwise the field JobSecurity relates to a job; it stays empty when the user is
            // not under job-level security, which turns off the header job check.
            if (mbAPIGlobal.UserSubjectToJobLevelSecurity) {
                if ((baseDH.HeaderTableName.ToUpper() == "ACTREC")) {
                    strJobSecurityField = "recnum";
                } else {
                    strJobSecurityField = Sage.VELNENIX.DataAccess.JobSecurity.GetFieldRelatedToJob(baseDH.HeaderTableName);
                }
            }
            // Under payroll security, a Mod of an employee record requires access to the record
            // number in header index 0, otherwise error 14205.
            if (mbAPIGlobal.UserSubjectToPayrollSecurity) {
                if ((strVerb == "Mod")) {
                    if (mbAPIGlobal.UserSubjectToPayrollSecurity) {
                        if ((baseDH.HeaderTableName.ToUpper() == "EMPLOY")) {
                            string data = baseDH.get_HeaderData(0);
                            if (!(Sage.VELNENIX.DataAccess.PayrollSecurity.HasAccessToEmployeeRecord(Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(data)))) {
                                results = 14205;
                                eh.SetError(14205);
                                return results;
                            }
                        }
                    }
                }
            }
            bool boolCheckForInactiveLines = true;
            //'get the header table object name
            string strObjName = string.Empty;
            if (!(string.IsNullOrEmpty(baseDH.HeaderTableName))) {
                strObjName = mbAPIGlobal.GetFldLib().getObjNameByTable(baseDH.HeaderTableName.ToLower(), "");
            }
            for (int i = 0; i <= (baseDH.HeaderFieldCount - 1); i++) {
                strTblDotFld = baseDH.get_HeaderTableDotFieldName(i);
                strValue = baseDH.get_HeaderData(i);
                // Field names are compared upper-case as TABLE.FIELD; for header actrec this
                // matches ACTREC.RECNUM, and the check runs whether or not the field was modified.
                if (((strJobSecurityField.Length > 0) && (strTblDotFld.ToUpper() == (baseDH.HeaderTableName.ToUpper() + ("." + strJobSecurityField.ToUpper()))))) {
                    if (!(Sage.VELNENIX.DataAccess.JobSecurity.HasAccessToJobRecord(Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strValue)))) {
                        results = 14202;
                        eh.SetError(14202);
                        return results;
                    }
                }
                if ((baseDH.get_HeaderFieldModified(i) == true)) {
                    //'first test whether the field is not editable for the current verb
                    //' the lock on ACTREC.USRLST is not tested when adding under job level security
                    if ((((strTblDotFld.ToUpper() != "ACTREC.USRLST") | ((strVerb != "Add") & (strVerb != "AddNext") & (strVerb != "AddWithWarning") & (strVerb != "AddWithCustomJobStatus") & (strVerb != "AddNextWithCustomJobStatus"))) | mbAPIGlobal.UserSubjectToJobLevelSecurity == false)) {
                        if ((isFieldLockedForVerb(strTblDotFld, strVerb) == true)) {
                            // The returned value and the code set on eh are both 12804.
                            results = 12800 + 4;
                            eh.SetError(12000 + 800 + 4, strTblDotFld + " for " + strVerb, strObjName);
                            return results;
                        }
                    }
                    //'test all non null fields for valid values, but not for the datahandler key field on add
                    if (!((strVerb == "Add") && baseDH.isKeyField(strTblDotFld) && strValue == "")) {
                        bool boolMissingRequiredField = false;
                        bool boolInactiveRecordSelected = false;
                        if ((this.validateDHField(strTblDotFld, strValue, out boolMissingRequiredField, boolCheckForInactiveLines, out boolInactiveRecordSelected) == false)) {
                            int errNum = 0;
                            // Missing required maps to 14056, inactive related record to 14057,
                            // and any other failure to 14050.
                            if ((boolMissingRequiredField == true)) {
                                errNum = 14002 + 54;
                            } else if ((boolInactiveRecordSelected == true)) {
                                errNum = 14002 + 55;
                            } else {
                                errNum = 14000 + 50;
                            }
                            results = errNum;
                            eh.SetError(errNum, strTblDotFld, strObjName);
                            return results;
                        }
                    }
                }
                //'since header fields apply to all testCompoundFKFields, can call from inner loop
                this.setCompoundFKFields(strTblDotFld, ref strJobNum, ref strPhs, ref strBidItm, ref strLgrAct, ref strSubAct, ref strClt, ref strCltLoc, strValue);
            }
            // A failed header compound test sets 14051 but does not return, so the line checks
            // still run and a later line error replaces the result.
            int compoundRef = testCompoundFKFields(strJobNum, strPhs, strBidItm, strLgrAct, strSubAct, strClt, strCltLoc);
            string strMsg = string.Empty;
            if ((compoundRef != 0)) {
                strMsg = fmtCompoundRefErrMsg(compoundRef);
                compoundRef = 14050 + 1;
                eh.SetError(compoundRef, (mbAPIString.GetTable(strTblDotFld) + ": " + strMsg), strObjName);
                results = compoundRef;
            }
            //'now check the field validity and constraints on each line
            //' test compound fields on each lines
            string strJobNumLines = string.Empty;
            // For each line table, job access is checked first across every row and field,
            // modified or not, and only for values above zero.
            for (int l = 0; (l <= (baseDH.LinesTableCount - 1)); l++) {
                //'check whether Job has access
                strJobSecurityField = string.Empty;
                if (mbAPIGlobal.UserSubjectToJobLevelSecurity) {
                    strJobSecurityField = Sage.VELNENIX.DataAccess.JobSecurity.GetFieldRelatedToJob(baseDH.get_LinesTableName(l));
                }
                if ((strJobSecurityField.Length > 0)) {
                    for (int j = 0; (j <= (baseDH.get_LinesRowCount(l) - 1)); j++) {
                        for (int i = 0; (i <= (baseDH.get_LinesFieldCount(l) - 1)); i++) {
                            strValue = baseDH.get_LinesData(l, j, i);
                            strTblDotFld = baseDH.get_LinesTableDotFieldName(l, i);
                            if (((strTblDotFld.ToUpper()) == (baseDH.get_LinesTableName(l).ToUpper() + ("." + strJobSecurityField.ToUpper())))) {
                                decimal value = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strValue);
                                if (((value > decimal.Zero) && !(Sage.VELNENIX.DataAccess.JobSecurity.HasAccessToJobRecord(value)))) {
                                    results = 14202;
                                    eh.SetError(14202);
                                    return results;
                                }
                            }
                        }
                    }
                }
                // The remaining line checks apply only to modified rows.
                for (int j = 0; (j <= (baseDH.get_LinesRowCount(l) - 1)); j++) {
                    //' only responsibile for lines that have changed
                    if ((baseDH.get_LinesRowModified(l, j) == true)) {
                        // Compound slots are cleared per row, but strJobNum keeps the header job
                        // so the line's own job is collected separately in strJobNumLines.
                        clearCompoundFKFields(ref strJobNumLines, ref strPhs, ref strBidItm, ref strLgrAct, ref strSubAct, ref strClt, ref strCltLoc);
                        bool boolHasData = baseDH.RowHasData(l, j);
                        for (int i = 0; (i <= (baseDH.get_LinesFieldCount(l) - 1)); i++) {
                            strValue = baseDH.get_LinesData(l, j, i);
                            strTblDotFld = baseDH.get_LinesTableDotFieldName(l, i);
                            //' test all non null fields for presence -- specifically the required accounting lines
                            if ((((((strVerb == "Add") | (strVerb == "AddNext") | (strVerb == "AddWithTaxability") | (strVerb == "AddWithCustomPayTypes") | (strVerb == "Mod") | (strVerb == "ModWithTaxability") | (strVerb == "ModWithCustomPayTypes") | (strVerb == "AddWithCustomJobStatus") | (strVerb == "AddNextWithCustomJobStatus") | (strVerb == "ModWithCustomJobStatus")) & boolHasData) & (strValue == "")))) {
                                bool blnMissingRequired = false;
                                bool blnInactive = false;
                                if ((this.validateDHField(strTblDotFld, strValue, out blnMissingRequired, false, out blnInactive) == false)) {
                                    int errNum = 0;
                                    if (blnMissingRequired) {
                                        errNum = 14000 + 56;
                                        //'Field is required on line
                                    } else {
                                        errNum = 14000 + 50;
                                    }
                                    results = errNum;
                                    eh.SetError(errNum, (strTblDotFld + (" line " + (j + 1)).ToString()), strObjName);
                                    return results;
                                }
                            }
                            if ((baseDH.get_LinesFieldModified(l, j, i) == true)) {
                                if ((isFieldLockedForVerb(strTblDotFld, strVerb) == true)) {
                                    //' note there may be diced up rules for line vs header not settled
                                    results = 12800 + 50;
                                    eh.SetError(12800 + 50, (strTblDotFld + (" line " + (j + 1)).ToString() + " for " + strVerb), strObjName);
                                    return results;
                                }
                                //' test non key fields for presence
                                if (!((baseDH.isKeyField(strTblDotFld) && (strValue == "")))) {
                                    //' test non null fields for valid inclusion -- not fit for testing relkeyval on just one line
                                    if (boolHasData) {
                                        bool blnMissingRequired = false;
                                        bool blnInactive = false;
                                        if ((this.validateDHField(strTblDotFld, strValue, out blnMissingRequired, boolCheckForInactiveLines, out blnInactive) == false)) {
                                            int errNum = 0;
                                            if (blnMissingRequired) {
                                                errNum = 14000 + 56;
                                                //'Field is required on line
                                            } else if (blnInactive) {
                                                errNum = 14000 + 57;
                                                //'Cannot use inactive record
                                            } else {
                                                errNum = 14000 + 50;
                                            }
                                            results = errNum;
                                            eh.SetError(errNum, (strTblDotFld + (" line " + (j + 1)).ToString()), strObjName);
                                            return results;
                                        }
                                    }
                                    // An attachment target is converted to a UNC path and must
                                    // name an existing file, otherwise 14050 reports the converted
                                    // path.
                                    if ((strTblDotFld.ToLower() == "attdtl.target")) {
                                        bool blnIsNetworkPath = false;
                                        string folderFullPath = Sage.VELNENIX.FileUtilities.PathUtils.ConvertAttachmentPathToUNC(strValue, ref blnIsNetworkPath);
                                        if ((System.IO.File.Exists(folderFullPath) == false)) {
                                            results = 14050;
                                            eh.SetError(results, (strObjName + (".AttachmentFilePath file " + folderFullPath + " does not exist")));
                                            return results;
                                        }
                                    }
                                }
                            }
                            //'now handle changes to the compound 'fields'
                            this.setCompoundFKFields(strTblDotFld, ref strJobNumLines, ref strPhs, ref strBidItm, ref strLgrAct, ref strSubAct, ref strClt, ref strCltLoc, strValue);
                            // Once the line's job value differs from the header job, the row fails
                            // with 14052 when the current field is named recnum. Example: header
                            // job "100" and a line field related to actrec.recnum holding "200"
                            // fail on that line.
                            if ((((strJobNumLines.Length > 0) & (strJobNumLines.ToString() != strJobNum.ToString())) && (mbAPIString.GetField(strTblDotFld) == "recnum"))) {
                                //' only allow one of them to change at a time, on the first one, don't test everything
                                results = 14000 + 52;
                                eh.SetError(14000 + 52, (strTblDotFld + (" line " + (j + 1)).ToString()), strObjName);
                                return results;
                            }
                        }
                    }
                    // A differing line job replaces strJobNum, so the compound test and later rows
                    // and tables compare against that job instead of the header's.
                    if (((strJobNumLines.Length > 0) & (strJobNumLines.ToString() != strJobNum.ToString()))) {
                        strJobNum = strJobNumLines;
                    }
                    // The compound test runs for every row, modified or not; an unmodified row
                    // reuses whatever values the last modified row left in the slots.
                    compoundRef = testCompoundFKFields(strJobNum, strPhs, strBidItm, strLgrAct, strSubAct, strClt, strCltLoc);
                    if ((compoundRef != 0)) {
                        strMsg = fmtCompoundRefErrMsg(compoundRef);
                        compoundRef = 14050 + 1;
                        eh.SetError(compoundRef, (mbAPIString.GetTable(strTblDotFld) + (" line " + (j + 1)).ToString() + ": " + strMsg), strObjName);
                        return compoundRef;
                    }
                }
            }
            return results;
        }
        public bool publishData()
        {
            return false;
        }
        #endregion
        #region Object classwide variables and functions
        private bool isFieldLockedForVerb(string strTblDotFld, string strVerb)
        {
            bool results = false;
            // The field library's edit state for the field drives both verb groups below.
            enumUsrEditState state = mbAPIGlobal.GetFldLib().Editable(strTblDotFld);
            switch (strVerb) {
                //' the only fields to test for these verbs
                case "AddNext":
                case "AddWithWarning":
                case "AddWithTaxability":
                case "AddWithCustomPayTypes":
                case "AddWithCustomJobStatus":
                case "AddNextWithCustomJobStatus":
                case "Add":
                    // if it's an exception field, don't do anythin', otherwise, test the value
                    if ((IsAPIEditExceptionField(strTblDotFld) == false)) {
                        results = (state == enumUsrEditState.eReadOnly);
                    }
                    break;
                case "ModWithTaxability":
                case "ModWithCustomPayTypes":
                case "ModWithCustomJobStatus":
                case "Mod":
                    //' test read only fields and exception fields first
                    if ((mbAPIGlobal.GetFldLib().isLockedField(strTblDotFld) == true)) {
                        results = true;
                        //' test modability for transactions, but not if it's an exception
                    } else if ((IsAPIModExceptionField(strTblDotFld) == false)) {
                        results = (state != enumUsrEditState.eEditable);
                    }
                    break;
            }
            // Any verb outside the two groups, such as a delete, returns false, so no field is
            // locked for it.
            return results;
        }
        /// <summary>
        /// fields that may be set on add even where they are read only
        /// </summary>
        /// <param name="strstrTblDotFld"></param>
        /// <returns></returns>
        private bool IsAPIEditExceptionField(string strstrTblDotFld)
        {
            // The list is rebuilt on every call and compared against the lower-cased name, so
            // entries must be lower-case and callers may pass any case.
            System.Collections.Generic.List<string> results = new System.Collections.Generic.List<string>();
            results.Add("acpinv.actper");
            results.Add("acpinv.postyr");
            results.Add("acpinv.cmpamt");
            results.Add("acpinv.usetax");
            results.Add("apivln.linref");
            results.Add("jobcst.entdte");
            results.Add("jobcst.srcnum");
            results.Add("jobcst.status");
            results.Add("jobcst.bllsts");
            results.Add("eqpcst.entdte");
            results.Add("eqpcst.srcnum");
            results.Add("eqpcst.status");
            results.Add("lgrtrn.actprd");
            results.Add("lgrtrn.postyr");
            return results.Contains(strstrTblDotFld.ToLower());
        }
        private bool IsAPIModExceptionField(string strstrTblDotFld)
        {
            System.Collections.Generic.List<string> results = new System.Collections.Generic.List<string>();
            //' purchase order fields that may be changed on an existing record
            results.Add("pchord.vndnum");
            results.Add("pchord.jobnum");
            results.Add("pchord.phsnum");
            return results.Contains(strstrTblDotFld.ToLower());
        }
        private void clearCompoundFKFields(ref string strJobNum, ref string strPhsNum, ref string strBidItm, ref string strLgrAcct, ref string strSubAcct, ref string strClientNum, ref string strClientLocation)
        {
            strJobNum = "";
            strPhsNum = "";
            strBidItm = "";
            strLgrAcct = "";
            strSubAcct = "";
            strClientNum = "";
            strClientLocation = "";
        }
        private void setCompoundFKFields(string strTblDotFld, ref string strJobNum, ref string strPhsNum, ref string strBidItm, ref string strLgrAct, ref string strSubAct, ref string strClientNum, ref string strClientLocation, string strData)
        {
            // The field's related field (compared lower-case) picks one of seven slots, and the
            // first match stores the value and returns; a field related to lgract.recnum fills
            // strLgrAct, for example.
            string strRelObj = mFldLib.RelatedField(strTblDotFld);
            if ((string.Compare(strRelObj.ToLower(), "actrec.recnum") == 0)) {
                strJobNum = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "jobphs.phsnum") == 0)) {
                strPhsNum = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "biditm.itmnum") == 0)) {
                strBidItm = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "lgract.recnum") == 0)) {
                strLgrAct = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "lgrsub.recnum") == 0)) {
                strSubAct = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "reccln.recnum") == 0)) {
                strClientNum = strData;
                return;
            }
            if ((string.Compare(strRelObj.ToLower(), "srvloc.locnum") == 0)) {
                strClientLocation = strData;
                return;
            }
            //' sets the current compound FK if the data value in the current tableDotField is the PrimaryKey field of the object, that has a related 
            //' compound FK on the head detail header.
            string strTable = mbAPIString.GetTable(strTblDotFld);
            string strHeaderRelField = string.Empty;
            // KeyFieldName is compared against the whole table.field name, so it must return the
            // qualified name for this match to occur.
            if (((baseDH.isLineTable(strTable) == true) && (string.Compare(mFldLib.KeyFieldName(strTable).ToLower(), strTblDotFld.ToLower()) == 0))) {
                //' see if the table's relationship to the head detail header is traceable to a compound FK
                //' if so, set that compoud FK in the property, so it can be tested. go no further
                strHeaderRelField = mFldLib.KeyFieldName(baseDH.HeaderTableName);
                if ((strHeaderRelField.Length > 0)) {
                    strRelObj = mFldLib.RelatedField(strHeaderRelField);
                    if ((string.Compare(strRelObj.ToLower(), "actrec.recnum") == 0)) {
                        strJobNum = strData;
                        //' only testing for the job number header compound on the detail key on any table
                    }
                }
            }
        }
        private int testCompoundFKFields(string strJobNum, string strPhsNum, string strBidItm, string strLgrAct, string strSubAct, string strClientNum, string strClientLocation)
        {
            //' compound dependency search
            if (((Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strJobNum) > decimal.Zero) && (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strPhsNum) > decimal.Zero) && (isValidJobPhase(strJobNum, strPhsNum) == false))) {
                //' ERR_INVALID_JOBPHS = 66
                return 66;
            }
            if (((Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strJobNum) > decimal.Zero) && (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strBidItm) > decimal.Zero) && (isValidJobBidItem(strJobNum, strBidItm) == false))) {
                //' ERR_INVALID_JOBBID = 77
                return 77;
            }
            decimal d = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strLgrAct);
            // Ledger accounts equal to mbGlobals.LgrDed(4), LgrDed(5) or LgrDed(7) skip the
            // subaccount pair test.
            if (((d > decimal.Zero) && (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strSubAct) > decimal.Zero) && (d != mbGlobals.LgrDed(4)) && (d != mbGlobals.LgrDed(5)) && (d != mbGlobals.LgrDed(7)) && (isValidSubAcct(strLgrAct, strSubAct) == false))) {
                //' ERR_INVALID_LGR_SUB
                return 88;
            }
            if (((Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strClientNum) > decimal.Zero) && (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strClientLocation) > decimal.Zero) && (isValidClientLocation(strClientNum, strClientLocation) == false))) {
                return 99;
            }
            return 0;
        }
        private string fmtCompoundRefErrMsg(int rc)
        {
            string results = string.Empty;
            // Codes other than 66, 77, 88 and 99 give an empty message.
            switch (rc) {
                case 66:
                    results = "Invalid Job/Phase Combination";
                    break;
                case 77:
                    results = "Invalid Job/BidItem Combination";
                    break;
                case 88:
                    results = "Invalid Lgr/Sub Combination";
                    break;
                case 99:
                    results = "Invalid Client/Location Combination";
                    break;
                default:
                    results = "";
                    break;
            }
            return results;
        }
        private bool validateDHField(string strTblDotFld, string strData, out bool missingRequiredField, bool testForInactive, out bool inactiveRecordSelected)
        {
            // FieldValidate runs first and sets missingRequiredField; it may change strData
            // through ref, and the changed local value is what the foreign key checks below use.
            bool results = false;
            inactiveRecordSelected = false;
            int fldIndex = mFldLib.getIndex(strTblDotFld);
            if ((baseDH.FieldValidate(fldIndex, ref strData, out missingRequiredField) == false)) {
                return results;
            }
            string foreignKeyRelationName = mFldLib.RelatedField(strTblDotFld);
            //' test whether a relkeyval is applicable
            bool boolIsNumData = mFldLib.isNumType(strTblDotFld);
            // The foreign key test applies only to numeric fields with a related field whose table
            // (the part before the first dot) is not a UDF table, and only for values above zero.
            if ((((foreignKeyRelationName.Length > 0) & boolIsNumData) && !Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTblDotFld.Substring(0, strTblDotFld.IndexOf("."))))) {
                if (((strData.Length > 0) && (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(strData) > decimal.Zero))) {
                    //' it is a FK, test whether the val can be related to one in the Foreign key reference table
                    string ParentDotKeyField = foreignKeyRelationName.ToLower();
                    // Parents reachable only through a compound key are skipped here, since
                    // testCompoundFKFields checks them as pairs.
                    switch (ParentDotKeyField) {
                        case "jobphs.phsnum":
                        case "biditm.itmnum":
                        case "clnloc.locnum":
                        case "srvloc.locnum":
                        case "lgrsub.recnum":
                            //' these cannot be related by the exact data value alone, they are part of a compound mapping
                            break;
                        default:
                            // A field that relates to the header table itself must equal,
                            // case-insensitively, the header's current value of the related field;
                            // other relations are looked up through isValidRelFldValue, which also
                            // reports an inactive record.
                            if ((mbAPIString.GetTable(foreignKeyRelationName) == baseDH.HeaderTableName)) {
                                //' special case where field fk is self relation, so just test it as is
                                if ((string.Compare(strData.ToLower(), baseDH.GetValue(foreignKeyRelationName).ToLower()) != 0)) {
                                    return results;
                                }
                            } else if (!mbAPIGlobal.isValidRelFldValue(foreignKeyRelationName, strData, testForInactive, out inactiveRecordSelected)) {
                                return results;
                            }
                            break;
                    }
                }
            }
            return true;
        }
        private bool isValidFK(string strRelObj, string strData)
        {
            bool results = false;
            if ((strRelObj.Length == 0)) {
                return results;
            }
            //' these fixed string positions depend on all relations fields being table.FIELDCHAR
            string strRelObjTbl = strRelObj.Substring(0, strRelObj.IndexOf('.'));
            string strRelObjFld = strRelObj.Substring((strRelObj.IndexOf('.') + 1));
            string retVal = Mod_RulesEngine.qryValByKeyVal(strRelObjTbl, strRelObjFld, strData);
            if ((retVal.Length > 0)) {
                results = true;
            }
            return results;
        }
        private bool isValidJobPhase(string strJob, string strPhase)
        {
            // Slot 0 is left null and the pair goes in slots 1 and 2 for isValidCompoundFK; the
            // three methods below fill the array the same way.
            string[] arrData = new string[3];
            arrData[1] = strJob;
            arrData[2] = strPhase;
            return mbAPIGlobal.isValidCompoundFK("jobphs", arrData);
        }
        private bool isValidJobBidItem(string strJob, string strBidItem)
        {
            string[] arrData = new string[3];
            arrData[1] = strJob;
            arrData[2] = strBidItem;
            return mbAPIGlobal.isValidCompoundFK("biditm", arrData);
        }
        private bool isValidSubAcct(string strLgrAct, string strSubAct)
        {
            string[] arrData = new string[3];
            arrData[1] = strLgrAct;
            arrData[2] = strSubAct;
            return mbAPIGlobal.isValidCompoundFK("lgrsub", arrData);
        }
        private bool isValidClientLocation(string strClientNum, string strClientLocation)
        {
            string[] arrData = new string[3];
            arrData[1] = strClientNum;
            arrData[2] = strClientLocation;
            return mbAPIGlobal.isValidCompoundFK("srvloc", arrData);
        }
        #endregion

        private static void MBObjStateHandler()
        {
            new mbAPIGlobal();
        }
    }
}
