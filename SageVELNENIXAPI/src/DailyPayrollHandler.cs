using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    internal class DailyPayrollHandler : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static DailyPayrollHandler()
        {
            new mbAPIGlobal();
        }

        public void setbase(mbAPIDataHandler dh)
        { if (baseDH == null) baseDH = dh; }

        public void setdef(MBObjStateHandler def)
        { if (defHandler == null) defHandler = def; }

        public int calculateFields(string verb, mbAPIErrorHandler eh)
        {
            mbAPIResultset rs = null;
            string qry = string.Empty;

            if (MBString.Str_Num_Val(baseDH.GetValue("dlypyr.jobnum")) > 0 && baseDH.GetValue("dlypyr.phsnum") == string.Empty)
            {
                baseDH.PutValue("dlypyr.phsnum", "0");
            }

            // msc-amount for op equip and frt equip will always derive from equipment.rte
            if (MBString.Str_Num_Val(baseDH.GetValue("dlypyr.opreqp")) > 0)
            {
                rs = new mbAPIResultset();
                qry = "select unttyp from eqpmnt where recnum = " + MBString.Str_Num_Val(baseDH.GetValue("dlypyr.opreqp")).ToString();
                rs.openSQL(qry);

                if (rs.RowCount > 0)
                {
                    baseDH.PutValue("dlypyr.eqpunt", rs.GetField(1, 1));
                }

                rs = null;
            }

            if (MBString.Str_Num_Val(baseDH.GetValue("dlypyr.wrkord")) > 0)
            {
                rs = new mbAPIResultset();
                qry = "SELECT jobnum " +
                         " FROM srvinv " +
                         " WHERE ordnum = " + mbAPIGlobal.fmtSqlValue(baseDH.GetValue("dlypyr.wrkord"), "dlypyr", "wrkord");
                rs.openSQL(qry);

                if (rs.RowCount > 0)
                {
                    baseDH.PutValue("dlypyr.jobnum", rs.GetField(1, 1));
                }

                rs = null;

            }

            return 0;
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateObj(strVerb, eh);
        }

        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            int paytyp = (int)MBString.Str_Num_Val(baseDH.GetValue("dlypyr.paytyp"));
            int payset = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "paytyp", "systyp", paytyp.ToString(), "recnum"));
            decimal dlyrte = MBString.Str_Num_Val(baseDH.GetValue("dlypyr.payrte"));
            decimal dlyhrs = MBString.Str_Num_Val(baseDH.GetValue("dlypyr.payhrs"));
            decimal dlycert = MBString.Str_Num_Val(baseDH.GetValue("dlypyr.pcerte"));
            // do not default paytyp from transint, verify the user not passing something that does not belong to this type
            if (strVerb == "Mod" || strVerb == "Add")
            {
                if (paytyp != payset)
                {
                    eh.SetError((int)enumErrorNumber.ePayTypeDoesntMatchSysType, "See row " + baseDH.CurrentLine);
                    return (int)enumErrorNumber.ePayTypeDoesntMatchSysType;
                }
            }

            // two validations if the system type is provided and it is one of these two then hours must be zero
            if (payset == 8 || payset == 9)
            {
                // if this is a paid break, payhrs must be 0
                if (dlyhrs != 0)
                {
                    eh.SetError((int)enumErrorNumber.eAllowedHoursMustBeZero, "See row " + baseDH.CurrentLine);
                    return (int)enumErrorNumber.eAllowedHoursMustBeZero;
                }
            }

            // if payrte is entered, payment type must exist and cannot be cert cost type (post cert cost using paystub write back)
            if (dlyrte > 0)
            {
                if (paytyp == 0 || payset == 7)
                {
                    eh.SetError((int)enumErrorNumber.eMustHaveValidPayTypeIfRateIsEntered, "See row " + baseDH.CurrentLine);
                    return (int)enumErrorNumber.eMustHaveValidPayTypeIfRateIsEntered;
                }
            }

            // certified type must enter in certified cost payroll system type
            if (dlycert > 0 && payset != 7)
            {
                eh.SetError((int)enumErrorNumber.eMustHaveValidPayTypeForCertCost, "See row " + baseDH.CurrentLine);
                return (int)enumErrorNumber.eMustHaveValidPayTypeForCertCost;
            }

            return defHandler.validateFields(strVerb, eh);
        }

        public bool publishData()
        {
            return false;
        }
    }
}
