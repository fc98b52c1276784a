/*
 * Implements the accounts-receivable invoice verbs by plugging extra rules into a default handler
 * and a data handler that are supplied through setbase and setdef. calculateFields walks the
 * invoice lines, fills extended prices, and writes edition-specific totals to the header: sales
 * tax, discount and retention for the US, or holdback and GST/PST/HST for Canada. It then checks
 * signs, posting accounts and any referenced invoice. validateObj and validateFields run the
 * default handler's checks together with status, period, job and line-account checks. postTrans
 * turns the lines into one ledger header and a tab-separated grid of ledger lines, and postCalcs
 * stores tax detail rows and applies a referenced credit invoice within the same transaction.
 */
using System;
using System.Collections.Generic;
using Sage.S100C.SQL;
using Sage.VELNENIX.BusinessLogic;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;

namespace Sage.VELNENIX.API
{
	/// <summary>
	/// Wraps a default MBObjStateHandler: validateObj defers to it first, and validateFields
	/// returns its result once this class's own line checks have passed.
	/// </summary>
	internal class ARInvoiceHandler : MBObjStateHandler, GLObjStateHandler
	{
		/// <summary>
		/// Returned, and passed to eh.SetError, by every business-rule failure in this class.
		/// </summary>
		private const short ValidationErrorNumber = 14201;
		/// <summary>
		/// Used only when acrinv.status falls outside 1..3 in validateObj; the field name is passed
		/// as the error text.
		/// </summary>
		private const short StatusErrorNumber = 14050;

		/// <summary>
		/// Runs once before the type is first used; the new mbAPIGlobal instance is not stored.
		/// </summary>
		static ARInvoiceHandler()
		{
			new mbAPIGlobal();
		}
		// API Fields ref for convenience
		private readonly mbAPIFieldLibrary mFldLib = mbAPIGlobal.GetFldLib();

		// The base data handler contains all the functionality we need to set and retrieve values.
		private mbAPIDataHandler baseDH;
		// The default handler is the handler that performs default verb behavior.  We
		// both depend on it and extend it.
		private MBObjStateHandler defHandler;
		/// <summary>
		/// Only the first call takes effect, and later calls are ignored. Every verb method
		/// dereferences baseDH, so this must be called before any of them.
		/// </summary>
		public void setbase(mbAPIDataHandler dh)
		{
			if (baseDH == null)
				baseDH = dh;
		}
		/// <summary>
		/// Only the first handler passed in is kept. validateObj and validateFields call it without
		/// a null check, so it must be set before validation runs.
		/// </summary>
		public void setdef(MBObjStateHandler def)
		{
			if (defHandler == null)
				defHandler = def;
		}
		/// <summary>
		/// Returns 0 on success, or ValidationErrorNumber after setting eh. Header fields are
		/// written before the checks that follow, so a failed check still leaves the recalculated
		/// totals in baseDH.
		/// </summary>
		public int calculateFields(string verb, mbAPIErrorHandler eh)
		{
			var rslt = 0;
			var sKey = string.Empty;
			decimal _Wci = 0;
			decimal _cstRet = 0;
			decimal _Gvc = 0;
			decimal _rmgCstTtl = 0m;
			decimal _rmgCstNtx = 0;
			decimal _Liv = 0;
			decimal _lnCstTtl = 0;
			var _verr = 0;
			decimal _taxnum = 0m;
			var _jobtaxnum = 0m;
			var _sqlstr = string.Empty;
			var _subact = 0;
			var _subidx = string.Empty;
			decimal _gstRte = 0m;
			decimal _gstAmt = 0m;
			decimal _pstRte = 0m;
			decimal _hstRte = 0m;
			decimal _invSubTtl = 0m;
			decimal _invHldTtl = 0m;
			decimal _invGstSubTtl = 0m;
			decimal _invGstAmtTtl = 0m;
			decimal _invPstSubTtl = 0m;
			decimal _invPstAmtTtl = 0m;
			decimal _invHstSubTtl = 0m;
			decimal _invHstAmtTtl = 0m;
			var isPstCompounded = false;	// this flag is only used for Canada

			var bjh = baseDH;

			// AR Invoices post to JobNum (recnum) in ActRec, but Jobs (JobRec) are
			// tied via the Job Number (jobnum)
			var _jobno = MBString.Str_Num_Val(baseDH.GetValue("acrinv.jobnum")); // we know this will be Job Number (jobnum)
			var _jobnoAsString = _jobno.ToString();
			// The discount percent comes from the customer record whose recnum equals the
			// invoice's jobnum; zero means the existing acrinv.dscavl is kept later on.
			var discountRate = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "dsccnt", _jobnoAsString, "recnum")); // We know recnum is actrec

