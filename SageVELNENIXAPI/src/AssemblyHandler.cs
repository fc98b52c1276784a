using System;
using System.Linq;

using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.Database;
using Sage.VELNENIX.DateUtilities;

namespace Sage.VELNENIX.API  
{  
    /// <summary>  
    /// <para>  
    /// Object state handler for assemblies. It fills in part line details, evaluates  
    /// the optional part formulas and totals the extended prices by cost type.  
    /// </para>  
    /// </summary>  
    class AssemblyHandler : MBObjStateHandler   
    {
        private mbAPIDataHandler baseDH;
        private MBObjStateHandler defHandler;
        private string[] Abv = new string[]{""};
        private decimal[] AbvAmt = new decimal[]{0};
        private int[] AbvOtl = new int[]{0};

        static AssemblyHandler()
        {
            new mbAPIGlobal();
        }

        public AssemblyHandler()
        {
            Abv = new string[]{""};
            AbvAmt = new decimal[]{0};
            AbvOtl = new int[]{0};
        }

        ~AssemblyHandler()
        {
            Abv = new string[]{""};
            AbvAmt = new decimal[]{0};
            AbvOtl = new int[]{0};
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
        /// <para>Loops through the part lines that are not deleted and totals them by cost type.</para>
        /// <para>the mbAPIDataHandler baseDH is set above.</para>
        /// </summary>
        /// <param name="verb">standard API verb - added, updated, etc</param>
        /// <param name="errHandler">error handler for exceptions</param>
        /// <returns>Returns result of operation (besides throwing exception)</returns>
        public int calculateFields(string verb, mbAPIErrorHandler errHandler)
        {
            mbAPIDataHandler oDta = this.baseDH;
            int nErrNum = 0;
            int nLinTbl= oDta.findLineTable("asmprt");

            if (nLinTbl < 0) {
                nErrNum = 10000;
                errHandler.SetError(nErrNum, "Assembly Part Line (asmprt) table not found");
                return( nErrNum);
            }

            string sSQL = string.Empty;
            bool bFormulaExists = false;
            decimal dPrtQty = 0;
            decimal dPrtBil = 0;
            string sPrtFrm = string.Empty;
            int I = 0;
            int lineTotal = 0;

            decimal dBillTotal;
            int CompType;
            decimal [] TempTotal = new decimal[11];

            string sCompFormula = Sage.VELNENIX.DataAccess.MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "MscTbl", "DtaLin", 
            MBString.Str_Pad_Wrd("M9M3MNUDEF", 150).ToUpper(), "dtanme"); 

            bFormulaExists = (MBString.Str_Nxt_Str(1, ref sCompFormula, Convert.ToString('¥')).ToLower() != "false");
            mbAPIResultset oRs;
            string sCltflp; string sCltflp2;
            decimal dQtyUsed ;
            if (bFormulaExists) {
                    oDta.CurrentLine = 1;
                    string  cFrm = oDta.GetValue("assemb.asmfrm");
             
                    Clc_Frm(I, ref cFrm, ref dPrtQty, ref dPrtBil, ref lineTotal,ref Abv,ref AbvAmt,ref AbvOtl);
            }

            oRs = new mbAPIResultset();
            
            sCltflp = "select prtnme,alpnum,prtunt,prtcst,csttyp from tkfprt where recnum = ";
            sCltflp2= "select prtcst from tkfprt where recnum = ";
            dQtyUsed = 1;
                
            for (int i = 1; i <= oDta.get_LinesRowCount(nLinTbl); i++) {
                oDta.CurrentLine = i;
                if (!oDta.isRowDeleted(nLinTbl, i))   {
                    if (oDta.isNewLinesRow(nLinTbl, i)) {
                        sSQL = sCltflp;
                    } else {
                        sSQL = sCltflp2;
                    }

                    sSQL = sSQL + MBString.Str_Num_Val(oDta.GetValue("asmprt.prtnum")).ToString();
                    oRs.openSQL(sSQL);
                    if (oRs.RowCount > 0) {
                        if (oDta.isNewLinesRow(nLinTbl, i)) {
                            oDta.PutValue("asmprt.prtnme", oRs.GetField(1, 1));
                            oDta.PutValue("asmprt.alpnum", oRs.GetField(1, 2));
                            oDta.PutValue("asmprt.prtunt", oRs.GetField(1, 3));
                            oDta.PutValue("asmprt.prtbil", oRs.GetField(1, 4));
                            oDta.PutValue("asmprt.prttyp", oRs.GetField(1, 5));
                        } else {
                            oDta.PutValue("asmprt.prtbil",oRs.GetField(1, 1));
                        }
                    }
                                        
                    dPrtQty = MBString.Str_Num_Val(oDta.GetValue("asmprt.prtqty"));
                    dPrtBil = MBString.Str_Num_Val(oDta.GetValue("asmprt.prtbil"));
                    sPrtFrm = oDta.GetValue("asmprt.prtfrm");
                    if (bFormulaExists && sPrtFrm!= null && sPrtFrm.Length > 0) {
                        Clc_Frm(I, ref sPrtFrm, ref dPrtQty, ref dPrtBil, ref lineTotal,ref Abv,ref AbvAmt,ref AbvOtl);   
                    }
                    
                    if (Math.Abs(dPrtQty) > 0) {
                        oDta.PutValue("asmprt.prtqty", dPrtQty.ToString("##,###,###.000000"));
                    } else {
                        oDta.PutValue("asmprt.prtqty", "");
                    }

                    if (Math.Abs(dPrtBil) > 0) {
                        oDta.PutValue("asmprt.prtbil", dPrtBil.ToString("##,###,###.000000"));
                    } else {
                        oDta.PutValue("asmprt.prtbil", "");
                    }
                                             
                    if (oDta.GetValue("asmprt.prtchk")=="  ") {
                        dPrtQty = MBString.Str_Num_Val(oDta.GetValue("asmprt.prtqty")) * dQtyUsed;
                        
                    } else {
                        dPrtQty = MBString.Str_Num_Val(oDta.GetValue("asmprt.prtqty"));
                    }

                
                    dQtyUsed = MBString.Str_Num_Val(oDta.GetValue("asmprt.prtqty"));
                    dBillTotal = MBNumber.Rnd_Num(dPrtQty * dPrtBil,2);
                                 
                    if (Math.Abs(dBillTotal)> 0) {
                        oDta.PutValue("asmprt.extprc", dBillTotal.ToString("##,###,###.00"));
                        
                    } else {
                        oDta.PutValue("asmprt.extprc", "");
                    }

                    CompType = (int) MBString.Str_Num_Val(oDta.GetValue("asmprt.prttyp"));

                    TempTotal[CompType] = TempTotal[CompType] + dBillTotal;

                    TempTotal[10] = TempTotal[10] + dBillTotal;
                }    
            } //looping for all line items

            oDta.CurrentLine = 1;

            for (int section = 1; section < 11; section++ ) {
                switch (section) {
                    case 1:
                        oDta.PutValue("assemb.matcst", TempTotal[section].ToString());
                        break;
                    case 2:
                        oDta.PutValue("assemb.labcst", TempTotal[section].ToString());
                        break;
                    case 3:
                        oDta.PutValue("assemb.eqpcst", TempTotal[section].ToString());
                        break;
                    case 4:
                        oDta.PutValue("assemb.subcst", TempTotal[section].ToString());
                        break;
                    case 5:
                        oDta.PutValue("assemb.othcst", TempTotal[section].ToString());
                        break;
                    case 6:
                        oDta.PutValue("assemb.tp6cst", TempTotal[section].ToString());
                        break;
                    case 7:
                        oDta.PutValue("assemb.tp7cst", TempTotal[section].ToString());
                        break;
                    case 8:
                        oDta.PutValue("assemb.tp8cst", TempTotal[section].ToString());
                        break;
                    case 9:
                        oDta.PutValue("assemb.tp9cst", TempTotal[section].ToString());
                        break;
                    case 10:
                        oDta.PutValue("assemb.ttlcst", TempTotal[section].ToString());
                        break;
                }
                
            }

            oRs = null;
            return nErrNum;
        }
        
