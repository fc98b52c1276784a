/*
 * Maintains vendor records: calculateFields gives each vndcnt row that lacks a linref a fresh
 * 32-character uppercase identifier, and validateObj, on Add, AddNext or Mod, clears deprecated
 * actpay fields and then checks the 1099 or T5018 identity data for the running edition before
 * handing over to the default handler. The data handler from setbase and the default handler from
 * setdef are each kept from their first non-null set and shared by these methods.
 */
namespace Sage.VELNENIX.API
{
    using Sage.VELNENIX.FoundationGlobals;
    using Sage.VELNENIX.StringUtilities;
    using System;
    using System.Data;
    using System.Text.RegularExpressions;

    internal class VendorHandler : MBObjStateHandler
    {
        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static VendorHandler()
        {
            mbAPIGlobal ap = new mbAPIGlobal();
        }

        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            int tableNo = 0;
            mbAPIDataHandler base2 = this.baseDH;

            tableNo = base2.findLineTable("vndcnt");

            int numberOfRows = base2.get_LinesRowCount(tableNo);

            // Deleted rows are not skipped here, and any row whose linref is blank or only
            // whitespace gets a new value.
            for (int i = 1; i <= numberOfRows; i++)
            {
                base2.CurrentLine = i;
                if (base2.GetValue("vndcnt.linref").Trim().Length == 0)
                {
                    // Dashes are stripped and letters uppercased, so the 36-character Guid text
                    // becomes 32 hex characters such as "3F2504E04F8911D39A0C0305E82C3301".
                    String guid = System.Guid.NewGuid().ToString();
                    guid = guid.Replace("-", "").ToUpper();
                    base2.PutValue("vndcnt.linref", guid);
                }
            }

            return 0;
        }

        public bool publishData() => false;

        public void setbase(mbAPIDataHandler dh)
        {
            if (null == this.baseDH)
            {
                this.baseDH = dh;
            }
        }

        public void setdef(MBObjStateHandler def)
        {
            if (null == this.defHandler)
            {
                this.defHandler = def;
            }
        }

        /// <summary>
        /// Needs setdef to have been called first, since the default handler is used without a null
        /// check.
        /// </summary>
        public int validateFields(string strVerb, mbAPIErrorHandler eh) => this.defHandler.validateFields(strVerb, eh);

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler base2 = this.baseDH;

            int errNum = 0;

