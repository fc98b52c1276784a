using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.StringUtilities;


namespace Sage.VELNENIX.API
{
    /// <summary> Interface with clsGlObjState with General Ledger as default. </summary>
    internal class GLObjStateHandler_CoClass : GLObjStateHandler
    {
        #region Private

        private mbAPIDataHandler baseDH;

        #endregion

        #region Public

        public void setbase(mbAPIDataHandler dh)
        { if (baseDH == null) baseDH = dh; }

        #endregion

        private mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();

        private static void GLObjStateHandler(){new mbAPIGlobal();}
        public int postTrans(Transaction transaction, out decimal ledgerRecord, out string ledgerGUID)
        {
            ledgerRecord = 0;
            ledgerGUID = string.Empty;

            return 0;
        }

        public enumErrorNumber postCalcs(Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
        {
            // base class is empty, we are not doing any derived postings at this level
            // a the Credit or Invoice level only, like we do for posting detail, outlay, draws
            // also make sure we don't do payroll stuff, we still just post credit and debit
            errorMessage = string.Empty;
            return enumErrorNumber.eSuccess;

        }
    }
}
