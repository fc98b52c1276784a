/*
 * Recomputes the total of each proposal line from its nine cost fields and forwards validation to
 * a default handler. setbase and setdef must supply the data handler and the default handler
 * first. calculateFields and the validate methods use those fields directly.
 */
namespace Sage.VELNENIX.API
{
    using Sage.VELNENIX.StringUtilities;
    using System;

    internal class ProposalHandler : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static ProposalHandler()
        {
            new mbAPIGlobal();
        }

        /// <summary>
        /// Only the first non-null handler is kept and later calls are ignored; passing null leaves
        /// the slot open for a later call.
        /// </summary>
        public void setbase(mbAPIDataHandler dh)
        {
            if (this.baseDH == null)
            {
                this.baseDH = dh;
            }
        }

        /// <summary>
        /// Follows the same rule as setbase: the first non-null value wins.
        /// </summary>
        public void setdef(MBObjStateHandler def)
        {
            if (this.defHandler == null)
            {
                this.defHandler = def;
            }
        }

        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            int numl;
            decimal mat_amt;
            decimal lab_amt;
            decimal equ_amt;
            decimal oth_amt;
            decimal sub_amt;
            decimal cs6_amt;
            decimal cs7_amt;
            decimal cs8_amt;
            decimal cs9_amt;
            decimal line_ttl_amt;
            mbAPIDataHandler dh = this.baseDH;
            int line_index = 0;
            // A negative id means the prplin table is absent. The method then records error 10000
            // (0x2710) and returns that code instead of 0.
            int pl_id = dh.findLineTable("prplin");
            if (pl_id < 0)
            {
                line_index = 0x2710;
                errHandler.SetError(line_index, "Proposal Line (prplin) table not found");
                return line_index;
            }
            string fmt_2f = "###,###,###,###,##0.00";
            sub_amt = 0M;
            lab_amt = 0M;
            equ_amt = 0M;
            mat_amt = 0M;
            oth_amt = 0M;
            cs6_amt = 0M;
            cs7_amt = 0M;
            cs8_amt = 0M;
            cs9_amt = 0M;
            line_ttl_amt = 0M;
            // Lines are numbered from 1, and the row count is read again on every pass.
            for (numl = 1; numl <= dh.get_LinesRowCount(pl_id); numl++)
            {
                // GetValue and PutValue take no row number, so the current line is set first to
                // point them at line numl.
                dh.CurrentLine = numl;
                // Deleted lines are skipped and keep their stored total.
                if (!dh.isRowDeleted(pl_id, numl))
                {
                    mat_amt = MBString.Str_Num_Val(dh.GetValue("prplin.matprp"));
                    lab_amt = MBString.Str_Num_Val(dh.GetValue("prplin.labprp"));
                    equ_amt = MBString.Str_Num_Val(dh.GetValue("prplin.eqpprp"));
                    sub_amt = MBString.Str_Num_Val(dh.GetValue("prplin.subprp"));
                    oth_amt = MBString.Str_Num_Val(dh.GetValue("prplin.othprp"));
                    cs6_amt = MBString.Str_Num_Val(dh.GetValue("prplin.usrcs6"));
                    cs7_amt = MBString.Str_Num_Val(dh.GetValue("prplin.usrcs7"));
                    cs8_amt = MBString.Str_Num_Val(dh.GetValue("prplin.usrcs8"));
                    cs9_amt = MBString.Str_Num_Val(dh.GetValue("prplin.usrcs9"));
                    // Sums the nine cost categories; for example, material 100, labor 50.5 and the
                    // rest 0 give 150.5.
                    line_ttl_amt = mat_amt + lab_amt + equ_amt + sub_amt + oth_amt + cs6_amt + cs7_amt + cs8_amt + cs9_amt;
                    // Stored as text with two decimals and grouping in the current culture. So
                    // 150.5 becomes "150.50", and 1234567.5 becomes "1,234,567.50" where comma
                    // grouping is used.
                    dh.PutValue("prplin.ttlprp", line_ttl_amt.ToString(fmt_2f).Trim());
                }
            }
            return 0;
        }

        public int validateObj(string strVerb, mbAPIErrorHandler eh) => 
            this.defHandler.validateObj(strVerb, eh);

        public int validateFields(string strVerb, mbAPIErrorHandler eh) => 
            this.defHandler.validateFields(strVerb, eh);

        /// <summary>
        /// Always reports false.
        /// </summary>
        public bool publishData() => 
            false;
    }
}
