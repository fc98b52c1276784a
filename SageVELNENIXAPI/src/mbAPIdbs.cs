/*
 * Validates and normalizes typed field text: routing numbers, phone numbers, SSN/SIN, state codes,
 * times, yes/no, payment terms, and generic character and number fields. Most validators take the
 * text by ref and rewrite it into a canonical form. Return conventions differ: Frm_Vld_* ints,
 * ValidateCharacter and ValidateNumber give -1 on rejection; Frm_Vfy_Rou and Frm_Txt_Qlt give -1
 * on success; the bool validators give true on rejection. ValidateCharacter and ValidateNumber
 * need a field library installed first, and quick-list matching reads lists from MscTbl through
 * the controller's session connection.
 */
using System;
using Sage.VELNENIX.DataAccess;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.BusinessObjects;
using Sage.View.Activation;
using static Sage.VELNENIX.BusinessObjects.MBGlobals;
using static Sage.VELNENIX.BusinessLogic.ControlLogic;

namespace Sage.VELNENIX.API
{
	internal class mbAPIdbs
	{
		public static int SavUsr;
		/// <summary>
		/// Upper bound for the day number in 'TH' payment terms checked by ValidateTerms.
		/// </summary>
		public const int MaxTbl = 31;

		public static string locklist = string.Empty;
		public static int mStartTime;

		public static string[] ErrorLastName = new string[3];
		public static string[] QuickKey = null;

		/// <summary>
		/// Creates an mbAPIGlobal and discards it, so any effect comes from that constructor; the
		/// field library starts out null.
		/// </summary>
		static mbAPIdbs()
		{
			aFieldLib = null;
			new mbAPIGlobal();
		}

		/// <summary>
		/// Field metadata source for ValidateCharacter and ValidateNumber. Both dereference it, so
		/// Dbs_SetApiFldLib or setApiFldLib must run before them.
		/// </summary>
		private static mbAPIFieldLibrary aFieldLib;
		
		public static void Dbs_SetApiFldLib(mbAPIFieldLibrary fldlib)
		{
			aFieldLib = fldlib;
		}
		/// <summary>
		/// Returns -1 when the trimmed text is nine digits whose ninth is the check digit of the
		/// first eight, else 0. The first eight are weighted 3,7,1,3,7,1,3,7 and summed. The check
		/// digit is 10 minus the sum's last digit, or 0 when that digit is 0. Example: 12345678
		/// sums to 3+14+3+12+35+6+21+56 = 150, whose last digit is 0, so only 123456780 passes.
		/// </summary>
		public static int Frm_Vfy_Rou(string VfyTxt)
		{
			int result = 0;
			string iRouNum = null;
			string iRouTxt = null;
            
			VfyTxt = VfyTxt.Trim();
            
			// must be 9 digits
            
			if (VfyTxt.Length != 9)
			{
				return 0;
			}
            
			// make sure they are digits
            
			if (MBString.Str_Not_Ins(0, VfyTxt, "1234567890") == true)
			{
				return 0;
			}
            
			// The last character (9 - 8 = 1) is the check digit and the first eight are the
			// weighted digits.
			iRouNum = VfyTxt.Substring(VfyTxt.Length - Math.Min(VfyTxt.Length, (9 - 8)));
			iRouTxt = VfyTxt.Substring(0, Math.Min(VfyTxt.Length, 8));
            
			result = (int) MBString.Str_Num_Val(iRouNum);
            
			int i = 0;
			i = i + (int)(3 * MBString.Str_Num_Val(iRouTxt[0].ToString()));
			i = i + (int)(7 * MBString.Str_Num_Val(iRouTxt[1].ToString()));
			i = i + (int)(1 * MBString.Str_Num_Val(iRouTxt[2].ToString()));
			i = i + (int)(3 * MBString.Str_Num_Val(iRouTxt[3].ToString()));
			i = i + (int)(7 * MBString.Str_Num_Val(iRouTxt[4].ToString()));
			i = i + (int)(1 * MBString.Str_Num_Val(iRouTxt[5].ToString()));
			i = i + (int)(3 * MBString.Str_Num_Val(iRouTxt[6].ToString()));
			i = i + (int)(7 * MBString.Str_Num_Val(iRouTxt[7].ToString()));
            
			// Keeps only the last digit of the weighted sum.
			iRouTxt = i.ToString().Substring(i.ToString().Length - Math.Min(i.ToString().Length, 1));
            
			if (MBString.Str_Num_Val(iRouTxt) == 0)
			{
				// Mapping a zero last digit to 10 makes the subtraction below give 0 instead of
				// 10, which a single digit could never match.
				iRouTxt = "10";
			}
            
			i = (int) (10 - MBString.Str_Num_Val(iRouTxt));
            
			if (result == i)
			{
				return -1;
			}
            
			return 0;
		}
		
