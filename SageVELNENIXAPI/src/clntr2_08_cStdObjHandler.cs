/*
 * Two state handlers for client data that fill in derived values before a save and otherwise defer
 * to a default handler. Each keeps the data handler and default handler passed to setbase and
 * setdef, and both setters keep only the first value. ClientAreaHandler defaults a color value.
 * ClientHandler gives each contact line a GUID key, and on Add, AddNext and Mod clears and rejects
 * data held in the older contact fields before running the default object validation.
 */
using Sage.VELNENIX.StringUtilities;
using System;

namespace Sage.VELNENIX.API
{

    //
    // This is an implementation of strong typing for DataHandler states.
    // - Each DataHandler must implement this interface
    //

    #region MBState Handlers

    internal class ClientAreaHandler : MBObjStateHandler
    {

        // Keep a reference to the state machine (DataHandler)
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        public void setbase(mbAPIDataHandler dh)
        {

            if (baseDH == null)
                baseDH = dh;

        }

        public void setdef(MBObjStateHandler def)
        {

            if (defHandler == null)
                defHandler = def;

        }

        /// <summary>
        /// An empty geoclr value is set to Blue; any existing value, even whitespace, is kept.
        /// Always returns 0.
        /// </summary>
        public int calculateFields(string verb, mbAPIErrorHandler eh)
        {

            mbAPIDataHandler dh = this.baseDH;

            string mClearValue = dh.GetValue("srvgeo.geoclr");
            if (mClearValue == String.Empty)
            {
                string mColor = "Blue";
                dh.PutValue("srvgeo.geoclr", mColor);
            }

            return 0;


        }

        /// <summary>
        /// setdef must have supplied a default handler before this runs, since validation is
        /// forwarded to it unconditionally.
        /// </summary>
        public int validateObj(String strVerb, mbAPIErrorHandler eh)
        {
            return this.defHandler.validateObj(strVerb, eh);
        }

        public int validateFields(String strVerb, mbAPIErrorHandler eh)
        {
            return this.defHandler.validateFields(strVerb, eh);
        }

        public Boolean publishData()
        {
            return false;
        }

    }

    internal class ClientHandler : MBObjStateHandler
    {

        // Keep a reference to the state machine (DataHandler)
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();

        public void setbase(mbAPIDataHandler dh)
        {

            if (baseDH == null)
                baseDH = dh;

        }

        public void setdef(MBObjStateHandler def)
        {

            if (defHandler == null)
                defHandler = def;

        }

        public int calculateFields(String verb, mbAPIErrorHandler errHandler)
        {

            int retCode = 0;

            mbAPIDataHandler dh = this.baseDH;

            // We'll use the linekey guid on the Cross Reference (xref) screen
            int linesind = dh.findLineTable("clncnt");
            int numrows = dh.get_LinesRowCount(linesind);
            for (int x = 1; x <= numrows; x++) {

                dh.CurrentLine = x;

                string linkey = dh.GetValue("clncnt.linref").Trim();
                // A blank or whitespace-only linref gets a new key, for example
                // a1b2c3d4-e5f6-7890-abcd-ef1234567890 becomes A1B2C3D4E5F67890ABCDEF1234567890,
                // 32 characters. Lines that already have a key keep it.
                if (linkey.Length == 0) {

                    string contactlinkey = Guid.NewGuid().ToString();

                    // Guid keys have no hyphens and are capitalized
                    contactlinkey = contactlinkey.Replace("-", "").ToUpper();

                    dh.PutValue("clncnt.linref", contactlinkey);

                }

            }

            return retCode;

        }

        public int validateObj(String strVerb, mbAPIErrorHandler eh)
        {

            mbAPIDataHandler dh = this.baseDH;
            int retCode = 0;

            // Validations for Add, AddNext and Mod verbs
            if (strVerb == mbAPIConst.strRqVerbAdd || strVerb == mbAPIConst.strRqVerbAddNext || strVerb == mbAPIConst.strRqVerbMod)
            {
                // If any of the deprecated contact fields has data,
                // clear all of them and report an error.

                // reccln fields to check...
                String fldPairs = "reccln.contct,reccln.cntds1,reccln.phnnum,reccln.phnext,reccln.faxnum,reccln.cllphn,reccln.pagnum,reccln.e_mail,";
                fldPairs = fldPairs + "reccln.contc2,reccln.cntds2,reccln.phn002,reccln.phext2,reccln.fax002,reccln.cell02,reccln.pagr02,reccln.email2,";
                fldPairs = fldPairs + "reccln.contc3,reccln.cntds3,reccln.phn003,reccln.phext3,reccln.fax003,reccln.cell03,reccln.pagr03,reccln.email3";

                // The list holds 24 names in three groups of eight, and the trailing commas on the
                // first two pieces keep the joined list separated. If any one field is non-blank,
                // all 24 are emptied and the error is recorded on eh.
                if (DeprecatedContactFieldHasEntry(dh, fldPairs))
                {
                    ClearDeprecatedContactFields(dh, fldPairs);
                    retCode = MBBUSINESS.iDH_E_CANTSAVECLCLFIELDWITHDATA;
                    eh.SetError(retCode);
                }
            }

            dh = null;

            return this.defHandler.validateObj(strVerb, eh);

        }

        /// <summary>
        /// Returns true at the first field whose trimmed value is non-empty. The caller's string is
        /// passed by value, so its fldPairs stays whole for ClearDeprecatedContactFields. The loop
        /// ends only once deprecatedFields is empty, so it relies on each Str_Nxt_Stx call
        /// shortening it through the ref argument.
        /// </summary>
        private Boolean DeprecatedContactFieldHasEntry(mbAPIDataHandler dh, String deprecatedFields)
        {

            while (deprecatedFields.Length > 0)
            {

                String fieldName = MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                if (dh.GetValue(fieldName).Trim().Length > 0)
                {

                    //We found an entry!
                    return true;

                }

            }

            //No entries
            return false;

        }

        /// <summary>
        /// Walks the same list as DeprecatedContactFieldHasEntry and writes an empty string to
        /// every field in it.
        /// </summary>
        private void ClearDeprecatedContactFields(mbAPIDataHandler dh, String deprecatedFields)
        {

            while (deprecatedFields.Length > 0)
            {

                String fieldName = MBString.Str_Nxt_Stx(ref deprecatedFields, ",");
                dh.PutValue(fieldName, "");

            }

        }

        public int validateFields(String strVerb, mbAPIErrorHandler eh)
        {
            return this.defHandler.validateFields(strVerb, eh);
        }

        public Boolean publishData()
        {
            return false;
        }

    }

    #endregion
}