            // Only these three verbs get the deprecated field cleanup and the identity checks; any
            // other verb goes straight to the default handler.
            if ((strVerb == "Add") || (strVerb == "AddNext") || (strVerb == "Mod"))
            {
                string str = "actpay.contct,actpay.phnnum,actpay.pagnum,actpay.faxnum,actpay.cllphn,actpay.homphn,actpay.e_mail";
                // Text fields count as filled when any non-whitespace character is present, and
                // each group found filled is blanked and records its own error number; these
                // errors do not end the method, which goes on to the remaining checks.
                if (DeprecatedFieldHasEntry(base2, str, false))       // one or more fields from list have already been added.
                {
                    ClearDeprecatedFields(base2, str); // clear field entries on add or mod
                    errNum = 502;
                    eh.SetError(errNum);
                }

                // Numeric groups count as filled only when a field parses to a non-zero value, so
                // a field holding "0" leaves the group alone.
                str = "actpay.bal199,actpay.ytdact,actpay.lstact";
                if (DeprecatedFieldHasEntry(base2, str, true))       // one or more fields from list have already been added.
                {
                    ClearDeprecatedFields(base2, str); // clear field entries on add or mod
                    errNum = 503;
                    eh.SetError(errNum);
                }

                str = "actpay.utxrte";
                if (DeprecatedFieldHasEntry(base2, str, true))       // one or more fields from list have already been added.
                {
                    ClearDeprecatedFields(base2, str); // clear field entries on add or mod
                    errNum = 504;
                    eh.SetError(errNum);
                }

                decimal prt199 = MBString.Str_Num_Val(this.baseDH.GetValue("actpay.prt199"));
                string fedIDn = this.baseDH.GetValue("actpay.fedidn");
                string ownNme = this.baseDH.GetValue("actpay.ownnme");

                if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                {
                    // The type must lie strictly between 0 and 7, with an ID present and no owner
                    // name; only then is the ID tested, so '123-45-6789' fails the save while
                    // '12-3456789' passes on. The single & operators evaluate every operand, which
                    // changes nothing here because each is a plain comparison.
                    if ((prt199 > 0) & (prt199 < 7) & (fedIDn.Length > 0) & (ownNme.Length == 0))
                    {
                        // check if fedIDn is formatted with 3 digits, a dash, 2 digits, a dash, followed by 4 digits.
                        // Only check if it's formatted as '999-99-9999' (the social security number format.)
                        // Don't check EIN format ('99-9999999')
                        var evalIDn = Regex.IsMatch(fedIDn, @"^\d\d\d\-\d\d\-\d\d\d\d$");

                        if (evalIDn)
                        {
                            eh.SetError(14201, "Owner name is required for 1099 processing if the vendor's Federal ID# is a social security number. Social security numbers (SSN) are formatted as 'XXX-XX-XXXX' and employer identification numbers (EIN) are formatted as 'XX-XXXXXXX.'");
                            return 14201;
                        }
                    }
                }
                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
                {
                    // When T5018 type is 'Individual' ensure SIN and Owner are filled in
                    const string t5018IndividualRegex = @"^\d\d\d\-\d\d\d\-\d\d\d$|^\d\d\d\d\d\d\d\d\d$";    //For example, '987-654-321' or '987654321' (where characters are digits only.)
                    // Type 1 requires a SIN-shaped ID first and then an owner name, returning at
                    // the first failure; '987-654-321' passes the pattern but still fails without
                    // an owner name.
                    if (prt199 == 1)
                    {
                        if (!Regex.IsMatch(fedIDn, t5018IndividualRegex))
                        {
                            eh.SetError(14201, "Invalid T5018 ID#. The vendor's T5018 ID# must be a social insurance number if the vendor's T5018 Type is set to 'Individual'. Social insurance numbers (SIN) are 9 digits that may be entered with or without dashes, as 'XXX-XXX-XXX' or 'XXXXXXXXX.'");
                            return 14201;
                        }
                        if (ownNme.Length == 0)
                        {
                            eh.SetError(14201, "Unable to save: The Owner Name field is required for T5018 processing if the vendor's T5018 Type is set to 'Individual'.");
                            return 14201;
                        }
                    }

                    // When T5018 type is 'Business' ensure the ID is a 15-character account number or a nine-digit business number
                    const string t5018BusinessRegex1 = @"^\d\d\d\d\d\d\d\d\d[a-zA-Z][a-zA-Z]\d\d\d\d$"; // For example, '987654321RS0123', where chars 10 and 11 are letters and the others are digits.
                    const string t5018BusinessRegex2 = @"^\d\d\d\-\d\d\d\-\d\d\d$"; // For example, '987-654-321' where chars are digits.
                    const string t5018BusinessRegex3 = @"^\d\d\d\d\d\d\d\d\d$"; // For example, '987654321' where chars are digits.
                    // Type 2 accepts an ID matching any of the three patterns, such as
                    // '987654321RS0123', '987-654-321' or '987654321'; other types get no ID check
                    // here.
                    if (prt199 == 2)
                    {
                        if (!Regex.IsMatch(fedIDn, t5018BusinessRegex1) && !Regex.IsMatch(fedIDn, t5018BusinessRegex2) && !Regex.IsMatch(fedIDn, t5018BusinessRegex3))
                        {
                            eh.SetError(14201, "Unable to save: Invalid T5018 ID#. The vendor's T5018 ID# must be a 15-character account number or a nine-digit business number when the vendor's T5018 Type is set to 'Business'. Account numbers consist of the nine-digit business number, a two-letter program identifier, and a four-digit reference number; business numbers are nine digits that may be entered with or without dashes, as 'XXX-XXX-XXX' or 'XXXXXXXXX.'");
                            return 14201;
                        }
                    }
                }
            }

            base2 = null;

            // Reached when no identity check failed, so the default handler's result becomes the
            // method's result even if a deprecated field error was recorded above.
            return this.defHandler.validateObj(strVerb, eh);
        }

        /// <summary>
        /// Walks the comma-separated list one name at a time and stops at the first field that
        /// holds a value. The loop relies on Str_Nxt_Stx shortening the string it receives by
        /// reference; because that string is this method's own parameter, the caller's list is left
        /// intact for ClearDeprecatedFields.
        /// </summary>
        private bool DeprecatedFieldHasEntry(mbAPIDataHandler dh, string deprecatedFields, bool isNumericFields)
        {
            while (deprecatedFields.Length > 0)
            {
                string curFieldname = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                if (isNumericFields)
                {
                    if (Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh.GetValue(curFieldname)) != 0)
                    {
                        return true;
                    }
                }
                else
                {
                    if (dh.GetValue(curFieldname).Trim().Length > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Blanks every named field in the list, for example all three of
        /// "actpay.bal199,actpay.ytdact,actpay.lstact", consuming this method's own copy of the
        /// list in the same way.
        /// </summary>
        private void ClearDeprecatedFields(mbAPIDataHandler dh, string deprecatedFields)
        {
            while (deprecatedFields.Length > 0)
            {
                string fieldname = Sage.VELNENIX.StringUtilities.MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                dh.PutValue(fieldname, "");
            }

            return;
        }
    }
}
