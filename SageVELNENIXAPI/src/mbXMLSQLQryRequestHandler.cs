/*
 * Turns the SQL element of a query request into a checked, translated select statement, then runs
 * it and returns the rows as an XML-persisted recordset. load splits the text into tokens.
 * getTableNames maps the FROM tokens into the parallel arrays mTableXmlNames/mTableNames, and
 * translateSQLInput and getAllTableColumns rewrite each field token against those arrays.
 * hasOnlyCheckedWords then rejects any unquoted word that did not come out of that mapping, and
 * the result is kept in mStrSql. execute relies on a successful load: it may rewrite mStrSql when
 * translation set IsOldJobStatusQuery, then builds an ADODB recordset with typed columns and
 * appends its XML to the response node.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlClient;
using System.Data;

using Sage.Diagnostics;
using Sage.VELNENIX.BusinessObjects;
using Sage.VELNENIX.SMBDBHandle;
using Sage.VELNENIX.SMBME;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.Foundation;

using ADODB;

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// This class handles an SQL Query request received by the API. It validates
    /// the Data Integration XML request and converts it into an SQL Select
    /// statement which it sends to SQL Data Engine. The VELNENIX SQL Server DLL 
    /// translates any VELNENIX business object naming entities in the request 
    /// into SQL server naming entities. Results returned 
    /// from the Data Engine are maintained in a recordset that is converted into 
    /// an XML string and returned to the API control layer.
    /// </summary>
    class mbXMLSQLQryRequestHandler
    {
        #region Private and Protected Member Variables

        /// <summary>
        /// Width given to character columns whose defined length is below 1 or unknown, and to
        /// untyped columns.
        /// </summary>
        private const int MAX_RECORDSET_COLUMN_SIZE = 300;
        /// <summary>
        /// Kind codes stored per column in execute's fldMapper: date and time values are converted
        /// to XML form, and empty values of any kind other than COLUMN_OTHER are left unset.
        /// </summary>
        private const int COLUMN_DATE = 1;
        private const int COLUMN_TIME = 2;
        private const int COLUMN_NUMERIC = 3;
        private const int COLUMN_OTHER = 4;

        /// <summary>
        /// Final statement written by load only after every check passes, and read and possibly
        /// rewritten by execute.
        /// </summary>
        private string mStrSql = string.Empty;
        /// <summary>
        /// Parallel arrays: slot j pairs the token written in the FROM clause with the table name
        /// mFldLib.Table returned for it; getTableNames resets both to one empty slot and grows
        /// them together.
        /// </summary>
        private string[] mTableXmlNames = new string[1];
        private string[] mTableNames = new string[1];
        private XmlNode mQHNode;
        /// <summary>
        /// Both are fetched from mbAPIGlobal once per handler instance and reused by every later
        /// access check.
        /// </summary>
        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        private mbAPISessionData mSession = mbAPIGlobal.GetSession();
        // XNET100BUG:
        // This flag indictes if we are dealing with the old style JobStatus query which was 
        // defined with SQL statements which compare JobStatus = Some_Value. The
        // new style query is of the form SQL_Statement="....foo where actrec.status = foo"
        // and results in a value of the actrec field's foreign key, rather than the intended
        // status value from jobsts.sysjob field. When we detect this, we query for the 
        // JobStatus Field from ActRec and decode it.
        private bool IsOldJobStatusQuery = false;

        #endregion

        /// <summary>
        /// Creates an mbAPIGlobal before the type is first used; the instance is not stored, so
        /// only what its constructor does matters.
        /// </summary>
        static mbXMLSQLQryRequestHandler()
        {
            new mbAPIGlobal();
        }

        #region Setting and Getting Node

        public void setQNode(XmlNode node)
        {
            // Only the first non-null node is kept; later calls are ignored, while a null argument
            // leaves the slot open for a later call.
            if (mQHNode == null)
            {
                mQHNode = node;
            }
        }

        public XmlNode getQNode()
        {
            return mQHNode;
        }

        #endregion

        #region Parse SQL Statement

        /// <summary>
        /// Parses out the table names for comparison with the table definition file.
        /// </summary>
        /// <param name="sqlTokens">The sql tokens.</param>
        /// <param name="fromPos">From pos.</param>
        /// <param name="wherePos">Where pos.</param>
        /// <returns>The error code or 0 for success</returns>
        private int getTableNames(string[] sqlTokens, int fromPos, int wherePos)
        {
            // Besides filling the table arrays, the method overwrites each recognised FROM token
            // in sqlTokens with its table name, so the statement load rebuilds names real tables.
            int nRetVal = 0;
            nRetVal = 0;
            bool blnNameFound = false;
            string strCurrTkn = string.Empty;
            string strCurrName = string.Empty;

            if (fromPos == -1)
            {
                return 0;
            }

            // With no WHERE token (-1) the scan runs to the last token. Example: tokens
            // select,a,from,cust,",",ord,where,... give fromPos 2 and wherePos 6, so indexes 3 to
            // 5 are read.
            if (wherePos < fromPos)
            {
                wherePos = sqlTokens.GetUpperBound(0) + 1;
            }

            this.mTableXmlNames = new string[1];
            this.mTableNames = new string[1];

            int nCurrCount = 0;
            // do an alias lookup
            for (int lngIndex = (fromPos + 1); lngIndex <= (wherePos - 1); lngIndex++)
            {
                strCurrTkn = sqlTokens[lngIndex];
                if (strCurrTkn != "")
                {
                    //if "INNER" or "LEFT" or ",". We cannot support it.
                    if (string.Compare(strCurrTkn.ToLower(), "inner") == 0 || string.Compare(strCurrTkn.ToLower(), "left") == 0 || string.Compare(strCurrTkn.ToLower(), "join") == 0)
                    {
                        return 12604;
                    }
                    if (string.Compare(strCurrTkn.ToLower(), ",") != 0)
                    {
                        // An empty result means the token is not a known table and it is skipped
                        // without error; only finding no table at all fails.
                        strCurrName = this.mFldLib.Table(strCurrTkn);
                        if (strCurrName != "")
                        {
                            blnNameFound = false;
                            // Case-insensitive duplicate check, so "cust , cust" keeps one entry
                            // and leaves the second token as written.
                            for (int intIndex = 0; intIndex <= (nCurrCount - 1); intIndex++)
                            {
                                if (string.Compare(strCurrName.ToLower(), this.mTableNames[intIndex].ToLower()) == 0)
                                {
                                    blnNameFound = true;
                                    break;
                                }

                            }

                            if (blnNameFound == false)
                            {

                                // Each new table grows both arrays by one and copies the old
                                // entries; the first table lands in slot 0 of the fresh one-slot
                                // arrays.
                                string[] MTableXmlNamesTmp = new string[nCurrCount + 1];
                                if (this.mTableXmlNames != null)
                                {
                                    Array.Copy(this.mTableXmlNames, MTableXmlNamesTmp, Math.Min(this.mTableXmlNames.Length, MTableXmlNamesTmp.Length));
                                }
                                this.mTableXmlNames = MTableXmlNamesTmp;

                                string[] MTableNamesTmp = new string[nCurrCount + 1];
                                if (this.mTableNames != null)
                                {
                                    Array.Copy(this.mTableNames, MTableNamesTmp, Math.Min(this.mTableNames.Length, MTableNamesTmp.Length));
                                }
                                this.mTableNames = MTableNamesTmp;

                                this.mTableXmlNames[nCurrCount] = strCurrTkn;
                                this.mTableNames[nCurrCount] = strCurrName;
                                sqlTokens[lngIndex] = strCurrName;
                                nCurrCount++;
                            }
                        }
                    }
                }
            }
            // 12604 when the FROM clause held no recognised table.
            if (nCurrCount == 0)
            {
                nRetVal = 12604;
            }

            return nRetVal;
        }

        /// <summary>
        /// Resolves one select or where token to a table and/or column through the ref arguments;
        /// nRetVal is never changed, so the return value is 0 on every path.
        /// </summary>
        private int translateSQLInput
            (
                            string inpXmlName,
                            ref string translatedColName, ref string translatedTableName
            )
        {

            int i;
            int nRetVal = 0;
            nRetVal = 0;

            translatedColName = "";
            translatedTableName = "";

            // first, do a quick lookup in the existing look up list of tables
            int nUpperBound = mTableXmlNames.GetUpperBound(0);
            // A token equal to a FROM-clause name yields only the table name, with an empty
            // column; load then puts the table name in place of the token.
            for (int j = 0; j <= (nUpperBound); j++)
            {
                if (string.Compare(inpXmlName.ToLower(), this.mTableXmlNames[j].ToLower()) == 0)
                {
                    translatedTableName = this.mTableNames[j];
                    return nRetVal;
                }
            }

            // i is the 1-based position after the first dot, or 0 when the token has no dot.
            i = inpXmlName.IndexOf('.') + 1;
            // With two or more tables an undotted token cannot be placed, so both outputs stay
            // empty and the token is left as written.
            if (i == 0 && nUpperBound > 0)
            {
                return nRetVal;
            }

            string strtableName = string.Empty;
            string strFldName = string.Empty;

            if (i == 0)
            {
                // Single table and no dot: the field is looked up in table 0, e.g. "name" in
                // "select name from cust".
                strtableName = this.mTableNames[0];
                strFldName = inpXmlName;
            }
            else
            {
                // Dotted form: the part before the first dot must match a FROM token and the field
                // is the rest. Example "cust.name": i = 5, prefix "cust", field Substring(9 - 4) =
                // "name".
                strtableName = inpXmlName.Substring(0, Math.Min(inpXmlName.Length, (i - 1)));
                strFldName = "";

                for (int j = 0; j <= nUpperBound; j++)
                {
                    if (string.Compare(strtableName.ToLower(), this.mTableXmlNames[j].ToLower()) == 0)
                    {
                        strtableName = this.mTableNames[j];
                        strFldName = inpXmlName.Substring(inpXmlName.Length - Math.Min(inpXmlName.Length, (inpXmlName.Length - i)));
                        break;
                    }
                }
                // Prefix matches no FROM token: both outputs stay empty.
                if (strFldName == "")
                {
                    return nRetVal;
                }


            }

            // A JobStatus field is queried as jobstatusref, and the flag tells execute to rewrite
            // the where clause and decode the returned value.
            if (strFldName.ToLower() == "jobstatus")
            {
                IsOldJobStatusQuery = true;
                strFldName = "jobstatusref";
            }

            // An empty lookup means an unknown field; both outputs then stay empty and the token
            // is left as written.
            translatedColName = this.mFldLib.field(strFldName, strtableName);

            if (translatedColName != "")
            {
                translatedTableName = strtableName;
                // Only dotted input comes back table-qualified; undotted input stays a bare column
                // name.
                if (i != 0)
                {
                    translatedColName = translatedTableName + "." + translatedColName;
                }
            }

            return nRetVal;
        }

        /// <summary>
        /// Same name resolution as translateSQLInput but returns the qualifier and column joined:
        /// with one table the dotted prefix is not compared and table 0 is used, with several
        /// tables a matching prefix is required.
        /// </summary>
        private int translateSQLInputToColumnNames
            (
                string inpXmlName,
                ref string translatedColName, ref string translatedTableName
            )
        {
            int nRetVal = 0;
            nRetVal = 0;
            translatedColName = "";
            translatedTableName = "";
            if (inpXmlName == "")
            {
                return nRetVal;
            }

            string strFldName = string.Empty;
            string strtableName = string.Empty;
            string strTableAliasName = string.Empty;
            string strFullFldName = string.Empty;
            //
            int i = inpXmlName.IndexOf('.') + 1;
            // Upper bound 0 means the FROM clause named exactly one table.
            if (mTableXmlNames.GetUpperBound(0) == 0)
            {
                translatedTableName = this.mTableNames[0];

                if (i == 0)//only one table, no alias name
                {
                    strTableAliasName = "";//No Alias name.
                    strFldName = inpXmlName;
                }
                else
                {
                    strTableAliasName = translatedTableName + ".";
                    // Everything after the first dot; e.g. "c.name" gives "name" and the qualifier
                    // becomes the table name plus ".".
                    strFldName = inpXmlName.Substring(inpXmlName.Length - Math.Min(inpXmlName.Length, (inpXmlName.Length - i)));
                }
            }
            else//More than one table, alias is must
            {

                if (i == 0)//no alias
                {
                    return nRetVal;
                }

                strtableName = inpXmlName.Substring(0, Math.Min(inpXmlName.Length, (i - 1)));
                strFldName = inpXmlName.Substring(inpXmlName.Length - Math.Min(inpXmlName.Length, (inpXmlName.Length - i)));

                for (int j = 0; j <= this.mTableXmlNames.GetUpperBound(0); j++)
                {
                    if (string.Compare(this.mTableXmlNames[j].ToLower(), strtableName.ToLower()) == 0)
                    {
                        translatedTableName = this.mTableNames[j];
                        break;
                    }
                }

                // Prefix matches no FROM token: both outputs stay empty.
                if (translatedTableName == "")
                {
                    return nRetVal;
                }

                strTableAliasName = translatedTableName + ".";


            }
            // With one table and no dot the result is the bare field from mFldLib.field; otherwise
            // it is "table." followed by it.
            translatedColName = strTableAliasName + this.mFldLib.field(strFldName, translatedTableName);
            return nRetVal;
        }
        #endregion

        #region New (Load, Execute, Validate) Methods

        /// <summary>
        /// This method reads the SQL statement from the XML request, checks table and
        /// field access, translates the business object names into SQL Server names
        /// and keeps the resulting statement for execution.
        /// </summary>
        /// <param name="nodeCurrent">XML node containing the request</param>
        /// <param name="errHandler">Handler of errors encountered in execution.</param>
        /// <returns>The error code or 0 for success</returns>
        public int load(XmlNode nodeCurrent, mbAPIErrorHandler errHandler)
        {
            int nRetVal = 0;

            XmlElement nodeSQL = null;
            bool blnHasAccess = false;

            try 
            {
                // Missing SQL child gives 12601 before any parsing.
                nodeSQL = (XmlElement) nodeCurrent.SelectSingleNode("./SQL");

                if (nodeSQL == null)
                {
                    nRetVal = 12601;
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }

                string[] sqlTokens = null;
                string strTemp = string.Empty;
                string strFirstClause = string.Empty;
                string strSecondClause = string.Empty;
                string tblNamePart = string.Empty;
                int intFromPos = 0;
                int intWherePos = 0;
                int intIndex = 0;
                int intTokenIndex = 0;

                // convert entire input to one long string without \r and \n and \t
                strTemp = nodeSQL.InnerText;
                if (strTemp == "")
                {
                    nRetVal = 12601;
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }

                // IndexOf plus one gives a 1-based position, so 0 means absent; the keyword must
                // have a space on each side.
                intFromPos = strTemp.ToLower().IndexOf(" from ") + 1;
                if (intFromPos == 0)
                {
                    nRetVal = 12604;
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }

                intWherePos = strTemp.ToLower().IndexOf(" where ") + 1;
                if (intWherePos == 0)
                {
                    strFirstClause = strTemp;
                    strSecondClause = "";
                }
                else
                {
                    // Splits at the space before WHERE. Example "select a,b from t where x=1": "
                    // where " is at index 17, so intWherePos is 18, the first clause "select a,b
                    // from t " and the second "where x=1".
                    strFirstClause = strTemp.Substring(0, Math.Min(strTemp.Length, intWherePos));
                    strSecondClause = strTemp.Substring(
                                strTemp.Length - Math.Min(strTemp.Length,
                                        (strTemp.Length - intWherePos)));


                    // WHERE appearing before FROM is refused with 12604.
                    if (intWherePos < intFromPos)
                    {
                        nRetVal = 12604;
                        errHandler.SetError(nRetVal);
                        return nRetVal;
                    }
                }
                // cannot use tokenize as some strings might have
                // a space inside (ex "foo yahoo"). So, add spaces 
                // as delimiters at reqd places.
                strTemp = strFirstClause.Replace(",", " , ") + strSecondClause;
                // Commas are padded only in the first clause, so commas inside where literals stay
                // intact. "!=" becomes "<>" before "=" is padded, otherwise it would split into "!
                // = "; "<=" and ">=" are split here and rejoined by the replace after the loop.
                strTemp = strTemp.Replace("!=", "<>");
                strTemp = strTemp.Replace("=", " = ");

                // Splitting on single spaces leaves empty tokens for runs of spaces; the later
                // loops skip them but still write a space for each.
                sqlTokens = strTemp.Split(' ');

                // check if the first token is SELECT
                if (string.Compare(sqlTokens[0].ToLower(), "select") != 0)
                {
                    // A leading space makes token 0 empty and is refused here too.
                    nRetVal = 12602;
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }

                string strCurrTkn = string.Empty;
                string lastTblNamePart = string.Empty;
                // intFromPos now becomes the FROM token index, -1 if none; getTableNames then
                // returns 0 without collecting tables.
                intFromPos = -1;

                for (int i = 0; i <= (sqlTokens.GetUpperBound(0)); i++)
                {
                    if (string.Compare(sqlTokens[i].ToUpper(), "FROM") == 0)
                    {
                        intFromPos = i;
                        break;
                    }
                }


                // The WHERE token is searched from the FROM token onward, so a "where" inside the
                // select list is not taken.
                int intWhereTokenPos = -1;
                if (intWherePos != 0)
                {
                    for (int i = intFromPos; i <= (sqlTokens.GetUpperBound(0)); i++)
                    {
                        if (string.Compare(sqlTokens[i].ToUpper(), "WHERE") == 0)
                        {
                            intWhereTokenPos = i;
                            break;
                        }
                    }
                }

                // This also rewrites FROM tokens in sqlTokens to table names.
                nRetVal = getTableNames(sqlTokens, intFromPos, intWhereTokenPos);
                if (nRetVal != 0)
                {
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }

                // Check table access permissions
                for (int i = 0; i <= mTableXmlNames.GetUpperBound(0); i++)
                {
                    // Query permission per FROM table; the first denied one stops with 12801
                    // naming the token as written.
                    blnHasAccess = mbAPIGlobal.hasObjAccess(mSession, mTableXmlNames[i], "Qry");
                    if (!blnHasAccess)
                    {
                        nRetVal = 12801;
                        errHandler.SetError(nRetVal, this.mTableXmlNames[i]);
                        return nRetVal;
                    }
                }

                strTemp = sqlTokens[0] + " ";
                strCurrTkn = string.Empty;
                string tempFldName = string.Empty;
                bool newString = false;
                // Seeded with the lowercased table names so the rewritten FROM clause passes the
                // final word check; each translated token adds its words below.
                List<string> checkedNames = new List<string>(Array.ConvertAll(mTableNames, t => t.ToLower()));
                bool whereClause = false;

                whereClause = false;
                intTokenIndex = 0;

                bool flagCount = true;
                flagCount = true;
                // Rebuilds the statement from token 1, appending every token, translated or not,
                // with a trailing space.
                for (intIndex = 1; intIndex <= sqlTokens.GetUpperBound(0); intIndex++)
                {
                    if (sqlTokens[intIndex].Trim() != "")
                    {
                        // A double-quoted literal spanning tokens is copied untouched from the
                        // token starting with a quote to the one ending with one, e.g. "\"foo"
                        // then "yahoo\""; a one-token literal opens and closes on the same token.
                        // Single quotes are not tracked here.
                        if (sqlTokens[intIndex].Substring(0, Math.Min(sqlTokens[intIndex].Length, 1)) == "\"")
                        {
                            newString = true;
                        }
                        if (newString == true)
                        {
                            if (sqlTokens[intIndex].Substring(sqlTokens[intIndex].Length - Math.Min(sqlTokens[intIndex].Length, 1)) == "\"")
                            {
                                newString = false;
                            }
                        }
                        else
                        {

                            strCurrTkn = sqlTokens[intIndex];
                            // flagCount records that a comma was the last non-empty token: it
                            // starts true, so a leading comma or two commas in a row fail with
                            // 12604.
                            if (string.Compare(strCurrTkn.ToLower(), ",".ToLower()) != 0)
                            {
                                flagCount = false;
                                if (string.Compare(strCurrTkn.Substring(strCurrTkn.Length - Math.Min(strCurrTkn.Length, 1)).ToLower(), "*".ToLower()) == 0)
                                {
                                    // Expands a star token into a column list; when that fails
                                    // colNames is empty, the star stays in the text and the final
                                    // word check refuses it.
                                    nRetVal = getAllTableColumns(ref strCurrTkn, ref tempFldName);
                                }
                                else
                                {
                                    // tblNamePart receives the resolved table and tempFldName the
                                    // column, possibly table-qualified.
                                    nRetVal = translateSQLInput(strCurrTkn, ref tempFldName, ref tblNamePart);// Sets tempFldName

                                    if (nRetVal != 0)
                                    {
                                        errHandler.SetError(nRetVal, strCurrTkn);
                                        return nRetVal;
                                    }


                                    // A bare table-name token is replaced by the table name.
                                    if (tempFldName == "")
                                    {
                                        if (tblNamePart != "")
                                        {
                                            tempFldName = tblNamePart;
                                        }
                                    }
                                    else
                                    {
                                        // An undotted column gets its table prefix for the field
                                        // permission check; a dotted one already carries it.
                                        if ((tempFldName.IndexOf('.') + 1) == 0)
                                        {
                                            blnHasAccess = mbAPIGlobal.hasFldAccessWithDotName(mbAPIGlobal.GetSession(), tblNamePart + "." + tempFldName, "Qry");
                                        }
                                        else
                                        {
                                            blnHasAccess = mbAPIGlobal.hasFldAccessWithDotName(mbAPIGlobal.GetSession(), tempFldName, "Qry");
                                        }
                                        if (!blnHasAccess)
                                        {
                                            nRetVal = 12803;
                                            errHandler.SetError(nRetVal, lastTblNamePart + "." + strCurrTkn);
                                            return nRetVal;
                                        }
                                    }
                                    // The WHERE token itself resolves to nothing; from there on
                                    // whereClause stays true.
                                    if ((whereClause == false) && (intIndex > intFromPos))
                                    {
                                        if (string.Compare(strCurrTkn.ToUpper(), "WHERE") == 0)
                                        {
                                            whereClause = true;
                                        }
                                    }
                                    //where clause exits and the comparison parameter is date then parse \" characters and squiggles
                                    if (whereClause && tempFldName != "")
                                    {
                                        // For a date column in the where clause, the second
                                        // non-empty token after it is taken as the literal (the
                                        // first is the operator), e.g. t.dt = "yyyy-mm-dd", and is
                                        // converted before being appended.
                                        if (mFldLib.isDateType((tempFldName.IndexOf('.') + 1) == 0 ? tblNamePart + "." + tempFldName : tempFldName) == true)
                                        {
                                            intTokenIndex = 0;
                                            for (int i = intIndex + 1; i <= (sqlTokens.GetUpperBound(0)); i++)
                                            {
                                                if (sqlTokens[i] != "")
                                                {
                                                    intTokenIndex++;
                                                    if (intTokenIndex == 2)
                                                    {
                                                        sqlTokens[i] = convertLiteralDateInput(sqlTokens[i]);
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                    }
                                }
                                // The translated text replaces the token, and each identifier in
                                // it, lowercased and with dots kept, e.g. "cust.name", becomes a
                                // word allowed by hasOnlyCheckedWords.
                                if (tempFldName != "")
                                {
                                    sqlTokens[intIndex] = tempFldName;
                                    foreach (System.Text.RegularExpressions.Match word in System.Text.RegularExpressions.Regex.Matches(tempFldName.ToLower(), @"[a-z_][a-z0-9_.$]*"))
                                    {
                                        checkedNames.Add(word.Value);
                                    }
                                }
                            }
                            else
                            {
                                // Comma right after another comma, or before any column, is
                                // refused; otherwise the comma is accepted and the flag set for
                                // the next token.
                                if (flagCount == true)
                                {
                                    nRetVal = 12604;
                                    errHandler.SetError(nRetVal);
                                    return nRetVal;
                                }
                                else
                                {
                                    flagCount = true;
                                }
                            }
                        }
                    }
                    strTemp += sqlTokens[intIndex] + " ";
                }

                // Undoes the padding added before splitting, so "a , b" and "x = 1" go to the
                // database as "a,b" and "x=1".
                strTemp = strTemp.Replace(" = ", "=");
                strTemp = strTemp.Replace(" , ", ",");
                // Only the names checked above, numbers and plain SQL words may reach the database
                // outside quoted literals.
                if (!hasOnlyCheckedWords(strTemp, checkedNames))
                {
                    nRetVal = 12604;
                    errHandler.SetError(nRetVal);
                    return nRetVal;
                }
                mStrSql = strTemp;

                return (nRetVal);
            }
            catch (Exception expError)
            {
                // Any exception while parsing, including index errors from malformed tokens, gives
                // 12604 with the internal error text.
                Log.Exception(expError, "", "");
                nRetVal = 12604;
                string strErr = mod_log.GetInternalErrorMessage(expError);
                errHandler.SetError(nRetVal, strErr);
                return nRetVal;
            }
        }


        /// <summary>
        /// we have " in inner text of sql we need to parse it and then convert 
        /// </summary>
        /// <param name="inpStr"></param>
        /// <returns></returns>
        private string convertLiteralDateInput(string inpStr)
        {
            string outStr = string.Empty;
            int chrIndex = 0;

            // chrIndex is the 1-based position where the date would start: 2 after a leading
            // quote, 1 otherwise.
            if (inpStr[0].ToString() == "\"")
            {
                chrIndex = 2;
            }
            else
            {
                chrIndex = 1;
            }

            // Example "\"yyyy-mm-dd\"": chrIndex 2, dashes found at indexes 5 and 8, the ten
            // characters from index 1 go through fmtXMLDate2MBDate and the leading and trailing
            // characters are kept around the result. A token too short for these positions throws,
            // which load reports as 12604.
            if (inpStr[chrIndex + 3].ToString() == "-")
            {
                if (inpStr[chrIndex + 6].ToString() == "-")
                {

                    outStr = inpStr.Substring(0, Math.Min(inpStr.Length, chrIndex - 1))
                      + mbAPIGlobal.fmtXMLDate2MBDate(inpStr.Substring(chrIndex - 1, 10))
                      + inpStr.Substring(inpStr.Length - Math.Min(inpStr.Length, (inpStr.Length - 10 - (chrIndex - 1))));
                }
                else
                {
                    outStr = inpStr;
                }

            }
            else
            {
                outStr = inpStr;
            }

            // Every double quote becomes '#', whether or not the date was converted.
            if (outStr != "")
            {
                outStr = outStr.Replace("\"", "#");
            }

            return outStr;
        }

        /// <summary>
        /// This method runs the specific business object Query and appends the response
        /// to the Response message.
        /// </summary>
        /// <param name="nodeResp">Xml element containing the response to be returned.</param>
        /// <param name="errHandler">The errHandler.</param>
        /// <returns>The error code or 0 for success</returns>
        public int execute(XmlElement nodeResp, mbAPIErrorHandler errHandler)
        {

            int nRetVal = 0;

            try
            {

                mbAPIResultset objRS = null;
                int i = 0;

                nRetVal = 0;

                // XNET100BUG:
                // If its the old style jobstatus query, old implemenation performed a table join on actrec and jobsts 
                // by status, whereas this was compiled into a foreign key relationship so JobSts.Status is a useless field.
                // Thus, the only means of comparing the jobstatus in currently is to join actrec with jobstsref, and
                // then join jobstsref to jobsts by sysjob. So we add a join clause to the original statement.
                if (IsOldJobStatusQuery && mStrSql.ToLower().Contains(" where "))
                {
                    // Every lowercase "status" after the first "where" becomes jobsts.sysjob, and
                    // everything from "from actrec" up to that where is replaced by a fixed FROM
                    // clause joining actrec to jobsts on recnum. If "from actrec" is absent the
                    // Substring call throws and the outer catch returns 12604.
                    var fromActRecIndx = mStrSql.ToLower().IndexOf("from actrec");
                    var whereIndex = mStrSql.ToLower().IndexOf("where");
                    var jobStatusIndex = mStrSql.Substring(whereIndex).ToLower().IndexOf("status");
                    if (jobStatusIndex > -1)
                    {
                        var subStr = mStrSql.Substring(whereIndex);
                        subStr = subStr.Replace("status", "jobsts.sysjob");
                        mStrSql = mStrSql.Substring(0, fromActRecIndx) + "from actrec,jobsts,actrec inner join jobsts on actrec.status = jobsts.recnum " + subStr;
                    }
                }

                objRS = new mbAPIResultset();
                objRS.openSQL(mStrSql);

                // Collects distinct six-character column name prefixes, e.g. "actrec" from
                // "actrec.status"; more than one means columns from several tables.
                List<string> distinctColumns = new List<string>();
                for (int col = 1; col <= objRS.FieldCount; col++)
                {
                    string colName = objRS.getFieldName(col).Trim();

                    if (distinctColumns.Contains(colName.Substring(0, 6)) == false)
                    {
                        distinctColumns.Add(colName.Substring(0, 6));
                    }
                }

                bool multipleTables = true;
                multipleTables = (distinctColumns.Count > 1);

                string fieldName = string.Empty;
                int maxSize = 0;
                int currentSize = 0;
                string fieldValue = string.Empty;
                bool upperLimitExceeded = false;

                bool recordsExported = false;
                recordsExported = true;
                upperLimitExceeded = false;

                ADODB.Stream ADOStreamObject = null;
                System.Xml.XmlDocument loader = null;

                // At most two passes: build the recordset, save it as XML and parse it. If the
                // first parse fails, recordsExported turns false and the recordset is rebuilt with
                // every value passed through fixStringData; a second failure breaks out with
                // loader holding no document.
                while (true)
                {
                    ADODB.Recordset objADORS = new ADODB.RecordsetClass();
                    //Create the recordset and add the fields

                    ADODB.DataTypeEnum fldType = ADODB.DataTypeEnum.adChar;
                    byte fldNumericScale = 0;

                    // i holds the column count for the row loop below.
                    i = objRS.FieldCount;

                    string tmpFldName = string.Empty;
                    string tmpTableHead = string.Empty;
                    int[] fldMapper;

                    // Indexed 1 to FieldCount like the result set; slot 0 is unused.
                    fldMapper = new int[(objRS.FieldCount + 1)];

                    for (int colNum = 1; colNum <= objRS.FieldCount; colNum++)
                    {
                        fieldName = objRS.getFieldName(colNum).Trim();

                        if (multipleTables)
                        {
                            // With several tables, each XML column name starts with the object
                            // name for the six-character table prefix followed by "_".
                            tmpTableHead = mFldLib.getObjNameByTable(fieldName.Substring(0, Math.Min(fieldName.Length, 6)), "") + "_";
                        }
                        else
                        {
                            tmpTableHead = string.Empty;
                        }

                        fldMapper[colNum] = COLUMN_OTHER;

                        // The table-name check only runs for names ending in "_idnum", so a name
                        // without a dot never reaches that Substring.
                        bool IsUdfIdNumField = fieldName.ToLower().EndsWith("_idnum") && MiddleMan.IsUDFTableName(fieldName.Substring(0, fieldName.IndexOf(".")));

                        if (mFldLib.isMemoType(fieldName))
                        {
                            // A memo column is as wide as its longest value over all rows, and at
                            // least 1.
                            maxSize = 1;

                            for (int rowNum = 1; rowNum <= objRS.RowCount; rowNum++)
                            {
                                currentSize = objRS.GetField(rowNum, colNum).Length;
                                if (currentSize > maxSize)
                                {
                                    maxSize = currentSize;
                                }
                            }
                            fldType = ADODB.DataTypeEnum.adChar;

                        }
                        else if (mFldLib.isNumType(fieldName))
                        {
                            // Numeric columns become decimals with the field's decimal count as
                            // scale and size 8.
                            fldNumericScale = Convert.ToByte(mFldLib.DecimalChars(fieldName));

                            if (fldNumericScale < 0)
                            {
                                fldNumericScale = 0;
                            }

                            fldType = ADODB.DataTypeEnum.adDecimal;
                            maxSize = 8;
                            fldMapper[colNum] = COLUMN_NUMERIC;
                        }
                        else if (mFldLib.isDateType(fieldName))
                        {
                            // Dates and times are 10 wide and marked for conversion to XML format
                            // when rows are filled.
                            fldMapper[colNum] = COLUMN_DATE;
                            maxSize = 10;
                            fldType = ADODB.DataTypeEnum.adDBDate;
                        }
                        else if ((mFldLib.isTimeType(fieldName)))
                        {
                            fldMapper[colNum] = COLUMN_TIME;
                            maxSize = 10;
                            fldType = ADODB.DataTypeEnum.adDBTime;
                        }
                        else
                        {
                            fldType = ADODB.DataTypeEnum.adChar;

                            if (mFldLib.isStringType(fieldName))
                            {
                                // Strings use the defined length, falling back to
                                // MAX_RECORDSET_COLUMN_SIZE when it is below 1.
                                maxSize = mFldLib.length(fieldName);

                                if (maxSize < 1)
                                {
                                    maxSize = MAX_RECORDSET_COLUMN_SIZE;
                                }
                            }
                            else if (IsUdfIdNumField)
                            {
                                maxSize = 36; //just needs to be large enough to hold a Guid string
                            }
                            else
                            {
                                maxSize = MAX_RECORDSET_COLUMN_SIZE;
                            }

                        }

                        // XML column names: UDF id columns become "_IdNum", the decoded job status
                        // column becomes "JobStatus", and the rest use the field's XML tag, each
                        // after tmpTableHead.
                        if (IsUdfIdNumField)
                        {
                            fieldName = tmpTableHead + "_IdNum";
                        }
                        else if(this.IsOldJobStatusQuery && fieldName.ToLower() == "actrec.status")
                        {
                            fieldName = tmpTableHead + "JobStatus";
                        }
                        else
                        {
                            fieldName = tmpTableHead + mFldLib.XmlTag(fieldName.Trim());
                        }

                        try
                        {
                            objADORS.Fields.Append(fieldName, fldType, maxSize, ADODB.FieldAttributeEnum.adFldIsNullable, Type.Missing);
                            objADORS.Fields[(colNum - 1)].NumericScale = fldNumericScale;
                        }
                        catch (Exception expError)
                        {
                            Log.Exception(expError, "", "");
                            // When Append fails, e.g. on a duplicate name, the column is added
                            // again with "_" and its number appended, so "Name" at column 3
                            // becomes "Name_3"; the numeric scale is not set on this path.
                            objADORS.Fields.Append(fieldName + "_" + colNum.ToString().Trim(), fldType, maxSize, ADODB.FieldAttributeEnum.adFldIsNullable, Type.Missing);
                        }

                    }

                    // Opened without a source or connection, so rows are added only in memory.
                    objADORS.Open(Type.Missing, Type.Missing, ADODB.CursorTypeEnum.adOpenDynamic, ADODB.LockTypeEnum.adLockUnspecified, 0);

                    //Now start populating the recordset
                    for (int rowNum = 1; rowNum <= objRS.RowCount; rowNum++)
                    {
                        objADORS.AddNew(Type.Missing, Type.Missing);

                        for (int colNum = 1; colNum <= i; colNum++)
                        {
                            //This may need to be converted back to the MB type date and
                            //time from the SQL type date and time
                            fieldValue = objRS.GetField(rowNum, colNum);

                            // Set only on the retry pass, after the first XML parse failed.
                            if (upperLimitExceeded)
                            {
                                fieldValue = mbAPIGlobal.fixStringData(fieldValue);
                            }

                            // Date and time values are converted to XML format; an empty date,
                            // time or numeric value leaves that field null.
                            if (fldMapper[colNum] != COLUMN_OTHER)
                            {
                                if (fldMapper[colNum] == COLUMN_DATE)
                                {
                                    fieldValue = mbAPIGlobal.fmtMBDate2XMLDate(fieldValue);
                                }
                                else if (fldMapper[colNum] == COLUMN_TIME)
                                {
                                    fieldValue = mbAPIGlobal.fmtMBTime2XMLTime(fieldValue);
                                }
                                if (fieldValue == "")
                                {
                                    continue;
                                }

                            }

                            try 
                            {
                                // XNET100BUG handling the jobstatus from actrec
                                if (IsOldJobStatusQuery)
                                {
                                    // The job status column holds a jobsts record number; it is
                                    // replaced by that row's sysjob looked up through recnum and
                                    // passed through Str_Num_Val.
                                    var crntFldName = objRS.getFieldName(colNum);
                                    if (crntFldName.ToLower() == "actrec.status")
                                    {
                                        objADORS.Fields[(colNum - 1)].Value = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "jobsts", "sysjob", fieldValue, "recnum")).ToString();
                                    }
                                    else
                                    {
                                        objADORS.Fields[(colNum - 1)].Value = fieldValue;
                                    }
                                }
                                else
                                {
                                    objADORS.Fields[(colNum - 1)].Value = fieldValue;
                                }
                            } 
                            catch(Exception expError)
                            {
                                // A value that cannot be stored is logged and that field left
                                // unset; the row continues.
                                Log.Exception(expError, "", "");
                            }
                        }
                    }

                    //Save and convert the recordset into a string variable
                    if (ADOStreamObject != null)
                    {
                        // The stream from a failed first pass is closed before a new one is made.
                        ADOStreamObject.Close();
                    }
                    ADOStreamObject = new ADODB.StreamClass();
                    // Persists the recordset as XML into the stream, then the whole stream is read
                    // back as text.
                    objADORS.Save(ADOStreamObject, ADODB.PersistFormatEnum.adPersistXML);


                    string ADOStreamContents;
                    ADOStreamContents = ADOStreamObject.ReadText(ADOStreamObject.Size);
                    objADORS.Close();
                    //Load it into an XML document
                    loader = new System.Xml.XmlDocument();

                    try
                    {
                        // Set before parsing so that a retry pass, reached only when this parse
                        // fails, cleans the values.
                        upperLimitExceeded = true;
                        loader.PreserveWhitespace = true;
                        loader.LoadXml(ADOStreamContents);
                        break;

                    }
                    catch (Exception expError)
                    {
                        Log.Exception(expError, "", "");

                        // Only the first failure triggers a rebuild.
                        if (recordsExported)
                        {
                            recordsExported = false;
                            continue;
                        }

                        break;
                    }

                }
                
                ADOStreamObject.Close();

                // Imports the persisted recordset's root element into the response document and
                // appends it.
                nodeResp.AppendChild(nodeResp.OwnerDocument.ImportNode(loader.DocumentElement, true));

                loader = null;

                return (nRetVal);
            }
            catch (Exception expError)
            {
                // Any failure while running or formatting gives 12604 without a message text.
                Log.Exception(expError, "", "");
                nRetVal = 12604;
                errHandler.SetError(nRetVal);
                return nRetVal;
            }

        }

        /// <summary>
        /// This method validates the output of the SQL Query. No output is validated for
        /// inclusion in the XML response message.
        /// </summary>
        /// <param name="errHandler">The errHandler.</param>
        /// <returns>Returns: 0</returns>
        public int validate(mbAPIErrorHandler errHandler)
        {
            return 0;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The only SQL keywords allowed unquoted; others such as "union", "group" or "top" fail
        /// the check.
        /// </summary>
        private static readonly string[] mSqlWords = { "select", "distinct", "from", "where", "and", "or", "not", "like", "in", "is", "null", "between", "order", "by", "asc", "desc" };

        /// <summary>
        /// Reads the statement as the database does: a quoted literal (where a doubled quote stays
        /// inside) is skipped and a number passes; any other word must be one of checkedNames or
        /// mSqlWords; a statement separator, bracket, comment or a star left untranslated fails it.
        /// </summary>
        private bool hasOnlyCheckedWords(string sql, List<string> checkedNames)
        {
            // Example "select cust.name from cust where cust.id=5": words select, cust.name, from,
            // cust, where and cust.id are looked up, "=" and the number 5 pass. A word starts with
            // a letter or underscore and may continue with letters, digits, '_', '.' and '$'; a
            // digit never starts one.
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"')
                {
                    // Skips to the matching closing quote, stepping over a doubled quote; an
                    // unclosed literal runs to the end of the text and passes.
                    for (i++; i < sql.Length; i++)
                    {
                        if (sql[i] == c)
                        {
                            if (i + 1 < sql.Length && sql[i + 1] == c)
                            {
                                i++;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_' || sql[i + 1] == '.' || sql[i + 1] == '$'))
                    {
                        i++;
                    }
                    string word = sql.Substring(start, i - start + 1).ToLower();
                    if (Array.IndexOf(mSqlWords, word) < 0 && !checkedNames.Contains(word))
                    {
                        return false;
                    }
                }
                else if (c == ';' || c == '[' || c == '`' || c == '*' || (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-'))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expands a star token into a comma list of the table's columns the session may query; the
        /// list replaces the token in load and is prefixed with two spaces.
        /// </summary>
        private int getAllTableColumns(ref string inputStr, ref string colNames)
        {
            int nRetVal = 0;
            int p = 0;
            bool blnHasAccess = false;
            string tmpColNames = string.Empty;
            string tmpTableHead = string.Empty;
            string tableAliasName = string.Empty;
            string tableName = string.Empty;

            int nUpperBound = this.mTableNames.GetUpperBound(0);
            colNames = "";


            nRetVal = 0;
            string tableNam = "";
            if (nUpperBound == 0)//one table
            {
                tmpTableHead = "";//No Alias name.
                // With one table the token must be exactly "*".
                if (inputStr.Length > 1)// y select * must be it's own token
                {
                    return 12604;
                }
                tableNam = this.mTableNames[0];
            }
            else//more than one table in query
            {
                if (inputStr.Length < 3)// must contain something good as well as delimiter or it's its own token.
                {
                    return 12604;
                }
                p = inputStr.IndexOf('.') + 1;
                // p is the position after the first dot; example "c.*" has length 3 and p 2,
                // leaving one character; no dot gives p 0, so any token of length 3 or more fails.
                if ((inputStr.Length - p) > 1)//only allow a * at the end, no rande of columns so only one space allowed
                {
                    return 12604;
                }
                tableAliasName = inputStr.Substring(0, Math.Min(inputStr.Length, p - 1));


                for (int j = 0; j <= nUpperBound; j++)
                {
                    if (string.Compare(tableAliasName.ToLower(), this.mTableXmlNames[j].ToLower()) == 0)
                    {
                        tableNam = this.mTableNames[j];
                        break;
                    }
                }


                // Alias matches no FROM token: 12604.
                if (tableNam == "")
                {
                    return 12604;
                }

                tmpTableHead = tableNam + ".";

            }
            int fldIndex = 0;
            bool IsUdfTable = Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(tableNam);
            if (IsUdfTable)
            {
                // UDF tables list their _idnum column first.
                colNames = colNames + tmpTableHead + "_idnum,";
            }
            fldIndex = this.mFldLib.GetFirstTableIndex(tableNam);
            // The table's fields occupy consecutive indexes from GetFirstTableIndex, TableRecords
            // of them; fields without an XML tag are skipped.
            for (; fldIndex <= (this.mFldLib.GetFirstTableIndex(tableNam) + this.mFldLib.TableRecords(tableNam) - 1); fldIndex++)
            {
                tmpColNames = this.mFldLib.field("", "", fldIndex);
                if (this.mFldLib.XmlTag("", fldIndex) != "")
                {
                    blnHasAccess = mbAPIGlobal.hasFldAccessWithDotName(mSession, tableNam + "." + tmpColNames, "Qry");

                    if (blnHasAccess == true)
                    {
                        colNames = colNames + tmpTableHead + this.mFldLib.field("", "", fldIndex) + ",";
                    }
                }

            }

            if (colNames.Length > 0)
            {
                // Drops the trailing comma and prefixes two spaces; when no field was permitted
                // colNames stays empty.
                colNames = "  " + colNames.Substring(0, colNames.Length - 1);
            }
            //taking 2 for white space

            return nRetVal;
        }
        #endregion
    }
}
