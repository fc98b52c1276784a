// Stand-in for the unavailable Sage.VELNENIX.StringUtilities library (MBString string and number routines and the
// entity-key attributes). Only the members that SageVELNENIXAPI calls; each behaves as its callers use it.
using System;
using System.Globalization;
using System.Text;

namespace Sage.VELNENIX.StringUtilities
{
  public enum EntityKey
  {
    Parent,
    Child
  }

  // Marks a member that a key must have.
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class RequiredAttribute : Attribute
  {
  }

  // Marks the member that holds the entity's own number (LineGuidCompoundKey.IdNum).
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class EntityKeyNumberAttribute : Attribute
  {
  }

  // Place of a member in the parent or child part of a compound key.
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class KeyAttribute : Attribute
  {
    private readonly EntityKey key;
    private readonly int order;

    public KeyAttribute(EntityKey key, int order)
    {
      this.key = key;
      this.order = order;
    }
  }

  public static class MBString
  {
    // Separators: the tab and the characters 163, 164 and 165 of the Windows code page.
    public const string CHR9 = "\t";
    public const string CHR163 = "\u00A3";
    public const string CHR164 = "\u00A4";
    public const string CHR165 = "\u00A5";

    private static readonly string[] USStates =
    {
      "AL", "AK", "AR", "AZ", "CA", "CO", "CT", "DE", "DC", "FL", "GA", "HI", "ID", "IL", "IN", "IA", "KS", "KY",
      "LA", "ME", "MD", "MA", "MI", "MN", "MS", "MO", "MT", "NE", "NH", "NJ", "NM", "NV", "NY", "NC", "ND", "OH",
      "OK", "OR", "PA", "RI", "SC", "SD", "TN", "TX", "UT", "VT", "VA", "WA", "WV", "WI", "WY", "PR", "GU", "VI"
    };

    private static readonly string[] CanadaProvinces =
    {
      "AB", "BC", "MB", "NB", "NL", "NS", "NT", "NU", "ON", "PE", "QC", "SK", "YT"
    };

    /// <summary>
    /// The numeric value of a text: blanks, a currency sign and thousands separators are ignored, a leading or
    /// trailing minus or parentheses make it negative, and reading stops at the first character that cannot
    /// belong to the number. Empty or non-numeric text gives 0. The result carries no trailing zeros, so
    /// ToString() of "2.00" is "2".
    /// </summary>
    public static decimal Str_Num_Val(string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return 0;
      }

      string text = s.Trim();
      bool negative = false;
      if (text.StartsWith("(") && text.EndsWith(")"))
      {
        negative = true;
        text = text.Substring(1, text.Length - 2).Trim();
      }
      if (text.EndsWith("-"))
      {
        negative = !negative;
        text = text.Substring(0, text.Length - 1).Trim();
      }

      StringBuilder digits = new StringBuilder();
      int i = 0;
      while (i < text.Length && (text[i] == '$' || text[i] == ' '))
      {
        i++;
      }
      if (i < text.Length && (text[i] == '-' || text[i] == '+'))
      {
        if (text[i] == '-')
        {
          negative = !negative;
        }
        i++;
        while (i < text.Length && (text[i] == '$' || text[i] == ' '))
        {
          i++;
        }
      }

      bool point = false;
      for (; i < text.Length; i++)
      {
        char c = text[i];
        if (c >= '0' && c <= '9')
        {
          digits.Append(c);
        }
        else if (c == '.' && !point)
        {
          point = true;
          digits.Append(c);
        }
        else if (c != ',' || point)
        {
          break;
        }
      }

      int exponent = 0;
      if (i < text.Length - 1 && (text[i] == 'E' || text[i] == 'e'))
      {
        int j = i + 1;
        int sign = 1;
        if (text[j] == '-' || text[j] == '+')
        {
          sign = text[j] == '-' ? -1 : 1;
          j++;
        }
        int start = j;
        while (j < text.Length && j - start < 3 && char.IsDigit(text[j]))
        {
          j++;
        }
        if (j > start)
        {
          exponent = sign * int.Parse(text.Substring(start, j - start), CultureInfo.InvariantCulture);
        }
      }

      decimal value;
      if (!decimal.TryParse(digits.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out value))
      {
        return 0;
      }
      try
      {
        for (; exponent > 0; exponent--)
        {
          value *= 10;
        }
        for (; exponent < 0 && value != 0; exponent++)
        {
          value /= 10;
        }
      }
      catch (OverflowException)
      {
        return 0;
      }

