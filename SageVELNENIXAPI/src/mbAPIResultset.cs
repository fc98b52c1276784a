using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using System;
using Sage.S100C.SQL;

namespace Sage.VELNENIX.API
{
    internal class mbAPIResultset
    {
        private const string OBJECT_NAME = "Result Set";

        private int mvarResultRowCount;
        private int mvarResultFieldCount;
        private string[] mvarResultRows = new string[10];
        private string mvarResultFieldNames = string.Empty;

        static mbAPIResultset()
        {
            new mbAPIGlobal();
        }

        public int RowCount
        {
            get
            {
                return mvarResultRowCount;
            }
        }

        public int FieldCount
        {
            get
            {
                return mvarResultFieldCount;
            }
        }

        public int openSQL(Transaction transaction, string strSQL, bool skipJobSecurity, bool skipPayrollSecurity = false)
        {
            // like mbAPIResultset.openSQL but takes a transaction rather than a connection

            string strFldList = "";

            // IN this case 10 array size must be enough
            mvarResultRowCount = 0;
            mvarResultRows = new string[10];

            mvarResultRowCount = doDbsQry(transaction, strSQL, ref strFldList, skipJobSecurity, skipPayrollSecurity);
            mvarResultFieldNames = strFldList;

            return mvarResultRowCount;
        }

        public int openSQL(Connection connection, string strSQL, bool skipJobSecurity, bool skipPayrollSecurity = false)
        {
            string strFldList = "";

            // IN this case 10 array size must be enough
            mvarResultRowCount = 0;
            mvarResultRows = new string[10];

            mvarResultRowCount = doDbsQry(connection, strSQL, ref strFldList, skipJobSecurity, skipPayrollSecurity);
            mvarResultFieldNames = strFldList;

            return mvarResultRowCount;
        }

        public int openSQL(string strSQL, bool skipJobSecurity, bool skipPayrollSecurity = false)
        {
            string strFldList = "";

            // IN this case 10 array size must be enough
            mvarResultRowCount = 0;
            mvarResultRows = new string[10];

            mvarResultRowCount = doDbsQry(strSQL, ref strFldList, skipJobSecurity, skipPayrollSecurity);
            mvarResultFieldNames = strFldList;

            return mvarResultRowCount;
        }

        public int openSQL(string strSQL)
        {
            return openSQL(strSQL, false, false);
        }

        public int openTable(string strTableList)
        {
            bool skipJobSecurity = false;
            return openTable(strTableList, skipJobSecurity);
        }

        public int openTable(string strTableList, bool skipJobSecurity)
        {
            string strFldList = "*";

            string strSQL = "Select " + strFldList + " From " + strTableList;

            mvarResultRowCount = 0;
            mvarResultRows = new string[10];
            // IN this case 10 array size must be enough

            mvarResultRowCount = doDbsQry(strSQL, ref strFldList, skipJobSecurity);
            mvarResultFieldNames = strFldList;

            return mvarResultRowCount;
        }

        public int readTableByObjRef(string strTable, string[] strVals)
        {
            string headerTableName = string.Empty;
            return readTableByObjRef(strTable, strVals, headerTableName);
        }

        public int readTableByObjRef(string strTable, string[] strVals, string headerTableName)
        {
            string strWhere = string.Empty;
            string strFldList = "*";
            string strSQL;

            int nrow = 0;

            if (strVals.GetUpperBound(0) == 0)
            {
                // No Qualifying value.
                return nrow;
            }

            strSQL = Sage.VELNENIX.API.mbAPIGlobal.fmtObjRefSql(strTable, ref strVals, strFldList, headerTableName);

            mvarResultRows = new string[10];
            mvarResultRowCount = 0;

            bool skipJobSecurity = true;
            bool skipPayrollSecurity = true;
            bool skipGLSourceSecurity = true;
            mvarResultRowCount = doDbsQry(strSQL, ref strFldList, skipJobSecurity, skipPayrollSecurity, skipGLSourceSecurity);
            mvarResultFieldNames = strFldList;

            return mvarResultRowCount;
        }

        public bool addRow(string strRow)
        {
            // This function should not be accessible to the users of the class.
            // Since the interrnal array "Rows" should be inaccessible.
            mvarResultRowCount = mvarResultRowCount + 1;

            if (!RowPresent(mvarResultRowCount))
            {
                string[] newArray = new string[mvarResultRows.GetUpperBound(0) + 1 + 10];

                if (mvarResultRows != null)
                {
                    Array.Copy(mvarResultRows, newArray, Math.Min(mvarResultRows.Length, newArray.Length));
                }

                mvarResultRows = newArray;
            }

            // OK now add the row on the bottom the array contents
            mvarResultRows[mvarResultRowCount - 1] = strRow;

            return false;
        }

