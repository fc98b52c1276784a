/*
 * Checks business-rule constraints stored in the constr and condtn tables against the record held
 * by an mbAPIDataHandler. checkConstraint loads a constraint row and calls evaluateCondition for
 * its primary and dependent conditions. evaluateCondition reads a condition row and resolves both
 * operands through getCondValue. getCondValue reads the handler or the venums table, looks up a
 * keyed value through qryValByKeyVal, or signals a nested condition, and testCondition then
 * compares the two operands. Nested results travel as the strings "T" and "F". initRulesEngine
 * must run first, because getCondValue and qryValByKeyVal call the field library it stores in
 * mFldLib.
 */
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    internal class Mod_RulesEngine
    {
        // Operator Constants
        public const string vOprEQ = "=";

        public const string vOprNotEQ = "<>";
        public const string vOprLT = "<";
        public const string vOprGT = ">";
        public const string vOprAND = "AND";
        public const string vOprOR = "OR";
        public const string vOprSET = "in_set";
        public const string vOprFKDEP = "FKDep";
        public const string vOprFK = "FK";

        /// <summary>
        /// Serves both as a table name in condition rows and as the marker getCondValue returns
        /// when an operand is another condition id rather than a value.
        /// </summary>
        public const string vCONDTN_TBL = "condtn";
        public const string vENUM_TBL = "venums";

        /// <summary>
        /// Stays null until initRulesEngine runs; the field-type and key-field lookups below
        /// dereference it.
        /// </summary>
        private static mbAPIFieldLibrary mFldLib = null;
        private static string[] vOpr = new string[9];
        /// <summary>
        /// Set only by initRulesEngine and never cleared in this class.
        /// </summary>
        private static bool bInit;

        static Mod_RulesEngine()
        {
            new mbAPIGlobal();
        }

        public static bool isRulesEngineInit()
        {
            return bInit;
        }

        public static bool initRulesEngine()
        {
            // Since Rule engine hasn't separate session data or modified field librar object,
            // Let's use the data the API_Runtime contains to share the same references.
            mFldLib = mbAPIGlobal.GetFldLib();
            initValidationConsts();

            bInit = true;

            // The result is false on every call; isRulesEngineInit is what reports that setup ran.
            return false;
        }

        public static void initValidationConsts()
        {
            vOpr = new string[9];
            vOpr[0] = vOprEQ;
            vOpr[1] = vOprNotEQ;
            vOpr[2] = vOprLT;
            vOpr[3] = vOprGT;
            vOpr[4] = vOprAND;
            vOpr[5] = vOprOR;
            vOpr[6] = vOprSET;
            vOpr[7] = vOprFKDEP;
            vOpr[8] = vOprFK;
        }

        /// <summary>
        /// Builds "name[ row r] failed business rule: " plus the cnddsc text of the constraint,
        /// e.g. ("Invoice", 12, 3) gives "Invoice row 3 failed business rule: " followed by the
        /// description of constraint 12; an r of zero or less omits the row part.
        /// </summary>
        public static string fmtConstraintErrMsg(string strObjName, int nRule, int r)
        {
            string msg = strObjName;

            // build actual message
            if (r > 0)
            {
                msg = msg + " row " + r.ToString();
            }
            msg = msg + " failed business rule: ";

            // get user message
            try
            {
                mbAPIResultset rst = default(mbAPIResultset);
                rst = new mbAPIResultset();
                string strSQL = string.Empty;

                strSQL = "select cnddsc from constr where cnstid = ";
                strSQL = strSQL + nRule.ToString();

                bool skipJobSecurity = true;
                bool skipPayrollSecurity = true;
                rst.openSQL(strSQL, skipJobSecurity, skipPayrollSecurity);

                msg = msg + rst.GetField(1, 1);

                rst = null;

                return msg;
            }
            catch (System.Exception excep)
            {
                // Any failure in the query is logged, and the rule number is appended instead,
                // e.g. "Invoice failed business rule: 12", so the message still identifies the
                // rule.
                Sage.Diagnostics.Log.Exception(excep, "", "");

                // didn't find user message code, return code for notification
                return msg + nRule.ToString();
            }
        }

        /// <summary>
        /// Passes r = 0, so the message never carries a row number.
        /// </summary>
        public static string fmtConstraintErrMsg(string strObjName, int nRule)
        {
            return fmtConstraintErrMsg(strObjName, nRule, 0);
        }

        /// <summary>
        /// Returns true for any id and verb; neither argument is read.
        /// </summary>
        public static bool isConstraintVerb(string nCID, string strVerb)
        {
            return true;
        }

        /// <summary>
        /// Reads columns cnstid, prcond, prbool, dpcond and dpbool of the constraint. For each row,
        /// when the primary condition's outcome equals the expected prbool, the dependent condition
        /// must equal dpbool. Example: prbool "T", primary true, dpcond 7, dpbool "T", condition 7
        /// false gives false.
        /// </summary>
        public static bool checkConstraint(int nConstrID, string strTable, mbAPIDataHandler dh)
        {
            bool res = false;

            bool blnPriCond = false;
            bool blnPriCondTruth = false;
            bool blnDepCondTruth = false;
            string strTruth = string.Empty;

            string strSQL = "select cnstid, prcond, prbool, dpcond, dpbool from constr where " +
                            " cnstid = ";
            int nCond = 0;
            mbAPIResultset rst = new mbAPIResultset();

            bool skipJobSecurity = true;
            bool skipPayrollSecurity = true;
            rst.openSQL(strSQL + nConstrID.ToString(), skipJobSecurity, skipPayrollSecurity);
            // An unknown constraint id counts as satisfied.
            if (rst.RowCount == 0)
            {
                // no such constraint
                res = true;

                rst = null;

                return res;
            }

            int r = 0;
            for (r = 1; r <= rst.RowCount; r++)
            {
                // evaluate primary
                nCond = (int)MBString.Str_Num_Val(rst.GetField(r, 2));
                blnPriCond = evaluateCondition(nCond, strTable, dh);

                strTruth = rst.GetField(1, 3);
                blnPriCondTruth = str2bool(strTruth);

                // If the primary outcome differs from prbool, the row imposes nothing and the loop
                // moves on.
                if (blnPriCond == blnPriCondTruth)
                {
                    // evaluate secondary
                    nCond = (int)MBString.Str_Num_Val(rst.GetField(r, 4));

                    // A dependent condition id of 0 means there is none: the stored dpbool alone
                    // decides, and only "T" passes.
                    if (nCond == 0)
                    {
                        return str2bool(rst.GetField(1, 5));
                    }

                    blnPriCond = evaluateCondition((int)MBString.Str_Num_Val(rst.GetField(r, 4)), strTable, dh);

                    strTruth = rst.GetField(1, 5);
                    blnDepCondTruth = str2bool(strTruth);
                    // The first dependent mismatch fails the whole constraint at once.
                    if (blnPriCond != blnDepCondTruth)
                    {
                        res = false;
                        rst = null;

                        return res;
                    }
                }
            }

            rst = null;

            // Reaching the end without a mismatch means every applicable row held.
            return true;
        }

        public static bool evaluateCondition(int nCondID, string strTable, mbAPIDataHandler dh)
        {
            // Condition id 0 stands for no condition and evaluates to false.
            if (nCondID == 0)
            {
                return false;
            }

            string strSQL = "select condid, pritbl, prifld, priqlf, logopr, trgobj, trgqlf from condtn where condid = ";

            mbAPIResultset rst = new mbAPIResultset();
            bool skipJobSecurity = true;
            bool skipPayrollSecurity = true;

            rst.openSQL(strSQL + nCondID.ToString(), skipJobSecurity, skipPayrollSecurity);
            // Anything other than exactly one matching row evaluates to false.
            if (rst.RowCount != 1)
            {
                // Undefined condition, or more than one with same id!?!? Be safe
                return false;
            }

            string strCondVal0 = string.Empty;
            // Columns 2 to 7 are the primary table, primary field, primary qualifier, operator,
            // target object and target qualifier.
            string strTmp0 = rst.GetField(1, 2);
            string strTmp1 = rst.GetField(1, 3);
            string strTmp2 = rst.GetField(1, 4);
            string strOpr = rst.GetField(1, 5);
            string strTmp3 = rst.GetField(1, 6);
            string strQlf = rst.GetField(1, 7);
            rst = null;

            // The primary operand is "table.field", with the primary qualifier used as the lookup
            // key when the table is neither the current one nor venums.
            string strCondVal = getCondValue(strTmp0 + "." + strTmp1, strTmp2, strTable, dh);

            // The primary qualifier is then read as a condition id, and its result is turned into
            // "T" or "F" so that AND and OR can combine it.
            if (strCondVal == vCONDTN_TBL)
            {
                // condition on the other side of the logical operator
                strCondVal = bool2str(evaluateCondition((int)MBString.Str_Num_Val(strTmp2), strTable, dh));
            }

            // FKDep looks up the target object using the primary value as key and requires that
            // result to equal the target qualifier, e.g. primary "100" reads the target field of
            // the row keyed 100.
            if (strOpr == vOprFKDEP)
            {
                strCondVal0 = getCondValue(strTmp3, strCondVal, strTable, dh);
                return testCondition(strCondVal0, vOprEQ, strQlf);
            }
            else
            {
                // The target qualifier is the key for the target object; a target object without a
                // dot comes back unchanged, so it can be a literal constant.
                strCondVal0 = getCondValue(strTmp3, strQlf, strTable, dh);

                if (strCondVal0 == vCONDTN_TBL)
                {
                    // condition on the other side of the logical operator
                    strCondVal0 = bool2str(evaluateCondition((int)MBString.Str_Num_Val(strQlf), strTable, dh));
                }

                bool testResult = testCondition(strCondVal, strOpr, strCondVal0);

                return testResult;
            }
        }

        /// <summary>
        /// Resolves an operand in this order: empty object gives "", no dot gives the object
        /// itself, condtn gives the marker, the current or a line table reads the handler, venums
        /// lists enum values, and anything else is a keyed query.
        /// </summary>
        public static string getCondValue(string strObj, string strQlf, string strThisTable, mbAPIDataHandler dh)
        {
            string getCondValue = string.Empty;

            string strSQL = string.Empty;
            string strCond = string.Empty;

            string strTable = string.Empty;

            string strField = string.Empty;
            string strVal = string.Empty;
            string strWhere = string.Empty;
            mbAPIResultset rst = null;

            getCondValue = "";

            if (strObj.Length == 0)
            {
                return getCondValue;
            }
            if ((strObj.IndexOf('.') + 1) == 0)
            {
                return strObj;
            }

            // string parsing
            // break up prt1 of condition ex: table1.field1
            strTable = strObj.Substring(0, (strObj.IndexOf('.')));
            // The split is at the first dot, so in "a.b.c" the table is "a" and the field is
            // "b.c".
            strField = strObj.Substring(strObj.IndexOf('.') + 1);

            // value of field of primary table of condition
            if (strTable == vCONDTN_TBL)
            {
                return vCONDTN_TBL;
            }
            else if (strTable == strThisTable || dh.isLineTable(strTable))
            {
                // The qualifier plays no part here; the value comes from the in-memory record, and
                // numeric fields are normalized through Str_Num_Val so equality compares the
                // parsed number's text.
                getCondValue = dh.GetValue(strObj);
                if (mFldLib.isNumType(strObj))
                {
                    getCondValue = MBString.Str_Num_Val(getCondValue).ToString();
                }
                return getCondValue;
            }
            else if (strTable == vENUM_TBL)
            {
                string strEnumVal = string.Empty;

                // Populate a list of values in string form, seperated by \t
                strVal = Sage.VELNENIX.API.mbAPIGlobal.fmtSqlValue(strQlf, vENUM_TBL, strField);

                // Each evalue is followed by a tab, e.g. rows "A" and "B" give "A\tB\t", the list
                // form that in_set searches.
                strSQL = "SELECT evalue FROM venums";

                strWhere = " WHERE enumid = " + strVal;

                rst = new mbAPIResultset();

                bool skipJobSecurity = true;
                bool skipPayrollSecurity = true;

                rst.openSQL(strSQL + strWhere, skipJobSecurity, skipPayrollSecurity);
                for (int r = 1; r <= rst.RowCount; r++)
                {
                    strEnumVal = strEnumVal + rst.GetField(r, 1) + "\t";
                }
                getCondValue = strEnumVal;
                rst = null;

                return getCondValue;
            }
            // Any other table is read from the database, with strQlf as the key value.
            return qryValByKeyVal(strTable, strField, strQlf);
        }

        public static string qryValByKeyVal(string strTable, string strField, string strKeyVal)
        {
            string qryValByKeyVal = string.Empty;

            qryValByKeyVal = "";

            string strSQL = string.Empty;
            string strVal = string.Empty;
            string strWhere = string.Empty;
            string strKeyFld = string.Empty;
            mbAPIResultset rst = null;

            // If any of table, field or key is empty, no query runs and the result is "".
            if (strTable.Length > 0 && strField.Length > 0 && strKeyVal.Length > 0)
            {
                strVal = Sage.VELNENIX.API.mbAPIGlobal.fmtSqlValue(strKeyVal, strTable, strField);

                strSQL = "SELECT " + strField + " FROM " + strTable;

                // Need to get key field for table
                strKeyFld = mFldLib.KeyFieldName(strTable);

                // The WHERE clause uses the table's key field as reported by the field library.
                strWhere = " WHERE " + strKeyFld + " = " + strVal;

                rst = new mbAPIResultset();

                bool skipJobSecurity = true;
                bool skipPayrollSecurity = true;
                rst.openSQL(strSQL + strWhere, skipJobSecurity, skipPayrollSecurity);
                // Only the first column of the first row is used; with no rows the result stays
                // "".
                if (rst.RowCount > 0)
                {
                    qryValByKeyVal = rst.GetField(1, 1);
                }
                rst = null;
            }
            return qryValByKeyVal;
        }

        /// <summary>
        /// = and &lt;&gt; compare the strings exactly; &lt; and &gt; compare Str_Num_Val numbers;
        /// AND and OR treat only "T" as true.
        /// </summary>
        public static bool testCondition(string strPri, string strOpr, string strTarg)
        {
            bool testCondition = false;

            switch (strOpr)
            {
                case vOprEQ:
                    testCondition = (strPri == strTarg);

                    break;
                case vOprNotEQ: // NOT equal
                    testCondition = (!(strPri == strTarg));
                    break;
                case vOprLT: // less than
                    testCondition = (MBString.Str_Num_Val(strPri) < MBString.Str_Num_Val(strTarg));
                    break;
                case vOprGT: // greater than
                    testCondition = (MBString.Str_Num_Val(strPri) > MBString.Str_Num_Val(strTarg));
                    break;
                case vOprAND: // AND
                    testCondition = (str2bool(strPri) && str2bool(strTarg));
                    break;
                case vOprOR: // OR
                    testCondition = (str2bool(strPri) || str2bool(strTarg));
                    break;
                case vOprSET: // In Set
// ReSharper disable RedundantStringFormatCall
                    testCondition = ("\t" + strPri + "\t").IndexOf(string.Format("\t{0}\t", strTarg)) >= 0;
// ReSharper restore RedundantStringFormatCall
                    break;
                // Any other operator, FK and FKDep among them, yields false.
                default:
                    testCondition = false;
                    break;
            }

            return testCondition;
        }

        /// <summary>
        /// Only an exact "T" is true; "t", "True" and "" are false.
        /// </summary>
        public static bool str2bool(string strBool)
        {
            if (strBool == "T")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Produces the same "T"/"F" encoding that str2bool reads, so nested condition results
        /// round-trip.
        /// </summary>
        public static string bool2str(bool b)
        {
            if (b)
            {
                return "T";
            }
            else
            {
                return "F";
            }
        }
    }
}
