using System;
using System.Collections.Generic;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.DateUtilities;
using Sage.VELNENIX.NumberUtilities;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
    /// <summary> Interface with clsLgrDed. </summary>
    internal class clsLgrDedProxy
    {
        #region Definition

        private decimal[] LgrDed = new decimal[26];
        private int CmpPer;
        private string FscYrd = string.Empty;
        private int VfyPrd;
        private int currentFiscalYear;
        private string TaxDtl = string.Empty;
        int requireUseTaxExpensePostingAccounts;

        #endregion Definition

        #region Methods

        static clsLgrDedProxy()
        {
            new mbAPIGlobal();
        }

        public clsLgrDedProxy()
        {
            Lgr_Ded();
        }

        /// <summary> Function used to set or return values from LgrDed variable. </summary>
        /// <param name="index"> </param>
        /// <remarks> Use Index values, that are described in global procedures, to access individual accounts. </remarks>
        public decimal getLgrDed(int index)
        {
            return LgrDed[index];
        }

        /// <summary> Functions used to set or return values from LgrDed. </summary>
        /// <remarks> Used for calculating and verifying GL data. </remarks>
        public decimal[] getLgrDed()
        {
            return LgrDed;
        }

        /// <summary> Function used to set or return values from CmpPer. </summary>
        public int getCmpPer()
        {
            return CmpPer;
        }

        /// <summary> Function used to set or return values from FscYrd. </summary>
        public int getFscYrd()
        {
            return int.Parse(FscYrd);
        }

        /// <summary> Function used to set or return values from VfyPrd. </summary>
        public int getVfyPrd()
        {
            return VfyPrd;
        }

        /// <summary>gets the Current Fiscal Year</summary>
        public int getCurrentFiscalYear()
        {
            return currentFiscalYear;
        }

        public int getRequireUseTaxExpensePostingAccounts()
        {
            return requireUseTaxExpensePostingAccounts;
        }

        public string getTaxDtl()
        {
            return TaxDtl;
        }

        /// <summary> Sets up ledger accounts. </summary>
        private bool Lgr_Ded()
        {
            int AvgHrl = 0;

            bool result = LedgerSetup.GetLedgerSetUp(mbAPIGlobal.GetController().Session.Connection, ref LgrDed, ref FscYrd, ref CmpPer, ref VfyPrd, ref AvgHrl, ref requireUseTaxExpensePostingAccounts);

            if (result && FscYrd.Length > 0)
            {
                currentFiscalYear = MBDate.GetYearValue(FscYrd);
            }

            return result;
        }

        #region Sales Tax

        /// <summary> Function to calculate sales tax amounts. </summary>
        /// <param name="Taxable"> </param>
        /// <param name="Job"> </param>
        /// <param name="TxDst"> </param>
        /// <param name="CallForm"> </param>
        /// <param name="SrvCntr"> </param>
        /// <param name="SrvLc"> </param>
        /// <param name="Clnt"> </param>
        /// <param name="PrdSet"> </param>
        /// <param name="postingYear"> </param>
        public decimal Lgr_Clc_Stx_Ex(decimal Taxable, decimal Job, decimal TxDst, string CallForm, int SrvCntr, decimal SrvLc, decimal Clnt, int PrdSet, int postingYear)
        {
            decimal s1Ey;
            s1Ey = 0;
            string StxEty = string.Empty;
            string EntNme = string.Empty;
            decimal TtlJob = 0;
            decimal TtlCln = 0;
            decimal TtlLoc = 0;
            decimal lmt1 = 0;
            string e = string.Empty;
            decimal txr1 = 0;
            decimal ETax = 0;
            decimal ETaxable = 0;
            decimal TtlTax = 0;
            string[] TmpAry = new string[2];

            string[] act_rec = new string[11];
            string[] acrinv = new string[2];
            string SqlSrt = string.Empty;
            string SqlCol = string.Empty;
            string SrtCol = string.Empty;
            int lmt1Typ = 0;
            string StxDst = string.Empty;
            bool avoidReloadingFS = false;
            bool avoidLdgRecGet = false; //Partial speed up, skip getting the same field values from the legder repeatedly for the same entity
            string jobNumber = string.Empty;
            string recNumber = string.Empty;
            string phaseNumber = string.Empty;

            TaxDtl = "";

            if (Taxable != 0)
            {
                if (!avoidReloadingFS)
                {
                    EntNme = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "taxdst", "entty1,entty2,entty3,entty4,entty5", TxDst.ToString(), "recnum");
                }

                //Loop till all entities of tax district are find
                while (EntNme.Length > 0)
                {
                    TtlJob = 0;
                    TtlCln = 0;
                    TtlLoc = 0;
                    StxEty = MBString.Str_Nxt_Str(1, ref EntNme);

                    if (!avoidLdgRecGet)
                    {
                        e = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "taxent", "entnme", StxEty, "recnum");
                    }

                    if (StxEty != "")
                    {
                        if (!avoidLdgRecGet)
                        {
                            StxDst = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "taxent", "taxrt1,limit1,lmtyp1", StxEty, "recnum");
                            txr1 = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref StxDst));
                            lmt1 = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref StxDst));
                            lmt1Typ = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref StxDst));
                        }

                        switch (lmt1Typ) //FIXED value
                        {
                            case 0:
                                ETax = MBNumber.Rnd_Num(Taxable * txr1 / 100, 2);
                                ETaxable = Taxable;
                                TtlTax += ETax;
                                break;

                            //Subject to limit
                            case 1:
                                CalcSubjectSalesTax(TtlJob, TtlLoc, TtlCln, lmt1, Taxable, ref ETax, txr1, ref ETaxable, ref TtlTax);
                                break;

                            //Budgeted value of Job
                            case 2:

                                if (CallForm == "3-2")
                                {
                                    SqlSrt = "Select taxabl From acrinv where jobnum = " + Job.ToString() + " and taxdst = " + TxDst.ToString() + " and status <> 5";

                                    RowData result = mbAPIGlobal.GetController().Session.Connection.ReadData(SqlSrt, true, false);

                                    List<string> retLst = result.GetFieldData();

                                    foreach (string searchResult in retLst)
                                    {
                                        acrinv = MBString.ConvertToStringArray(searchResult);
                                        TtlJob += MBString.Str_Num_Val(acrinv[1]);
                                    }
                                    CalcSubjectSalesTax(TtlJob, TtlLoc, TtlCln, lmt1, Taxable, ref ETax, txr1, ref ETaxable, ref TtlTax);
                                }
                                else
                                {
                                    //Fixed due to Revenue type of Job as oppose to the detail on the job maint screen
                                    ETax = MBNumber.Rnd_Num(Taxable * txr1 / 100, 2);
                                    ETaxable = Taxable;
                                    TtlTax += ETax;
                                }
                                break;

                            //Specific Counter
                            case 3:

                                if (CallForm == "11-2" && SrvCntr == -1)
                                {
                                    if (lmt1 < Taxable)
                                    {
                                        ETax = MBNumber.Rnd_Num(lmt1 * txr1 / 100, 2);
                                        ETaxable = lmt1;
                                        TtlTax += ETax;
                                    }
                                    else
                                    {
                                        ETax = MBNumber.Rnd_Num(Taxable * txr1 / 100, 2);
                                        ETaxable = Taxable;
                                        TtlTax += ETax;
                                    }
                                }
                                else
                                {
                                    //Fixed due to Revenue type of Service as oppose to the detail on the service maint screen
                                    ETax = MBNumber.Rnd_Num(Taxable * txr1 / 100, 2);
                                    ETaxable = Taxable;
                                    TtlTax += ETax;
                                }
                                break;

                            //Budgeted value of Location
                            case 4:

                                if (CallForm == "11-2")
                                {
                                    SqlSrt = "Select taxabl From srvinv where clnnum = " + Clnt.ToString() + " and taxdst = " + TxDst.ToString() + " and locnum = " + SrvLc.ToString() + " and status < 5";
                                    RowData srvinvResult = mbAPIGlobal.GetController().Session.Connection.ReadData(SqlSrt, true, false);

                                    List<string> retLst = srvinvResult.GetFieldData();

                                    foreach (string searchResult in retLst)
                                    {
                                        acrinv = MBString.ConvertToStringArray(searchResult);
                                        TtlLoc += MBString.Str_Num_Val(acrinv[1]);
                                    }
                                    CalcSubjectSalesTax(TtlJob, TtlLoc, TtlCln, lmt1, Taxable, ref ETax, txr1, ref ETaxable, ref TtlTax);
                                }
                                else
                                {
                                    //Fixed due to Revenue type of Service as oppose to the detail on the service maint screen
                                    ETax = MBNumber.Rnd_Num(Taxable * txr1 / 100, 2);
                                    ETaxable = Taxable;
                                    TtlTax += ETax;
                                }
                                break;

                            //Budgeted value of Client
                            case 5:

                                if (Clnt == 0)
                                {
                                    Clnt = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "clnnum", Job.ToString(), "recnum"));
                                }

                                SqlCol = "actrec.recnum";

                                SqlSrt = "Select " + SqlCol + " From actrec where clnnum = " + Clnt.ToString();

                                TmpAry = new string[2];

                                RowData actrecResult = mbAPIGlobal.GetController().Session.Connection.ReadData(SqlSrt, true, false);

                                if (actrecResult.Count() > 0)
                                {
                                    List<string> retLst = actrecResult.GetFieldData();

                                    foreach (string searchResult in retLst)
                                    {
                                        TmpAry = MBString.ConvertToStringArray(searchResult);

                                        SrtCol = "acrinv.taxabl";

                                        SqlSrt = "Select " + SrtCol + " From acrinv where jobnum = " + MBString.Str_Num_Val(TmpAry[1]).ToString() + " and status <> 5 and taxdst = " + TxDst.ToString() + " and actper = " + PrdSet.ToString() + " And postyr = " + postingYear.ToString();

                                        acrinv = new string[2];

                                        RowData acrinvResult = DatabaseConnection.singleton.Database.ReadData(SqlSrt, true);
                                        List<string> retLst2 = acrinvResult.GetFieldData();

                                        foreach (string searchResult2 in retLst2)
                                        {
                                            acrinv = MBString.ConvertToStringArray(searchResult2);
                                            TtlCln = TtlCln + MBString.Str_Num_Val(acrinv[1]);
                                        }
                                    }
                                }

                                SqlSrt = "Select taxabl From srvinv where clnnum = " + Clnt.ToString() + " and taxdst = " + TxDst.ToString() + " and status < 5 and actper = " + PrdSet.ToString() + " And postyr = " + postingYear.ToString();

                                RowData srvinvResult2 = mbAPIGlobal.GetController().Session.Connection.ReadData(SqlSrt, true, false);

                                List<string> retLst3 = srvinvResult2.GetFieldData();

                                foreach (string searchResult in retLst3)
                                {
                                    TmpAry = MBString.ConvertToStringArray(searchResult);
                                    TtlCln += MBString.Str_Num_Val(TmpAry[1]);
                                }
                                CalcSubjectSalesTax(TtlJob, TtlLoc, TtlCln, lmt1, Taxable, ref ETax, txr1, ref ETaxable, ref TtlTax);
                                break;
                        }
                        TaxDtl = TaxDtl + StxEty + " - " + e + "\t" + MBString.Str_Fmt_Cur(ETaxable).Trim() + "\t" + txr1.ToString("##0.0000").Trim() + "\t" + MBString.Str_Fmt_Cur(ETax).Trim() + "\r";
                    }
                }
                s1Ey = TtlTax;
            }

            return s1Ey;
        }

        /// <summary> Calculate sales tax at the Entity Level and hit Paymaster limits </summary>
        /// <param name="TtlJob"> </param>
        /// <param name="TtlLoc"> </param>
        /// <param name="TtlCln"> </param>
        /// <param name="lmt1"> </param>
        /// <param name="Taxable"> </param>
        private void CalcSubjectSalesTax(decimal TtlJob, decimal TtlLoc, decimal TtlCln, decimal lmt1, decimal Taxable, ref decimal ETax, decimal txr1, ref decimal ETaxable, ref decimal TtlTax)
        {
            decimal avl = 0;
            decimal ttlVal = TtlJob + TtlLoc + TtlCln;

            avl = lmt1 - ttlVal;

            if (avl < 0)
            {
                avl = 0;
            }

            if (avl < Taxable)
            {
                ETaxable = avl;
            }
            else
            {
                ETaxable = Taxable;
            }

            ETax = MBNumber.Rnd_Num(ETaxable * txr1 / 100, 2);

            TtlTax = TtlTax + ETax;
        }

        #endregion Sales Tax

        /// <summary> Function to create Ledger Debit and Credit postings. </summary>
        /// <param name="LinDsc"> linear array containing relevant descriptions. </param>
        /// <param name="LgrAct"> linear array containing relevant Account numbers. </param>
        /// <param name="LgrSub"> linear array containing relevant Sub Account numbers. </param>
        /// <param name="LgrDbt"> linear array containing relevant Debit amounts. </param>
        /// <param name="LgrCrd"> linear array containing relevant Credit amounts. </param>
        /// <param name="LgrGrd"> contains the posting lines as delimited data strings used by the user interfaces. </param>
        public bool Lgr_Con_Act_Ex(string[] LinDsc, decimal[] LgrAct, decimal[] LgrSub, decimal[] LgrDbt, decimal[] LgrCrd, ref string LgrGrd)
        {
            for (int acNdx = 1; acNdx <= LgrAct.GetUpperBound(0); acNdx++)
            {
                if (LgrDbt[acNdx] == LgrCrd[acNdx])
                {
                    LgrDbt[acNdx] = 0;
                    LgrCrd[acNdx] = 0;
                }

                if (LgrDbt[acNdx] >= LgrCrd[acNdx])
                {
                    LgrDbt[acNdx] = LgrDbt[acNdx] - LgrCrd[acNdx];
                    LgrCrd[acNdx] = 0;

                    if (LgrDbt[acNdx] < 0)
                    {
                        LgrCrd[acNdx] = System.Math.Abs(LgrDbt[acNdx]);
                        LgrDbt[acNdx] = 0;
                    }
                }

                if (LgrCrd[acNdx] >= LgrDbt[acNdx])
                {
                    LgrCrd[acNdx] = LgrCrd[acNdx] - LgrDbt[acNdx];
                    LgrDbt[acNdx] = 0;
                    if (LgrCrd[acNdx] < 0)
                    {
                        LgrDbt[acNdx] = System.Math.Abs(LgrCrd[acNdx]);
                        LgrCrd[acNdx] = 0;
                    }
                }
            }

            for (int acNdx = 1; acNdx <= LgrAct.GetUpperBound(0); acNdx++)
            {
                if (LgrDbt[acNdx] > 0)
                {
                    LgrGrd = LgrGrd + LinDsc[acNdx] + "\t" + LgrAct[acNdx] + "\t" + LgrSub[acNdx] + "\t" + LgrDbt[acNdx] + "\t\t\r";
                }
            }

            for (int acNdx = 1; acNdx <= LgrAct.GetUpperBound(0); acNdx++)
            {
                if (LgrCrd[acNdx] > 0)
                {
                    LgrGrd = LgrGrd + LinDsc[acNdx] + "\t" + LgrAct[acNdx] + "\t" + LgrSub[acNdx] + "\t\t" + LgrCrd[acNdx] + "\t\r";
                }
            }

            return false;
        }

        /// <summary> Function to verify necessary account numbers are in use. </summary>
        /// <param name="Opr"> </param>
        /// <param name="Act"> The account that needs to be verified </param>
        /// <param name="Sba"> The sub account that must contain the account </param>
        /// <param name="Lnm"> The line number in the object to display a possible error message </param>
        public int Lgr_Vfy_Act_Ex(int Opr, decimal Act, decimal Sba, int Lnm, out string errorMessage)
        {
            return BusinessLogic.GL.Lgr_Vfy_Act(mbAPIGlobal.GetController().Session.Connection,
                                                LgrDed,
                                                Opr,
                                                Act,
                                                Sba,
                                                Lnm,
                                                true,
                                                out errorMessage);
        }

        #endregion Methods
    }
}
