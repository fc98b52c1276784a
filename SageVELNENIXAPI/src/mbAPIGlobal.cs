using My;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Sage.Diagnostics;
using Sage.S100C.SQL;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.RefreshManager;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    /// <summary> 
    /// This is a stand-alone Win32 EXE and is used for all front-end process
    /// of API calls and returns.  This module is a companion to the MB API 
    /// ActiveX DLL which is top-most Sage 100 Contractor object in the hierarchy and
    /// is named [object]MB.API.  When instantiated from a client, the correct
    /// instance of the [object]MB.API.mbAPIController class instantiates this Main
    /// module.  The correct controller instance is positioned at the root
    /// of a tree of object dependents called the Object Model. The Object Model
    /// is the backstop for the Input/Output side of the API, and the Field
    /// Library Module is the backstop for the Discovery side of the API.
    /// </summary> 
    internal class mbAPIGlobal
    {
        #region Class variables

        private static bool alreadyStarted = false;
        private static mbAPIController theController = (mbAPIController)(null);

        public static string strDataSource = string.Empty;

        #endregion Class variables

        #region Application Variables

        public static string strPrgDrive = string.Empty;
        public const string DOT = ".";

        // identifier for the api trace group in the EnterpriseLog.dll
        public const string API_GROUP = "api";

        public const string API_INIT_ERROR_STRING = "Initialization error; program will terminate.";
        public const string API_ERR_NO_MB_PRESENT = "Sage 100 Contractor must be installed before you may use the Sage 100 Contractor API.";

        // SQL or straight text query
        public const int QRY_FMT_NONE = 0;

        public const int QRY_FMT_SQL = 1;

        public const int QRY_FMT_RAW = 2;

        public const string strQuote = "\"";
        public const string strAsterix = "*";
        public const string strComma = ",";

        public const string gcHandshakeRSAKey = "YOUR_HANDSHAKE_KEY";

        private static bool _IsAppInit = false;

        private static int _AppMajorVersion = 0;

        private static int _AppMinorVersion = 0;

        private static string _SuperUsrName = string.Empty;

        private static string strCmdLine = string.Empty;

        private static bool _UseSchemaValidation = false;

        private static bool bAcceptingRq = false;

        public static bool UserSubjectToJobLevelSecurity = false;

        public static bool UserSubjectToPayrollSecurity = false;

        public static bool EnablePayrollAdminSecurity = false;

        private static string _companyNameFromSession = string.Empty;

        private static string _companyCustomFieldsImportFile = string.Empty;

        // the request verbs, as the data request helper names them
        public static class enum_VELNENIX_VERB
        {
            public const string Add = mbAPIConst.strRqVerbAdd;
            public const string AddNext = mbAPIConst.strRqVerbAddNext;
            public const string AddWithWarning = mbAPIConst.strRqVerbAddWithWarning;
            public const string AddWithTaxability = mbAPIConst.strRqVerbAddWithTaxability;
            public const string AddWithCustomPayTypes = mbAPIConst.strRqVerbAddWithCustomPayTypes;
            public const string AddWithCustomJobStatus = mbAPIConst.strRqVerbAddWithCustomJobStatus;
            public const string AddNextWithCustomJobStatus = mbAPIConst.strRqVerbAddNextWithCustomJobStatus;
            public const string Mod = mbAPIConst.strRqVerbMod;
            public const string ModWithTaxability = mbAPIConst.strRqVerbModWithTaxability;
            public const string ModWithCustomPayTypes = mbAPIConst.strRqVerbModWithCustomPayTypes;
            public const string ModWithCustomJobStatus = mbAPIConst.strRqVerbModWithCustomJobStatus;
            public const string Del = mbAPIConst.strRqVerbDel;
            public const string Qry = mbAPIConst.strRqVerbQry;
            public const string QryWithCustomJobStatus = mbAPIConst.strRqVerbQryWithCustomJobStatus;
        }

        #endregion Application Variables

        #region Properties

        public static string CompanyNameFromSession
        {
            get
            {
                if (_companyNameFromSession.Length > 0)
                {
                    return _companyNameFromSession;
                }

                _companyNameFromSession = GetSession().company;
                return _companyNameFromSession;
            }
        }

        public static string CompanyCustomFieldsImportFile
        {
            get
            {
                if (_companyCustomFieldsImportFile.Length > 0)
                {
                    return _companyCustomFieldsImportFile;
                }

                _companyCustomFieldsImportFile = System.IO.Path.Combine(MiddleMan.GetCompanyShareName(DatabaseConnection.Server, CompanyNameFromSession), "API_CustomFields.txt");
                return _companyCustomFieldsImportFile;
            }
        }

        public static string CompanySpecificXsdFile { get; set; }

        public struct JobCostLine
        {
            public int RowNumber;

            public string WorkOrderNumber;

            public decimal JobNumber;

            public string Description;

            public decimal PhaseNumber;

            public decimal CostCode;

            public int CostType;

            public decimal CostAmount;

            public string Note;
        }
        private struct typeCmdFlags
        {
            public string strProgDrive;

            public string strSuperUser;

            public string strProgVersion;

            public bool bUseSchema;
        }
        #endregion Properties

        #region Methods

        [STAThread]
        // Main
        public static void Main()
        {
        }

        // InitApp()
        // This procedure is used to start the DLL portion of your project

        public static bool InitApp()
        {
            bool bReturn = false;

            string prodEditionStr = RegistryIO.GetProductValueFromRegistry(RegistryIO.RegistryItems.Edition);

            // Set the class-wide Edition variable based on Product Configuration (Edition) value from registry
            if (prodEditionStr == ProductEdition.Canada.ToString())
            {
                Mod_Gate.SetProductEdition(ProductEdition.Canada);
                MBDate.SetDateFormat("CA");
            }
            else
            {
                Mod_Gate.SetProductEdition(ProductEdition.US);
                MBDate.SetDateFormat("US");
            }

            // For now...
            bool b = false;
            if (theController == null)
            {
                theController = new mbAPIController();
                b = theController.Init();
                if (b == false)
                {
                    mod_log.logMsg("Error in InitApp in mbAPIGlobal failure in theController.Init()");
                    return bReturn;
                }
            }

            _IsAppInit = true;
            return true;
        }

        public static bool EnableAcceptRq(bool bAccept)
        {
            bAcceptingRq = bAccept;

            return false;
        }

        public static bool IsAcceptingRq()
        {
            return bAcceptingRq;
        }

        public static bool ResetRqAcceptState()
        {
            theController.Session = new mbAPISessionData();
            return false;
        }

        // SetRqDataSource
        // Use this procedure to override the SQLSVR value in the registry for the current session on the API object.
        public static bool SetRqDataSource(string serverName)
        {
            strDataSource = serverName;
            DatabaseConnection.Server = new Sage.S100C.Database.DatabaseServer(serverName);
            return true;
        }

        public static void EndApp()
        {
            // Close the database connection
            DatabaseConnection.singleton.Dispose();

            GC.GetTotalMemory(false);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            GC.GetTotalMemory(true);
        }

        // GetController()
        // Return an instance handle of the top API object (API.mbAPIController)
        // The callers need to make an instance handle copy of this object's
        // references and use the currently active instance.
        public static mbAPIController GetController()
        {
            return theController;
        }

        // GetSession()
        // Use this routine to obtain a handle to the Session object from
        // API.  The callers need to make an instance handle copy of this
        // object's references, and use the currently active instance.
        // The Session object contains information concerning the current
        // API Database, User, and Password components of the calling context.
        public static mbAPISessionData GetSession()
        {
            mbAPISessionData o_Session = null;
            if (theController != null)
            {
                o_Session = theController.Session;
            }

            return o_Session;
        }

        // GetFldLib()
        // Always use this procedure to obtain an instance handle to the
        // Field Library object.
        // Callers need to make an instance handle copy from the variables
        // referenced in this procedure and use the currently active instance.
        public static mbAPIFieldLibrary GetFldLib()
        {
            mbAPIFieldLibrary o_Lib = null;
            if (theController != null)
            {
                o_Lib = theController.mb7FieldLib;
            }

            return o_Lib;
        }


        public static string SuperUsrName
        {
            get
            {
                return _SuperUsrName;
            }

            set
            {
                _SuperUsrName = value;
            }
        }

        public static bool IsAppInit
        {
            get
            {
                return _IsAppInit;
            }

            set
            {
                _IsAppInit = value;
            }
        }

        public static int AppMajorVersion
        {
            get
            {
                return _AppMajorVersion;
            }

            set
            {
                _AppMajorVersion = value;
            }
        }

        public static int AppMinorVersion
        {
            get
            {
                return _AppMinorVersion;
            }

            set
            {
                _AppMinorVersion = value;
            }
        }

        public static bool UseSchemaValidation
        {
            get
            {
                return _UseSchemaValidation;
            }

            set
            {
                _UseSchemaValidation = value;
            }
        }

        public static string CurDte()
        {
            return MBDate.CurDte();
        }

        public static bool isValidRelFldValue(string strRelObj, string strData, bool testForInactive, out bool inactiveRecordSelected)
        {
            bool isValidRelFldValue = false;
            inactiveRecordSelected = false;
            if (strRelObj.Length == 0)
            {
                return isValidRelFldValue;
            }

            var tableName = strRelObj.Substring(0, strRelObj.IndexOf(DOT[0]));
            var fldName = strRelObj.Substring(strRelObj.IndexOf(DOT[0]) + 1);
            var fldsNeeded = fldName;
            string fmtVal = fmtSqlValue(strData, tableName, fldName);
            string inactiveColName = string.Empty;
            if (testForInactive == true && MiddleMan.TableHasInactiveColumn(tableName, out inactiveColName))
            {
                // Fetch the field and inactive column
                fldsNeeded += ",inactv";
            }

            var sqlStr = "select " + fldsNeeded + " from " + tableName
                                       + " where " + fldName + " = "
                                       + fmtVal;

            mbAPIResultset objRs = new mbAPIResultset();
            bool bForBrowse = true;
            bool bIgnoreNoRecErr = true;
            objRs.openSQL(sqlStr, bForBrowse, bIgnoreNoRecErr);

            if (objRs.RowCount > 0)
            {
                // If inactiveColName then a FK column is available to be set to inactive (Y);
                // therefore, we should see if a record is marked inactive (Y) and return
                // a message that the inactive record is not valid
                if (inactiveColName.Length > 0)
                {
                    // The inactive flag is in the pair of ones for CHECKBOX or Y, N for YESNO...
                    var inactiveFlgVal = objRs.GetField(1, 2);
                    if (inactiveColName == "N" && inactiveFlgVal == "1")
                    {
                        inactiveRecordSelected = true;
                    }
                    else if (inactiveColName == "Y" && inactiveFlgVal == "Y")
                    {
                        inactiveRecordSelected = true;
                    }
                    else
                    {
                        isValidRelFldValue = true;
                    }
                }
                else
                {
                    isValidRelFldValue = true;
                }
            }

            return isValidRelFldValue;
        }

        public static bool isValidCompoundFK(string strRelTbl, string[] strVals)
        {
            bool isValidCompoundFK = false;
            mbAPIFieldLibrary objLib = GetFldLib();
            var fieldDef = objLib.@field("", strRelTbl, objLib.GetFirstTableIndex(strRelTbl));
            var strSQL = fmtObjRefSql(strRelTbl, ref strVals, fieldDef);
            mbAPIResultset objRs = null;
            if (strSQL.Length > 0)
            {
                objRs = new mbAPIResultset();
                bool bForBrowse = true;
                bool bIgnoreNoRecErr = true;
                objRs.openSQL(strSQL, bForBrowse, bIgnoreNoRecErr);

                if (objRs.RowCount > 0)
                {
                    isValidCompoundFK = true;
                }

                objRs = null;
            }

            return isValidCompoundFK;
        }

        // fmtObjRefSql()
        // Format a query string specifying all fields requested and formatted
        // from the input key parts.
        // Used to find a KEY-matching record from an ObjectRef.
        public static string fmtObjRefSql(string strTbl, ref string[] strVals, string strFlds)
        {
            string strProductionCal = string.Empty;
            return fmtObjRefSql(strTbl, ref strVals, strFlds, strProductionCal);
        }

        public static string fmtObjRefSql(string strTbl, ref string[] strVals, string strFlds, string headerTableName)
        {
            if (strFlds.Trim().Length == 0)
            {
                strFlds = strAsterix;
            }

            string[] strDefs = new string[1];
            strDefs = GetFldLib().KeyFieldDef(strTbl);

            // 'valid issue code' comes from RoutTbl so the key fields are different from Routin table
            if (String.Compare(strTbl.ToLower(), "routin") == 0)
            {
                string[] tmpVals = new string[strVals.GetUpperBound(0) + 1];
                if (strDefs != null)
                {
                    Array.Copy(strDefs, tmpVals, Math.Min(strDefs.Length, tmpVals.Length));
                }

                strDefs = tmpVals;
                strDefs[strVals.GetUpperBound(0)] = "routbl";
            }
            else if (MiddleMan.IsUDFTableName(strTbl.ToLower()))
            {
                string parentTableName = MiddleMan.GetUDFParentTableName(strTbl);
                strVals[1] = MiddleMan.GetField(GetSession().Connection, parentTableName, "_idnum", strVals[1], "recnum");
            }
            else if (headerTableName.ToLower().Equals("acpinv") || headerTableName.ToLower().Equals("lgrtrn"))
            {
                if (strTbl.ToLower() == "jobcst" || strTbl.ToLower() == "eqpcst")
                {
                    strDefs = new string[2];
                    strDefs[1] = "lgrrec";
                }
            }

            return fmtKeyValSql(strDefs, strVals, strTbl, strFlds);
        }

        // fmtObjRefSql()
        // Format a query string that uses SELECT * and all fields formatted
        // from the input key parts.
        // Used to find a KEY-matching record from an ObjectRef.
        // This function just calls the first function which does the same
        // things with an additional argument specifying returned fields.
        public static string fmtObjRefSql(string strTbl, ref string[] strVals)
        {
            return fmtObjRefSql(strTbl, ref strVals, "");
        }

        // fmtKeyValSql()
        // Format a string that can be used to create an SQL Query.
        // Use the DBS key definition and formatted input values to
        // form an identifying selection clause.
        public static string fmtKeyValSql(string[] strDefs, string[] strVals, string strTbl, string strFlds)
        {
            StringBuilder strBuf = new StringBuilder();

            strBuf.Append(string.Empty);
            int defIdx = strDefs.GetUpperBound(0);
            if (defIdx > strVals.GetUpperBound(0))
            {
                defIdx = strVals.GetUpperBound(0);
            }

            for (int i = 1; i <= defIdx; i++)
            {
                if (strBuf.ToString().Length > 0)
                {
                    strBuf.Append("  And ");
                }

                if (GetFldLib().isStringType(strTbl + DOT + strDefs[i]))
                {
                    if (strTbl.ToLower() == "atchmt"
                        && strDefs[i].ToLower() == "tblnme")
                    {
                        // The Atchmt.TblNme field has a lenth of 8 instead of 6 that it is supposed to have.
                        // The last two characters are blank so instead of comparing the full fixed
                        // lenght character string (padded with blanks) just compare the first 6 characters.
                        strBuf.Append(" UCase$(" + strTbl + DOT + strDefs[i] + ") = '" + strVals[i].ToUpper().Replace("'", "''") + " '");

                        // Note: There might be two strings that come into this logic path, but with different
                        // lengths.  However, they should all be pretty much consistent with padding.
                    }
                    else
                    {
                        strBuf.Append(" UCase$(" + strTbl + DOT + strDefs[i] + ") = " + fmtKeySqlValue(strVals[i], strTbl, strDefs[i]));
                    }
                }
                else
                {
                    if (MiddleMan.IsUDFTableName(strTbl))
                    {
                        strBuf.Append(" " + strTbl + DOT + strDefs[i] + " = '" + strVals[i].Replace("'", "''") + " '");
                    }
                    else if (strTbl.ToLower() != "atchmt" || (strTbl.ToLower() == "atchmt" && strDefs[i].ToLower() != "recnum"))
                    {
                        // Numeric compare...
                        strBuf.Append(" " + strTbl + DOT + strDefs[i] + " = " + fmtKeySqlValue(strVals[i], strTbl, strDefs[i]));
                    }
                }  // String, or not...
            }  // Each key definition element...

            var strRet = "Select " + strFlds + " From " + strTbl + " Where " + strBuf.ToString();
            return strRet;
        }

        // fmtKeySqlValue()
        // Return a key value as an SQL literal for the given table/field;
        // string values already given as a quoted literal are kept as they are.
        private static string fmtKeySqlValue(string strVal, string strTbl, string strFld)
        {
            if (strVal == null)
            {
                strVal = string.Empty;
            }

            string strTrim = strVal.Trim();
            if (GetFldLib().isStringType(strTbl + DOT + strFld))
            {
                if (strTrim.Length >= 2 && strTrim.StartsWith("'") && strTrim.EndsWith("'")
                    && !strTrim.Substring(1, strTrim.Length - 2).Replace("''", "").Contains("'"))
                {
                    return strVal;
                }

                return fmtSqlValue(strVal.ToUpper(), strTbl, strFld);
            }

            if (GetFldLib().isDateType(strTbl + DOT + strFld))
            {
                return "#" + strTrim.Replace("#", "").Replace("-", "/") + "#";
            }

            return MBString.Str_Num_Val(strVal).ToString();
        }

        // fmtSqlValue()
        // Use this procedure to quote and format a string for SQL regardless
        // of its display data type (the str 'strTbl+"."+strFld' be a field name);
        // if it is 'text', it will be simply quoted, if some kind of decimal
        // then it will be translated to a value, and so on.
        // To format non-TBLFLD values, set the strTbl argument to the
        // table length name and the strFld to the string to be formatted;
        // in this case, strFld should be four or 5 characters, the length
        // of a table/file name.
        public static string fmtSqlValue(string strVal, string strTbl, string strFld)
        {
            string strRet = strVal;
            if (GetFldLib().isDateType(strTbl + DOT + strFld))
            {
                // Date type
                if (strRet != "")
                {
                    strRet = strRet.Replace("-", "/");
                }

                strRet = "#" + strRet + "#";
            }
            else if (GetFldLib().isStringType(strTbl + DOT + strFld))
            {
                // Character string type
                int iLen = GetFldLib().length(strTbl + DOT + strFld);
                strRet = "'" + MBString.Str_Pad_Wrd(strVal, iLen).Replace("'", "''") + " '";
            }
            else if (GetFldLib().isNumType(strTbl + DOT + strFld))
            {
                // Must be valid numeric representation...
                strRet = MBString.Str_Num_Val(strRet).ToString();
            }

            return strRet;
        }

        // fmtRawValue()
        // Use this procedure to format a string for dBASE exactly as it is
        // formatted by the SCD (for MBS conversion).
        public static string fmtRawValue(string strVal, string strTbl, string strFld)
        {
            string strRet = strVal;
            if (GetFldLib().isDateType(strTbl + DOT + strFld))
            {
                if (strRet != "")
                {
                    strRet = strRet.Replace("-", "/");
                }

                strRet = MBDate.FormatDate(strRet);
                strRet = MBDate.ConvertToCodebase(strRet);
            }
            else if (GetFldLib().isStringType(strTbl + DOT + strFld))
            {
                strRet += new string(' ', GetFldLib().length(strTbl + DOT + strFld));
                strRet = strRet.Substring(0, Math.Min(strRet.Length, GetFldLib().length(strTbl + DOT + strFld)));
            }
            else if (GetFldLib().isNumType(strTbl + DOT + strFld))
            {
                // Must be valid numeric representation...
                strRet = MBString.Str_Num_Val(strRet).ToString();
            }

            return strRet;
        }

        // getObjTables()
        // Collect an array of of tables used to store object data
        // Returns an array of strings, the names of the tables used to
        // store records for an object; the first element in the array
        // is always the header table name, and the following elements
        // are the lines table names (if any).
        public static string[] getObjTables(mbAPIDataHandler dh)
        {
            string[] strTables = new string[dh.LinesTableCount + 1];
            strTables[0] = dh.HeaderTableName;
            for (int tmpLoopI = 0; tmpLoopI <= dh.LinesTableCount - 1; tmpLoopI++)
            {
                strTables[tmpLoopI + 1] = dh.get_LinesTableName(tmpLoopI);
            }

            return strTables;
        }

        // fixStringData()
        // This function will clean an string and make sure that control characters are removed.
        public static string fixStringData(string str)
        {
            string strChar = string.Empty;
            int asciiChr = 0;

            StringBuilder aBuf = new StringBuilder(str);
            for (int tmpLoopI = 1; tmpLoopI <= str.Length; tmpLoopI++)
            {
                strChar = str[tmpLoopI - 1].ToString();
                asciiChr = strChar[0];

                // Valid chars are 32 - 255
                // Whitespace chars are 9, 10, 13
                // Null char is 0
                // Any one other means an invalid character
                if ((asciiChr < 32 && asciiChr != 0 && asciiChr != 9 && asciiChr != 10 && asciiChr != 13)
                    || asciiChr > 255)
                {
                    aBuf.Replace((char)asciiChr, ' ');
                }
            }

            return aBuf.ToString();
        }

        public static void removeKeyFieldFromXml(XmlElement xmlCurrElem)
        {
            string strNodeName = string.Empty;
            var xmlTempElem = (XmlElement)null;

            // We used to delete the ObjectRef element, but we need it in XML
            // when creating the Request Key string in AddRecord and Add2Request.
            XmlNodeList xmlNodeList = xmlCurrElem.SelectNodes("./ObjectRef/*");
            for (int i = 0; i <= xmlNodeList.Count - 1; i++)
            {
                // remove the fields of the ObjectRef
                strNodeName = xmlNodeList[i].LocalName;
                xmlTempElem = (XmlElement)xmlCurrElem.SelectSingleNode("./" + strNodeName);
                if (xmlTempElem != null)
                {
                    xmlCurrElem.RemoveChild(xmlTempElem);
                }

                xmlTempElem = null as XmlElement;
            }
        }

        public static void removeHeaderKeyFromLineXml(XmlElement xmlHeaderElem, XmlElement xmlLineElem)
        {
            XmlElement xmlTempElem;
            for (int i = 1; i <= xmlHeaderElem.ChildNodes.Count; i++)
            {
                xmlTempElem = (XmlElement)xmlLineElem.ChildNodes.Item(0);
                xmlLineElem.RemoveChild(xmlTempElem);
                xmlTempElem = null as XmlElement;
            }
        }

        // fmtMsgRqKey()
        // Format a parseable string that can be used as a HashTab key.
        // This function puts together a key composed of a MessageSetType MsgID and
        // a Request RqID with the string 'MsgID'.
        public static string fmtMsgRqKey(string strMsgID, string strRqID)
        {
            if (strMsgID.Length > 0 && strRqID.Length > 0)
            {
                return fmtMsgIDKey(strMsgID) + "RqID:" + strRqID;
            }

            return "";
        }

        public static string fmtMsgIDKey(string strMsgID)
        {
            if (strMsgID.Length > 0)
            {
                return "MsgID:" + strMsgID + "~";
            }

            return "";
        }

        // getAttrValue()
        // Find an Element's Attribute value.
        // Return the given Attribute of the given Node, or an empty string
        // if the Node does not have the desired Attribute.
        // Implemented in this module; given a Node and an AttributeName, return
        // the string value of the Node's Attribute, or "" if there is no match.
        // Invalid input values return "".
        public static string getAttrValue(XmlNode aNode, string strAttrName)
        {
            string strRet = string.Empty;
            strRet = "";
            if (aNode.Attributes == null)
            {
                return strRet;
            }

            var xmlAtt = aNode.Attributes.GetNamedItem(strAttrName);
            if (xmlAtt != null)
            {
                strRet = xmlAtt.InnerText;
            }

            return strRet;
        }

        // fmtObjRefNode()
        // Format an XML sub tree, an ObjectRef element, using the input
        // Object Key field values.
        public static int fmtObjRefNode(XmlNode nodeObjRef, string[] strVals, string strTbl)
        {
            int fmtObjRefNode = 0;
            XmlNode aLineElem = null;
            string xmlTag = string.Empty;
            mbAPIFieldLibrary objLib = GetFldLib();
            if (objLib == null)
            {
                return fmtObjRefNode;
            }

            string[] flds = null;
            flds = objLib.KeyFieldDef(strTbl);

            int maxUsrBnd = flds.GetUpperBound(0);
            if (maxUsrBnd > strVals.GetUpperBound(0))
            {
                maxUsrBnd = strVals.GetUpperBound(0);
            }

            fmtObjRefNode = maxUsrBnd;

            // Everything checks out, so go for it...
            string outVal = string.Empty;
            for (int usrLoopI = 1; usrLoopI <= maxUsrBnd; usrLoopI++)
            {
                xmlTag = objLib.XmlTag(strTbl + DOT + flds[usrLoopI]);
                if (xmlTag.Trim().Length > 0 && strVals[usrLoopI].Length > 0)
                {
                    aLineElem = nodeObjRef.OwnerDocument.CreateNode(XmlNodeType.Element, xmlTag, "");
                    if (objLib.isDateType(strTbl + DOT + flds[usrLoopI]))
                    {
                        outVal = fmtMBDate2XMLDate(strVals[usrLoopI]);
                    }
                    else if (objLib.isTimeType(strTbl + DOT + flds[usrLoopI]))
                    {
                        outVal = fmtMBTime2XMLTime(strVals[usrLoopI]);
                    }
                    else
                    {
                        outVal = strVals[usrLoopI];
                    }

                    aLineElem.InnerText = outVal;
                    nodeObjRef.AppendChild(aLineElem);
                }  // Only absorb defined keys, non-null values
            }  // Each field possibility...

            return fmtObjRefNode;
        }

        // putLinesKeys2DH()
        // Prepare the lines table keys in the DataHandler to receive data.
        // This function sets the lines table keys in a data handler to
        // receieve data.  The input table is checked for validity, and if
        // no data values are available, the function just returns; otherwise
        // each lines table key definition is used with the input data values
        // to set the correct key fields in the DataHandler.
        public static bool putLinesKeys2DH(string strLineTbl, ref mbAPIDataHandler dh, string[] strVals)
        {
            bool putLinesKeys2DH = false;
            try
            {
                int usrUBnd = 0;
                if (strVals.GetUpperBound(0) < 1)
                {
                    return putLinesKeys2DH;
                }

                if (dh == null || !(dh.isLineTable(strLineTbl)))
                {
                    return putLinesKeys2DH;
                }

                string[] strDefs = new string[1];
                strDefs = dh.bldLinesQryDefs(strLineTbl);

                usrUBnd = strVals.GetUpperBound(0);
                if (usrUBnd > strDefs.GetUpperBound(0))
                {
                    usrUBnd = strDefs.GetUpperBound(0);
                }

                for (int i = 1; i <= usrUBnd; i++)
                {
                    putDHField(strLineTbl, strDefs[i], strVals[i], dh);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }

        // putDHField()
        // Put a DataHandler value.
        // Find the correct line in the DataHandler for the given table/field
        // name, check for valid data, convert if date/time, and put the value.
        public static bool putDHField(string strTbl, string strField, string strValue, mbAPIDataHandler dh, bool bConvertDate, bool bMod)
        {
            bool b = false;
            if (GetFldLib().Order(strTbl + DOT + strField) != -1)
            {
                // field exists
                if (bConvertDate)
                {
                    if (GetFldLib().isDateType(strTbl + DOT + strField))
                    {
                        strValue = fmtXMLDate2MBDate(strValue);
                    }
                    else if (GetFldLib().isTimeType(strTbl + DOT + strField))
                    {
                        strValue = fmtXMLTime2MBTime(strValue);
                    }
                }

                // Fixed DE5410(V00).XML
                // Request/11/Finish/Job/RecordNoteSet/RecordNote python client fails with error "Invalid input value"
                // Removed invalid characters from the RecordNote./Memo field
                // If the memofield is not null then clean it
                if (GetFldLib().isMemoType(strTbl + DOT + strField) && strValue != "")
                {
                    // remove leading carriage returns and line feeds
                    for (; strValue.StartsWith("\r") || strValue.StartsWith("\n"); strValue = strValue.Substring(1))
                    {
                    }

                    // replace \r\n with |
                    strValue = strValue.Replace("\r\n", "|");

                    // replace \n with |
                    strValue = strValue.Replace("\n", "|");

                    // replace \r with |
                    strValue = strValue.Replace("\r", "|");

                    // replace \t with space
                    strValue = strValue.Replace("\t", "     ");
                }

                b = dh.PutValue(strTbl + DOT + strField, strValue.Trim(), !bMod);
            }

            return b;
        }

        // putDHField()
        // Put a DataHandler value for edit (modify).
        // Overloaded version of putDHField function, this sets bMode to true
        // to indicate valid edit mode rather than valid add mode.
        public static bool putDHField(string strTbl, string strField, string strValue, mbAPIDataHandler dh, bool bConvertDate)
        {
            // Set bMode to true to indicate Edit mode
            return putDHField(strTbl, strField, strValue, dh, bConvertDate, true);
        }

        public static bool putDHField(string strTbl, string strField, string strValue, mbAPIDataHandler dh)
        {
            // Set bConvertDate to true for all XML request date values converted to codebase
            return putDHField(strTbl, strField, strValue, dh, true, true);
        }

        // parseRqNode()
        // Parse an RqNode and Return details about the Obj, Verb, and RqID.
        // Parse strObj, strVerb, & strRqID from an RqNode's nodeName & attr.
        // This procedure computes an Object type name, an API verb type,
        // and returns the Request node's requestID attribute as strRqID.
        public static int parseRqNode(XmlNode node, ref string strObj, ref string strVerb, ref string strRqID, bool isCustomFieldRequest)
        {
            int parseRqNode = 0;
            parseRqNode = -1;

            strRqID = getAttrValue(node, "requestID");

            string tempStr = node.LocalName;
            if (!(tempStr.EndsWith("Rq")))
            {
                return parseRqNode;
            }

            tempStr = tempStr.Substring(0, tempStr.Length - 2);

            // now that "Rq" removed...
            if (tempStr.EndsWith("AddNext"))
            {
                strVerb = "AddNext";
                strObj = tempStr.Substring(0, tempStr.Length - 7);
            }
            else if (tempStr.EndsWith("AddWithWarning"))
            {
                strVerb = "AddWithWarning";
                strObj = tempStr.Substring(0, tempStr.Length - 14);
            }
            else if (tempStr.EndsWith("AddWithTaxability"))
            {
                strVerb = "AddWithTaxability";
                strObj = tempStr.Substring(0, tempStr.Length - 17);
            }
            else if (tempStr.EndsWith("ModWithTaxability"))
            {
                strVerb = "ModWithTaxability";
                strObj = tempStr.Substring(0, tempStr.Length - 17);
            }
            else if (tempStr.EndsWith("AddWithCustomPayTypes"))
            {
                strVerb = "AddWithCustomPayTypes";
                strObj = tempStr.Substring(0, tempStr.Length - 21);
            }
            else if (tempStr.EndsWith("ModWithCustomPayTypes"))
            {
                strVerb = "ModWithCustomPayTypes";
                strObj = tempStr.Substring(0, tempStr.Length - 21);
            }
            else if (tempStr.EndsWith("AddWithCustomJobStatus"))
            {
                strVerb = "AddWithCustomJobStatus";
                strObj = tempStr.Substring(0, tempStr.Length - 22);
            }
            else if (tempStr.EndsWith("AddNextWithCustomJobStatus"))
            {
                strVerb = "AddNextWithCustomJobStatus";
                strObj = tempStr.Substring(0, tempStr.Length - 26);
            }
            else if (tempStr.EndsWith("ModWithCustomJobStatus"))
            {
                strVerb = "ModWithCustomJobStatus";
                strObj = tempStr.Substring(0, tempStr.Length - 22);
            }
            else if (tempStr.EndsWith("QryWithCustomJobStatus"))
            {
                strVerb = "QryWithCustomJobStatus";
                strObj = tempStr.Substring(0, tempStr.Length - 22);
            }
            else
            {
                strVerb = tempStr.Substring(tempStr.Length - Math.Min(tempStr.Length, 3));
                if (!isMbApiVerb(strVerb))
                {
                    return parseRqNode;
                }
                
                strObj = tempStr.Substring(0, tempStr.Length - 3);
            }

            // The XML version of the API treats Run requests as object requests;
            // however, Model has those Reply and Request Run Ledger methods in the Header
            // partial class i.e. no need to check for api object type for Run method.
            if (isDHVerb(strVerb))
            {
                if (isCustomFieldRequest)
                {
                    if (!IsCustomFieldAPIRequest(strObj))
                    {
                        return 3;
                    }
                }
                else
                {
                    if (!isValidObjType(strObj))
                    {
                        return 3;
                    }
                }
            }

            return 0;
        }

        private static bool isValidObjType(string strObj)
        {
            try
            {
                mbAPIFieldLibrary objLib = null;
                objLib = GetFldLib();

                if (objLib == null)
                {
                    return false;
                }

                if (isCashReceiptObj(strObj))
                {
                    return true;
                }

                int fldPos = 0;
                fldPos = objLib.getObjIndex(strObj);
                return fldPos > 0;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                return false;
            }
        }

        public static void addStatusAttributes(XmlElement xmlElem, enumErrorNumber id, string severity, string strAdditionalMessage)
        {
            string msg = string.Empty;
            if (strAdditionalMessage == "")
            {
                msg = loadErrorString((int)id);
            }
            else
            {
                msg = loadErrorString((int)id) + " (" + strAdditionalMessage + ")";
            }

            msg = msg.Replace(Environment.NewLine, " ");

            xmlElem.SetAttribute("statusCode", ((int)id).ToString());
            xmlElem.SetAttribute("statusMessage", msg);
            xmlElem.SetAttribute("statusSeverity", severity);
        }

        public static void addStatusAttributes(XmlElement xmlElem, enumErrorNumber id, string severity)
        {
            addStatusAttributes(xmlElem, id, severity, "");
        }

        // loadErrorString()
        // Return the strings associated with API error codes.
        // Find the error code in the locale string resources and return
        // the associated string to the caller; if an unfound error code is
        // given, an empty string will be returned.
        // Use the error code lookup to load the error message from the
        // string resources.
        public static string loadErrorString(int nErrID)
        {
            string loadErrorString = string.Empty;

            try
            {
                loadErrorString = My.Resources.Resources.ResourceManager.GetString(string.Format("str{0}", nErrID));
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return loadErrorString;
        }

        public static bool FileExists(string name)
        {
            return Mod_fil.Exist(name);
        }

        public static bool hasObjAccess(mbAPISessionData objSession, string ObjName, string strVerb)
        {
            bool hasObjAccess = false;
            bool NotSecured = false;
            bool canAddRecords = false;
            bool Supervisor = false;
            bool extraRights = false;

            var objLib = objSession.FieldLibrary;

            int menu1 = objLib.menu1(ObjName);
            int menu2 = objLib.menu2(ObjName);
            int menu3 = objLib.menu3(ObjName);
            objLib = null;
            hasObjAccess = ModuleVfy.Dbs_Vfy_Grp_Internal(menu1, menu2, menu3, objSession.userName, objSession.userGroups, ref NotSecured, ref canAddRecords, ref Supervisor, ref extraRights);

            if (hasObjAccess && strVerb == "Del")
            {
                hasObjAccess = hasAllFldsAccess(objSession, ObjName, strVerb);
            }

            return hasObjAccess;
        }

        public static bool hasFldAccess(mbAPISessionData objSession, string tableXmlName, string colXmlName, string verb)
        {
            string tableDotNameNoPrefix = string.Empty;

            // Obviously does not check if the field is a valid Find key.
            // This needs to be double checked, or maybe this method is not even needed, because the underlying
            // method calls MBError break err and return TRUE for invalid fields...
            mbAPIFieldLibrary objLib = objSession.FieldLibrary;
            string tableNameNoPrefix = objLib.Table(tableXmlName);
            string colNameNoPrefix = objLib.@field(colXmlName, tableNameNoPrefix);
            if (colNameNoPrefix == "")
            {
                // Node intentionally not defined
                return true;
            }

            string tableDotName = tableNameNoPrefix + "." + colNameNoPrefix;
            return hasFldAccessWithDotName(objSession, tableDotName, verb);
        }

        public static bool hasFldAccessWithDotName(mbAPISessionData objSession, string tableDotName, string verb)
        {
            bool bFound = false;

            // First check Gatekeeper security, which handles the case of
            // "Unregistered" modules, where Field Level Restrictions and
            // Views & Forms Designer forms are no longer available
            bFound = hasGKFieldAccess(tableDotName);

            if (!bFound)
            {
                return bFound;
            }

            // If this point was reached, gatekeeper allowed the field
            if(Security.IsCurrentUserSupervisor) return true;

            // Next check reading of existing objects modified by the specified user per their group definition
            List<int> fieldGroups = ModuleVfy.GetFieldGroupSecurity(objSession.Connection, tableDotName);

            return ModuleVfy.Dbs_Scr_Lst_Modified(fieldGroups, objSession.userGroups);
        }

        public static bool hasGKFieldAccess(string tableDotName)
        {
            // The second parameter is deprecated...
            return Mod_Gate.GK_Lod_Obj(10, tableDotName, 0, "");
        }

        public static bool HasGKTableAccess(string tableName)
        {
            // The second parameter is deprecated...
            return Mod_Gate.GK_Lod_Obj(9, tableName, 0, "");
        }

        public static bool hasAllFldsAccess(mbAPISessionData objSession, string ObjName, string strVerb)
        {
            bool hasAllFldsAccess = false;

            string fldName = string.Empty;
            string tblName = GetFldLib().Table(ObjName);
            if (tblName.Length == 0)
            {
                return false;
            }

            int iFirstRecordNumber = GetFldLib().GetFirstTableIndex(tblName);
            int numRecords = GetFldLib().TableRecords(tblName);
            for (int fidx = iFirstRecordNumber; fidx <= iFirstRecordNumber + numRecords - 1; fidx++)
            {
                fldName = GetFldLib().@field("", "", fidx);
                hasAllFldsAccess = hasFldAccessWithDotName(objSession, tblName + DOT + fldName, strVerb);
                if (!hasAllFldsAccess)
                {
                    return false;
                }
            }

            return true;
        }

        // isMbApiVerb()
        // Return boolean value
        public static bool isMbApiVerb(string strVerb)
        {
            bool isMbApiVerb = false;
            switch (strVerb)
            {
                case "Add":
                case "Mod":
                case "Del":
                case "Qry":
                case "Run":
                case "Get":
                case "AddNext":
                case "AddWithWarning":
                case "AddWithTaxability":
                case "ModWithTaxability":
                case "AddWithCustomPayTypes":
                case "ModWithCustomPayTypes":
                case "AddWithCustomJobStatus":
                case "ModWithCustomJobStatus":
                case "QryWithCustomJobStatus":
                case "AddNextWithCustomJobStatus":
                isMbApiVerb = true;
                    break;
            }

            return isMbApiVerb;
        }

        // isDHVerb()
        // Return boolean value
        public static bool isDHVerb(string strVerb)
        {
            bool isDHVerb = false;
            switch (strVerb)
            {
                case "Add":
                case "Mod":
                case "Del":
                case "Qry":
                case "AddNext":
                case "AddWithWarning":
                case "AddWithTaxability":
                case "ModWithTaxability":
                case "AddWithCustomPayTypes":
                case "ModWithCustomPayTypes":
                case "AddWithCustomJobStatus":
                case "ModWithCustomJobStatus":
                case "QryWithCustomJobStatus":
                case "AddNextWithCustomJobStatus":
                {
                    isDHVerb = true;
                    break;
                }
            }
            return isDHVerb;
        }

        public static bool isGLObj(string strObjName)
        {
            bool isGLObj = false;
            if (isCashReceiptObj(strObjName)) isGLObj = true;
            else if (strObjName == "ARInvoice" || strObjName == "APInvoice" || strObjName == "APInvoicePay" || strObjName == "GeneralLedger" || strObjName == "GeneralLedgerPayroll") isGLObj = true;
            else isGLObj = false;

            return isGLObj;
        }

        public static bool isGLSourceObj(string strObjName)
        {
            return strObjName == "GeneralLedger" || strObjName == "GeneralLedgerPayroll";
        }

        public static bool isCashReceiptObj(string strObjName)
        {
            bool isCashReceiptObj = false;
            if (strObjName == "CashReceipt") isCashReceiptObj = true;
            else isCashReceiptObj = false;

            return isCashReceiptObj;
        }

        public static bool IsCustomFieldAPIRequest(string strObjName)
        {
            bool isCustomFieldAPIRequest = false;
            switch (strObjName)
            {
                case "APInvoiceCF":
                case "ARInvoiceCF":
                case "SubmittalCF":
                case "PunchListCF":
                case "EquipmentCF":
                case "WorkOrderCF":
                case "InventoryCF":
                case "JobCF":
                case "ProgressBillingCF":
                case "UnitaryProposalCF":
                case "LoanDrawCF":
                case "EmployeeCF":
                case "ProposalCF":
                case "AssemblyCF":
                case "ScheduleCF":
                case "UnitaryBillingCF":
                case "ClientCF":
                case "VendorCF":
                case "BudgetCF":
                case "PayrollRecordCF":
                case "PurchaseOrderCF":
                case "CorespondenceCF":
                case "PayrollCalculationCF":
                case "RequestForProposalCF":
                case "ChangeOrderCF":
                case "SubcontractCF":
                case "TransmittalCF":
                case "RequestForInformationCF":
                case "PlanRecordCF":
                case "DailyFieldReportCF":
                case "PartCF":
                case "TakeoffCF":
                {
                    isCustomFieldAPIRequest = true;
                    break;
                }
                default:
                {
                    isCustomFieldAPIRequest = false;
                    break;
                }
            }

            return isCustomFieldAPIRequest;
        }

        public static bool errHandlerToXml(mbAPIErrorHandler errObj, XmlElement xmlElem, string apiVerb)
        {
            bool errHandlerToXml = false;
            if (xmlElem == null)
            {
                return errHandlerToXml;
            }

            if (errObj == null)
            {
                return errHandlerToXml;
            }

            errHandlerToXml = true;

            // Get the error code from errObj,
            // call Apply_Data_Return, passing it the error code,
            // mod module level Error storage variables will the error data
            // Next, call XMLRespond.WriteRequestStatus to set the element attributes.
            int errorCode = errObj.GetErrorCode();

            int setErrorCode = errorCode;
            bool codedConstraint = false;
            string forceRsltMsg = string.Empty;

            if (errorCode == 14203)
            {
                codedConstraint = true;
            }
            else if (errorCode >= 500 && errorCode <= 999)
            {
                if (errorCode == 999)
                {
                    if (apiVerb == "AddWithWarning")
                    {
                        setErrorCode = 0;
                        forceRsltMsg = "Warning message(s): ";
                        forceRsltMsg += errObj.GetFormattedWarningMessage();
                    }
                }
                else
                {
                    setErrorCode = 0;
                }
            }

            xmlElem.SetAttribute("statusCode", setErrorCode.ToString());
            if (!codedConstraint)
            {
                if (forceRsltMsg.Length == 0)
                {
                    xmlElem.SetAttribute("statusMessage", errObj.GetErrorMsg());
                }
                else
                {
                    xmlElem.SetAttribute("statusMessage", forceRsltMsg);
                }
            }
            else
            {
                // Give more information about failed coded constraints
                string codedYesWarn = "Failed coded constraint with the following warning message(s): ";
                codedYesWarn += errObj.GetFormattedWarningMessage();
                xmlElem.SetAttribute("statusMessage", codedYesWarn);
            }

            if (errorCode >= 500 && errorCode <= 999)
            {
                errObj.SetError(0);
            }

            if (errorCode < 500)
            {
                xmlElem.SetAttribute("statusSeverity", "Info");
            }
            else if (errorCode < 1000)
            {
                xmlElem.SetAttribute("statusSeverity", "Warning");
            }
            else
            {
                xmlElem.SetAttribute("statusSeverity", "Error");
            }
            return errHandlerToXml;
        }

        // translateContextStringToXml()
        // Translate m_XmlDoc form context string to 'as is' form
        // objName.Field(:namePrefix)  to  TblPfx.FldName
        // This procedure accepts input of the form (lead prefix to int, opt):
        //
        //  | objName.Field    | FileOrTableName.DBSFieldName   |
        //  |------------------|--------------------------------|
        //  | ObjectName       | FileOrTableName                |
        //
        // It returns a string in the form of:
        //
        //  | TblPfx.FldName | FileOrTableName.DBSFieldName |
        //  |----------------|------------------------------|
        //  | TblName        | FileOrTableName              |
        public static string translateContextStringToXml(string inpName, string headerObjTableName = "")
        {
            switch (inpName.Length)
            {
                case 6:
                    return GetFldLib().getObjNameByTable(inpName, headerObjTableName);

                case 13:
                    return translateTableDotToXml(inpName, headerObjTableName);
            }

            return "";
        }

        // Checks that the error belongs to the range 500-999
        public static bool IsWarningNoError(int errorCode)
        {
            return (errorCode >= 500 && errorCode <= 999);
        }

        public static string translateTableDotToXml(string inpName, string headerObjTableName = "")
        {
            bool tempBool = GetFldLib().isField(inpName);
            string tempString = string.Empty;
            if (!tempBool)
            {
                return "";
            }

            tempString = GetFldLib().getObjNameByTable(inpName.Substring(0, Math.Min(inpName.Length, 6)), headerObjTableName);
            if (tempString != "")
            {
                return tempString + DOT + GetFldLib().XmlTag(inpName);
            }

            return "";
        }

        public static enumAddKey getAddKeyRelationship(string strTableDotName)
        {
            int iRet = GetFldLib().UsrAdd(
                strTableDotName.Substring(0, Math.Min(strTableDotName.Length, 6)),
                strTableDotName.Substring(strTableDotName.Length - Math.Min(strTableDotName.Length, 6)));

            if (iRet == -1)
            {
                return enumAddKey.eInvalidInput;
            }

            if (iRet == 0)
            {
                return enumAddKey.eAddNotAllowed;
            }

            if (iRet == 1)
            {
                return enumAddKey.eAddKeyRequired;
            }

            return enumAddKey.eInvalidInput;
        }

        // fmtXMLDate2MBDate()
        // Convert XML date format (either ISO 8601 or DATE) to MB date format.
        public static string fmtXMLDate2MBDate(string STRDATE)
        {
            if (STRDATE.Length < 10)
            {
                return string.Empty;
            }

            string fmttedDate = STRDATE.Replace("-", "/");
            fmttedDate = fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 10));

            if ((int)Mod_Gate.GetProductEdition() == (int)ProductEdition.US || !Date.IsCanadaDateFormat())
            {
                fmttedDate = fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 5)) + "/" + fmttedDate.Substring(0, Math.Min(fmttedDate.Length, 4));
            }
            else
            {
                fmttedDate = fmttedDate.Substring(fmttedDate.Length - 2) + "/" + fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 5), 2) + "/" + fmttedDate.Substring(0, Math.Min(fmttedDate.Length, 4));
            }

            return fmttedDate;
        }

        // fmtMBDate2XMLDate()
        // Convert MB date format to XML DateTable format (ISO 8601).
        public static string fmtMBDate2XMLDate(string STRDATE)
        {
            string fmtMBDate2XMLDate = string.Empty;
            fmtMBDate2XMLDate = "";
            if (STRDATE == "")
            {
                return fmtMBDate2XMLDate;
            }

            string fmttedDate = STRDATE.Replace("/", "-");

            if ((int)Mod_Gate.GetProductEdition() == (int)ProductEdition.US || !Date.IsCanadaDateFormat())
            {
                fmttedDate = fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 4)) + "-" + fmttedDate.Substring(0, Math.Min(fmttedDate.Length, 5));
            }
            else
            {
                fmttedDate = fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 4)) + "-" + fmttedDate.Substring(fmttedDate.Length - Math.Min(fmttedDate.Length, 7), 2) + "-" + fmttedDate.Substring(0, Math.Min(fmttedDate.Length, 2));
            }

            // First check the length
            if (fmttedDate.Length < 10)
            {
                return fmtMBDate2XMLDate;
            }

            // Then validate the chars...
            if (fmttedDate[4].ToString() != "-" || fmttedDate[7].ToString() != "-")
            {
                return fmtMBDate2XMLDate;
            }

            return fmttedDate;
        }

        // fmtXMLTime2MBTime()
        // Convert an XML time (ISO 8601) format to MB 12-hour format.
        public static string fmtXMLTime2MBTime(string strTime)
        {
            string fmtXMLTime2MBTime = string.Empty;
            int MBTime = 0;
            if (strTime.Length < 5)
            {
                fmtXMLTime2MBTime = "";
            }
            else
            {
                MBTime = int.Parse(strTime.Substring(0, Math.Min(strTime.Length, 2)));
                if (MBTime > 11)
                {
                    fmtXMLTime2MBTime = " PM";
                }
                else
                {
                    fmtXMLTime2MBTime = " AM";
                    if (MBTime == 0)
                    {
                        MBTime = 12;
                    }
                }

                // If the hour is greater than 12, subtract 12 to convert to 12 hour format
                if (MBTime > 12)
                {
                    MBTime -= 12;
                }

                fmtXMLTime2MBTime = MBTime.ToString() + strTime.Substring(2, 3) + fmtXMLTime2MBTime;
            }

            return fmtXMLTime2MBTime;
        }

        // fmtMBTime2XMLTime()
        // Format 12 hour time to Sage Timezone Neutal/Sage Timezone Specific time format.
        // Convert an MB 12-hour time format to XML using ISO 8601 time format.
        public static string fmtMBTime2XMLTime(string strTime)
        {
            string fmtMBTime2XMLTime = string.Empty;
            int MBTime = 0;
            int MBPos = 0;
            if (strTime == "")
            {
                fmtMBTime2XMLTime = "";
            }
            else if (strTime.Length < 5)
            {
                fmtMBTime2XMLTime = "00:00:00";
            }
            else
            {
                MBPos = strTime.IndexOf(':') + 1;
                if (MBPos < 2 || MBPos > 3)
                {
                    fmtMBTime2XMLTime = "00:00:00";
                }
                else
                {
                    MBTime = int.Parse(strTime.Substring(0, Math.Min(strTime.Length, MBPos - 1)));
                    if (string.Compare(strTime.Substring(strTime.Length - Math.Min(strTime.Length, 2)).ToUpper(), "PM") == 0)
                    {
                        if (MBTime < 12)
                        {
                            MBTime += 12;
                        }
                    }
                    else
                    {
                        if (MBTime == 12)
                        {
                            MBTime = 0;
                        }
                    }

                    // XML time includes seconds (default to :00)
                    fmtMBTime2XMLTime = MBTime.ToString() + ":" + strTime.Substring(MBPos, 2) + ":00";

                    // Pad with a zero so that it has an accurate length
                    if (MBTime < 10)
                    {
                        fmtMBTime2XMLTime = "0" + fmtMBTime2XMLTime;
                    }
                }
            }
            return fmtMBTime2XMLTime;
        }

        public static bool matchStringArrays(string[] s1, string[] s2)
        {
            bool matchStringArrays = false;
            try
            {
                int upperBnd = 0;
                upperBnd = s1.GetUpperBound(0);

                if (s2.GetUpperBound(0) != upperBnd)
                {
                    return matchStringArrays;
                }

                for (int i = 0; i <= upperBnd; i++)
                {
                    if (s1[i] != null && s2[i] != null)
                    {
                        if (String.Compare(s1[i].ToLower(), s2[i].ToLower()) != 0)
                        {
                            return matchStringArrays;
                        }
                    }
                }

                matchStringArrays = true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return matchStringArrays;
        }

        private static bool parseCmdLine(ref string strCmdLine, typeCmdFlags udtCmdFlags)
        {
            string strParsed = string.Empty;
            string strVal = string.Empty;

            // Parse strCmdLine into its options/parameters, and store those into the
            // udtCmdFlags structure.
            while (strCmdLine.Length > 0)
            {
                strParsed = MBString.Str_Nxt_Str(1, ref strCmdLine, " ");
                if (strParsed.Length > 0)
                {
                    // Executable filename is C2CMB.EXE PrgDrive=<path>
                    strVal = MBString.Str_Nxt_Str(1, ref strParsed, "=");
                    if (strParsed.Length > 0)
                    {
                        switch (strVal)
                        {
                            case "PrgDrive":
                                // Company drive
                                udtCmdFlags.strProgDrive = strParsed;
                                break;

                            case "PrgVersion":
                                // Sage 100 Contractor version (workstation code drive)
                                udtCmdFlags.strProgVersion = strParsed;
                                break;

                            case "SuperUser":
                                udtCmdFlags.strSuperUser = strParsed;
                                break;

                            case "UseSchema":
                                // Use XML Schema validation...
                                udtCmdFlags.bUseSchema = (strParsed.Substring(0, Math.Min(strParsed.Length, 1)).ToUpper() != "F");
                                break;
                        }  // valid parameters to executable...
                    }
                }  // Any more options/params...
            }  // While any command line left...

            return false;
        }

        // Wait()
        // Hold processing for a length of time
        // Use this function to put a delay into the processor by requesting
        // a part of a second.
        public static void Wait(int lngMilliseconds)
        {
            int lngEndTime = 0;
            // set our bais for the endtime
            lngEndTime = Environment.TickCount + lngMilliseconds;
            // lets loop until we pass our time bais
            while ((lngEndTime) > Environment.TickCount)
            {
                System.Windows.Forms.Application.DoEvents();
            }

        }

        // ArrayResize(source array. One or more new upper bounds for the source array)
        // Resize an array in an API object.
        public static Array ArrayResize(Array array, params int[] lengths)
        {
            // preliminary - guarantee that the new array is of the same
            // rank as the original
            if (lengths.Length != array.Rank)
            {
                throw new ArgumentOutOfRangeException("lengths", "the rank of the old and the new must match");
            }

            // initialize a new array to hold the lengths to which
            // the combination is to be copied. This ensures that
            // we don't try to copy more than either array contains.
            int[] lengths2 = new int[lengths.Length];
            // check that every length is feasible and compare to
            // the current lengths; if the supplied length is lesser,
            // store the suppled length in lengths2 for future use,
            // otherwise keep this length.
            bool copynow = true;
            for (int i = 0; i < lengths.Length; i++)
            {
                if (lengths[i] < 0)
                {
                    throw new ArgumentOutOfRangeException("lengths", "the length of any diminsion of the array must be positive");
                }

                lengths2[i] = Math.Min(lengths[i], array.GetLength(i));
                if (lengths[i] == 0)
                {
                    copynow = false;
                }
            }

            Array array2 = Array.CreateInstance(array.GetType().GetElementType(), lengths);
            int[] idx = new int[lengths.Length];
            while (copynow)
            {
                array2.SetValue(array.GetValue(idx), idx);
                idx[0]++;
                for (int i = 0; idx[i] >= lengths2[i]; i++)
                {
                    if (i == lengths.Length - 1)
                    {
                        copynow = false;
                        break;
                    }

                    idx[i] = 0;
                    idx[i + 1]++;
                }
            }
            return array2;
        }

        // Lgr_Job_Cst()
        // Log costs to the JobCst table.
        public static void Lgr_Job_Cst(Transaction transaction, mbAPIDataHandler dh, decimal Rec, decimal Vnd, string[] TrnTxt, int PrdSet, int postingYear)
        {
            int tableIdx = dh.findLineTable("jobcst");
            int lastRowJC = dh.get_LinesRowCount(tableIdx);

            for (int i = 1; i <= lastRowJC; i++)
            {
                if (dh.RowHasData(tableIdx, i - 1))
                {
                    dh.CurrentLine = i;

                    decimal costAmount = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));

                    if (Math.Abs(costAmount) > 0)
                    {
                        List<RecordDataInfo> recordDataInfo = new List<RecordDataInfo>();
                        recordDataInfo.Add(new RecordDataInfo("wrkord", dh.GetValue("jobcst.wrkord")));
                        recordDataInfo.Add(new RecordDataInfo("jobnum", dh.GetValue("jobcst.jobnum")));
                        recordDataInfo.Add(new RecordDataInfo("trnnum", TrnTxt[2]));
                        recordDataInfo.Add(new RecordDataInfo("dscrpt", dh.GetValue("jobcst.dscrpt")));
                        recordDataInfo.Add(new RecordDataInfo("trndte", TrnTxt[3]));
                        recordDataInfo.Add(new RecordDataInfo("entdte", MBDate.CurDte()));
                        recordDataInfo.Add(new RecordDataInfo("actprd", PrdSet.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("srcnum", TrnTxt[7]));
                        recordDataInfo.Add(new RecordDataInfo("status", "1"));
                        recordDataInfo.Add(new RecordDataInfo("bllsts", "1"));
                        recordDataInfo.Add(new RecordDataInfo("phsnum", dh.GetValue("jobcst.phsnum")));
                        recordDataInfo.Add(new RecordDataInfo("cstcde", dh.GetValue("jobcst.cstcde")));
                        recordDataInfo.Add(new RecordDataInfo("csttyp", dh.GetValue("jobcst.csttyp")));
                        recordDataInfo.Add(new RecordDataInfo("vndnum", Vnd.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("cstamt", costAmount.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("blgamt", costAmount.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("lgrrec", Rec.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("usrnme", GetSession().userName));
                        recordDataInfo.Add(new RecordDataInfo("ntetxt", dh.GetValue("jobcst.ntetxt")));
                        recordDataInfo.Add(new RecordDataInfo("postyr", postingYear.ToString()));

                        string errMsg = string.Empty;
                        MiddleMan.AddNewParentRecord(transaction, "jobcst", recordDataInfo, out errMsg);
                    }
                }
            }
        }

        public static void LgrGLSourceJobCst(Transaction transaction, mbAPIDataHandler dh, decimal Rec, decimal Vnd, string[] TrnTxt, int PrdSet, int postingYear)
        {
            int tableIdx = dh.findLineTable("jobcst");
            int lastRowJC = dh.get_LinesRowCount(tableIdx);

            for (int i = 1; i <= lastRowJC; i++)
            {

                if (dh.RowHasData(tableIdx, i - 1))
                {
                    dh.CurrentLine = i;

                    decimal costAmount = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));

                    if (Math.Abs(costAmount) > 0)
                    {
                        List<RecordDataInfo> recordDataInfo = new List<RecordDataInfo>();
                        recordDataInfo.Add(new RecordDataInfo("wrkord", dh.GetValue("jobcst.wrkord")));
                        recordDataInfo.Add(new RecordDataInfo("jobnum", dh.GetValue("jobcst.jobnum")));
                        recordDataInfo.Add(new RecordDataInfo("trnnum", TrnTxt[2]));
                        recordDataInfo.Add(new RecordDataInfo("dscrpt", dh.GetValue("jobcst.dscrpt")));
                        recordDataInfo.Add(new RecordDataInfo("trndte", TrnTxt[3]));
                        recordDataInfo.Add(new RecordDataInfo("entdte", MBDate.CurDte()));
                        recordDataInfo.Add(new RecordDataInfo("actprd", PrdSet.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("srcnum", TrnTxt[7]));
                        recordDataInfo.Add(new RecordDataInfo("status", "1"));
                        recordDataInfo.Add(new RecordDataInfo("bllsts", "1"));
                        recordDataInfo.Add(new RecordDataInfo("phsnum", dh.GetValue("jobcst.phsnum")));
                        recordDataInfo.Add(new RecordDataInfo("cstcde", dh.GetValue("jobcst.cstcde")));
                        recordDataInfo.Add(new RecordDataInfo("csttyp", dh.GetValue("jobcst.csttyp")));
                        recordDataInfo.Add(new RecordDataInfo("vndnum", Vnd.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("cstamt", costAmount.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("blgamt", costAmount.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("lgrrec", Rec.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("usrnme", GetSession().userName));
                        recordDataInfo.Add(new RecordDataInfo("ntetxt", dh.GetValue("jobcst.ntetxt")));
                        recordDataInfo.Add(new RecordDataInfo("postyr", postingYear.ToString()));

                        //GL Payroll fields
                        recordDataInfo.Add(new RecordDataInfo("empnum", dh.GetValue("jobcst.empnum")));
                        recordDataInfo.Add(new RecordDataInfo("paytyp", dh.GetValue("jobcst.paytyp")));
                        recordDataInfo.Add(new RecordDataInfo("csthrs", dh.GetValue("jobcst.csthrs")));
                        recordDataInfo.Add(new RecordDataInfo("pieces", dh.GetValue("jobcst.pieces")));
                        recordDataInfo.Add(new RecordDataInfo("grswge", dh.GetValue("jobcst.grswge")));

                        string errMsg = string.Empty;
                        MiddleMan.AddNewParentRecord(transaction, "jobcst", recordDataInfo, out errMsg);
                    }
                }
            }
        }

        // Lgr_Eqp_Cst()
        // Log costs to the EqpCst table.
        public static void Lgr_Eqp_Cst(Transaction transaction, mbAPIDataHandler dh, decimal Rec, decimal Vnd, string[] TrnTxt, int PrdSet, int postingYear)
        {
            int tableIdx = dh.findLineTable("eqpcst");
            int lastRowEC = dh.get_LinesRowCount(tableIdx);

            for (int i = 1; i <= lastRowEC; i++)
            {
                if (dh.RowHasData(tableIdx, i - 1))
                {
                    dh.CurrentLine = i;

                    decimal costAmount = MBString.Str_Num_Val(dh.GetValue("eqpcst.cstamt"));

                    if (Math.Abs(costAmount) > 0)
                    {
                        List<RecordDataInfo> recordDataInfo = new List<RecordDataInfo>();
                        recordDataInfo.Add(new RecordDataInfo("eqpnum", dh.GetValue("eqpcst.eqpnum")));
                        recordDataInfo.Add(new RecordDataInfo("trnnum", TrnTxt[2]));
                        recordDataInfo.Add(new RecordDataInfo("dscrpt", dh.GetValue("eqpcst.dscrpt")));
                        recordDataInfo.Add(new RecordDataInfo("trndte", TrnTxt[3]));
                        recordDataInfo.Add(new RecordDataInfo("entdte", MBDate.CurDte()));
                        recordDataInfo.Add(new RecordDataInfo("actprd", PrdSet.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("srcnum", TrnTxt[7]));
                        recordDataInfo.Add(new RecordDataInfo("status", "1"));
                        recordDataInfo.Add(new RecordDataInfo("cstcde", dh.GetValue("eqpcst.cstcde")));
                        recordDataInfo.Add(new RecordDataInfo("csttyp", dh.GetValue("eqpcst.csttyp")));
                        recordDataInfo.Add(new RecordDataInfo("vndnum", Vnd.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("cstamt", costAmount.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("usrnme", GetSession().userName));
                        recordDataInfo.Add(new RecordDataInfo("lgrrec", Rec.ToString()));
                        recordDataInfo.Add(new RecordDataInfo("ntetxt", dh.GetValue("eqpcst.ntetxt")));
                        recordDataInfo.Add(new RecordDataInfo("postyr", postingYear.ToString()));

                        string errMsg = string.Empty;
                        MiddleMan.AddNewParentRecord(transaction, "EqpCst", recordDataInfo, out errMsg);
                    }
                }
            }
        }

        // Lgr_Part_Qty_Validation()
        // Updates quanity total for all stocked parts.
        public static bool Lgr_Part_Qty_Validation(Connection connection, mbAPIDataHandler dh, int intSrcNum, int intInvMethod, out string failureMessage)
        {
            bool Lgr_Part_Qty_Validation = false;
            decimal dblQtyOrd = 0;
            decimal dblQtyRcv = 0;
            double strInvQty = 0;
            decimal Prt = 0;
            decimal Act = 0;
            failureMessage = string.Empty;
            bool blnInvTst = false;
            InventoryProcessor.InvPartQtyTotal[] InvQtyTst = new InventoryProcessor.InvPartQtyTotal[1];

            Lgr_Part_Qty_Validation = true;

            // nothing to validate
            if (intInvMethod == 0)
            {
                return Lgr_Part_Qty_Validation;
            }

            switch (intSrcNum)
            {
                case 11:
                case 13:
                case 22:
                case 23:
                case 26:
                break;
                default:
                    return Lgr_Part_Qty_Validation;
            }

            for (int tableIdx = 0; tableIdx <= dh.LinesTableCount - 1; tableIdx++)
            {
                if (dh.get_LinesTableName(tableIdx).ToLower() == "apivln")
                {
                    // Loop through all the data lines
                    for (int i = 1; i <= dh.get_LinesRowCount(tableIdx); i++)
                    {
                        Act = 0;
                        Prt = 0;
                        strInvQty = 0;
                        dblQtyRcv = 0;
                        dblQtyOrd = 0;

                        if (dh.RowHasData(tableIdx, i - 1))
                        {
                            dh.CurrentLine = i;
                            Act = MBString.Str_Num_Val(dh.GetValue("apivln.actnum"));
                            Prt = MBString.Str_Num_Val(dh.GetValue("apivln.prtnum"));
                            strInvQty = (double)MBString.Str_Num_Val(dh.GetValue("apivln.linqty"));

                            if (strInvQty < 0)
                            {
                                // Credit
                                dblQtyOrd = MBString.Str_Num_Val(dh.GetValue("apivln.invloc"));
                            }
                            else
                            {
                                dblQtyRcv = MBString.Str_Num_Val(dh.GetValue("apivln.invloc"));
                            }

                            if (strInvQty != 0)
                            {
                                if (MBString.Str_Num_Val(MiddleMan.GetField(connection, "tkfprt", "stkitm", Prt.ToString(), "recnum"))== decimal.One)
                                {
                                    // If stocked item
                                    if (intSrcNum == 11 || intSrcNum == 13)
                                    {
                                        if (Act == LedgerProps.LgrDed[3])
                                        {
                                            InventoryProcessor.Consolidate_Part_Qty(Prt, (strInvQty) * -1, ref blnInvTst, ref InvQtyTst);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // make sure the update was between approved levels and error out
            // with a failure message and userCommit() funtion messages
            if (blnInvTst && InventoryProcessor.Vfy_Total_Qty(connection, false, InvQtyTst, true, out failureMessage))
            {
                Lgr_Part_Qty_Validation = false;
            }

            return Lgr_Part_Qty_Validation;
        }

        /// <summary>
        /// Block posting to admin or misc expense accounts when a cost type has not been assigned
        /// </summary>
        public static bool BlockedAccountUnassignedCostType(Connection connection, decimal[] ledgerCostByType, List<decimal> directExpenseAccountsWithoutCostType, out string failureMessage)
        {
            failureMessage = string.Empty;
            if (LedgerProps.RequireCostTypeOnExpenseAccount == 1)
            {
                //There is no need to check if there are no amounts on the document lines.
                if (Math.Abs(ledgerCostByType[0]) != 0)
                {
                    string strSeperator = string.Empty;
                    foreach (var acnt in directExpenseAccountsWithoutCostType)
                    {
                        // Get account name for the failure message
                        var actName = MiddleMan.GetField(connection, "lgract", "shtnme", acnt.ToString(), "recnum");

                        // Record the account and account name
                        failureMessage = failureMessage + strSeperator + acnt.ToString() + " - " + actName;

                        // Failure message is comma delimited list of accounts
                        strSeperator = ", ";
                    }

                    // Make behavior consistent with other messages blocked from taking action, blocked as a warning
                    // Jira asks that this blocked account message behave as a warning message rather than failure, which was inconsistent with the calculation
                    return true;
                }
            }

            return false;
        }

        // Lgr_Vfy_Cst()
        // Verify the summed LC
        public static int Lgr_Vfy_Cst(Connection connection, mbAPIDataHandler dh, decimal Cst, decimal Abc, decimal WIPCst, decimal[] ledgerCostByType, out string failureMessage, out string warningMessage)
        {
            int Lgr_Vfy_Cst = 0;

            warningMessage = string.Empty;
            decimal tst_amt = 0;
            decimal wip_tst_amt = 0;
            int WIP = 0;
            List<decimal> jobNumbers = new List<decimal>();
            decimal cstJbn = 0;
            decimal[] jobCostTypes = new decimal[10];
            failureMessage = string.Empty;

            int tableIdx = dh.findLineTable("jobcst");
            if (Abc > 0)
            {
                for (int fidx = 1; fidx <= dh.get_LinesRowCount(tableIdx); fidx++)
                {
                    if (dh.RowHasData(tableIdx, fidx - 1))
                    {
                        dh.CurrentLine = fidx;
                        decimal costAmount = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));
                        cstJbn = MBString.Str_Num_Val(dh.GetValue("jobcst.jobnum"));
                        if (Math.Abs(costAmount) > 0)
                        {
                            // Update the Job Status if line # has a Job #
                            // WIP can only be turned on for A/P, A/R, P/R, and Q/C so
                            // there is no need to evaluate PO, Sub, Inv, and SIN transactions.

                            if (!jobNumbers.Contains(cstJbn))
                            {
                                // Job may not exist on line, but if it does, it is a value and the action may be taken!
                                string jobWarning;
                                Dbs_Job_Sts(connection, cstJbn, fidx, ref WIP, out jobWarning);
                                if (jobWarning.Length > 0)
                                {
                                    warningMessage = warningMessage.Length > 0 ? warningMessage + "(#)" + jobWarning : jobWarning;
                                }

                                // WIP can only be turned on if there is a non-zero invoice amount. So,
                                // if this is the first time we are seeing this job number store it
                                // so we don't check again for a different cost line amount
                                jobNumbers.Add(cstJbn);
                            }

                            // add trans amount against total also to get wip_trans_amt
                            int csttyp = (int)MBString.Str_Num_Val(dh.GetValue("jobcst.csttyp"));

                            tst_amt += costAmount;

                            if (WIP == 1)
                            {
                                wip_tst_amt += costAmount;
                            }

                            jobCostTypes[csttyp] += costAmount;
                        }
                    }
                }

                if (tst_amt != Cst)
                {
                    // Checking against actual LC displayed and sent against budget....MUST be equal!
                    // possibly summing job costs backwards
                    if (Abc > 0 && tst_amt == 0)
                    {
                        // can't add: zero cost amt for they key col
                        return 14321;
                    }

                    return 14322;  // Cmd.Logic -> Costs total does not match internal value
                }

                if (VerifyWIP(connection) && wip_tst_amt != WIPCst)
                {
                    return 14323;  // commit not balance: two methods of calculating wip_tst_amt not equal
                }

                if (LedgerProps.RequireCostTypeOnExpenseAccount == 1)
                {
                    for (int i = 1; i < 10; i++)
                    {
                        if (jobCostTypes[i] < ledgerCostByType[i])
                        {                         
                            string costTypeName = MiddleMan.GetField(connection, "csttyp", "typnme", i.ToString(), "recnum");
                            failureMessage = "The job costs of " + MBString.Str_Fmt_Cur(jobCostTypes[i]) + " for " + costTypeName + " cost type is less than the transaction's expense of " + MBString.Str_Fmt_Cur(ledgerCostByType[i]) + ".";

                            return 14324;
                        }
                    }
                }
            }
            else
            {
                for (int fidx = 1; fidx <= dh.get_LinesRowCount(tableIdx); fidx++)
                {
                    if (dh.RowHasData(tableIdx, fidx - 1))
                    {
                        dh.CurrentLine = fidx;
                        decimal costAmount = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));
                        if (Math.Abs(costAmount) > 0)
                        {
                            return 14322;
                        }
                    }
                }
            }

            return Lgr_Vfy_Cst;
        }

        // Lgr_Vfy_Eqc()
        // Verify the summed EC
        public static int Lgr_Vfy_Eqc(Connection connection, mbAPIDataHandler dh, decimal Eqc, decimal Abe, out string warningMessage)
        {
            int Lgr_Vfy_Eqc = 0;
            decimal tst_amt = 0;
            List<decimal> eqpNumbers = new List<decimal>();
            decimal cstEqp = 0;

            int tableIdx = dh.findLineTable("eqpcst");
            warningMessage = string.Empty;

            if (Abe > 0)
            {
                for (int fidx = 1; fidx <= dh.get_LinesRowCount(tableIdx); fidx++)
                {
                    if (dh.RowHasData(tableIdx, fidx - 1))
                    {
                        dh.CurrentLine = fidx;
                        decimal costAmount = MBString.Str_Num_Val(dh.GetValue("eqpcst.cstamt"));
                        cstEqp = MBString.Str_Num_Val(dh.GetValue("eqpcst.eqpnum"));

                        if (Math.Abs(costAmount) > 0)
                        {
                            if (!eqpNumbers.Contains(cstEqp))
                            {
                                // Equipment may not exist on line, but if it does, it is a value and the action may be taken!
                                string equipmentWarning;
                                Dbs_Eqp_Sts(connection, 0, cstEqp, fidx, out equipmentWarning);
                                if (equipmentWarning.Length > 0)
                                {
                                    warningMessage = warningMessage.Length > 0 ? warningMessage + "(#)" + equipmentWarning : equipmentWarning;
                                }
                                eqpNumbers.Add(cstEqp);
                            }

                            tst_amt += costAmount;
                        }
                    }
                }

                // accumulate all, if srcNum
                if (tst_amt != Eqc)
                {
                    // Checking against actual EC displayed and sent against budget....MUST be equal!
                    // possibly summing equip costs backwards
                    if (Abe > 0 && tst_amt == 0)
                    {
                        // can't add: zero cost amt for they key col
                        return 14325;
                    }
                    
                    return 14326;  // Cmd.Logic -> Equip total does not match internal value

                }
            }
            else
            {
                for (int fidx = 1; fidx <= dh.get_LinesRowCount(tableIdx); fidx++)
                {
                    if (dh.RowHasData(tableIdx, fidx - 1))
                    {
                        dh.CurrentLine = fidx;
                        decimal costAmount = MBString.Str_Num_Val(dh.GetValue("eqpcst.cstamt"));
                        if (Math.Abs(costAmount) > 0)
                        {
                            return 14326;
                        }
                    }
                }
            }

            return Lgr_Vfy_Eqc;
        }

        public static bool BudgetIsVerified(Connection connection, mbAPIDataHandler dh, out string failureMessage, out string warningMessage, bool isGLPayroll)
        {
            decimal Cde = 0;
            decimal CstTy = 0;
            decimal Jbn = 0;
            decimal Phs = 0;
            string typNme = string.Empty;
            string cdeNme = string.Empty;
            string jobNme = string.Empty;
            string jobPhsNme = string.Empty;
            decimal jobCost = 0;
            decimal bdgPrc = 0;
            decimal changeTotal = 0;
            failureMessage = string.Empty;
            warningMessage = string.Empty;
            string strSql = string.Empty;
            string[] myBdglin = new string[2];

            JobWarnings.WarningMessageType warnMessageType = JobWarnings.WarningMessageType.NoWarningMessage;
            JobWarnings.WarningToleranceType warnToleranceType = JobWarnings.WarningToleranceType.Unknown;
            decimal warnToleranceAmount = 0;
            decimal warnTolerancePercent = 0;
            decimal warnToleranceNotToExceed = 0;

            int ledTable = dh.findLineTable("jobcst");
            int lastRow = dh.get_LinesRowCount(ledTable);

            bool bIsTolerancePrefOverBudgetExceedEnabled = VerifyOverBudget(connection, ref warnMessageType, ref warnToleranceType, ref warnToleranceAmount, ref warnTolerancePercent, ref warnToleranceNotToExceed);
            List<JobCostLine> jobCostLines = null;
            List<int> costLinesWithUnapprovedChanges = new List<int>();
            if (bIsTolerancePrefOverBudgetExceedEnabled)
            {
                jobCostLines = GetJobCostCostLines(lastRow, dh);
            }

            bool hasBudgetWarning = VerifyCostCodes(connection);

            if (hasBudgetWarning || bIsTolerancePrefOverBudgetExceedEnabled)
            {
                for (int fidx = 1; fidx <= lastRow; fidx++)
                {
                    if (dh.RowHasData(ledTable, fidx - 1))
                    {
                        dh.CurrentLine = fidx;

                        // CstCde and Jobnum must have values for non null actions
                        if (!costLinesWithUnapprovedChanges.Contains(fidx) && dh.GetValue("jobcst.jobnum").Length > 0 && dh.GetValue("jobcst.cstcde").Length > 0)
                        {
                            // Labor distribution is always posted with the labor cost type
                            if (isGLPayroll)
                            {
                                CstTy = 2;
                            }
                            else
                            {
                                CstTy = MBString.Str_Num_Val(dh.GetValue("jobcst.csttyp"));
                            }

                            Jbn = MBString.Str_Num_Val(dh.GetValue("jobcst.jobnum"));
                            Phs = MBString.Str_Num_Val(dh.GetValue("jobcst.phsnum"));
                            Cde = MBString.Str_Num_Val(dh.GetValue("jobcst.cstcde"));
                            jobCost = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));

                            bdgPrc = 0;
                            changeTotal = 0;

                            // Instead of using the BudgetCheckExists and BldgTlc table logic we are just going to check to see if the budget is empty
                            // on each line of the loop.  This will overcome the earlier solution without getting into large code changes.
                            switch ((int)CstTy)
                            {
                                case 1:
                                    {
                                        // Material
                                        strSql = "Select matbdg From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 2:
                                    {
                                        // Labor
                                        strSql = "Select labbdg From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 3:
                                    {
                                        // Equipment
                                        strSql = "Select eqpbdg From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 4:
                                    {
                                        // Subcontracts
                                        strSql = "Select subbdg From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 5:
                                    {
                                        // Other
                                        strSql = "Select othbdg From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 6:
                                    {
                                        // User defined cost type 6
                                        strSql = "Select usrcs6 From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 7:
                                    {
                                        // User defined cost type 7
                                        strSql = "Select usrcs7 From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 8:
                                    {
                                        // User defined cost type 8
                                        strSql = "Select usrcs8 From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }

                                case 9:
                                    {
                                        // User defined cost type 9
                                        strSql = "Select usrcs9 From Bdglin where Bdglin.recnum = " + Jbn.ToString() + " And Bdglin.phsnum = " + Phs.ToString() + " And Bdglin.cstcde = " + Cde.ToString();
                                        myBdglin = new string[2];
                                        RowData rowData = connection.ReadData(strSql);

                                        List<string> dbResults = rowData.GetFieldData();
                                        if (dbResults.Count > 0)
                                        {
                                            myBdglin = MBString.ConvertToStringArray(dbResults[0]);
                                            bdgPrc = MBString.Str_Num_Val(myBdglin[1]);
                                        }

                                        break;
                                    }
                            }

                            changeTotal = Change_Total(connection, Jbn, Phs, Cde, CstTy);

                            if (hasBudgetWarning && bdgPrc + changeTotal == 0)
                            {
                                // Allow users to post to a job with a null budget amount; however
                                // Inform the user of job cost lines that have a null budget amount.
                                // As specified by the Spec, this error appears on each processing attempt
                                // irrespective of the started phase state.
                                jobNme = MiddleMan.GetField(connection, "actrec", "jobnme", Jbn.ToString(), "recnum");

                                if (Phs > 0)
                                {
                                    Dictionary<string, string> colAndValues = new Dictionary<string, string>();
                                    colAndValues.Add("phsnum", Phs.ToString());
                                    colAndValues.Add("recnum", Jbn.ToString());
                                    jobPhsNme = MiddleMan.GetField(connection, "jobphs", "phsnme", colAndValues);
                                }

                                cdeNme = MiddleMan.GetField(connection, "cstcde", "cdenme", Cde.ToString(), "recnum");
                                typNme = MiddleMan.GetField(connection, "csttyp", "typnme", CstTy.ToString(), "recnum");

                                // Synchronize the user experience between the Sage 100 Contractor API and Sage 100 Contractor
                                // Noticed the pattern "\(#\)" does not match the "(#)". Not sure if the "(" is a OR clause delimeter.
                                if (warningMessage.Length > 0)
                                {
                                    warningMessage = warningMessage + "(#)";
                                }

                                warningMessage = warningMessage + "No budget amount found for job cost line# " + fidx.ToString() + ":";
                                warningMessage = warningMessage + " Job: " + Jbn.ToString() + " - " + jobNme;

                                if (Phs > 0)
                                {
                                    warningMessage = warningMessage + ", Phase:      " + Phs.ToString() + " - " + jobPhsNme;
                                }
                                else
                                {
                                    warningMessage = warningMessage + ", Phase: 0 - None";
                                }

                                warningMessage = warningMessage + ", Cost Code:  " + Cde.ToString() + " - " + cdeNme;
                                warningMessage = warningMessage + ", Cost Type:  " + CstTy.ToString() + " - " + typNme;
                            }

                            // Only do this logic one time for each jobcst row
                            if (dh.GetValue("acpinv.pchord").Length == 0 && dh.GetValue("acpinv.ctcnum").Length == 0 && !costLinesWithUnapprovedChanges.Contains(fidx))
                            {
                                if (bIsTolerancePrefOverBudgetExceedEnabled && bdgPrc + changeTotal > 0)
                                {
                                    // Error if over tolerance
                                    costLinesWithUnapprovedChanges.Add(fidx);
                                    decimal jobCostTotal = JobWarnings.CostTotal(connection, Jbn, Phs, Cde, (int)CstTy);
                                    decimal jobPurchaseOrderTotal = JobWarnings.PurchaseOrderTotal(connection, Jbn, Phs, Cde, (int)CstTy, 0);
                                    decimal jobSubcontractTotal = JobWarnings.SubcontractTotal(connection, Jbn, Phs, Cde, (int)CstTy, 0);

                                    var costLinesWithSameCostData =
                                        from costLine in jobCostLines
                                        where costLine.CostCode == Cde && costLine.CostType == (int)CstTy && costLine.JobNumber == Jbn && costLine.PhaseNumber == Phs select costLine;

                                    decimal adjustedCostAmount = 0;
                                    int overTolerenceRow = 0;
                                    decimal toleranceAmount = 0;
                                    decimal calculatedTotalBudget = bdgPrc + changeTotal;
                                    decimal existingJobCostsTotalAmount = jobCostTotal + jobPurchaseOrderTotal + jobSubcontractTotal;
                                    decimal originalVariance = calculatedTotalBudget - existingJobCostsTotalAmount;

                                    foreach (var nextRow in costLinesWithSameCostData)
                                    {
                                        // A warning with a line containing the same job cost data must only be issued once.
                                        costLinesWithUnapprovedChanges.Add(nextRow.RowNumber);
                                        adjustedCostAmount += nextRow.CostAmount;

                                        if (originalVariance - adjustedCostAmount < 0)
                                        {
                                            decimal restOfVarianceAmount = Math.Abs(originalVariance - adjustedCostAmount);
                                            decimal budgetPercentValue = MBNumber.Rnd_Num(warnTolerancePercent / 100 * calculatedTotalBudget, 2);

                                            switch (warnToleranceType)
                                            {
                                                case JobWarnings.WarningToleranceType.Unknown:
                                                    break;

                                                case JobWarnings.WarningToleranceType.NoTolerance:
                                                    if (overTolerenceRow == 0)
                                                    {
                                                        overTolerenceRow = nextRow.RowNumber;
                                                    }

                                                    break;

                                                case JobWarnings.WarningToleranceType.WarningAmount:
                                                    if (restOfVarianceAmount > warnToleranceAmount)
                                                    {
                                                        toleranceAmount = warnToleranceAmount;

                                                        if (overTolerenceRow == 0)
                                                        {
                                                            overTolerenceRow = nextRow.RowNumber;
                                                        }
                                                    }

                                                    break;

                                                case JobWarnings.WarningToleranceType.WarningPercentage:
                                                    if (restOfVarianceAmount > budgetPercentValue)
                                                    {
                                                        toleranceAmount = budgetPercentValue;

                                                        if (overTolerenceRow == 0)
                                                        {
                                                            overTolerenceRow = nextRow.RowNumber;
                                                        }
                                                    }

                                                    break;

                                                case JobWarnings.WarningToleranceType.WarningPercentageLimit:
                                                    if (budgetPercentValue < warnToleranceNotToExceed)
                                                    {
                                                        toleranceAmount = budgetPercentValue;
                                                    }
                                                    else
                                                    {
                                                        toleranceAmount = warnToleranceNotToExceed;
                                                    }

                                                    if (restOfVarianceAmount > toleranceAmount && overTolerenceRow == 0)
                                                    {
                                                        overTolerenceRow = nextRow.RowNumber;
                                                    }

                                                    break;
                                            }
                                        }
                                    }

                                    if (overTolerenceRow > 0)
                                    {
                                        string continueLine = string.Empty;
                                        decimal overTolerenceAmount = jobCostTotal + jobPurchaseOrderTotal + jobSubcontractTotal + adjustedCostAmount - calculatedTotalBudget;

                                        if (costLinesWithSameCostData.Count() > 1)
                                        {
                                            continueLine = " starting on row " + overTolerenceRow.ToString();
                                        }
                                        else
                                        {
                                            continueLine = overTolerenceRow.ToString();
                                        }

                                        // Update required to support P/J phases in API.
                                        var phaseName = string.Empty;
                                        string warnLineDetails = string.Empty;

                                        if (Phs > 0)
                                        {
                                            Dictionary<string, string> colAndValues = new Dictionary<string, string>();
                                            colAndValues.Add("phsnum", Phs.ToString());
                                            colAndValues.Add("recnum", Jbn.ToString());
                                            phaseName = MiddleMan.GetField(connection, "jobphs", "phsnme", colAndValues);
                                        }

                                        if (phaseName.Length == 0)
                                        {
                                            phaseName = "0 - None";
                                        }

                                        warnLineDetails = " Job: " + Jbn.ToString() + " - " + MiddleMan.GetField(connection, "actrec", "jobnme", Jbn.ToString(), "recnum") + ", ";
                                        warnLineDetails = warnLineDetails + "Phase: " + phaseName + ", ";
                                        warnLineDetails = warnLineDetails + "Cost Code: " + Cde.ToString() + " - " + MiddleMan.GetField(connection, "cstcde", "cdenme", Cde.ToString(), "recnum") + ", ";
                                        warnLineDetails = warnLineDetails + "Cost Type: " + CstTy.ToString() + " - " + MiddleMan.GetField(connection, "csttyp", "typnme", CstTy.ToString(), "recnum") + ", ";
                                        warnLineDetails = warnLineDetails + "Job Cost Row: " + continueLine + ", ";
                                        warnLineDetails = warnLineDetails + "Actual + Committed Cost: " + MBString.Str_Fmt_Cur(jobCostTotal + jobPurchaseOrderTotal + jobSubcontractTotal + adjustedCostAmount) + ", ";
                                        warnLineDetails = warnLineDetails + "Budget + Changes: " + MBString.Str_Fmt_Cur(calculatedTotalBudget) + ", ";
                                        warnLineDetails = warnLineDetails + "Variance: " + MBString.Str_Fmt_Cur(overTolerenceAmount) + ", ";
                                        warnLineDetails = warnLineDetails + "Tolerance Amount: " + MBString.Str_Fmt_Cur(toleranceAmount) + ", ";
                                        warnLineDetails = warnLineDetails + "Over Tolerance: " + MBString.Str_Fmt_Cur(overTolerenceAmount - toleranceAmount);

                                        if (warnMessageType == JobWarnings.WarningMessageType.DisplayErrorNoUpdateAllowed)
                                        {
                                            // This is the Caller's error string...
                                            failureMessage = warnLineDetails;
                                            return false;
                                        }
                                        else
                                        {
                                            if (warningMessage.Length > 0)
                                            {
                                                warningMessage = warningMessage + "(#)";
                                            }

                                            warningMessage = warningMessage + "The actual plus committed costs exceeds the budget and approved changes plus the tolerance amount. " + warnLineDetails;
                                        }
                                    }
                                }  // verify "sum" of costs < the budget within tolerance
                            }
                        } // only verify aggregates for lines with a job and cost code
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Helper method to retrieve the line number with additional information
        /// some members of the lastRow has nulls provided. The API considers that as an error.
        /// </summary>
        private static List<JobCostLine> GetJobCostCostLines(int lastRow, mbAPIDataHandler dh)
        {
            int ledTable = dh.findLineTable("jobcst");
            List<JobCostLine> jobCostLines = new List<JobCostLine>();
            for (int fidx = 1; fidx <= lastRow; fidx++)
            {
                if (dh.RowHasData(ledTable, fidx - 1))
                {
                    dh.CurrentLine = fidx;

                    JobCostLine jobCostLine;
                    jobCostLine.RowNumber = fidx;
                    jobCostLine.WorkOrderNumber = dh.GetValue("jobcst.wrkord");
                    jobCostLine.JobNumber = MBString.Str_Num_Val(dh.GetValue("jobcst.jobnum"));
                    jobCostLine.Description = dh.GetValue("jobcst.dscrpt");
                    jobCostLine.PhaseNumber = MBString.Str_Num_Val(dh.GetValue("jobcst.phsnum"));
                    jobCostLine.CostCode = MBString.Str_Num_Val(dh.GetValue("jobcst.cstcde"));
                    jobCostLine.CostType = (int)MBString.Str_Num_Val(dh.GetValue("jobcst.csttyp"));
                    jobCostLine.CostAmount = MBString.Str_Num_Val(dh.GetValue("jobcst.cstamt"));
                    jobCostLine.Note = dh.GetValue("jobcst.ntetxt");

                    jobCostLines.Add(jobCostLine);
                }
            }

            return jobCostLines;
        }

        private static bool VerifyCostCodes(Connection connection)
        {
            bool ttRetVal = true;
            string strOption = "VerifyCostCodes";

            strOption = MBString.Str_Pad_Wrd(strOption, 150, false).ToUpper();
            string temp = MiddleMan.GetField(connection, "MscTbl", "DtaLin", strOption, "dtanme");

            if (temp == "")
                temp = "False";


            if (temp.ToLower().Equals("true"))
                ttRetVal = true;
            else if (temp.ToLower().Equals("false"))
                ttRetVal = false;
            else
                ttRetVal = Convert.ToBoolean(double.Parse(temp));


            return ttRetVal;
        }

        public static decimal Dbs_Fnd_Wrk(Connection connection, string WrkOrd)
        {
            decimal Dbs_Fnd_Wrk = 0;
            // Converted from API 6000 code

            string outStr = string.Empty;
            string recordSet = string.Empty;
            string xWrk = string.Empty;
            if (WrkOrd.Length != 0)
            {
                xWrk = WrkOrd.Trim().Substring(0, Math.Min(WrkOrd.Trim().Length, 20)).ToUpper();
                xWrk = MBString.Str_Pad_Wrd(xWrk, 20, false);
                recordSet = "Select recnum From srvinv Where Ucase$(OrdNum) = '" + xWrk.Replace("'", "''") + " '";
                var token = new string[2];
                RowData rowData = connection.ReadData(recordSet);

                List<string> dbResults = rowData.GetFieldData();
                if (dbResults.Count > 0)
                {
                    token = MBString.ConvertToStringArray(dbResults[0]);
                    Dbs_Fnd_Wrk = MBString.Str_Num_Val(token[1]);
                }
            }

            return Dbs_Fnd_Wrk;
        }

        private static bool VerifyOverBudget(Connection connection, ref JobWarnings.WarningMessageType messageType, ref JobWarnings.WarningToleranceType toleranceType, ref decimal toleranceAmount, ref decimal tolerancePercent, ref decimal toleranceNotToExceed)
        {
            messageType = JobWarnings.WarningMessageType.NoWarningMessage;
            toleranceType = JobWarnings.WarningToleranceType.Unknown;
            toleranceAmount = 0;
            tolerancePercent = 0;
            toleranceNotToExceed = 0;

            JobWarnings.GetOverBudgetSetting(connection, JobWarnings.TransactionType.CommitmentType, ref messageType, ref toleranceType, ref toleranceAmount, ref tolerancePercent, ref toleranceNotToExceed);

            return (messageType == JobWarnings.WarningMessageType.DisplayWarningAllowTemporaryUpdates || messageType == JobWarnings.WarningMessageType.DisplayErrorNoUpdateAllowed);
        }

        private static decimal Change_Total(Connection connection, decimal Jbn, decimal Phs, decimal Cde, decimal CstTy)
        {
            decimal changeTotal = 0;
            string sqlStr = string.Empty;
            string recordSet = string.Empty;
            recordSet = "sbcgln.bdgprc";

            // Select bdgprc of records with the input recnum (jobnum) from
            // the Query where strStatus is Active and the cdecode matches the
            // input cdecode-string (cde) and Joblog.Lgrcsttyp is equal to csttyp.
            sqlStr = "Select " + recordSet +
                     " From sbcgln,prmchg,sbcgln inner join prmchg on sbcgln.recnum = prmchg.recnum where prmchg.jobnum = " + Jbn.ToString() +
                     " And prmchg.phsnum = " + Phs.ToString() +
                     " And prmchg.status = 1" +
                     " And sbcgln.cstcde = " + Cde.ToString() +
                     " And sbcgln.csttyp = " + CstTy.ToString();

            var token = new string[2];

            RowData rowData = MiddleMan.ReadData(connection, sqlStr);
            List<string> dbResults = rowData.GetFieldData();

            foreach (string row in dbResults)
            {
                token = MBString.ConvertToStringArray(row);
                changeTotal = changeTotal + MBString.Str_Num_Val(token[1]);
            }

            return changeTotal;
        }

        private static void Dbs_Eqp_Sts(Connection connection, int Oper, decimal EqpNbr, int LinNum, out string warningMessage)
        {
            warningMessage = string.Empty;
            string outStr = string.Empty;
            int status = 0;
            string eqpNameTxt = string.Empty;
            string lineA = string.Empty;
            string recordSet = string.Empty;
            string strLine = LinNum.ToString();  // just for print
            string strNbr = EqpNbr.ToString();

            recordSet = MiddleMan.GetField(connection, "eqpmnt", "Status,eqpnme", strNbr,"recnum");
            status = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Str(1, ref recordSet, "\t"));
            eqpNameTxt = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Str(1, ref recordSet, "\t");

            switch (status)
            {
                case 2:
                    {
                        // Equipment is Under repair
                        if (Oper == 1)
                        {
                            if (LinNum == 0)
                            {
                                warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Under Repair, but it is being listed on this entry as operated equipment.";
                            }
                            else
                            {
                                warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Under Repair, but it is being listed on this entry as operated equipment. See line " + strLine + ".";
                            }
                        }

                        break;
                    }

                case 3:
                    {
                        // Equipment is Out of Service
                        if (LinNum == 0)
                        {
                            warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Out of Service.";
                        }
                        else
                        {
                            warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Out of Service. See line " + strLine + ".";
                        }

                        break;
                    }

                case 4:
                    {
                        // Equipment is Sold
                        if (LinNum == 0)
                        {
                            warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Sold.";
                        }
                        else
                        {
                            warningMessage = "Equipment# " + EqpNbr.ToString() + " - " + eqpNameTxt + " has a status of Sold. See line " + strLine + ".";
                        }

                        break;
                    }
            }
        }

        private static bool Dbs_Job_Sts(Connection connection, decimal JobNbr, int LinNum, ref int WIP, out string warningMessage)
        {
            bool runnerTest = false;
            warningMessage = string.Empty;
            string jobNameTxt = string.Empty;
            int status = 0;
            string jobTypeTxt = string.Empty;
            string recordSet = string.Empty;
            string strLine = LinNum.ToString();  // just for print
            string strNbr = JobNbr.ToString();

            recordSet = MiddleMan.GetField(connection, "ActRec","status,jobnme,pstwip", strNbr,"recnum");

            status = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Str(1, ref recordSet, "\t"));
            jobNameTxt = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Str(1, ref recordSet, "\t");
            WIP = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Str(1, ref recordSet, "\t"));
            jobTypeTxt = MiddleMan.GetField(connection, "jobsts", "sysjob", status.ToString(), "recnum");

            switch ((int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref jobTypeTxt, "\t")))
            {
                case 1 /* usrSysBid */:
                    {
                        // Job is Bid Proposal
                        warningMessage = "Job# " + JobNbr.ToString() + " - " + jobNameTxt + " has a Bid system status.";
                        runnerTest = true;
                        break;
                    }

                case 2 /* usrSysRsd */:
                    {
                        // Job is Refused
                        warningMessage = "Job# " + JobNbr.ToString() + " - " + jobNameTxt + " has a Refused system status.";
                        runnerTest = true;
                        break;
                    }

                case 5 /* usrSysCmp */:
                    {
                        // Job is Complete
                        warningMessage = "Job# " + JobNbr.ToString() + " - " + jobNameTxt + " has a Complete system status.";
                        runnerTest = true;
                        break;
                    }

                case 6 /* usrSysCld */:
                    {
                        // Job is Closed
                        warningMessage = "Job# " + JobNbr.ToString() + " - " + jobNameTxt + " has a Closed system status.";
                        runnerTest = true;
                        break;
                    }
            }

            return runnerTest;
        }

        private static bool VerifyWIP(Connection connection)
        {
            bool ttRetVal = true;
            string strOption = "VerifyWIP";

            strOption = MBString.Str_Pad_Wrd(strOption, 150, false).ToUpper();
            string temp = MiddleMan.GetField(connection, "MscTbl", "DtaLin", strOption, "dtanme");

            if (temp == "")
                temp = "False";


            if (temp.ToLower().Equals("true"))
                ttRetVal = true;
            else if (temp.ToLower().Equals("false"))
                ttRetVal = false;
            else
                ttRetVal = Convert.ToBoolean(double.Parse(temp));


            return ttRetVal;
        }

        // RegisterServers()
        // Register auxiliary servers with the Operating System.
        public static void RegisterServers()
        {
        }

        public static bool AlreadyStarted()
        {
            return alreadyStarted;
        }

        #endregion Methods
    }

}
