/*
 * Reads a versioned gatekeeper file, unshuffles it in 102-character batches, verifies a two-digit
 * checksum on each batch and joins the payloads into one text string. GK_Initialize stores an
 * error message and calls GK_Decrypt_File, which loads the shuffle table first and returns an
 * empty string on any failed check. GK_Build_Arrays parses decrypted text of that form into ten
 * static category arrays, skipping records that are marked for enabled modules, and GK_Lod_Obj
 * then answers whether a named object appears in one of them. Entitlement flags live in the static
 * gudtEntitlementInfo struct, filled by InitEntitlement, and the product edition lives in its own
 * static field.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Sage.VELNENIX;
using Sage.VELNENIX.PathUtilities;
using Sage.VELNENIX.FileUtilities;
using Sage.VELNENIX.StringUtilities;
using Sage.VELNENIX.BusinessLogic;
using Log = Sage.Diagnostics.Log;

namespace Sage.VELNENIX.API
{
  /// <summary>
  /// All state is static, so every caller in the process shares one set of parsed arrays, and each
  /// GK_Build_Arrays call replaces them.
  /// </summary>
  internal class Mod_Gate
  {

    public const string STICKER_CHANNEL_0 = "Direct Sales";
    public const string STICKER_CHANNEL_1 = "Retail Sales";
    public const string STICKER_CHANNEL_2 = "Not for Resale (NFR)";
    public const string STICKER_CHANNEL_3 = "OEM Sales";
    public const string STICKER_CHANNEL_4 = "Educational";
    public const string STICKER_CHANNEL_5 = "Beta";
    public const string STICKER_CHANNEL_6 = "Engineering";
    public const string STICKER_CHANNEL_7 = "Sage Developer Network";
    public const string STICKER_CHANNEL_12 = "Associate Program";
    public const string STICKER_COUNTRY_0 = "United States of America";
    public const string STICKER_COUNTRY_1 = "Canada (English)";
    public const int NUMPROD = 1;
    /// <summary>
    /// Module flags are indexed 1 through NUMMODL, so InitEntitlement leaves slot 0 of the six-slot
    /// Modules array unused, and GK_All_Modules derives 2^5 - 1 = 31 from this value.
    /// </summary>
    public const int NUMMODL = 5;

    /// <summary>
    /// Each category array keeps entries as tab-separated strings from index 1 on; index 0 is an
    /// empty placeholder, so GetUpperBound(0) equals the entry count and GK_Lod_Obj loops from 1 to
    /// that bound.
    /// </summary>
    private static string[] GKMainMenu = { "" };
    private static string[] GKFormName = { "" };
    private static string[] GKField = { "" };
    private static string[] GKButton = { "" };
    private static string[] GKFormMenu = { "" };
    private static string[] GKTableName = { "" };
    private static string[] GKGridCol = { "" };
    private static string[] GKFrameLabel = { "" };
    private static string[] GKTab = { "" };
    private static string[] GKFieldName = { "" };
    /// <summary>
    /// GK_Init_Shuffle replaces this with a literal 102-entry table of 1-based positions.
    /// </summary>
    private static int[] intGK_String_ShuffleArray = new int[102];               /* Array that describes how gkstring is shuffled */
    private static string Invalid_GK_File = string.Empty;
    /// <summary>
    /// Must equal the text before the first ':' in the file's first line, otherwise GK_Decrypt_File
    /// returns an empty string.
    /// </summary>
    private const string VERSION = "14";
    /// <summary>
    /// An unshuffled batch is BTCHLEN characters: the first LGTH are payload and the last two are
    /// the checksum digits.
    /// </summary>
    private const int LGTH = 100;
    private const int BTCHLEN = 102;
    private static bool ClientServer_Auth = false;
    /// <summary>
    /// Because this is a struct held in a static field, InitEntitlement changes it in place through
    /// the field; changing a local copy would leave the shared value as it was.
    /// </summary>
    public static EntitlementProductInfoType gudtEntitlementInfo = new EntitlementProductInfoType();

    /// <summary>
    /// Runs once before the first use of any member; the mbAPIGlobal instance is created and not
    /// kept.
    /// </summary>
    static Mod_Gate()
    {
      new mbAPIGlobal();
    }

    public static bool isClientServerAuth()
    {
      return ClientServer_Auth;
    }

    /*------------------------------------------------------------------------------------------
    Description
      Builds an array from gatekeeper string
              Arguments: GKStr - decrypted string of gatekeeper data
    Calls     Mbstring.Str_Nxt_Str, Mbstring.Str_Num_Val
    Returns   True if the string was parsed, False if it is empty or malformed
    ------------------------------------------------------------------------------------------*/
    public static bool GK_Build_Arrays(ref string GKStr, bool[] Modules)
    {
      bool functionReturnValue = false;
      bool blnDisable = false;
      string strStr = string.Empty;
      int intCode = 0;
      string strProduct = string.Empty;
      string strModule = string.Empty;
      string strLevel1 = string.Empty;
      string strLevel2 = string.Empty;
      string strRemain = string.Empty;
      string strGKStr = string.Empty;
      int intMax1 = 0;
      int intMax2 = 0;
      int intMax3 = 0;
      int intMax4 = 0;
      int intMax5 = 0;
      int intMax6 = 0;
      int intMax7 = 0;
      int intMax8 = 0;
      int intMax9 = 0;
      int intMax10 = 0;

      // Clears every category to its placeholder before parsing, so a call replaces the earlier
      // result; an early false return leaves whatever records were added before the failure.
      GKMainMenu = new string[] { "" };
      GKFormName = new string[] { "" };
      GKField = new string[] { "" };
      GKButton = new string[] { "" };
      GKFormMenu = new string[] { "" };
      GKTableName = new string[] { "" };
      GKGridCol = new string[] { "" };
      GKFrameLabel = new string[] { "" };
      GKTab = new string[] { "" };
      GKFieldName = new string[] { "" };
      functionReturnValue = true;
      // Empty input returns false, with the arrays already cleared.
      if (GKStr.Length == 0)
      {
        return false;
      }

      // Each pass splits the next CHR163-separated record off GKStr; since GKStr is passed by ref,
      // the caller's string is consumed as parsing goes on.
      while (GKStr.Length > 0)
      {
        strStr = MBString.Str_Nxt_Str(1, ref GKStr, MBString.CHR163);
        // A record is code, then three CHR165-separated fields, then a remainder; a code outside 1
        // to 10 matches no case of the switch below, so that record is skipped without failing the
        // parse.
        intCode = (int)MBString.Str_Num_Val(MBString.Str_Nxt_Str(1, ref strStr, MBString.CHR165));
        strProduct = MBString.Str_Nxt_Str(1, ref strStr, MBString.CHR165);
        strModule = MBString.Str_Nxt_Str(1, ref strStr, MBString.CHR165);
        strLevel1 = MBString.Str_Nxt_Str(1, ref strStr, MBString.CHR165);
        strRemain = strStr;
        // The remainder must be exactly six flag characters; any other length stops the whole
        // parse with false.
        if (strRemain.Length != 6)
        {
          return false;
        }

        blnDisable = false;
        // Only records whose first flag is 'N' are stored; any other first flag skips the record.
        if (strRemain[0].ToString() == "N")
        {
          // Flags 1 to 5 line up with Modules[1] to Modules[5], so Modules needs at least six
          // slots. For example, remainder 'NNYNNN' with Modules[2] true is skipped, while the same
          // record with only Modules[1] true is stored.
          for (int i = 1; i <= 5; i++)
          {
            if (Modules[i])
            {
              if (strRemain[i + 1 - 1].ToString() == "Y")
              {
                blnDisable = true; break;
              }
            }
          }
          if (!blnDisable)
          {
            // The code is not kept and only picks the target array; the three fields are joined
            // with tabs so GK_Lod_Obj can split them again.
            strGKStr = strProduct + "\t" + strModule + "\t" + strLevel1;
            // Codes 1 to 10 select main menu, form name, field, button, form menu, frame label,
            // tab, grid column, table name and field name; GK_Lod_Obj uses the same numbering for
            // OBType.
            switch (intCode)
            {
              case 1:
                intMax1 = intMax1 + 1;
                // Grows the array by one and copies the old entries, so the placeholder stays at
                // index 0. For example, after two code-1 records GKMainMenu is the empty string
                // followed by the first and second records.
                var newStrGKMainMenu = new string[intMax1 + 1];
                if (GKMainMenu != null)
                {
                  Array.Copy(GKMainMenu, newStrGKMainMenu, Math.Min(GKMainMenu.Length, newStrGKMainMenu.Length));
                }
                GKMainMenu = newStrGKMainMenu;
                GKMainMenu[intMax1] = strGKStr;
                break;
              case 2:
                intMax2 = intMax2 + 1;
                var newStrGKFormName = new string[intMax2 + 1];
                if (GKFormName != null)
                {
                  Array.Copy(GKFormName, newStrGKFormName, Math.Min(GKFormName.Length, newStrGKFormName.Length));
                }
                GKFormName = newStrGKFormName;
                GKFormName[intMax2] = strGKStr;
                break;
              case 3:
                intMax3 = intMax3 + 1;
                var newStrGKField = new string[intMax3 + 1];
                if (GKField != null)
                {
                  Array.Copy(GKField, newStrGKField, Math.Min(GKField.Length, newStrGKField.Length));
                }
                GKField = newStrGKField;
                GKField[intMax3] = strGKStr;
                break;
              case 4:
                intMax4 = intMax4 + 1;
                var newStrGKButton = new string[intMax4 + 1];
                if (GKButton != null)
                {
                  Array.Copy(GKButton, newStrGKButton, Math.Min(GKButton.Length, newStrGKButton.Length));
                }
                GKButton = newStrGKButton;
                GKButton[intMax4] = strGKStr;
                break;
              case 5:
                intMax5 = intMax5 + 1;
                var newStrGKFormMenu = new string[intMax5 + 1];
                if (GKFormMenu != null)
                {
                  Array.Copy(GKFormMenu, newStrGKFormMenu, Math.Min(GKFormMenu.Length, newStrGKFormMenu.Length));
                }
                GKFormMenu = newStrGKFormMenu;
                GKFormMenu[intMax5] = strGKStr;
                break;
              case 6:
                intMax6 = intMax6 + 1;
                var newStrGKFrameLabel = new string[intMax6 + 1];
                if (GKFrameLabel != null)
                {
                  Array.Copy(GKFrameLabel, newStrGKFrameLabel, Math.Min(GKFrameLabel.Length, newStrGKFrameLabel.Length));
                }
                GKFrameLabel = newStrGKFrameLabel;
                GKFrameLabel[intMax6] = strGKStr;
                break;
              case 7:
                intMax7 = intMax7 + 1;
                var newStrGKTab = new string[intMax7 + 1];
                if (GKTab != null)
                {
                  Array.Copy(GKTab, newStrGKTab, Math.Min(GKTab.Length, newStrGKTab.Length));
                }
                GKTab = newStrGKTab;
                GKTab[intMax7] = strGKStr;
                break;
              case 8:
                intMax8 = intMax8 + 1;
                var newStrGKGridCol = new string[intMax8 + 1];
                if (GKGridCol != null)
                {
                  Array.Copy(GKGridCol, newStrGKGridCol, Math.Min(GKGridCol.Length, newStrGKGridCol.Length));
                }
                GKGridCol = newStrGKGridCol;
                GKGridCol[intMax8] = strGKStr;
                break;
              case 9:
                intMax9 = intMax9 + 1;
                var newStrGKTableName = new string[intMax9 + 1];
                if (GKTableName != null)
                {
                  Array.Copy(GKTableName, newStrGKTableName, Math.Min(GKTableName.Length, newStrGKTableName.Length));
                }
                GKTableName = newStrGKTableName;
                GKTableName[intMax9] = strGKStr;
                break;
              case 10:
                intMax10 = intMax10 + 1;
                var newStrGKFieldName = new string[intMax10 + 1];
                if (GKFieldName != null)
                {
                  Array.Copy(GKFieldName, newStrGKFieldName, Math.Min(GKFieldName.Length, newStrGKFieldName.Length));
                }
                GKFieldName = newStrGKFieldName;
                GKFieldName[intMax10] = strGKStr;
                break;
            }
          }
        }
      }
      // True unless empty input or a bad remainder length stopped the parse; skipped records and
      // unknown codes do not change the result.
      return functionReturnValue;
    }


    /*------------------------------------------------------------------------------------------
    Description
      Reads the gatekeeper file and returns decrypted string
              Called from: GK_Initialize
              Arguments: none
    Calls     GK_Init_Shuffle, ReadKPR, GK_String_Unshuffle, MBString.Str_Nxt_Str
    Returns   decrypted string, or an empty string if the file is missing or invalid
    ------------------------------------------------------------------------------------------*/
    public static string GK_Decrypt_File()
    {
      string functionReturnValue = string.Empty;
      try
      {
        StringBuilder strKeyStr = new StringBuilder(string.Empty);
        string strVer = string.Empty;
        string strKpr = null;
        string strEncrypt = string.Empty;
        string strDecrypt = string.Empty;
        string strRem = string.Empty;
        decimal dblChecker = 0;
        decimal dblCheckSum;
        dblCheckSum = 0;
        decimal dblCheckSum2;
        dblCheckSum2 = 0;
        int intBStPos = 0;

        // The shuffle table must be loaded before GK_String_Unshuffle runs below.
        if (!GK_Init_Shuffle())
        {
          return "";
        }

        // Only the first line of the file is read, and a null or empty result leads to the
        // empty-string return in the else branch.
        strKpr = ReadKPR(PathHelper.GatekeeperFile);

        if (!string.IsNullOrEmpty(strKpr))
        {
          // The text up to the first ':' is the format version; what is left in strKpr is the
          // shuffled payload that is checked and split below.
          strVer = MBString.Str_Nxt_Str(1, ref strKpr, ":");
          if (strVer != VERSION)
          {
            return "";
          }
          // Check string length to verify proper amount of characters read.
          if (strKpr.Length % BTCHLEN != 0)
          {
            return "";
          }

          // For example, a 306-character payload gives 3 batches.
          int intBatches = strKpr.Length / BTCHLEN;

          for (int i = 1; i <= intBatches; i++)
          {
            // Get batch of string and unshuffle.
            strEncrypt = GK_String_Unshuffle(strKpr.Substring((i - 1) * BTCHLEN, BTCHLEN));
            // Move unshuffled string to separate string to work on.
            strDecrypt = strEncrypt.Substring(0, Math.Min(strEncrypt.Length, LGTH));
            // Capture 2 digit check sum from the end of the string.
            strRem = strEncrypt.Substring(strEncrypt.Length - Math.Min(strEncrypt.Length, 2));

            // Start adding characters in string from beginning to end for whole batch.
            dblChecker = 0;
            // Sums the character codes of the 100 payload characters; an unshuffled batch shorter
            // than 100 characters makes the index throw, and the catch then returns an empty
            // string.
            for (int j = 1; j <= LGTH; j++)
            {
              // Add to total.
              dblChecker = dblChecker + (char)(strDecrypt[j - 1].ToString()[0]);
            }
            dblCheckSum = dblChecker;

            // Maintain total values as the batches increase.
            dblCheckSum2 = dblCheckSum2 + dblCheckSum;
            // The remainder should equal what's in the file in 2 positions (..00, ..23, ..99).
            if (i == intBatches)
            {
              if (dblCheckSum2.ToString().Substring(dblCheckSum2.ToString().Length - Math.Min(dblCheckSum2.ToString().Length, 2)) != strRem)
              {
                return "";
              }
            }
            else if (dblCheckSum.ToString().Substring(dblCheckSum.ToString().Length - Math.Min(dblCheckSum.ToString().Length, 2)) != strRem)
            {
              return "";
            }

            // If last batch clean off trailing characters.
            if (i == intBatches)
            {
              // The last batch's payload ends at a CHR164 marker, and everything from the marker
              // on is dropped. Without a marker, IndexOf gives -1, so the length is -1, Substring
              // throws, and the catch returns an empty string.
              intBStPos = strDecrypt.IndexOf(MBString.CHR164) + 1;
              strDecrypt = strDecrypt.Substring(0, Math.Min(strDecrypt.Length, intBStPos - 1));
            }
            // Append batch to return string.
            strKeyStr.Append(strDecrypt);
          }
        }
        else
        {
          return "";
        }
        // The result is the joined payloads of all batches, without their checksum digits.
        return strKeyStr.ToString();
      }
      catch (Exception ex)
      {
        // Any exception is logged and reported as an empty string, just like a failed check.
        Log.Exception(ex, "", "");
        functionReturnValue = "";
      }
      return functionReturnValue;
    }

    /// <summary>
    /// Returns an empty string for an empty path and after a logged read error. ReadLine gives null
    /// for an empty file, so the result can be null; the caller treats that the same as empty.
    /// </summary>
    private static string ReadKPR(string kprPath)
    {
      string encryptedData = string.Empty;
      if(!string.IsNullOrEmpty(kprPath))
      {
        try
        {
          using (StreamReader reader = new StreamReader(kprPath, Encoding.Default))
          {
            encryptedData = reader.ReadLine();
          }
        }
        catch (Exception ex)
        {
          Sage.Diagnostics.Log.Exception(ex, "", "");
        }
      }
      return encryptedData;
    }



    /*------------------------------------------------------------------------------------------
    Description
      Initializes shuffle array, ensures that it is the right size
              Called from: GK_Decrypt_File
              Arguments: none
    Calls     Nothing
    Returns   False if the array has the wrong size, true otherwise
    ------------------------------------------------------------------------------------------*/
    private static bool GK_Init_Shuffle()
    {
      // The numbers in the array denote the position in the encrypted key string that will be used to
      // decrypt the current character in the current position.  It can be anything from 1 to 102.
      intGK_String_ShuffleArray = new int[] {
        18, 98, 23, 78, 50, 84, 15, 31, 44, 82, 5, 102, 47, 54, 71,
        20, 51, 91, 16, 36, 60, 96, 101, 2, 66, 73, 26, 88, 55,
        27, 7, 58, 28, 4, 57, 92, 25, 21, 67, 6, 83, 17, 75,
        87, 69, 41, 8, 79, 30, 64, 1, 68, 74, 62, 70, 85,
        46, 77, 13, 53, 97, 12, 10, 81, 61, 35, 56, 22, 11,
        24, 80, 38, 94, 65, 19, 42, 43, 45, 52, 99, 29, 39,
        72, 14, 48, 37, 93, 49, 32, 86, 3, 63, 33, 9, 90,
        34, 40, 95, 59, 76, 100, 89 };

      // The table is a literal, so this fails only if its entry count is edited away from 102.
      if ((intGK_String_ShuffleArray.GetUpperBound(0) + 1) != 102)    // Upper bound of array should always be 101 since (on this side) we start with 0.
      {
        return false;
      }
      return true;
    }


    /*------------------------------------------------------------------------------------------
    Description
      Computes the value of the all module code
    Calls     Nothing
    Returns   Value of all modules code: 31
    ------------------------------------------------------------------------------------------*/
    public static int GK_All_Modules()
    {
      // One bit per module gives 2^5 - 1 = 31; Math.Pow returns a double, which is cast back to
      // int.
      return (int)(Math.Pow(2, NUMMODL) - 1);
    }


    /*------------------------------------------------------------------------------------------
    Description
      Sorts shuffled gatekeeper string into proper string based on shuffle array
              Called from: GK_Decrypt_File
              Arguments: inUnSsString -shuffled string to unshuffle
    Calls     Nothing
    Returns   mbStr containing the unshuffled string
    ------------------------------------------------------------------------------------------*/
    private static string GK_String_Unshuffle(string inUnSsString)
    {
      StringBuilder GK_String_Unshuffle = new StringBuilder(string.Empty);
      int lngIdx = 0;
      GK_String_Unshuffle = new StringBuilder("");
      int intLen = inUnSsString.Length;
      // For each output position i, finds the table slot j that holds i. lngIdx counts the slots
      // up to j whose position fits inside the input, which is where GK_String_Shuffle placed that
      // character. For a full 102-character batch every slot counts, so output position i takes
      // input character j + 1.
      for (int i = 1; i <= intLen; i++)
      {
        lngIdx = 0;
        for (int j = 0; j < 101 + 1; j++)
        {
          if (intGK_String_ShuffleArray[j] <= intLen)
          {
            lngIdx++;
          }

          if (i == intGK_String_ShuffleArray[j])
          {
            GK_String_Unshuffle.Append(inUnSsString[lngIdx - 1].ToString());
            break;
          }
        }
      }
      return GK_String_Unshuffle.ToString();
    }

    /*------------------------------------------------------------------------------------------
    Description
      Shuffles string for encryption per provided array
              Arguments: mbStr - gatekeeper string to be shuffled
    Calls      Nothing
    Returns    mbStr containing the shuffled string
    ------------------------------------------------------------------------------------------*/
    private static string GK_String_Shuffle(string inSsString)
    {
      StringBuilder functionReturnValue = new StringBuilder(string.Empty);
      int lngLen = 0;

      functionReturnValue = new StringBuilder("");

      // Input longer than 102 characters gives an empty result. For shorter input, slots naming a
      // position past the end are skipped, which GK_String_Unshuffle mirrors by counting only
      // in-range slots.
      if (inSsString.Length <= 102)
      {
        lngLen = inSsString.Length;
        for (int i = 0; i < 101 + 1; i++)
        {
          if (lngLen >= intGK_String_ShuffleArray[i])
          {
            functionReturnValue.Append(inSsString[intGK_String_ShuffleArray[i] - 1].ToString());
          }
        }
      }
      return functionReturnValue.ToString();
    }


    /*------------------------------------------------------------------------------------------
    Description
      Initializes the gatekeeper variables
    Calls     GK_Decrypt_File
    Returns   decrypted gatekeeper string
    ------------------------------------------------------------------------------------------*/
    public static string GK_Initialize()
    {
      // Formats the message from the configured file name before decrypting; here it is only
      // stored.
      Invalid_GK_File = string.Format("Program aborted: The {0} file is not valid. The program must be reinstalled on this computer.", PathHelper.GatekeeperFileName);
      return GK_Decrypt_File();
    }


    /*------------------------------------------------------------------------------------------
    Description
      Sees if an object is on the unauthorized list
              Arguments: OBType - control type enum
                         OBName - control name to check
                         OBIndx - control index
                         OBPrnt - control parent
    Calls     MBString.Str_Nxt_Str
    Returns   False if the object is on the unauthorized list, true otherwise
    ------------------------------------------------------------------------------------------*/
    public static bool GK_Lod_Obj(int OBType, string OBName, int OBIndx, string OBPrnt)
    {
      int max = 0;
      string strControl = string.Empty;
      string strObj = string.Empty;
      string strField = string.Empty;
      string strVal1 = string.Empty;
      string strVal2 = string.Empty;
      string strTableName = string.Empty;
      string strFrameLabel = string.Empty;
      string strFieldName = string.Empty;

      // A match in the category chosen by OBType returns false, meaning the object is listed. No
      // match, or a type outside 1 to 10, returns true.
      switch (OBType)
      {
        case 1:
        case 2:
          if (OBType == 1)
          {
            max = GKMainMenu.GetUpperBound(0);
          }
          else if (OBType == 2)
          {
            max = GKFormName.GetUpperBound(0);
          }

          // Types 1 and 2 compare OBName with only the first tab-separated field of each entry,
          // ignoring case; parent and index are not checked.
          for (int i = 1; i <= max; i++)
          {
            if (OBType == 1)
            {
              strControl = GKMainMenu[i];
            }
            else
            {
              strControl = GKFormName[i];
            }
            strField = MBString.Str_Nxt_Str(1, ref strControl, "\t").ToUpper();
            if (OBName.ToUpper() == strField)
            {
              return false;
            }
          }
          break;

        case 3:
        case 5:
        case 8:
          switch (OBType)
          {
            case 3: max = GKField.GetUpperBound(0); break;
            case 5: max = GKFormMenu.GetUpperBound(0); break;
            default: max = GKGridCol.GetUpperBound(0); break;
          }

          for (int i = 1; i <= max; i++)
          {
            switch (OBType)
            {
              case 3: strControl = GKField[i]; break;
              case 5: strControl = GKFormMenu[i]; break;
              default: strControl = GKGridCol[i]; break;
            }

            // Types 3, 5 and 8 need the first field to equal OBName and the second to equal OBPrnt
            // or be empty, so an entry with an empty second field matches the name under every
            // parent.
            strObj = MBString.Str_Nxt_Str(1, ref strControl, "\t").ToUpper();
            strVal2 = MBString.Str_Nxt_Str(1, ref strControl, "\t").ToUpper();
            if (OBName.ToUpper() == strObj)
            {
              if (OBPrnt.ToUpper() == strVal2 || strVal2 == "")
              {
                return false;
              }
            }
          }
          break;

        case 4:
        case 6:
        case 7:
          switch (OBType)
          {
            case 4: max = GKButton.GetUpperBound(0); break;
            case 6: max = GKFrameLabel.GetUpperBound(0); break;
            case 7: max = GKTab.GetUpperBound(0); break;
          }

          for (int i = 1; i <= max; i++)
          {
            switch (OBType)
            {
              case 4: strControl = GKButton[i]; break;
              case 6: strControl = GKFrameLabel[i]; break;
              case 7: strControl = GKTab[i]; break;
            }

            // Types 4, 6 and 7 split the first field at '>' into a name and an index part. For
            // example, an entry 'CMDOK>2' with an empty second field matches CMDOK at index 2
            // under any parent.
            strVal1 = MBString.Str_Nxt_Str(1, ref strControl, "\t").ToUpper();
            strObj = MBString.Str_Nxt_Str(1, ref strVal1, ">");
            strField = strVal1;
            strVal2 = MBString.Str_Nxt_Str(1, ref strControl, "\t").ToUpper();
            if (OBName.ToUpper() == strObj)
            {
              if (OBPrnt.ToUpper() == strVal2 || strVal2 == "")
              {
                // An entry with an empty index part matches an OBIndx of -1; otherwise the index
                // part is compared as a number.
                if (OBIndx == -1 && strField == "")
                {
                  return false;
                }
                else if ((decimal)OBIndx == MBString.Str_Num_Val(strField))
                {
                  return false;
                }
              }
            }
          }
          break;

        // Table names compare the first field with ToLower on both sides and have no parent or
        // index check.
        case 9: // table
          for (int i = 1; i <= GKTableName.GetUpperBound(0); i++)
          {
            strControl = GKTableName[i];
            strTableName = MBString.Str_Nxt_Str(1, ref strControl, "\t");
            if (String.Compare(OBName.ToLower(), strTableName.ToLower()) == 0)
            {
              return false;
            }
          }
          break;

        case 10: // field name
          // Only 13-character names are checked against the field-name list; any other length
          // returns true at once.
          if (OBName.Length != 13)
          {
            return true;
          }
          for (int i = 1; i <= GKFieldName.GetUpperBound(0); i++)
          {
            strControl = GKFieldName[i];
            strFieldName = MBString.Str_Nxt_Str(1, ref strControl, "\t");
            if (String.Compare(OBName.ToLower(), strFieldName.ToLower()) == 0)
            {
              return false;
            }
          }
          // The last six characters are also checked against the grid-column list. For example, a
          // 13-character name ending in 'abcdef' is matched by a grid entry whose first field is
          // 'ABCDEF'.
          strFrameLabel = OBName.Substring(OBName.Length - Math.Min(OBName.Length, 6));

          for (int i = 1; i <= GKGridCol.GetUpperBound(0); i++)
          {
            strControl = GKGridCol[i];
            strFieldName = MBString.Str_Nxt_Str(1, ref strControl, "\t");
            if (String.Compare(strFrameLabel.ToLower(), strFieldName.ToLower()) == 0)
            {
              return false;
            }
          }
          break;
      }
      return true;
    }


    /*------------------------------------------------------------------------------------------
    Description
      Performs entitlement initialization
      Arguments:
    Calls     EntitlementProductInfoType.Initialize
    Returns   nothing
    ------------------------------------------------------------------------------------------*/
    public static void InitEntitlement()
    {
      try
      {
        // Each call reallocates Modules through Initialize, then sets modules 1 to 5 to true and
        // leaves slot 0 false.
        gudtEntitlementInfo.FullProdName = Application.ProductName;
        gudtEntitlementInfo.Initialize();
        for (int intMod = 1; intMod <= NUMMODL; intMod++)
        {
          gudtEntitlementInfo.Modules[intMod] = true;
        }
      }
      catch (Exception ex)
      {
        Log.Exception(ex, "", "");
        string strEvtSrc = string.Empty;
        // The error is logged, then rethrown as a new Exception that carries only the source and
        // message text; only errors whose Source is "MBAPI" are also written to mod_log under this
        // method's name.
        strEvtSrc = ex.Source;
        if (ex.Source == "MBAPI")
        {
          strEvtSrc = "Mod_Gate.InitEntitlement";
          mod_log.logMsg("Error detected in " + strEvtSrc + ": " + ex.Message);
        }
        // throw from here, the next level will take care of logging
        throw new Exception(strEvtSrc + ", " + ex.Message + ", , ");
      }
    }

    /// <summary>
    /// Set only through SetProductEdition; until then GetProductEdition returns the default value
    /// of ProductEdition.
    /// </summary>
    private static ProductEdition _productEdition;

    internal static ProductEdition GetProductEdition()
    {
      return _productEdition;
    }
    
    internal static void SetProductEdition(ProductEdition productEdition)
    {
      _productEdition = productEdition;
    }

  }
}
