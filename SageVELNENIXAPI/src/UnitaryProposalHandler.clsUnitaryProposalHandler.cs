/*
 * Recalculates unitary proposal totals: calculateFields walks the unprln rows that are not
 * deleted, writes each row's cost as units times unit cost, and stores the grand sum in the untprp
 * header. Validation is passed through to the default handler given by setdef, and setbase
 * supplies the data handler that every calculation reads and writes.
 */
namespace Sage.VELNENIX.API {
    using Sage.VELNENIX.FoundationGlobals;
    using Sage.VELNENIX.StringUtilities;
    using System.Data;

    internal class UnitaryProposalHandler : MBObjStateHandler
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static UnitaryProposalHandler()
        {
            mbAPIGlobal ap = new mbAPIGlobal();
        }

        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler base2 = this.baseDH;

            int ttlRowCount = 0;
            int lineTableNumber = 0;
            lineTableNumber = base2.findLineTable("unprln");
            // A negative table number means the line table was not found; the error number 10000
            // is both recorded on the handler and returned as the result.
            if (lineTableNumber < 0)
            {
                ttlRowCount = 10000;
                errHandler.SetError(ttlRowCount, "Unitary Proposal Line (unprln) table not found");
                return ttlRowCount;
            }

            decimal orderEntryAmount = 0;
            decimal numberUnits = 0;
            decimal costPerUnit = 0;
            decimal grandOrderEntryAmount = 0;
            string fmtString = "###,###,###,###,##0.00";

            // Rows are one-based, and deleted rows are skipped so they add nothing to the header
            // total. For example, 3 units at 2.50 writes "7.50" to the row and adds 7.50 to the
            // sum.
            for (int index = 1; index <= base2.get_LinesRowCount(lineTableNumber); index++)
            {
                base2.CurrentLine = index;

                if (!base2.isRowDeleted(lineTableNumber, index))
                {
                    numberUnits = MBString.Str_Num_Val(base2.GetValue("unprln.numunt"));
                    costPerUnit = MBString.Str_Num_Val(base2.GetValue("unprln.cstunt"));
                    orderEntryAmount = costPerUnit * numberUnits;
                    base2.PutValue("unprln.ttlcst", orderEntryAmount.ToString(fmtString).Trim());
                    grandOrderEntryAmount = grandOrderEntryAmount + orderEntryAmount;
                }
            }

            base2.PutValue("untprp.ttlcst", grandOrderEntryAmount.ToString(fmtString));

            return 0;
        }

        public bool publishData() => false;

        public void setbase(mbAPIDataHandler dh)
        {
            // Only the first non-null handler is kept; later calls leave it unchanged.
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

        public int validateFields(string strVerb, mbAPIErrorHandler eh) => this.defHandler.validateFields(strVerb, eh);

        public int validateObj(string strVerb, mbAPIErrorHandler eh) => this.defHandler.validateObj(strVerb, eh);
    }
}