		/// <summary>
		/// Inserts separators into an all-digit number by its length and writes the result back to
		/// TxtStr as well as returning it. Examples: 5551234 gives 555-1234, 15551234 gives
		/// 1-555-1234, 8005551234 gives 800 555-1234, and 18005551234 gives 1-800 555-1234. Other
		/// digit counts are cut to 14 characters, and text holding a non-digit is only trimmed.
		/// </summary>
		public static string Frm_fmt_Phn(ref string TxtStr)
		{
			string result = null;
			
			result = TxtStr;
			result = result.Trim();
            
			if (MBString.Str_Not_Ins(0, result, "0123456789") == false)
			{
				switch(result.Length)
				{
					case 7:
						result = result.Substring(0, Math.Min(result.Length, 3)) + "-" + result.Substring(3);
						break;
					case 8:
						result = result.Substring(0, Math.Min(result.Length, 1)) + "-" + result.Substring(1, 3) + "-" + result.Substring(4);
						break;
					case 10:
						result = result.Substring(0, Math.Min(result.Length, 3)) + " " + result.Substring(3, 3) + "-" + result.Substring(6, 4);
						break;
					case 11:
						result = result.Substring(0, Math.Min(result.Length, 1)) + "-" + result.Substring(1, 3) + " " + result.Substring(4, 3) + "-" + result.Substring(7);
						break;
					default:
						result = result.Substring(0, Math.Min(result.Length, 14));
						break;
				}
			}
			
			TxtStr = result;
			return result;
		}

		/// <summary>
		/// Checks TxtStr against the quick list stored for the field name and returns -1 when
		/// accepted. Empty text, or intQwkMtc of 0, is accepted without a lookup. Otherwise the
		/// first list item starting with the text, ignoring case, replaces TxtStr, so 'cal' would
		/// become 'California' if the list held it. No prefix match, or no list, returns 0.
		/// </summary>
		public static int Frm_Txt_Qlt(string strFieldName, int intQwkMtc, ref string TxtStr)
		{
			int result = 0;
			string strFieldNameUpper = null;
			string strQuickList = null;
			string strQuickItem = null;
			int intIsFound = 0;
            var session = mbAPIGlobal.GetController().Session;

			result = 0;
            
			if (TxtStr.Length > 0 && intQwkMtc != 0)
			{
				strFieldNameUpper = strFieldName.ToUpper();

                strQuickList = MiddleMan.GetField(session.Connection, "MscTbl", "DtaLin", strFieldNameUpper, "DtaNme");
                
				if (strQuickList != "")
				{
					strQuickList = strQuickList.Replace(MBString.CHR165, MBString.CHR9);// convert the pipes to tabs
					do 
					{
						// strQuickList is passed by ref, and the loop ends only once it is empty,
						// so each call has to consume an item from it.
						strQuickItem = MBString.Str_Nxt_Str(1, ref strQuickList, MBString.CHR9);
						// IndexOf + 1 == 1 means the text occurs at position 0, that is, a prefix
						// match.
						if (strQuickItem.ToUpper().IndexOf((TxtStr.ToUpper())) + 1 == 1)
						{
							intIsFound = - 1;
							TxtStr = strQuickItem;
							break;
						}
					} while(strQuickList.Length > 0);
				}
				if (intIsFound != 0)
				{
					result = - 1;
				}
			}
			else
			{
				result = - 1;
			}
			
			return result;
		}
		
		/// <summary>
		/// A non-empty value with any non-digit after trimming is blanked and returns -1; empty and
		/// all-digit text return 0 unchanged.
		/// </summary>
		public static int Frm_Vld_Bnk(ref string TxtStr)
		{
			int result = 0;
			
			if (TxtStr.Length > 0)
			{
				
				if (MBString.Str_Not_Ins(0, TxtStr.Trim(), "1234567890") == true)
				{
					TxtStr = "";
					result = - 1;
				}
			}
			
			return result;
		}
		
