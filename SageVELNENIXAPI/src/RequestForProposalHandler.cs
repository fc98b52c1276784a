using System;
using Sage.VELNENIX.StringUtilities;
using MControls;

namespace Sage.VELNENIX.API
{
	// Object state handler for Request for Proposal.
	internal class RequestForProposalHandler : Sage.VELNENIX.API.MBObjStateHandler
	{
		private mbAPIDataHandler baseDH;
		private Sage.VELNENIX.API.MBObjStateHandler defHandler;
		public void setbase(Sage.VELNENIX.API.mbAPIDataHandler dh)
		{
			if (baseDH == null)
			{
				baseDH = dh;
			}
		}
		public void setdef(Sage.VELNENIX.API.MBObjStateHandler def)
		{
			if (defHandler == null)
			{
				defHandler = def;
			}
		}
		public int calculateFields(string verb, Sage.VELNENIX.API.mbAPIErrorHandler errHandler)
		{
			// Get the base data object of the main agent.
			mbAPIDataHandler dh2 = baseDH;
			int ec = 0;

			// The default recordset in the agent is the reqprp table, NOT the header table, and this is not good for
			// operations that need to address data in both reqprp and rqprln tables.  To simplify things the
			// rqprln transaction table is located directly here.
			int t_line = dh2.findLineTable("rqprln");
			if (t_line < 0)
			{
				ec = 10000;
				errHandler.SetError(ec, "Request for Proposal line (rqprln) table not found");
				return ec;
			}

			// VARIABLE DECLARATIONS
			decimal lineSubtotal = 0;		// Subtotal for current line
			decimal taxableSubtotal = 0;	// Running total taxable subtotal for all lines

			int taxType = 0;    // disregarded tax type for Lgr_Clc_Stx( ) call
			decimal taxRate = 0;   // disregarded tax rate for Lgr_Clc_Stx( ) call
			decimal cleanAmount = 0;   // disregarded tax correction amount for Lgr_Clc_Stx( ) call

			decimal slstax = 0;
			int taxDist = (int)Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("reqprp.taxdst"));

			// TAX PART 1:
			// Process per-line tax (if available).  This must be done first as we need to reference tax fields in other places:

			for (int r_line = 1; r_line <= dh2.get_LinesRowCount(t_line); r_line++)
			{
				dh2.CurrentLine = r_line;
				// Do only for non-deleted lines
				if (!dh2.isRowDeleted(t_line, r_line))
				{
					decimal unitamt = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("rqprln.linqty"));
					decimal uprice = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("rqprln.linprc"));

					lineSubtotal = unitamt * uprice;
					if (System.Math.Abs(lineSubtotal) > 0.004M)
					{
						dh2.PutValue("rqprln.extttl", Sage.VELNENIX.StringUtilities.MBString.Str_Fmt_Cur(lineSubtotal));

						if (taxDist > 0)
						{
							string tax_flag = dh2.GetValue("rqprln.taxabl").ToUpper();
                            bool tax_this_line = false;

							if (tax_flag.Length == 0)
							{
								if ((verb == "Mod") || (verb == "Add"))
								{
									dh2.PutValue("rqprln.taxabl", "Y"); // Default it to Taxable

									tax_this_line = true;
								}
							}
							else if (tax_flag == "Y")
							{ tax_this_line = true; }

							if (tax_this_line)
							{
								taxableSubtotal = taxableSubtotal + lineSubtotal;
							}
						}
					}
					else
					{
						dh2.PutValue("rqprln.extttl", "");
					}
				}
			}



			// Bypass all calculations if connecting to a Pro/Premium company
			if (Mod_Gate.GetProductEdition() == ProductEdition.BaseLine)
			{
				// Calculate subtotal, taxes, and total.
				dh2.PutValue("reqprp.subttl", Sage.VELNENIX.StringUtilities.MBString.Str_Fmt_Cur(dh2.GetColumnTotal("rqprln.extttl")));
				if (taxDist > 0)
				{
					slstax = mbGlobals.Lgr_Clc_Stx(taxableSubtotal, Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("reqprp.jobnum")), Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("reqprp.taxdst")), "", taxType, taxRate, cleanAmount, mbGlobals.CmpPer(), mbGlobals.CurrentFiscalYear());
					dh2.PutValue("reqprp.slstax", Sage.VELNENIX.StringUtilities.MBString.Str_Fmt_Cur(slstax));
				}
			}

			// Update total after calculation - if this is done up with the taxes it isn't accurate as it
			// will be calculated before the slstax is calculated by Lgr_Clc_Stx()
            decimal subtotal = Sage.VELNENIX.StringUtilities.MBString.Str_Num_Val(dh2.GetValue("reqprp.subttl"));
			dh2.PutValue("reqprp.reqttl", Sage.VELNENIX.StringUtilities.MBString.Str_Fmt_Cur(slstax + subtotal));

			return 0;
		}
		public int validateObj(string strVerb, Sage.VELNENIX.API.mbAPIErrorHandler eh)
		{
			// Perform all validations using default handler.
			return defHandler.validateObj(strVerb, eh);
		}
		public int validateFields(string strVerb, Sage.VELNENIX.API.mbAPIErrorHandler eh)
		{
			// Perform all validations using default handler.
			return defHandler.validateFields(strVerb, eh);

		}
		public bool publishData()
		{
			return false;
		}

        static RequestForProposalHandler()
        { var g = new mbAPIGlobal(); }
	}
}
