using System;

using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.DataAccess;
namespace Sage.VELNENIX.API  
{  
    /// <summary>  
    /// <para>  
    /// Object state handler for budgets. It totals the cost columns of each budget  
    /// line and fills in the unit cost and unit description.  
    /// </para>  
    /// </summary>  
    class BudgetHandler : MBObjStateHandler   
    {
        mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;

        static BudgetHandler()
        {
            new mbAPIGlobal();
        }
        
        /// <summary>
        /// <para>This method is used to initialize the mb data handler object.</para>
        /// </summary>
        /// <param name="dh">The mbapidatahanlder object.</param>
        public void setbase(mbAPIDataHandler dh)
        {
            if (this.baseDH == null) this.baseDH = dh;
        }

        /// <summary>
        /// <para>This function is used to initialize the default overrided class.</para>
        /// </summary>
        /// <param name="def">The default handler defined in the MBObjStateHandlers.</param>
        public void setdef(MBObjStateHandler def)
        {
            if (this.defHandler == null) this.defHandler = def;
        }

        /// <summary>
        /// <para>When you click the Save command on a document, objects are validated and then this method is called.</para>
        /// <para>Loops through the budget lines that are not deleted.</para>
        /// <para>the mbAPIDataHandler baseDH is set above.</para>
        /// </summary>
        /// <param name="verb">standard API verb - added, updated, etc</param>
        /// <param name="errHandler">error handler for exceptions</param>
        /// <returns>Returns result of operation (besides throwing exception)</returns>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler oDta = this.baseDH;
            int nErrNum = 0;
            
            int nLinTbl = oDta.findLineTable("bdglin");
            if (nLinTbl < 0) {
                nErrNum = 10000;
                errHandler.SetError(nErrNum, "Budglet Line (bdglin) table not found");
                return( nErrNum);
            }
            string sCurrencyFormat = "###,###,###,###,##0.00";
            decimal dUsrCs9;
            decimal dUsrCs8;
            decimal dUsrCs7;
            decimal dUsrCs6;
            decimal dEqpBdg;
            decimal dSubBdg;
            decimal dMatBdg;
            decimal dLabBdg;
            decimal dOthBdg;
            decimal dTtlBdg;
            decimal dUntCst;
            for (int i = 1; i <= oDta.get_LinesRowCount(nLinTbl); i++) {
                oDta.CurrentLine = i;

                if (!oDta.isRowDeleted(nLinTbl, i))   {
                   dMatBdg = MBString.Str_Num_Val(oDta.GetValue("bdglin.matbdg"));
                   dLabBdg = MBString.Str_Num_Val(oDta.GetValue("bdglin.labbdg"));
                   dEqpBdg = MBString.Str_Num_Val(oDta.GetValue("bdglin.eqpbdg"));
                   dSubBdg = MBString.Str_Num_Val(oDta.GetValue("bdglin.subbdg"));
                   dOthBdg = MBString.Str_Num_Val(oDta.GetValue("bdglin.othbdg"));
                   dUsrCs6 = MBString.Str_Num_Val(oDta.GetValue("bdglin.usrcs6"));
                   dUsrCs7 = MBString.Str_Num_Val(oDta.GetValue("bdglin.usrcs7"));
                   dUsrCs8 = MBString.Str_Num_Val(oDta.GetValue("bdglin.usrcs8"));
                   dUsrCs9 = MBString.Str_Num_Val(oDta.GetValue("bdglin.usrcs9"));
                   dTtlBdg = dMatBdg + dLabBdg + dEqpBdg + dSubBdg + dOthBdg
                             + dUsrCs6 + dUsrCs7+ dUsrCs8 + dUsrCs9;
                   oDta.PutValue("bdglin.ttlbdg", dTtlBdg.ToString(sCurrencyFormat).Trim());
                   if (MBString.Str_Num_Val(oDta.GetValue("bdglin.estunt")) != 0 && MBString.Str_Num_Val(oDta.GetValue("bdglin.ttlbdg")) != 0) {
                       dUntCst = MBString.Str_Num_Val(oDta.GetValue("bdglin.ttlbdg")) / MBString.Str_Num_Val(oDta.GetValue("bdglin.estunt"));
                       oDta.PutValue("bdglin.untcst", dUntCst.ToString("##,###,##0.0000").TrimStart());
                    } 
                    // Get Unit Description
                    if ( MBString.Str_Num_Val(oDta.GetValue("bdglin.cstcde")) != 0) {
                        oDta.PutValue("bdglin.untdsc", MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection,  "cstcde", "untdsc", 
                        MBString.Str_Num_Val(oDta.GetValue("bdglin.cstcde")).ToString(), "recnum"));
                    }
                }
            }
             return nErrNum;
        }
        /// <summary>
        /// <para>This method is used for record-level validation and is called LAST, once per document.</para>
        /// <para>Its called when you click save (commit) on a document.</para>
        /// </summary>
        /// <param name="strVerb">The type of save, if it is add, update or delete.</param>
        /// <param name="eh">The error handler.</param>
        /// <returns>A screen number, which we do not use in VELNENIX processing and can be ignored.</returns>
        public int validateObj(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateObj(strVerb, eh);
        }

        /// <summary>
        /// <para>This method is used for field-level validation and is called FIRST, once per document.</para>
        /// <para>Its called when you click save (commit) on a document.</para>
        /// </summary>
        /// <param name="strVerb">The type of save, if it is add, update or delete.</param>
        /// <param name="eh">The error handler.</param>
        /// <returns>A screen number, which we do not use in VELNENIX processing and can be ignored.</returns>
        public int validateFields(string strVerb, mbAPIErrorHandler eh)
        {
            return defHandler.validateFields(strVerb, eh);
        }

        /// <summary>
        /// <para>Publish events are not used by this handler.</para>
        /// </summary>
        /// <returns>Returns bool (true/false) if your publish events initialized.</returns>
        public bool publishData()
        {
            return false;
        }
    }  
}  
