// Stand-in for the unavailable Sage.VELNENIX.StringUtilities library (MBString string and number routines,
// entity-key attributes). Only the members that 001_SageVELNENIXAPI calls; behaviour worked out from those callers.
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

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class RequiredAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public class EntityKeyNumberAttribute : Attribute
  {
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
  public class KeyAttribute : Attribute
  {
    public KeyAttribute(EntityKey key, int order)
    {
      Key = key;
      Order = order;
    }

    public EntityKey Key { get; }
    public int Order { get; }
  }

  public static class MBString
  {
    public const string CHR9 = "\t";
    public const string CHR163 = "\u00A3";
    public const string CHR164 = "\u00A4";
    public const string CHR165 = "\u00A5";

    public static decimal Str_Num_Val(string s)
    {
      throw new NotImplementedException();
    }

    public static string Str_Fmt_Cur(decimal d)
    {
      throw new NotImplementedException();
    }

    public static string Str_Fmt_Num(decimal d, int decimals = 2)
    {
      throw new NotImplementedException();
    }

    public static string Str_Nxt_Str(int n, ref string s, string delim = ",")
    {
      throw new NotImplementedException();
    }

    public static string Str_Nxt_Stx(ref string s, string delim)
    {
      throw new NotImplementedException();
    }

    public static string[] ConvertToStringArray(string s)
    {
      throw new NotImplementedException();
    }

    public static string Str_Pad_Wrd(string s, int len, bool b = false)
    {
      throw new NotImplementedException();
    }

    public static string Str_Pad_Str(string s, string pad, int len)
    {
      throw new NotImplementedException();
    }

    public static bool Str_Not_Ins(int start, string s, string chars)
    {
      return Str_Not_Ins(start, s, chars, out _);
    }

    public static bool Str_Not_Ins(int start, string s, string chars, out int pos)
    {
      throw new NotImplementedException();
    }

    public static int Str_Ins_Cnt(string s, string find)
    {
      throw new NotImplementedException();
    }

    public static int Str_Ins_Tbl(int start, string s, string table)
    {
      throw new NotImplementedException();
    }

    public static int Str_Fnd_Ext(string[] arr, int count, string find)
    {
      throw new NotImplementedException();
    }

    public static decimal Evaluate(ref string expr)
    {
      throw new NotImplementedException();
    }

    public static string FormatPostalCode(string s, bool b)
    {
      throw new NotImplementedException();
    }

    public static string GetSingularTableDescription(string s)
    {
      throw new NotImplementedException();
    }

    public static bool IsCanadaAddress(string state)
    {
      throw new NotImplementedException();
    }

    public static bool IsUSAddress(string state)
    {
      throw new NotImplementedException();
    }

    public static bool IsNumeric(string s)
    {
      throw new NotImplementedException();
    }

    public static bool IsValidCanadianSIN(string s)
    {
      throw new NotImplementedException();
    }

    public static bool IsValidFieldName(string s)
    {
      throw new NotImplementedException();
    }
  }
}
