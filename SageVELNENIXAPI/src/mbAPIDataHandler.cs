/*
 * Holds one business object in memory: a header row in mvarHeader and a set of line tables in
 * mvarLinesData, each a grid of text cells indexed [field, row] with per-cell, per-row and
 * per-table flags for modified, added and deleted. Init sizes everything from the field library.
 * ReadByObjRef fills the grids with load-time PutValue calls that set no flags, and callers then
 * edit through PutValue, AddLines and setRowDeleted, with CurrentLine choosing the 1-based row.
 * SaveData writes the header and each modified line table inside the caller's transaction,
 * matching stored rows by the _idnum values cached while reading, while deleteData removes the
 * object in a transaction of its own. Per-table key sets hand out line numbers, and private
 * helpers keep linked subcon totals, attachment files and Canadian sales taxes in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.DateUtilities;
using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.FileUtilities;
using Sage.VELNENIX.PathUtilities;

namespace Sage.VELNENIX.API
{
	/// <summary>
	/// Field and column positions passed to the public accessors are local, 0-based indexes into
	/// the header or into one line table; the field library is addressed by adding that table's
	/// first global index, so local column 2 of a table whose block starts at 340 is global field
	/// 342.
	/// </summary>
	class mbAPIDataHandler
	{
		private const string OBJECT_NAME = "Data Handler";
		private const int MAX_LINETABLES = 5;
		/// <summary>
		/// Starting capacity of a new key set's line mapping; addKeyset passes it to
		/// initialiseKeysetMapping, and setKeysetMapping doubles the capacity whenever it fills, so
		/// 10 grows to 20, then 40.
		/// </summary>
		private const int INITIAL_LINEBUFFER_SIZE = 10;

		/// <summary>
		/// Shared field library; every TableInfo.index is a global position in it, and its
		/// TableDotField strings are compared against upper-cased table.field arguments throughout
		/// this class.
		/// </summary>
		mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
		/// <summary>
		/// Field-library index of the object type, set by Init; a zero returned there makes Init
		/// stop before allocating anything.
		/// </summary>
		private int mvarObjectIndex;
		/// <summary>
		/// One cell: its text and whether a change not made on load touched it. Because this is a
		/// struct, GetRowData and ReorderTakeoffLines copy cells by value.
		/// </summary>
		private struct fieldinfo
		{
			public string data;
			public bool bModified;
		}
		/// <summary>
		/// Header cells, one per header field, in the same order as the header table's block in the
		/// field library.
		/// </summary>
		private fieldinfo[] mvarHeader;
		private string mvarObjName = string.Empty;
		public string strLabel = string.Empty;
		/// <summary>
		/// Describes the header or one line table: its name, first global field index, field count,
		/// whether any edit flagged it, how many rows are held, its key sets, and the _idnum
		/// lookups that SaveData uses to update stored rows instead of inserting them again.
		/// </summary>
		private struct TableInfo
		{
			public string name;
			public int index;
			public int FieldCount;
			public bool bModified;
			public int RowCount;
			public KeySetInfo[] keyset;
			public string ObjectName;
            /// <summary>
            /// Filled by AddToGUIDRowDictionary and AddToGUIDCompositKeys with each loaded row's
            /// _idnum and 1-based line number; SaveData shifts these numbers down when rows are
            /// removed.
            /// </summary>
            public List<LineGUIDKey> LineGUIDRowNumber;
            /// <summary>
            /// Filled only for schlin, mapping a task number to that line's _idnum; SaveData uses
            /// it to set _idref on schemp, scheqp, schprd and schsub rows.
            /// </summary>
            public Dictionary<decimal, string> ScheduleTaskNumberLineGUID;
            /// <summary>
            /// Used for tkflin, prplin, unprln and bdglin, where a stored row is found by item
            /// and/or phase plus line number rather than by line number alone.
            /// </summary>
            public List<LineGuidCompoundKey> LineGUIDCompoundKeys;
        }
        private TableInfo mvarHeaderInfo;
		/// <summary>
		/// Number of line tables. The arrays below get one slot more than this, so loops bounded by
		/// &lt;= mvarLinesTables also reach a spare slot whose name stays null, which is why
		/// AddLines tests the name for null.
		/// </summary>
		private int mvarLinesTables;
		private TableInfo[] mvarLinesInfo;
		/// <summary>
		/// A group of line rows sharing the same key values: strKeys holds those values with slot 0
		/// left empty as getKeyVals builds them, nLines counts rows read into the group,
		/// nCurLineNum is the last line number advanceKeysetLine gave out, and currLineMapping
		/// lists the CurrentLine of each row added to the group.
		/// </summary>
		private struct KeySetInfo
		{
			public string[] strKeys;
			public int nLines;
			public int nCurLineNum;
			public KeySetMappingInfo currLineMapping;
		}
		/// <summary>
		/// A growable 1-based list: nDataMappingArray[1..nUsedLength] hold CurrentLine values,
		/// nAllocLength is the usable capacity, and slot 0 is never written.
		/// </summary>
		private struct KeySetMappingInfo
		{
			public int nAllocLength;
			public int nUsedLength;
			public int[] nDataMappingArray;
		}
		/// <summary>
		/// Row flags: bModified is set by PutValue and setFieldModified, bDelete by setRowDeleted,
		/// and bAdded by AddLines when called with bNew; SaveData removes deleted rows from storage
		/// and skips them when writing.
		/// </summary>
		private struct RowInfo
		{
			public Boolean bModified;
			public Boolean bDelete;
			public Boolean bAdded;
		}
		private struct LinesRowData
		{
			public RowInfo[] RowData;
		}
		/// <summary>
		/// One LinesRowData per line-table slot; RowData has one entry per held row, 0-based.
		/// </summary>
		private LinesRowData[] mvarLinesRowInfo;
		private struct LinesData
		{
			public fieldinfo[,] fieldData;
		}
		/// <summary>
		/// fieldData is sized [FieldCount + 1, rows], one field slot more than the field library
		/// lists for the table; rows are 0-based.
		/// </summary>
		private LinesData[] mvarLinesData;
		/// <summary>
		/// 1-based row read by GetValue, PutValue and setFieldModified for non-UDF line tables.
		/// Several methods assign this field directly and so bypass the clamp in CurrentLine;
		/// getLineKeyValsForIndex saves and restores it around its lookup.
		/// </summary>
		private int mCurrentLine;
		private int rCode; //serves no purpose at this time
        /// <summary>
        /// Key values of the saved header from getKeyVals, so slot 0 is empty and slot 1 is the
        /// first key; PublishData sends slot 1 as the work order number and getObjVals returns a
        /// copy.
        /// </summary>
        private string[] mStrObjRefVals;
        /// <summary>
        /// Object-specific validation, calculation and publishing. It is set once through
        /// setObjStateHandler and is then called without a null test by PublishData, deleteData,
        /// validateObject, validateFields and calculateFields.
        /// </summary>
        private MBObjStateHandler mStateHandler;
        /// <summary>
        /// Result set reused by ReadByObjRef for the header and then for each line table; it is set
        /// to null when reading ends or fails.
        /// </summary>
        private mbAPIResultset aRes;

		/// <summary>
		/// Receives a work-order refresh message after a publishing save or delete.
		/// </summary>
		private Sage.VELNENIX.Refresh.RefreshManager.DispatchBoardRefreshMonitor _monitor = new Sage.VELNENIX.Refresh.RefreshManager.DispatchBoardRefreshMonitor();
        /// <summary>
        /// Receives a restricted-employee message when an Employee's employ.admacs value changes
        /// and is published.
        /// </summary>
        private Sage.VELNENIX.Refresh.RefreshManager.RestrictedEmployeeRefreshMonitor _employeeMonitor = new Sage.VELNENIX.Refresh.RefreshManager.RestrictedEmployeeRefreshMonitor();

        /// <summary>
        /// Runs once before the first instance is built, so mbAPIGlobal's constructor has run
        /// before the mFldLib initialiser calls mbAPIGlobal.GetFldLib.
        /// </summary>
        static mbAPIDataHandler()
        {
            new mbAPIGlobal();
        }

        ~mbAPIDataHandler()
        {
        }

        /// <summary>
        /// Set by AddLines whenever rows are added to tkflin (true only when bNew is true) and
        /// cleared at the end of ReorderTakeoffLines.
        /// </summary>
        private Boolean bIsRowAddedToTakeoffLines;
        public Boolean IsRowAddedToTakeoffLines
        {
            get
            {
                return bIsRowAddedToTakeoffLines;
            }
            private set
            {
                bIsRowAddedToTakeoffLines = value;
            }
        }

		/// <summary>
		/// Only the first handler is kept; later calls leave the attached one in place.
		/// </summary>
		public void setObjStateHandler(MBObjStateHandler o)
		{
			if (mStateHandler == null)
			{
				mStateHandler = o;
			}
		}

		/// <summary>
		/// Values below 1 are stored as 1, so setting 0 or -3 selects row 1; rows above RowCount
		/// are accepted as given.
		/// </summary>
		public int CurrentLine
		{
			get
			{
				return mCurrentLine;
			}
			set
			{
				if (value < 1) { mCurrentLine = 1; }
				else { mCurrentLine = value; }
			}
		}

		public string HeaderTableName
		{
			get
			{
				return mvarHeaderInfo.name;
			}
		}
		public int HeaderFieldCount
		{
			get
			{
				return mvarHeaderInfo.FieldCount;
			}
		}

		/// <summary>
		/// index is the header's local 0-based column; adding mvarHeaderInfo.index makes it a
		/// global field index, and an index outside the header returns an empty string.
		/// </summary>
		public string get_HeaderTableDotFieldName(int index)
		{
			string strName = string.Empty;
			strName = "";
			if (index >= 0 && index < mvarHeaderInfo.FieldCount)
			{
				strName = mFldLib.TableDotField(index + mvarHeaderInfo.index);
			}
			return strName;
		}

		/// <summary>
		/// Returns the bare field name without its table, which SaveData uses as the column name
		/// when writing header values.
		/// </summary>
		public string get_HeaderFieldName(int index)
		{
			string strName = string.Empty;
			strName = "";
			if (index >= 0 && index < mvarHeaderInfo.FieldCount)
			{
				strName = mFldLib.field("", "", index + mvarHeaderInfo.index);
			}
			return strName;
		}

		public bool HeaderModifiedTable
		{
			get
			{
				return mvarHeaderInfo.bModified;
			}
		}
		/// <summary>
		/// Returns false for indexes outside the header, including the -1 that findHdrFld gives for
		/// an unknown field, so PublishData and isLockedObj can pass that result straight in.
		/// </summary>
		public bool get_HeaderFieldModified(int index)
		{
			bool modified = false;
			if (index >= 0 && index < mvarHeaderInfo.FieldCount)
			{
				modified = mvarHeader[index].bModified;
			}
			return modified;
		}

		/// <summary>
		/// Empty string for an index outside the header; otherwise the stored text as last set by
		/// PutValue.
		/// </summary>
		public string get_HeaderData(int index)
		{
			string strVal = string.Empty;
			strVal = "";
			if (index >= 0 && index < mvarHeaderInfo.FieldCount)
			{
				strVal = mvarHeader[index].data;
			}
			return strVal;
		}

		public int LinesTableCount
		{
			get
			{
				return mvarLinesTables;
			}
		}

		/// <summary>
		/// Returns an empty string when the index is not one of the real line-table slots.
		/// </summary>
		public string get_LinesTableName(int index)
		{
			string strName = string.Empty;
			strName = "";
			if (mvarLinesTables > 0 && index >= 0 && index < mvarLinesTables)
			{
				strName = mvarLinesInfo[index].name;
			}
			return strName;
		}

		public string get_LinesObjectName(int index)
		{
			string strName = string.Empty;
			strName = "";
			if (mvarLinesTables > 0 && index >= 0 && index < mvarLinesTables)
			{
				strName = mvarLinesInfo[index].ObjectName;
			}
			return strName;
		}

		/// <summary>
		/// Returns -1 for an unknown table index; callers loop while j &lt;= count - 1, so -1 gives
		/// no iterations.
		/// </summary>
		public int get_LinesFieldCount(int index)
		{
			int k = 0;
			k = -1;
			if (mvarLinesTables > 0 && index >= 0 && index < mvarLinesTables)
			{
				k = mvarLinesInfo[index].FieldCount;
			}
			return k;
		}

		/// <summary>
		/// Returns -1 for an unknown table index; the count is the number of rows held, deleted
		/// rows included.
		/// </summary>
		public int get_LinesRowCount(int index)
		{
			int k = 0;
			k = -1;
			if (mvarLinesTables > 0 && index >= 0 && index < mvarLinesTables)
			{
				k = mvarLinesInfo[index].RowCount;
			}
			return k;
		}

		/// <summary>
		/// Maps a line table's local column to its table.field name through the table's first
		/// global index.
		/// </summary>
		public string get_LinesTableDotFieldName(int intLinesTable, int index)
		{
			string strName = string.Empty;
			strName = "";
			if (intLinesTable >= 0 && intLinesTable <= mvarLinesTables)
			{
				if (mvarLinesTables > 0 && index >= 0 && index <= mvarLinesInfo[intLinesTable].FieldCount)
				{
					strName = mFldLib.TableDotField(index + mvarLinesInfo[intLinesTable].index);
				}
			}
			return strName;
		}

		/// <summary>
		/// Returns the bare column name, used as the RecordDataInfo field name when SaveData and
		/// GetLineTableYesNoFields walk a line table.
		/// </summary>
		public string get_LinesFieldName(int intLinesTable, int index)
		{
			string strName = string.Empty;
			strName = "";
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && index >= 0 && index <= mvarLinesInfo[intLinesTable].FieldCount)
				{
					strName = mFldLib.field("", "", index + mvarLinesInfo[intLinesTable].index);
				}
			}
			return strName;
		}

		/// <summary>
		/// True once any edit, added row or setRowDeleted call has flagged the table; SaveData
		/// writes only tables where this is true.
		/// </summary>
		public bool get_LinesModified(int intLinesTable)
		{
			bool bval = false;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables && mvarLinesTables > 0)
			{
				bval = mvarLinesInfo[intLinesTable].bModified;
			}
			return bval;
		}

		/// <summary>
		/// lngRow is 0-based here, unlike isNewLinesRow, isRowDeleted and setRowDeleted, which take
		/// a 1-based row.
		/// </summary>
		public bool get_LinesRowModified(int intLinesTable, int lngRow)
		{
			bool bval = false;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && lngRow >= 0 && lngRow < mvarLinesInfo[intLinesTable].RowCount)
				{
					bval = mvarLinesRowInfo[intLinesTable].RowData[lngRow].bModified;
				}
			}
			return bval;
		}

		/// <summary>
		/// Reads the flag from fieldData[index, lngRow]; both the row and the column are 0-based.
		/// </summary>
		public bool get_LinesFieldModified(int intLinesTable, int lngRow, int index)
		{
			bool bval = false;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && lngRow >= 0 && lngRow < mvarLinesInfo[intLinesTable].RowCount && index >= 0 && index < mvarLinesInfo[intLinesTable].FieldCount)
				{
					bval = mvarLinesData[intLinesTable].fieldData[index, lngRow].bModified;
				}
			}
			return bval;
		}

		/// <summary>
		/// Reads a cell by 0-based row and local column; an unknown table or row returns an empty
		/// string.
		/// </summary>
		public string get_LinesData(int intLinesTable, int lngRow, int index)
		{
			string strVal = string.Empty;
			strVal = "";
			if (intLinesTable >= 0 && intLinesTable <= mvarLinesTables)
			{
				if (mvarLinesTables > 0 && lngRow >= 0 && lngRow <= mvarLinesInfo[intLinesTable].RowCount - 1 && index >= 0 && index <= mvarLinesInfo[intLinesTable].FieldCount)
				{
					strVal = mvarLinesData[intLinesTable].fieldData[index, lngRow].data;
				}
			}
			return strVal;
		}

		/// <summary>
		/// Same read as get_LinesData, used by SaveData with a 0-based row of mCurrentLine - 1; the
		/// condition has no index &gt;= 0 test.
		/// </summary>
		public string get_LinesDataToPopulateRowData(int intLinesTable, int lngRow, int index)
		{
			string strVal = string.Empty;
			strVal = "";
			if (intLinesTable >= 0 && intLinesTable <= mvarLinesTables && 
                mvarLinesTables > 0 && 
                lngRow >= 0 && 
                lngRow <= mvarLinesInfo[intLinesTable].RowCount - 1 && 
                index <= mvarLinesInfo[intLinesTable].FieldCount)
            {
                strVal = mvarLinesData[intLinesTable].fieldData[index, lngRow].data;
			}
			return strVal;
		}

        /// <summary>
        /// Reads row 0 only, matching how GetValue and PutValue pin UDF tables to their first row,
        /// so a UDF table is treated as one row of custom fields for the header.
        /// </summary>
        public string get_CustomFieldData(int intLinesTable, int index)
        {
            string strVal = string.Empty;
            strVal = "";
            
            if (intLinesTable >= 0 && intLinesTable <= mvarLinesTables &&
                mvarLinesTables > 0 &&
                index <= mvarLinesInfo[intLinesTable].FieldCount)
            {
                strVal = mvarLinesData[intLinesTable].fieldData[index, 0].data;
            }
            return strVal;
        }

		public string ObjName
		{
			get
			{
				return mvarObjName;
			}
		}

		/// <summary>
		/// Case-insensitive match against the real line tables only; the spare slot is never
		/// compared.
		/// </summary>
		public bool isLineTable(string strTbl)
		{
			int i;

			for (i = 0; i <= mvarLinesTables - 1; i++)
			{
				if (string.Compare(mvarLinesInfo[i].name.ToLower(), strTbl.ToLower()) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike isLineTable this match is case-sensitive; a name that matches no table gives 0
		/// rows.
		/// </summary>
		public int getLinesRowCount(string strLTable)
		{
			int iRows = 0;
			int i;

			for (i = 0; i <= mvarLinesTables - 1; i++)
			{
				if (mvarLinesInfo[i].name == strLTable)
				{
					iRows = mvarLinesInfo[i].RowCount;
				}
			}
			return iRows;
		}

		/// <summary>
		/// nRow is 1-based: nRow 3 reads RowData[2]. Rows outside the table report false.
		/// </summary>
		public bool isNewLinesRow(int intLinesTable, int nRow)
		{
			bool bVal = false;
			int rw = nRow - 1;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && rw >= 0 && rw < mvarLinesInfo[intLinesTable].RowCount)
				{
					bVal = mvarLinesRowInfo[intLinesTable].RowData[rw].bAdded;
				}
			}
			return bVal;
		}

		/// <summary>
		/// nRow is 1-based; GetColumnTotal, SaveData and UpdateRelatedSubcontractRecord call it
		/// with a 0-based index plus one.
		/// </summary>
		public bool isRowDeleted(int intLinesTable, int nRow)
		{
			bool bval = false;
			int rw = nRow - 1;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && rw >= 0 && rw < mvarLinesInfo[intLinesTable].RowCount)
				{
					bval = mvarLinesRowInfo[intLinesTable].RowData[rw].bDelete;
				}
			}
			return bval;
		}

		/// <summary>
		/// Only flags the row: its data stays in place and RowCount is unchanged, so later rows
		/// keep their positions until SaveData removes the stored record and shifts the cached line
		/// numbers. The table flag is set as well so that SaveData visits the table.
		/// </summary>
		public bool setRowDeleted(int intLinesTable, int nRow)
		{
			bool bval = false;
			int rw = nRow - 1;
			if (intLinesTable >= 0 && intLinesTable < mvarLinesTables)
			{
				if (mvarLinesTables > 0 && rw >= 0 && rw < mvarLinesInfo[intLinesTable].RowCount)
				{
					mvarLinesRowInfo[intLinesTable].RowData[rw].bDelete = true;
					mvarLinesInfo[intLinesTable].bModified = true;
					bval = true;
				}
			}
			return bval;
		}

		/// <summary>
		/// Case-insensitive; returns the 0-based slot, or -1 when the name is not a line table.
		/// </summary>
		public int findLineTable(string strTableName)
		{
			int i;
			int found;

			found = 0;
			found = -1;
			for (i = 0; i <= mvarLinesTables - 1; i++)
			{
				if (string.Compare(get_LinesTableName(i).ToLower(), strTableName.ToLower()) == 0)
				{
					return i;
				}
			}
			return found;
		}

		/// <summary>
		/// Splits at the first '.', requires the table part to be the header (in any case), then
		/// scans the header block for a field whose TableDotField equals the upper-cased argument.
		/// Returns the local index or -1; an argument with no '.' makes Substring throw.
		/// </summary>
		public int findHdrFld(string strTableDotField)
		{
			int i;
			int found;
			string strTbl = strTableDotField.Substring(0, strTableDotField.IndexOf('.'));
			string strFld = strTableDotField.Substring(strTableDotField.IndexOf('.') + 1);
			found = 0;
			found = -1;
			if (strTbl.ToUpper() == mvarHeaderInfo.name.ToUpper())
			{
				for (i = 0; i <= mvarHeaderInfo.FieldCount - 1; i++)
				{
					if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarHeaderInfo.index + i))
					{
						return i;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Returns the 0-based column of strColumnName in the named line table, or -1; the table
		/// match ignores case and the column match needs TableDotField to equal the upper-cased
		/// table.column.
		/// </summary>
		public int findLinesFld(string strLinesTable, string strColumnName)
		{
			int i;
			int j;
			int found;
			string strTbl = string.Empty;
			string strFld = string.Empty;

			found = -1;
			string fullLinesColumnName = (strLinesTable + "." + strColumnName).ToUpper();
			for (i = 0; i <= mvarLinesTables - 1; i++)
			{
				if (string.Compare(strLinesTable.ToLower(), mvarLinesInfo[i].name.ToLower()) == 0)
				{
					for (j = 0; j <= mvarLinesInfo[i].FieldCount - 1; j++)
					{
						if (fullLinesColumnName == mFldLib.TableDotField(mvarLinesInfo[i].index + j))
						{
							return j;
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// For a line table r is the 1-based row; mCurrentLine is set to r and left there, so
		/// putObjRef builds its key query from that row. The object exists when the query returns
		/// at least one row.
		/// </summary>
		public bool isExistingInstance(string strTable, int r)
 		{
			bool bval = false;
			int i = 0;
			//if including a one-based, relative row (r != 0), check against linesTabTable, otherwise check against header
			if (isLineTable(strTable))
			{
				if (r < 1)
				{
					return bval;
				}
				i = findLineTable(strTable);
				if (r > mvarLinesInfo[i].RowCount)
				{
					return bval;  //cannot be true
				}
				mCurrentLine = r;  //set up key fields
			}
			mbAPIResultset rs = new mbAPIResultset();
			putObjRef(strTable, ref rs);
			if (rs.RowCount > 0)
			{
				bval = true;
			}
			return bval;
		}

		public bool isExistingInstance(string strTable)
		{
			return isExistingInstance(strTable, 0);
		}

		/// <summary>
		/// Sizes the header and line-table buffers for one object type from the field library. All
		/// buffers start empty, RowCount is 0 for every line table, and each table gets a
		/// placeholder key set in slot 0 so real key sets are numbered from 1.
		/// </summary>
		public bool Init(string strObjectType)
		{
			string[] lngLine;
			string[] LinesTableObjNames;
			int LinesTableIndex;

			// A zero index means the field library has no such object type, and nothing is
			// allocated.
			mvarObjectIndex = mFldLib.getObjIndex(strObjectType);
			if (mvarObjectIndex == 0)
			{
				return false;
			}
			mvarObjName = strObjectType;

			//Header Info
			mvarHeaderInfo.name = mFldLib.Table("", mvarObjectIndex);
			// The header's global start index and field count; a header with no fields stops Init.
			mvarHeaderInfo.index = mFldLib.GetFirstTableIndex(mvarHeaderInfo.name);
			mvarHeaderInfo.FieldCount = mFldLib.TableRecords(mvarHeaderInfo.name);
			if (mvarHeaderInfo.FieldCount < 1)
			{
				return false;
			}
			// Every header cell starts as an empty string, so GetValue returns "" rather than null
			// before any load.
			mvarHeader = new fieldinfo[mvarHeaderInfo.FieldCount];
			for (int i = 0; i < mvarHeader.Length; i++)
			{
				mvarHeader[i].data = "";
			}
			// The header keeps one placeholder key set with an empty mapping; key sets are only
			// ever added to line tables.
			mvarHeaderInfo.keyset = new KeySetInfo[1];
			mvarHeaderInfo.keyset[0].strKeys = new string[1];
			mvarHeaderInfo.keyset[0].nLines = 0;
			mvarHeaderInfo.keyset[0].nCurLineNum = 0;
			initialiseKeysetMapping(ref mvarHeaderInfo.keyset[0].currLineMapping, 0);

			//Lines Tables
			lngLine = mFldLib.LinesTables(strObjectType);
			LinesTableObjNames = mFldLib.LinesTablesObjNames(strObjectType);
			// LinesTables returns a 1-based array with slot 0 unused, so its upper bound is the
			// number of line tables and names are taken from lngLine[i + 1]. With upper bound 3,
			// tables at slots 1..3 are stored at 0..2 and the arrays are sized 4.
			mvarLinesTables = lngLine.GetUpperBound(0);
			mvarLinesInfo = new TableInfo[mvarLinesTables + 1];
			mvarLinesRowInfo = new LinesRowData[mvarLinesTables + 1];
			mvarLinesData = new LinesData[mvarLinesTables + 1];
            LinesTableIndex = 0;

			for (int i = 0; i <= mvarLinesTables - 1; i++)
			{
				mvarLinesInfo[i].name = lngLine[i + 1];
				mvarLinesInfo[i].ObjectName = LinesTableObjNames[i+1];
				mvarLinesInfo[i].index = mFldLib.GetFirstTableIndex(mvarLinesInfo[i].name);
				mvarLinesInfo[i].FieldCount = mFldLib.TableRecords(mvarLinesInfo[i].name);
				mvarLinesInfo[i].RowCount = 0;
				// A line table with no fields fails Init unless it is a UDF table, which may have
				// none.
				if (mvarLinesInfo[i].FieldCount < 1 && (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(mvarLinesInfo[i].name.ToLower())))
				{
					return false;
				}
                // Each line table starts with a single placeholder row of FieldCount + 1 empty
                // cells and one RowInfo; AddLines later resizes both to the real row count.
                LinesTableIndex = mvarLinesInfo[i].FieldCount;
                mvarLinesData[i].fieldData = new fieldinfo[LinesTableIndex + 1, 1];
				for (int k = 0; k < (LinesTableIndex + 1); k++)
				{
					mvarLinesData[i].fieldData[k, 0].data = "";
				}
                mvarLinesRowInfo[i].RowData = new RowInfo[1];
				// Slot 0 of each line table's key set array is a placeholder with capacity 0;
				// findKeyset and addKeyset start counting real key sets at 1.
				mvarLinesInfo[i].keyset = new KeySetInfo[1];
				mvarLinesInfo[i].keyset[0].strKeys = new string[1];
				mvarLinesInfo[i].keyset[0].nLines = 0;
				mvarLinesInfo[i].keyset[0].nCurLineNum = 0;
				initialiseKeysetMapping(ref mvarLinesInfo[i].keyset[0].currLineMapping, 0);
			}

			// Goes through the property, so the current row becomes 1.
			CurrentLine = 0;

			return false;
		}

		/// <summary>
		/// Grows a line table by lngNumberOfLines rows (at least 1), keeping existing row flags.
		/// The table name is matched without regard to case; with bNew the new rows are flagged
		/// bAdded. E.g. RowCount 2 plus 3 with bNew gives RowCount 5 with rows 2..4 (0-based)
		/// flagged added.
		/// </summary>
		public bool AddLines(string strTable, int lngNumberOfLines, bool bNew)
		{
            // Adding loaded rows to tkflin with bNew false clears IsRowAddedToTakeoffLines, while
            // adding new rows sets it.
            if (strTable.ToLower() == "tkflin")
            { IsRowAddedToTakeoffLines = bNew; }
			int startRows;
			int currRows;
			int i;
			int currField;
			int tableIndex = 0;

			// The loop also reaches the spare slot past the last line table; its null name is
			// skipped.
			for (i = 0; i <= mvarLinesTables; i++)
			{
				if (mvarLinesInfo[i].name != null && mvarLinesInfo[i].name.ToUpper() == strTable.ToUpper())
				{
					if (lngNumberOfLines < 1)
					{
						lngNumberOfLines = 1;
					}
					startRows = mvarLinesInfo[i].RowCount;
					mvarLinesInfo[i].RowCount = mvarLinesInfo[i].RowCount + lngNumberOfLines;
					currField = mvarLinesInfo[i].FieldCount;
					currRows = mvarLinesInfo[i].RowCount;
                    // RowData is rebuilt at the new length and the old flags copied across, so
                    // existing rows keep their modified, deleted and added states.
                    RowInfo[] temp0 = new RowInfo[currRows];
					if (mvarLinesRowInfo[i].RowData != null) 
                    { Array.Copy(mvarLinesRowInfo[i].RowData, temp0, Math.Min(mvarLinesRowInfo[i].RowData.Length, temp0.Length)); }
                    mvarLinesRowInfo[i].RowData = temp0;
                    int[] temp = new int[2];
                    temp[0] = currField + 1;
                    temp[1] = currRows;
                    // mbAPIGlobal.ArrayResize receives the target dimensions [FieldCount + 1,
                    // RowCount].
                    mvarLinesData[i].fieldData = (fieldinfo[,])mbAPIGlobal.ArrayResize(mvarLinesData[i].fieldData, temp);
                    // Sets the cells of the last row to empty strings when the table is a UDF
                    // table or now holds more than one row.
                    if (Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTable.ToLower()) || currRows > 1)
					{
						for (tableIndex = 0; tableIndex < currField + 1; tableIndex++)
						{
							mvarLinesData[i].fieldData[tableIndex, currRows - 1].data = "";
						}
					}
					if (bNew)
					{
						for (tableIndex = startRows; tableIndex <= currRows - 1; tableIndex++)
						{
							mvarLinesRowInfo[i].RowData[tableIndex].bAdded = true;
						}
					}
				}
			}
            return false;
		}

		public bool AddLines(string strTable, int lngNumberOfLines)
		{
            return AddLines(strTable, lngNumberOfLines, false);
		}

		/// <summary>
		/// Reads the header cell or, for a line table that has rows, the cell at mCurrentLine - 1
		/// (row 0 for UDF tables). Table names are matched without regard to case and the field
		/// needs TableDotField to equal the upper-cased argument. An unknown field or an empty line
		/// table gives "". E.g. with CurrentLine 3, GetValue("sbcgln.bdgprc") reads 0-based row 2.
		/// </summary>
		public string GetValue(string strTableDotField)
		{
			string strValue = string.Empty;

			strValue = "";
			string strTbl = strTableDotField.Substring(0, strTableDotField.IndexOf('.'));
			string strFld = strTableDotField.Substring(strTableDotField.IndexOf('.') + 1);
			int tableIndex = 0;
			if (strTbl.ToUpper() == mvarHeaderInfo.name.ToUpper())
			{
				for (tableIndex = 0; tableIndex <= mvarHeaderInfo.FieldCount - 1; tableIndex++)
				{
					if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarHeaderInfo.index + tableIndex))
					{
						return mvarHeader[tableIndex].data;
					}
				}
			}
			else
			{
				// This loop includes the spare slot; it is passed over because its RowCount stays
				// 0.
				for (int i = 0; i <= mvarLinesTables; i++)
				{
					// A line table with no rows returns "" instead of the placeholder row left by
					// Init.
					if (mvarLinesInfo[i].RowCount > 0 && mvarLinesInfo[i].name.ToUpper() == strTbl.ToUpper())
					{
						int currLine = 0;
						// UDF tables always read row 0, whatever the current row is.
						if (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTbl.ToLower()))
						{
							currLine = mCurrentLine - 1;
						}
						for (tableIndex = 0; tableIndex <= mvarLinesInfo[i].FieldCount - 1; tableIndex++)
						{
							if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarLinesInfo[i].index + tableIndex))
							{
								return mvarLinesData[i].fieldData[tableIndex, currLine].data;
							}
						}
					}
				}
			}
			return strValue;
		}

		/// <summary>
		/// Writes a header cell or a current-row line cell and returns true when the field was
		/// found, even if the value was unchanged; false otherwise. With bOnLoad the value is
		/// stored but no flag is set, as ReadByObjRef does, so loaded data is not written back by
		/// SaveData. Null input is stored as "".
		/// </summary>
		public bool PutValue(string strTableDotField, string strData, bool bOnLoad)
		{
			bool bval = false;
			string strTbl = mbAPIString.GetTable(strTableDotField);
			string strFld = mbAPIString.GetField(strTableDotField);

			if (strData == null)
			{
				strData = "";
			}
			bval = true;
			int tableIndex = 0;
			// Table names are matched without regard to case for both the header and the line
			// tables.
			if (strTbl.ToUpper() == mvarHeaderInfo.name.ToUpper())
			{
				for (tableIndex = 0; tableIndex <= mvarHeaderInfo.FieldCount - 1; tableIndex++)
				{
					if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarHeaderInfo.index + tableIndex))
					{
						// Header values are compared exactly, so a change of case alone counts as
						// a change; an identical value returns early and sets no flags.
						if (mvarHeader[tableIndex].data == strData) { return bval; }
						mvarHeader[tableIndex].data = strData;
						if (!(bOnLoad))
						{
							mvarHeaderInfo.bModified = true;
							mvarHeader[tableIndex].bModified = true;
						}
						return bval;
					}
				}
			}
			else
			{
				// Only real line tables are searched, and there is no RowCount check: before
				// AddLines a table still has Init's placeholder row, and with CurrentLine 1 a
				// write lands there.
				for (int i = 0; i <= mvarLinesTables - 1; i++)
				{
					if (mvarLinesInfo[i].name.ToUpper() == strTbl.ToUpper())
					{
						int currLine = 0;
						// UDF tables write row 0, matching GetValue.
						if (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTbl.ToLower()))
						{
							currLine = mCurrentLine - 1;
						}
						for (tableIndex = 0; tableIndex <= mvarLinesInfo[i].FieldCount - 1; tableIndex++)
						{
							if (string.Compare(strTableDotField.ToLower(), mFldLib.TableDotField(mvarLinesInfo[i].index + tableIndex).ToLower()) == 0)
							{
                                // Line values are compared trimmed and without regard to case, so
                                // replacing "abc" with "ABC " counts as no change and neither the
                                // value nor any flag moves.
                                if (mvarLinesData[i].fieldData[tableIndex, currLine].data != null && string.Compare(mvarLinesData[i].fieldData[tableIndex, currLine].data.Trim().ToLower(), strData.Trim().ToLower()) == 0)
                                {return bval; }
								mvarLinesData[i].fieldData[tableIndex, currLine].data = strData;
								if (!(bOnLoad))
								{
									// The row, cell and table flags are all set; the table flag is
									// what makes SaveData visit the table, and the row flag is
									// what UpdateRelatedSubcontractRecord checks.
									mvarLinesRowInfo[i].RowData[currLine].bModified = true;
									mvarLinesData[i].fieldData[tableIndex, currLine].bModified = true;
									mvarLinesInfo[i].bModified = true;
								}
								return bval;
							}
						}
					}
				}
			}
			return false;
		}

		public bool PutValue(string strTableDotField, string strData)
		{
			return PutValue(strTableDotField, strData, false);
		}

		/// <summary>
		/// Flags a field as changed without touching its value, so SaveData includes it. For a line
		/// table only the row and cell flags are set, not the table flag, so SaveData still skips
		/// that table unless another change flagged it.
		/// </summary>
		public bool setFieldModified(string strTableDotField)
		{
			bool bval = false;
			string strTbl = mbAPIString.GetTable(strTableDotField);
			string strFld = mbAPIString.GetField(strTableDotField);

			int tableIndex = 0;
			if (strTbl.ToUpper() == mvarHeaderInfo.name.ToUpper())
			{
				for (tableIndex = 0; tableIndex <= mvarHeaderInfo.FieldCount - 1; tableIndex++)
				{
					if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarHeaderInfo.index + tableIndex))
					{
						mvarHeaderInfo.bModified = true;
						mvarHeader[tableIndex].bModified = true;
						return true;
					}
				}
			}
			else
			{
				for (int i = 0; i <= mvarLinesTables - 1; i++)
				{
					if (mvarLinesInfo[i].name.ToUpper() == strTbl.ToUpper())
					{
						int currLine = 0;
						if (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTbl.ToLower()))
						{
							currLine = mCurrentLine - 1;
						}
						for (tableIndex = 0; tableIndex <= mvarLinesInfo[i].FieldCount - 1; tableIndex++)
						{
							if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarLinesInfo[i].index + tableIndex))
							{
								mvarLinesRowInfo[i].RowData[currLine].bModified = true;
								mvarLinesData[i].fieldData[tableIndex, currLine].bModified = true;
								break;
							}
						}
					}
				}
			}
			return bval;
		}

		private bool SecurityCheck()
		{
			return false;
		}

        /// <summary>
        /// True when the header table's name contains "prmchg" in any case; SaveData and deleteData
        /// use it to decide whether linked subcon records must be adjusted.
        /// </summary>
        public Boolean IsChangeOrderObject()
        {
            bool result = false;
            if (mvarHeaderInfo.name.ToLower().Contains("prmchg"))
            {result = true;}
            return result;
        }

        /// <summary>
        /// Acts only when the state handler's publishData returns true. For Employee a message goes
        /// out only if employ.admacs was changed in this edit, reporting 1 as a setting added and
        /// any other value as removed; other objects send a work-order refresh with cause
        /// ObjectAdded.
        /// </summary>
        public void PublishData()
        {
            if (mStateHandler.publishData())
            {
                if (this.ObjName == "Employee")
                {
                    if (this.get_HeaderFieldModified(this.findHdrFld("employ.admacs")))
                    {
                        int administratorSettingValue = (int)MBString.Str_Num_Val(this.GetValue("employ.admacs"));
                        
                        Sage.VELNENIX.RefreshManager.RestrictedEmployeeRefreshMessage restrictedEmployeeNotification = 
                            new Sage.VELNENIX.RefreshManager.RestrictedEmployeeRefreshMessage();
                        restrictedEmployeeNotification.DatabaseName = Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database.Name;
                        restrictedEmployeeNotification.Employee = this.GetValue("employ.recnum");
                        restrictedEmployeeNotification.DateTime = MBDate.CurDateTimeNow();

                        if (administratorSettingValue == 1)
                        {
                            restrictedEmployeeNotification.Cause = Sage.VELNENIX.RefreshManager.RestrictedEmployeeNotificationCause.AdministratorSettingAdded;
                        }
                        else
                        {
                            restrictedEmployeeNotification.Cause = Sage.VELNENIX.RefreshManager.RestrictedEmployeeNotificationCause.AdministratorSettingRemoved;
                        }
                                                
                        _employeeMonitor.Update(restrictedEmployeeNotification);
                    }
                }
                else
                {
                    Sage.VELNENIX.RefreshManager.RefreshMessage refreshNotification = new Sage.VELNENIX.RefreshManager.RefreshMessage(
                    Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database.Name,
                    Sage.VELNENIX.RefreshManager.DispatchBoardRefreshArea.WorkOrder,
                    Sage.VELNENIX.RefreshManager.NotificationCause.ObjectAdded);

                    // mStrObjRefVals comes from getKeyVals, whose slot 0 is empty, so slot 1 holds
                    // the first key value; it is null until SaveData or SetGLSourceKeyValues has
                    // run.
                    if ((this.mStrObjRefVals != null) && (this.mStrObjRefVals.Length >= 2))
                    {
                        refreshNotification.WorkOrderNumber = this.mStrObjRefVals[1];
                    }

                    _monitor.Update(refreshNotification);
                }
            }
        }

        /// <summary>
        /// Loads the header matching the key values in strVals, then every line table keyed from
        /// that header, writing all values with bOnLoad so nothing is flagged as changed. Returns
        /// false when no header or more than one matches, or when a value names a field this object
        /// doesn't hold. It also caches each stored line's _idnum so SaveData can later update rows
        /// in place.
        /// </summary>
        public Boolean ReadByObjRef(ref string[] strVals)
        {
            aRes = new mbAPIResultset();
            string tableName = mvarHeaderInfo.name;
            // readTableByObjRef returns the number of matching rows; only exactly one header row
            // is accepted, and every other count returns false.
            int nKeyMatch = aRes.readTableByObjRef(tableName, strVals);
            switch (nKeyMatch)
            {
                case 0:
                    aRes = null;
                    return false;
                case 1:
                    CurrentLine = 1;
                    // Result-set fields are 1-based and the header is row 1; each field name comes
                    // back as table.field, which PutValue resolves.
                    for (int i = 1; i <= aRes.FieldCount; i++)
                    {
                        if (!this.PutValue(aRes.getFieldName(i), aRes.GetField(1, i), true))
                        {
                            aRes = null;
                            return false;
                        }
                    }
                    break;
                default:
                    aRes = null;
                    return false;
            }
            int rows = 0;
            string[] lineKeys = new string[1];
            List<decimal> attachments = new List<decimal>();
            bool alreadyDoneFDRPLNTable = false;
            int keyValue = 0;
            // Each line table gets a fresh result set; the header's set is dropped here.
            for (int iLTable = 0; iLTable <= mvarLinesTables - 1; iLTable++)
            {
                aRes = null;
                aRes = new mbAPIResultset();
                // attdtl is not read in this loop; its rows are loaded through the atchmt case
                // below.
                if (mvarLinesInfo[iLTable].name.ToLower() != "attdtl")
                {
                    // fdrpln is read only the first time it appears in the line-table list; later
                    // fdrpln entries are skipped.
                    if (mvarLinesInfo[iLTable].name.ToLower() != "fdrpln" || (mvarLinesInfo[iLTable].name.ToLower() == "fdrpln" && !alreadyDoneFDRPLNTable))
                    {
                        // lineKeys is sized like the header's key array and bldImplicitLinesKeys
                        // copies the header's key values, formatted for SQL, into the line table's
                        // key slots.
                        lineKeys = new string[getKeyVals(mvarHeaderInfo.name).GetUpperBound(0) + 1];
                        this.bldImplicitLinesKeys(mvarLinesInfo[iLTable].name, ref lineKeys);
                        if (mvarLinesInfo[iLTable].name.ToLower() == "fdrpln")
                        { alreadyDoneFDRPLNTable = true; }
                        rows = aRes.readTableByObjRef(mvarLinesInfo[iLTable].name, lineKeys, mvarHeaderInfo.name);
                        if (rows > 0)
                        {
                            string lineTableName = mvarLinesInfo[iLTable].name.ToLower();
                            switch (lineTableName)
                            {
                                // For atchmt the first column of each stored row is collected as a
                                // number and used as the key for reading attdtl; no atchmt rows
                                // are added to memory here.
                                case "atchmt":
                                    for (int i = 1; i <= rows; i++)
                                    { attachments.Add(MBString.Str_Num_Val(aRes.GetField(i, 1))); }
                                    aRes = null;
                                    aRes = new mbAPIResultset();
                                    int lineNumber = 0;
                                    foreach (decimal attachmentRec in attachments)
                                    {
                                        // attdtl is read by a one-key array whose slot 1 is the
                                        // attachment record number; slot 0 stays empty, matching
                                        // the key arrays built elsewhere.
                                        lineKeys = new string[2];
                                        lineKeys[1] = attachmentRec.ToString();
                                        rows = aRes.readTableByObjRef("attdtl", lineKeys);
                                        if (rows > 0)
                                        {
                                            // lineNumber counts attachments that have detail rows,
                                            // and CurrentLine is set to that count, giving one
                                            // attdtl row in memory per such attachment.
                                            lineNumber++;
                                            AddLines("attdtl", rows);
                                            for (int i = 1; i <= rows; i++)
                                            {
                                                CurrentLine = lineNumber;
                                                for (int iFld = 1; iFld <= aRes.FieldCount; iFld++)
                                                {
                                                    if (aRes.getFieldName(iFld) == "attdtl.target")
                                                    {
                                                        // attdtl.target is held in memory as the company
                                                        // data folder's UNC path plus the stored relative
                                                        // path; SaveData strips that prefix again before
                                                        // writing.
                                                        if (!this.PutValue(aRes.getFieldName(iFld), PathHelper.CompanyDataFolderUNC + aRes.GetField(i, iFld), true))
                                                        {
                                                            return false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (!this.PutValue(aRes.getFieldName(iFld), aRes.GetField(i, iFld), true))
                                                        {
                                                            return false;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    // Other tables get one row per stored row and fresh GUID
                                    // caches, so a reload does not keep lookups from an earlier
                                    // read.
                                    AddLines(mvarLinesInfo[iLTable].name, rows);
                                    mvarLinesInfo[iLTable].LineGUIDRowNumber = new List<LineGUIDKey>();
                                    mvarLinesInfo[iLTable].LineGUIDCompoundKeys = new List<LineGuidCompoundKey>();
                                    mvarLinesInfo[iLTable].ScheduleTaskNumberLineGUID = new Dictionary<decimal, string>();
                                    for (int i = 1; i <= rows; i++)
                                    {
                                        // Rows are filled 1-based; CurrentLine makes each PutValue
                                        // target row i.
                                        CurrentLine = i;
                                        for (int iFld = 1; iFld <= aRes.FieldCount; iFld++)
                                        {
                                            if (!this.PutValue(aRes.getFieldName(iFld), aRes.GetField(i, iFld), true))
                                            {
                                                return false;
                                            }
                                        }

                                        // bldLinesQryKeys returns this row's key values when the
                                        // table has linnum-based key definitions, or a one-slot
                                        // array, which sends the row to the special-key branch
                                        // below.
                                        lineKeys = new string[1];
                                        lineKeys = bldLinesQryKeys(lineTableName);

                                        // UDF tables get no key sets and no GUID caching.
                                        if (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(mvarLinesInfo[iLTable].name.ToLower()))
                                        {    
                                            if (lineKeys.GetUpperBound(0) > 0)
                                            {
                                                // keyValue becomes the line number used to find the
                                                // stored row. For tkflin, prplin, unprln and bdglin
                                                // a new key set starts at 1 and each further row in
                                                // the same set takes the set's new count; e.g.
                                                // tkflin rows in phases 1, 1, 2 get 1, 2 and 1.
                                                keyValue = CurrentLine;
                                                int index = findKeyset(mvarLinesInfo[iLTable].name, ref lineKeys);
                                                if (index == 0)
                                                {
                                                    if (lineTableName == "tkflin" || lineTableName == "prplin" || lineTableName == "unprln"
                                                        || lineTableName == "bdglin")
                                                    {
                                                        keyValue = 1;
                                                        // For tkflin the current row is set to 1 before
                                                        // addKeyset records it in the new key set's mapping;
                                                        // the next pass sets CurrentLine back to the next
                                                        // row.
                                                        if (lineTableName == "tkflin")
                                                            { this.CurrentLine = 1; }
                                                    }
                                                                    
                                                    addKeyset(iLTable, lineKeys);
                                                }
                                                else
                                                {
                                                    // An existing key set counts one more line and
                                                    // records this row; its new nLines is the row's line
                                                    // number within the set.
                                                    incrementKeysetCount(iLTable, index);
                                                    keyValue = mvarLinesInfo[iLTable].keyset[index].nLines;
                                                }

                                                if ((lineTableName == "tkflin" || lineTableName == "prplin" || lineTableName == "unprln" ||
                                                    lineTableName == "bdglin"))
                                                {
                                                    // The compound-key tables cache the _idnum together
                                                    // with item, phase and line number, since the line
                                                    // number alone repeats across groups.
                                                    AddToGUIDCompositKeysWithLineNumbers(keyValue, iLTable, lineTableName, lineKeys);
                                                }
                                                else
                                                {
                                                    // Other tables search by their first header-key
                                                    // column, valued from lineKeys[1], plus linnum equal
                                                    // to keyValue.
                                                    AddToGUIDRowDictionary(keyValue, iLTable, this.HeaderTableName, lineKeys[1]);
                                                }
                                            }
                                            else
                                            {
                                                // Tables without a linnum key are matched by the
                                                // fixed column list from bldSpecialLinesQryDefs,
                                                // whose slot 0 is recnum.
                                                lineKeys = new string[1];
                                                lineKeys = this.bldSpecialLinesQryDefs(lineTableName);
                                                if (lineKeys.GetUpperBound(0) > 0)
                                                {
                                                    // The array is resized to the definition length and
                                                    // each slot filled with this row's value of that
                                                    // column; e.g. for jobphs the slots hold the row's
                                                    // recnum and phsnum.
                                                    lineKeys = new string[lineKeys.GetUpperBound(0) + 1];
                                                    for (int iQry = 0; iQry < lineKeys.Length; iQry++)
                                                    {
                                                        lineKeys[iQry] = this.GetValue(mvarLinesInfo[iLTable].name + "." + this.bldSpecialLinesQryDefs(lineTableName)[iQry]);
                                                    }
                                                    AddToGUIDCompositKeys(CurrentLine, iLTable, this.bldSpecialLinesQryDefs(lineTableName),
                                                        lineKeys);
                                                }
                                            }
                                        }
                                    } //for(int i = 1; i <= rows; i++)
                                    break;
                            } //switch(lineTableName)
                        } //if(rows > 0)
                    } //if(mvarLinesInfo[iLTable].name.ToLower() != "fdrpln" || (mvarLinesInfo[iLTable].name.ToLower() == "fdrpln" && !alreadyDoneFDRPLNTable))
                } //if(mvarLinesInfo[iLTable].name.ToLower() != "attdtl")
            } //for(int iLTable = 0; iLTable <= mvarLinesTables - 1; iLTable++)
            aRes = null;
            return true;
        }

		/// <summary>
		/// Writes the header and every modified line table in the given transaction. Returns 1 when
		/// the header already existed, the new record number when it was inserted, or 0 as soon as
		/// a line insert or update fails. parentGuid receives the header's _idnum and becomes
		/// _idref on most child rows.
		/// </summary>
		public decimal SaveData(Transaction transaction, string verb, out string parentGuid)
		{
			decimal success = 0;
			bool isNewRecord = true;
            int changesMade = 0;

            // Runs before anything else is written; it compares in-memory sbcgln rows with their
            // stored values and may itself write ctclin and linref into those rows, which are then
            // saved below.
            if (IsChangeOrderObject())
            {
               UpdateRelatedSubcontractRecord(transaction, this);
            }

			string currTable = this.mvarHeaderInfo.name.ToLower();
        
			// Built from the header's key fields and their current raw values; the same criteria
			// decide whether the header exists and which row is updated.
			Dictionary<string, string> headerSearchCriteria = GetSearchCriteria(currTable);
      
			List<Sage.VELNENIX.DataAccess.RecordDataInfo> headerRecordData = new List<Sage.VELNENIX.DataAccess.RecordDataInfo>();
			if (this.HeaderModifiedTable)
			{
				for (int i = 0; i <= this.HeaderFieldCount - 1; i++)
				{
					// changesMade stays 0, so only header fields flagged as modified are sent.
					if ((changesMade | (this.get_HeaderFieldModified(i) ? -1 : 0)) != 0)
					{
						string fieldName = this.get_HeaderFieldName(i);
                        // Fields listed as deprecated by the controller are never written.
                        if (IsDeprecatedField(currTable + "." + fieldName))
                            continue;
                        Sage.VELNENIX.DataAccess.RecordDataInfo headerRecord = new Sage.VELNENIX.DataAccess.RecordDataInfo();
                            headerRecord.FieldName = fieldName;
                            headerRecord.DataValue = this.get_HeaderData(i);
                            headerRecordData.Add(headerRecord);
					}
				}
			}
			parentGuid = string.Empty;
            // The existence check, not any in-memory flag, decides between update and insert.
            isNewRecord = !Sage.VELNENIX.DataAccess.MiddleMan.RecordExists(transaction, currTable, headerSearchCriteria);
			if (isNewRecord == false)
			{
				success = 1;
				isNewRecord = false;
				if (headerRecordData.Count > 0)
				{
					// Only flagged fields are updated, and an unchanged header issues no update at
					// all.
					Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, currTable, headerRecordData, headerSearchCriteria);
				}
                parentGuid = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, currTable, "_idnum", headerSearchCriteria);
			}
			else
			{
				// A new dlypyr header gets its linnum and lineid from putKeyVal first and both are
				// added to the insert; other new headers get their key set from the new record
				// number after the insert.
				if (currTable == "dlypyr")
				{
					string totCrews = string.Empty;
					this.putKeyVal(transaction, currTable, ref totCrews);
					Sage.VELNENIX.DataAccess.RecordDataInfo headerRecord = new Sage.VELNENIX.DataAccess.RecordDataInfo();
					headerRecord.FieldName = "linnum";
					headerRecord.DataValue = this.GetValue("dlypyr.linnum");
					headerRecordData.Add(headerRecord);
                    headerRecord = new Sage.VELNENIX.DataAccess.RecordDataInfo();
                    headerRecord.FieldName = "lineid";
                    headerRecord.DataValue = this.GetValue("dlypyr.lineid");
                    headerRecordData.Add(headerRecord);
				}
				else if (currTable == "taxdst")
				{
					// For a new taxdst record sumrte is computed from the five tax entities and
					// stored with 4 decimals; updates to an existing record leave sumrte to
					// whatever the flagged fields carry.
					int ent1 = (int)MBString.Str_Num_Val(this.GetValue(currTable + ".entty1"));
					int ent2 = (int)MBString.Str_Num_Val(this.GetValue(currTable + ".entty2"));
					int ent3 = (int)MBString.Str_Num_Val(this.GetValue(currTable + ".entty3"));
					int ent4 = (int)MBString.Str_Num_Val(this.GetValue(currTable + ".entty4"));
					int ent5 = (int)MBString.Str_Num_Val(this.GetValue(currTable + ".entty5"));
					decimal rt = Sage.VELNENIX.DataAccess.MiddleMan.CalculateTaxDistrictTotalTaxRate
						(transaction, ent1, ent2, ent3, ent4, ent5);
					Sage.VELNENIX.DataAccess.RecordDataInfo headerRecord = new Sage.VELNENIX.DataAccess.RecordDataInfo();
					headerRecord.FieldName = "sumrte";
					headerRecord.DataValue = MBString.Str_Fmt_Num(rt, 4);
					headerRecordData.Add(headerRecord);
				}
				// The returned record number serves both as the success value and as the header
				// key written back by putKeyVal.
				success = Sage.VELNENIX.DataAccess.MiddleMan.AddNewParentRecord(transaction, currTable, headerRecordData, out parentGuid);
				isNewRecord = true;
                if (currTable != "dlypyr")
                {
                    string parentRecord = success.ToString();
                    this.putKeyVal(transaction, currTable, ref parentRecord);
                }
			}
            // Key values are captured after the header key is known, for getObjVals and refresh
            // notifications.
            this.mStrObjRefVals = this.putObjRefVals(currTable);
			string attachmentParentTable = string.Empty;
			string commonNameOfOwnerTable = string.Empty;
			Sage.VELNENIX.DataAccess.RecordDataInfo lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
			Dictionary<int, string> attachmentData = new Dictionary<int, string>();
			// attachmentData maps an atchmt row (0-based) to "recnum<TAB>_idnum" of the record
			// inserted for it, so the attdtl pass that follows can link each detail to its
			// attachment.
			for (int iLTable = 0; iLTable <= this.LinesTableCount - 1; iLTable++)
			{
				List<Sage.VELNENIX.DataAccess.RecordDataInfo> lineTableData = new List<Sage.VELNENIX.DataAccess.RecordDataInfo>();
				string lineTableName = this.get_LinesTableName(iLTable);
				if (this.get_LinesModified(iLTable))
				{
					// jobcst and eqpcst are never written by this method, even when flagged.
					if (lineTableName.ToLower() != "jobcst" && lineTableName.ToLower() != "eqpcst")
					{
						List<string> modifiedLineTableKeys = new List<string>();
						if (!Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(this.mvarLinesInfo[iLTable].name))
						{
							// Attachment tables are written row by row through mCurrentLine. An
							// attdtl row can only be linked when the atchmt row at the same
							// position was inserted earlier in this call, so atchmt must be
							// processed before attdtl.
							if ((string.Compare(lineTableName.ToLower(), "atchmt") == 0) || (string.Compare(lineTableName.ToLower(), "attdtl") == 0))
							{
								mCurrentLine = 0;
								for (int iLine = 0; iLine <= this.get_LinesRowCount(iLTable) - 1; iLine++)
								{
									mCurrentLine++;
									lineTableData = new List<Sage.VELNENIX.DataAccess.RecordDataInfo>();
									if (string.Compare(lineTableName.ToLower(), "atchmt") == 0)
									{
										// Each atchmt row is pointed at the header's table and
										// recnum and at its parent table and record from
										// GetAttachmentInfo; e.g. an acpinv header gets prntbl
										// actpay and prnrec from acpinv.vndnum.
										this.PutValue("atchmt.tblnme", currTable);
										this.PutValue("atchmt.tblrec", this.GetValue(currTable + ".recnum"));

										//Depending on target table name, there are different values
										//to reference as the parent row that has an attachment entry
										string attachmentParentField = string.Empty;

										this.GetAttachmentInfo(currTable, out attachmentParentTable, out attachmentParentField, out commonNameOfOwnerTable);
										this.PutValue("atchmt.prntbl", attachmentParentTable);

										if (string.IsNullOrEmpty(attachmentParentField) == false)
										{
											this.PutValue("atchmt.prnrec", this.GetValue(currTable + "." + attachmentParentField));
										}
									}
									if (string.Compare(lineTableName.ToLower(), "attdtl") == 0)
									{
										// A deleted detail removes its attdtl and atchmt records
										// and schedules its file folder for removal when the
										// transaction commits.
										if (this.isRowDeleted(iLTable, this.mCurrentLine))
										{
											decimal currentAttachment = MBString.Str_Num_Val(this.GetValue("attdtl.recnum"));
											string currentAttachmentDirectory = this.GetValue("attdtl.target");
											deleteAttachmentData(transaction, currentAttachment, currentAttachmentDirectory);
										}
										else
										{
											string output = string.Empty;
											// The text before the tab becomes attRecNum and the
											// text after it, the atchmt _idnum, becomes the
											// detail's _idref.
											if (attachmentData.TryGetValue(this.mCurrentLine - 1, out output) == true)
											{
												decimal attRecNum = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref output, "\t"));
												string keyValue = output;
												string keyForAttachment = keyValue;
												string targetAttachment = this.GetValue("attdtl.target");
												bool fileTest = false;
												targetAttachment = PathUtils.ConvertAttachmentPathToUNC(targetAttachment, ref fileTest);

												bool targetDirectoryTest = true;
												// Probes the folder that BuildTargetPath would use
												// for a test file by creating it, and deleting it again
												// when it was new; any failure marks the target
												// location unusable.
												try
												{
													string targetPath = System.IO.Path.GetDirectoryName(PathHelper.CompanyDataFolderUNC + this.BuildTargetPath("TestFileName.txt", attachmentParentTable, currTable, commonNameOfOwnerTable));
													bool folderExisted = System.IO.Directory.Exists(targetPath);
													System.IO.Directory.CreateDirectory(targetPath);
													if (!folderExisted)
													{
														System.IO.Directory.Delete(targetPath);
													}
												}
												catch
												{ targetDirectoryTest = false; }

												bool isAttachmentAllowed = true;
												bool isAllowedToLinkAttachment;
												bool isAttachmentTooLarge;

												FileAttachmentSettings.IsAllowedToCopyOrLinkFiles(commonNameOfOwnerTable, out isAllowedToLinkAttachment, 
												                                      out isAttachmentTooLarge);

												// With linking allowed and a usable folder, the file
												// is copied into a new folder and targetAttachment
												// becomes the copy's path. When not allowed and the
												// file is not too large, the attachment is dropped
												// and its atchmt record deleted; a file that is too
												// large keeps its original path.
												if (isAllowedToLinkAttachment && targetDirectoryTest)
												{
													this.SaveCopyOfAttachmentFile(ref targetAttachment, attachmentParentTable, currTable, commonNameOfOwnerTable);
												}
												else if (!isAttachmentTooLarge)
												{ isAttachmentAllowed = false; }

												if (isAttachmentAllowed)
												{
													// Paths under the company data folder are stored
													// relative to it; ReadByObjRef adds the prefix back
													// on load.
													if (targetAttachment.Contains(PathHelper.CompanyDataFolderUNC))
													{
														targetAttachment = targetAttachment.Substring(PathHelper.CompanyDataFolderUNC.Length);
													}
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("_idref", keyForAttachment));
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("recnum", attRecNum.ToString()));
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("dscrpt", this.GetValue("attdtl.dscrpt")));
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("target", targetAttachment));
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("attusr", mbAPIGlobal.GetSession().userName));
													lineTableData.Add(new Sage.VELNENIX.DataAccess.RecordDataInfo("attdte", mbAPIGlobal.CurDte()));
													Sage.VELNENIX.DataAccess.MiddleMan.AddNewChildRecord(transaction, lineTableName, lineTableData);
												}
												else
												{
													Sage.VELNENIX.DataAccess.MiddleMan.DeleteRecord(transaction, "atchmt",
														attRecNum.ToString(), "recnum");
												}
											}
										}
									}
									else
									{
										// An atchmt row is inserted with every column in order and
										// its record number and _idnum remembered for the matching
										// attdtl row.
										for (int j = 0; j <= this.get_LinesFieldCount(iLTable) - 1; j++)
										{
											lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
											lineData.FieldName = this.get_LinesFieldName(iLTable, j);
											lineData.DataValue = this.get_LinesDataToPopulateRowData(iLTable, this.mCurrentLine - 1, j);
											lineTableData.Add(lineData);
										}
										decimal lineRecord = 0;
										string guidId = string.Empty;
										lineRecord = Sage.VELNENIX.DataAccess.MiddleMan.AddNewParentRecord(transaction, lineTableName,
										lineTableData, out guidId);
										attachmentData.Add(this.mCurrentLine - 1, lineRecord.ToString() + "\t" + guidId);
									}
								}
							}
							else
							{
								// Other tables start from the header key values formatted for SQL
								// and placed in the line table's key slots.
								string[] headerKeyVals = new string[this.getKeyVals(this.mvarHeaderInfo.name).GetUpperBound(0) + 1];
								this.bldImplicitLinesKeys(this.mvarLinesInfo[iLTable].name, ref headerKeyVals);
								List<string> dataRowValidation = new List<string>();
								string lineNumberKeys = string.Empty;
								List<string> foundGUIDRowNumber = new List<string>();
								List<LineGUIDKey> removedLineGUIDKeys = new List<LineGUIDKey>();
								List<LineGuidCompoundKey> removedLineGuidCompoundKeys = new List<LineGuidCompoundKey>();
								// For an existing header, stored rows that are no longer cached,
								// and rows deleted in memory, are removed before the surviving
								// rows are written.
								if (!isNewRecord)
								{
									// bldImplicitLinesDefs lists the line columns that hold header
									// keys; only the first of them is used in the query.
									string[] newKeys = this.bldImplicitLinesDefs(this.mvarLinesInfo[iLTable].name);
									lineNumberKeys = newKeys[1];
									string headerKeys = string.Empty;
									// Numeric keys are written bare and date keys wrapped in
									// #...#, e.g. recnum = 1042 or paydte = #...#, according to
									// the field library's type.
									if (mbAPIGlobal.GetFldLib().isNumType(this.mvarLinesInfo[iLTable].name + "." + lineNumberKeys))
									{
										headerKeys = lineNumberKeys + " = " + headerKeyVals[1];
									}
									else if (mbAPIGlobal.GetFldLib().isDateType(this.mvarLinesInfo[iLTable].name + "." + lineNumberKeys))
									{
										headerKeys = lineNumberKeys + " = #" + headerKeyVals[1] + "#";
									}
									// routin rows of other header tables share the same key, so
									// the query also filters on routbl.
									string readLinesQry = "Select _idnum from " + lineTableName + " Where " + headerKeys;
									if (lineTableName == "routin")
									{
										readLinesQry = readLinesQry + " And routbl = '" + currTable + " '";
									}
									Sage.VELNENIX.DataAccess.RowData rowLineData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, readLinesQry);
									dataRowValidation = rowLineData.GetFieldData();
									// ConvertToStringArray gives 1-based columns, so result[1] is
									// the stored _idnum.
									foreach (string dataRow in dataRowValidation)
									{
										string[] result = MBString.ConvertToStringArray(dataRow);
										foundGUIDRowNumber.Add(result[1]);
									}

									List<string> removalIdNums = new List<string>();
									// A stored _idnum that appears in neither GUID cache is queued
									// for deletion.
									foreach (string lineGUID in foundGUIDRowNumber)
									{
										if (this.mvarLinesInfo[iLTable].LineGUIDRowNumber != null &&
											this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Count > 0 &&
											this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Any(i => i.IdNum == lineGUID) == false)
										{
											removalIdNums.Add(lineGUID);
											break;
										}

										if (this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys != null &&
											this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Count > 0)
										{
											var found = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys => lineKeys.IdNum == lineGUID)
												.FirstOrDefault<LineGuidCompoundKey>();
											if (found == null)
											{
												removalIdNums.Add(lineGUID);
												break;
											}
										}
									}

									int nRow = 0;
									// For rows deleted in memory, the cached _idnum is found by
									// the 1-based line number or, for compound-key tables, by the
									// group values and line number; each match is queued for
									// deletion and excluded from reuse below.
									for (nRow = 0; nRow <= this.get_LinesRowCount(iLTable) - 1; nRow++)
									{
										if (this.isRowDeleted(iLTable, nRow + 1))
										{
											if (this.mvarLinesInfo[iLTable].LineGUIDRowNumber != null &&
												this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Count > 0)
											{
												var found = this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Where(lineKeys =>
														lineKeys.LineNumber == nRow + 1).FirstOrDefault();
												if (found != null)
												{
													removalIdNums.Add(found.IdNum);
													modifiedLineTableKeys.Add(found.IdNum);
													removedLineGUIDKeys.Add(found);
												}
											}
											else if (this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys != null &&
												this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Count > 0)
											{
												if (lineTableName == "tkflin")
												{
													// For tkflin, columns 1, 2 and 3 of the row supply
													// itmnum, phsnum and linnum, normalised with
													// Str_Num_Val to match how
													// AddToGUIDCompositKeysWithLineNumbers stored them.
													string itmnum = MBString.Str_Num_Val(this.mvarLinesData[iLTable].fieldData[1, nRow].data).ToString();
													string phsnum = MBString.Str_Num_Val(this.mvarLinesData[iLTable].fieldData[2, nRow].data).ToString();
													int linnum = (int)MBString.Str_Num_Val(this.mvarLinesData[iLTable].fieldData[3, nRow].data);
													LineGuidCompoundKey found = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys => lineKeys.BidItemNumber == itmnum
														&& lineKeys.PhaseNumber == phsnum && lineKeys.LineNumber == linnum).FirstOrDefault<LineGuidCompoundKey>();
													if (found != null)
													{
														removalIdNums.Add(found.IdNum);
														modifiedLineTableKeys.Add(found.IdNum);
														removedLineGuidCompoundKeys.Add(found);
													} 
												}
												else
												{
													// Other compound-key tables match column 1 as phsnum
													// and column 2 as linnum, the row's line number within
													// its phase.
													string phsnum = MBString.Str_Num_Val(this.mvarLinesData[iLTable].fieldData[1, nRow].data).ToString();
													int linnum = (int)MBString.Str_Num_Val(this.mvarLinesData[iLTable].fieldData[2, nRow].data);
													LineGuidCompoundKey found = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys => lineKeys.PhaseNumber == phsnum
														&& lineKeys.LineNumber == linnum).FirstOrDefault<LineGuidCompoundKey>();
													if (found != null)
													{
														removalIdNums.Add(found.IdNum);
														modifiedLineTableKeys.Add(found.IdNum);
														removedLineGuidCompoundKeys.Add(found);
													}
												}
											}
										}
									}

									// Each queued _idnum is deleted by exact match on _idnum
									// within the line table.
									foreach (string removalGUID in removalIdNums)
									{
										Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
										searchCriteria.Add("_idnum", removalGUID);
										Sage.VELNENIX.DataAccess.MiddleMan.DeleteRecord(transaction, this.mvarLinesInfo[iLTable].name, searchCriteria);
									}

									success = 1;
								}

								if (removedLineGUIDKeys.Count > 0 && this.mvarLinesInfo[iLTable].LineGUIDRowNumber != null
									&& this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Count > 0)
								{
									foreach (LineGUIDKey lineRmv in removedLineGUIDKeys)
									{
										List<LineGUIDKey> adjustLinesAfterRemoval = this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Where(lineKeys =>
											lineKeys.LineNumber >= lineRmv.LineNumber).ToList();
										if (adjustLinesAfterRemoval != null)
										{
											foreach (LineGUIDKey updateLine in adjustLinesAfterRemoval)
											{
												if (updateLine.IdNum == lineRmv.IdNum)
												{ updateLine.LineNumber = 0; }
												else
												{ updateLine.LineNumber -= 1; }
											}
										}
									}
								}

								if (removedLineGuidCompoundKeys.Count > 0 && this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys != null
									&& this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Count > 0)
								{
									foreach (LineGuidCompoundKey lineRmv in removedLineGuidCompoundKeys)
									{
										// tkflin renumbers only within the same item and phase;
										// other tables renumber within the same phase.
										if (lineTableName == "tkflin")
										{
											List<LineGuidCompoundKey> adjustLinesAfterRemoval = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys =>
												lineKeys.LineNumber >= lineRmv.LineNumber && lineKeys.PhaseNumber == lineRmv.PhaseNumber &&
												lineKeys.BidItemNumber == lineRmv.BidItemNumber).ToList();
											if (adjustLinesAfterRemoval != null)
											{
												foreach (LineGuidCompoundKey updateLine in adjustLinesAfterRemoval)
												{
													if (updateLine.IdNum == lineRmv.IdNum)
													{ updateLine.LineNumber = 0; }
													else
													{ updateLine.LineNumber -= 1; }
												}
											}
										}
										else
										{
											List<LineGuidCompoundKey> adjustLinesAfterRemoval = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys =>
												lineKeys.LineNumber >= lineRmv.LineNumber && lineKeys.PhaseNumber == lineRmv.PhaseNumber).ToList();
											if (adjustLinesAfterRemoval != null)
											{
												foreach (LineGuidCompoundKey updateLine in adjustLinesAfterRemoval)
												{
													if (updateLine.IdNum == lineRmv.IdNum)
													{ updateLine.LineNumber = 0; }
													else
													{ updateLine.LineNumber -= 1; }
												}
											}
										}
									} 
								}

								// Yes/no columns are collected once so each row's values can be
								// reduced to a single upper-case letter below.
								List<string> lineTableYesNoFields = this.GetLineTableYesNoFields(iLTable);
								this.mCurrentLine = 0;

								// Every non-deleted row is written, with mCurrentLine stepping
								// through 1-based rows so that GetValue and putKeyVal see that
								// row.
								for (int ik = 0; ik <= this.get_LinesRowCount(iLTable) - 1; ik++)
								{
									this.mCurrentLine = this.mCurrentLine + 1;
									if (this.mCurrentLine > this.get_LinesRowCount(iLTable)) { break; }
									string lineNumberAssigned = string.Empty;
									lineTableData = new List<Sage.VELNENIX.DataAccess.RecordDataInfo>();

									if (!(this.isRowDeleted(iLTable, this.mCurrentLine)))
									{
										this.putKeyVal(transaction, lineTableName, ref lineNumberAssigned);

										string Itmnum = string.Empty;
										string Phsnum = string.Empty;
										int alpnumIndex = 0;
										decimal prtnumValue = 0;
										for (int j = 0; j <= this.get_LinesFieldCount(iLTable) - 1; j++)
										{
											lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
											lineData.FieldName = this.get_LinesFieldName(iLTable, j);
											lineData.DataValue = this.get_LinesDataToPopulateRowData(iLTable, this.mCurrentLine - 1, j);
											// itmnum and phsnum are normalised with Str_Num_Val so
											// they compare equal to the cached compound keys.
											if (lineData.FieldName == "itmnum")
											{ Itmnum = MBString.Str_Num_Val(lineData.DataValue).ToString(); }
											else if (lineData.FieldName == "phsnum")
											{ Phsnum = MBString.Str_Num_Val(lineData.DataValue).ToString(); }
											else if (lineData.FieldName == "alpnum" && lineTableName.ToLower() != "tkflin")
											{
												// For tables other than tkflin that have alpnum, the
												// row's prtnum is read; on Add a positive prtnum
												// replaces alpnum with that part's tkfprt.alpnum.
												alpnumIndex = this.findLinesFld(lineTableName, "prtnum");
												prtnumValue = MBString.Str_Num_Val(this.get_LinesDataToPopulateRowData(iLTable, this.mCurrentLine - 1, alpnumIndex));
												if (prtnumValue > 0 && verb == "Add")
												{
													lineData.DataValue = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "tkfprt", "alpnum", prtnumValue.ToString(), "recnum");
												}
											}
											// E.g. "yes" is stored as "Y" and "no" as "N"; an
											// empty value stays empty.
											if (lineTableYesNoFields.Contains(lineData.FieldName))
											{
												if (lineData.DataValue.Length > 0)
												{
													lineData.DataValue = lineData.DataValue.Substring(0, 1).ToUpper();
												}
												else
												{ lineData.DataValue = ""; }
											}
											lineTableData.Add(lineData);
										}

										string lineGUID = string.Empty;
										// The cached _idnum for the new line number, or for the
										// group values plus line number, decides update versus
										// insert; rows whose _idnum was queued for deletion are
										// never reused.
										if (this.mvarLinesInfo[iLTable].LineGUIDRowNumber != null && 
											this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Count > 0)
										{
											LineGUIDKey found = this.mvarLinesInfo[iLTable].LineGUIDRowNumber.Where(linesQry => linesQry.LineNumber == 
												(int)MBString.Str_Num_Val(lineNumberAssigned)).FirstOrDefault<LineGUIDKey>();
											if (found != null && !modifiedLineTableKeys.Contains(found.IdNum))
											{ 
												lineGUID = found.IdNum; 
											}
										}
										else if (this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys != null && 
											this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Count > 0)
										{
											if (lineTableName == "tkflin")
											{
												LineGuidCompoundKey found = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys => lineKeys.BidItemNumber == Itmnum
													&& lineKeys.PhaseNumber == Phsnum && lineKeys.LineNumber == (int)MBString.Str_Num_Val(lineNumberAssigned)).FirstOrDefault<LineGuidCompoundKey>();
												if (found != null && !modifiedLineTableKeys.Contains(found.IdNum))
												{
													lineGUID = found.IdNum;
												}
											}
											else
											{
												LineGuidCompoundKey found = this.mvarLinesInfo[iLTable].LineGUIDCompoundKeys.Where(lineKeys =>
													lineKeys.PhaseNumber == Phsnum && lineKeys.LineNumber == (int)MBString.Str_Num_Val(lineNumberAssigned)).FirstOrDefault<LineGuidCompoundKey>();
												if (found != null && !modifiedLineTableKeys.Contains(found.IdNum))
												{ 
													lineGUID = found.IdNum; 
												}
											}
										}

										// Sets _idref per table: schedule detail tables point at
										// the schlin row with the same task number, routin, jobcst
										// and eqpcst get none, and all other tables point at the
										// header's _idnum.
										switch (lineTableName)
										{
											case "schemp":
											case "scheqp":
											case "schprd":
											case "schsub":
												decimal taskNum = MBString.Str_Num_Val(this.GetValue(lineTableName + ".tsknum"));
												int lineTableIndex = -1;
												lineTableIndex = this.findLineTable("schlin");
												// The schlin lookup comes from
												// ScheduleTaskNumberLineGUID, filled only when
												// schlin was read; a task number that isn't there
												// leaves _idref out.
												if (lineTableIndex >= 0 && this.mvarLinesInfo[lineTableIndex].ScheduleTaskNumberLineGUID != null &&
													this.mvarLinesInfo[lineTableIndex].ScheduleTaskNumberLineGUID.Count > 0)
												{
													string scheduleLineGUID = string.Empty;
													if (this.mvarLinesInfo[lineTableIndex].ScheduleTaskNumberLineGUID.TryGetValue(taskNum,
														out scheduleLineGUID))
													{
														lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
														lineData.FieldName = "_idref";
														lineData.DataValue = scheduleLineGUID;
														lineTableData.Add(lineData);
													}
												}
												break;
											case "routin":
												// Routin doesn't use the _idref GUID key.
												break;
											case "jobcst":
												// jobcst doesn't use the _idref GUID key.
												break;
											case "eqpcst":
												// eqpcst doesn't use the _idref GUID key.
												break;
											// Most line tables link to the header through its
											// _idnum.
											default:
												lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
												lineData.FieldName = "_idref";
												lineData.DataValue = parentGuid;
												lineTableData.Add(lineData);
												break;
										} //switch(lineTableName)

										// A found _idnum updates that stored row in place;
										// otherwise the row is inserted as a new child record.
										if (lineGUID.Length > 0)
										{
											if (alpnumIndex > 0)
											{
												// On a Mod verb, alpnum is refreshed when the row's
												// prtnum differs from the stored one.
												// lineTableData[prtrecord] works because one entry
												// was added per column in column order before _idref
												// was appended.
												if ((verb == "Mod" || verb == "ModWithTaxability" || verb == "ModWithCustomPayTypes"))
												{
													decimal currentprtnum = MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, lineTableName, "prtnum", lineGUID, "_idnum"));
													if (prtnumValue != currentprtnum)
													{
														int prtrecord = this.findLinesFld(lineTableName, "alpnum");
														lineTableData[prtrecord].DataValue = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "tkfprt", "alpnum", prtnumValue.ToString(), "recnum");
													}
												}
											}

											// Any failed update returns 0 at once, leaving earlier
											// writes in the caller's transaction.
											if (Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, lineTableName, lineTableData, lineGUID, "_idnum") == false)
											{
												return 0;
											}
										}
										else
										{
											// Inserted rows on a Mod verb with a positive prtnum
											// also take their alpnum from tkfprt.
											if (alpnumIndex > 0 && prtnumValue > 0)
											{
												if ((verb == "Mod" || verb == "ModWithTaxability" || verb == "ModWithCustomPayTypes"))
												{
													int prtrecord = this.findLinesFld(lineTableName, "alpnum");
													lineTableData[prtrecord].DataValue = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "tkfprt", "alpnum", prtnumValue.ToString(), "recnum");
												}
											}
											if (Sage.VELNENIX.DataAccess.MiddleMan.AddNewChildRecord(transaction, lineTableName, lineTableData) == false)
											{
												return 0;
											}
										}
									}
								}
							}
						}
						else
						{
							// A UDF table contributes one row of custom fields, read from row 0.
							for (int j = 0; j <= this.get_LinesFieldCount(iLTable) - 1; j++)
							{
								lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
								lineData.FieldName = this.get_LinesFieldName(iLTable, j);
								lineData.DataValue = this.get_CustomFieldData(iLTable, j);
								lineTableData.Add(lineData);
							}

							// For a new header the row is inserted with _idnum equal to the
							// header's _idnum; otherwise the row with that _idnum is updated.
							if (isNewRecord)
							{
								lineData = new Sage.VELNENIX.DataAccess.RecordDataInfo();
								lineData.FieldName = "_idnum";
								lineData.DataValue = parentGuid;
								lineTableData.Add(lineData);
								if (Sage.VELNENIX.DataAccess.MiddleMan.AddNewChildRecord(transaction, lineTableName, lineTableData) == false)
								{
									return 0;
								}
							} else {
								if (Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, lineTableName, lineTableData, parentGuid, "_idnum") == false)
								{
									return 0;
								}
							}
						}
					}
				}
			}

			return success;
		}

        /// <summary>
        /// Returns the bare names of the line table's columns that the field library types as
        /// yes/no.
        /// </summary>
        private List<string> GetLineTableYesNoFields(int iLTable)
        { 
            List<string> fieldResults = new List<string>();
            string lineTableName = this.get_LinesTableName(iLTable);
            for (int j = 0; j <= this.get_LinesFieldCount(iLTable) - 1; j++)
            {
                string fieldName = this.get_LinesFieldName(iLTable, j);
                if (mbAPIGlobal.GetFldLib().isYesNoType(lineTableName + "." + fieldName))
				{ fieldResults.Add(fieldName); }
            }

            return fieldResults;
        }

		/// <summary>
		/// Deletes the object in its own connection and transaction and returns whether it
		/// committed. Attachment rows are removed first, then the records found by the header's key
		/// query. Only SQL exceptions are caught: their message comes back in sqlException and the
		/// transaction is disposed without a commit.
		/// </summary>
		public bool deleteData(out string sqlException)
		{
            sqlException = "";
            string strObjRefSql = string.Empty;
            string[] strObjTables = mbAPIGlobal.getObjTables(this);
			string joinedTableNames = string.Empty;

			for (int i = 0; i < strObjTables.Length; i++)
			{
				joinedTableNames = joinedTableNames + strObjTables[i] + ",";
			}
			if (joinedTableNames.Length > 0)
			{
				joinedTableNames = joinedTableNames.Substring(0, joinedTableNames.Length - 1);
			}
			bool bSuccess = false;
            string[] strKeyVals = new string[4];
			using (Sage.S100C.SQL.Connection connection = Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database.CreateConnection())
			{
                try
                {
                    using (Sage.S100C.SQL.Transaction t = connection.BeginTransaction())
                    {
                        // For change orders the linked subcon lines are reduced by the stored line
                        // amounts before anything is deleted.
                        if (this.IsChangeOrderObject())
                        {
                            this.OnDeleteUpdateRelatedSubcontract(t);
                        }

                        // strObjTables[0] is taken as the header table, and cfmt 1 formats its key
                        // values for SQL.
                        strKeyVals = this.getKeyVals(strObjTables[0], 1);
                        for (int i = 1; i <= strObjTables.GetUpperBound(0); i++)
                        {
                            // Each held attdtl row is walked through mCurrentLine so that GetValue
                            // reads that row's recnum and target.
                            if (this.getLinesRowCount(strObjTables[i]) > 0 && (strObjTables[i].ToLower() == "attdtl"))
                            {
                                mCurrentLine = 0;
                                for (int iLine = 0; iLine <= this.getLinesRowCount(strObjTables[i]) - 1; iLine++)
                                {
                                    mCurrentLine++;
                                    decimal attachmentDetailRecord = MBString.Str_Num_Val(this.GetValue("attdtl.recnum"));
                                    string attachmentDead = this.GetValue("attdtl.target");
                                    deleteAttachmentData(t, attachmentDetailRecord, attachmentDead);
                                }
                            }
                        }
                        // fmtObjRefSql turns the header key values into the query whose records
                        // DeleteRecords removes.
                        strObjRefSql = mbAPIGlobal.fmtObjRefSql(strObjTables[0], ref strKeyVals);
						Sage.VELNENIX.DataAccess.MiddleMan.DeleteRecords(t, strObjRefSql);
						t.Commit();
						bSuccess = true;
						
					}
                }
                catch (Sage.S100C.SQL.Exceptions.SQLException sqlEx)
                {
                    Sage.Diagnostics.Log.Exception(sqlEx, "", "");
                    sqlException = sqlEx.Message;
                    return false;
                }
			}
			if (bSuccess)
			{
                // A refresh with cause ObjectDeleted is sent only after a commit and only when the
                // state handler allows publishing.
                if (mStateHandler.publishData())
                {
					Sage.VELNENIX.RefreshManager.RefreshMessage refreshNotification = new Sage.VELNENIX.RefreshManager.RefreshMessage(
					Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database.Name,
					Sage.VELNENIX.RefreshManager.DispatchBoardRefreshArea.WorkOrder,
					Sage.VELNENIX.RefreshManager.NotificationCause.ObjectDeleted);

					if ((strKeyVals != null) && (strKeyVals.Length >= 2))
					{
						refreshNotification.WorkOrderNumber = strKeyVals[1];
					}

					_monitor.Update(refreshNotification);
                }
            }
            return bSuccess;
		}

        /// <summary>
        /// Passes Selects on the same recnum for both attdtl and atchmt to DeleteRecords, then
        /// hands the attachment's folder to RemoveAttachedDirectory, which only schedules removal
        /// for when the transaction commits.
        /// </summary>
        private void deleteAttachmentData(Transaction transaction, decimal attachmentDetailRecord, string attachmentDirectory)
        {
            string deleteSql = "Select recnum from attdtl Where recnum = " + attachmentDetailRecord.ToString();
            Sage.VELNENIX.DataAccess.MiddleMan.DeleteRecords(transaction, deleteSql);
            deleteSql = "Select recnum from atchmt Where recnum = " + attachmentDetailRecord.ToString();
            Sage.VELNENIX.DataAccess.MiddleMan.DeleteRecords(transaction, deleteSql);
            RemoveAttachedDirectory(transaction, attachmentDirectory);
        }

		/// <summary>
		/// Returns the current row's key values for a line table, cut or padded to the length of
		/// bldLinesQryDefs; e.g. definitions with upper bound 2 and values with upper bound 3 keep
		/// values 1 and 2. A table without linnum key definitions gets a one-slot array.
		/// </summary>
		public string[] bldLinesQryKeys(string strLineTbl)
		{
			string[] strVals = new string[1];
            string[] keyDefs = bldLinesQryDefs(strLineTbl);
            int max = keyDefs.GetUpperBound(0);

            if (max > 0)
			{
                strVals = this.getKeyVals(strLineTbl);
                if (max != strVals.GetUpperBound(0))
                {
                    string[] newStrVals= new string[max + 1];
                    if (strVals != null)
                    { Array.Copy(strVals, newStrVals, Math.Min(strVals.Length, newStrVals.Length)); }
                    strVals = newStrVals;
                }
			}
			else
			{
				strVals = new string[1];
			}
			return strVals;
		}

		/// <summary>
		/// Names the key columns that group line rows into key sets. A one-slot array comes back
		/// when the table isn't a line table (except for DailyPayroll) or has no linnum field.
		/// DailyPayroll and the takeoff, budget and proposal objects drop the last entry of their
		/// key definition; other objects use the header's key definition.
		/// </summary>
		public string[] bldLinesQryDefs(string strLineTbl)
		{
			string[] strVals = new string[1];
			int numericKey;

			if (!this.isLineTable(strLineTbl) && this.ObjName != "DailyPayroll")
			{
				return strVals;
			}
			numericKey = mFldLib.getIndex(strLineTbl + ".linnum");
			if (numericKey == 0)
			{
				return strVals;
			}
            switch (this.ObjName)
            {
                case "DailyPayroll":
                    strVals = mFldLib.KeyFieldDef(this.HeaderTableName);
                    string[] newArray = new string[strVals.GetUpperBound(0)];
                    if (strVals != null)
                    { Array.Copy(strVals, newArray, Math.Min(strVals.Length, newArray.Length)); }
                    strVals = newArray;
                    break;
                case "Takeoff":
                case "Budget":
                case "Proposal":
                case "UnitaryProposal":
                    strVals = mFldLib.KeyFieldDef(strLineTbl);
                    string[] retArray = new string[strVals.GetUpperBound(0)];
                    if (strVals != null)
                    { Array.Copy(strVals, retArray, Math.Min(strVals.Length, retArray.Length)); }
                    strVals = retArray;
                    break;
                default:
                    strVals = mFldLib.KeyFieldDef(this.HeaderTableName);
                    break;
            }
			return strVals;
		}

        /// <summary>
        /// Only line tables without a linnum field get definitions here; slot 0 is recnum and the
        /// rest are the columns that identify a row. Any other table gets one slot, which
        /// ReadByObjRef reads as having no special keys.
        /// </summary>
        public string[] bldSpecialLinesQryDefs(string strLineTbl)
        {
            string[] strVals = new string[1];
            if (!this.isLineTable(strLineTbl))
            {
                return strVals;
            }
            if (mFldLib.getIndex(strLineTbl + ".linnum") > 0)
            {
                return strVals;
            }
            switch (strLineTbl)
            {
                case "jobphs":
                    strVals = new string[2];
                    strVals[0] = "recnum";
                    strVals[1] = "phsnum";
                    break;
                case "jobpgp":
                    strVals = new string[2];
					strVals[0] = "recnum";
					strVals[1] = "reggrp";
                    break;
                case "biditm":
                    strVals = new string[2];
                    strVals[0] = "recnum";
                    strVals[1] = "itmnum";
                    break;
                case "schemp":
                    strVals = new string[4];
                    strVals[0] = "recnum";
                    strVals[1] = "phsnum";
                    strVals[2] = "tsknum";
                    strVals[3] = "empnum";
                    break;
                case "scheqp":
                    strVals = new string[4];
                    strVals[0] = "recnum";
                    strVals[1] = "phsnum";
                    strVals[2] = "tsknum";
                    strVals[3] = "eqpnum";
                    break;
                case "schsub":
                    strVals = new string[4];
                    strVals[0] = "recnum";
                    strVals[1] = "phsnum";
                    strVals[2] = "tsknum";
                    strVals[3] = "subnum";
                    break;
                case "schdte":
                    strVals = new string[4];
                    strVals[0] = "recnum";
                    strVals[1] = "phsnum";
                    strVals[2] = "tsknum";
                    strVals[3] = "schdte";
                    break;
                case "schprd":
                    strVals = new string[6];
                    strVals[0] = "recnum";
                    strVals[1] = "recphs";
                    strVals[2] = "tsknum";
                    strVals[3] = "phsnum";
                    strVals[4] = "prdnum";
                    strVals[5] = "jobnum";
                    break;
                case "srveqp":
                    strVals = new string[2];
                    strVals[0] = "recnum";
                    strVals[1] = "eqpnum";
                    break;
                case "srvloc":
                    strVals = new string[2];
                    strVals[0] = "recnum";
                    strVals[1] = "locnum";
                    break;
                default:
                    break;
            }
            return strVals;
        } //bldSpecialLinesQryDefs()

		/// <summary>
		/// Fills strVals[1..n] with the header's key values formatted for SQL, where n is the
		/// number of header-key columns from bldImplicitLinesDefs; the caller must size strVals to
		/// at least n + 1. Returns false when the table is not a line table or the sizes don't fit,
		/// leaving strVals untouched.
		/// </summary>
		public bool bldImplicitLinesKeys(string strLineTbl, ref string[] strVals)
		{
			bool bval = false;
			int numericKey;

			if (!this.isLineTable(strLineTbl) && this.ObjName != "DailyPayroll")
			{
				return bval;
			}
            // For these objects jobcst and eqpcst rows are keyed by the ledger record number
            // rather than by the header key.
            if (this.ObjName == "APInvoice")
            {
                if(strLineTbl == "jobcst" || strLineTbl == "eqpcst")
                {
                    strVals = new string[2];
                    strVals[1] = this.GetValue("acpinv.lgrrec");
                    return true;
                }
            }
            if (this.ObjName == "GeneralLedger" || this.ObjName == "GeneralLedgerPayroll")
            {
                if (strLineTbl == "jobcst" || strLineTbl == "eqpcst")
                {
                    strVals = new string[2];
                    strVals[1] = this.GetValue("lgrtrn.lgrrec");
                    return true;
                }
            }
			if (strLineTbl != "atchmt" && strLineTbl != "attdtl")
			{
                string[] HeaderTableKeyVals = this.getKeyVals(this.HeaderTableName, 1);
                string[] LineTableKeyField = bldImplicitLinesDefs(strLineTbl);
				numericKey = LineTableKeyField.GetUpperBound(0);
				if (numericKey == 0 || (numericKey > HeaderTableKeyVals.GetUpperBound(0)) || (numericKey > strVals.GetUpperBound(0)))
				{
					return bval;
				}
				for (int i = 1; i <= numericKey; i++)
				{
                    strVals[i] = HeaderTableKeyVals[i];
				}
				// routin gets one more slot for routbl, so routin rows of other header tables are
				// not matched.
				if (strLineTbl == "routin")
				{
                    string[] newArray = new string[numericKey + 2];
                    if (strVals != null)
                    { Array.Copy(strVals, newArray, Math.Min(strVals.Length, newArray.Length)); }
                    strVals = newArray;
					strVals[numericKey + 1] = mbAPIGlobal.fmtSqlValue(this.mvarHeaderInfo.name, strLineTbl, "routbl");
				}
			}
			else
			{
				// atchmt is keyed by attdtl.recnum, the header table name and the header's recnum;
				// attdtl keeps a slot 1 already supplied by the caller, or takes attdtl.recnum.
				if (strLineTbl == "atchmt")
				{
					strVals = new string[4];
					strVals[1] = this.GetValue("attdtl.recnum");
					strVals[2] = this.HeaderTableName;
					strVals[3] = this.GetValue(this.HeaderTableName + ".recnum");
				}
				else
				{
					if (string.IsNullOrEmpty(strVals[1]))
					{
						strVals = new string[2];
						strVals[1] = this.GetValue("attdtl.recnum");
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the line table's key definition cut or padded to the header's key length, so
		/// only the columns shared with the header remain; e.g. header keys [_, recnum] and line
		/// keys [_, recnum, linnum] give [_, recnum]. atchmt keeps its full definition and a
		/// non-line table gets one slot.
		/// </summary>
		public string[] bldImplicitLinesDefs(string strLineTbl)
		{
			string[] HeaderTableKeyFieldDef = null;
			string[] LineTableKeyFieldDef = new string[1];
			int HeaderTableKeyFieldDefMax;

            // dlypyr gets its own key definition minus the last entry; it is replaced below when
            // dlypyr is one of the line tables.
            if (strLineTbl == "dlypyr")
            {
                LineTableKeyFieldDef = mFldLib.KeyFieldDef(strLineTbl);
                string[] newArray = new string[LineTableKeyFieldDef.GetUpperBound(0)];
                if (LineTableKeyFieldDef != null)
                { Array.Copy(LineTableKeyFieldDef, newArray, Math.Min(LineTableKeyFieldDef.Length, newArray.Length)); }
                LineTableKeyFieldDef = newArray;
            }
			HeaderTableKeyFieldDefMax = 0;
			if (this.isLineTable(strLineTbl))
			{
                HeaderTableKeyFieldDef = mFldLib.KeyFieldDef(this.HeaderTableName);
				HeaderTableKeyFieldDefMax = HeaderTableKeyFieldDef.GetUpperBound(0);
				LineTableKeyFieldDef = mFldLib.KeyFieldDef(strLineTbl);
				if (!(strLineTbl == "atchmt"))
				{
                    string[] newArray = new string[HeaderTableKeyFieldDefMax + 1];
                    if (LineTableKeyFieldDef != null)
                    { Array.Copy(LineTableKeyFieldDef, newArray, Math.Min(LineTableKeyFieldDef.Length, newArray.Length)); }
                    LineTableKeyFieldDef = newArray;
				}
			}
			else
			{
				LineTableKeyFieldDef = new string[1];
			}
			return LineTableKeyFieldDef;
		}
        
		/// <summary>
		/// Assigns key values in three ways. For dlypyr it sets a fresh linnum and lineid. For a
		/// table that is not a line table it fills that table's key field with strRecnum when
		/// empty. For other line tables it copies the header key into the row when strRecnum is
		/// empty, then gives the current row the next line number in its key set and returns it in
		/// strRecnum.
		/// </summary>
		public bool putKeyVal(Transaction transaction, string strTblName, ref string strRecnum)
		{
			bool bval = false;
			string LinesTableKey = string.Empty;
			string LinesTableLinnum = string.Empty;
            int LinesTableMaxLineNum = 0;
           
            /* preload future values needed */
            if (strTblName == "dlypyr")
            {
                LinesTableKey = MBDate.FormatDate(this.get_HeaderData(0));
                LinesTableLinnum = "Select linnum From dlypyr " + 
                    " Where paydte = #" + LinesTableKey + "# Order By linnum desc";
                string newSQL = string.Empty;
                // The query is ordered by linnum descending, so the first row read is the highest
                // linnum on the header's pay date.
                RowData rowLinData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, LinesTableLinnum, true, out newSQL, " top 1 ", true, false);
                List<string> dataLinnumValue = rowLinData.GetFieldData();
                if (dataLinnumValue.Count > 0)
                {
                    string[] linnumResult = MBString.ConvertToStringArray(dataLinnumValue[0]);
                    LinesTableMaxLineNum = (int)MBString.Str_Num_Val(linnumResult[1]);
                }
                // The new linnum is 1000 above the highest stored one for that date, e.g. 3000
                // gives 4000, or 1000 when the date has no rows.
                LinesTableMaxLineNum += 1000;
                bval = this.PutValue("dlypyr.linnum", LinesTableMaxLineNum.ToString());
                string headerGUID = Guid.NewGuid().ToString();
                // The lineid is a new GUID as 32 upper-case hex digits with no dashes.
                headerGUID = headerGUID.Replace("-", "").ToUpper();
                bval = this.PutValue("dlypyr.lineid", headerGUID);
				return true; }

			if (string.Compare(strTblName.ToLower(), "routin") == 0)
			{
				// routbl is set before the key lookups below so routin key values include the
				// header table.
				this.PutValue("routin.routbl", this.HeaderTableName); 
			}
			string LinesTableDef = string.Empty;
			bool bSQLexec = false;

			if (!this.isLineTable(strTblName))
			{
				// An empty strRecnum leaves the key field alone, and an already filled key field
				// is never overwritten.
				if (strRecnum.Length > 0)
				{
                    LinesTableDef = mFldLib.KeyFieldName(strTblName);
					if (LinesTableDef.Length > 0 && this.GetValue(LinesTableDef).Length == 0)
					{
						bSQLexec = this.PutValue(LinesTableDef, strRecnum);
					}
				}
				return bval;
			}

			if (((string.Compare(strTblName.ToLower(), "atchmt") != 0) && (string.Compare(strTblName.ToLower(), "attdtl") != 0)) && (!(Sage.VELNENIX.DataAccess.MiddleMan.IsUDFTableName(strTblName))))
			{
				string HeaderTableRecnum = string.Empty;
				string HeaderTableKeyFieldName = string.Empty;
				string LinesTableKeyFieldName = string.Empty;

				if (strRecnum.Length == 0)
				{
                    HeaderTableKeyFieldName = mFldLib.KeyFieldName(this.HeaderTableName);
					if (HeaderTableKeyFieldName.Trim().Length > 0)
					{
						// routin links to the header through rourec rather than through the key
						// field the field library names.
						if (string.Compare(strTblName.ToLower(), "routin") == 0) //Special case
						{
							LinesTableKeyFieldName = "routin.rourec";
						}
						else
						{
                            LinesTableKeyFieldName = mFldLib.KeyFieldName(strTblName);
						}
						HeaderTableRecnum = this.GetValue(HeaderTableKeyFieldName);
						this.PutValue(LinesTableKeyFieldName, HeaderTableRecnum);
					}
				}
				string[] LinesTableQryKeys = new string[1];
				LinesTableQryKeys = bldLinesQryKeys(strTblName);
				// The row's key values pick or create its key set, and advanceKeysetLine hands out
				// the next number; e.g. the third surviving row in one phase gets 3.
				int index = findKeyset(strTblName, ref LinesTableQryKeys);
				if (index == 0)
				{
					index = addKeyset(findLineTable(strTblName), LinesTableQryKeys);
				}
				int keyValue = advanceKeysetLine(strTblName, index);
				strRecnum = keyValue.ToString();
				this.PutValue(strTblName + ".linnum", keyValue.ToString().Trim());
			}
			return true;
		}

        /// <summary>
        /// Fills lgrtrn's key field with recordNumber when lgrtrn is not a line table and the field
        /// is empty, then caches the key values for getObjVals and refresh messages.
        /// </summary>
        public void SetGLSourceKeyValues(Transaction transaction, decimal recordNumber)
		{	string recNum = recordNumber.ToString();
			this.putKeyVal(transaction, "lgrtrn", ref recNum);
            this.mStrObjRefVals = this.putObjRefVals("lgrtrn");
        }

		/// <summary>
		/// Builds the key values formatted for SQL and a column list such as " sbcnln.recnum,
		/// sbcnln.linnum " from the key definition, skipping slot 0, and lets fmtObjRefSql make the
		/// query.
		/// </summary>
		public string objRefSql(string strTblName)
		{
			string[] strVals = new string[4];
			strVals = this.getKeyVals(strTblName, 1);
			string[] KeyFieldDef = mFldLib.KeyFieldDef(strTblName);
			string strFieldList = string.Empty;
			for (int i = 1; i <= KeyFieldDef.GetUpperBound(0); i++)
			{
				if (strFieldList.Length == 0)
				{
					strFieldList = " ";
				}
				else
				{
					strFieldList = strFieldList + ", ";
				}
				strFieldList = strFieldList + strTblName + "." + KeyFieldDef[i];
			}
			strFieldList = strFieldList + " ";
			string strRetVal = string.Empty;
			return mbAPIGlobal.fmtObjRefSql(strTblName, ref strVals, strFieldList);
		}

		private string[] putObjRefVals(string strTblName)
		{
			return this.getKeyVals(strTblName);
		}

		/// <summary>
		/// Builds the same key query as objRefSql and, when it is not empty, replaces rs with a new
		/// result set opened on it; an empty query leaves rs as passed.
		/// </summary>
		public void putObjRef(string strTblName, ref mbAPIResultset rs)
		{
			string[] intRetVal = new string[4];
			intRetVal = this.getKeyVals(strTblName, 1);
            string[] KeyFieldDef = mFldLib.KeyFieldDef(strTblName);
			string strFieldList = string.Empty;
			for (int i = 1; i <= KeyFieldDef.GetUpperBound(0); i++)
			{
				if (strFieldList.Length == 0)
				{
					strFieldList = " ";
				}
				else
				{
					strFieldList = strFieldList + ", ";
				}
				strFieldList = strFieldList + strTblName + "." + KeyFieldDef[i];
			}
			strFieldList = strFieldList + " ";
			string stSqlQry = string.Empty;
			stSqlQry = mbAPIGlobal.fmtObjRefSql(strTblName, ref intRetVal, strFieldList);

			if (stSqlQry.Length > 0)
			{
				rs = null;
				rs = new mbAPIResultset();
				bool logException = true;
				bool useTransaction = true;
				this.rCode = rs.openSQL(stSqlQry, logException, useTransaction);
			}
		}

    	/// <summary>
    	/// Reads the keys of a given 1-based row by switching mCurrentLine and restoring it
    	/// afterwards, so the caller's current row is unchanged.
    	/// </summary>
    	private string[] getLineKeyValsForIndex(string lineTbl, int lineIndex, int cfmt)
		{
			string[] strkeyVals = null;
			int oldVal = mCurrentLine;
			mCurrentLine = lineIndex;
			strkeyVals = this.getKeyVals(lineTbl, cfmt);
			mCurrentLine = oldVal;
			return strkeyVals;
		}

    	private string[] getLineKeyValsForIndex(string lineTbl, int lineIndex)
		{
			return getLineKeyValsForIndex(lineTbl, lineIndex, 0);
    	}
        
        /// <summary>
        /// Maps each key column of the table to its current raw value; an empty name means the
        /// header. A line table with no rows gives null, and Dictionary.Add throws if the key
        /// definition repeats a column.
        /// </summary>
        public Dictionary<string, string> GetSearchCriteria(string strTbl)
        {
            if (strTbl.Length == 0)
            { strTbl = this.mvarHeaderInfo.name; }

            if (isLineTable(strTbl))
            {
                if (this.getLinesRowCount(strTbl) == 0)
                { return null; } //Cannot be true}
            }

            string[] keyFields = mFldLib.KeyFieldDef(strTbl);
            Dictionary<string, string> searchCriteria = new Dictionary<string, string>();

            string keyFieldName = string.Empty;
            string keyFieldValue = string.Empty;

            for (int x = 1; x <= keyFields.GetUpperBound(0); x++)
            {
                keyFieldName = keyFields[x];
                keyFieldValue = GetValue(strTbl + "." + keyFieldName);
                searchCriteria.Add(keyFieldName, keyFieldValue);
            }
            return searchCriteria;
        }

    	/// <summary>
    	/// Returns the table's key values for the current row in slots 1..n, with slot 0 empty; an
    	/// empty name means the header. cfmt 1 formats values for SQL, 2 as raw values, and 0
    	/// passes numeric keys through Str_Num_Val; any other cfmt returns the values as stored. A
    	/// line table with no rows gives null.
    	/// </summary>
    	public string[] getKeyVals(string strTbl, int cfmt)
		{
            string[] values = new string[1];
			int i;
			int intIndex;

			if (strTbl.Length == 0)
			{
                strTbl = mvarHeaderInfo.name;
			}

            if (this.isLineTable(strTbl))
            {
                if (this.getLinesRowCount(strTbl) == 0)
                { return null; } //Cannot be true}
            }

            string[] KeyFieldDef = mFldLib.KeyFieldDef(strTbl);
			string fld = string.Empty;
			string strVal = string.Empty;

			for (i = 1; i <= KeyFieldDef.GetUpperBound(0); i++)
			{
				fld = KeyFieldDef[i];
				strVal = this.GetValue(strTbl + "." + fld);
				switch (cfmt)
				{
					case 1:
						strVal = mbAPIGlobal.fmtSqlValue(strVal, strTbl, fld);
						break;
					case 2:
						strVal = mbAPIGlobal.fmtRawValue(strVal, strTbl, fld);
						break;
					case 0:
                        if (mbAPIGlobal.GetFldLib().isNumType(strTbl + "." + fld))
						{
							strVal = MBString.Str_Num_Val(strVal).ToString();
						}
						break;
				}
                // The array grows by one slot per key, so n keys give a length of n + 1.
                string[] newValues = new string[i + 1];
                if (values != null)
                { Array.Copy(values, newValues, Math.Min(values.Length, newValues.Length)); }
                values = newValues;
                values[i] = strVal;
			}
			return values;
		}

        public string[] getKeyVals(string strTbl)
        {
            return getKeyVals(strTbl, 0); //The current,~crap API, returns 'raw' values.
        }

		public string[] getKeyVals()
		{
			return this.getKeyVals("", 0); //The current,~crap API, returns 'raw' values.
		}

		/// <summary>
		/// Returns the 1-based row whose key values (cfmt 0) equal strVals[1..n], where n is
		/// strVals' upper bound, or 0 when no row or table matches. The table name must match
		/// exactly.
		/// </summary>
		public int findLinesRowByKeyVals(string strLineTbl, string[] strVals)
		{
			int i;
			int j;
			int numericKey;
			int lineTableIndex;
			int matchFound;
			bool noMatch;
			string[] keys;

			matchFound = 0;
			lineTableIndex = -1;
			for (i = 0; i <= this.mvarLinesTables; i++)
			{
				if (strLineTbl == this.mvarLinesInfo[i].name)
				{
					lineTableIndex = i;
					break;
				}
			}
			if (lineTableIndex < 0)
			{
				return matchFound;
			}
			numericKey = strVals.GetUpperBound(0);
			noMatch = false;
			keys = new string[1];
			for (i = 0; i <= this.mvarLinesInfo[lineTableIndex].RowCount - 1; i++)
			{
				noMatch = false;
				keys = new string[1];
				keys = this.getLineKeyValsForIndex(this.mvarLinesInfo[lineTableIndex].name, i + 1);
				for (j = 1; j <= numericKey; j++)
				{
					if (keys[j] != strVals[j])
					{
						noMatch = true;
						break;
					}
				}
				if (noMatch == false)
				{
                    matchFound = i + 1;
					break;
				}
			}
			return matchFound;
		}

    	/// <summary>
    	/// Returns the 1-based slot of the key set whose values match strVals, or 0 when none does;
    	/// slot 0 is the placeholder, so 0 always means not found. Exceptions are logged and also
    	/// give 0.
    	/// </summary>
    	public int findKeyset(string strLineTable, ref string[] strVals)
		{
			int i;
            int iLTable = 0;
			int keysetIndex;

			keysetIndex = 0;
			try
			{
                iLTable = this.findLineTable(strLineTable);
                if (iLTable < 0)
                {
                    return 0;
                }
                for (i = 1; i <= this.mvarLinesInfo[iLTable].keyset.GetUpperBound(0); i++)
                {
                    if (mbAPIGlobal.matchStringArrays(strVals, mvarLinesInfo[iLTable].keyset[i].strKeys))
                    {
                        keysetIndex = i;
                        break;
                    }
                }
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }
			return keysetIndex;
    	}

    	/// <summary>
    	/// Counts one more line in an existing key set and records the current row in its mapping;
    	/// slot 0 and unknown tables are refused with false.
    	/// </summary>
    	public bool incrementKeysetCount(int iLineTable, int iKeyset)
		{
			bool bVal = false;

			try
			{
                if (iLineTable < 0 || iLineTable >= this.mvarLinesTables)
                {
                    return bVal;
                }
                if (iKeyset < 1 || iKeyset > this.mvarLinesInfo[iLineTable].keyset.GetUpperBound(0))
                {
                    return bVal;
                }
                mvarLinesInfo[iLineTable].keyset[iKeyset].nLines++;
                setKeysetMapping(ref mvarLinesInfo[iLineTable].keyset[iKeyset].currLineMapping, mCurrentLine);
                bVal = true;
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }
			return bVal;
    	}

        /// <summary>
        /// lineIndex is 1-based into the key set's mapping; e.g. a key set holding rows 4 and 7
        /// returns 4 for lineIndex 1 and 7 for lineIndex 2. An unknown table, key set or index past
        /// the used length gives -1.
        /// </summary>
        public int getDHCurrentLineForKeysetIndex(string strLineTable, int keysetIndex, int lineIndex)
        {
            int lineResult = 0;
            int iLineTable = this.findLineTable(strLineTable);
            lineResult = -1;
            if (iLineTable < 0)
            {
                return lineResult;
            }
            if (keysetIndex > this.mvarLinesInfo[iLineTable].keyset.GetUpperBound(0))
            {
                return lineResult;
            }
            if (lineIndex > mvarLinesInfo[iLineTable].keyset[keysetIndex].currLineMapping.nUsedLength)
            {
                return lineResult;
            }
            return mvarLinesInfo[iLineTable].keyset[keysetIndex].currLineMapping.nDataMappingArray[lineIndex];
        }

        /// <summary>
        /// Appends index at position nUsedLength + 1, first doubling the capacity when full; e.g.
        /// capacity 10 with 10 used becomes 20 with an array of 21 slots, and the value goes to
        /// slot 11.
        /// </summary>
        private void setKeysetMapping(ref KeySetMappingInfo curr, int index)
        {
            //n.b. ignores array idx 0
            if (curr.nUsedLength == curr.nAllocLength)
            {
                curr.nAllocLength *= 2;
                int[] temp = new int[curr.nAllocLength + 1];
                if (curr.nDataMappingArray != null)
                { Array.Copy(curr.nDataMappingArray, temp, Math.Min(curr.nDataMappingArray.Length, temp.Length)); }
                curr.nDataMappingArray = temp;
            }
            curr.nUsedLength++;
            curr.nDataMappingArray[curr.nUsedLength] = index;
        }

        /// <summary>
        /// The array gets initialLength + 1 slots because slot 0 is never used.
        /// </summary>
        private void initialiseKeysetMapping(ref KeySetMappingInfo curr, int initialLength)
        { 
            curr.nAllocLength = initialLength;
            curr.nUsedLength = 0;
            curr.nDataMappingArray = new int[initialLength + 1];
        }

    	/// <summary>
    	/// Appends a key set at slot j, one past the current upper bound, holding strVals as given
    	/// (not copied), a count of one line and a mapping that starts with the current row.
    	/// Returns j, or 0 for an unknown table or after a logged exception.
    	/// </summary>
    	public int addKeyset(int iLineTable, string[] strVals)
		{
			int bVal = 0;

			try
			{
				if (iLineTable < 0 || iLineTable >= this.mvarLinesTables)
				{
                    return bVal;
				}
			    int j = 0;

                j = mvarLinesInfo[iLineTable].keyset.GetUpperBound(0) + 1;

				KeySetInfo[] temp = new KeySetInfo[j + 1];
				if (this.mvarLinesInfo[iLineTable].keyset != null) { Array.Copy(this.mvarLinesInfo[iLineTable].keyset, temp, Math.Min(this.mvarLinesInfo[iLineTable].keyset.Length, temp.Length)); }
				this.mvarLinesInfo[iLineTable].keyset = temp;

                this.mvarLinesInfo[iLineTable].keyset[j].strKeys = strVals;
				mvarLinesInfo[iLineTable].keyset[j].nLines = 1;
				mvarLinesInfo[iLineTable].keyset[j].nCurLineNum = 0;
                initialiseKeysetMapping(ref mvarLinesInfo[iLineTable].keyset[j].currLineMapping, INITIAL_LINEBUFFER_SIZE);
                setKeysetMapping(ref mvarLinesInfo[iLineTable].keyset[j].currLineMapping, mCurrentLine);
                bVal = j;
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }

			return bVal;
		}

    	/// <summary>
    	/// A key set that isn't found gives index 0, which reads the placeholder slot whose nLines
    	/// is 0.
    	/// </summary>
    	public int getKeysetCount(string strTbl, string[] strKeyVals)
		{
			int retVal = this.findKeyset(strTbl, ref strKeyVals);

			return this.getKeysetCountByIndex(strTbl, retVal);
		}
        
        public int getKeysetCountByIndex(string strTbl, int index)
		{
            if (index < 0)
            {
                return 0;
            }
            return mvarLinesInfo[this.findLineTable(strTbl)].keyset[index].nLines; 
		}

    	/// <summary>
    	/// findKeyset returns 0 rather than a negative value when nothing matches, so an unknown
    	/// key set reads the placeholder's nCurLineNum of 0.
    	/// </summary>
    	public int findKeysetLineNum(string strTbl, string[] strKeyVals)
		{
			int retVal;

			retVal = this.findKeyset(strTbl, ref strKeyVals);
			if (retVal < 0)
			{
				return 0;
			}
			return mvarLinesInfo[this.findLineTable(strTbl)].keyset[retVal].nCurLineNum;
		}

		public int getKeysetLineNum(string strTbl, int k)
		{
			int retVal;
			int lineTableIndex;
			retVal = 0;
			try
			{
				lineTableIndex = this.findLineTable(strTbl);
				if (lineTableIndex > -1)
				{
					retVal = this.mvarLinesInfo[lineTableIndex].keyset[k].nCurLineNum;
				}
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }
			return retVal;
		}

		/// <summary>
		/// Sets the last line number handed out for key set k; an out-of-range k throws inside the
		/// try and is logged, giving false.
		/// </summary>
		public bool setKeysetLineNum(string strTbl, int k, int n)
		{
			bool retVal;
			retVal = false;
			try
			{
    			int lineTableIndex = 0;
	    		lineTableIndex = this.findLineTable(strTbl);
				if (lineTableIndex > -1)
				{
					this.mvarLinesInfo[lineTableIndex].keyset[k].nCurLineNum = n;
					retVal = true;
				}
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }
			return retVal;
		}
    	
        /// <summary>
        /// Increments and stores the key set's last line number and returns the new value, e.g. 2
        /// becomes 3 and 3 is returned.
        /// </summary>
        public int advanceKeysetLine(string strTblName, int iKeyset)
		{
			int retVal;

			retVal = this.getKeysetLineNum(strTblName, iKeyset);
			retVal++;
			this.setKeysetLineNum(strTblName, iKeyset, retVal);
			return retVal;
    	}

		/// <summary>
		/// Returns the number of real key sets, since the upper bound excludes the placeholder in
		/// slot 0.
		/// </summary>
		public int getKeysetSize(string strTblName)
		{
			int keysetCount = 0;
			int lineTableIndex;

			try
			{
				lineTableIndex = this.findLineTable(strTblName);
				if (lineTableIndex > -1)
				{
					keysetCount = this.mvarLinesInfo[lineTableIndex].keyset.GetUpperBound(0);
				}
			}
			catch (System.Exception err)
			{
                Sage.Diagnostics.Log.Exception(err, "", "");
            }

    		return keysetCount;
		}

    	/// <summary>
    	/// Returns a copy, so changes by the caller do not reach the stored key values; slot 0 and
    	/// unknown tables give a one-slot array.
    	/// </summary>
    	public string[] getKeysetVals(string strTable, int ksi)
		{
			string[] strCopyVals = new string[1];
			int iLineTable = this.findLineTable(strTable);

            if (iLineTable < 0)
            {
                return strCopyVals;
            }
            if (ksi < 1 || ksi > mvarLinesInfo[iLineTable].keyset.GetUpperBound(0))
            {
                return strCopyVals;
            }
            strCopyVals = new string[mvarLinesInfo[iLineTable].keyset[ksi].strKeys.Length];
			mvarLinesInfo[iLineTable].keyset[ksi].strKeys.CopyTo(strCopyVals, 0);
			return strCopyVals;
		}

    	/// <summary>
    	/// Objects stored as line tables and verbs other than the Mod and Del variants are never
    	/// locked. A header whose lckedt is 1 is locked, unless lckedt itself was changed in this
    	/// edit, in which case the verb is allowed through.
    	/// </summary>
    	public bool isLockedObj(string strObjName, string strVerb)
		{
			bool bVal = false;

			if (mFldLib.isLineTblObj(strObjName))
			{
				return bVal;
			}
            if (strVerb != "Mod" && strVerb != "ModWithTaxability" && strVerb != "ModWithCustomPayTypes" && strVerb != "ModWithCustomJobStatus" && strVerb != "Del")
			{
				return bVal;
			}

            string tableName = mFldLib.Table(strObjName);
			int isLocked = 0;
			if (mFldLib.isField(tableName + ".lckedt"))
			{
				isLocked = (int)MBString.Str_Num_Val(GetValue(tableName + ".lckedt"));
                if ((isLocked == 1) && (get_HeaderFieldModified(findHdrFld(tableName + ".lckedt"))))
                { return false; }
                bVal = (isLocked == 1);
            } 

			return bVal;
		}

		/// <summary>
		/// Sums a line column over rows not flagged deleted, e.g. values 100, 250 (deleted) and 40
		/// give 140. An unknown column or a table with no rows gives 0.
		/// </summary>
		public decimal GetColumnTotal(string strTableDotField)
		{
			decimal retVal = 0M;

			retVal = 0M;
			string strTbl = strTableDotField.Substring(0, strTableDotField.IndexOf('.'));
			string strFld = strTableDotField.Substring(strTableDotField.IndexOf('.') + 1);
			for (int i = 0; i <= mvarLinesTables - 1; i++)
			{
				if (mvarLinesInfo[i].RowCount > 0 && mvarLinesInfo[i].name.ToUpper() == strTbl.ToUpper())
				{
					for (int j = 0; j <= mvarLinesInfo[i].FieldCount - 1; j++)
					{
						if (strTableDotField.ToUpper() == mFldLib.TableDotField(mvarLinesInfo[i].index + j))
						{
							for (int k = 0; k <= mvarLinesInfo[i].RowCount - 1; k++)
							{
								if (!this.isRowDeleted(i, k + 1))
								{
									retVal = retVal + MBString.Str_Num_Val(mvarLinesData[i].fieldData[j, k].data);
								}
							}
							return retVal;
						}
					}
				}
			}
			return retVal;
		}

		/// <summary>
		/// intFieldIndex is a global field-library index. A blank value passes unless the field is
		/// required and has an XML tag, which sets missingRequiredField. Otherwise the check
		/// depends on the field type, and several types rewrite strValue in place: dates, phone
		/// numbers, upper-cased R values and postal codes. Types not listed pass.
		/// </summary>
		public bool FieldValidate(int intFieldIndex, ref string strValue, out bool missingRequiredField)
		{
			bool retval = false;
			string tmp = string.Empty;

			retval = true;
			missingRequiredField = false;
			if (strValue.Trim() == "")
			{
				if (mFldLib.Required("", intFieldIndex) == 1 && mFldLib.XmlTag("", intFieldIndex).Length > 0)
				{
					missingRequiredField = true;
					return false;
				}
				return true;
			}
			switch (mFldLib.FieldType("", intFieldIndex))
			{
				case "A":
					// Each helper reports failure in its own way: most fail on a nonzero result,
					// G, R and the last Y-style check differ, and Z fails when Frm_Txt_Qlt returns
					// 0.
					if (mbAPIdbs.Frm_Vld_Bnk(ref strValue) != 0) { retval = false; }
					break;
				case "B":
					if (mbAPIdbs.Frm_Vld_Drt(strValue) != 0) { retval = false; }
					break;
				case "C":
					if (mbAPIdbs.ValidateCharacter(ref strValue, intFieldIndex) != 0) { retval = false; }
					break;
				case "D":
					strValue = MBDate.FormatDate(strValue); 
				    if ((strValue == string.Empty)) { retval = false; }
					break;
				case "F":
					// A file-type value must name an existing file.
					if (strValue.Trim().Length > 0) { if (!Mod_fil.Exist(strValue)) { retval = false; } }
					else { retval = false; }
					break;
				case "I":
					if (MBString.Str_Not_Ins(0, strValue, "0123456789")) { retval = false; }
					break;
				case "M":
					retval = true;
					break;
				case "N":
				case "X":
					if (mbAPIdbs.ValidateNumber(ref strValue, intFieldIndex) != 0) { retval = false; }
					break;
				case "G":
					if (mbAPIdbs.Frm_Vld_Soc(ref strValue)) { retval = false; }
					break;
				case "P":
					tmp = mbAPIdbs.Frm_fmt_Phn(ref strValue);
					if (tmp == "") { retval = false; }
					else { strValue = tmp; }
					break;
				case "R":
					strValue = strValue.ToUpper();
					if (mbAPIdbs.ValidateTerms(ref strValue)) { retval = false; }
					break;
				case "S":
					if (mbAPIdbs.Frm_Vld_Ste(ref strValue, mFldLib.RequiredQuickListMatch("", intFieldIndex), mFldLib.TableDotField(intFieldIndex)) != 0) { retval = false; }
					break;
				case "T":
					if (mbAPIdbs.Frm_Vld_Tim(ref strValue) != 0) { retval = false; }
					break;
				case "Y":
					if (mbAPIdbs.Frm_Vld_Yes(ref strValue) != 0) { retval = false; }
					break;
				case "Z":
					bool USZipCode = false;
                    // The postal code format depends on whether the product edition is US.
                    if (Mod_Gate.GetProductEdition() == ProductEdition.US)
					{ USZipCode = true; }
                    strValue = MBString.FormatPostalCode(strValue, USZipCode);
					if (mbAPIdbs.Frm_Txt_Qlt(mFldLib.TableDotField(intFieldIndex), mFldLib.RequiredQuickListMatch("", intFieldIndex), ref strValue) == 0) { retval = false; }
					break;
			}
			return retval;
		}

    	/// <summary>
    	/// Returns 0 when the verb may proceed, an error number or -1 otherwise, after setting the
    	/// error on eh. Qry and QryWithCustomJobStatus check only job, payroll and, for the GL source
    	/// objects, ledger-source security. Other verbs first
    	/// check the lock; Del then checks dependent records and job security and defers to the
    	/// state handler only for Subcontract and ChangeOrder. Every remaining verb goes to the
    	/// state handler.
    	/// </summary>
    	public int validateObject(string strVerb, mbAPIErrorHandler eh)
		{
			int retVal = 0;
			
            if (!mbAPIGlobal.isDHVerb(strVerb))
			{
				retVal = 12800;
				eh.SetError(retVal);
				return retVal;
			}
			if (strVerb == "Qry" || strVerb == "QryWithCustomJobStatus")
			{
                if (mbAPIGlobal.UserSubjectToJobLevelSecurity && BlockAccessToJobRelatedData(mbAPIGlobal.GetController().Session.Connection))
				{
					retVal = 14202;
					eh.SetError(retVal);
					return -1;
				}
                if (mbAPIGlobal.UserSubjectToPayrollSecurity && BlockAccessToEmployeeData())
                {
                    retVal = 14205;
                    eh.SetError(retVal);
                    return -1;
                }
                if (mbAPIGlobal.isGLSourceObj(this.ObjName) && Sage.VELNENIX.DataAccess.GLSourceSecurity.UserSubjectToGLSourceSecurity)
                {
                    // The header's lgrtrn.recnum is used to read the stored srcnum, which must be
                    // in the user's ledger-source access list.
                    decimal headerRecord = MBString.Str_Num_Val(this.GetValue("lgrtrn.recnum"));
                    int glsMODId = (int)MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgrtrn",
                                                                                                "srcnum", headerRecord.ToString(), "recnum"));
                    if (Sage.VELNENIX.DataAccess.GLSourceSecurity.UserGLSourceAccessList.Contains(glsMODId) == false)
                    {
                        eh.SetError(14201, "You don't have security access to the general ledger source for this record.");
                        return -1;
                    }
                }

				return 0;
			}
			if (isLockedObj(this.ObjName, strVerb))
			{
				retVal = 12804;
				eh.SetError(retVal, this.ObjName);
				return retVal;
			}
			int validationInt = 0;
			if (strVerb == "Del")
			{
				string qry = mFldLib.Table(this.ObjName);
                // A nonzero result means the header is still referenced and the delete stops with
                // that error.
                validationInt = validateDeleteReferences(eh, qry);
				if (validationInt != 0)
				{
					return validationInt;
				}
				if (mbAPIGlobal.UserSubjectToJobLevelSecurity && BlockAccessToJobRelatedData(mbAPIGlobal.GetController().Session.Connection))
				{
					retVal = 14202;
					eh.SetError(retVal);
					return -1;
				}

                if (this.ObjName.ToUpper() == "SUBCONTRACT" ||
                    this.ObjName.ToUpper() == "CHANGEORDER")
                {
                    return mStateHandler.validateObj(strVerb, eh);
                }
                return validationInt;
            }
                 
			return mStateHandler.validateObj(strVerb, eh);
		}

        /// <summary>
        /// Opens a transaction just to run the check and commits it; the check only reads.
        /// </summary>
        private bool BlockAccessToJobRelatedData(Sage.S100C.SQL.Connection connection)
        {
            bool blockingResult = false;

            using (Sage.S100C.SQL.Transaction transacton = connection.BeginTransaction())
            {
                blockingResult = BlockAccessToJobRelatedData(transacton);
                transacton.Commit();
            }

            return blockingResult;
        }

        /// <summary>
        /// True when any job-related value in the header or in any held line row names a job the
        /// user can't access. actrec uses its own recnum; other tables get their job field from
        /// JobSecurity, and a table without one is not checked.
        /// </summary>
        private bool BlockAccessToJobRelatedData(Transaction transaction)
        {
            bool blockingResult = false;

            string jobRelatedField = string.Empty;
			if(mbAPIGlobal.UserSubjectToJobLevelSecurity)
			{
                if (this.HeaderTableName.ToUpper() == "ACTREC")
                { jobRelatedField = "recnum"; }
                else
                { jobRelatedField = Sage.VELNENIX.DataAccess.JobSecurity.GetFieldRelatedToJob(transaction, this.HeaderTableName); }
            }
            if (jobRelatedField.Length > 0)
            {
                // Check header record for access to job.
                for (int iFld = 0; iFld <= this.HeaderFieldCount - 1; iFld++)
                {
                    string tableDotFieldName = this.get_HeaderTableDotFieldName(iFld);
                    string fieldValue = this.get_HeaderData(iFld);
                    if (tableDotFieldName.ToUpper() == this.HeaderTableName.ToUpper() + "." + jobRelatedField.ToUpper())
                    {
                        if (!Sage.VELNENIX.DataAccess.JobSecurity.HasAccessToJobRecord(MBString.Str_Num_Val(fieldValue)))
                        {
                            return true;
                        }
                    }
                }
            }
			
            // Check lines for access to job
			for(int iLTable = 0; iLTable <= this.LinesTableCount - 1; iLTable++)
			{
                jobRelatedField = string.Empty;
				if(mbAPIGlobal.UserSubjectToJobLevelSecurity)
				{
                    jobRelatedField = Sage.VELNENIX.DataAccess.JobSecurity.GetFieldRelatedToJob(transaction, this.get_LinesTableName(iLTable));
				}
				if(jobRelatedField.Length > 0)
				{
					for(int iLine = 0; iLine <= this.get_LinesRowCount(iLTable) - 1; iLine++)
					{
						for(int iFld = 0; iFld <= this.get_LinesFieldCount(iLTable) - 1; iFld++)
						{
                            string fieldValue = this.get_LinesData(iLTable, iLine, iFld);
                            string tableDotFieldName = this.get_LinesTableDotFieldName(iLTable, iFld);
                            if (tableDotFieldName.ToUpper() == this.get_LinesTableName(iLTable).ToUpper() + "." + jobRelatedField.ToUpper())
							{
								if(!Sage.VELNENIX.DataAccess.JobSecurity.HasAccessToJobRecord(MBString.Str_Num_Val(fieldValue)))
								{
                                    return true;
								}
							}
						}
					}
				}
			}

			return blockingResult;
        }

        /// <summary>
        /// True when the user is under payroll security and the record names an employee they can't
        /// access: for employ the first header field, for dlypyr the empnum field. Other headers
        /// are never blocked here.
        /// </summary>
        private bool BlockAccessToEmployeeData()
        {
            bool blockingResult = false;
            string employeeTableDotFieldName = string.Empty;
            if (mbAPIGlobal.UserSubjectToPayrollSecurity)
            {
                if (this.HeaderTableName.ToUpper() == "EMPLOY")
                {
                    string headerValue = get_HeaderData(0);
                    if (!Sage.VELNENIX.DataAccess.PayrollSecurity.HasAccessToEmployeeRecord(MBString.Str_Num_Val(headerValue)))
                    {
                        return true;
                    }
                }
                else
                {
                    if (this.HeaderTableName.ToUpper() == "DLYPYR")
                    {
                        for (int iFld = 0; iFld <= this.HeaderFieldCount - 1; iFld++)
                        {
                            string tableDotFieldName = this.get_HeaderTableDotFieldName(iFld);
                            string fieldValue = this.get_HeaderData(iFld);
                            if (tableDotFieldName.ToLower() == ("dlypyr.empnum"))
                            {
                                if (!Sage.VELNENIX.DataAccess.PayrollSecurity.HasAccessToEmployeeRecord(MBString.Str_Num_Val(fieldValue)))
                                {
                                    return true;
                                }
                            }
                        }
                    }				
                }
            }
            return blockingResult;
        }        

    	public int validateFields(string strVerb, mbAPIErrorHandler eh)
		{
            return mStateHandler.validateFields(strVerb, eh);
		}

    	/// <summary>
    	/// mStrObjRefVals is null until SaveData or SetGLSourceKeyValues has run, so calling this
    	/// first throws a NullReferenceException.
    	/// </summary>
    	public string[] getObjVals()
		{
            string[] val = new string[this.mStrObjRefVals.Length];
            this.mStrObjRefVals.CopyTo(val, 0);
            return val;
    	}

		/// <summary>
		/// The global stamp runs first; its result is 0, so the state handler's calculation always
		/// follows.
		/// </summary>
		public int calculateFields(string verb, mbAPIErrorHandler errHandler)
		{
			int retVal;
			retVal = 0;
            retVal = this.calculateFieldsGlobal();
			if (retVal != 0)
			{
				return retVal;
			}
			return mStateHandler.calculateFields(verb, errHandler);
		}

		/// <summary>
		/// When the header has usrnme, stamps the user name and current date into the first date
		/// field that applies: entdte only while it is still empty, else edtdte, else lstedt. Once
		/// entdte is filled nothing is stamped, because the entdte branch is taken whenever the
		/// field exists.
		/// </summary>
		public int calculateFieldsGlobal()
		{			
			string strField = string.Empty;
            if (mFldLib.isField(mvarHeaderInfo.name + ".usrnme"))
            {
                if (mFldLib.isField(mvarHeaderInfo.name + ".entdte"))
                {
                    if (string.Compare(this.GetValue(mvarHeaderInfo.name + ".entdte").ToLower(), "") == 0)
                    {
                        //Populate entry date only if modifiying usr information.
                        strField = mvarHeaderInfo.name + ".entdte";
                    }
                    else
                    {
                        strField = "";
                    }
                }
                else if (mFldLib.isField(mvarHeaderInfo.name + ".edtdte"))
                {
                    strField = mvarHeaderInfo.name + ".edtdte";
                }
                else if (mFldLib.isField(mvarHeaderInfo.name + ".lstedt"))
                {
                    strField = mvarHeaderInfo.name + ".lstedt";
                }
                else
                {
                    strField = "";
                }
                if (string.Compare(strField.ToLower(), "") != 0)
                {
                    this.PutValue(mvarHeaderInfo.name + ".usrnme", mbAPIGlobal.GetSession().userName);
                    this.PutValue(strField, mbAPIGlobal.CurDte());
                }
            }
            return 0;
		}

    	/// <summary>
    	/// For the listed lookup tables, finds the header's stored _idnum and counts rows that
    	/// depend on it; any dependents set error 14053 with the count, e.g. 3 gives "3 records."
    	/// and 1 gives "1 record.". Other tables and headers with no stored _idnum pass with 0.
    	/// </summary>
    	private int validateDeleteReferences(mbAPIErrorHandler eh, string tableName)
		{
			int retVal = 0;
			string[] currKeys = this.getKeyVals(); //mvarHeaderInfo.name--because we care about the parent reference. 
			retVal = 0;
			switch (tableName.ToLower())
			{
				case "asmcls":
				case "sbmsts":
				case "trmtyp":
				case "assemb":
				case "chgtyp":
				case "mtgtyp":
				case "clnsts":
				case "clntyp":
				case "conlst":
				case "trntyp":
				case "cortyp":
				case "empabs":
				case "eqptyp":
				case "inctyp":
				case "lictyp":
				case "loctax":
				case "sbctyp":
				case "invloc":
				case "srveqp":
				case "srvloc":
				case "srvrte":
				case "srvtyp":
				case "jobtyp":
				case "ledsrc":
				case "prdlst":
				case "vndtyp":
				case "mallst":
				case "pchtyp":
				case "schtsk":
				case "prtcls":
				case "smttyp":
				case "reqtyp":
				case "rfityp":
				case "szelst":
				case "taxdst":
				case "taxent":
				case "tkfprt":
				case "tsktyp":
				case "wrkcmp":
                Dictionary<string, string> searchCriteria = GetSearchCriteria(tableName);
                
                string guid = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, tableName, 
                    "_idnum", searchCriteria);
				if (guid.Length > 0)
				{
					int rows = Sage.S100C.Database.Database_Extensions.GetDependentRowCount(Sage.VELNENIX.DataAccess.DatabaseConnection.singleton.Database, tableName, new System.Guid(guid));
					if (rows > 0)
					{
						string w = " records";
						if (rows == 1) { w = " record"; }
						eh.SetError(14053, rows.ToString() + w + ". Use Sage 100 Contractor to view the reference details.");
						retVal = 14053;
					}
				}
				break;
			}
			return retVal;
		}

        /// <summary>
        /// Caches a loaded line's _idnum by searching on its first header-key column, linnum and,
        /// for routin, routbl. For schlin it also records the task number, and Dictionary.Add
        /// throws if two schlin rows share one.
        /// </summary>
        private void AddToGUIDRowDictionary(int rowNumber, int tableIndex, string headerTableName, string headerKeyValue)
        {
            string lineTableName = mvarLinesInfo[tableIndex].name;
            string[] lineKeyDefs = bldImplicitLinesDefs(lineTableName);
            string headerKeyField = lineKeyDefs[1];
            Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
            searchCriteria.Add(headerKeyField, headerKeyValue);
            searchCriteria.Add("linnum", rowNumber.ToString());
            if (mvarLinesInfo[tableIndex].name.ToLower() == "routin")
            {
                searchCriteria.Add("routbl", headerTableName);
            }
            if (mvarLinesInfo[tableIndex].name.ToLower() == "schlin")
            {
                string scheduleLineValues = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                    mvarLinesInfo[tableIndex].name, "_idnum,tsknum", searchCriteria);
                // GetField returns the requested columns tab-separated, so the first part is the
                // _idnum and the second the task number.
                string lineGUID = MBString.Str_Nxt_Stx(ref scheduleLineValues, "\t");
                decimal taskNumber = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref scheduleLineValues, "\t"));
                if (lineGUID.Length > 0)
                {
                    LineGUIDKey lineKey = new LineGUIDKey();
                    lineKey.IdNum = lineGUID;
                    lineKey.LineNumber = rowNumber;
                    mvarLinesInfo[tableIndex].LineGUIDRowNumber.Add(lineKey);
                    mvarLinesInfo[tableIndex].ScheduleTaskNumberLineGUID.Add(taskNumber, lineGUID);
                }
            }
            else
            {
                string lineGUID = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                    mvarLinesInfo[tableIndex].name, "_idnum", searchCriteria);
                if (lineGUID.Length > 0)
                {
                    LineGUIDKey lineKey = new LineGUIDKey();
                    lineKey.IdNum = lineGUID;
                    lineKey.LineNumber = rowNumber;
                    mvarLinesInfo[tableIndex].LineGUIDRowNumber.Add(lineKey);
                }
            }
        }

        /// <summary>
        /// Caches a row's _idnum found by the special key columns, numeric except schdte and
        /// abvnme, which are compared as text. A GUID already cached is not added again.
        /// </summary>
        private void AddToGUIDCompositKeys(int rowNumber, int tableIndex, string[] keys, string[] values)
        {
            Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] != "schdte" && keys[i] != "abvnme")
                {
                    searchCriteria.Add(keys[i], MBString.Str_Num_Val(values[i]).ToString());
                }
                else
                {
                    searchCriteria.Add(keys[i], values[i]);
                }
            }
            string lineGUID = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                mvarLinesInfo[tableIndex].name, "_idnum", searchCriteria);
            if (lineGUID.Length > 0 && mvarLinesInfo[tableIndex].LineGUIDRowNumber.Any(lineKeys => lineKeys.IdNum == lineGUID) == false)
            {
                LineGUIDKey lineKey = new LineGUIDKey();
                lineKey.IdNum = lineGUID;
                lineKey.LineNumber = rowNumber;
                mvarLinesInfo[tableIndex].LineGUIDRowNumber.Add(lineKey);
            }
        }

        /// <summary>
        /// Pairs keys[i] with the line table's key definition from slot 1, normalising each value
        /// with Str_Num_Val, adds linnum = rowNumber, and caches the match with its item and phase
        /// so SaveData can find it in the same normalised form.
        /// </summary>
        private void AddToGUIDCompositKeysWithLineNumbers(int rowNumber, int tableIndex, string lineTableName, string[] keys)
        {
            Dictionary<string, string> searchCriteria = new Dictionary<string, string>();
            string bidItemNumber = string.Empty;
            string phaseNumber = string.Empty;
            string[] keyFields = mFldLib.KeyFieldDef(lineTableName);
            for (int i = 1; i < keys.Length; i++)
            {
                searchCriteria.Add(keyFields[i], MBString.Str_Num_Val(keys[i]).ToString());
                if (keyFields[i] == "itmnum")
                { bidItemNumber = MBString.Str_Num_Val(keys[i]).ToString(); }
                else if (keyFields[i] == "phsnum")
                { phaseNumber = MBString.Str_Num_Val(keys[i]).ToString(); }
            }
            searchCriteria.Add("linnum", rowNumber.ToString());
            string lineGUID = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,
                lineTableName, "_idnum", searchCriteria);
            if (lineGUID.Length > 0)
            {
                LineGuidCompoundKey lineKey = new LineGuidCompoundKey();
                lineKey.IdNum = lineGUID;
                lineKey.BidItemNumber = bidItemNumber;
                lineKey.PhaseNumber = phaseNumber;
                lineKey.LineNumber = rowNumber;
                mvarLinesInfo[tableIndex].LineGUIDCompoundKeys.Add(lineKey);
            }
        }

        /// <summary>
        /// Only GL objects post; the state handler is cast to GLObjStateHandler, so a handler of
        /// another type throws. Other objects return eInternalError without posting.
        /// </summary>
        public enumErrorNumber postGLTrans(Transaction transaction, out decimal ledgerRecord, out string ledgerGUID)
        {
            enumErrorNumber retVal = enumErrorNumber.eInternalError;

			ledgerRecord = 0;
			ledgerGUID = string.Empty;
            GLObjStateHandler glStateHandlerObj = null;
            if (mbAPIGlobal.isGLObj(this.mvarObjName))
            {
                glStateHandlerObj = (GLObjStateHandler)mStateHandler;
                if (glStateHandlerObj != null)
                {
                    retVal = (enumErrorNumber)glStateHandlerObj.postTrans(transaction, out ledgerRecord, out ledgerGUID);
                }
            }
            return retVal;       
        }
            
        /// <summary>
        /// Runs for GL objects that are not GL source objects; all others return eInternalError and
        /// an empty message.
        /// </summary>
        public enumErrorNumber postGLCalcs(Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
        {
            enumErrorNumber retVal = enumErrorNumber.eInternalError;
            errorMessage = string.Empty;

            GLObjStateHandler glStateHandlerObj = null;
            if (mbAPIGlobal.isGLObj(this.mvarObjName) && !mbAPIGlobal.isGLSourceObj(this.mvarObjName))
            {
                glStateHandlerObj = (GLObjStateHandler)mStateHandler;
                if (glStateHandlerObj != null)
                {
                    retVal = (enumErrorNumber)glStateHandlerObj.postCalcs(transaction, parentGuid, ledgerRecord, ledgerGUID, out errorMessage);
                }
            }
            return retVal;
        }

        /// <summary>
        /// True when any non-key column of the 0-based row holds text; key columns alone don't
        /// count as data.
        /// </summary>
        internal Boolean RowHasData(int tableIndex, int rowIndex)
        {
            for (int iFld = 0; iFld <= this.get_LinesFieldCount(tableIndex) - 1; iFld++)
            {
                string tableDotFieldName = this.get_LinesTableDotFieldName(tableIndex, iFld);
                if (!this.isKeyField(tableDotFieldName))
                {
                    string data = this.get_LinesData(tableIndex, rowIndex, iFld);
                    if (data.Length > 0)
                    {
                        return true;
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Compares the field part against the table's key definition without regard to case,
        /// skipping slot 0; an empty string gives false and a string with no '.' makes Substring
        /// throw.
        /// </summary>
        public Boolean isKeyField(string strTableDotField)
        {
            //table.field --> return boolean; 
			bool bval = false;
			if (strTableDotField.Length == 0) { return bval; }
            string strTbl = strTableDotField.Substring(0, strTableDotField.IndexOf('.'));
            string strFld = strTableDotField.Substring(strTableDotField.IndexOf('.') + 1);
            string[] strKeys = mFldLib.KeyFieldDef(strTbl);
            for (int i = 1; i <= strKeys.GetUpperBound(0); i++)
            {
                if (strFld.ToLower() == strKeys[i].ToLower()) { return true; }
            }
            return bval;
        }

        /// <summary>
        /// BuildTargetPath draws a new random 8-character folder each call, so the loop keeps
        /// drawing until that folder does not exist, then creates it and copies the file there. A
        /// failed copy is only logged, and the path still changes to the destination.
        /// </summary>
        internal void SaveCopyOfAttachmentFile(ref string attachmentFileLocation, string attachmentParentTable, string ownerTable, string commonNameOfOwnerTable)
        {
            string destinationFileLocation = string.Empty;
            string destinationDirectory = string.Empty;
            do
            { 
                destinationFileLocation = PathHelper.CompanyDataFolderUNC + this.BuildTargetPath(
                    System.IO.Path.GetFileName(attachmentFileLocation), attachmentParentTable, ownerTable, commonNameOfOwnerTable);
                destinationDirectory = System.IO.Path.GetDirectoryName(destinationFileLocation);
            }
            while (System.IO.Directory.Exists(destinationDirectory));
            
            System.IO.Directory.CreateDirectory(destinationDirectory);
            try
            {
                System.IO.File.Copy(attachmentFileLocation, destinationFileLocation);
            }
            catch (System.Exception ex)
            { Sage.Diagnostics.Log.Exception(ex, "", ""); }
            attachmentFileLocation = destinationFileLocation;
        }

        /// <summary>
        /// Only paths containing \Attachments\ whose file exists and passes IsValidPathAndFileName
        /// are touched, and then the file's whole folder is handed to the transaction to destroy on
        /// commit. If that fails, the path is appended to AttachmentRemovalError.log in the
        /// company's Attachments folder.
        /// </summary>
        internal void RemoveAttachedDirectory(Transaction transaction, string target)
        {
            if (target.Contains(@"\Attachments\"))
            {
                if (System.IO.File.Exists(target) && PathUtils.IsValidPathAndFileName(target))
                {
                    try
                    { transaction.DestroyDirectoryOnCommit(System.IO.Path.GetDirectoryName(target)); }
                    catch (System.Exception ex)
                    {
                        Sage.Diagnostics.Log.Exception(ex, "", "");
                        try
                        {
                            using (System.IO.StreamWriter removeAttachmentFailures = new System.IO.StreamWriter(
                                System.IO.Path.Combine(PathHelper.CompanyDataFolderUNC, @"Attachments\AttachmentRemovalError.log"), true, System.Text.Encoding.Default))
                            { removeAttachmentFailures.WriteLine(target); }
                        }
                        catch (System.Exception errorEx)
                        { Sage.Diagnostics.Log.Exception(errorEx, "", ""); } //Out of scope, but non-fatal.
                    }
                }
            }
        }

        /// <summary>
        /// Returns a path relative to the company data folder: Attachments, then either the
        /// parent's plural folder plus the owner's name, or the owner's plural name alone, then 8
        /// random characters and the file name cut to 100 characters. E.g. an acpinv header gives
        /// Attachments\Vendors\AP Invoices\abcd1234\bill.pdf.
        /// </summary>
        public string BuildTargetPath(string fileName, string attachmentParentTable, string ownerTable, string commonNameOfOwnerTable)
        {
            string targetPath = string.Empty;
            targetPath = "Attachments";
            if (string.IsNullOrEmpty(commonNameOfOwnerTable))
            {
                // Without a common name, the owner table's description from the field properties
                // is used.
                var matchingTables = Sage.VELNENIX.DataAccess.MiddleMan.fieldProps.Where(tableFields => tableFields.Value.TblNme == ownerTable)
                    .Select(tableFields => new { tableNameForDialog = tableFields.Value.TblDsc });
                commonNameOfOwnerTable = matchingTables.FirstOrDefault().tableNameForDialog;
            }
            if (attachmentParentTable != commonNameOfOwnerTable)
            {
                //Then the current object is not the parent level for the Attachment record
                //Get the parent record for Job, Change order, prompt change, subcontract, client, part, ap invoice, ar invoice, 
                //assembly, vendor, change order proposal, request for proposal
                string parentLevelDirectory = GetCommonNameForParentTable(attachmentParentTable);
                
                targetPath = Path.Combine(targetPath, parentLevelDirectory);
                targetPath = Path.Combine(targetPath, commonNameOfOwnerTable);
            }
            else
            {
                targetPath = Path.Combine(targetPath, GetPluralForm(commonNameOfOwnerTable));
            }
            
            // Path.GetRandomFileName yields eight characters, a dot and three more, so the first 8
            // characters form a folder name without a dot.
            string folderRandom = Path.GetRandomFileName();
            if (folderRandom.Length >= 8)
            { folderRandom = folderRandom.Substring(0, 8); }
            targetPath = Path.Combine(targetPath, folderRandom);
            fileName = PathHelper.TruncateFileName(fileName, 100);
            return Path.Combine(targetPath, fileName);
        }

        /// <summary>
        /// The deprecated list is matched on the lower-cased table.field.
        /// </summary>
        private bool IsDeprecatedField(string tableDotField)
        {
            return mbAPIGlobal.GetController().DeprecatedFields.Contains(tableDotField.ToLower());
        }

        /// <summary>
        /// By default the header is its own attachment parent with no parent field and no common
        /// name; listed tables name a parent table, the header field holding the parent's key and a
        /// display name.
        /// </summary>
        public void GetAttachmentInfo(string headerTableName, out string attachmentParentTable, out string attachmentParentField,
            out string commonNameOfOwnerTable)
        {
            attachmentParentTable = headerTableName.ToLower();
            attachmentParentField = string.Empty;
            commonNameOfOwnerTable = string.Empty;

            switch (headerTableName.ToLower())
            {
                case "acpinv":
                    commonNameOfOwnerTable = "AP Invoices";
                    attachmentParentTable = "actpay";
                    attachmentParentField = "vndnum";
                    break;
                case "acrinv":
                    commonNameOfOwnerTable = "AR Invoices";
                    attachmentParentTable = "actrec";
                    attachmentParentField = "jobnum";
                    break;
                case "actrec":
                    commonNameOfOwnerTable = "Job";
                    break;
                case "actpay":
                    commonNameOfOwnerTable = "Vendor";
                    break;
                case "lgrtrn":
                    commonNameOfOwnerTable = "Ledger Transactions";
                    break;
                case "reccln":
                    commonNameOfOwnerTable = "Client";
                    break;
                case "tkfprt":
                    commonNameOfOwnerTable = "Part";
                    break;
                case "assemb":
                    commonNameOfOwnerTable = "Assembly";
                    break;
                case "reqprp":
                    commonNameOfOwnerTable = "Request for Proposal";
                    attachmentParentTable = "actrec";
                    attachmentParentField = "jobnum";
                    break;
                case "reqinf":
                    commonNameOfOwnerTable = "Request for Information";
                    attachmentParentTable = "actrec";
                    attachmentParentField = "jobnum";
                    break;
                case "schedl":
                    attachmentParentTable = "actrec";
                    attachmentParentField = "recnum";
                    break;
                case "budget":
                case "untprp":
                case "pchord":
                case "ptotkf":
                case "propsl":
                case "pchlst":
                case "coresp":
                case "prmchg":
                case "subcon":
                case "trnmtl":
                case "submtl":
                case "plnrcd":
                case "fldrpt":
                    attachmentParentTable = "actrec";
                    attachmentParentField = "jobnum";
                    break;
                case "srvinv":
                    attachmentParentTable = "reccln";
                    attachmentParentField = "clnnum";
                    break;
            }
        }

        /// <summary>
        /// The four known parent tables map to fixed plural folder names; any other table uses its
        /// description from the field properties.
        /// </summary>
        private string GetCommonNameForParentTable(string table)
        {
            string attachmentParentTable = table;
            switch (attachmentParentTable)
            {
                case "actrec":
                    return "Jobs";
                case "reccln":
                    return "Clients";
                case "tkfprt":
                    return "Parts";
                case "actpay":
                    return "Vendors";
                default:
                    var matchingTables = Sage.VELNENIX.DataAccess.MiddleMan.fieldProps.Where(tableFields =>
                        tableFields.Value.TblNme == table).Select(tableFields => new { tableNameForDialog = tableFields.Value.TblDsc });
                    return matchingTables.FirstOrDefault().tableNameForDialog;
            } //switch (object name)
        }
        /// <summary>
        /// E.g. "Job" becomes "Jobs", "AP Invoices" stays as it is and "Assembly" becomes
        /// "Assemblies"; names ending in s in any case are returned unchanged.
        /// </summary>
        private string GetPluralForm(string tableName)
        {
            switch (tableName)
            {
                case "Assembly":
                    return "Assemblies";
                case "Request for Proposal":
                    return "RFPs";
                case "Request for Information":
                    return "RFIs";
                case "Equipment":
                    return "Equipment";
                default:
                    if (tableName.ToLower().EndsWith("s"))
                    {
                        return tableName;
                    }
                    else
                    {
                        return tableName + "s";
                    }
            }
        }

        /// <summary>
        /// Reverses the stored amounts of the change order's sbcgln lines with chgsts 1 on their
        /// subcon lines, then, in the Canadian edition, recomputes the sales taxes of every subcon
        /// that changed.
        /// </summary>
        private void OnDeleteUpdateRelatedSubcontract(Transaction transaction)
        {
            List<decimal> allSubcontractRecords = new List<decimal>();
            UpdateDeletedLinesToRelatedSubContract(transaction, ref allSubcontractRecords);
            if (allSubcontractRecords.Count > 0)
            {
                if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    foreach (decimal subRecordNum in allSubcontractRecords)
                    {
                        UpdateSalesTax(transaction, subRecordNum);
                    }
                }
            }
        }

        /// <summary>
        /// Carries the change order's in-memory sbcgln edits into the linked sbcnln lines and
        /// subcon totals before SaveData writes anything. For deleted, modified and new lines it
        /// computes how much each contract line's change amount moves, relying on
        /// UpdateExistingContractLine to skip zero amounts, and collects every subcon touched so
        /// the Canadian taxes can be recomputed at the end.
        /// </summary>
        private void UpdateRelatedSubcontractRecord(Transaction transaction, mbAPIDataHandler dh)
        {
            string strSql = string.Empty;
            string ctclin = string.Empty;
            string changeOrderLineGUID = string.Empty;
            string vndctc = string.Empty;
            string contractLineGUID = string.Empty;
            decimal bdgprc = 0;
            decimal amount = 0;
            string subContractLineVals = string.Empty;
            decimal curChg;
            decimal curCtc;
            decimal curBal;
            decimal vndn;
            int cngln;
            int previousChangeStatus = 0;
            decimal previousVendorContract = 0;
            decimal fChgs;
            decimal fCtc;
            decimal fBal;
            string subcontLineVals = string.Empty;
            decimal cIn;
            decimal cCt;
            decimal cBa;
            decimal cWkCo;
            decimal subcontractRecord;
            decimal deleteAmtValue;
            decimal updateAmt;
            string prmchgStatus = string.Empty;

            List<decimal> subcontractRecordsUpdated = new List<decimal>();
            int iLineTableIndex = dh.findLineTable("sbcgln");

            // Every row's values are read through CurrentLine, which also decides the row PutValue
            // targets if AddLine writes back a new link.
            if (MBString.Str_Num_Val(dh.GetValue("prmchg.status")) < 5)
            {
                for (int iLine = 0; iLine < dh.get_LinesRowCount(iLineTableIndex); iLine++)
                {
                    dh.CurrentLine = iLine + 1;
                    cngln = (int)MBString.Str_Num_Val(dh.GetValue("sbcgln.chgsts"));
                    changeOrderLineGUID = dh.GetValue("sbcgln.linref");
                    bdgprc = MBString.Str_Num_Val(dh.GetValue("sbcgln.bdgprc"));
                    ctclin = dh.GetValue("sbcgln.ctclin");
                    vndn = MBString.Str_Num_Val(dh.GetValue("sbcgln.vndctc"));
                    // A deleted row with a link, chgsts 1 and a nonzero bdgprc has its amount
                    // taken off the linked line. E.g. bdgprc 500 on a line with amount 10000,
                    // change 1500 and billed 2000 gives change 1000, cntrct 11000 and remain 9000,
                    // and the subcon's three totals each drop by 500.
                    if (dh.isRowDeleted(iLineTableIndex, iLine + 1))
                    {
                        //Process the deleted line.
                        if ((changeOrderLineGUID.Length > 0) && (cngln == 1) && (bdgprc != 0))
                        {
                            List<RecordDataInfo> lineData = new List<RecordDataInfo>();
                            Dictionary<string, string> searchTerms = new Dictionary<string, string>();

                            deleteAmtValue = -bdgprc;
                            subContractLineVals = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "sbcnln", "recnum,amount,change,billed", changeOrderLineGUID, "linref");
                            // GetField returns the requested columns tab-separated in order, so
                            // the four reads take recnum, amount, change and billed; vndn is
                            // replaced here by the line's own recnum.
                            vndn = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subContractLineVals, "\t"));
                            fCtc = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subContractLineVals, "\t"));
                            fChgs = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subContractLineVals, "\t"));
                            fBal = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subContractLineVals, "\t"));
                            curChg = fChgs + deleteAmtValue;
                            curCtc = fCtc + curChg;
                            curBal = curCtc - fBal;
                            lineData.Add(new RecordDataInfo("change", curChg.ToString()));
                            lineData.Add(new RecordDataInfo("cntrct", curCtc.ToString()));
                            lineData.Add(new RecordDataInfo("remain", curBal.ToString()));
                            searchTerms.Add("linref", changeOrderLineGUID);
                            Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "sbcnln", lineData, searchTerms);

                            subcontLineVals = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "chgttl,ctcttl,balttl", vndn.ToString(), "recnum");
                            cIn = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subcontLineVals, "\t"));
                            cCt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subcontLineVals, "\t"));
                            cBa = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref subcontLineVals, "\t"));
                            cWkCo = cIn + deleteAmtValue;
                            curChg = cCt + deleteAmtValue;
                            curBal = cBa + deleteAmtValue;
                            lineData = new List<RecordDataInfo>();
                            lineData.Add(new RecordDataInfo("chgttl", cWkCo.ToString()));
                            lineData.Add(new RecordDataInfo("ctcttl", curChg.ToString()));
                            lineData.Add(new RecordDataInfo("balttl", curBal.ToString()));
                            searchTerms = new Dictionary<string, string>();
                            searchTerms.Add("recnum", vndn.ToString());
                            Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "subcon", lineData, searchTerms);
                            if (subcontractRecordsUpdated.Contains(vndn) == false)
                            { subcontractRecordsUpdated.Add(vndn); }
                        }
                    }
                    else
                    {
                        //Process a nondeleted line.
                        if (dh.get_LinesRowModified(iLineTableIndex, iLine))
                        {
                            // Process a modified nondeleted line.
                            if (dh.GetValue("sbcgln.linnum").Length > 0)
                            {
                                // The stored row gives the previous bdgprc, contract line, chgsts,
                                // contract and link, and updateAmt is the difference from the new
                                // bdgprc.
                                strSql = "Select bdgprc,ctclin,chgsts,vndctc,linref from sbcgln Where linnum = " +
                                    MBString.Str_Num_Val(dh.GetValue("sbcgln.linnum")).ToString() + " And recnum = " + MBString.Str_Num_Val(dh.GetValue("sbcgln.recnum")).ToString();
                                RowData rowData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, strSql, true);
                                List<string> values = rowData.GetFieldData();
                                amount = 0;
                                subContractLineVals = string.Empty;
                                previousChangeStatus = 0;
                                previousVendorContract = 0;
                                contractLineGUID = string.Empty;
                                if (values.Count > 0)
                                {
                                    string[] returnValues = MBString.ConvertToStringArray(values[0]);
                                    amount = MBString.Str_Num_Val(returnValues[1]);
                                    subContractLineVals = returnValues[2];
                                    previousChangeStatus = (int)MBString.Str_Num_Val(returnValues[3]);
                                    previousVendorContract = MBString.Str_Num_Val(returnValues[4]);
                                    contractLineGUID = returnValues[5];
                                }

                                // E.g. stored 400 and new 650 on the same contract line with
                                // chgsts 1 both times give +250; a move to chgsts 1 adds the full
                                // 650, and a move away from 1 subtracts the old 400.
                                updateAmt = bdgprc - amount;
                                //Figure out where we are going to add or subtract the money amount
                                //from a specific Contract Line.
                                if ((previousVendorContract == vndn) && (subContractLineVals == ctclin))
                                {
                                    //Same Contract -> Same Line
                                    decimal contractLineUpdate = 0;
                                    if ((previousChangeStatus == 1) && (cngln == 1))
                                    {
                                        contractLineUpdate = updateAmt;
                                    }
                                    if (previousChangeStatus != 1 && (cngln == 1))
                                    {
                                        contractLineUpdate = bdgprc;
                                    }
                                    if (previousChangeStatus == 1 && (cngln != 1))
                                    {
                                        contractLineUpdate = -amount;
                                    }
                                    UpdateExistingContractLine(transaction, contractLineUpdate, vndn, changeOrderLineGUID, ref subcontractRecordsUpdated);
                                }
                                else
                                {
                                    //Contract Line is now something different from the one in the line table.
                                    if ((previousChangeStatus == 1) && (cngln == 1))
                                    {
                                        // When the contract or line changed and chgsts stays 1,
                                        // the old amount comes off the previous link; the new
                                        // amount goes onto the current link when ctclin is
                                        // positive, or a new contract line is created otherwise.
                                        if (MBString.Str_Num_Val(ctclin) > 0)
                                        {
                                            updateAmt = -amount;
                                            UpdateExistingContractLine(transaction, updateAmt, previousVendorContract,
                                                contractLineGUID, ref subcontractRecordsUpdated);
                                            updateAmt = bdgprc;
                                            UpdateExistingContractLine(transaction, updateAmt, vndn,
                                                changeOrderLineGUID, ref subcontractRecordsUpdated);
                                        }
                                        else
                                        {
                                            updateAmt = -amount;
                                            UpdateExistingContractLine(transaction, updateAmt, previousVendorContract,
                                                contractLineGUID, ref subcontractRecordsUpdated);
                                            AddLine(transaction, vndn, dh, ref subcontractRecordsUpdated);
                                        }
                                    }
                                    if ((previousChangeStatus != 1) && (cngln == 1))
                                    {
                                        if (MBString.Str_Num_Val(ctclin) > 0)
                                        {
                                            updateAmt = bdgprc;
                                            UpdateExistingContractLine(transaction, updateAmt, vndn,
                                                changeOrderLineGUID, ref subcontractRecordsUpdated);
                                        }
                                        else
                                        {
                                            AddLine(transaction, vndn, dh, ref subcontractRecordsUpdated);
                                        }
                                    }
                                    if (previousChangeStatus == 1 && (cngln != 1))
                                    {
                                        updateAmt = -amount;
                                        UpdateExistingContractLine(transaction, updateAmt, previousVendorContract,
                                            contractLineGUID, ref subcontractRecordsUpdated);
                                    }
                                }
                            }
                            else
                            {
                                //Process a newly added line
                                if (cngln == 1)
                                {
                                    if (MBString.Str_Num_Val(ctclin) > 0)
                                    {
                                        UpdateExistingContractLine(transaction, bdgprc, vndn,
                                            changeOrderLineGUID, ref subcontractRecordsUpdated);
                                    }
                                    else
                                    {
                                        AddLine(transaction, vndn, dh, ref subcontractRecordsUpdated);
                                    }
                                }
                            }
                        } //if(dh.get_LinesRowModified(iLineTableIndex, iLine)){}
                    } // }else{
                }//for(int iLine = 0; iLine <= dh.get_LinesRowCount(iLineTableIndex) - 1; iLine++){
            } //if (MBString.Str_Num_Val(dh.GetValue("prmchg.status")) < 5) {
            else
            {
                //prmchg.Status >= 5 -> we are attempting to delete this object.
                subcontractRecord = MBString.Str_Num_Val(dh.GetValue("prmchg.recnum"));
                // The subcon named by prmchg.recnum is read for its stored status, and only a
                // status below 5 has its lines reversed.
                if (subcontractRecord > 0)
                {
                    int status = (int)MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "status", subcontractRecord.ToString(), "recnum"));
                    if (status < 5)
                    { 
                        //main object has not been deleted, so we are deleting this Change Order.
                        UpdateDeletedLinesToRelatedSubContract(transaction, ref subcontractRecordsUpdated);
                    }
                }
            }
            
            // Sales taxes are recomputed only in the Canadian edition, once for each subcon that
            // changed.
            if (subcontractRecordsUpdated.Count > 0)
            {
                if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    foreach (decimal updatedSubRecords in subcontractRecordsUpdated)
                    {
                        UpdateSalesTax(transaction, updatedSubRecords);
                    }
                }
            }
        } //private void UpdateRelatedSubcontractRecord(Transaction transaction, mbAPIDataHandler dh)

        /// <summary>
        /// Adds curUpdateAmount to the change of the sbcnln line with that linref and to the three
        /// totals of the subcon with that record number; a zero amount or empty link does nothing.
        /// E.g. change 1000, amount 10000 and billed 2000 plus 250 give change 1250, cntrct 11250
        /// and remain 9250, and each total rises by 250.
        /// </summary>
        private void UpdateExistingContractLine(Transaction transaction, decimal curUpdateAmount, decimal curContractRecNum, 
            string strLineRef, ref List<decimal> subcontractRecordsUpdated)
        {
            string strLineVal = string.Empty;

            decimal updatedamount;
            decimal contractlineout;
            decimal changeout;
            decimal billedamt;
            decimal updatedchange;
            decimal updatedcontract;
            decimal updatedremain;
            string returnLineVal = string.Empty;

            decimal headerAmt;
            decimal headerChgs;
            decimal headerCtc;
            decimal subAmtUpdate;
            decimal subChgsUpdate;
            decimal subCtcUpdate;

            if (curUpdateAmount != 0 && strLineRef.Length > 0)
            {
                //Update the line item.
                List<RecordDataInfo> lineData = new List<RecordDataInfo>();
                Dictionary<string, string> searchTerms = new Dictionary<string,string>();

                strLineVal = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "sbcnln",
                    "amount,change,billed", strLineRef, "linref");
                contractlineout = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strLineVal, "\t"));
                changeout = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strLineVal, "\t"));
                billedamt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strLineVal, "\t"));
                updatedamount = changeout + curUpdateAmount;
                updatedchange = contractlineout + updatedamount;
                updatedremain = updatedchange - billedamt;
                lineData.Add(new RecordDataInfo("change", updatedamount.ToString()));
                lineData.Add(new RecordDataInfo("cntrct", updatedchange.ToString()));
                lineData.Add(new RecordDataInfo("remain", updatedremain.ToString()));
                searchTerms.Add("linref", strLineRef);
                Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "sbcnln", lineData, searchTerms);

                //Update the header item
                returnLineVal = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon",
                    "chgttl,ctcttl,balttl", curContractRecNum.ToString(), "recnum");
                headerAmt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref returnLineVal, "\t"));
                headerChgs = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref returnLineVal, "\t"));
                headerCtc = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref returnLineVal, "\t"));
                subAmtUpdate = headerAmt + curUpdateAmount;
                subChgsUpdate = headerChgs + curUpdateAmount;
                subCtcUpdate = headerCtc + curUpdateAmount;
                lineData = new List<RecordDataInfo>();
                lineData.Add(new RecordDataInfo("chgttl", subAmtUpdate.ToString()));
                lineData.Add(new RecordDataInfo("ctcttl", subChgsUpdate.ToString()));
                lineData.Add(new RecordDataInfo("balttl", subCtcUpdate.ToString()));
                searchTerms = new Dictionary<string, string>();
                searchTerms.Add("recnum", curContractRecNum.ToString());
                Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "subcon", lineData, searchTerms);

                if (subcontractRecordsUpdated.Contains(curContractRecNum) == false)
                { subcontractRecordsUpdated.Add(curContractRecNum); }
            }
        } //private void UpdateExistingContractLine(Transaction transaction, decimal curUpdateAmount, decimal curContractRecNum, string strLineRef, ref List<decimal> subcontractRecordsUpdated)

        /// <summary>
        /// Creates a new sbcnln line on the contract holding bdgprc as its change, contract and
        /// remaining amount, links it back into the current sbcgln row and raises the subcon totals
        /// by the same amount. It runs only when curContractRecNum is greater than the ctcrec value
        /// read from dbprps.
        /// </summary>
        private void AddLine(Transaction transaction, decimal curContractRecNum, mbAPIDataHandler dh, 
            ref List<decimal> subcontractRecordsUpdated)
        {
            decimal cWkCo;
            cWkCo = 0;
            string strSql = string.Empty;
            string ctcrec = string.Empty;
            decimal ctc_rec;
            decimal linnum;
            string loadLine = string.Empty;
            decimal amount;
            decimal headerAmt;
            decimal headerChgs;
            decimal headerCtc;
            decimal subAmtUpdate;
            decimal subChgsUpdate;
            decimal subCtcUpdate;
            string linref = string.Empty;

            string gstSubject = string.Empty;
            string pstSubject = string.Empty;
            string hstSubject = string.Empty;

            ctc_rec = MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "dbprps", "ctcrec", "", ""));
            if (curContractRecNum > ctc_rec) //not NEW_REC
            {
                strSql = "Select linnum from sbcnln Where recnum = " + curContractRecNum.ToString() + " Order By linnum desc";
                string newSQL = string.Empty;
                // The stored lines are ordered by linnum descending, so the first row is the
                // highest line number and the new line takes the next, e.g. 7 gives 8; a
                // subcon without lines gets line 1.
                RowData rowLinData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, strSql, true, out newSQL, " top 1 ", false, false);
                List<string> dataLinnumValue = rowLinData.GetFieldData();
                linnum = 0;
                if (dataLinnumValue.Count > 0)
                {
                    string[] linnumResult = MBString.ConvertToStringArray(dataLinnumValue[0]);
                    linnum = MBString.Str_Num_Val(linnumResult[1]);
                }
                ++linnum;

                // The link is a new GUID as 32 upper-case hex digits, stored on both the new
                // sbcnln line and the sbcgln row.
                linref = Guid.NewGuid().ToString();
                linref = linref.Replace("-", "").ToUpper();

                // The new line's tax flags follow the vendor's rates, Y where a rate is above
                // zero.
                GetCanadaSalesTaxDefaults(transaction, curContractRecNum, out gstSubject, out pstSubject, out hstSubject);

                string subContractIdNum = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "_idnum", curContractRecNum.ToString(), "recnum");
                List<RecordDataInfo> lineData = new List<RecordDataInfo>();
                lineData.Add(new RecordDataInfo("_idref", subContractIdNum));
                lineData.Add(new RecordDataInfo("recnum", curContractRecNum.ToString()));
                lineData.Add(new RecordDataInfo("linnum", linnum.ToString()));
                lineData.Add(new RecordDataInfo("dscrpt", dh.GetValue("sbcgln.dscrpt")));
                lineData.Add(new RecordDataInfo("cstcde", dh.GetValue("sbcgln.cstcde")));
                lineData.Add(new RecordDataInfo("csttyp", dh.GetValue("sbcgln.csttyp")));
                lineData.Add(new RecordDataInfo("amount", "0"));
                lineData.Add(new RecordDataInfo("change", dh.GetValue("sbcgln.bdgprc")));
                lineData.Add(new RecordDataInfo("cntrct", dh.GetValue("sbcgln.bdgprc")));
                lineData.Add(new RecordDataInfo("gstsbj", gstSubject));
                lineData.Add(new RecordDataInfo("pstsbj", pstSubject));
                lineData.Add(new RecordDataInfo("hstsbj", hstSubject));
                lineData.Add(new RecordDataInfo("billed", "0"));
                lineData.Add(new RecordDataInfo("remain", dh.GetValue("sbcgln.bdgprc")));
                lineData.Add(new RecordDataInfo("linref", linref));
                Sage.VELNENIX.DataAccess.MiddleMan.AddNewChildRecord(transaction, "sbcnln", lineData);
                // These PutValue calls flag the current sbcgln row, so the new ctclin and linref
                // are written when SaveData saves the line tables afterwards.
                dh.PutValue("sbcgln.ctclin", linnum.ToString());
                dh.PutValue("sbcgln.linref", linref);


                //Update the header item
                loadLine = Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "chgttl,ctcttl,balttl", curContractRecNum.ToString(), "recnum");
                headerAmt = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref loadLine, "\t"));
                headerChgs = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref loadLine, "\t"));
                headerCtc = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref loadLine, "\t"));
                amount = MBString.Str_Num_Val(dh.GetValue("sbcgln.bdgprc"));
                subAmtUpdate = headerAmt + amount;
                subChgsUpdate = headerChgs + amount;
                subCtcUpdate = headerCtc + amount;
                lineData = new List<RecordDataInfo>();
                Dictionary<string, string> searchTerms = new Dictionary<string, string>();
                lineData.Add(new RecordDataInfo("chgttl", subAmtUpdate.ToString()));
                lineData.Add(new RecordDataInfo("ctcttl", subChgsUpdate.ToString()));
                lineData.Add(new RecordDataInfo("balttl", subCtcUpdate.ToString()));
                searchTerms.Add("recnum", curContractRecNum.ToString());
                Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "subcon", lineData, searchTerms);

                if (subcontractRecordsUpdated.Contains(curContractRecNum) == false)
                { subcontractRecordsUpdated.Add(curContractRecNum); }
            }
        }

        /// <summary>
        /// Reads the stored sbcgln lines with chgsts 1 for prmchg.recnum and subtracts each nonzero
        /// bdgprc from its linked contract line and subcon totals. ConvertToStringArray's 1-based
        /// columns give bdgprc, linref and vndctc in query order.
        /// </summary>
        private void UpdateDeletedLinesToRelatedSubContract(Transaction transaction, ref List<decimal> subcontractRecordsUpdated)
        {
            decimal subRecValue;
            subRecValue = 0;
            string strSql = string.Empty;
            string changeOrderLineGUID = string.Empty;
            decimal bdgprc = 0;
            string vndctc = string.Empty;
            decimal vndn;
            decimal deleteAmtValue;

            subRecValue = MBString.Str_Num_Val(GetValue("prmchg.recnum"));

            strSql = "Select bdgprc,linref,vndctc from sbcgln Where recnum = " + subRecValue.ToString() + " And chgsts = 1";
            RowData rowData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, strSql);
            List<string> dataValues = rowData.GetFieldData();
            foreach (string row in dataValues)
            {
                string[] lineVals = MBString.ConvertToStringArray(row);
                bdgprc = MBString.Str_Num_Val(lineVals[1]);
                vndn = MBString.Str_Num_Val(lineVals[3]);
                changeOrderLineGUID = lineVals[2];

                if (changeOrderLineGUID.Length > 0 && bdgprc != 0)
                {
                    deleteAmtValue = -bdgprc;
                    UpdateExistingContractLine(transaction, deleteAmtValue, vndn, changeOrderLineGUID, ref subcontractRecordsUpdated);
                }
            }
        } //private void UpdateDeletedLinesToRelatedSubContract(Transaction transaction, ref List<decimal> subcontractRecordsUpdated)

        /// <summary>
        /// Returns Y or N for each tax depending on whether the subcon's vendor rate is above zero;
        /// when the subcon has no vendor number all three stay empty.
        /// </summary>
        private void GetCanadaSalesTaxDefaults(Transaction transaction, decimal ContractRecNum, out string gstSubject, 
            out string pstSubject, out string hstSubject)
        { 
            //Set all values to non-subject status
            gstSubject = string.Empty;
            pstSubject = string.Empty;
            hstSubject = string.Empty;

            decimal subRecnum = MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "vndnum",
                ContractRecNum.ToString(), "recnum"));
            
            if (subRecnum > 0)
            {
                decimal subRecInGST;
                decimal subRecInPST;
                decimal subRecInHST;
                bool subRecInHSTTax;
                Sage.VELNENIX.BusinessLogic.CanadaSalesTax.GetVendorCanadaSalesTaxRates(transaction, subRecnum, out subRecInGST, out subRecInPST, out subRecInHST, out subRecInHSTTax);
                
                if (subRecInGST > 0)
                { gstSubject = "Y"; }
                else
                { gstSubject = "N"; }

                if (subRecInPST > 0)
                { pstSubject = "Y"; }
                else
                { pstSubject = "N"; }

                if (subRecInHST > 0)
                { hstSubject = "Y"; }
                else
                { hstSubject = "N"; }
            }
        } //private void GetCanadaSalesTaxDefaults(Transaction transaction, decimal ContractRecNum, out string gstSubject, out string pstSubject, out string hstSubject)

        /// <summary>
        /// Recomputes a subcon's GST, PST and HST totals from its lines' cntrct and tax flags,
        /// rounding each line's tax to 2 decimals away from zero, and writes them back. E.g. one
        /// line of 1000 at rates 5, 7 and 13 gives 50.00, 70.00 and 130.00; with subRecInHSTTax set
        /// the PST base adds the GST summed so far, giving 73.50. A subcon without a vendor number
        /// is left unchanged.
        /// </summary>
        private void UpdateSalesTax(Transaction transaction, decimal subcontractRecord)
        {
            decimal subRecnum = MBString.Str_Num_Val(Sage.VELNENIX.DataAccess.MiddleMan.GetField(transaction, "subcon", "vndnum", subcontractRecord.ToString(), "recnum"));
            if (subRecnum > 0)
            {
                bool subRecInHSTTax = false;
                decimal subRecInGST;
                decimal subRecInPST;
                decimal subRecInHST;
                decimal gstAmount = 0;
                decimal pstAmount = 0;
                decimal hstAmount = 0;
                Sage.VELNENIX.BusinessLogic.CanadaSalesTax.GetVendorCanadaSalesTaxRates(transaction, subRecnum, out subRecInGST, out subRecInPST, out subRecInHST, out subRecInHSTTax);
                
                string SQL = "Select sbcnln.cntrct,sbcnln.gstsbj,sbcnln.pstsbj,sbcnln.hstsbj from sbcnln,subcon," +
                    "sbcnln Inner Join subcon On subcon.recnum = sbcnln.recnum Where subcon.recnum = " + subcontractRecord.ToString();

                string[] returnValues = new string[5];
                RowData rowData = Sage.VELNENIX.DataAccess.MiddleMan.ReadData(transaction, SQL, true);
                List<string> readValues = rowData.GetFieldData();
                foreach(string line in readValues)
                {
                    returnValues = MBString.ConvertToStringArray(line);

                    decimal cntrctValue = MBString.Str_Num_Val(returnValues[1]);
                    bool gstSubject = (returnValues[2].ToUpper() == "Y");
                    bool pstSubject = (returnValues[3].ToUpper() == "Y");
                    bool hstSubject = (returnValues[4].ToUpper() == "Y");
                    
                    if (gstSubject)
                    {
                        gstAmount = gstAmount + Math.Round((cntrctValue * subRecInGST) / 100,
                            2, MidpointRounding.AwayFromZero);
                    }
                    if (pstSubject)
                    {                        
                        if (subRecInHSTTax)
                        {
                            pstAmount = pstAmount + Math.Round(((cntrctValue + gstAmount) * subRecInPST) / 100,
                                2, MidpointRounding.AwayFromZero);
                        }
                        else
                        {
                            pstAmount = pstAmount + Math.Round((cntrctValue * subRecInPST) / 100,
                                2, MidpointRounding.AwayFromZero);
                        }
                    }
                    if (hstSubject)
                    {
                        hstAmount = hstAmount + Math.Round((cntrctValue * subRecInHST) / 100,
                            2, MidpointRounding.AwayFromZero);
                    }
                } //foreach(string line in readValues)

                List<RecordDataInfo> updateData = new List<RecordDataInfo>();
                Dictionary<string, string> searchTerms = new Dictionary<string, string>();
                updateData.Add(new RecordDataInfo("gstamt", gstAmount.ToString()));
                updateData.Add(new RecordDataInfo("pstamt", pstAmount.ToString()));
                updateData.Add(new RecordDataInfo("hstamt", hstAmount.ToString()));
                searchTerms.Add("recnum", subcontractRecord.ToString());
                Sage.VELNENIX.DataAccess.MiddleMan.IsUpdatedRecord(transaction, "subcon", updateData, searchTerms);
            }
        }

        /// <summary>
        /// Moves tkflin rows that were added at the end, those whose column 3 is still empty, to
        /// sit after the last earlier row with the same values in columns 1 and 2, or after the
        /// last filled row when none matches. E.g. filled rows A1, A2, B1 and a new A row become
        /// A1, A2, new, B1. Only cell data moves, and nothing changes when no filled row precedes
        /// the empty ones.
        /// </summary>
        internal void ReorderTakeoffLines(int tkflinIndex)
        {
            int rowUpLimit = -1;
            List<int> rowsToInsert = new List<int>();
            List<int> rowsInserted = new List<int>();
            Dictionary<int, List<fieldinfo>> dataRows = new Dictionary<int, List<fieldinfo>>();
            int newRowIndex = 0;

            // Scans from the bottom up; the empty rows found before the first filled one are kept
            // in their original order.
            for(int row = mvarLinesData[tkflinIndex].fieldData.GetLength(1) - 1; row >= 0; row--)
            {
                if (string.IsNullOrEmpty(mvarLinesData[tkflinIndex].fieldData[3, row].data))
                {
                    rowsToInsert.Insert(0, row);
                }
                else
                {
                    rowUpLimit = row;
                    break;
                }
            }

            for (int i = 0; i <= rowUpLimit; i++)
            {
                dataRows.Add(newRowIndex++, GetRowData(tkflinIndex, i));

                foreach (int newRow in rowsToInsert)
                {
                    if (!rowsInserted.Contains(newRow))
                    {
                        // The i == rowUpLimit test runs first, so NewRowNeedsInsertion never reads
                        // past the last filled row, and any new row still unplaced by then lands
                        // at the end.
                        if (i == rowUpLimit || NewRowNeedsInsertion(tkflinIndex, i, newRow))
                        {
                            dataRows.Add(newRowIndex++, GetRowData(tkflinIndex, newRow));
                            rowsInserted.Add(newRow);
                        }
                    }
                }
            }
            if (rowsInserted.Count > 0)
            {
                for (int row = 0; row < mvarLinesData[tkflinIndex].fieldData.GetLength(1); row++)
                {
                    List<fieldinfo> newRows;
                    dataRows.TryGetValue(row, out newRows);
                    if (newRows.Count > 0)
                    {
                        for (int field = 0; field < mvarLinesData[tkflinIndex].fieldData.GetLength(0); field++)
                        {
                            mvarLinesData[tkflinIndex].fieldData[field, row].data = newRows[field].data;
                        }
                    }
                }
            }
            this.IsRowAddedToTakeoffLines = false;
        }

        /// <summary>
        /// True when the row matches the new row on columns 1 and 2 but the next row does not, i.e.
        /// the row is the last of its group.
        /// </summary>
        private Boolean NewRowNeedsInsertion(int tkflinIndex, int row, int newRow)
        {
            return (MatchOnBidItem(tkflinIndex, row, newRow) && MatchOnPhase(tkflinIndex, row, newRow) &&
                !(MatchOnBidItem(tkflinIndex, row + 1, newRow) && MatchOnPhase(tkflinIndex, row + 1, newRow)));
        }

        /// <summary>
        /// Copies every cell of one row into a list; fieldinfo is a struct, so the copies are
        /// unaffected when the grid is overwritten.
        /// </summary>
        private List<fieldinfo> GetRowData(int tkflinIndex, int row)
        {
            List<fieldinfo> data = new List<fieldinfo>();
            for (int field = 0; field < mvarLinesData[tkflinIndex].fieldData.GetLength(0); field++)
            {
                data.Add(mvarLinesData[tkflinIndex].fieldData[field, row]);
            }
            return data;
        }

        /// <summary>
        /// Column 1, read as itmnum in SaveData, is compared as exact text.
        /// </summary>
        private Boolean MatchOnBidItem(int tkflinIndex, int row, int newRow)
        {
            return mvarLinesData[tkflinIndex].fieldData[1, row].data == mvarLinesData[tkflinIndex].fieldData[1, newRow].data;
        }

        /// <summary>
        /// Column 2, read as phsnum in SaveData, is compared as exact text.
        /// </summary>
        private Boolean MatchOnPhase(int tkflinIndex, int row, int newRow)
        {
                return mvarLinesData[tkflinIndex].fieldData[2, row].data == mvarLinesData[tkflinIndex].fieldData[2, newRow].data;
        }
    }
}
