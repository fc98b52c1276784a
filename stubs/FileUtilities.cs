// Stand-in for the unavailable Sage.VELNENIX.FileUtilities library (MBFile, PathUtils). Only what 001_SageVELNENIXAPI calls.
using System;
using System.IO;

namespace Sage.VELNENIX.FileUtilities
{
  public static class MBFile
  {
    public static bool Exist(string f)
    {
      return !string.IsNullOrEmpty(f) && File.Exists(f);
    }

    public static string CreateUniqueFileNameInTempfile(string ext)
    {
      throw new NotImplementedException();
    }
  }

  public static class PathUtils
  {
    public static string ConvertAttachmentPathToUNC(string p, ref bool b)
    {
      throw new NotImplementedException();
    }

    public static bool IsValidPathAndFileName(string p)
    {
      throw new NotImplementedException();
    }
  }
}