        /// <summary>
        /// parses formula and evaluates
        /// </summary>
        /// <param name="Otl">line number</param>
        /// <param name="Lnf">formula string</param>
        /// <param name="LinQty">qty</param>
        /// <param name="LinPrc"> price</param>
        /// <param name="MaxAbv">number of variables</param>
        /// <param name="Abv">variable names</param>
        /// <param name="AbvAmt">variable values</param>
        /// <param name="AbvOtl">line numbers of the variables</param>

        public void Clc_Frm(int Otl, ref string Lnf, ref decimal LinQty, ref decimal LinPrc, ref int MaxAbv,ref string[] Abv,ref decimal[] AbvAmt,ref int[] AbvOtl)
        {
            string sChkVar = string.Empty;
            string s = string.Empty;
            decimal f;
            f = 0.0M; 

            int i = 0;
            if (Lnf == null) {
                return;            }
            if (Lnf.StartsWith("~,")) {
				sChkVar = MBString.Str_Nxt_Str(1, ref Lnf, ",");  
			}

		    while (Lnf.Length > 0) {
			    sChkVar = MBString.Str_Nxt_Str(1, ref Lnf, ",");  
			    sChkVar = sChkVar.Replace(" ", "").ToUpper(); 
			    if (sChkVar.EndsWith("=QUANTITY")) {
				    s = sChkVar.Substring(0, sChkVar.Length-9);  //get rid of "=quantity" keep the variable name
				    f = LinQty;  //calculate value of the variable
                    AddNewVariable(f, ref Abv, s, ref MaxAbv, ref AbvAmt, ref AbvOtl, Otl);
			    } else if (sChkVar.EndsWith("=Q")) {
				    s = sChkVar.Substring(0, sChkVar.Length-2);  //get rid of "=q" keep the variable name
                    
				    f = LinQty;  //calculate value of the variable
				    AddNewVariable(f, ref Abv, s, ref MaxAbv, ref AbvAmt, ref AbvOtl, Otl);
			    } else if (sChkVar.EndsWith("=PRICE")) {
				    s = sChkVar.Substring(0, sChkVar.Length - 6);  //get rid of "=price" keep the variable name
				    f = LinPrc;  //calculate value of the variable
				    AddNewVariable(f, ref Abv, s, ref MaxAbv, ref AbvAmt, ref AbvOtl, Otl);
			    } else if (sChkVar.EndsWith("=P")) {
				    s = sChkVar.Substring(0, sChkVar.Length - 2);  //get rid of "=p" keep the variable name
				    f = LinPrc;  //calculate value of the variable
				    AddNewVariable(f, ref Abv, s, ref MaxAbv, ref AbvAmt, ref AbvOtl, Otl);
			    } else if (sChkVar.StartsWith("QUANTITY=")) {  //to get value of line quantity
				    sChkVar = sChkVar.Substring(9);
			        Rpl_Frm(ref sChkVar, Otl, MaxAbv,Abv,AbvOtl,AbvAmt);
				    LinQty = MBString.Evaluate(ref sChkVar); 
			    } else if (sChkVar.StartsWith("Q=")) {  //to get value of line quantity
				    sChkVar = sChkVar.Substring(2);
				    Rpl_Frm(ref sChkVar, Otl, MaxAbv,Abv,AbvOtl,AbvAmt);
				    LinQty = MBString.Evaluate(ref sChkVar); 
			    } else if (sChkVar.StartsWith("PRICE=")) {  //to get value of line price
				    sChkVar = sChkVar.Substring(6);
				    Rpl_Frm(ref sChkVar, Otl, MaxAbv,Abv,AbvOtl,AbvAmt);
				    LinPrc = MBString.Evaluate(ref sChkVar); 
			    } else if (sChkVar.StartsWith("P=")) {  //to get value of line price
				    sChkVar = sChkVar.Substring(2);
				    Rpl_Frm(ref sChkVar, Otl, MaxAbv, Abv,AbvOtl,AbvAmt);
                    LinPrc = MBString.Evaluate(ref sChkVar);
			    } else {
				    i = sChkVar.IndexOf('=') + 1;   //try to find = and get the variable
				    if (i > 1) {
					    s = sChkVar.Substring(0, Math.Min(sChkVar.Length, i-1));
					    sChkVar = sChkVar.Substring(i);
				        Rpl_Frm(ref sChkVar, Otl, MaxAbv,Abv,AbvOtl,AbvAmt);
				        f = MBString.Evaluate(ref sChkVar);
				
				        AddNewVariable(f, ref Abv, s, ref MaxAbv, ref AbvAmt, ref AbvOtl, Otl);
				    }
			    }
		    }
        }
        