		public static int Frm_Vld_Drt(string TxtStr)
		{
			int result = 0;
			if (TxtStr.Length > 0)
			{
				// Inverts Frm_Vfy_Rou's success code: ~(-1) is 0 for a valid number and ~0 is -1
				// for an invalid one, so non-empty failing text returns -1.
				if (~Frm_Vfy_Rou(TxtStr) != 0)
				{
					result = - 1;
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns true when a non-empty SSN/SIN is invalid. Dashes are stripped and nine numeric
		/// digits are required. US editions reformat as 123-45-6789, and Canadian editions require
		/// a valid SIN and reformat as 123-456-789. Other editions accept nine digits without
		/// rewriting, and empty text returns false.
		/// </summary>
		public static bool Frm_Vld_Soc(ref string TxtStr)
		{
			var functionReturnValue = false;
			if (TxtStr.Length > 0)
			{
				string TempStr = TxtStr.Replace("-", "");
				if (TempStr.Length == 9 && MBString.IsNumeric(TempStr))
				{
					if (Mod_Gate.GetProductEdition() == ProductEdition.US)
					{
						TxtStr = TempStr.Substring(0, Math.Min(TempStr.Length, 3)) + "-" + TempStr.Substring(3, Math.Min(TempStr.Length - 3, 2)) + "-" + TempStr.Substring(5);
					}
					else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
					{
						//validate the SIN
						if (MBString.IsValidCanadianSIN(TempStr))
						{
							TxtStr = TempStr.Substring(0, Math.Min(TempStr.Length, 3)) + "-" + TempStr.Substring(3, Math.Min(TempStr.Length - 3, 3)) + "-" + TempStr.Substring(6);
						}
						else
						{
							functionReturnValue = true;
						}
					}
				}
				else
				{
					functionReturnValue = true;
				}
			}
			return functionReturnValue;
		}
		
		/// <summary>
		/// Accepts an upper-cased US state or Canadian province code, then applies the field's
		/// quick list; returns -1 on rejection.
		/// </summary>
		public static int Frm_Vld_Ste(ref string TxtStr, int intQwkMtc, string FldNme)
		{
			int result = 0;
			
			TxtStr = TxtStr.Trim().ToUpper();
			
			// Appending the comma anchors the lookup to whole codes. The length-1 test is needed
			// because 'A' plus a comma would still be found inside 'CA,'. Empty text passes this
			// test.
			if ("AL,AK,AR,AZ,CA,CO,CT,DE,DC,FL,GA,HI,ID,IL,IN,IA,KS,KY,LA,ME,MD,MA,MI,MN,MS,MO,MT,NE,NH,NJ,NM,NV,NY,NC,ND,OH,OK,OR,PA,RI,SC,SD,TN,TX,UT,VT,VA,WA,WV,WI,WY,PR,GU,VI,AB,BC,MB,NB,NL,NS,NT,NU,ON,PE,QC,SK,YT,".IndexOf(TxtStr + ",") + 1 == 0 || TxtStr.Length == 1)
			{
                // Unknown codes are rejected only in US and Canadian editions; any other edition
                // lets them reach the quick-list check.
                if (Mod_Gate.GetProductEdition() == ProductEdition.US)
                {
                    return - 1;
                }
                else if (Mod_Gate.GetProductEdition() == ProductEdition.Canada)
				{
					// For these two tax-state fields a Canadian edition also accepts US and ZZ,
					// returning before the quick-list check.
					if ((FldNme.ToUpper() == "EMPLOY.TAXSTE" || FldNme.ToUpper() == "PAYREC.TAXSTE"))
					{
						if (TxtStr.ToUpper() == "US" || TxtStr.ToUpper() == "ZZ")
						{
							return 0;
						}
					}
					return - 1;
				}
			}

			if (Frm_Txt_Qlt(FldNme, intQwkMtc, ref TxtStr) == 0)
			{
				result = - 1;
			}
			
			return result;
		}
		
		/// <summary>
		/// Normalizes a time to 'hh:mm AM' form and returns -1 only for hours outside 1-24 or
		/// minutes outside 0-59; empty text returns 0 untouched. Without a colon or dot, four
		/// characters split as hhmm, and anything else reads the first two as the hour with minutes
		/// 0. So '1430' becomes '02:30 PM' and '9' becomes '09:00 AM'.
		/// </summary>
		public static int Frm_Vld_Tim(ref string TimStr)
		{
			
			string SuffixChar = string.Empty;
			int ColonLoc = 0;
			decimal ClockHour = 0, ClockMin = 0;
			string tClockMin = string.Empty;
			string tClockHour = string.Empty;
            
			TimStr = TimStr.Trim().ToUpper();
            
			if (TimStr.Length > 0)
			{
				// A trailing AM/PM is kept as the suffix and removed before the digits are parsed.
				if (TimStr.EndsWith("AM") || TimStr.EndsWith("PM"))
				{
					SuffixChar = TimStr.Substring(TimStr.Length - Math.Min(TimStr.Length, 2));
					TimStr = TimStr.Substring(0, TimStr.Length - 2).Trim();
				}
                
				ColonLoc = MBString.Str_Ins_Tbl(1, TimStr, ".:");
				
				if (ColonLoc > 0)
				{
					ClockHour = (decimal) (int) Math.Floor(MBString.Str_Num_Val(TimStr.Substring(0, Math.Min(TimStr.Length, ColonLoc))));
					ClockMin = (decimal) (int) Math.Floor(MBString.Str_Num_Val(TimStr.Substring(ColonLoc + 1)));
				}
				else
				{
					if (TimStr.Length == 4)
					{
						ClockHour = (decimal) (int) Math.Floor(MBString.Str_Num_Val(TimStr.Substring(0, Math.Min(TimStr.Length, 2))));
						ClockMin = (decimal) (int) Math.Floor(MBString.Str_Num_Val(TimStr.Substring(TimStr.Length - Math.Min(TimStr.Length, 2))));
					}
					else
					{
						ClockHour = (decimal) (int) Math.Floor(MBString.Str_Num_Val(TimStr.Substring(0, Math.Min(TimStr.Length, 2))));
						ClockMin = 0;
					}
				}
                
				if (ClockHour > 24 || ClockMin > 59 || ClockHour <= 0 || ClockMin < 0)
				{
					return - 1;
				}
				//validate time range
                
				if (ClockHour > 12)
				{
					// A 24-hour reading above 12 is shifted down and forced to PM, overriding any
					// typed suffix.
					ClockHour = ClockHour - 12;
					SuffixChar = "PM";
				}
				else
				{
					if (SuffixChar.Length == 0)
					{
						// With no suffix typed, hours 7 to 11 count as morning and 1 to 6 or 12 as
						// afternoon; 8 gives AM and 3 gives PM.
						if (ClockHour > 6 && ClockHour < 12)
						{
							SuffixChar = "AM";
						}
						else
						{
							SuffixChar = "PM";
						}
					}
				}
                
				tClockHour = ClockHour.ToString();
				tClockMin = ClockMin.ToString();
				
				// Pads to two digits; both values are whole numbers, so ToString gives no
				// fraction.
				if (tClockHour.Length == 1)
				{
					tClockHour = "0" + tClockHour;
				}
				if (tClockMin.Length == 1)
				{
					tClockMin = "0" + tClockMin;
				}
                
				TimStr = tClockHour + ":" + tClockMin + " " + SuffixChar;
			}
			return 0;
		}
		
		/// <summary>
		/// Text beginning with Y becomes 'Yes' and with N becomes 'No', ignoring case. Empty text
		/// stays empty and returns 0; anything else returns -1.
		/// </summary>
		public static int Frm_Vld_Yes(ref string TxtStr)
		{
			int result = 0;
			
			TxtStr = TxtStr.Trim().ToUpper();
            
            if (TxtStr.StartsWith("Y"))
            {
                TxtStr = "Yes";
            }
            else if (TxtStr.StartsWith("N"))
            {
                TxtStr = "No";
            }
            else if (TxtStr.Length > 0)
            {
                return - 1;
            }
			
			return result;
		}
		
		/// <summary>
		/// Rejects trimmed text longer than the field length. Then applies the field's case rule (1
		/// upper, 2 lower, else unchanged) and runs the quick-list match under the field's
		/// table.field name. Returns -1 on any rejection.
		/// </summary>
		public static int ValidateCharacter(ref string TxtStr, int intFieldIndex)
		{
			
			//*****************************************
			//method processes a character field*******
			//*****************************************
            
			int result = 0;
			
			if (TxtStr.Trim().Length > aFieldLib.length("", intFieldIndex))
			{
				return - 1;
			}

			TxtStr = TxtStr.Trim();
			
            switch (aFieldLib.StringCase("", intFieldIndex))
            {
                case 1:
                    TxtStr = TxtStr.ToUpper();
                    break;
                case 2:
                    TxtStr = TxtStr.ToLower();
                    break;
            }
			
			// Do the quick list match if specified.
			if (Frm_Txt_Qlt(aFieldLib.TableDotField(intFieldIndex), aFieldLib.RequiredQuickListMatch("", intFieldIndex), ref TxtStr) == 0)
			{
				return - 1;
			}
			
			return result;
		}
		/// <summary>
		/// Range-checks the value against the field's lowest and highest values, returning -1
		/// outside them, then rewrites TxtStr with the field's decimal places. Blank text returns 0
		/// unchanged. With 2 places, 1234.5 becomes 1,234.50.
		/// </summary>
		public static int ValidateNumber(ref string TxtStr, int intFieldIndex)
		{
			//*****************************************
			//method processes a number field********
			//*****************************************
			
			int result = 0;
			
			string strFormat = string.Empty;
            
			if (TxtStr.Trim().Length > 0)
			{
				result = 0;
				if (MBString.Str_Num_Val(TxtStr) < aFieldLib.LowestValue("", intFieldIndex) || MBString.Str_Num_Val(TxtStr) > aFieldLib.HighestValue("", intFieldIndex))
				{
					return - 1;
				}
				string TxtStrTrim = MBString.Str_Num_Val(TxtStr).ToString().Trim();
                
				switch(aFieldLib.DecimalChars("", intFieldIndex))
				{
					// The zero-place and three-place patterns have no group separators; 2 and
					// other counts group thousands.
					case 0 : 
						strFormat = "###############";
						break;
					case 2 : 
						strFormat = "###,###,###,###,##0.00";
						break;
					case 3 : 
						strFormat = "##############0.000";
						break;
					default : 
						strFormat = "###,###,###,###,##0." + new string('0', aFieldLib.DecimalChars("", intFieldIndex));
						break;
				}
                
				// A zero value bypasses the pattern because '#' placeholders print nothing for
				// zero, which would leave the zero-place format empty.
				if (TxtStrTrim != "0")
				{
					TxtStr = MBString.Str_Num_Val(TxtStr).ToString(strFormat).Trim();
				}
				else
				{
					TxtStr = TxtStrTrim;
				}
			}
			else
			{
				result = 0;
			}
            
			return result;
		}
		
		/// <summary>
		/// Returns true when payment terms are rejected, blank input included; otherwise rewrites
		/// them as the number plus an upper-case suffix. Only digits and the letters T, H, D, Y, M,
		/// O are allowed. TH needs 1 to MaxTbl, DY at most 360, and MO 1 to 60; a number without a
		/// suffix is rejected. '15th' becomes '15TH' and '90dy' becomes '90DY'.
		/// </summary>
		public static bool ValidateTerms(ref string strValue)
		{
			bool validateTerms = false;
			
			if (strValue.Trim() == "")
			{
				return true;
			}
			
			decimal nTmpVal = MBString.Str_Num_Val(strValue);
			string UcTermS = strValue.ToUpper();
			
			if (MBString.Str_Not_Ins(0, UcTermS, "01234567890THDYMO"))
			{
				return true;
			}
			
			if (nTmpVal >= 0)
			{
				// Suffixes are tried in the order TH, DY, MO, so text containing several is judged
				// by the earliest of these in that order.
				if (UcTermS.IndexOf("TH") >= 0)
				{
					if (nTmpVal > MaxTbl || nTmpVal < 1)
					{
						return true;
					}
					else
					{
						strValue = nTmpVal.ToString().TrimStart() + "TH";
					}
				}
				else if (UcTermS.IndexOf("DY") >= 0)
				{
					if (nTmpVal > 360)
					{
						return true;
					}
					else
					{
						strValue = nTmpVal.ToString().TrimStart() + "DY";
					}
				}
				else if (UcTermS.IndexOf("MO") >= 0)
				{
					if (nTmpVal > 60 || nTmpVal < 1)
					{
						return true;
					}
					else
					{
						strValue = nTmpVal.ToString().TrimStart() + "MO";
					}
				}
				else
				{
					validateTerms = true;
				}
			}
			else
			{
				validateTerms = true;
			}
			return validateTerms;
		}

        /// <summary>
        /// Does the same as Dbs_SetApiFldLib; either one installs the field library.
        /// </summary>
        public static void setApiFldLib(mbAPIFieldLibrary fldlib)
        {
            aFieldLib = fldlib;
        }
	}


}
