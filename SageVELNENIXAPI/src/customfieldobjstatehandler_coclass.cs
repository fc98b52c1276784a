/*
 * Validates a new custom field definition held by the custom-field data handler, and fills in its
 * stored length and value limits by field type. validateObj rejects verbs that isDHVerb does not
 * accept. For Add it takes the first object flagged as new and checks, in order, tag and name
 * format, duplicates among the handler's objects, existing reservations and existing columns, then
 * type-specific rules. Each failure records its error on eh and returns at once, so only the first
 * problem is reported, and setbase must come first because every check reads through baseDH.
 */
using Sage.S100C.Database;
using Sage.VELNENIX.API.Setup;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using System;
using System.Globalization;
using System.Linq;


namespace Sage.VELNENIX.API
{
    internal class CustomFieldObjStateHandler_CoClass : CustomFieldObjStateHandler
    {


        private CustomFieldAPIDataHandler baseDH;
        /// <summary>
        /// Keeps only the first handler assigned; later calls leave baseDH unchanged.
        /// </summary>
        public void setbase(CustomFieldAPIDataHandler dh)
        {

            if (baseDH == null)
            {

                baseDH = dh;

            }

        }

        public void setdef(CustomFieldObjStateHandler def)
        {



        }

        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {

            int retCode = 0;

            if (!mbAPIGlobal.isDHVerb(strVerb)) {

                int errCode = MBBUSINESS.iDH_E_DHVERB;
                eh.SetError(errCode);
                return errCode;

            }

            // A valid verb other than Add returns 0 without further checks.
            if (strVerb == "Add") {

                CustomFieldObject customfieldObject = this.baseDH.CustomFieldObjects.FirstOrDefault(x => x.IsNewObject);

                if (customfieldObject.xmltag.Contains(" "))
                {

                    eh.SetError(MBBUSINESS.E_Generic_Message, "Unable to Save: The custom field xmltag cannot contain a space.");

                    return MBBUSINESS.E_Generic_Message;
                }

                if (customfieldObject.fldnme.Contains(" "))
                {

                    eh.SetError(MBBUSINESS.E_Generic_Message, "Unable to Save: The custom field name cannot contain a space.");

                    return MBBUSINESS.E_Generic_Message;

                }

                // An empty field name skips this rule; a non-empty one must pass IsValidFieldName.
                if (customfieldObject.fldnme.Length > 0 && !MBString.IsValidFieldName(customfieldObject.fldnme)) {

                    eh.SetError(MBBUSINESS.E_Generic_Message, "Unable to Save: The custom field name can consist only of characters, numbers, and underscores (_). Additionally, the name must begin with either a letter or an underscore.");

                    return MBBUSINESS.E_Generic_Message;

                }

                // Test unique xmltag and fldnme

                if (baseDH.CustomFieldObjects.Where(p => p.xmltag == customfieldObject.xmltag && p.tblnam == customfieldObject.tblnam).Count() > 1)
                {

                    // The count includes the new object itself, so more than one match on the same
                    // tag and table means another object held by the handler already uses that
                    // tag.
                    eh.SetError(MBBUSINESS.E_XMLTAGExists, customfieldObject.xmltag + " " + baseDH.ObjName);

                    return eh.GetErrorCode();

                }

                // The reservation key is the lowercased table name followed by XmlTag, so table
                // Abc_X with tag Color checks value Color under abc_x XmlTag. An existing
                // reservation is reported as a locked record.
                string strWhereClause = customfieldObject.tblnam.ToLower() + " XmlTag";
                string strValue = customfieldObject.xmltag;

                if (ReservationHost<string>.ReservationExists(DatabaseConnection.singleton.Database, strValue, strWhereClause))
                {
                    eh.SetError(MBBUSINESS.E_RecordLocked, this.baseDH.ObjName);

                    return eh.GetErrorCode();
                }


                // When creating a Character CF there is a default XMLTag,
                // so the generic test above won't see the existing field so we must see if the CF already exists here...

                if (baseDH.CustomFieldXMLTagExists(customfieldObject.tblnam.ToLower(), customfieldObject.xmltag))
                {
                    // Here the tag is looked up through the data handler for the lowercased table,
                    // which covers columns that already exist and not just objects in memory.
                    eh.SetError(MBBUSINESS.E_XMLTAGExists, customfieldObject.xmltag + " " + baseDH.ObjName);

                    return eh.GetErrorCode();

                }

                // Same duplicate test as for the tag, but on the field name; the error reuses
                // E_XMLTAGExists with the name.
                if (baseDH.CustomFieldObjects.Where(p => p.fldnme == customfieldObject.fldnme && p.tblnam == customfieldObject.tblnam).Count() > 1)
                {

                    eh.SetError(MBBUSINESS.E_XMLTAGExists, customfieldObject.fldnme + " " + baseDH.ObjName);

                    return eh.GetErrorCode();

                }

                if (!baseDH.IsValidCustomFieldName(customfieldObject.tblnam.ToLower(), customfieldObject.fldnme))
                {

                    eh.SetError(MBBUSINESS.E_XMLTAGExists, customfieldObject.fldnme + " " + baseDH.ObjName);

                    return eh.GetErrorCode();

                }

                // Same reservation check for the field name, keyed by the lowercased table name
                // followed by ColumnName.
                strWhereClause = customfieldObject.tblnam.ToLower() + " ColumnName";
                strValue = customfieldObject.fldnme;

                if (ReservationHost<string>.ReservationExists(DatabaseConnection.singleton.Database, strValue, strWhereClause))
                {
                    eh.SetError(MBBUSINESS.E_RecordLocked, this.baseDH.ObjName);

                    return eh.GetErrorCode();
                }


                // A type not listed keeps the length and limits it came with and passes.
                switch (customfieldObject.fldtyp)
                {

                    case "C": //Character

                        //-- Custom Fields - Character requires a CharacterLength

                        if (customfieldObject.fldlen <= 0)
                        {

                            // A Character field needs a positive length; zero or negative is
                            // reported as missing CharacterLength.
                            eh.SetError(MBBUSINESS.E_MissingReq, this.baseDH.ObjName + " CharacterLength");

                            return eh.GetErrorCode();

                        }

                        break;

                    case "N": //Numeric

                        // Calculate length and check min and max validations

                        decimal MaxVal = customfieldObject.hghval;
                        decimal MinVal = customfieldObject.lowval;

                        decimal DbMaxVal = 0.0M;
                        decimal DbMinVal = 0.0M;

                        var sMaxVal = string.Empty;
                        var sMinVal = string.Empty;

                        // Each supported decimal count sets the largest and smallest values the
                        // column can hold, plus matching display strings for the messages. Any
                        // other count leaves both limits at zero, so any Maximum above Minimum
                        // then fails one of the range checks below.
                        switch (customfieldObject.flddec)
                        {

                            case 0: //"999,999,999,999,999"
                                DbMaxVal = 999999999999999M;
                                DbMinVal = -99999999999999M;
                                sMaxVal = "999,999,999,999,999";
                                sMinVal = "-99,999,999,999,999";
                                break;

                            case 2: //"9,999,999,999,999.99"
                                DbMaxVal = 9999999999999.99M;
                                DbMinVal = -999999999999.99M;
                                sMaxVal = "9,999,999,999,999.99";
                                sMinVal = "-999,999,999,999.99";
                                break;

                            case 4: //"99,999,999,999.9999"
                                DbMaxVal = 99999999999.9999M;
                                DbMinVal = -9999999999.9999M;
                                sMaxVal = "99,999,999,999.9999";
                                sMinVal = "-9,999,999,999.9999";
                                break;

                            case 6: //"999,999,999.999999"
                                DbMaxVal = 999999999.999999M;
                                DbMinVal = -99999999.999999M;
                                sMaxVal = "999,999,999.999999";
                                sMinVal = "-99,999,999.999999";
                                break;

                        }

                        // Max and Min validations

                        if (MaxVal <= MinVal)
                        {

                            // Equal values fail too, since Maximum must be strictly greater than
                            // Minimum.
                            eh.SetError(MBBUSINESS.E_Generic_Message, "You must enter a Maximum Value greater than the Minimum Value.");

                            return MBBUSINESS.E_Generic_Message;

                        }

                        if (MaxVal > DbMaxVal)
                        {

                            eh.SetError(MBBUSINESS.E_Generic_Message, "The Maximum Value cannot be greater than " + sMaxVal + ".");

                            return MBBUSINESS.E_Generic_Message;

                        }

                        if (MaxVal < DbMinVal)
                        {

                            eh.SetError(MBBUSINESS.E_Generic_Message, "The Maximum Value cannot be less than " + sMinVal + ".");

                            return MBBUSINESS.E_Generic_Message;

                        }

                        if (MinVal > DbMaxVal)
                        {

                            eh.SetError(MBBUSINESS.E_Generic_Message, "Unable to save: The Minimum Value cannot be greater than " + sMaxVal + ".");

                            return MBBUSINESS.E_Generic_Message;

                        }

                        if (MinVal < DbMinVal)
                        {

                            eh.SetError(MBBUSINESS.E_Generic_Message, "Unable to Save: The Minimum Value cannot be less than " + sMinVal + ".");

                            return MBBUSINESS.E_Generic_Message;

                        }

                        // Calculate Length
                        int MaxValLen = MaxVal.ToString("F" + customfieldObject.flddec, CultureInfo.InvariantCulture).Count(Char.IsDigit) + (customfieldObject.flddec > 0 ? 1 : 0);
                        int MinValLen = MinVal.ToString("F" + customfieldObject.flddec, CultureInfo.InvariantCulture).Count(Char.IsDigit) + (customfieldObject.flddec > 0 ? 1 : 0);

                        // Length counts the digits of each limit formatted with flddec decimals,
                        // plus one for the decimal point when flddec is above zero; the minus sign
                        // is not counted. For flddec 2, Maximum 1234.5 gives 1234.50, 6 digits
                        // plus 1 is 7, and Minimum -10 gives -10.00, 4 plus 1 is 5, so fldlen
                        // becomes 7.
                        customfieldObject.fldlen = Math.Max(MaxValLen, MinValLen);

                        break;

                    // Fixed-size types get a set length and zero limits, except the check box,
                    // whose maximum is 1.
                    case "D": //Date

                        customfieldObject.fldlen = 10;
                        customfieldObject.hghval = 0.0M;
                        customfieldObject.lowval = 0.0M;

                        break;

                    case "P": //Yes/No - Default Value

                        customfieldObject.fldlen = 14;
                        customfieldObject.hghval = 0.0M;
                        customfieldObject.lowval = 0.0M;

                        break;

                    case "S": //Selection

                        customfieldObject.fldlen = 2;
                        customfieldObject.hghval = 0.0M;
                        customfieldObject.lowval = 0.0M;

                        break;

                    case "X": //Check Box

                        customfieldObject.fldlen = 1;
                        customfieldObject.hghval = 1.0M;
                        customfieldObject.lowval = 0.0M;

                        break;

                    case "Z": //Many Lines of Words

                        customfieldObject.fldlen = 10;
                        customfieldObject.hghval = 0.0m;
                        customfieldObject.lowval = 0.0m;

                        break;

                }

            }

            // Reaching here means every check passed; for Add, the object's length and limits may
            // have been rewritten above.
            return retCode;

        }





    }
}