      if (negative)
      {
        value = -value;
      }
      return Normalize(value);
    }

    /// <summary>A currency amount: rounded to cents, with thousands separators, e.g. "-1,234.50".</summary>
    public static string Str_Fmt_Cur(decimal d)
    {
      return Normalize(Round(d, 2)).ToString("#,##0.00", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A number with the given count of decimals (2 when not given); 0 decimals writes the value as it is,
    /// without rounding, as the callers pass 0 for amounts whose cents must stay.
    /// </summary>
    public static string Str_Fmt_Num(decimal d, int decimals = 2)
    {
      if (decimals <= 0)
      {
        return Normalize(d).ToString(CultureInfo.InvariantCulture);
      }
      return Normalize(Round(d, decimals)).ToString("0." + new string('0', decimals), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Takes the n-th field of s, fields being separated by delim (a tab when not given), and removes from s
    /// everything up to and including the delimiter after that field. When s has no more delimiter the rest of
    /// s is the field and s becomes empty; past the last field the result is empty.
    /// </summary>
    public static string Str_Nxt_Str(int n, ref string s, string delim = CHR9)
    {
      string field = string.Empty;
      for (int i = 0; i < Math.Max(n, 1); i++)
      {
        field = Str_Nxt_Stx(ref s, delim);
      }
      return field;
    }

    /// <summary>Takes the first field of s (see Str_Nxt_Str) and removes it and its delimiter from s.</summary>
    public static string Str_Nxt_Stx(ref string s, string delim)
    {
      if (string.IsNullOrEmpty(s))
      {
        s = string.Empty;
        return string.Empty;
      }

      int pos = string.IsNullOrEmpty(delim) ? -1 : s.IndexOf(delim, StringComparison.Ordinal);
      string field;
      if (pos < 0)
      {
        field = s;
        s = string.Empty;
      }
      else
      {
        field = s.Substring(0, pos);
        s = s.Substring(pos + delim.Length);
      }
      return field;
    }

    /// <summary>
    /// Splits a tab-separated row into a 1-based array: element 0 is empty and element n holds the n-th column.
    /// </summary>
    public static string[] ConvertToStringArray(string s)
    {
      string[] columns = (s ?? string.Empty).Split('\t');
      string[] result = new string[columns.Length + 1];
      result[0] = string.Empty;
      Array.Copy(columns, 0, result, 1, columns.Length);
      return result;
    }

    /// <summary>
    /// Gives s exactly len characters: cut when longer, filled with blanks when shorter (on the right, or on the
    /// left when padLeft is set), as for fixed-width key columns.
    /// </summary>
    public static string Str_Pad_Wrd(string s, int len, bool padLeft = false)
    {
      s = s ?? string.Empty;
      if (len <= 0)
      {
        return string.Empty;
      }
      if (s.Length >= len)
      {
        return s.Substring(0, len);
      }
      return padLeft ? s.PadLeft(len) : s.PadRight(len);
    }

    /// <summary>Gives s exactly len characters: cut when longer, filled on the right with pad when shorter.</summary>
    public static string Str_Pad_Str(string s, string pad, int len)
    {
      StringBuilder result = new StringBuilder(s ?? string.Empty);
      if (string.IsNullOrEmpty(pad))
      {
        pad = " ";
      }
      while (result.Length < len)
      {
        result.Append(pad);
      }
      return len <= 0 ? string.Empty : result.ToString(0, len);
    }

    /// <summary>True when s has, from the 0-based position start on, a character that is not in chars.</summary>
    public static bool Str_Not_Ins(int start, string s, string chars)
    {
      int pos;
      return Str_Not_Ins(start, s, chars, out pos);
    }

    /// <summary>
    /// True when s has, from the 0-based position start on, a character that is not in chars; pos is the
    /// position of the first such character, or -1.
    /// </summary>
    public static bool Str_Not_Ins(int start, string s, string chars, out int pos)
    {
      pos = -1;
      s = s ?? string.Empty;
      chars = chars ?? string.Empty;
      for (int i = Math.Max(start, 0); i < s.Length; i++)
      {
        if (chars.IndexOf(s[i]) < 0)
        {
          pos = i;
          return true;
        }
      }
      return false;
    }

    /// <summary>How many times find occurs in s.</summary>
    public static int Str_Ins_Cnt(string s, string find)
    {
      if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(find))
      {
        return 0;
      }
      int count = 0;
      int pos = s.IndexOf(find, StringComparison.Ordinal);
      while (pos >= 0)
      {
        count++;
        pos = s.IndexOf(find, pos + find.Length, StringComparison.Ordinal);
      }
      return count;
    }

    /// <summary>The 0-based position of the first character of s, from position start on, that is in table; -1 if none.</summary>
    public static int Str_Ins_Tbl(int start, string s, string table)
    {
      if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(table) || start >= s.Length)
      {
        return -1;
      }
      return s.IndexOfAny(table.ToCharArray(), Math.Max(start, 0));
    }

    /// <summary>The index of find among the first count elements of arr (case ignored); -1 if absent.</summary>
    public static int Str_Fnd_Ext(string[] arr, int count, string find)
    {
      if (arr == null || find == null)
      {
        return -1;
      }
      for (int i = 0; i < Math.Min(count, arr.Length); i++)
      {
        if (arr[i] != null && string.Equals(arr[i], find, StringComparison.OrdinalIgnoreCase))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// The value of an arithmetic formula whose variables are already replaced by numbers: + - * / ^,
    /// parentheses, signs, and the functions ABS and SQR (square root). A formula that cannot be read, or a
    /// division by zero, gives 0.
    /// </summary>
    public static decimal Evaluate(ref string expr)
    {
      if (string.IsNullOrWhiteSpace(expr))
      {
        return 0;
      }
      try
      {
        FormulaReader reader = new FormulaReader(expr.Replace(" ", string.Empty).ToUpperInvariant());
        decimal value = reader.ReadSum();
        return reader.AtEnd ? Normalize(value) : 0;
      }
      catch (Exception ex) when (ex is FormatException || ex is DivideByZeroException || ex is OverflowException)
      {
        return 0;
      }
    }

    /// <summary>
    /// Writes a postal code in its usual form: a US ZIP code as 12345 or 12345-6789, a Canadian code as A1A 1A1.
    /// Anything else comes back trimmed.
    /// </summary>
    public static string FormatPostalCode(string s, bool usZipCode)
    {
      string text = (s ?? string.Empty).Trim();
      string compact = text.Replace(" ", string.Empty).Replace("-", string.Empty).ToUpperInvariant();
      bool allDigits = compact.Length > 0 && IsNumeric(compact);
      if (usZipCode || allDigits)
      {
        if (allDigits && compact.Length == 9)
        {
          return compact.Substring(0, 5) + "-" + compact.Substring(5);
        }
        if (allDigits && compact.Length == 5)
        {
          return compact;
        }
        return text;
      }

      if (compact.Length == 6)
      {
        bool canadian = true;
        for (int i = 0; i < 6; i++)
        {
          bool letter = compact[i] >= 'A' && compact[i] <= 'Z';
          bool digit = compact[i] >= '0' && compact[i] <= '9';
          canadian &= i % 2 == 0 ? letter : digit;
        }
        if (canadian)
        {
          return compact.Substring(0, 3) + " " + compact.Substring(3);
        }
      }
      return text;
    }

    /// <summary>A plural table description made singular ("Jobs" to "Job", "Properties" to "Property").</summary>
    public static string GetSingularTableDescription(string s)
    {
      string text = (s ?? string.Empty).Trim();
      string lower = text.ToLowerInvariant();
      if (lower.EndsWith("ies") && text.Length > 3)
      {
        return text.Substring(0, text.Length - 3) + (char.IsUpper(text[text.Length - 1]) ? "Y" : "y");
      }
      if (lower.EndsWith("sses") || lower.EndsWith("xes") || lower.EndsWith("ches") || lower.EndsWith("shes"))
      {
        return text.Substring(0, text.Length - 2);
      }
      if (lower.EndsWith("s") && !lower.EndsWith("ss"))
      {
        return text.Substring(0, text.Length - 1);
      }
      return text;
    }

    /// <summary>True for a Canadian province or territory abbreviation.</summary>
    public static bool IsCanadaAddress(string state)
    {
      return Array.IndexOf(CanadaProvinces, (state ?? string.Empty).Trim().ToUpperInvariant()) >= 0;
    }

    /// <summary>True for a US state, district or territory abbreviation.</summary>
    public static bool IsUSAddress(string state)
    {
      return Array.IndexOf(USStates, (state ?? string.Empty).Trim().ToUpperInvariant()) >= 0;
    }

    /// <summary>True when s is not empty and is made of the digits 0 to 9 only.</summary>
    public static bool IsNumeric(string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return false;
      }
      foreach (char c in s)
      {
        if (c < '0' || c > '9')
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>True for nine digits that pass the check-digit test of a Canadian social insurance number.</summary>
    public static bool IsValidCanadianSIN(string s)
    {
      if (s == null || s.Length != 9 || !IsNumeric(s))
      {
        return false;
      }
      int sum = 0;
      for (int i = 0; i < 9; i++)
      {
        int digit = s[i] - '0';
        if (i % 2 == 1)
        {
          digit *= 2;
          if (digit > 9)
          {
            digit -= 9;
          }
        }
        sum += digit;
      }
      return sum % 10 == 0;
    }

    /// <summary>True for a name of letters, digits and underscores that begins with a letter or an underscore.</summary>
    public static bool IsValidFieldName(string s)
    {
      if (string.IsNullOrEmpty(s) || !(IsAsciiLetter(s[0]) || s[0] == '_'))
      {
        return false;
      }
      foreach (char c in s)
      {
        if (!(IsAsciiLetter(c) || (c >= '0' && c <= '9') || c == '_'))
        {
          return false;
        }
      }
      return true;
    }

    private static bool IsAsciiLetter(char c)
    {
      return (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z');
    }

    private static decimal Round(decimal d, int places)
    {
      return Math.Round(d, Math.Min(Math.Max(places, 0), 28), MidpointRounding.AwayFromZero);
    }

    // Drops trailing zeros of the scale (2.500 becomes 2.5) and the sign of a zero.
    private static decimal Normalize(decimal d)
    {
      if (d == 0)
      {
        return 0;
      }
      return d / 1.0000000000000000000000000000m;
    }

    // Recursive-descent reader for Evaluate.
    private class FormulaReader
    {
      private readonly string text;
      private int pos;

      public FormulaReader(string text)
      {
        this.text = text;
      }

      public bool AtEnd
      {
        get { return pos >= text.Length; }
      }

      public decimal ReadSum()
      {
        decimal value = ReadProduct();
        while (!AtEnd && (text[pos] == '+' || text[pos] == '-'))
        {
          char op = text[pos++];
          decimal right = ReadProduct();
          value = op == '+' ? value + right : value - right;
        }
        return value;
      }

      private decimal ReadProduct()
      {
        decimal value = ReadPower();
        while (!AtEnd && (text[pos] == '*' || text[pos] == '/'))
        {
          char op = text[pos++];
          decimal right = ReadPower();
          value = op == '*' ? value * right : value / right;
        }
        return value;
      }

      private decimal ReadPower()
      {
        decimal value = ReadUnary();
        if (!AtEnd && text[pos] == '^')
        {
          pos++;
          decimal exponent = ReadPower();
          value = (decimal)Math.Pow((double)value, (double)exponent);
        }
        return value;
      }

      private decimal ReadUnary()
      {
        if (!AtEnd && (text[pos] == '-' || text[pos] == '+'))
        {
          char sign = text[pos++];
          decimal value = ReadUnary();
          return sign == '-' ? -value : value;
        }
        return ReadAtom();
      }

      private decimal ReadAtom()
      {
        if (AtEnd)
        {
          throw new FormatException();
        }
        if (text[pos] == '(')
        {
          pos++;
          decimal value = ReadSum();
          Expect(')');
          return value;
        }
        if (string.CompareOrdinal(text, pos, "ABS(", 0, 4) == 0)
        {
          pos += 3;
          return Math.Abs(ReadAtom());
        }
        if (string.CompareOrdinal(text, pos, "SQR(", 0, 4) == 0)
        {
          pos += 3;
          decimal value = ReadAtom();
          if (value < 0)
          {
            throw new FormatException();
          }
          return (decimal)Math.Sqrt((double)value);
        }

        int start = pos;
        while (!AtEnd && (char.IsDigit(text[pos]) || text[pos] == '.' || text[pos] == ','))
        {
          pos++;
        }
        if (pos == start)
        {
          throw new FormatException();
        }
        return decimal.Parse(text.Substring(start, pos - start).Replace(",", string.Empty), NumberStyles.AllowDecimalPoint,
          CultureInfo.InvariantCulture);
      }

      private void Expect(char c)
      {
        if (AtEnd || text[pos] != c)
        {
          throw new FormatException();
        }
        pos++;
      }
    }
  }
}
