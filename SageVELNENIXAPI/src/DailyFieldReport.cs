/*
 * Keeps the daily field report object's data consistent and checks its pay lines. calculateFields
 * stamps the header job number onto every fdrpun row and turns blank item numbers into "0". On Add
 * or Mod, validateFields checks each fdrpln row that has data and stops at the first pay type
 * whose number differs from the system type stored for it. Otherwise it hands off to the default
 * handler. Both the base data handler and the default handler must be set before these methods
 * run, since they are used without null checks.
 */
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    internal class DailyFieldReport : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        /// <summary>
        /// Only the side effects of constructing mbAPIGlobal matter here, because the instance is
        /// discarded.
        /// </summary>
        static DailyFieldReport()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first call takes effect, so later calls cannot swap the data handler this
        /// object works on.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        { if (baseDH == null) baseDH = dh; }

        public void setdef(MBObjStateHandler def)
        { if (defHandler == null) defHandler = def; }

        public int calculateFields(string verb, mbAPIErrorHandler eh)
        {
            mbAPIDataHandler dh = baseDH;
            int linetable = 0;
            linetable = dh.findLineTable("fdrpun");

            // Apply header job to all row jobs, remove "" from itmnum
            int line = 0;
            decimal job = MBString.Str_Num_Val(dh.GetValue("fldrpt.jobnum"));

            // Rows are one-based here. CurrentLine is moved to each row first so that the fdrpun
            // reads and writes hit that row.
            for (line = 1; line <= dh.get_LinesRowCount(linetable); line++)
            {
                dh.CurrentLine = line;
                dh.PutValue("fdrpun.jobnum", job.ToString());

                string itm = dh.GetValue("fdrpun.itmnum");
                if (itm.Length == 0)
                {
                    dh.PutValue("fdrpun.itmnum", "0");
                }
            }

            return 0;
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateObj(strVerb, eh);
        }

        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            if (strVerb == "Mod" || strVerb == "Add")
            {
                int linetable = baseDH.findLineTable("fdrpln");
                int index = 0;

                for (index = 1; index <= baseDH.get_LinesRowCount(linetable); index++)
                {
                    // RowHasData takes a zero-based row while the loop and CurrentLine are
                    // one-based, hence index - 1.
                    if (baseDH.RowHasData(linetable, index - 1))
                    {
                        baseDH.CurrentLine = index;
                        int paytyp = (int)MBString.Str_Num_Val(baseDH.GetValue("fdrpln.paytyp"));
                        // Reads systyp from the paytyp record keyed by this pay type. For example,
                        // pay type 3 whose record holds systyp 3 passes, but one holding systyp 5
                        // fails.
                        int payset = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "paytyp", "systyp", paytyp.ToString(), "recnum"));

                        if (paytyp != payset)
                        {
                            eh.SetError((int)enumErrorNumber.ePayTypeDoesntMatchSysType, "See row " + baseDH.CurrentLine);
                            return (int)enumErrorNumber.ePayTypeDoesntMatchSysType;
                        }
                    }
                }
            }

            // Reached only when the verb is not Add or Mod, or when every checked row matched.
            return defHandler.validateFields(strVerb, eh);
        }

        public bool publishData()
        {
            return false;
        }
    }
}