        private void AddNewVariable(decimal Nmt, ref string [] Abv, string Nbv, ref int MaxAbv, ref decimal[] AbvAmt, ref int [] AbvOtl, int Otl)
        {
            int di = MBString.Str_Fnd_Ext(Abv, MaxAbv + 1, Nbv);  // MaxAbv+1 as we start index from 1 and not 0
        
            if (di > -1) {  //variable already exists. just update global values
                AbvAmt[di] = Nmt;
                AbvOtl[di] = Otl;

            } else {   //new variable. update the global table
                MaxAbv = MaxAbv + 1; 
            
		        string[] ga2 = new string[MaxAbv+1];
                if (Abv != null)
			        Array.Copy(Abv, ga2, Math.Min(Abv.Length, ga2.Length));
                Abv = ga2;
			     
		        decimal[] ga5 = new decimal[MaxAbv+1];
                Array.Copy(AbvAmt, ga5, Math.Min(AbvAmt.Length, ga5.Length));
                AbvAmt = ga5;
			        
		        int[] ga6 = new int[MaxAbv+1];
                Array.Copy(AbvOtl, ga6, Math.Min(AbvOtl.Length, ga6.Length));
                AbvOtl = ga6;
			     
                if (Nbv == null)
                    Nbv = string.Empty;
                Abv[MaxAbv] = Nbv;
                AbvAmt[MaxAbv] = Nmt;
                AbvOtl[MaxAbv] = Otl;
            }
        }
        
        /// <summary>
        /// replace variable with value
        /// </summary>
        /// <param name="Frm">formula string</param>
        /// <param name="Otl">line number</param>
        /// <param name="MaxAbv">number of variables</param>
        /// <param name="Abv">variable names</param>
        /// <param name="AbvOtl">line numbers of the variables</param>
        /// <param name="AbvAmt">variable values</param>
        public void Rpl_Frm(ref string Frm, int Otl, int MaxAbv, string [] Abv, int [] AbvOtl, decimal[] AbvAmt)
        {
            int j = 0;
            for (int i = 1; i <= MaxAbv; i++) {
		        if (Abv[i].Length > 0 && (Otl == AbvOtl[i] || AbvOtl[i] == -1)) {
			        while (Frm.IndexOf(Abv[i]) >= 0) {
			            j = Frm.IndexOf(Abv[i]) + 1;
				        Frm = Frm.Substring(0,Math.Min(Frm.Length, j-1)) + AbvAmt[i].ToString() + 
						        Frm.Substring(j + Abv[i].Length-1);
			        }
		        }
	        }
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
