/*
 * A static facade over one shared clsLgrDedProxy. Each accessor first calls ldhCreateIfNeeded,
 * which creates the proxy on first use, then forwards the call to it; FscYrd also turns its result
 * into a string. mbGlobalReset drops the proxy, so the next accessor call builds a fresh one.
 */
using Sage.S100C.SQL;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    internal class mbGlobals
    {
        /// <summary>
        /// Null until the first accessor call, and again after mbGlobalReset.
        /// </summary>
        private static clsLgrDedProxy ldh = null;

        public static string CrtLnf = string.Empty;

        static mbGlobals()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Returns false on every call.
        /// </summary>
        public static bool mbGlobalReset()
        {
            ldh = null;
            return false;
        }

        public static decimal LgrDed(int index)
        {
            ldhCreateIfNeeded();
            return ldh.getLgrDed(index);
        }

        public static decimal[] LgrDed()
        {
            ldhCreateIfNeeded();
            return ldh.getLgrDed();
        }

        public static int CmpPer()
        {
            ldhCreateIfNeeded();
            return ldh.getCmpPer();
        }

        public static int CurrentFiscalYear()
        {
            ldhCreateIfNeeded();
            return ldh.getCurrentFiscalYear();
        }
        
        public static string FscYrd()
        {
            ldhCreateIfNeeded();
            return ldh.getFscYrd().ToString();
        }

        public static int VfyPrd()
        {
            ldhCreateIfNeeded();
            return ldh.getVfyPrd();
        }
        
        public static string TaxDetail()
        {
            ldhCreateIfNeeded();
            return ldh.getTaxDtl();
        }

        public static int RequireUseTaxExpensePostingAccounts()
        {
            ldhCreateIfNeeded();
            return ldh.getRequireUseTaxExpensePostingAccounts();
        }

        public static decimal Lgr_Clc_Stx(decimal Taxable, decimal Job, decimal TxDst, string CallForm, int SrvCntr, decimal SrvLc, decimal Clnt, int PrdSet, int postingYear)
        {
            bool wasInit = ldhCreateIfNeeded();
            return ldh.Lgr_Clc_Stx_Ex(Taxable, Job, TxDst, CallForm, SrvCntr, SrvLc, Clnt, PrdSet, postingYear);
        }

        public static bool Lgr_Con_Act(string[] LinDsc, decimal[] LgrAct, decimal[] LgrSub, decimal[] LgrDbt, decimal[] LgrCrd, ref string LgrGrd)
        {
            bool wasInit = ldhCreateIfNeeded();
            return ldh.Lgr_Con_Act_Ex(LinDsc, LgrAct, LgrSub, LgrDbt, LgrCrd, ref LgrGrd);
        }
        
        public static int Lgr_Vfy_Act(int Opr, decimal Act, decimal Sba, int Lnm, out string errorMessage)
        {
            bool wasInit = ldhCreateIfNeeded();
            return ldh.Lgr_Vfy_Act_Ex(Opr, Act, Sba, Lnm, out errorMessage);
        }

        /// <summary>
        /// Returns false whether or not it created the proxy, so the wasInit values held by the
        /// forwarding methods are always false.
        /// </summary>
        private static bool ldhCreateIfNeeded()
        {
            if (ldh == null)
            {
                ldh = new clsLgrDedProxy();
            }
            return false;
        }
    }
}