        private bool RowPresent(int lngRowNumber)
        {
            bool RowPresent = false;

            // The actual return value of function should correspond in value to
            // whether the RowNumber falls within the actual array size, and not determin by if the array position is empty.
            // An empty array position should return TRUE if the row number falls within the actual allocated size of the
            // array. IF this returns False, then later on the array allocation will grow by 10 items. since this is False
            // even though the array Allocation size is an array size can already be adequate.
            RowPresent = true;
            if (mvarResultRows.GetUpperBound(0) < lngRowNumber - 1)
            {
                RowPresent = false;
            }
            else
            {
                RowPresent = true;
            }

            return RowPresent;
        }

        public string getRow(int lngRowNumber)
        {
            if (lngRowNumber > 0 && RowPresent(lngRowNumber))
            {
                return mvarResultRows[lngRowNumber - 1];
            }
            else
            {
                return "";
            }
        }

        public string GetField(int lngRowNumber, int intColNumber)
        {
            string Result_0 = getRow(lngRowNumber);

            // Fields are seperated by a TAB character (hex = 09)
            return MBString.Str_Nxt_Str(intColNumber, ref Result_0, "\t");
        }

        public string getFieldName(int intColNumber)
        {
            string strNames = mvarResultFieldNames;
            return MBString.Str_Nxt_Str(intColNumber, ref strNames, ",");
        }

        public string getFieldByName(int lngRowNumber, string strFieldName)
        {
            string getFieldByName = string.Empty;
            string strFldName_List = mvarResultFieldNames;
            string strNextFld = "";

            getFieldByName = "";

            int intCol = 0;
            do
            {
                strNextFld = MBString.Str_Nxt_Str(1, ref strFldName_List, ",").ToUpper();
                intCol = intCol + 1;
                if (strNextFld == strFieldName.ToUpper())
                {
                    // Found it
                    return GetField(lngRowNumber, intCol);
                }
            }
            while (!(strNextFld == strFieldName.ToUpper() || strFldName_List == ""));

            // Parsed the field names string, didn't find it

            return getFieldByName;
        }

        private int doDbsQry(Connection connection, string strSQL, ref string strFldList, bool skipJobSecurity, bool skipPayrollSecurity = false,
          bool skipGLSourceSecurity = false)
        {
            // This routine use to be a wrapper around the database/driver specific
            // query execute routine.  Now it is a wrapper around the rowdata functions.

            RowData rd = MiddleMan_Extensions.ReadData(connection, strSQL, skipJobSecurity, out strFldList, skipPayrollSecurity,
                skipGLSourceSecurity);
            mvarResultFieldCount = MBString.Str_Ins_Cnt(strFldList, ",") + 1;

            System.Collections.Generic.List<string> rowData = rd.GetFieldData();

            foreach (string dataRow in rowData)
            {
                this.addRow(dataRow);
            }

            return rd.Count();
        }

        private int doDbsQry(string strSQL, ref string strFldList, bool skipJobSecurity, bool skipPayrollSecurity = false,
          bool skipGLSourceSecurity = false)
        {
            // This routine use to be a wrapper around the database/driver specific
            // query execute routine.  Now it is a wrapper around the rowdata functions.

            RowData rd = MiddleMan_Extensions.ReadData(mbAPIGlobal.GetController().Session.Connection, strSQL, skipJobSecurity, out strFldList, skipPayrollSecurity, skipGLSourceSecurity);
                        
            mvarResultFieldCount = MBString.Str_Ins_Cnt(strFldList, ",") + 1;

            System.Collections.Generic.List<string> rowData = rd.GetFieldData();

            foreach (string dataRow in rowData)
            {
                this.addRow(dataRow);
            }

            return rd.Count();
        }

        private int doDbsQry(Transaction transaction, string strSQL, ref string strFldList, bool skipJobSecurity, bool skipPayrollSecurity = false)
        {
            // like doDbsQry but uses MiddleMan rather than MiddleMan_Extensions to allow
            // use of a Transaction rather than a connection

            RowData rd = MiddleMan.ReadData(transaction, strSQL, skipJobSecurity, out strFldList, string.Empty,
                skipPayrollSecurity, false);

            mvarResultFieldCount = MBString.Str_Ins_Cnt(strFldList, ",") + 1;

            System.Collections.Generic.List<string> rowData = rd.GetFieldData();

            foreach (string dataRow in rowData)
            {
                this.addRow(dataRow);
            }

            return rd.Count();
        }
    }
}
