// Stand-in for the unavailable Sage.VELNENIX.PathUtilities library (PathHelper, FileAttachmentSettings).
// Only what 001_SageVELNENIXAPI calls.
using System;
using System.IO;

namespace Sage.VELNENIX.PathUtilities
{
  public static class FileAttachmentSettings
  {
    public static void IsAllowedToCopyOrLinkFiles(string table, out bool copy, out bool link)
    {
      copy = true;
      link = true;
    }
  }

  public static class PathHelper
  {
    public static string ProgramsFolder
    {
      get { return Path.GetDirectoryName(typeof(PathHelper).Assembly.Location); }
    }

    public static string CommonApplicationDataFolderSQL
    {
      get { throw new NotImplementedException(); }
    }

    public static string CompanyShareName { get; set; }

    public static string CompanyDataFolderUNC
    {
      get { throw new NotImplementedException(); }
    }

    public static string GatekeeperFile
    {
      get { throw new NotImplementedException(); }
    }

    public static string GatekeeperFileName
    {
      get { throw new NotImplementedException(); }
    }

    public static string TruncateFileName(string f, int len)
    {
      throw new NotImplementedException();
    }
  }
}
