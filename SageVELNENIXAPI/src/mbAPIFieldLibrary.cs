/*
 * Loads field and object metadata into memory and answers lookups over it. InitCommon drives the
 * loading: LoadCommon copies the field properties from MiddleMan into a 1-based field array and
 * builds a per-table index of consecutive field runs. Until initialization has once succeeded,
 * LoadObjlib also reads the objlib and objkey tables, and buildDepTables then links related fields
 * to the objects whose keys they reference. LoadCompanySpecific later overlays per-company
 * settings from usrfld onto matching fields. The public accessors take either a name to search for
 * or a nonzero array position that skips the search, and return a fixed sentinel when nothing
 * matches.
 */
using System;
using Sage.VELNENIX.API;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using static Sage.VELNENIX.DataAccess.DatabaseConnection;
using Sage.Diagnostics;
using System.Collections.Generic;
using System.IO;

namespace Sage.VELNENIX.API
{
    /// <summary>
    /// Every array held here starts at index 1 and leaves slot 0 unused. Index 0 therefore serves
    /// both as the "not found" result of the searches and as the "search by name" argument of the
    /// accessors.
    /// </summary>
    internal class mbAPIFieldLibrary
    {
        // FieldLibrary
        struct FldLibObjLst  // Link array
        {
            /// <summary>
            /// Object name from objlib.objnam; findObject matches against it after trimming and
            /// lowercasing.
            /// </summary>
            public string XmlObj;
            /// <summary>
            /// Table name, cut to at most six characters when loaded.
            /// </summary>
            public string TblNme;
            /// <summary>
            /// 1-based list of the table names of the objects whose header name equals this
            /// object's name; slot 0 is unused.
            /// </summary>
            public string[] LinTab;
            /// <summary>
            /// An empty value makes isObjectLine report a header object; any other value makes it
            /// report a line object.
            /// </summary>
            public string HdrName;
            /// <summary>
            /// Object names of the same rows as LinTab, in the same slot order.
            /// </summary>
            public String[] LinObjName;
            /// <summary>
            /// The MarshalAs width affects only interop marshaling; the one-character limit on
            /// these four flags comes from the Substring calls in LoadObjlib.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 1)]public string AddRq;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 1)]public string ModRq;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 1)]public string DelRq;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 1)]public string QryRq;
            /// <summary>
            /// Menu values are parsed with MBString.Str_Num_Val and truncated to int.
            /// </summary>
            public int menu1;
            public int menu2;
            public int menu3;
        }
        /// <summary>
        /// One field library entry, filled from MiddleMan.fieldProps by LoadCommon and partly
        /// overwritten per company by LoadCompanySpecific.
        /// </summary>
        struct FldLibRcd  // Link array
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 6)]public string TblNme;
            public int FldNum;
            public string FldNme;
            /// <summary>
            /// Uppercase "table.field" key built at load time and matched case-insensitively by
            /// FindByTableField.
            /// </summary>
            public string TblFld;
            /// <summary>
            /// One-character type code that the is...Type methods test against the FL_ constants
            /// and against the other letters listed in isStringType.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 1)]public string FldTyp;
            public int fldLen;
            public int fldDec;
            /// <summary>
            /// Text in "table.field" form. buildDepTables splits it into its first six and last six
            /// characters.
            /// </summary>
            public string RelFld;
            public int ScnRel;
            public int FldReq;
            public decimal lowVal;
            public decimal hghval;
            /// <summary>
            /// QwkMtc, LckEdt, UsrReq, FldCse and UsrPrm keep their defaults (0 or null) until
            /// LoadCompanySpecific finds a usrfld row for the field. UsrEdt is loaded by
            /// LoadCommon.
            /// </summary>
            public int QwkMtc;
            public int UsrEdt;
            public int LckEdt;
            public int UsrReq;
            public int FldCse;
            /// <summary>
            /// Taken from XmlTag for the US edition and from CanXml for Canada; any other edition
            /// leaves it null.
            /// </summary>
            public string XmlTag;
            /// <summary>
            /// Uppercase "table.tag" key searched by FindByTableTag.
            /// </summary>
            public string TblTag;
            public string UsrPrm;
        }
        /// <summary>
        /// Describes one run of consecutive field library entries that share a table name: the
        /// position of the run's first entry and how many entries it holds.
        /// </summary>
        struct FldLibTableIndex
        {
            public string strTblName;
            public int nBaseIdx;
            public int nFldCount;
        }

        /// <summary>
        /// A cleared cache has an empty name and index -1. LoadCommon clears it, because rebuilding
        /// mvarTableIdx invalidates any stored position.
        /// </summary>
        struct FldLibTableNameCache // cache the table index in cache as the API will recall this function multiple times from TableDef_Events
        {
            public string cachedTableName;
            public int cachedTableIndex;
        }

        /// <summary>
        /// One objkey row: a key field of an object, its position in the key (FldOrd), and the
        /// usradd value returned by UsrAdd.
        /// </summary>
        struct ObjKeyRcd
        {
            public string MBObjTbl;
            public string FldNam;
            public int FldOrd;
            public int UsrAdd;
        }
        /// <summary>
        /// Per-object list of dependent "table.field" names, indexed like mvarObjectList, with
        /// entries starting at slot 1.
        /// </summary>
        struct objLibDep
        {
            public string[] depRecords;
        }
        /// <summary>
        /// Growth bookkeeping for the matching objLibDep: allocCnt is the usable capacity and
        /// currCnt the number of entries filled.
        /// </summary>
        struct objLibDepHelper
        {
            public int allocCnt;
            public int currCnt;
        }
        #region Private Members
        private const string OBJECT_NAME = "Field Library";
        private const string strDefaultCompany = "Database";
        // FieldLibrary
        private const string FL_DATETYPE = "D";
        private const string FL_STRTYPE = "C";
        private const string FL_NUMTYPE = "N";
        private const string FL_MEMOTYPE = "M";
        private const string FL_TIMETYPE = "T";
        private const string FL_COLORTYPE = "Q";
        /// <summary>
        /// Field entries 1..mvarFieldLibraryCount, grouped by table in the order
        /// MiddleMan.fieldProps enumerates them.
        /// </summary>
        private FldLibRcd[] mvarFieldLibrary;
        private int mvarFieldLibraryCount;
        /// <summary>
        /// Objects 1..mvarObjectListCount in objlib row order. mvarObjLibDepList and
        /// mvarObjLibDepHelper use the same indexes.
        /// </summary>
        private FldLibObjLst[] mvarObjectList;
        private int mvarObjectListCount;
        /// <summary>
        /// Key rows 1..nObjKeyCount from objkey.
        /// </summary>
        private ObjKeyRcd[] mvarObjKeyList;
        private objLibDep[] mvarObjLibDepList;
        private objLibDepHelper[] mvarObjLibDepHelper;
        /// <summary>
        /// Table runs 1..n, rebuilt by LoadCommon; its upper bound equals the number of runs.
        /// </summary>
        private FldLibTableIndex[] mvarTableIdx;
        private int nObjKeyCount;
        /// <summary>
        /// Set only after LoadObjlib succeeds. The object and key tables therefore load once, and a
        /// failed load is retried on the next InitCommon call.
        /// </summary>
        private bool mBInit;
        private const int COLUMNLISTSIZE = 5;

        private FldLibTableNameCache mCurrentTableNameCache;



        #endregion

        /// <summary>
        /// Company whose usrfld overlay was last applied. LoadCompanySpecific returns early when
        /// asked for the same company again.
        /// </summary>
        private string mStrCompanyName = "";

        /// <summary>
        /// Starts with a cleared table cache so that no lookup uses a stale position.
        /// </summary>
        public mbAPIFieldLibrary()
        {
            setTableNameCache("", -1);
        }

        /// <summary>
        /// Creates an mbAPIGlobal instance before this type is first used; the instance itself is
        /// not kept.
        /// </summary>
        static mbAPIFieldLibrary()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Reloads the common field library in four cases: nothing is loaded yet, a custom-field
        /// operation asks for it, the controller's current company differs from companyName, or the
        /// custom fields import file exists. The object list, keys and dependency lists load only
        /// while mBInit is false, after the rules engine is initialized. As soon as a load step
        /// fails, the method logs and returns false, leaving mBInit unchanged.
        /// </summary>
        public bool InitCommon(Sage.S100C.SQL.Connection connection, string companyName, bool isCustomFieldOperation)
        {
            if (!mBInit || isCustomFieldOperation || (mbAPIGlobal.GetController().aCompany.name != companyName) || CustomFieldsFileExists())
            {
                // Outside custom-field operations, the company-specific XSD file name is cleared
                // before reloading.
                if (!isCustomFieldOperation)
                {
                    mbAPIGlobal.CompanySpecificXsdFile = string.Empty;
                }
                if (!LoadCommon(connection, companyName))
                {
                    mod_log.logMsg("Error in InitCommon mbAPIFielLibrary LoadCommon(strCompanyName)");
                    return false;
                }

                if (!mBInit)
                {
                    Mod_RulesEngine.initRulesEngine();

                    if (!LoadObjlib(connection))
                    {
                        mod_log.logMsg("Error in InitCommon mbAPIFielLibrary LoadObjlib()");
                        return false;
                    }

                    mBInit = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Fails when either MiddleMan property set comes back empty or the program version check
        /// fails; the version check runs only after both sets are loaded. On success it rebuilds
        /// mvarFieldLibrary and mvarTableIdx from fieldProps and applies two related-field
        /// overrides.
        /// </summary>
        private bool LoadCommon(Sage.S100C.SQL.Connection connection, string companyName)
        {
            // Load the common ColumnProps
            MiddleMan.LoadStaticColumnProperties(Server.GetDatabase(companyName));

            if (MiddleMan.columnProps.Count == 0)
            {
                mod_log.logMsg("Error LoadCommon in Column property query returned no lines ");
                return false;
            }


            // Load the common FieldProps
            MiddleMan.LoadStaticFieldProperties(Server.GetDatabase(companyName));

            if (MiddleMan.fieldProps.Count == 0)
            {
                mod_log.logMsg("Error LoadCommon in Field Libray query returned no lines ");
                return false;
            }

            if (ModuleVfy.ProgramVersionsMatch() == false)
            {
                mod_log.logMsg("Error - Program version mismatch between API and Sage100Contractor.exe ");
                return false;
            }

            //The following is not handled in MiddleMan.LoadStaticFieldProperties because it is still used elsewhere.

            mvarFieldLibraryCount = MiddleMan.fieldProps.Count;
            // Sized one larger than the count so entries can occupy positions 1..count.
            mvarFieldLibrary = new FldLibRcd[mvarFieldLibraryCount + 1];
            // Rebuilding the index below moves table positions, so the cached position is dropped.
            setTableNameCache("", -1);

            // PrvTbl starts empty so that the first row opens the first table run.
            string PrvTbl = "";
            int TblCount = 0;
            int nCtr = 0;
            int nllxidx = 0;

            // Each run of consecutive rows with the same table name, compared case-insensitively,
            // becomes one mvarTableIdx entry. For rows A.x, A.y, B.z the entries come out as base
            // 1 count 2 and base 3 count 1. The per-table searches scan only from a run's base
            // over its count, so they see all of a table's fields only when fieldProps yields
            // those fields consecutively.
            foreach (KeyValuePair<string, Sage.VELNENIX.DataAccess.MiddleMan.FldPrp> kvp in MiddleMan.fieldProps)
            {
                nCtr++;
                mvarFieldLibrary[nCtr].TblNme = kvp.Value.TblNme;
                mvarFieldLibrary[nCtr].FldNum = kvp.Value.FldNum;
                mvarFieldLibrary[nCtr].FldNme = kvp.Value.FldNme;
                // Building the uppercase key once lets FindByTableField compare without joining
                // strings on every search.
                mvarFieldLibrary[nCtr].TblFld = (mvarFieldLibrary[nCtr].TblNme + "." + mvarFieldLibrary[nCtr].FldNme).ToUpper();
                mvarFieldLibrary[nCtr].FldTyp = kvp.Value.FldTyp;
                mvarFieldLibrary[nCtr].fldLen = kvp.Value.FldLen;
                mvarFieldLibrary[nCtr].fldDec = kvp.Value.FldDec;
                mvarFieldLibrary[nCtr].RelFld = kvp.Value.RelFld;
                mvarFieldLibrary[nCtr].ScnRel = kvp.Value.ScnRel;
                mvarFieldLibrary[nCtr].FldReq = kvp.Value.FldReq;
                mvarFieldLibrary[nCtr].lowVal = kvp.Value.LowVal;
                mvarFieldLibrary[nCtr].hghval = kvp.Value.HghVal;
                mvarFieldLibrary[nCtr].UsrEdt = kvp.Value.UsrEdt;

                if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                {
                    mvarFieldLibrary[nCtr].XmlTag = kvp.Value.XmlTag;
                }
                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    mvarFieldLibrary[nCtr].XmlTag = kvp.Value.CanXml;
                }
                
                // When XmlTag was left null, this key becomes just the table name followed by a
                // dot.
                mvarFieldLibrary[nCtr].TblTag = (mvarFieldLibrary[nCtr].TblNme + "." + mvarFieldLibrary[nCtr].XmlTag).ToUpper();


                if (String.Compare(PrvTbl.ToLower(), mvarFieldLibrary[nCtr].TblNme.ToLower()) != 0)
                {
                    //New Table found
                    TblCount++;
                    // Grows the index by one slot per new table and copies the earlier entries
                    // into it. TblCount restarts at zero on every reload, so an index from a
                    // previous load is cut down to the new size and overwritten entry by entry.
                    FldLibTableIndex[] NewIdx = new FldLibTableIndex[TblCount + 1];
                    if ((mvarTableIdx != null))
                    {
                        Array.Copy(mvarTableIdx, NewIdx, Math.Min(mvarTableIdx.Length, NewIdx.Length));
                    }
                    mvarTableIdx = NewIdx;
                    mvarTableIdx[TblCount].nBaseIdx = nCtr;
                    mvarTableIdx[TblCount].strTblName = mvarFieldLibrary[nCtr].TblNme;
                    mvarTableIdx[TblCount].nFldCount = 1;
                    PrvTbl = mvarFieldLibrary[nCtr].TblNme;
                }
                else
                {
                    //same table add one to its count
                    mvarTableIdx[TblCount].nFldCount += 1;

                }


            }
            //handle VB special cases
            // Changed RELATED scenario for SRVINV to point SRVLOC  to SRVINV (Field is SRVINV.LOCNUM)
            nllxidx = getIndex("srvinv.locnum");
            // Replaces the related field loaded for this entry with a fixed "table.field" value,
            // which buildDepTables reads later.
            if (nllxidx != -1) { mvarFieldLibrary[nllxidx].RelFld = "srvloc.locnum"; }

            // Changed RELATED scenario for SRVLIN to point SRVEQP to SRVLIN (Field is SRVLIN.EQPNUM)
            nllxidx = getIndex("srvlin.eqpnum");
            // The same kind of override for a second field.
            if (nllxidx != -1) { mvarFieldLibrary[nllxidx].RelFld = "srveqp.eqpnum"; }

            return true;
        }

        /// <summary>
        /// For each field that has a related field and is outside table mscfld, finds the object
        /// for the related table. If the related field is one of that table's key fields, it
        /// appends "table.field" of the referring field to that object's dependency list. It reads
        /// mvarFieldLibrary, mvarObjectList and mvarObjKeyList, so all three must be loaded first.
        /// </summary>
        private void buildDepTables()
        {
            string strTable = string.Empty;
            string prvFile = string.Empty;
            string prvTable = string.Empty;
            int nIdx = 0;
            // Capacity step used each time a dependency list grows.
            int USEDEPKEYMAX = 5;
            string[] strKeys = new string[USEDEPKEYMAX + 1];
            bool tstPass = false;
            for (int i = 1; i <= mvarFieldLibraryCount; i++)
            {
                if (mvarFieldLibrary[i].RelFld.Trim() != "" && mvarFieldLibrary[i].TblNme.ToLower() != "mscfld")
                {
                    prvFile = mvarFieldLibrary[i].TblNme;
                    // The related table is taken as the first six characters of RelFld; for
                    // "srvloc.locnum" that gives "srvloc".
                    strTable = mvarFieldLibrary[i].RelFld.Substring(0, Math.Min(mvarFieldLibrary[i].RelFld.Length, 6));
                    // The first object whose table matches is used. A result of 0 means no object
                    // matches, and the field is skipped.
                    nIdx = findObject(getObjNameByTable(strTable));
                    if (nIdx > 0)
                    {
                        // The last six characters are taken as the related field name:
                        // "srvloc.locnum" has 13 characters, so Substring(7) gives "locnum". A
                        // longer field name would be compared by its last six characters only.
                        prvTable = mvarFieldLibrary[i].RelFld.Substring(mvarFieldLibrary[i].RelFld.Length - Math.Min(mvarFieldLibrary[i].RelFld.Length, 6));
                        // Key field names for the related table, indexed by key order.
                        strKeys = KeyFieldDef(strTable);
                        tstPass = false;
                        // Slot 0 is skipped, so a key stored with order 0 never matches.
                        for (int x = 1; x <= strKeys.GetUpperBound(0); x++)
                        {
                            if (String.Compare(strKeys[x].ToLower(), prvTable.ToLower()) == 0)
                            {
                                tstPass = true;
                                break;
                            }
                        }
                        if (tstPass == true)
                        {
                            mvarObjLibDepHelper[nIdx].currCnt += 1;

                            // Capacity grows five at a time. The first entry raises allocCnt from
                            // 0 to 5 with an array of length 6, and the sixth raises it to 10 with
                            // length 11. The copy carries over slot 0 and the earlier entries.
                            if (mvarObjLibDepHelper[nIdx].currCnt > mvarObjLibDepHelper[nIdx].allocCnt)
                            {
                                mvarObjLibDepHelper[nIdx].allocCnt = mvarObjLibDepHelper[nIdx].allocCnt + USEDEPKEYMAX;
                                string[] newString = new string[mvarObjLibDepHelper[nIdx].allocCnt + 1];
                                if ((mvarObjLibDepList[nIdx].depRecords != null))
                                {
                                    Array.Copy(mvarObjLibDepList[nIdx].depRecords, newString, Math.Min(mvarObjLibDepList[nIdx].depRecords.Length, newString.Length));
                                }
                                mvarObjLibDepList[nIdx].depRecords = newString;
                            }

                            // Stored as the referring table and the field name as held in the
                            // library.
                            mvarObjLibDepList[nIdx].depRecords[mvarObjLibDepHelper[nIdx].currCnt] = prvFile + "." + mvarFieldLibrary[i].FldNme;
                        }
                    }
                }
            }

            //remove any uneeded space
            for (int x = 1; x <= mvarObjectListCount; x++)
            {
                // Trims each list to currCnt + 1 so that Length - 1 equals the number of entries.
                // An object with no dependents keeps a one-slot array holding the empty string set
                // by LoadObjlib.
                string[] newString = new string[mvarObjLibDepHelper[x].currCnt + 1];
                if ((mvarObjLibDepList[x].depRecords != null))
                {
                    Array.Copy(mvarObjLibDepList[x].depRecords, newString, Math.Min(mvarObjLibDepList[x].depRecords.Length, newString.Length));
                }
                mvarObjLibDepList[x].depRecords = newString;
            }


        }


        /// <summary>
        /// Reads every objlib row into mvarObjectList and uses a second query to find each object's
        /// line objects, resetting each object's dependency list. It then reads objkey into
        /// mvarObjKeyList and finally builds the dependency lists. Returns false if objlib or
        /// objkey returns no rows, leaving the arrays filled so far in place.
        /// </summary>
        private bool LoadObjlib(Sage.S100C.SQL.Connection connection)
        {
            mbAPIResultset Resultset = new mbAPIResultset();
            // Result columns are read by 1-based position, in the order listed in the SELECT, as
            // the trailing comments number them.
            string sql = "Select objlib.objnam,objlib.tblnam,objlib.hdrnam";  //1..3
            sql += ",objlib.Addrq_,objlib.Modrq_,objlib.Delrq_,objlib.Qryrq_" ;        //4..7
            sql += ",objlib.Menu1_,objlib.Menu2_,objlib.Menu3_ from objlib";   //8 to 10

            bool bAllowRestrict = true;
            bool bOrderNot = true;
            Resultset.openSQL(connection, sql, bAllowRestrict, bOrderNot);

            if (Resultset.RowCount == 0)
            {
                return false;
            }

            mvarObjectListCount = Resultset.RowCount;
            // All three per-object arrays share indexes 1..count.
            mvarObjectList = new FldLibObjLst[mvarObjectListCount + 1];
            mvarObjLibDepList = new objLibDep[mvarObjectListCount + 1];
            mvarObjLibDepHelper = new objLibDepHelper[mvarObjectListCount + 1];
            int LineTableCnt = 0;

            mbAPIResultset Resultset2 = new mbAPIResultset();

            for (int i = 1; i <= Resultset.RowCount; i++)
            {
                mvarObjectList[i].XmlObj = Resultset.GetField(i, 1);
                // Table names are cut to six characters and the four flag columns below to one; an
                // empty column stays empty.
                mvarObjectList[i].TblNme = Resultset.GetField(i, 2).Substring(0, Math.Min(Resultset.GetField(i, 2).Length, 6));
                mvarObjectList[i].HdrName = Resultset.GetField(i, 3);
                mvarObjectList[i].AddRq = Resultset.GetField(i, 4).Substring(0, Math.Min(Resultset.GetField(i, 4).Length, 1));
                mvarObjectList[i].ModRq = Resultset.GetField(i, 5).Substring(0, Math.Min(Resultset.GetField(i, 5).Length, 1));
                mvarObjectList[i].DelRq = Resultset.GetField(i, 6).Substring(0, Math.Min(Resultset.GetField(i, 6).Length, 1));
                mvarObjectList[i].QryRq = Resultset.GetField(i, 7).Substring(0, Math.Min(Resultset.GetField(i, 7).Length, 1));
                mvarObjectList[i].menu1 = (int)MBString.Str_Num_Val(Resultset.GetField(i, 8));
                mvarObjectList[i].menu2 = (int)MBString.Str_Num_Val(Resultset.GetField(i, 9));
                mvarObjectList[i].menu3 = (int)MBString.Str_Num_Val(Resultset.GetField(i, 10));

                //Now find all Line Items for this hdrname if applicable
                sql = "Select objlib.tblnam, objlib.Objnam from objlib Where objlib.hdrnam = '" + (mvarObjectList[i].XmlObj ?? "").Replace("'", "''") + " '";

                // Runs the line-object query built above, in which single quotes in the object
                // name were doubled so the name stays one SQL literal. The same Resultset2
                // instance is reopened for every object.
                Resultset2.openSQL(connection, sql, bAllowRestrict, bOrderNot);

                LineTableCnt = Resultset2.RowCount;
                // Both line arrays are sized count + 1 and filled from slot 1; an object without
                // line objects gets arrays of length 1.
                mvarObjectList[i].LinTab = new string[LineTableCnt + 1];
                mvarObjectList[i].LinObjName = new string[LineTableCnt + 1];

                for (int ii = 1; ii <= LineTableCnt; ii++)
                {
                    mvarObjectList[i].LinTab[ii] = Resultset2.GetField(ii, 1);
                    mvarObjectList[i].LinObjName[ii] = Resultset2.GetField(ii, 2);
                }
                //Now add this object dependent tables
                mvarObjLibDepList[i].depRecords = new string[] { "" };
                // A fresh list holds only the empty slot 0, with nothing allocated or used;
                // buildDepTables grows it as it finds dependents.
                mvarObjLibDepHelper[i].allocCnt = 0;
                mvarObjLibDepHelper[i].currCnt = 0;
            } //end Object List

            Resultset2 = null;
            Resultset = null;

            Resultset = new mbAPIResultset();

            sql = "Select objkey.objnam, objkey.fldnam, objkey.fldord, objkey.usradd from objkey";
            Resultset.openSQL(connection, sql, bAllowRestrict, bOrderNot);
            if (Resultset.RowCount == 0)
            {
                return false;
            }

            nObjKeyCount = Resultset.RowCount;
            mvarObjKeyList = new ObjKeyRcd[nObjKeyCount + 1];

            for (int i = 1; i <= nObjKeyCount; i++)
            {
                mvarObjKeyList[i].MBObjTbl = Resultset.GetField(i, 1);
                mvarObjKeyList[i].FldNam = Resultset.GetField(i, 2);
                // Order and usradd values are parsed with MBString.Str_Num_Val and truncated to
                // int; KeyFieldDef uses the order as an array index.
                mvarObjKeyList[i].FldOrd = (int)MBString.Str_Num_Val(Resultset.GetField(i, 3));
                mvarObjKeyList[i].UsrAdd = (int)MBString.Str_Num_Val(Resultset.GetField(i, 4));
            }
            Resultset = null;

            // It needs the object list and key list filled above, as well as the field library
            // that LoadCommon builds before this method runs.
            buildDepTables(); // must be last

            return true;
        }

        /// <summary>
        /// Applies a company's usrfld settings to matching field library entries. An empty name
        /// returns false, and a repeat of the last company returns true without querying. If common
        /// data was never initialized, it first runs InitCommon with the session connection. Any
        /// exception is logged, its message is returned through exceptionMessage, and the result is
        /// false.
        /// </summary>
        public bool LoadCompanySpecific(string strCompanyName, out string exceptionMessage, bool isCustomFieldOperation)
        {
            exceptionMessage = string.Empty;

            try
            {

                if ((strCompanyName == ""))
                {
                    return false;
                }

                if ((strCompanyName == mStrCompanyName))
                {
                    //no need reload
                    return true;
                }

                if ((mBInit == false))
                {
                    if (!InitCommon(mbAPIGlobal.GetSession().Connection, strCompanyName, isCustomFieldOperation))
                    {
                        return false;
                    }
                }

                mStrCompanyName = strCompanyName;

                string sql = "Select tblnam,fldnme,qwkmtc,lckedt,usrreq,fldcse,usrprm from usrfld";

                bool bAllowRestrict = true;
                bool bOrderNot = true;
                mbAPIResultset Resultset = new mbAPIResultset();

                // This openSQL overload takes no connection argument, unlike the calls in
                // LoadObjlib.
                Resultset.openSQL(sql, bAllowRestrict, bOrderNot);
                if (Resultset.RowCount == 0)
                {
                    // no rows, not an error
                    return true;
                }

                for (int i = 1; i <= Resultset.RowCount; i++)
                {
                    string t = Resultset.GetField(i, 1);
                    string n = Resultset.GetField(i, 2);
                    // Each row is matched to a library entry by "tblnam.fldnme" through getIndex.
                    int fldIdx = getIndex(t + "." + n);
                    if (fldIdx > -1)
                    {
                        // Only these five settings come from usrfld; the rest of the entry keeps
                        // its values from LoadCommon.
                        mvarFieldLibrary[fldIdx].QwkMtc = (int)MBString.Str_Num_Val(Resultset.GetField(i, 3));
                        mvarFieldLibrary[fldIdx].LckEdt = (int)MBString.Str_Num_Val(Resultset.GetField(i, 4));
                        mvarFieldLibrary[fldIdx].UsrReq = (int)MBString.Str_Num_Val(Resultset.GetField(i, 5));
                        mvarFieldLibrary[fldIdx].FldCse = (int)MBString.Str_Num_Val(Resultset.GetField(i, 6));
                        mvarFieldLibrary[fldIdx].UsrPrm = Resultset.GetField(i, 7);
                    }
                }

                Resultset = null;
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "", ""); // we don't have the telemetry app name registered
                exceptionMessage = mod_log.GetInternalErrorMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Position of the named object in the object list, or 0. The result can be passed as
        /// iIndex to the object accessors to avoid repeated searches.
        /// </summary>
        public int getObjIndex(string strXmlTag)
        {
            return findObject(strXmlTag);
        }

        /// <summary>
        /// Returns the object's table name, at most six characters long. An iIndex of 0 searches by
        /// name, a positive one is used as given without a bounds check, and an unknown object
        /// gives the empty string; most accessors below follow this same pattern.
        /// </summary>
        public string Table(string strXmlObjectName, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }

            if (iIndex > 0)
            {
                functionReturnValue = mvarObjectList[iIndex].TblNme;
            }

            return functionReturnValue;
        }

        public string Table(string strXmlObjectName)
        {
            return Table(strXmlObjectName, 0);
        }


        /// <summary>
        /// Returns a copy of the object's line-table array with slot 0 unused, so callers can
        /// change it without touching the stored list. An unknown object gives null rather than an
        /// empty array.
        /// </summary>
        public string[] LinesTables(string strXmlObjectName, int iIndex)
        {
            string[] LinesTables = null;

            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }

            if (iIndex > 0)
            {
                LinesTables = new string[mvarObjectList[iIndex].LinTab.Length];
                mvarObjectList[iIndex].LinTab.CopyTo(LinesTables, 0);
            }

            return LinesTables;
        }

        public string[] LinesTables(string strXmlObjectName)
        {
            return LinesTables(strXmlObjectName, 0);
        }


        /// <summary>
        /// Like LinesTables, but returns the line objects' names in the same slot order.
        /// </summary>
        public string[] LinesTablesObjNames(string strXmlObjectName, int iIndex)
        {
            string[] LinesTablesObjNames = null;

            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }

            if (iIndex > 0)
            {
                LinesTablesObjNames = new string[mvarObjectList[iIndex].LinObjName.Length];
                mvarObjectList[iIndex].LinObjName.CopyTo(LinesTablesObjNames, 0);
            }

            return LinesTablesObjNames;
        }

        public string[] LinesTablesObjNames(string strXmlObjectName)
        {
            return LinesTablesObjNames(strXmlObjectName, 0);
        }

        /// <summary>
        /// Returns a copy of the object's dependency list, whose entries run from slot 1 to Length
        /// - 1. An unknown object gives a one-element array holding the empty string.
        /// </summary>
        public string[] ObjDepList(string strXmlObjectName, int iIndex)
        {
            string[] mbAPIFieldLibrary_ObjDepList = new string[] { "" };
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }

            if (iIndex > 0)
            {
                mbAPIFieldLibrary_ObjDepList = new string[mvarObjLibDepList[iIndex].depRecords.Length];
                mvarObjLibDepList[iIndex].depRecords.CopyTo(mbAPIFieldLibrary_ObjDepList, 0);
            }

            return mbAPIFieldLibrary_ObjDepList;
        }

        public string[] ObjDepList(string strXmlObjectName)
        {
            return ObjDepList(strXmlObjectName, 0);
        }

        /// <summary>
        /// Field library position of a "table.field" name, ignoring case, or 0 when the name is
        /// absent.
        /// </summary>
        public int getIndex(string strTableDotField)
        {
            return FindByTableField(strTableDotField);
        }
        /// <summary>
        /// Same lookup, keyed by "table.xmltag" instead.
        /// </summary>
        public int getIndexByTag(string strTableDotTag)
        {
            return FindByTableTag(strTableDotTag);
        }

        /// <summary>
        /// Position of the first field of strTable whose related field equals
        /// strRelatedTableDotField ignoring case, or 0.
        /// </summary>
        public int getIndexByRelatedField(string strTable, string strRelatedTableDotField)
        {
            return FindByRelatedField(strTable, strRelatedTableDotField);
        }

        /// <summary>
        /// Position of the table's first field, or 0 when the table is unknown.
        /// </summary>
        public int GetFirstTableIndex(string strTable)
        {
            return FindByTable(strTable);
        }

        /// <summary>
        /// Number of consecutive entries for the table, or 0 when the table is unknown. A hit on
        /// the cached name answers at once; otherwise a linear search over mvarTableIdx runs and
        /// caches the match.
        /// </summary>
        public int TableRecords(string strTable)
        {
            int Result = 0;

            // The cached position is valid only for the current mvarTableIdx, which is why
            // LoadCommon clears the cache when rebuilding.
            if (string.Compare(strTable.ToLower(), getTableNameInCache().ToLower()) == 0)
            {
                return mvarTableIdx[getTableIndexInCache()].nFldCount;
            }

            for (int i = 1; i <= (mvarTableIdx.GetUpperBound(0)); i++)
            {
                if (String.Compare(strTable.ToLower(), mvarTableIdx[i].strTblName.ToLower()) == 0)
                {
                    Result = mvarTableIdx[i].nFldCount;
                    setTableNameCache(strTable, i);
                    break;
                }
            }
            return Result;

        }

        /// <summary>
        /// Edition-dependent XML tag of a field, or the empty string when the field is not found.
        /// </summary>
        public string XmlTag(string strTableDotField, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].XmlTag;
            }
            return functionReturnValue;
        }

        public string XmlTag(string strTableDotField)
        {
            return XmlTag(strTableDotField, 0);
        }

        /// <summary>
        /// Field name for a table and XML tag. The search key is "TABLE.TAG" in upper case, matched
        /// case-insensitively against TblTag. A positive iIndex bypasses both string arguments,
        /// which KeyFieldName relies on.
        /// </summary>
        public string field(string strXmlTagName, string strTableName, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = FindByTableTag(strTableName.ToUpper() + "." + strXmlTagName.ToUpper());
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].FldNme;
            }

            return functionReturnValue;
        }

        public string field(string strXmlTagName, string strTableName)
        {
            return field(strXmlTagName, strTableName, 0);
        }

        /// <summary>
        /// Looks only at the first field library entry of the table. If that field's name is RECNUM
        /// in any case, returns the table name as passed joined by a dot to the stored field name.
        /// Otherwise, or for an unknown table, returns the empty string.
        /// </summary>
        public string KeyFieldName(string strTableName)
        {
            string functionReturnValue = string.Empty;
            //Find the RECnum
            string s = string.Empty;
            functionReturnValue = "";

            int iRecIdx = FindByTable(strTableName);
            if (iRecIdx > 0)
            {
                s = field("", "", iRecIdx);
                if (s.ToUpper() == "RECNUM")
                {
                    functionReturnValue = strTableName + "." + s;
                }
            }

            return functionReturnValue;
        }

        /// <summary>
        /// usradd value of the first objkey row that matches both object and field name, ignoring
        /// case, or -1 when no row matches.
        /// </summary>
        public int UsrAdd(string strObjTbl, string strFldName)
        {
            //Now locally find the keys and return the key index
            for (int i = 1; i <= nObjKeyCount; i++)
            {
                if (String.Compare(mvarObjKeyList[i].MBObjTbl.ToLower(), strObjTbl.ToLower()) == 0 && String.Compare(mvarObjKeyList[i].FldNam.ToLower(), strFldName.ToLower()) == 0)
                {
                    return mvarObjKeyList[i].UsrAdd;
                }
            }
            return -1;
        }

        /// <summary>
        /// Collects an object's key field names into an array indexed by key order, growing it to
        /// the highest order plus one. With keys of order 1 and 3, the result has length 4, slots 1
        /// and 3 filled and slot 2 null. A repeated order keeps the last row read. No matching keys
        /// give a one-element array holding null.
        /// </summary>
        public string[] KeyFieldDef(string strObjTbl)
        {
            int x = 0;
            string[] LclKey = new string[] { "" };

            LclKey = new string[1];

            for (int i = 1; i <= nObjKeyCount; i++)
            {
                if (String.Compare(mvarObjKeyList[i].MBObjTbl.ToLower(), strObjTbl.ToLower()) == 0)
                { //Check for whole word
                    x = mvarObjKeyList[i].FldOrd;

                    if (x > (LclKey.GetUpperBound(0)))
                    {
                        string[] newKey = new string[x + 1];
                        if ((LclKey != null))
                        {
                            Array.Copy(LclKey, newKey, Math.Min(LclKey.Length, newKey.Length));
                        }
                        LclKey = newKey;
                    }
                    LclKey[x] = mvarObjKeyList[i].FldNam;
                }
            }
            return LclKey;
        }

        /// <summary>
        /// Uppercase "TABLE.FIELD" key of an entry given by position; 0 or a negative position
        /// gives the empty string.
        /// </summary>
        public string TableDotField(int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].TblFld;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Field number of the entry, or -1 when the field is not found.
        /// </summary>
        public int Order(string strTableDotField, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].FldNum;
            }
            return functionReturnValue;
        }

        public int Order(string strTableDotField)
        {
            return Order(strTableDotField, 0);
        }

        /// <summary>
        /// One-character type code, or the empty string when the field is not found, so every
        /// is...Type test below is false for an unknown field.
        /// </summary>
        public string FieldType(string strTableDotField, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].FldTyp;
            }
            return functionReturnValue;
        }

        public string FieldType(string strTableDotField)
        {
            return FieldType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the FL_COLORTYPE code.
        /// </summary>
        public bool isColorType(string strTableDotField, int iIndex)
        {
            return FieldType(strTableDotField, iIndex) == FL_COLORTYPE;
        }

        public bool isColorType(string strTableDotField)
        {
            return isColorType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the FL_DATETYPE code.
        /// </summary>
        public bool isDateType(string strTableDotField, int iIndex)
        {
            return FieldType(strTableDotField, iIndex) == FL_DATETYPE;
        }

        public bool isDateType(string strTableDotField)
        {
            return isDateType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the FL_TIMETYPE code.
        /// </summary>
        public bool isTimeType(string strTableDotField, int iIndex)
        {
            return FieldType(strTableDotField, iIndex) == FL_TIMETYPE;
        }

        public bool isTimeType(string strTableDotField)
        {
            return isTimeType(strTableDotField, 0);
        }

        /// <summary>
        /// Counts FL_STRTYPE and ten other single-letter codes as string types. "Y" is in this set
        /// and is also the code that isYesNoType tests, so a field of that type passes both checks.
        /// </summary>
        public bool isStringType(string strTableDotField, int iIndex)
        {
            bool functionReturnValue = false;
            functionReturnValue = false;
            string FT = FieldType(strTableDotField, iIndex);
            if ((FT == FL_STRTYPE || FT == "S" || FT == "Z" || FT == "I" || FT == "G" || FT == "P" || FT == "R" || FT == "Y" || FT == "F" || FT == "A" || FT == "B"))
            {
                functionReturnValue = true;
            }
            return functionReturnValue;
        }

        public bool isStringType(string strTableDotField)
        {
            return isStringType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the FL_NUMTYPE code.
        /// </summary>
        public bool isNumType(string strTableDotField, int iIndex)
        {
            bool functionReturnValue = false;
            functionReturnValue = false;
            if (FieldType(strTableDotField, iIndex) == FL_NUMTYPE)
            {
                functionReturnValue = true;
            }
            return functionReturnValue;
        }

        public bool isNumType(string strTableDotField)
        {
            return isNumType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the FL_MEMOTYPE code.
        /// </summary>
        public bool isMemoType(string strTableDotField, int iIndex)
        {
            bool functionReturnValue = false;
            functionReturnValue = false;
            if (FieldType(strTableDotField, iIndex) == FL_MEMOTYPE)
            {
                functionReturnValue = true;
            }
            return functionReturnValue;
        }

        public bool isMemoType(string strTableDotField)
        {
            return isMemoType(strTableDotField, 0);
        }

        public bool isYesNoType(string strTableDotField)
        {
            return isYesNoType(strTableDotField, 0);
        }

        /// <summary>
        /// True only for the code "Y", which isStringType also accepts.
        /// </summary>
        public bool isYesNoType(string strTableDotField, int iIndex)
        {
            bool functionReturnValue = false;
            functionReturnValue = false;
            string FT = FieldType(strTableDotField, iIndex);
            if (FT == "Y")
            {
                functionReturnValue = true;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Stored field length, or -1 when the field is not found.
        /// </summary>
        public int length(string strTableDotField, int iIndex)
        {
            int Result = 0;

            Result = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                Result = mvarFieldLibrary[iIndex].fldLen;
            }
            return Result;
        }

        public int length(string strTableDotField)
        {
            return length(strTableDotField, 0);
        }

        /// <summary>
        /// Stored decimal count, or -1 when the field is not found.
        /// </summary>
        public int DecimalChars(string strTableDotField, int iIndex)
        {

            int Result = 0;

            Result = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                Result = mvarFieldLibrary[iIndex].fldDec;
            }
            return Result;
        }

        public int DecimalChars(string strTableDotField)
        {
            return DecimalChars(strTableDotField, 0);
        }

        /// <summary>
        /// Related "table.field" text as loaded, including the overrides applied in LoadCommon;
        /// empty when the field is not found.
        /// </summary>
        public string RelatedField(string strTableDotField, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].RelFld;
            }
            return functionReturnValue;
        }

        public string RelatedField(string strTableDotField)
        {
            return RelatedField(strTableDotField, 0);
        }

        /// <summary>
        /// Returns -2 when the field is not found, unlike the -1 returned by most integer accessors
        /// in this class.
        /// </summary>
        public int RelatedRelationship(string strTableDotField, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -2;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].ScnRel;
            }
            return functionReturnValue;
        }

        public int RelatedRelationship(string strTableDotField)
        {
            return RelatedRelationship(strTableDotField, 0);
        }

        /// <summary>
        /// Stored requirement value, or -1 when the field is not found.
        /// </summary>
        public int Required(string strTableDotField, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].FldReq;
            }
            return functionReturnValue;
        }

        public int Required(string strTableDotField)
        {
            return Required(strTableDotField, 0);
        }

        /// <summary>
        /// Returns 0 when the field is not found, which cannot be told apart from a stored lower
        /// bound of 0.
        /// </summary>
        public decimal LowestValue(string strTableDotField, int iIndex)
        {
            decimal functionReturnValue = default(decimal);
            functionReturnValue = 0;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].lowVal;
            }
            return functionReturnValue;
        }

        public decimal LowestValue(string strTableDotField)
        {
            return LowestValue(strTableDotField, 0);
        }

        /// <summary>
        /// Returns 0 when the field is not found, which cannot be told apart from a stored upper
        /// bound of 0.
        /// </summary>
        public decimal HighestValue(string strTableDotField, int iIndex)
        {
            decimal functionReturnValue = default(decimal);
            functionReturnValue = 0;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].hghval;
            }
            return functionReturnValue;
        }

        public decimal HighestValue(string strTableDotField)
        {
            return HighestValue(strTableDotField, 0);
        }

        /// <summary>
        /// Value from usrfld: 0 until a company overlay sets it, and -1 when the field is not
        /// found.
        /// </summary>
        public int RequiredQuickListMatch(string strTableDotField, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].QwkMtc;
            }
            return functionReturnValue;
        }

        public int RequiredQuickListMatch(string strTableDotField)
        {
            return RequiredQuickListMatch(strTableDotField, 0);
        }

        /// <summary>
        /// Prompt text from usrfld: null until an overlay sets it, and the empty string when the
        /// field is not found.
        /// </summary>
        public string UserPrompt(string strTableDotField, int iIndex)
        {
            string functionReturnValue = string.Empty;
            functionReturnValue = "";
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].UsrPrm;
            }
            return functionReturnValue;
        }

        /// <summary>
        /// Casts the stored UsrEdt number to enumUsrEditState without a range check; an unknown
        /// field reads as eReadWrite. UserEdit below returns the same value.
        /// </summary>
        public enumUsrEditState Editable(string strTableDotField, int iIndex)
        {
            enumUsrEditState functionReturnValue = enumUsrEditState.eReadWrite;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = (enumUsrEditState)mvarFieldLibrary[iIndex].UsrEdt;
            }
            return functionReturnValue;
        }

        public enumUsrEditState Editable(string strTableDotField)
        {
            return Editable(strTableDotField, 0);
        }

        public enumUsrEditState UserEdit(string strTableDotField, int iIndex)
        {
            enumUsrEditState functionReturnValue = enumUsrEditState.eReadWrite;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = (enumUsrEditState)mvarFieldLibrary[iIndex].UsrEdt;
            }
            return functionReturnValue;
        }

        public enumUsrEditState UserEdit(string strTableDotField)
        {
            return UserEdit(strTableDotField, 0);
        }

        /// <summary>
        /// True when the usrfld lock value is any nonzero number; false for zero or an unknown
        /// field.
        /// </summary>
        public bool isLockedField(string strTableDotField, int iIndex)
        {
            bool functionReturnValue = false;
            functionReturnValue = false;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            int n = 0;

            if (iIndex > 0)
            {
                n = mvarFieldLibrary[iIndex].LckEdt;
                if (n != 0)
                {
                    functionReturnValue = true;
                }
            }
            return functionReturnValue;
        }

        public bool isLockedField(string strTableDotField)
        {
            return isLockedField(strTableDotField, 0);
        }

        /// <summary>
        /// Case setting from usrfld: 0 until a company overlay sets it, and -1 when the field is
        /// not found.
        /// </summary>
        public int StringCase(string strTableDotField, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = FindByTableField(strTableDotField);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarFieldLibrary[iIndex].FldCse;
            }
            return functionReturnValue;
        }

        public int StringCase(string strTableDotField)
        {
            return StringCase(strTableDotField, 0);
        }

        /// <summary>
        /// Gets the table part of the name through mbAPIString.GetTable, finds that table's run,
        /// and scans it for a case-insensitive match on TblFld. If a table's run starts at 40 with
        /// 12 entries, only positions 40 to 51 are compared. An empty table part or an unknown
        /// table returns 0.
        /// </summary>
        private int FindByTableField(string strTableDotField)
        {
            int Result = 0;
            string strTable = mbAPIString.GetTable(strTableDotField);
            int lowIdx = 0;
            if (strTable.Length != 0)
            {
                lowIdx = FindByTable(strTable);
                if (lowIdx == 0)
                {
                    return Result;
                }
                // The upper bound is recomputed on every pass, but the table cache set by
                // FindByTable makes each recomputation a direct lookup.
                for (int i = lowIdx; i <= FindLastTableReference(strTable, lowIdx); i++)
                {
                    if (String.Compare(strTableDotField.ToLower(), mvarFieldLibrary[i].TblFld.ToLower()) == 0)
                    {
                        Result = i;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// True when the "table.field" name is in the library.
        /// </summary>
        public bool isField(string strTblDotFld)
        {
            bool functionReturnValue = false;
            int fldIdx = FindByTableField(strTblDotFld);
            functionReturnValue = (fldIdx != 0) ? true : false;
            return functionReturnValue;
        }

        /// <summary>
        /// Same scan as FindByTableField, compared against the TblTag keys.
        /// </summary>
        private int FindByTableTag(string strTableDotTag)
        {
            int Result = 0;
            string strTable = mbAPIString.GetTable(strTableDotTag);
            int lowIdx = 0;
            if (strTable.Length != 0)
            {
                lowIdx = FindByTable(strTable);
                if (lowIdx == 0)
                {
                    return Result;
                }
                for (int i = lowIdx; i <= FindLastTableReference(strTable, lowIdx); i++)
                {
                    if (String.Compare(strTableDotTag.ToLower(), mvarFieldLibrary[i].TblTag.ToLower()) == 0)
                    {
                        Result = i;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Compares the upper-cased text with each entry's related field over the table's run. For
        /// an unknown table, the start is 0 and the end -1, so the loop does not run and the result
        /// is 0.
        /// </summary>
        private int FindByRelatedField(string strTable, string strRelTableDotField)
        {
            int Result = 0;

            strRelTableDotField = strRelTableDotField.ToUpper();
            int lowIdx = FindByTable(strTable);
            for (int i = lowIdx; i <= FindLastTableReference(strTable); i++)
            {
                if ((strRelTableDotField == mvarFieldLibrary[i].RelFld.ToUpper()))
                {
                    Result = i;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns the base position of the table's run, or 0. It searches mvarTableIdx linearly
        /// and caches the hit, ignoring case both in the cache check and in the search.
        /// </summary>
        private int FindByTable(string strTable)
        {
            int Result = 0;

            if (string.Compare(strTable.ToLower(), getTableNameInCache().ToLower()) == 0)
            {
                return mvarTableIdx[getTableIndexInCache()].nBaseIdx;
            }

            for (int i = 1; i <= (mvarTableIdx.GetUpperBound(0)); i++)
            {
                if (String.Compare(strTable.ToLower(), mvarTableIdx[i].strTblName.ToLower()) == 0)
                {
                    Result = mvarTableIdx[i].nBaseIdx;
                    setTableNameCache(strTable, i);
                    break;
                }
            }
            return Result;

        }

        /// <summary>
        /// Last position of the table's run, computed as base + count - 1; base 40 with 12 entries
        /// gives 51. A nonzero iIndex is taken as the base without checking. Returns -1 for an
        /// unknown table, so loops that run up to it do not execute.
        /// </summary>
        private int FindLastTableReference(string strTable, int iIndex)
        {
            if (iIndex == 0)
            {
                iIndex = FindByTable(strTable);
            }
            if (iIndex == 0)
            {
                return -1;
            }
            return iIndex + TableRecords(strTable) - 1;

        }

        private int FindLastTableReference(string strTable)
        {
            return FindLastTableReference(strTable, 0);
        }

        /// <summary>
        /// Linear search of the object list on the trimmed, lowercased name; the first match wins,
        /// and 0 means no match.
        /// </summary>
        private int findObject(string strXmlObjectName)
        {
            int Result = 0;

            for (int i = 1; i <= mvarObjectListCount; i++)
            {
                if (String.Compare(strXmlObjectName.ToLower().Trim(), mvarObjectList[i].XmlObj.ToLower().Trim()) == 0)
                {
                    Result = i;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// Number of objects; valid object positions run from 1 to this value.
        /// </summary>
        public int objectListCount
        {
            get
            {
                return mvarObjectListCount;
            }
        }

        /// <summary>
        /// Header name of a line object, or the empty string for header objects and unknown names.
        /// </summary>
        public string getLineObjHdrName(string strLineObj)
        {
            string _getLineObjHdrName = "";
            int idx = 0;

            if (isLineTblObj(strLineObj))
            {
                idx = findObject(strLineObj);
                {
                    if (idx > 0)
                    {
                        _getLineObjHdrName = mvarObjectList[idx].HdrName;
                    }
                }
            }
            return _getLineObjHdrName;
        }

        /// <summary>
        /// True when the object exists and has a nonempty header name.
        /// </summary>
        public bool isLineTblObj(string strObjName)
        {
            var Result = false;

            int idx = findObject(strObjName);

            if (idx > 0)
            {
                Result = isObjectLine(idx);
            }
            return Result;
        }

        /// <summary>
        /// Takes a position instead of a name; positions above the object count give false.
        /// </summary>
        public bool isObjectLine(int iIndex)
        {
            if (iIndex > mvarObjectListCount) return false;

            if (mvarObjectList[iIndex].HdrName == "") return false;

            return true;
        }
        /// <summary>
        /// Returns the object names at positions 1..count in a new array whose slot 0 stays null.
        /// </summary>
        public string[] GetAllObjectNames()
        {
            string[] results = new string[mvarObjectListCount + 1];

            for (int i = 1; i <= mvarObjectListCount; i++)
            {
                results[i] = mvarObjectList[i].XmlObj;
            }
            return results;
        }

        /// <summary>
        /// Finds the object whose table matches strTableName, ignoring case. When a header name is
        /// given, both the table and the header name must match, and rows matching only the table
        /// are passed over. Without a header name, the first table match is returned. Returns the
        /// empty string when nothing matches; stored tables are at most six characters long, so a
        /// longer name never matches.
        /// </summary>
        public string getObjNameByTable(string strTableName, string headerObjTableName = "")
        {
            string result = string.Empty;

            strTableName = strTableName.ToUpper();
            for (int i = 1; i <= mvarObjectListCount; i++)
            {
                if (headerObjTableName.Length > 0)
                {
                    if ((strTableName == mvarObjectList[i].TblNme.ToUpper()) && (headerObjTableName.ToUpper() == mvarObjectList[i].HdrName.ToUpper()))
                    {
                        result = mvarObjectList[i].XmlObj;
                        break;
                    }

                    continue;
                }

                if (strTableName == mvarObjectList[i].TblNme.ToUpper())
                {
                    result = mvarObjectList[i].XmlObj;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the object's one-character add flag. Only "N" in either case gives false; any
        /// other value, including an empty flag, gives true. An unknown object falls back to "N"
        /// and therefore to false.
        /// </summary>
        public bool AddRqAllowedForObject(string strXmlObjectName, int iIndex)
        {

            //Set to no rights unless restricted that way, 5-30, 5-12-99
            string strAddRq = "N";

            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }

            if (iIndex > 0)
            {
                strAddRq = mvarObjectList[iIndex].AddRq;
            }
            if (String.Compare(strAddRq.ToUpper(), "N") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool AddRqAllowedForObject(string strXmlObjectName)
        {
            return AddRqAllowedForObject(strXmlObjectName, 0);
        }

        /// <summary>
        /// Same rule as AddRqAllowedForObject, applied to the modify flag.
        /// </summary>
        public bool ModRqAllowedForObject(string strXmlObjectName, int iIndex)
        {
            string strModRq = "N";
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                strModRq = mvarObjectList[iIndex].ModRq;
            }
            if (String.Compare(strModRq.ToUpper(), "N") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool ModRqAllowedForObject(string strXmlObjectName)
        {
            return ModRqAllowedForObject(strXmlObjectName, 0);
        }

        /// <summary>
        /// Same rule as AddRqAllowedForObject, applied to the delete flag.
        /// </summary>
        public bool DelRqAllowedForObject(string strXmlObjectName, int iIndex)
        {
            string strDelRq = "N";
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                strDelRq = mvarObjectList[iIndex].DelRq;
            }
            if (String.Compare(strDelRq.ToUpper(), "N") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool DelRqAllowedForObject(string strXmlObjectName)
        {
            return DelRqAllowedForObject(strXmlObjectName, 0);
        }

        /// <summary>
        /// Same rule as AddRqAllowedForObject, applied to the query flag.
        /// </summary>
        public bool QryRqAllowedForObject(string strXmlObjectName, int iIndex)
        {
            string strQryRq = "N";
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                strQryRq = mvarObjectList[iIndex].QryRq;
            }
            if (String.Compare(strQryRq.ToUpper(), "N") == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool QryRqAllowedForObject(string strXmlObjectName)
        {
            return QryRqAllowedForObject(strXmlObjectName, 0);
        }

        /// <summary>
        /// Stored menu value parsed at load, or -1 when the object is unknown; menu2 and menu3
        /// follow the same rule.
        /// </summary>
        public int menu1(string strXmlObjectName, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarObjectList[iIndex].menu1;
            }
            return functionReturnValue;
        }

        public int menu1(string strXmlObjectName)
        {
            return menu1(strXmlObjectName, 0);
        }

        public int menu2(string strXmlObjectName, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarObjectList[iIndex].menu2;
            }
            return functionReturnValue;
        }

        public int menu2(string strXmlObjectName)
        {
            return menu2(strXmlObjectName, 0);
        }

        public int menu3(string strXmlObjectName, int iIndex)
        {
            int functionReturnValue = 0;
            functionReturnValue = -1;
            if (iIndex == 0)
            {
                iIndex = findObject(strXmlObjectName);
            }
            if (iIndex > 0)
            {
                functionReturnValue = mvarObjectList[iIndex].menu3;
            }
            return functionReturnValue;
        }

        public int menu3(string strXmlObjectName)
        {
            return menu3(strXmlObjectName, 0);
        }

        /// <summary>
        /// Always returns true; every caller ignores the result.
        /// </summary>
        private bool setTableNameCache(string tableName, int index)
        {
            mCurrentTableNameCache.cachedTableIndex = index;
            mCurrentTableNameCache.cachedTableName = tableName;

            return true;
        }

        private string getTableNameInCache()
        {
            return mCurrentTableNameCache.cachedTableName;
        }

        private int getTableIndexInCache()
        {
            return mCurrentTableNameCache.cachedTableIndex;
        }

        /// <summary>
        /// Checks for the file named by mbAPIGlobal.CompanyCustomFieldsImportFile. File.Exists
        /// gives false for a null or empty path, so an unset name does not force InitCommon to
        /// reload.
        /// </summary>
        private bool CustomFieldsFileExists()
        {
            string customFieldsFile = mbAPIGlobal.CompanyCustomFieldsImportFile;

            return File.Exists(customFieldsFile);
        }
     }
}
