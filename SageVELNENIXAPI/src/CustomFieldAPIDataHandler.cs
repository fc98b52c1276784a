/*
 * Adds one custom field to a table. Init loads the table's existing fields from the field library
 * into a shared list, and CreateCustomFieldObject appends the requested field marked as new. Each
 * later step finds that field again through the marker. SetGeneratedFieldProperties assigns the
 * field's number and, if none was given, a column name; PrepareUpdate turns the field into
 * tab-separated name and value lists for the udfdef and usrfld records; AddCustomField creates the
 * physical column; SaveData writes the records and clears the marker. The steps must run in that
 * order on one instance, because each reads values that the previous step stored on the shared
 * object.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.API.Setup;
using Sage.VELNENIX.BusinessLogic;
using Sage.S100C.Database;


namespace Sage.VELNENIX.API
{
	//
	//-------------------------------------------------------------------------
	//
	internal class CustomFieldAPIDataHandler
	{
		/// <summary>
		/// Index of the object type in the field library; Init reads the table details only when
		/// this is above zero.
		/// </summary>
		private int mvarObjectIndex = 0;
		/// <summary>
		/// One entry per table field, each set to an empty string by Init.
		/// </summary>
		private fieldinfo[] mvarHeader = null;
		/// <summary>
		/// Name, first field-library index and field count of the table behind the object type, all
		/// filled by Init.
		/// </summary>
		private TableInfo mvarHeaderInfo;
        /// <summary>
        /// Existing fields of the table plus the one being added. The list is created only in Init
        /// and only for object types ending in "CF", so every later step depends on Init having
        /// taken that path.
        /// </summary>
        private List<CustomFieldObject> customFieldObjects;
        private CustomFieldObjStateHandler mStateHandler = null;
        /// <summary>
        /// Alphabet for RandomString, which builds fallback column names from these 26 lowercase
        /// letters.
        /// </summary>
        private const string allowedChars = "abcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// A single generator shared by every RandomString call, so repeated calls draw from one
        /// sequence.
        /// </summary>
        private static Random random = new Random();

        string xmlTag = string.Empty;
        string fieldDescription = string.Empty;
        string fieldType = string.Empty;
        string characterLength = string.Empty;
        string decimalPlaces = string.Empty;
        string maximumValue = string.Empty;
        string minimumValue = string.Empty;
        string lockAfterAdd = string.Empty;
        string entryPrompt = string.Empty;
        string createdBy = string.Empty;

        // for handling values
        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        /// <summary>
        /// Xml tag of the field last saved by SaveData; Init clears it and GetNewColumnXmlTag
        /// returns it.
        /// </summary>
        private string newColumnXmlTag = string.Empty;
        /// <summary>
        /// Object type after the "CF" suffix has been expanded; exposed through ObjName.
        /// </summary>
        private string mvarObjName = string.Empty;
        public string strLabel = string.Empty;

        static CustomFieldAPIDataHandler()
        {
            new mbAPIGlobal();
        }

        ~CustomFieldAPIDataHandler()
        {
        }

        private struct TableInfo
		{
			public string name;
			public int index;
			public int FieldCount;
		}

		private struct fieldinfo
		{
			public string data;
		}
		//
		//-------------------------------------------------------------------------
		//
		public void setObjStateHandler( CustomFieldObjStateHandler o )
		{
			// Only the first handler is kept; later calls leave it unchanged.
			if( mStateHandler == null )
			{
				mStateHandler = o;
			}
		}

        public List<CustomFieldObject> CustomFieldObjects
        {
            get { return this.customFieldObjects; }
        }

        public string ObjName
        {
            get { return this.mvarObjName; }
        }
		//
		//-------------------------------------------------------------------------
		//
		public Boolean Init( string strObjectType)
		{
            // Only object types ending in "CF" are loaded; any other value leaves the field list
            // null.
            if (strObjectType.EndsWith("CF"))
            {
                // CustomField screen does not pass 'Field', so we need to add it..
                strObjectType = strObjectType.Replace("CF", "CustomField");
                mvarObjectIndex = this.mFldLib.getObjIndex(strObjectType);
                this.customFieldObjects = new List<CustomFieldObject>();
                this.mvarObjName = strObjectType;
                if (mvarObjectIndex > 0)
                {
                    mvarHeaderInfo.name = mFldLib.Table("",mvarObjectIndex);
                    mvarHeaderInfo.index = mFldLib.GetFirstTableIndex(mvarHeaderInfo.name);
                    mvarHeaderInfo.FieldCount = mFldLib.TableRecords(mvarHeaderInfo.name);
                    // A table with no fields returns before the list is filled.
                    if (mvarHeaderInfo.FieldCount < 1)
                    {
                        return false;
                    }
                    mvarHeader = new fieldinfo[mvarHeaderInfo.FieldCount];
                    for (int len = 0; len < mvarHeader.Length; len++)// init string
                    {
                        mvarHeader[len].data = "";
                    }
                    // Walks the table's fields as consecutive field-library indexes starting at
                    // the table's first index; a first index of 40 with 3 fields reads 40, 41 and
                    // 42.
                    for (int r = 0; r <= mvarHeaderInfo.FieldCount - 1; r++)		// for each field in the database
                    {
                        string strTableDotField = mFldLib.TableDotField(mvarHeaderInfo.index + r);          // table.field
                        string strXMLtag = mFldLib.XmlTag(strTableDotField);
                        // Only fields that have an xml tag become entries; fields without one are
                        // skipped.
                        if (strXMLtag.Length > 0)
                        {
                            CustomFieldObject cfo = new CustomFieldObject();
                            cfo.tblnam = mvarHeaderInfo.name;
                            cfo.xmltag = strXMLtag;
                            // Keeps the part after the first dot, so "tbl.fld" gives "fld".
                            cfo.fldnme = strTableDotField.Substring(strTableDotField.IndexOf('.') + 1);
                            cfo.fldtyp = mFldLib.FieldType(strTableDotField, (mvarHeaderInfo.index + r));
                            cfo.fldlen = mFldLib.length(strTableDotField, (mvarHeaderInfo.index + r));
                            cfo.flddec = mFldLib.DecimalChars(strTableDotField, (mvarHeaderInfo.index + r));
                            cfo.hghval = mFldLib.HighestValue(strTableDotField, (mvarHeaderInfo.index + r));
                            cfo.lowval = mFldLib.LowestValue(strTableDotField, (mvarHeaderInfo.index + r));
                            cfo.usrprm = mFldLib.UserPrompt(strTableDotField, (mvarHeaderInfo.index + r));
                            // Marked as existing, so the IsNewObject lookups in later steps find
                            // only the field added by CreateCustomFieldObject.
                            cfo.IsNewObject = false;
                            this.customFieldObjects.Add(cfo);
                        }
                    }
                }
            }
            newColumnXmlTag = string.Empty;
            return true;
		}

        /// <summary>
        /// Appends the requested field marked as new. The later steps use FirstOrDefault on
        /// IsNewObject, so if more than one entry were new, only the first would be used. Table and
        /// field names are lowercased. Length, decimals and the lock flag are parsed with
        /// Str_Num_Val and cast to int, while the maximum and minimum keep the parsed value. An
        /// empty field name stays empty so that SetGeneratedFieldProperties generates one.
        /// </summary>
        public void CreateCustomFieldObject(string tableName, string xmlTag, string fieldName, string fieldDescription, string fieldType,
            string characterLength, string decimalPlaces, string maximumValue, string minimumValue, string lockAfterAdd,
            string entryPrompt, string createdBy)
        {
            CustomFieldObject cfo = new CustomFieldObject();
            cfo.tblnam = tableName.ToLower(); 
            cfo.xmltag = xmlTag; 
            cfo.fldnme = fieldName.ToLower(); 
            cfo.flddsc = fieldDescription;
            cfo.fldtyp = fieldType; 
            cfo.fldlen = (int)MBString.Str_Num_Val(characterLength);
            cfo.flddec = (int)MBString.Str_Num_Val(decimalPlaces); 
            cfo.hghval = MBString.Str_Num_Val(maximumValue);
            cfo.lowval = MBString.Str_Num_Val(minimumValue); 
            cfo.lckedt = (int)MBString.Str_Num_Val(lockAfterAdd); 
            cfo.usrprm = entryPrompt; 
            cfo.author = createdBy; 
            cfo.IsNewObject = true;
            this.customFieldObjects.Add(cfo);
        }

        /// <summary>
        /// Acts only for "Add", and does nothing for other verbs. It gives the new field the next
        /// number for its table and, if the field has no name, a column name that the connection
        /// accepts.
        /// </summary>
        public void SetGeneratedFieldProperties(Sage.S100C.SQL.Connection connection, string verb)
        {
            if (verb == "Add")
            {
                CustomFieldObject newCfo = this.customFieldObjects.FirstOrDefault(x => x.IsNewObject == true);
                // Reads the table's field numbers highest first, and passes " top 1 " to ask for a
                // single row.
                string sqlstatement = "Select fldnum from udfdef Where tblnam = '" + newCfo.tblnam.Replace("'", "''") + " ' Order By fldnum desc";
                string emptyMessage = string.Empty;
                RowData rd = connection.ReadData(sqlstatement, true, out emptyMessage, " top 1 ", false);
                // A table with no defined fields leaves the number at 0; otherwise the highest
                // number is incremented, so a highest of 4 gives 5.
                int fldnum = 0;
                if (rd.Count() > 0)
                {
                    List<string> data = rd.GetFieldData();
                    fldnum = (int)MBString.Str_Num_Val(data[0]);
                    fldnum++;
                }
                newCfo.fldnum = fldnum;
                if (string.IsNullOrEmpty(newCfo.fldnme))
                {
                    // Starts from the next api-style name, then keeps drawing random six-letter
                    // names until IsValidUDFColumnName accepts one for this table under its parent
                    // table.
                    string name = GetFieldName(connection, newCfo.tblnam);
                    while (!connection.IsValidUDFColumnName("dbo", MiddleMan.GetUDFParentTableName(newCfo.tblnam), newCfo.tblnam, name))
                    {
                        name = RandomString(6);
                    }
                    newCfo.fldnme = name;
                }
            }
        }

        /// <summary>
        /// For "Add", builds two pairs of tab-separated lists: column names and values for the
        /// udfdef record, and column names and values for the usrfld record. Each name and its
        /// value are appended together, each followed by a tab, so the n-th entry of a name list
        /// matches the n-th entry of its value list. For other verbs every out value is empty. The
        /// table, field name and xml tag are also returned so SaveData can key and locate the
        /// record.
        /// </summary>
        public void PrepareUpdate(Sage.S100C.SQL.Connection connection, string verb, 
            out string udfTableName, out string fieldName, out string xmlTag, 
            out string udfDefFldLst, out string udfDefDtaLst, 
            out string usrFldFldLst, out string usrFldDtaLst)
        {
            fieldName = string.Empty;
            xmlTag = string.Empty;
            udfDefFldLst = string.Empty;
            udfDefDtaLst = string.Empty;
            usrFldFldLst = string.Empty;
            usrFldDtaLst = string.Empty;
            udfTableName = string.Empty;

            if (verb == "Add")
            {
                CustomFieldObject newCfo = this.customFieldObjects.FirstOrDefault(x => x.IsNewObject == true);
                fieldName = newCfo.fldnme;
                xmlTag = newCfo.xmltag;
                // UDFDEF - guaranteed fields
                udfDefFldLst = udfDefFldLst + "tblnam" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.tblnam + "\t";
                udfTableName = newCfo.tblnam;
                udfDefFldLst = udfDefFldLst + "xmltag" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.xmltag + "\t";
                udfDefFldLst = udfDefFldLst + "fldnme" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.fldnme + "\t";
                udfDefFldLst = udfDefFldLst + "fldnum" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.fldnum.ToString() + "\t";
                // Here the value is appended before the name; the pairing still holds because the
                // two lists are separate strings.
                udfDefDtaLst = udfDefDtaLst + newCfo.fldtyp + "\t"; udfDefFldLst = udfDefFldLst + "fldtyp" + "\t";
                udfDefFldLst = udfDefFldLst + "fldlen" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.fldlen.ToString() + "\t";
                udfDefFldLst = udfDefFldLst + "flddec" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.flddec.ToString() + "\t";
                udfDefFldLst = udfDefFldLst + "hghval" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.hghval.ToString() + "\t";
                udfDefFldLst = udfDefFldLst + "lowval" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.lowval.ToString() + "\t";
                string parentTable = MiddleMan.GetUDFParentTableName(newCfo.tblnam);
                // Takes the report menu values from the field-property entries of the parent table
                // that have field number 0. Each match adds its own rptmn1 to rptmn3 triple, and
                // no match adds none.
                var masterFKey = MiddleMan.fieldProps
                                .Where(tableFields => tableFields.Value.TblNme.ToUpper() == parentTable.ToUpper() && tableFields.Value.FldNum == 0)
                                .Select(tableFields => new { RptMn1 = tableFields.Value.RptMn1, RptMn2 = tableFields.Value.RptMn2, RptMn3 = tableFields.Value.RptMn3 });

                if (masterFKey != null && masterFKey.Count() > 0)
                {
                    foreach (var item in masterFKey)
                    {
                        udfDefDtaLst = udfDefDtaLst + item.RptMn1.ToString() + "\t"; udfDefFldLst = udfDefFldLst + "rptmn1" + "\t";
                        udfDefDtaLst = udfDefDtaLst + item.RptMn2.ToString() + "\t"; udfDefFldLst = udfDefFldLst + "rptmn2" + "\t";
                        udfDefDtaLst = udfDefDtaLst + item.RptMn3.ToString() + "\t"; udfDefFldLst = udfDefFldLst + "rptmn3" + "\t";
                    }
                }
                // The relation column points at the parent table's _idnum column, so a parent
                // named "abc" gives "abc._idnum".
                udfDefFldLst = udfDefFldLst + "relfld" + "\t"; udfDefDtaLst = udfDefDtaLst + parentTable + "._idnum" + "\t";
                // The table description is the parent table's description made singular by
                // GetSingularTableDescription, followed by " Custom Fields".
                udfDefFldLst = udfDefFldLst + "tbldsc" + "\t"; udfDefDtaLst = udfDefDtaLst + MBString.GetSingularTableDescription(MiddleMan.GetTableDescription(parentTable)) + " Custom Fields" + "\t";  
                udfDefFldLst = udfDefFldLst + "author" + "\t"; udfDefDtaLst = udfDefDtaLst + newCfo.author + "\t";

                // USRFLD - guaranteed fields
                usrFldFldLst = usrFldFldLst + "usrdsc" + "\t"; usrFldDtaLst = usrFldDtaLst + newCfo.flddsc + "\t";
                usrFldFldLst = usrFldFldLst + "usrprm" + "\t"; usrFldDtaLst = usrFldDtaLst + newCfo.usrprm + "\t";
                usrFldFldLst = usrFldFldLst + "lckedt" + "\t"; usrFldDtaLst = usrFldDtaLst + newCfo.lckedt.ToString() + "\t";
            }
        }

        /// <summary>
        /// For "Add", creates the physical column for the new field in the dbo schema. When the
        /// table has a snapshot copy, the same column is added in dbo_SnapShot with the same
        /// arguments. The named database trigger is disabled before the change and enabled again
        /// after the column-properties cache refresh.
        /// </summary>
        public void AddCustomField(Sage.S100C.SQL.Connection connection, string verb)
        {
            // Length passed for calculated columns.
            int defaultCalculationLength = 1;
            if (verb == "Add")
            {
                CustomFieldObject newCfo = this.customFieldObjects.FirstOrDefault(x => x.IsNewObject == true);
                string parentTableName = MiddleMan.GetUDFParentTableName(newCfo.tblnam);
                DatabaseConnection.singleton.Database.ExecuteNonQuery("DISABLE TRIGGER [ProtectSageSchema] ON DATABASE");
                try
                {
                // Maps the type letter to a column type: C, P, S and Z become Char with the field
                // length; N becomes Float with length, decimals and the low and high bounds; D
                // becomes DateTime; X becomes Calculated. Any other letter adds no column, but the
                // refresh and trigger steps still run.
                switch (newCfo.fldtyp)
                {
                    case "C":
                    case "P":
                    case "S":
                    case "Z":
                        UDFDataType charDataType = UDFDataType.Char;
                        connection.AddUDFColumn("dbo", parentTableName, newCfo.tblnam, newCfo.fldnme, charDataType, 0, default(int?), default(int?), newCfo.fldlen);
                        if (connection.HasSnapshotTable(newCfo.tblnam))
                        {
                            connection.AddUDFColumn("dbo_SnapShot", parentTableName, newCfo.tblnam, newCfo.fldnme, charDataType, 0, default(int?), default(int?), newCfo.fldlen);
                        }
                        break;
                    case "N":
                        UDFDataType floatDataType = UDFDataType.Float;
                        connection.AddUDFColumn("dbo", parentTableName, newCfo.tblnam, newCfo.fldnme, floatDataType, 0, newCfo.fldlen, newCfo.flddec, default(int?), newCfo.lowval, newCfo.hghval);
                        if (connection.HasSnapshotTable(newCfo.tblnam))
                        {
                            connection.AddUDFColumn("dbo_SnapShot", parentTableName, newCfo.tblnam, newCfo.fldnme, floatDataType, 0, newCfo.fldlen, newCfo.flddec, default(int?), newCfo.lowval, newCfo.hghval);
                        }
                        break;
                    case "D":
                        UDFDataType dateDataType = UDFDataType.DateTime;
                        // Date columns pass 1 in this argument, where the other types pass 0.
                        connection.AddUDFColumn("dbo", parentTableName, newCfo.tblnam, newCfo.fldnme, dateDataType, 1);
                        if (connection.HasSnapshotTable(newCfo.tblnam))
                        {
                            connection.AddUDFColumn("dbo_SnapShot", parentTableName, newCfo.tblnam, newCfo.fldnme, dateDataType, 1);
                        }
                        break;
                    case "X":
                        UDFDataType calculatedDataType = UDFDataType.Calculated;
                        connection.AddUDFColumn("dbo", parentTableName, newCfo.tblnam, newCfo.fldnme, calculatedDataType, 0, default(int?), default(int?), default(int?), 0m, defaultCalculationLength);
                        if (connection.HasSnapshotTable(newCfo.tblnam))
                        {
                            connection.AddUDFColumn("dbo_SnapShot", parentTableName, newCfo.tblnam, newCfo.fldnme, calculatedDataType, 0, default(int?), default(int?), default(int?), 0m, defaultCalculationLength);
                        }
                        break;

                }
                // Reloads the database's static column properties cache after the column change
                // and before the trigger is enabled again.
                DatabaseConnection.singleton.Database.ExecuteNonQuery("EXEC [Common].[Refresh_LoadStaticColumnPropertiesCache_dbo]");
                }
                finally
                {
                    DatabaseConnection.singleton.Database.ExecuteNonQuery("ENABLE TRIGGER [ProtectSageSchema] ON DATABASE");
                }
            }
            return;
        }

		//
		//-------------------------------------------------------------------------
		//
		public void SaveData(Sage.S100C.SQL.Transaction transaction, string verb, 
            string udfTableName, string fieldName, string xmlTag,
            string udfDefFldLst, string udfDefDtaLst,
            string usrFldFldLst, string usrFldDtaLst)
		{
            // Both records are matched on table and field name, so IsUpdatedRecord gets the same
            // key pair for udfdef and usrfld.
            Dictionary<string,string> uniqueKeys = new Dictionary<string,string>();
            uniqueKeys.Add("tblnam", udfTableName);
            uniqueKeys.Add("fldnme", fieldName);

            // Writes within the caller's transaction: the definition record first, then the prompt
            // record.
            MiddleMan.IsUpdatedRecord(transaction, "udfdef", udfDefFldLst, udfDefDtaLst, uniqueKeys);
            MiddleMan.IsUpdatedRecord(transaction, "usrfld", usrFldFldLst, usrFldDtaLst, uniqueKeys);

            if (verb == "Add")
            {
                // Finds the added field by table and xml tag. The table name came from the
                // lowercased tblnam, so it matches the stored entry. Clearing IsNewObject and
                // storing the tag lets GetNewColumnXmlTag report the added field.
                CustomFieldObject newCfo = this.customFieldObjects.FirstOrDefault(x => x.tblnam == udfTableName && x.xmltag == xmlTag);
                newCfo.IsNewObject = false;
                newColumnXmlTag = xmlTag;
            }

            return;
		}

        public string GetNewColumnXmlTag()
        {
            return newColumnXmlTag;
        }
		//
		//-------------------------------------------------------------------------
		//
		public int validateObject( string strVerb, mbAPIErrorHandler eh )
		{
			int nRetVal = 0;
			// Verbs that isDHVerb rejects fail with code 12800 before the state handler is asked.
			// All other verbs go to the handler the factory attached through setObjStateHandler.
			if( mbAPIGlobal.isDHVerb( strVerb ) == false )
			{
				nRetVal = 12800;
				eh.SetError( nRetVal );
				return nRetVal;
			}
			return mStateHandler.validateObj( strVerb, eh );
		}

        public bool CustomFieldXMLTagExists(string tableName, string xmlTag)
        {
            bool exists = false;
            // Opens its own connection for this one lookup and disposes of it afterwards.
            using (Sage.S100C.SQL.Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
            {
                exists = MiddleMan.CustomFieldXMLTagExists(connection, tableName, xmlTag);
            }
            return exists;
        }

        public bool IsValidCustomFieldName(string tableName, string fieldName)
        {
            bool isValid = false;
            using (Sage.S100C.SQL.Connection connection = DatabaseConnection.singleton.Database.CreateConnection())
            {
                isValid = connection.IsValidUDFColumnName("dbo", MiddleMan.GetUDFParentTableName(tableName), tableName, fieldName);
            }
            return isValid;
        }

        /// <summary>
        /// Derives the next default name from the table's existing names in udfdef. Each name is
        /// converted with ConvertToStringArray, and the second element is checked for api, ap or a
        /// followed by a positive number. The longest prefix is tried first, so "api012" is read as
        /// 12 through the api branch. With no matches the result is "api001".
        /// </summary>
        private string GetFieldName(Sage.S100C.SQL.Connection connection, string tableName)
        {
            string newFieldName = string.Empty;
            List<int> fldNum = new List<int>();
            string strSQL = "Select fldnme " +
                            " from udfdef where tblnam = '" + tableName.Replace("'", "''") + " '";
            string[] splitFields = new string[2];
            List<string> existingFlds = new List<string>();

            RowData rd = MiddleMan.ReadData(connection, strSQL);
            List<string> fldNmeData = rd.GetFieldData();

            foreach (string fieldName in fldNmeData)
            {
                splitFields = MBString.ConvertToStringArray(fieldName);

                // Look for api(123) 
                string value = splitFields[1];
                // The three branches keep names six characters long: api with three digits, ap
                // with four, a with five.
                if (value.StartsWith("api") && MBString.Str_Num_Val(value.Substring(3)) > 0)
                    fldNum.Add((int)MBString.Str_Num_Val(value.Substring(3)));

                // Look for ap(1234) 
                else if (value.StartsWith("ap") && MBString.Str_Num_Val(value.Substring(2)) > 0)
                    fldNum.Add((int)MBString.Str_Num_Val(value.Substring(2)));

                // Look for a(12345) 
                else if (value.StartsWith("a") && MBString.Str_Num_Val(value.Substring(1)) > 0)
                    fldNum.Add((int)MBString.Str_Num_Val(value.Substring(1)));
            }

            //Add onto the end
            //only the next in sequence is used
            if (fldNum.Count > 0)
            {
                newFieldName = GetNextDefaultFieldName(fldNum);
            }
            else
            {
                newFieldName = "api001";
            }
            
            return newFieldName;
        }

        /// <summary>
        /// Picks each of the length characters independently from allowedChars, so a length of 6
        /// gives six random lowercase letters.
        /// </summary>
        private static string RandomString(int length)
        {
            return new string(Enumerable.Repeat(allowedChars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        /// <summary>
        /// Formats the highest number plus one as a fixed-width name: 13 gives "api013", 1000 gives
        /// "ap1000" and 10000 gives "a10000". A next number with six or more digits matches no
        /// case, and the name stays empty. The caller passes only a non-empty list, because Max
        /// needs at least one value.
        /// </summary>
        private string GetNextDefaultFieldName(List<int> fldNum)
        {
            string newFieldName = string.Empty;
            int max = fldNum.Max();
            int next = max + 1;
            switch (next.ToString().Length)
            { 
                case 1:
                    newFieldName = "api00" + next.ToString();
                    break;
                case 2:
                    newFieldName = "api0" + next.ToString();
                    break;
                case 3:
                    newFieldName = "api" + next.ToString();
                    break;
                case 4:
                    newFieldName = "ap" + next.ToString();
                    break;
                case 5:
                    newFieldName = "a" + next.ToString();
                    break;
            }
            return newFieldName;
        }
    }
}