			// Retainage percent will default from the job phase if it is provided (which it probably is).
			// If the phase retainage percent is zero (not provided), then we should default to the customer
			// record retainage percent.
			decimal retentionRate = 0;
			// Canada needs the job's tax rates before the line loop, because every line's tax is
			// computed from them. The US needs only the retention percent.
			if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// Get the job's tax rates, taking exemptions into account
				SetCanadaTaxRatesFromJob(_jobno, out _gstRte, out _pstRte, out _hstRte, out isPstCompounded);
			}
			else if (Mod_Gate.GetProductEdition() == ProductEdition.US)
			{
				// A phase counts as given only when acrinv.phsnum parses to a positive number; a
				// blank or zero phase goes straight to the customer percent.
				if (MBString.Str_Num_Val(bjh.GetValue("acrinv.phsnum")) > 0)
				{
					sKey = bjh.GetValue("acrinv.phsnum");
					var filters = new Dictionary<string, string>();
					filters.Add("phsnum", sKey);
					filters.Add("recnum", _jobnoAsString);

					// The phase row is matched on both the phase number and the job recnum, so the
					// same phase number on another job does not match.
					retentionRate = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "jobphs", "retain", filters));
					if (retentionRate == 0)
						retentionRate = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "retain", _jobno.ToString(), "recnum"));		// We know recnum is in actrec
				}
				else
				{
					//customer record retainage percent.
					retentionRate = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "retain", _jobnoAsString, "recnum")); // We know recnum is actrec
				}
			}
			// Lines are numbered from 1, and each pass sets CurrentLine so that the unqualified
			// arivln field reads and writes act on that row.
			for (var i = 1; i <= bjh.getLinesRowCount("arivln"); i++)
			{
				bjh.CurrentLine = i;
				if (bjh.GetValue("arivln.linqty").Length == 0 && bjh.GetValue("arivln.linprc").Length > 0)
				{
					// Default qty to 1 if a price has been set but quantity is empty
					bjh.PutValue("arivln.linqty", "1.0000");
				}
				// Example: a quantity of 2 and a price of 10.50 give 21.00. A result of 0.004 or
				// less in size is written as blank rather than 0.00.
				_Wci = MBString.Str_Num_Val(bjh.GetValue("arivln.linqty")) * MBString.Str_Num_Val(bjh.GetValue("arivln.linprc"));
				if (Math.Abs(_Wci) > .004m)
					bjh.PutValue("arivln.extprc", MBString.Str_Fmt_Cur(_Wci));
				else
					bjh.PutValue("arivln.extprc", "");
				// The sum of extended prices is kept for every edition. For the US it later has
				// sales tax added. For Canada it stays the pre-tax sum and is used only by the
				// zero-amount check and the referenced-invoice query.
				_rmgCstTtl = _rmgCstTtl + MBString.Str_Num_Val(bjh.GetValue("arivln.extprc"));
				if (Mod_Gate.GetProductEdition() == ProductEdition.US)
				{
					// Lines whose taxabl starts with Y add to _rmgCstNtx; all other lines add to
					// _lnCstTtl, which is written to acrinv.nontax.
					if (bjh.GetValue("arivln.taxabl").StartsWith("Y"))
					{
						_rmgCstNtx = _rmgCstNtx + MBString.Str_Num_Val(bjh.GetValue("arivln.extprc"));
					}
					else
					{
						_lnCstTtl = _lnCstTtl + MBString.Str_Num_Val(bjh.GetValue("arivln.extprc"));
					}
				}
				else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
				{
					// Holdback must run first: it writes arivln.bllamt, and the sales tax
					// calculation reads that value as its taxable base.
					CalculateCanadaHoldbackForGridRow(bjh, _gstRte, _pstRte, _hstRte, isPstCompounded);
					CalculateCanadaSalesTaxForGridRow(bjh, _gstRte, _pstRte, _hstRte, isPstCompounded);
					var invSubTtl = MBString.Str_Num_Val(bjh.GetValue("arivln.extprc"));
					var invHldTtl = MBString.Str_Num_Val(bjh.GetValue("arivln.hldamt"));
					// Each tax's subject total uses the line amount net of holdback. Example: an
					// extended price of 1000 with 100 holdback adds 900 to every tax the line is
					// subject to.
					var invLineNet = invSubTtl - invHldTtl;
					_invSubTtl += invSubTtl;
					_invHldTtl += invHldTtl;
					if (bjh.GetValue("arivln.gstsbj").ToUpper() == "Y")
						_invGstSubTtl += invLineNet;
					_invGstAmtTtl += MBString.Str_Num_Val(bjh.GetValue("arivln.gstamt"));
					if (bjh.GetValue("arivln.pstsbj").ToUpper() == "Y")
					{
						_invPstSubTtl += invLineNet;
						// GST is summed only for PST-subject lines, so that compounded PST can
						// report GST as part of its subject amount at the header.
						_gstAmt += MBString.Str_Num_Val(bjh.GetValue("arivln.gstamt"));
					}
					_invPstAmtTtl += MBString.Str_Num_Val(bjh.GetValue("arivln.pstamt"));
					if (bjh.GetValue("arivln.hstsbj").ToUpper() == "Y")
						_invHstSubTtl += invLineNet;
					_invHstAmtTtl += MBString.Str_Num_Val(bjh.GetValue("arivln.hstamt"));
				}
			}
			if (discountRate != 0)
			{
				// Example: a 2 percent discount on line totals of 1000 gives 20. The base is the
				// pre-tax sum, because sales tax is added afterwards.
				_Gvc = _rmgCstTtl * discountRate / 100;
			}
			else
			{
				_Gvc = MBString.Str_Num_Val(bjh.GetValue("acrinv.dscavl"));
			}
			_cstRet = 0;
			if (Mod_Gate.GetProductEdition() == ProductEdition.US)
			{
				// The return value is written to acrinv.slstax and added to the invoice total. It
				// is computed only from the taxable-line total and the numeric value of
				// acrinv.taxdst.
				_cstRet = mbGlobals.Lgr_Clc_Stx(_rmgCstNtx, _jobno, MBString.Str_Num_Val(bjh.GetValue("acrinv.taxdst")), "3-2", _verr, _taxnum, _jobtaxnum, mbGlobals.CmpPer(), mbGlobals.CurrentFiscalYear());
				if (retentionRate != 0)
				{
					// Formatting as currency and parsing back rounds the result. Example: 10
					// percent of 1234.567 gives 123.46.
					_Liv = MBString.Str_Num_Val(MBString.Str_Fmt_Cur(_rmgCstTtl * retentionRate / 100));
				}
				else
				{
					_Liv = MBString.Str_Num_Val(bjh.GetValue("acrinv.retain"));
				}
				_rmgCstTtl = _rmgCstTtl + _cstRet;
				var _amtd = _rmgCstTtl - _Liv;
				var _sttr = bjh.GetValue("acrinv.status");
				// Status 4 puts the whole total into the paid fields and clears the discount, date
				// and balance fields. Every other status leaves the paid fields blank and fills in
				// the balance and the net after retention.
				if (_sttr == "4")
				{
					bjh.PutValue("acrinv.amtpad", MBString.Str_Fmt_Cur(_rmgCstTtl));
					bjh.PutValue("acrinv.ttlpad", MBString.Str_Fmt_Cur(_rmgCstTtl));
					bjh.PutValue("acrinv.dscavl", "");
					bjh.PutValue("acrinv.invdte", "");
					bjh.PutValue("acrinv.invbal", "");
					bjh.PutValue("acrinv.invnet", "");
				}
				else
				{
					bjh.PutValue("acrinv.amtpad", "");
					bjh.PutValue("acrinv.ttlpad", "");
					bjh.PutValue("acrinv.dscavl", MBString.Str_Fmt_Num(_Gvc));
					bjh.PutValue("acrinv.retain", MBString.Str_Fmt_Num(_Liv));
					bjh.PutValue("acrinv.invbal", MBString.Str_Fmt_Cur(_rmgCstTtl));
					bjh.PutValue("acrinv.invnet", MBString.Str_Fmt_Cur(_amtd));
				}
				bjh.PutValue("acrinv.invttl", MBString.Str_Fmt_Cur(_rmgCstTtl));
				bjh.PutValue("acrinv.dsctkn", "");
				bjh.PutValue("acrinv.nontax", MBString.Str_Fmt_Num(_lnCstTtl));
				bjh.PutValue("acrinv.taxabl", MBString.Str_Fmt_Num(_rmgCstNtx));
				bjh.PutValue("acrinv.slstax", MBString.Str_Fmt_Num(_cstRet));
			}
			else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// Line tax amounts are stored with four decimals, so the totals are rounded here
				// to cents, with halves rounded away from zero. Example: 12.345 becomes 12.35.
				_invPstAmtTtl = System.Math.Round(_invPstAmtTtl, 2, MidpointRounding.AwayFromZero);
				_invHstAmtTtl = System.Math.Round(_invHstAmtTtl, 2, MidpointRounding.AwayFromZero);
				_invGstAmtTtl = System.Math.Round(_invGstAmtTtl, 2, MidpointRounding.AwayFromZero);

				var status = bjh.GetValue("acrinv.status");
				if (status == "4")
				{
					bjh.PutValue("acrinv.dscavl", "");
					bjh.PutValue("acrinv.invbal", "");
					bjh.PutValue("acrinv.invnet", "");
					// For Canada the invoice total is the extended prices less holdback plus the
					// three taxes, and the same value is written to the paid, balance or total
					// fields.
					bjh.PutValue("acrinv.amtpad", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl + _invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
					bjh.PutValue("acrinv.ttlpad", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl + _invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
				}
				else
				{
					bjh.PutValue("acrinv.dscavl", MBString.Str_Fmt_Num(_Gvc));
					bjh.PutValue("acrinv.invbal", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl + _invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
					bjh.PutValue("acrinv.invnet", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl + _invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
					bjh.PutValue("acrinv.amtpad", "");
					bjh.PutValue("acrinv.ttlpad", "");
				}
				bjh.PutValue("acrinv.subttl", MBString.Str_Fmt_Cur(_invSubTtl));
				bjh.PutValue("acrinv.hldamt", MBString.Str_Fmt_Cur(_invHldTtl));
				bjh.PutValue("acrinv.hldbll", "");
				bjh.PutValue("acrinv.hldrem", MBString.Str_Fmt_Cur(_invHldTtl));
				bjh.PutValue("acrinv.gstsbj", MBString.Str_Fmt_Cur(_invGstSubTtl));
				bjh.PutValue("acrinv.gstamt", MBString.Str_Fmt_Cur(_invGstAmtTtl));
				// When PST compounds on GST, the reported PST subject amount includes the GST on
				// PST-subject lines. Example: a net of 900 with 45 GST gives 945.
				if (isPstCompounded)
					bjh.PutValue("acrinv.pstsbj", MBString.Str_Fmt_Cur(_invPstSubTtl + _gstAmt));
				else
					bjh.PutValue("acrinv.pstsbj", MBString.Str_Fmt_Cur(_invPstSubTtl));
				bjh.PutValue("acrinv.pstamt", MBString.Str_Fmt_Cur(_invPstAmtTtl));
				bjh.PutValue("acrinv.hstsbj", MBString.Str_Fmt_Cur(_invHstSubTtl));
				bjh.PutValue("acrinv.hstamt", MBString.Str_Fmt_Cur(_invHstAmtTtl));
				bjh.PutValue("acrinv.invamt", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl));
				bjh.PutValue("acrinv.slstax", MBString.Str_Fmt_Cur(_invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
				bjh.PutValue("acrinv.invttl", MBString.Str_Fmt_Cur(_invSubTtl - _invHldTtl + _invPstAmtTtl + _invGstAmtTtl + _invHstAmtTtl));
				bjh.PutValue("acrinv.dsctkn", "");
			}
			// postTrans reads acrinv.actper back to choose the posting period, so this value
			// determines where the ledger entry lands.
			bjh.PutValue("acrinv.actper", mbGlobals.CmpPer().ToString());
			bjh.PutValue("acrinv.postyr", mbGlobals.CurrentFiscalYear().ToString());
			if (Mod_Gate.GetProductEdition() == ProductEdition.US)
			{
				// For the US, discount and retention must have the same sign as the total after
				// tax, and a zero total skips both sign checks.
				if (_rmgCstTtl > 0)
				{
					if ((_Gvc < 0) || (_Liv < 0))
					{
						eh.SetError(ValidationErrorNumber, "discount or retention inconsistent with invoice balance");
						return ValidationErrorNumber;
					}
				}
				if (_rmgCstTtl < 0)
				{
					if ((_Gvc > 0) || (_Liv > 0))
					{
						eh.SetError(ValidationErrorNumber, "discount or retention inconsistent with invoice balance");
						return ValidationErrorNumber;
					}
				}
				// Example: a total of 1000 with a discount of 20 and retention of 100 gives 120,
				// which passes; 600 plus 500 would fail.
				var _rmgRetDscInv = Math.Abs(_Gvc + _Liv);
				if (_rmgRetDscInv > Math.Abs(_rmgCstTtl))
				{
					eh.SetError(ValidationErrorNumber, "Discount + Retention is larger than invoice Balance");
					return ValidationErrorNumber;
				}
				// The account from LgrDed(8) receives the sales tax line in postTrans, so it is
				// checked only when there is tax to post.
				if (Math.Abs(_cstRet) > 0)
				{
					// what is the posting account?
					if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "lgract", mbGlobals.LgrDed(8).ToString(), "recnum"))
					{
						eh.SetError(ValidationErrorNumber, "Posting account " + mbGlobals.LgrDed(8).ToString() + " is designated in Ledger Setup but not found in the chart of accounts.");
						return ValidationErrorNumber;
					}
					// Is the subaccount required?
					_subact = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgract", "subact", mbGlobals.LgrDed(8).ToString(), "recnum"));
					// A nonzero subact on the account means a subaccount is required. That
					// subaccount is the numeric value of acrinv.taxdst, and it must exist under
					// that control account.
					if (_subact != 0)
					{
						// SUbact required, Check for the existence of the sub account
						_subidx = MBString.Str_Num_Val(bjh.GetValue("acrinv.taxdst")).ToString();
						var param = new Dictionary<string, string>();
						param.Add("recnum", _subidx);
						param.Add("ctract", mbGlobals.LgrDed(8).ToString());
						if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "lgrsub", param))
						{
							eh.SetError(ValidationErrorNumber, "Sales Tax Subaccount " + _subidx.Trim() + " does not exist for controlling account " + mbGlobals.LgrDed(8).ToString() + ".");
							return ValidationErrorNumber;
						}
					}
				}
			}
			else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// For Canada the sign checks use the balance just written. For status 4 that field
				// was cleared, so it reads as zero and every nonzero discount fails the size
				// check.
				var invoiceAmount = MBString.Str_Num_Val(bjh.GetValue("acrinv.invbal"));
				var dscavl = MBString.Str_Num_Val(bjh.GetValue("acrinv.dscavl"));
				if (invoiceAmount > 0 && dscavl < 0)
				{
					eh.SetError(ValidationErrorNumber, "Invalid Discount Available amount.");
					return ValidationErrorNumber;
				}
				if (invoiceAmount < 0 && dscavl > 0)
				{
					eh.SetError(ValidationErrorNumber, "Invalid Discount Available amount.");
					return ValidationErrorNumber;
				}
				if (Math.Abs(dscavl) > Math.Abs(invoiceAmount))
				{
					eh.SetError(ValidationErrorNumber, "Discount Available is larger than invoice Balance.");
					return ValidationErrorNumber;
				}
				// The lgrset ar_hld account is the one postTrans uses for the holdback ledger
				// line, so it is verified whenever the header holdback is nonzero.
				var _hldAmt = MBString.Str_Num_Val(bjh.GetValue("acrinv.hldamt"));
				if (_hldAmt != 0)
				{
					var acctNum = MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgrset", "ar_hld", "", ""));
					string errorMsg = string.Empty;
					if (!Sage.VELNENIX.BusinessLogic.GL.VerifyPostingAccount(mbAPIGlobal.GetController().Session.Connection, acctNum, 0, "Holdback Due", "holdback amount", true, out errorMsg))
					{
						eh.SetError(ValidationErrorNumber, errorMsg);
						return ValidationErrorNumber;
					}
				}
				// The PST and GST control accounts are looked up by the customer's province
				// abbreviation. Non-Canadian addresses skip these checks, and postTrans then
				// writes no tax lines.
				var stateStr = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "state_", _jobnoAsString, "recnum"); // we know recnum is in actrec
				if (MBString.IsCanadaAddress(stateStr))
				{
					decimal _pstAcctNum = 0m;
					decimal _gstAcctNum = 0m;
					// Both account numbers come back in one tab-separated string, PST first. An
					// empty result leaves both at zero, and they are verified as such.
					var taxInfo = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "ca_tax", "ptclac,gtclac", stateStr.ToUpper(), "prvabr");
					if (taxInfo.Length > 0)
					{
						_pstAcctNum = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref taxInfo, "\t"));
						_gstAcctNum = MBString.Str_Num_Val(taxInfo);
					}
					// HST is posted to the same account as GST, so the GST account must be valid
					// when either amount is nonzero.
					var gstAmt = MBString.Str_Num_Val(bjh.GetValue("acrinv.gstamt")) + MBString.Str_Num_Val(bjh.GetValue("acrinv.hstamt"));
					if (_invPstAmtTtl != 0)
					{
						var errorMsg = string.Empty;
						if (!Sage.VELNENIX.BusinessLogic.GL.VerifyCanadaSalesTaxPostingAccount(mbAPIGlobal.GetController().Session.Connection, stateStr, _pstAcctNum, Sage.VELNENIX.BusinessLogic.GL.CanadaSalesTaxPostingAccountType.PST, false, true, out errorMsg))
						{
							eh.SetError(ValidationErrorNumber, errorMsg);
							return ValidationErrorNumber;
						}
					}
					if (gstAmt != 0)
					{
						var errorMsg = string.Empty;
						if (!Sage.VELNENIX.BusinessLogic.GL.VerifyCanadaSalesTaxPostingAccount(mbAPIGlobal.GetController().Session.Connection, stateStr, _gstAcctNum, Sage.VELNENIX.BusinessLogic.GL.CanadaSalesTaxPostingAccountType.GST, false, true, out errorMsg))
						{
							eh.SetError(ValidationErrorNumber, errorMsg);
							return ValidationErrorNumber;
						}
					}
				}

			}
			// Applies to both editions and runs after the edition checks, so a zero invoice
			// reports the first failing edition check instead.
			if (Math.Abs(_rmgCstTtl) == 0)
			{
				eh.SetError(ValidationErrorNumber, "Invoice has no amount");
				return ValidationErrorNumber;
			}
			var _irf = baseDH.GetValue("acrinv.refnum");
			mbAPIResultset _r = null;
			if (_irf.Length > 0)
			{
				// See if it is a valid credit
				_irf = MBString.Str_Pad_Wrd(_irf.ToUpper(), 20);
				// The reference is upper-cased and padded to 20 characters to match the stored
				// invoice number, and single quotes are doubled inside the SQL literal. Only
				// invoices on the same job with a status below 4 can match.
				_sqlstr = "Select recnum From AcrInv Where JobNum = " + _jobno.ToString() + " And UCase$(InvNum) = '" + _irf.Replace("'", "''") + " ' And Status < 4";
				if (_rmgCstTtl > 0)
				{
					// The referenced invoice must carry the opposite sign and cover this amount.
					// Example: a total of 100 requires a balance below -99.9999, and a total of
					// -100 requires a balance above 99.9999.
					_sqlstr = _sqlstr + " And InvBal < " + (-(_rmgCstTtl) + 0.0001m).ToString();
				}
				else
				{
					_sqlstr = _sqlstr + " And InvBal > " + (-(_rmgCstTtl) - 0.0001m).ToString();
				}
				_r = new mbAPIResultset();
				_r.openSQL(_sqlstr);
				if (_r.RowCount < 1)
				{
					eh.SetError(ValidationErrorNumber, "Invalid Referenced Invoice");
					rslt = ValidationErrorNumber;
					_r = null;
					return rslt;
				}
				_r = null;
			}
			return 0;
		}
		/// <summary>
		/// Each check returns at the first failure; the default handler's result is checked first
		/// and stops validation if it is nonzero.
		/// </summary>
		public int validateObj(string strVerb, mbAPIErrorHandler eh)
		{
			var rslt = defHandler.validateObj(strVerb, eh);
			if (rslt != 0)
				return rslt;

			// Only status 1, 2 or 3 is accepted. A blank or non-numeric status parses to 0 and is
			// rejected.
			var _typ = (int)MBString.Str_Num_Val(baseDH.GetValue("acrinv.status"));
			if (_typ < 1 || _typ > 3)
			{
				eh.SetError(StatusErrorNumber, "acrinv.status");
				return StatusErrorNumber;
			}
			// validate period is not 0
			if (mbGlobals.CmpPer() == 0)
			{
				// The check is on the current company period, not on acrinv.actper.
				eh.SetError(ValidationErrorNumber, "Period 0 posting not allowed in the API");
				return ValidationErrorNumber;
			}
			// Validate posting accounts are in LgrAct
			if (!MiddleMan.RecordExists(mbAPIGlobal.GetController().Session.Connection, "LgrAct", mbGlobals.LgrDed(1).ToString(), "recnum"))
			{
				// LgrDed(1) is the account that postTrans debits on the A/R Invoice line, so it
				// must exist before posting.
				eh.SetError(ValidationErrorNumber, "Posting account " + mbGlobals.LgrDed(1).ToString() + " is designated in Ledger Setup but not found in the chart of accounts.");
				return ValidationErrorNumber;
			}
			// Can't be a closed or cancelled job
			var _Job = baseDH.GetValue("acrinv.jobnum");
			var statusCode = JobWarnings.GetJobSystemStatus(mbAPIGlobal.GetController().Session.Connection, MBString.Str_Num_Val(_Job));
			// Job status codes 1, 2, 5 and 6 are rejected; every other code is allowed.
			if (statusCode == 1 || statusCode == 2 || statusCode == 5 || statusCode == 6)
			{
				eh.SetError(ValidationErrorNumber, "Related Job Status Not Valid For AR Invoice");
				return ValidationErrorNumber;
			}

			return rslt;
		}
		/// <summary>
		/// Checks the ledger account on each non-empty row of every lines table, then returns the
		/// default handler's result. Rows with no data are skipped.
		/// </summary>
		public int validateFields(string strVerb, mbAPIErrorHandler eh)
		{
			var rslt = 0;
			decimal _act;
			decimal _sub;
			var errorNumber = 0;
			var _sKy = string.Empty;
			for (var lt = 0; lt <= baseDH.LinesTableCount - 1; lt++)
			{
				for (rslt = 1; rslt <= baseDH.get_LinesRowCount(lt); rslt++)
				{
					// If the row is empty, ignore it.  Required fields will be caught
					// by the framework.
					if (baseDH.RowHasData(lt, rslt - 1))
					{
						// CurrentLine is 1-based while RowHasData takes a 0-based row index, which
						// is why they differ by one.
						baseDH.CurrentLine = rslt;
						_act = MBString.Str_Num_Val(baseDH.GetValue("arivln.lgract"));
						_sub = MBString.Str_Num_Val(baseDH.GetValue("arivln.subact"));
						string retDesc = string.Empty;
						// A nonzero result from Lgr_Vfy_Act stops validation, and the text it
						// returns in retDesc becomes the error message.
						if (mbGlobals.Lgr_Vfy_Act(5, _act, _sub, rslt + 1, out retDesc) != 0)
						{
							eh.SetError(ValidationErrorNumber, retDesc);
							return ValidationErrorNumber;
						}
						// Validate Expense type
						errorNumber = (int)MBString.Str_Num_Val(MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "lgract", "acttyp", _act.ToString(), "recnum"));
						// Account types 3, 13 and 14 break out of the switch and fall through to
						// the error below. Every other type hits continue, which moves the for
						// loop on to the next row.
						switch (errorNumber)
						{
							case 3:
							case 13:
							case 14:
								break;
							default:
								continue;
						}
						var recNum = (rslt + 1);
						_sKy = "Invalid Expense Type Ledger Account: " + _act.ToString() + " on line " + recNum.ToString();
						eh.SetError(ValidationErrorNumber, _sKy);
						return ValidationErrorNumber;
					}
				}
			}
			// The default field validation runs only after every row has passed the checks above.
			return defHandler.validateFields(strVerb, eh);
		}
		/// <summary>
		/// Always returns 0. The ledger record number and GUID come back through the out
		/// parameters, and the record number is also stored in acrinv.lgrrec.
		/// </summary>
		public int postTrans(Transaction transaction, out decimal ledgerRecord, out string ledgerGUID)
		{
			ledgerRecord = 0;
			ledgerGUID = string.Empty;

			var _ldlq = new decimal[0];
			var _ldfc = new decimal[0];
			var _ldqn = new decimal[0];
			var _ldat = new decimal[0];
			var _ldes = new string[0];
			var _vtp1 = 0;
			decimal _vta1 = 0;
			var _sln1 = string.Empty;
			var _ldct = string.Empty;
			var _lst2 = string.Empty;
			decimal _wrm2 = 0m;
			var _sub2 = string.Empty;
			var _stx = string.Empty;
			var _stxdst = string.Empty;
			var _DetKy = string.Empty;
			var _Detail = string.Empty;
			var _ldcs = string.Empty;
			var _lvc = string.Empty;
			var _lb = string.Empty;
			var _rslt = string.Empty;
			var _C = 0m;
			var _dlr2 = 0m;
			var _rc1 = 0;
			var _WPr = 0m;
			var _Ta1 = 0m;
			var dc = mbGlobals.CmpPer();
			var dj = mbGlobals.CurrentFiscalYear();
			// A nonblank acrinv.actper, which calculateFields fills in, overrides the current
			// period for posting. The fiscal year always comes from the current year.
			var DataSet = baseDH.GetValue("acrinv.actper");
			if (DataSet.Trim().Length > 0)
				dc = (int)MBString.Str_Num_Val(DataSet);
			// Start by summarizing the detail lines by account and subaccount.
			for (var i = 1; i <= baseDH.getLinesRowCount("arivln"); i++)
			{
				baseDH.CurrentLine = i;
				_ldct = baseDH.GetValue("arivln.dscrpt");
				_rslt = baseDH.GetValue("arivln.usrdf1");
				_WPr = MBString.Str_Num_Val(baseDH.GetValue("arivln.lgract"));
				_vtp1 = (int)MBString.Str_Num_Val(MiddleMan.GetField(transaction, "LgrAct", "acttyp", _WPr.ToString(), "Recnum"));
				_sln1 = baseDH.GetValue("arivln.subact");
				_sub2 = MBString.Str_Num_Val(_sln1).ToString();
				_C = MBString.Str_Num_Val(baseDH.GetValue("arivln.extprc"));
				_lst2 = baseDH.GetValue("arivln.prtnum");
				_lvc = baseDH.GetValue("arivln.linqty");
				_lb = baseDH.GetValue("arivln.linprc");
				// A row is summarized only when it has a ledger account or a nonzero extended
				// price.
				if (_WPr > 0 || Math.Abs(_dlr2) > 0 || Math.Abs(_C) > 0)
				{
					var _i = 0;
					_Ta1 = _Ta1 + _dlr2;
					_vta1 = _vta1 + _C;
					_lst2 = MBString.Str_Num_Val(_lst2).ToString();
					// _rc1 is 0 until the first summarized row and -1 afterwards. Only then is
					// there an array slot to search for a row with the same account and
					// subaccount.
					if (_rc1 == -1)
					{
						for (var i1 = 1; i1 <= _ldat.GetUpperBound(0); i1++)
						{
							if (_ldat[i1] == _WPr && _ldqn[i1] == MBString.Str_Num_Val(_sub2.ToString()))
							{
								_i = i1;
								break;
							}
						}
					}
					// Slot 0 of every array is never used. The first row takes slot 1, and each
					// new account/subaccount pair extends all five arrays by one slot.
					if (_i == 0)
					{
						if (_rc1 == 0)
						{
							_rc1 = -1;
							_i = 1;
						}
						else
						{
							_i = _ldat.GetUpperBound(0) + 1;
						}
						// Redim & Preserve
						decimal[] tArray = new decimal[_i + 1];
						// Array.Copy into a larger array keeps the existing totals, and the new
						// slot starts at zero.
						Array.Copy(_ldlq, tArray, Math.Min(_ldlq.Length, tArray.Length));
						_ldlq = tArray;

						decimal[] tArray1 = new decimal[_i + 1];
						Array.Copy(_ldfc, tArray1, Math.Min(_ldfc.Length, tArray1.Length));
						_ldfc = tArray1;

						decimal[] tArray2 = new decimal[_i + 1];
						Array.Copy(_ldat, tArray2, Math.Min(_ldat.Length, tArray2.Length));
						_ldat = tArray2;

						decimal[] tArray3 = new decimal[_i + 1];
						Array.Copy(_ldqn, tArray3, Math.Min(_ldqn.Length, tArray3.Length));
						_ldqn = tArray3;

						string[] tArray4 = new string[_i + 1];
						if (_ldes != null)
							Array.Copy(_ldes, tArray4, Math.Min(_ldes.Length, tArray4.Length));
						_ldes = tArray4;

						_ldes[_i] = _ldct;
						_ldat[_i] = _WPr;
						_ldqn[_i] = MBString.Str_Num_Val(_sub2.ToString());
					}
					else
					{
						// A row that matches an existing account and subaccount adds its amount to
						// that slot and replaces the slot's description.
						_ldes[_i] = "Consolidated";
					}
					_ldlq[_i] = _ldlq[_i] + _dlr2;
					_ldfc[_i] = _ldfc[_i] + _C;
				}
			}
			// Consolidate any detail lines in the above arrays
			if (_rc1 == -1)
			{
				// Turns the summarized arrays into ledger-line text in _ldcs. If no row was
				// summarized, _ldcs stays empty and only the header, holdback and tax lines are
				// posted.
				mbGlobals.Lgr_Con_Act(_ldes, _ldat, _ldqn, _ldlq, _ldfc, ref _ldcs);
			}
			var dwh = string.Empty;
			// contains the Ledger formatted holdback line
			var _ldcsTemp = _ldcs; // contains the invoice detail lines and will have holdback and sales tax lines appended to it at time of call to Dbs_Lgr_Grd
				// If this company has Holdback enabled, create additional ledger transaction (A/R Holdback 1 amount) formatted as a ledger detail line
			if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// The holdback line uses the lgrset ar_hld account that calculateFields verified,
				// with the header hldamt in the fourth field.
				var holdbackAmount = MBString.Str_Num_Val(baseDH.GetValue("acrinv.hldamt"));
				if (holdbackAmount != 0)
				{
					var actr = MBString.Str_Num_Val(MiddleMan.GetField(transaction, "lgrset", "ar_hld", "", ""));
					dwh = "Holdback\t" + actr.ToString() + "\t\t" + holdbackAmount.ToString() + "\t\r";
				}
			}

			// Each ledger line is description, account, subaccount, then two amount fields,
			// separated by tabs and ending in a carriage return. The A/R line uses the job number
			// as its subaccount and puts the invoice total in the fourth field, while the tax
			// lines put theirs in the fifth.
			_ldcs = "A/R Invoice\t" + mbGlobals.LgrDed(1).ToString() + "\t" + baseDH.GetValue("acrinv.jobnum") + "\t" + baseDH.GetValue("acrinv.invttl") + "\t" + "" + "\r";
			// if we have holdback then the additional detail line needs to appear after the invoie detail line
			if (dwh.Length > 0)
				_ldcs += dwh;
			_ldcs += _ldcsTemp; // add invoice detail lines string (N lines)

			if (Mod_Gate.GetProductEdition() == ProductEdition.US) // For the US, if this job is sales taxable, create a detail line for the tax amount in the transaction
			{
				if (Math.Abs(MBString.Str_Num_Val(baseDH.GetValue("acrinv.slstax"))) > 0)
				{
					// The same subact test as calculateFields decides whether the sales tax line
					// carries a subaccount.
					_wrm2 = MBString.Str_Num_Val(MiddleMan.GetField(transaction, "lgract", "subact", mbGlobals.LgrDed(8).ToString(), "recnum"));
					if (_wrm2 != 0) // Subaccounting is required for this control account
					{
						_stx = baseDH.GetValue("acrinv.taxdst");
						// The first space-separated token of acrinv.taxdst becomes the subaccount
						// on the sales tax line.
						_stxdst = MBString.Str_Nxt_Str(1, ref _stx, " ");
						_DetKy = _stx.Length > 2 ? _stx.Substring(2) : "";
						_Detail = MBString.Str_Pad_Str(mbGlobals.LgrDed(8).ToString(), " ", 10) + MBString.Str_Pad_Str(_stxdst, " ", 10);
						_ldcs = _ldcs + "Sales Tax" + "\t" + mbGlobals.LgrDed(8).ToString() + "\t" + _stxdst + "\t" + "" + "\t" + baseDH.GetValue("acrinv.slstax") + "\r";
					}
					else
					{
						_ldcs = _ldcs + "Sales Tax" + "\t" + mbGlobals.LgrDed(8).ToString() + "\t" + "" + "\t" + "" + "\t" + baseDH.GetValue("acrinv.slstax") + "\r";
					}
				}
			}
			else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// The province and control accounts are looked up as in calculateFields, but
				// through the posting transaction. A lookup that fails leaves the accounts at
				// zero.
				var state = MiddleMan.GetField(transaction, "actrec", "state_", MBString.Str_Num_Val(baseDH.GetValue("acrinv.jobnum")).ToString(), "recnum"); // We know recnum is in actrec
				if (MBString.IsCanadaAddress(state))
				{
					decimal _pstAcctNum = 0m;
					decimal _gstAcctNum = 0m;
					var taxInfo = MiddleMan.GetField(transaction, "ca_tax", "ptclac,gtclac", state.ToUpper(), "prvabr");
					if (taxInfo.Length > 0)
					{
						_pstAcctNum = MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref taxInfo, "\t"));
						_gstAcctNum = MBString.Str_Num_Val(taxInfo);
					}

					// HST is added to GST, so one GST/HST Collected line carries both. A tax
					// amount of zero produces no line.
					var _pstAmt = MBString.Str_Num_Val(baseDH.GetValue("acrinv.pstamt"));
					var gstAmt = MBString.Str_Num_Val(baseDH.GetValue("acrinv.gstamt")) + MBString.Str_Num_Val(baseDH.GetValue("acrinv.hstamt"));
					if (_pstAmt != 0)
					{
						_ldcs = _ldcs + "PST Collected" + "\t" + _pstAcctNum.ToString() + "\t" + "" + "\t" + "" + "\t" + _pstAmt.ToString() + "\r";
					}
					if (gstAmt != 0)
					{
						_ldcs = _ldcs + "GST/HST Collected" + "\t" + _gstAcctNum.ToString() + "\t" + "" + "\t" + "" + "\t" + gstAmt.ToString() + "\r";
					}
				}
			}
			// Format Ledger Header line
			_rslt = "trnnum\t" + baseDH.GetValue("acrinv.invnum") + "\t";
			// The header is a run of tab-separated name and value pairs, and the period and year
			// here match those passed to the grid call.
			_rslt = _rslt + "trndte\t" + baseDH.GetValue("acrinv.invdte") + "\t";
			_rslt = _rslt + "dscrpt\t" + baseDH.GetValue("acrinv.dscrpt") + "\t";
			// Status and Source values make the transaction show up in the ledger
			_rslt = _rslt + "status\t" + "1" + "\t";
			_rslt = _rslt + "srcnum\t" + "5" + "\t";
			_rslt = _rslt + "actprd\t" + dc.ToString() + "\t";
			_rslt = _rslt + "entdte\t" + mbAPIGlobal.CurDte() + "\t";
			_rslt = _rslt + "ntetxt\t" + baseDH.GetValue("acrinv.ntetxt") + "\t";
			_rslt = _rslt + "usrnme\t" + mbAPIGlobal.GetSession().userName + "\t";
			_rslt = _rslt + "postyr\t" + dj.ToString() + "\t";
			// _WPr is reset because Dbs_Lgr_Rcd takes it by ref; the value it returns there is
			// what gets stored in acrinv.lgrrec.
			_WPr = 0;
			ledgerRecord = Sage.VELNENIX.BusinessLogic.GL.Dbs_Lgr_Rcd(transaction, _rslt, ref _WPr, out ledgerGUID);

			// The lines can be written only after the header call, because the grid call needs the
			// GUID and record number that it returned.
			baseDH.PutValue("acrinv.lgrrec", _WPr.ToString());
			// Add the header and detail lines to the transaction
			Sage.VELNENIX.BusinessLogic.GL.Dbs_Lgr_Grd(transaction, ledgerGUID, _ldcs, ledgerRecord, dc, dj, mbGlobals.LgrDed());
			return 0;
		}
		/// <summary>
		/// Returns eSuccess unless a referenced invoice cannot be found or applied; errorMessage is
		/// always left empty.
		/// </summary>
		public enumErrorNumber postCalcs(Transaction transaction, string parentGuid, decimal ledgerRecord, string ledgerGUID, out string errorMessage)
		{
			decimal _tmp = 0;
			decimal _irf1 = 0m;
			int _cmpPer = 0;
			decimal _tmpInv = 0m;
			string _sqlStr = string.Empty;
			decimal _EntAmt = 0m;
			enumErrorNumber retVal = enumErrorNumber.eSuccess;

			errorMessage = string.Empty;

			// Tax detail rows are separated by carriage returns, and each row holds tab-separated
			// entity, subject amount, rate and amount. The rows are written only when the invoice
			// already has a positive recnum.
			var htbl = mbGlobals.TaxDetail();
			if (htbl.Length > 0)
			{

				_tmp = MBString.Str_Num_Val(baseDH.GetValue("acrinv.recnum"));
				if (_tmp > 0)
				{
					// Str_Nxt_Stx consumes htbl by ref, so the loop ends once every row has been
					// taken.
					while (htbl.Length > 0)
					{
						var _wh = new System.Collections.Generic.List<RecordDataInfo>();
						_wh.Add(new RecordDataInfo("_idref", parentGuid));
						_wh.Add(new RecordDataInfo("recnum", _tmp.ToString()));
						var _htmp = MBString.Str_Nxt_Stx(ref htbl, "\r");
						var _tents = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref _htmp, "\t"));
						var _tsbj = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref _htmp, "\t"));
						var _trte = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref _htmp, "\t"));
						var _tamty = MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref _htmp, "\t"));
						_wh.Add(new RecordDataInfo("taxent", _tents.ToString()));
						_wh.Add(new RecordDataInfo("sbjtax", _tsbj.ToString()));
						_wh.Add(new RecordDataInfo("taxrte", _trte.ToString()));
						_wh.Add(new RecordDataInfo("taxamt", _tamty.ToString()));

						// Each row becomes an artxdt child record linked through _idref to
						// parentGuid and through recnum to this invoice.
						MiddleMan.AddNewChildRecord(transaction, "artxdt", _wh);

					}
				}
			}

			// If we are reference a return, set up the back reference
			var _rfk = baseDH.GetValue("acrinv.refnum");
			mbAPIResultset _r;
			_r = null;
			if (_rfk.Length > 0)
			{
				// See if it is a valid credit
				_rfk = MBString.Str_Pad_Wrd(_rfk.ToUpper(), 20);
				// The query repeats the one in calculateFields but uses the stored acrinv.invttl,
				// and it runs inside the posting transaction.
				_irf1 = MBString.Str_Num_Val(baseDH.GetValue("acrinv.jobnum"));
				_tmpInv = MBString.Str_Num_Val(baseDH.GetValue("acrinv.invttl"));
				_sqlStr = "Select recnum From AcrInv Where JobNum = " + _irf1.ToString() + " And UCase$(InvNum) = '" + _rfk.Replace("'", "''") + " ' And Status < 4";
				if (_tmpInv > 0)
				{
					_sqlStr = _sqlStr + " And InvBal < " + (-(_tmpInv) + (decimal)0.0001).ToString();
				}
				else
				{
					_sqlStr = _sqlStr + " And InvBal > " + (-(_tmpInv) - (decimal)0.0001).ToString();
				}
				_r = new mbAPIResultset();
				_r.openSQL(transaction, _sqlStr, false, false);
				if (_r.RowCount > 0)
				{
					// The first column of the first row is the referenced invoice's recnum.
					// ApplyInvoice receives it along with this invoice's recnum and the current
					// period and year.
					_EntAmt = MBString.Str_Num_Val(_r.GetField(1, 1));
					_tmp = MBString.Str_Num_Val(baseDH.GetValue("acrinv.recnum"));
					_cmpPer = mbGlobals.CmpPer();
					if (!Sage.VELNENIX.BusinessLogic.GL.ApplyInvoice(transaction, "acrinv", "acrpmt", _tmp, _EntAmt, _cmpPer, mbGlobals.CurrentFiscalYear()))
						retVal = enumErrorNumber.eInternalError;
				}
				else
				{
					// A referenced invoice that calculateFields had found but that is now missing
					// is reported as an internal error.
					retVal = enumErrorNumber.eInternalError;
				}
				_r = null;
			}
			return retVal;
		}
		/// <summary>
		/// Fills in a line's GST, PST and HST from its billed amount and the job's rates. A nonzero
		/// amount already on the line is kept, and only empty or zero amounts receive the computed
		/// value.
		/// </summary>
		private void CalculateCanadaSalesTaxForGridRow(mbAPIDataHandler dh, decimal gstRate, decimal pstRate, decimal hstRate, bool isPstCompounded)
		{
			decimal gstComputedVal;
			decimal pstComputedVal;
			decimal hstComputedVal;
			// bllamt is written just before this call by the holdback step. If it is zero, every
			// tax flag and amount on the line is cleared.
			var bllamt = MBString.Str_Num_Val(dh.GetValue("arivln.bllamt"));
			if (bllamt != 0)
			{
				var gstOn = (dh.GetValue("arivln.gstsbj").ToUpper() == "Y");
				var pstOn = (dh.GetValue("arivln.pstsbj").ToUpper() == "Y");
				var hstOn = (dh.GetValue("arivln.hstsbj").ToUpper() == "Y");
				var gstAmt = MBString.Str_Num_Val(dh.GetValue("arivln.gstamt"));
				var pstAmt = MBString.Str_Num_Val(dh.GetValue("arivln.pstamt"));
				var hstAmt = MBString.Str_Num_Val(dh.GetValue("arivln.hstamt"));
				if (gstOn == true)
				{
					// Example: a billed amount of 900 at 5 percent GST gives 45.
					gstComputedVal = bllamt * gstRate / 100;
				}
				else
					gstComputedVal = 0;
				if (pstOn == true)
				{
					if (isPstCompounded == true)
					{
						// Compounded PST is charged on the billed amount plus GST. Example: 900
						// plus 45 GST at 7 percent gives 66.15, compared with 63 without
						// compounding.
						pstComputedVal = (bllamt + gstComputedVal) * pstRate / 100;
					}
					else
					{
						pstComputedVal = bllamt * pstRate / 100;
					}
				}
				else
					pstComputedVal = 0;
				if (hstOn == true)
				{
					hstComputedVal = bllamt * hstRate / 100;
				}
				else
					hstComputedVal = 0;

				//---- previous saved value, otherwise the default calculated value
				if (gstOn == true && gstAmt == 0)
				{
					// Four decimals are kept per line; the header totals are rounded to cents in
					// calculateFields.
					dh.PutValue("arivln.gstamt", MBString.Str_Fmt_Num(gstComputedVal, 4));
				}
				if (pstOn == true && pstAmt == 0)
				{
					dh.PutValue("arivln.pstamt", MBString.Str_Fmt_Num(pstComputedVal, 4));
				}
				if (hstOn == true && hstAmt == 0)
				{
					dh.PutValue("arivln.hstamt", MBString.Str_Fmt_Num(hstComputedVal, 4));
				}
			}
			else
			{
				//. zero/empty labor bill amount
				dh.PutValue("arivln.gstsbj", "");
				dh.PutValue("arivln.gstamt", "");
				dh.PutValue("arivln.pstsbj", "");
				dh.PutValue("arivln.pstamt", "");
				dh.PutValue("arivln.hstsbj", "");
				dh.PutValue("arivln.hstamt", "");
			}
		}
		/// <summary>
		/// Completes whichever of holdback rate or amount is missing, then sets the billed amount
		/// to the extended price less holdback. The GST, PST and HST rate parameters are not read
		/// here.
		/// </summary>
		private void CalculateCanadaHoldbackForGridRow(mbAPIDataHandler dh, decimal gstRate, decimal pstRate, decimal hstRate, bool isPstCompounded)
		{
			decimal hldrtVal = 0;
			decimal hldampVal = 0;
			decimal bllampVal = 0;
			// A zero extended price clears both holdback fields and sets the billed amount to
			// 0.00, which makes the tax step clear the line's taxes as well.
			var extPrice = MBString.Str_Num_Val(dh.GetValue("arivln.extprc"));
			if (extPrice != 0)
			{
				var hldampOld = MBString.Str_Num_Val(dh.GetValue("arivln.hldamt"));
				var hldrtOld = MBString.Str_Num_Val(dh.GetValue("arivln.hldrte"));
				hldampVal = hldampOld;
				// Example: an extended price of 1000 with a rate of 10 and no amount gives a
				// holdback of 100.
				if (hldampOld == 0 && hldrtOld > 0)
				{
					hldampVal = extPrice * hldrtOld / 100;
					dh.PutValue("arivln.hldamt", MBString.Str_Fmt_Cur(hldampVal));
				}
				else if (hldampOld != 0 && hldrtOld == 0)
				{
					// Example: a holdback of 50 with no rate on a price of 1000 gives 5. When both
					// rate and amount are set, or neither is, the existing amount is used
					// unchanged.
					hldrtVal = hldampOld / extPrice * 100;
					dh.PutValue("arivln.hldrte", MBString.Str_Fmt_Cur(hldrtVal));
				}
				// Example: 1000 less 100 holdback leaves a billed amount of 900.
				bllampVal = extPrice - hldampVal;
				dh.PutValue("arivln.bllamt", MBString.Str_Fmt_Cur(bllampVal));
			}
			else
			{
				dh.PutValue("arivln.hldrte", string.Empty);
				dh.PutValue("arivln.hldamt", string.Empty);
				dh.PutValue("arivln.bllamt", "0.00");
			}
		}
		/// <summary>
		/// All out values start at zero, and they stay zero for a non-Canada edition, a job with no
		/// province, or a job exempt from both GST and PST.
		/// </summary>
		private void SetCanadaTaxRatesFromJob(decimal Job, out decimal gstRate, out decimal pstRate, out decimal hstRate, out bool isPstCompounded)
		{
			gstRate = 0;
			pstRate = 0;
			hstRate = 0;
			isPstCompounded = false;
			if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
			{
				// The three values come back tab-separated in the order province, GST exemption
				// flag and PST exemption flag. An exemption flag counts only when it parses to
				// exactly 1.
				var fields = MiddleMan.GetField(mbAPIGlobal.GetController().Session.Connection, "actrec", "state_,catxex,pstexm", Job.ToString(), "recnum"); // We know recnum is in actrec
				var jobProjState = MBString.Str_Nxt_Stx(ref fields, "\t");
				var jobGstExempt = (MBString.Str_Num_Val(MBString.Str_Nxt_Stx(ref fields, "\t")) == 1 ? true : false);
				var jobPstExempt = (MBString.Str_Num_Val(fields) == 1 ? true : false);
				// If either tax still applies, the province's rates are read and the exempt ones
				// are then set to zero.
				if (!jobGstExempt || !jobPstExempt)
				{
					if (jobProjState.Length == 0)
					{
						// Note - jobProjState can only be empty if AR Company is in Canada and Job is not Exempt
						return;
					}
					// isPstCompounded is taken from the province and is not reset by the
					// exemptions below.
					CanadaSalesTax.GetCanadaSalesTaxRates(mbAPIGlobal.GetController().Session.Connection, jobProjState, out gstRate, out pstRate, out hstRate, out isPstCompounded);
					if (jobPstExempt == true)
					{
						pstRate = 0;
					}
					// GST exemption zeroes both GST and HST, while PST exemption zeroes only PST.
					if (jobGstExempt == true)
					{
						// if job is GST Exempt, all tax rates have to be 0
						gstRate = 0;
						hstRate = 0;
					}
				}
				else
				{
					// default to no taxes
					gstRate = 0;
					pstRate = 0;
					hstRate = 0;
					isPstCompounded = false;
				}
			}
		}
		/// <summary>
		/// Always returns false and touches no state.
		/// </summary>
		public bool publishData()
		{
			// Method not implemented. Providing default value return
			return false;
		}
	}
}
